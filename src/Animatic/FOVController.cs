/*
 * Each frame, sets the camera's field of view to FOVInfo's world y position, so moving that
 * transform to y = 45 gives a 45 degree view.
 */
using UnityEngine;

namespace Animatic
{
    [RequireComponent(typeof(Camera))]
    public class FOVController : MonoBehaviour
    {
        Camera i_cam;
        Camera cam
        {
            get
            {
                if (i_cam == null)
                {
                    i_cam = GetComponent<Camera>();
                }
                return i_cam;
            }
        }

        public Transform FOVInfo;

        void Update()
        {
            if (FOVInfo == null) return;
            cam.fieldOfView = FOVInfo.position.y;
        }
    }
}
