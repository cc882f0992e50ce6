/*
 * Announces this GameObject to the modular camera controller by raising track and untrack events
 * through KNEvents, and can track automatically at Start. b_ShouldBeTracked remembers whether the
 * last call was a track, so OnDestroy raises an untrack only when one is still outstanding.
 */
using GalvoNor;
using UnityEngine;

namespace LansaRex.CameraSystem
{
    public class CameraTrackedObject : MonoBehaviour
    {
        private bool b_ShouldBeTracked;
        
        /// <summary>
        /// When this is false, the object is tracked only after TrackMe is called.
        /// </summary>
        public bool b_TrackOnStart = true;

        private void Start()
        {
            if (b_TrackOnStart)
            {
                TrackMe();
            }
        }

        private void OnDestroy()
        {
            if (b_ShouldBeTracked)
            {
                UntrackMe();
            }
        }

        [ContextMenu("Track Me")]
        public void TrackMe()
        {
            b_ShouldBeTracked = true;
            KNEvents.Instance.
                Raise(new BaseModularCameraController.TrackObjectEvent()
                {
                    obj = gameObject
                });
        }

        [ContextMenu("Untrack Me")]
        public void UntrackMe()
        {
            b_ShouldBeTracked = false;
            KNEvents.Instance.
                Raise(new BaseModularCameraController.UntrackObjectEvent()
                {
                    obj = gameObject
                });
        }
    }
}
