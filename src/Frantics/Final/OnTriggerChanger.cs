/*
 * Reacts to other objects entering or leaving this trigger, if their layer passes the enter or
 * exit mask. It runs the same actions on either event: it makes a Rigidbody non-kinematic, fires
 * an Animator trigger, and starts timed coroutines that disable every collider and destroy every
 * Rigidbody on this object and its children. When this component is destroyed it can also destroy
 * a linked parent object. Each action has its own inspector flag, and enter and exit each have an
 * on/off switch.
 */
using System.Collections;
using System.Collections.Generic;
using LansaRex;
using UnityEngine;
using UnityEngine.Serialization;

namespace Frantics.Final
{
    public class OnTriggerChanger : MonoBehaviour
    {
        /// <summary>
        /// FormerlySerializedAs keeps inspector values that were saved under the old field name
        /// when they load into EnterTriggerLayers.
        /// </summary>
        [FormerlySerializedAs("TriggerLayers")]
        [SerializeField] private LayerMask EnterTriggerLayers;
        [SerializeField] private LayerMask ExitTriggerLayers;
        [SerializeField]
        public bool CheckForTriggerExit;
        [SerializeField]
        public bool CheckForTriggerEnter = true;

        [SerializeField]
        private bool SetNonKinematic = true;

        [Header ("Actions")]
        [SerializeField]
        private bool m_DestroyParentOnDestroy;

        [SerializeField]
        private GameObject m_Parent;

        [SerializeField]
        private bool m_TriggerAnimation;

        [SerializeField]
        private string m_AnimationTriggerName = string.Empty;

        [SerializeField]
        private bool m_DisableColliders;

        [SerializeField]
        private float m_ColliderDisableDelay;

        [SerializeField]
        private bool m_DestroyRigidbody;

        [SerializeField]
        private float m_RigidbodyDestroyDelay;
         
        void OnTriggerEnter(Collider other)
        {
            if (CheckForTriggerEnter == false)
            {
                return;
            }
            // Colliders whose layer fails the enter mask check are ignored before any action runs.
            if (EnterTriggerLayers.Contains(other.gameObject.layer) == false)
            {
                return;
            }
            if (SetNonKinematic)
            {
                // Needs a Rigidbody on this object or an active child while SetNonKinematic is on.
                // Only the first one found is released.
                Rigidbody rb = GetComponentInChildren<Rigidbody>();
                rb.isKinematic = false;
            }

            if (m_TriggerAnimation)
            {
                // If no Animator is found in the hierarchy, the animation step is skipped.
                Animator anim = gameObject.GetComponentInChildren<Animator>();
                if (anim != null)
                {
                    anim.SetTrigger(m_AnimationTriggerName);
                }
            }
            if (m_DisableColliders)
            {
                // Every qualifying trigger starts a new coroutine. Several entries inside the
                // delay queue several runs, and each run repeats the same disabling.
                StartCoroutine(DisableCollidersDelayed());
            }
            if (m_DestroyRigidbody)
            {
                StartCoroutine(DestroyRigidbodyDelayed());
            }
        }

        /// <summary>
        /// Mirrors OnTriggerEnter but uses ExitTriggerLayers and CheckForTriggerExit, which is off
        /// by default.
        /// </summary>
        void OnTriggerExit(Collider other)
        {
            if (CheckForTriggerExit == false)
            {
                return;
            }
            if (ExitTriggerLayers.Contains(other.gameObject.layer) == false)
            {
                return;
            }

            if (SetNonKinematic)
            {
                Rigidbody rb = GetComponentInChildren<Rigidbody>();
                rb.isKinematic = false;
            }

            if (m_TriggerAnimation)
            {
                Animator anim = gameObject.GetComponentInChildren<Animator>();
                if (anim != null)
                {
                    anim.SetTrigger(m_AnimationTriggerName);
                }
            }
            if (m_DisableColliders)
            {
                StartCoroutine(DisableCollidersDelayed());
            }
            if (m_DestroyRigidbody)
            {
                StartCoroutine(DestroyRigidbodyDelayed());
            }
        }

        private IEnumerator DisableCollidersDelayed()
        {
            // The collider list is gathered after the wait, so colliders added during the delay
            // are included. Inactive children are not returned by GetComponentsInChildren.
            yield return new WaitForSeconds(m_ColliderDisableDelay);
            Collider[] colliders = gameObject.GetComponentsInChildren<Collider>();
            for (int i = 0; i < colliders.Length; i++)
            {
                // Disabling these colliders also stops further trigger callbacks from them.
                colliders[i].enabled = false;
            }
        }

        private IEnumerator DestroyRigidbodyDelayed()
        {
            yield return new WaitForSeconds(m_RigidbodyDestroyDelay);
            Rigidbody[] rigidbodies = gameObject.GetComponentsInChildren<Rigidbody>();
            for (int i = 0; i < rigidbodies.Length; i++)
            {
                // Destroy removes the component at the end of the frame, so physics on these
                // objects stops after that.
                Destroy(rigidbodies[i]);
            }
        }

        private void OnDestroy()
        {
            // The parent is destroyed only when the flag is set and a parent is assigned.
            if (m_DestroyParentOnDestroy && m_Parent != null)
            {
                Destroy(m_Parent);
            }
        }
    }
}
