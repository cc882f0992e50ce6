// Stand-in for the engine's 3D joints (UnityEngine: Joint, FixedJoint, HingeJoint, SpringJoint, JointMotor, JointSpring,
// JointLimits): holders of their settings. The one piece simulated: a joint with no connected body holds its body to the
// world (Rigidbody.Integrate and the physics step treat it as kinematic); nothing else.
namespace UnityEngine
{
    public struct JointMotor
    {
        public float force { get; set; }
    }

    public struct JointSpring
    {
        public float spring;
        public float damper;
        public float targetPosition;
    }

    public struct JointLimits
    {
        public float min { get; set; }
        public float max { get; set; }
        public float bounciness { get; set; }
    }

    public class Joint : Component
    {
        public Rigidbody connectedBody { get; set; }
        public Vector3 anchor { get; set; }
        public Vector3 connectedAnchor { get; set; }
        public bool autoConfigureConnectedAnchor { get; set; } = true;
        public Vector3 axis { get; set; } = Vector3.right;
        public float breakForce { get; set; } = float.PositiveInfinity;
        public float breakTorque { get; set; } = float.PositiveInfinity;
        public bool enableCollision { get; set; }
    }

    public class FixedJoint : Joint
    {
    }

    public class HingeJoint : Joint
    {
        public bool useMotor { get; set; }
        public JointMotor motor { get; set; }
        public JointSpring spring { get; set; }
        public bool useLimits { get; set; }
        public JointLimits limits { get; set; }
        public float angle { get { return 0f; } }
        public float velocity { get { return 0f; } }
    }

    public class SpringJoint : Joint
    {
        public float spring { get; set; } = 10f;
        public float damper { get; set; } = 0.2f;
        public float minDistance { get; set; }
        public float maxDistance { get; set; }
        public float tolerance { get; set; } = 0.025f;
    }
}
