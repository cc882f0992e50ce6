/*
 * Scrolls its main texture and pushes every rigidbody inside its trigger along its local right
 * axis at m_Speed units per second. It tracks those bodies in a list that trigger enter adds to
 * and trigger exit removes from.
 */
using UnityEngine;
using GalvoNor;
using System.Collections.Generic;

namespace Frantics.Chair
{
    public class ChairConveyorBelt : BaseGameObject
    {
        [SerializeField] float m_Speed = 2f;

        List<Rigidbody> m_AffectedBodies = new List<Rigidbody>();

        void Update()
        {
            Material newMaterial = GetComponent<MeshRenderer>().material;
            Vector2 textureOffset = newMaterial.GetTextureOffset("_MainTex");
            // Dividing by the X scale turns world speed into texture offset, so a belt stretched
            // twice as wide scrolls half as far in UV units per frame.
            newMaterial.SetTextureOffset("_MainTex", textureOffset + Vector2.right * m_Speed * Time.deltaTime / transform.localScale.x);
        }

        void FixedUpdate()
        {
            // Pruning first keeps destroyed or deactivated bodies out of the move loop.
            m_AffectedBodies.RemoveAll(body => body == null || !body.gameObject.activeInHierarchy);
            foreach(Rigidbody rb in m_AffectedBodies)
            {
                // With a speed of 2 and a 0.02 s fixed step, each body moves 0.04 units per step.
                Vector3 position = rb.position + (transform.right * m_Speed * Time.fixedDeltaTime);
                rb.MovePosition(position);
            }
        }

        void OnTriggerEnter(Collider coll)
        {
            Rigidbody rb = coll.GetComponent<Rigidbody>();
            if (rb != null && !m_AffectedBodies.Contains(rb))
            {
                m_AffectedBodies.Add(rb);
            }
        }
        void OnTriggerExit(Collider coll)
        {
            Rigidbody rb = coll.GetComponent<Rigidbody>();
            if (rb != null && m_AffectedBodies.Contains(rb))
            {
                m_AffectedBodies.Remove(rb);
            }
        }
    }
}
