using System.Collections.Generic;
using UnityEngine;
using UnityEngine.StandIn;

namespace Host.Scenes
{
    /// <summary>
    /// The engine's trigger contacts in one scene: each fixed step, an active trigger collider whose
    /// bounds meet those of a collider on a rigidbody starts a contact (OnTriggerEnter on both
    /// objects, each given the other's collider); the contact ends with OnTriggerExit when they part.
    /// </summary>
    public class Triggers : MonoBehaviour
    {
        private HashSet<(Collider, Collider)> m_Touching = new HashSet<(Collider, Collider)>();

        public static void AddTo(Transform sceneRoot)
        {
            SceneKit.Make<Triggers>("Triggers", sceneRoot);
        }

        private void FixedUpdate()
        {
            Collider[] colliders = transform.parent.GetComponentsInChildren<Collider>();
            var touching = new HashSet<(Collider, Collider)>();
            foreach (Collider trigger in colliders)
            {
                if (!trigger.isTrigger || !trigger.enabled)
                {
                    continue;
                }
                foreach (Collider other in colliders)
                {
                    if (other != trigger && other.enabled && other.attachedRigidbody != null && trigger.bounds.Intersects(other.bounds))
                    {
                        touching.Add((trigger, other));
                    }
                }
            }
            foreach ((Collider trigger, Collider other) in touching)
            {
                if (!m_Touching.Contains((trigger, other)))
                {
                    Send("OnTriggerEnter", trigger, other);
                }
            }
            foreach ((Collider trigger, Collider other) in m_Touching)
            {
                if (!touching.Contains((trigger, other)) && trigger != null && other != null)
                {
                    Send("OnTriggerExit", trigger, other);
                }
            }
            m_Touching = touching;
        }

        /// <summary>An object made inactive by an earlier callback of the same step gets no more messages.</summary>
        private static void Send(string message, Collider trigger, Collider other)
        {
            if (trigger.gameObject.activeInHierarchy)
            {
                Engine.SendMessage(trigger.gameObject, message, other);
            }
            if (other.gameObject.activeInHierarchy)
            {
                Engine.SendMessage(other.gameObject, message, trigger);
            }
        }
    }
}
