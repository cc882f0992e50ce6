/*
 * Each frame, arrow keys push the Rigidbody along the object's own right and forward axes, and
 * Space and Left Control raise jump and dash events through the KNEvents hub. The events are
 * tagged with the player ID read from the GenericPhysicsController on the same GameObject. Start
 * fills both references from that GameObject, replacing any Rigidbody assigned in the inspector.
 */
using UnityEngine;
using Frantics.MiteMex;

public class CD_BasicTestMovement : MonoBehaviour
{
    [SerializeField] private Rigidbody rb;
    private GenericPhysicsController gpc;
    [SerializeField] private float speed = 2f;

    // Start is called before the first frame update
    void Start()
    {
        rb = gameObject.GetComponent<Rigidbody>();
        gpc = gameObject.GetComponent<GenericPhysicsController>();
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetKey(KeyCode.RightArrow))
        {
            // VelocityChange ignores mass, and scaling by deltaTime makes the push frame-rate
            // independent: holding the key for one second adds about speed (2) units per second of
            // velocity. Opposite keys held together cancel.
            rb.AddForce(transform.right * speed * Time.deltaTime, ForceMode.VelocityChange);
        }

        if (Input.GetKey(KeyCode.LeftArrow))
        {
            rb.AddForce(transform.right * -speed * Time.deltaTime, ForceMode.VelocityChange);
        }

        if (Input.GetKey(KeyCode.UpArrow))
        {
            rb.AddForce(transform.forward * speed * Time.deltaTime, ForceMode.VelocityChange);
        }

        if (Input.GetKey(KeyCode.DownArrow))
        {
            rb.AddForce(transform.forward * -speed * Time.deltaTime, ForceMode.VelocityChange);
        }

        if (Input.GetKeyDown(KeyCode.Space))
        {
            // GetKeyDown fires only on the frame the key goes down, so holding Space raises a
            // single jump event.
            GalvoNor.KNEvents.Instance.Raise(new JumpEvents.CallJump {
                m_PlayerID = gpc.PlayerID
            });
        }

        if (Input.GetKeyDown(KeyCode.LeftControl))
        {
            GalvoNor.KNEvents.Instance.Raise(new JumpEvents.DashForward {
                m_PlayerID = gpc.PlayerID
            });
        }
    }
}
