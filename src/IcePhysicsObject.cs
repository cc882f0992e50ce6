/*
 * Lets a scene prop be knocked around during play and put back exactly as it started. Awake
 * records its world position, rotation and parent. A collision with a player makes the body
 * non-kinematic and plays a bump sound once. RestartObject restores the recorded pose and parent
 * and makes the body kinematic again.
 */
using UnityEngine;

public class IcePhysicsObject : MonoBehaviour
{
    Rigidbody rigidBody;
    Vector3 initialPosition;
    Quaternion initialRotation;
    Transform initialParent;
    bool didPlayImpactSound = false;

    /// <summary>
    /// For 0.05 seconds after RestartObject, OnCollisionEnter returns at once, so contacts while
    /// the object snaps back are ignored.
    /// </summary>
    private const float RestartFreezeDuration = 0.05f;

    private float m_CollisionPossibleTime = 0.0f;

    private void Awake()
    {
        rigidBody = gameObject.GetComponent<Rigidbody>();
        if (rigidBody == null)
        {
            //We do this because rigidbodies can be added to the root if the user selects multiple items and then presses add rigid body
            Destroy(this);
        }

        // Destroy(this) takes effect at the end of the frame, so these values are still recorded
        // before the component is removed.
        initialPosition = gameObject.transform.position;
        initialRotation = gameObject.transform.rotation;
        initialParent = transform.parent;
    }

    void OnCollisionEnter(Collision collision)
    {
        if (Time.time < m_CollisionPossibleTime)
        {
            return;
        }

        if (collision.collider.gameObject.layer == LayerMask.NameToLayer("GamePlayer"))
        {
            rigidBody.isKinematic = false;
            if (!didPlayImpactSound)
            {
                AudioHelper.PlayAudio(AudioList.Sounds.ICE_BUMP);
                didPlayImpactSound = true;
            }
        }

        //Changes the parent to deavtivate on mountain pieces destroyed
        if (gameObject.transform.parent != null && gameObject.transform.parent.parent != null)
        {
            if (gameObject.transform.parent.parent.GetComponent<IceBreakableParts>() != null)
            {
                transform.parent = transform.parent.parent;
            }
        }
    }

    public void RestartObject()
    {
        didPlayImpactSound = false;

        rigidBody.isKinematic = true;
        rigidBody.velocity = Vector3.zero;

        m_CollisionPossibleTime = Time.time + RestartFreezeDuration;

        gameObject.transform.position = initialPosition;
        gameObject.transform.rotation = initialRotation;
        gameObject.transform.parent = initialParent;
    }
}
