// Stand-in for the engine's physics step (the simulation the engine runs after each FixedUpdate; no class of its own),
// the plainest that lets a level's own code play. Each step, every active body the engine moves integrates
// (Rigidbody.Integrate, Rigidbody2D.Integrate); then each solid (non-trigger) collider of a dynamic body that meets another
// solid collider's bounds is pushed out along the axis of least penetration and loses its velocity into it (two dynamic
// bodies share the push and the velocity by mass, as a plain inelastic bump; a body standing on a kinematic body that
// MovePosition moved rides along). Colliders of one body (a 2D body held by a joint counts as the one carrying it),
// pairs set to Physics.IgnoreCollision, 2D layers set to Physics2D.IgnoreLayerCollision and colliders without extent are
// skipped. Each contact is kept, seen from both sides, as the Collision or Collision2D that the host hands to
// OnCollisionEnter/Stay/Exit(2D) (host/Scenes/Triggers.cs); the 2D ones then roll the wheels that motors turn
// (HingeJoint2D.Roll). No other friction, no bounce, 3D joints or torque from contacts; shapes
// are their bounds (axis-aligned boxes; 2D in the XY plane), and nothing stops a body passing a collider thinner than one
// step's travel.
using System;
using System.Collections.Generic;

namespace UnityEngine.StandIn
{
    /// <summary>What the step needs of a Rigidbody or a Rigidbody2D.</summary>
    internal interface ISimulatedBody
    {
        /// <summary>Dynamic: the step pushes it out of solid colliders.</summary>
        bool Moves { get; }
        Vector3 Velocity { get; set; }
        float Mass { get; }
        /// <summary>How far MovePosition took it in this step (a kinematic body carries what stands on it).</summary>
        Vector3 Moved { get; }
        Transform transform { get; }
        bool Frozen(int axis);
    }

    public static class Simulation
    {
        // Colliders this near count as touching, so a body resting on a floor stays in contact.
        private const float Skin = 0.01f;
        // The engine's default number of solver iterations over the contacts of a step.
        private const int SolverIterations = 6;
        // The pass of the step's solve; the later ones solve the stacked (vertical) contacts only, and a kinematic body
        // carries what stands on it in the first only.
        private static int s_Pass;

        private static readonly List<Collision> s_Collisions = new List<Collision>();
        private static readonly List<Collision2D> s_Collisions2D = new List<Collision2D>();

        /// <summary>The solid contacts of the last step, one for each side: contacts[0].thisCollider received it, collider is the other.</summary>
        public static IReadOnlyList<Collision> Collisions { get { return s_Collisions; } }

        /// <summary>The same in 2D, filled as the engine does: otherCollider received it, collider is the other.</summary>
        public static IReadOnlyList<Collision2D> Collisions2D { get { return s_Collisions2D; } }

        private sealed class Solid
        {
            public Component Collider;
            public ISimulatedBody Body;
            public Bounds Box;
        }

        internal static void Step(float dt)
        {
            Component[] live = Object.FindObjectsOfType<Component>();
            foreach (Component c in live)
            {
                if (c is Rigidbody body)
                {
                    body.Integrate(dt);
                }
                else if (c is Rigidbody2D body2D)
                {
                    body2D.Integrate(dt);
                }
            }
            List<Solid> solids = new List<Solid>();
            List<Solid> solids2D = new List<Solid>();
            foreach (Component c in live)
            {
                if (c is Collider collider && collider.enabled && !collider.isTrigger)
                {
                    Add(solids, collider, collider.attachedRigidbody, collider.bounds);
                }
                else if (c is Collider2D collider2D && collider2D.enabled && !collider2D.isTrigger)
                {
                    Rigidbody2D body2D = collider2D.attachedRigidbody;
                    if (body2D == null || body2D.simulated)
                    {
                        Add(solids2D, collider2D, body2D != null ? body2D.Carrier : null, collider2D.bounds);
                    }
                }
            }
            s_Collisions.Clear();
            s_Collisions2D.Clear();
            Resolve(solids, 3);
            Resolve(solids2D, 2);
            // Further passes over the stacked 3D contacts, as the engine's solver iterates them, so that a body resting on
            // another dynamic body comes to rest too; the contacts reported are those of the first pass.
            int found = s_Collisions.Count;
            for (s_Pass = 1; s_Pass < SolverIterations; s_Pass++)
            {
                Resolve(solids, 3);
            }
            s_Pass = 0;
            s_Collisions.RemoveRange(found, s_Collisions.Count - found);
            foreach (Collision2D collision in s_Collisions2D)
            {
                HingeJoint2D.Roll(collision, dt);
            }
        }

        private static void Add(List<Solid> solids, Component collider, ISimulatedBody body, Bounds box)
        {
            if (box.size != Vector3.zero)
            {
                solids.Add(new Solid { Collider = collider, Body = body, Box = box });
            }
        }

        private static void Resolve(List<Solid> solids, int axes)
        {
            for (int i = 0; i < solids.Count; i++)
            {
                Solid a = solids[i];
                if (a.Body == null || !a.Body.Moves)
                {
                    continue;
                }
                for (int j = 0; j < solids.Count; j++)
                {
                    Solid b = solids[j];
                    bool bothMove = b.Body != null && b.Body.Moves;
                    if (ReferenceEquals(a.Body, b.Body) || (bothMove && j < i)
                        || (axes == 3 && Physics.Ignores((Collider)a.Collider, (Collider)b.Collider))
                        || (axes == 2 && Physics2D.GetIgnoreLayerCollision(a.Collider.gameObject.layer, b.Collider.gameObject.layer)))
                    {
                        continue;
                    }
                    Touch(a, b, bothMove, axes, solids);
                }
            }
        }

        /// <summary>A dynamic body's collider a against collider b: pushes a (and a dynamic b) apart and keeps the contact.</summary>
        private static void Touch(Solid a, Solid b, bool bothMove, int axes, List<Solid> solids)
        {
            int axis = -1;
            float depth = float.MaxValue;
            for (int k = 0; k < axes; k++)
            {
                float overlap = Math.Min(a.Box.max[k], b.Box.max[k]) - Math.Max(a.Box.min[k], b.Box.min[k]);
                if (overlap < -Skin)
                {
                    return;
                }
                if (overlap < depth && !a.Body.Frozen(k))
                {
                    depth = overlap;
                    axis = k;
                }
            }
            if (axis < 0 || (s_Pass > 0 && axis != 1))
            {
                return;
            }
            Vector3 normal = Vector3.zero;
            normal[axis] = a.Box.center[axis] < b.Box.center[axis] ? -1f : 1f;
            bool bPushed = bothMove && !b.Body.Frozen(axis);
            // The part of the push and of the velocity change that falls to a.
            float share = bPushed ? b.Body.Mass / (a.Body.Mass + b.Body.Mass) : 1f;
            Vector3 va = a.Body.Velocity;
            Vector3 vb = b.Body != null ? b.Body.Velocity : Vector3.zero;
            if (depth > 0f)
            {
                Move(a, normal * (depth * share), solids);
                if (bPushed)
                {
                    Move(b, normal * (-depth * (1f - share)), solids);
                }
            }
            if (b.Body != null && !bothMove && axis == 1 && normal.y > 0f && s_Pass == 0)
            {
                Move(a, new Vector3(b.Body.Moved.x, 0f, b.Body.Moved.z), solids);
            }
            float closing = Vector3.Dot(va - vb, normal);
            if (closing < 0f)
            {
                a.Body.Velocity = va - normal * (closing * share);
                if (bPushed)
                {
                    b.Body.Velocity = vb + normal * (closing * (1f - share));
                }
            }
            Vector3 point = Vector3.zero;
            for (int k = 0; k < 3; k++)
            {
                point[k] = k == axis ? (normal[k] > 0f ? b.Box.max[k] : b.Box.min[k])
                    : k < axes ? (Math.Max(a.Box.min[k], b.Box.min[k]) + Math.Min(a.Box.max[k], b.Box.max[k])) / 2f : a.Box.center[k];
            }
            if (axes == 3)
            {
                Collider ca = (Collider)a.Collider;
                Collider cb = (Collider)b.Collider;
                Vector3 impulse = (a.Body.Velocity - va) * a.Body.Mass;
                s_Collisions.Add(new Collision(cb, new[] { new ContactPoint(point, normal, ca, cb, -depth) }, vb - va, impulse));
                s_Collisions.Add(new Collision(ca, new[] { new ContactPoint(point, -normal, cb, ca, -depth) }, va - vb, -impulse));
            }
            else
            {
                Collider2D ca = (Collider2D)a.Collider;
                Collider2D cb = (Collider2D)b.Collider;
                s_Collisions2D.Add(new Collision2D(cb, ca, new[] { new ContactPoint2D(point, normal, cb, ca) }, vb - va));
                s_Collisions2D.Add(new Collision2D(ca, cb, new[] { new ContactPoint2D(point, -normal, ca, cb) }, va - vb));
            }
        }

        /// <summary>Moves the solid's body, and the boxes of all its colliders with it.</summary>
        private static void Move(Solid s, Vector3 offset, List<Solid> solids)
        {
            if (offset == Vector3.zero)
            {
                return;
            }
            s.Body.transform.position += offset;
            foreach (Solid other in solids)
            {
                if (ReferenceEquals(other.Body, s.Body))
                {
                    other.Box = new Bounds(other.Box.center + offset, other.Box.size);
                }
            }
        }
    }
}
