using System.Collections.Generic;
using UnityEngine;
using UnityEngine.StandIn;

namespace Host.Scenes
{
    /// <summary>
    /// The engine's trigger and collision messages, raised after each physics step in every loaded scene. An enabled
    /// trigger collider on an active object whose bounds meet those of another collider (2D ones in the XY plane), one
    /// of the two on a rigidbody and not both on the same one, touches it; the solid contacts are those the step found
    /// (Simulation.Collisions, Collisions2D). A touch that begins sends OnTriggerEnter / OnCollisionEnter (2D:
    /// OnTriggerEnter2D, OnCollisionEnter2D), one that lasts ...Stay, one that ends while both colliders are still
    /// active and enabled ...Exit: to the collider's object and to its rigidbody's object if that is another, with the
    /// other collider (a trigger) or the Collision as seen from its side.
    /// </summary>
    public static class Triggers
    {
        // (receiver, other) -> the message's name with {0} for Enter/Stay/Exit, and what it carries.
        private static Dictionary<(Component, Component), (string, object)> s_Touching = new Dictionary<(Component, Component), (string, object)>();

        /// <summary>From now on, raises the messages after each physics step (the host's start calls it).</summary>
        public static void Install()
        {
            s_Touching.Clear();
            Engine.AfterPhysicsStep = Step;
        }

        private static void Step()
        {
            var touching = new Dictionary<(Component, Component), (string, object)>();
            foreach (Collision collision in Simulation.Collisions)
            {
                touching[(collision.GetContact(0).thisCollider, collision.collider)] = ("OnCollision{0}", collision);
            }
            foreach (Collision2D collision in Simulation.Collisions2D)
            {
                touching[(collision.otherCollider, collision.collider)] = ("OnCollision{0}2D", collision);
            }
            Overlaps(Object.FindObjectsOfType<Collider>(), 3, "OnTrigger{0}", touching);
            Overlaps(Object.FindObjectsOfType<Collider2D>(), 2, "OnTrigger{0}2D", touching);
            foreach (var touch in touching)
            {
                Send(touch.Key.Item1, string.Format(touch.Value.Item1, s_Touching.ContainsKey(touch.Key) ? "Stay" : "Enter"), touch.Value.Item2);
            }
            foreach (var touch in s_Touching)
            {
                if (!touching.ContainsKey(touch.Key) && Takes(touch.Key.Item1) && Takes(touch.Key.Item2))
                {
                    Send(touch.Key.Item1, string.Format(touch.Value.Item1, "Exit"), touch.Value.Item2);
                }
            }
            s_Touching = touching;
        }

        /// <summary>Each trigger against each collider it meets, both ways (a pair of triggers once).</summary>
        private static void Overlaps(Component[] found, int axes, string message, Dictionary<(Component, Component), (string, object)> touching)
        {
            var colliders = new List<Component>(found).FindAll(Takes);
            var boxes = colliders.ConvertAll(c => c is Collider c3 ? c3.bounds : ((Collider2D)c).bounds);
            for (int i = 0; i < colliders.Count; i++)
            {
                if (!IsTrigger(colliders[i]))
                {
                    continue;
                }
                for (int j = 0; j < colliders.Count; j++)
                {
                    Component a = colliders[i];
                    Component b = colliders[j];
                    if (j == i || (j < i && IsTrigger(b)) || (Body(a) == null && Body(b) == null) || Body(a) == Body(b) || !Meet(boxes[i], boxes[j], axes))
                    {
                        continue;
                    }
                    touching[(a, b)] = (message, b);
                    touching[(b, a)] = (message, a);
                }
            }
        }

        private static bool Meet(Bounds a, Bounds b, int axes)
        {
            for (int k = 0; k < axes; k++)
            {
                if (a.min[k] > b.max[k] || b.min[k] > a.max[k])
                {
                    return false;
                }
            }
            return true;
        }

        private static bool Takes(Component collider)
        {
            if (collider == null)
            {
                return false;
            }
            return collider is Collider c3 ? c3.enabled && c3.gameObject.activeInHierarchy : ((Collider2D)collider).isActiveAndEnabled;
        }

        private static bool IsTrigger(Component collider)
        {
            return collider is Collider c3 ? c3.isTrigger : ((Collider2D)collider).isTrigger;
        }

        private static Component Body(Component collider)
        {
            return collider is Collider c3 ? (Component)c3.attachedRigidbody : ((Collider2D)collider).attachedRigidbody;
        }

        private static void Send(Component receiver, string message, object argument)
        {
            // An object made inactive by an earlier message of the same step gets no more.
            if (receiver == null || !receiver.gameObject.activeInHierarchy)
            {
                return;
            }
            Engine.SendMessage(receiver.gameObject, message, argument);
            Component body = Body(receiver);
            if (body != null && body.gameObject != receiver.gameObject)
            {
                Engine.SendMessage(body.gameObject, message, argument);
            }
        }
    }
}
