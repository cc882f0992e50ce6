/*
 * Switches off parts of its GameObject according to inspector flags and switches the reversible
 * ones back on; subclasses call the protected Disable and Enable to do this. Destroying the object
 * or removing its Rigidbody cannot be undone, so Enable only logs an error for those flags.
 */
namespace Frantics.Core
{
    using UnityEngine;

    public class Disabler : MonoBehaviour
    {
        public bool destroyObject = false;
        public bool disableChildren = false;
        public bool disableRenderer = false;
        public bool disableCollision = false;
        public bool disableRigidBody = false;
        public bool deleteRigidBody = false;
        public MonoBehaviour[] disableBehaviors;

        protected void Disable()
        {

            // Destroying the object replaces every other flag; the else branch runs only when
            // destroyObject is false.
            if (destroyObject)
            {
                Destroy(gameObject);
            }

            else
            {


                // Deactivating a child does not remove it, so the index loop visits every direct
                // child; grandchildren are not touched individually.
                if (disableChildren)
                {
                    for (var i = 0; i < transform.childCount; i++)
                    {
                        var child = transform.GetChild(i);
                        child.gameObject.SetActive(false);
                    }
                }
                if (disableRenderer)
                {
                    Renderer myRenderer = GetComponent<Renderer>();
                    if (myRenderer != null)
                    {
                        myRenderer.enabled = false;
                    }
                }

                if (disableCollision)
                {
                    Collider myCollider = GetComponent<Collider>();
                    if (myCollider != null)
                    {
                        myCollider.enabled = false;
                    }
                }

                // Making the body kinematic keeps the component, so Enable can clear isKinematic
                // again; deleteRigidBody removes the component instead.
                if (disableRigidBody)
                {
                    Rigidbody myRigidbody = GetComponent<Rigidbody>();
                    if (myRigidbody != null)
                    {
                        myRigidbody.isKinematic = true;
                    }
                }

                if (deleteRigidBody)
                {
                    Rigidbody myRigidbody = GetComponent<Rigidbody>();
                    if (myRigidbody != null)
                    {
                        Destroy(myRigidbody);
                    }
                }

                // Listed behaviours are disabled whichever GameObject they belong to.
                for (int i = 0; i < disableBehaviors.Length; i++)
                {
                    disableBehaviors[i].enabled = false;
                }
            }

        }
        protected void Enable()
        {
            // The error is logged but execution continues, so the remaining reversible flags are
            // still applied.
            if (destroyObject)
            {
                D.CoreError("Cannot Re-enable something that's been destroyed");
            }


            // Reactivates every direct child, including any that were already inactive before
            // Disable ran.
            if (disableChildren)
            {
                for (var i = 0; i < transform.childCount; i++)
                {
                    var child = transform.GetChild(i);
                    child.gameObject.SetActive(true);
                }
            }
            if (disableRenderer)
            {
                Renderer myRenderer = GetComponent<Renderer>();
                if (myRenderer != null) myRenderer.enabled = true;
            }

            if (disableCollision)
            {
                Collider myCollider = GetComponent<Collider>();
                if (myCollider != null) myCollider.enabled = true;
            }

            if (disableRigidBody)
            {
                Rigidbody myRigidbody = GetComponent<Rigidbody>();
                if (myRigidbody != null) myRigidbody.isKinematic = false;
            }

            if (deleteRigidBody)
            {
                D.CoreError("Cannot un-delete RigidBody that's been destroyed");
            }

            for (int i = 0; i < disableBehaviors.Length; i++)
            {
                disableBehaviors[i].enabled = true;
            }


        }
    }
}
