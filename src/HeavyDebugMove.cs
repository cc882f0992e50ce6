/*
 * Each physics step, pushes this object's Rigidbody in the XZ plane by the Horizontal and Vertical
 * input axes, scaled by force.
 */
using UnityEngine;

public class HeavyDebugMove : MonoBehaviour
{
    public float force;

    void FixedUpdate()
    {
        Vector3 dir = new Vector3(Input.GetAxis("Horizontal"), 0, Input.GetAxis("Vertical"));
        GetComponent<Rigidbody>().AddForce(dir * force);

    }

}
