/*
 * Plays sounds for a tree: an impact sound on each collision with an object carrying IcePlayer,
 * and a fall sound once the tree tips over.
 */
using UnityEngine;
using DG.Tweening;

namespace Frantics
{
    namespace Ice
    {
        public class IceTree : MonoBehaviour
        {
            private bool b_PlayedBreakSound;
            // Update is called once per frame
            void Update()
            {
                // A dot product below 0.8 means the tree's up axis has tilted more than about 37
                // degrees from vertical. The flag limits the fall sound to one play.
                if(!b_PlayedBreakSound && Vector3.Dot(transform.up, Vector3.up) < 0.8f)
                {
                    PlayBreak();
                }
            }

            private void OnCollisionEnter(Collision colInfo)
            {
                if(colInfo.gameObject.GetComponent<IcePlayer>() != null)
                {
                    PlayImpact();
                }
            }

            void PlayImpact()
            {
                AudioHelper.PlayAudio(AudioList.Sounds.ICE_BUSH_IMPACT);
            }

            void PlayBreak()
            {
                b_PlayedBreakSound = true;
                AudioHelper.PlayAudio(AudioList.Sounds.ICE_TREE_FALL);
            }
        }
    }
}
