/*
 * In Awake, before any Start runs, moves the camera to the position and rotation of the start
 * transform, if one is assigned.
 */
using UnityEngine;
using DG.Tweening;

namespace Frantics.Auction
{
    public class AuctionCamera : MonoBehaviour
    {
        [SerializeField] private Transform m_StartTransform;

        void Awake()
        {
            if (m_StartTransform != null)
            {
                transform.position = m_StartTransform.position;
                transform.rotation = m_StartTransform.rotation;
            }
        }
    }
}
