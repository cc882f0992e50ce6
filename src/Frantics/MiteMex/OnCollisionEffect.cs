/*
 * Spawns an effect prefab at the first contact point of a collision, plus an offset, and destroys
 * the spawned copy after a set time. The effect is created only for contacts whose collider on
 * this object carries the required tag.
 */
using UnityEngine;
using GalvoNor;

namespace Frantics.MiteMex
{
    public class OnCollisionEffect : BaseGameObject
    {
        [SerializeField]
        private GameObject m_CollisionEffect;

        [Header("Collision condition")]
        [SerializeField]
        private string m_TagName;

        [SerializeField]
        private float m_CollisionEffectTime = 1.1f;

        [SerializeField]
        private Vector3 m_CollisionEffectOffset = Vector3.zero;

        protected override void Start()
        {
            base.Start();
        }


        void OnCollisionEnter(Collision colInfo)
        {

            // One instance is spawned per matching contact, all at contacts[0]. A collision with
            // three matching contacts therefore spawns three effects at the same point.
            for (int i = 0; i < colInfo.contacts.Length; ++i)
            {
                //check if colliding with correct collider

                if (m_TagName == null || colInfo.contacts[i].thisCollider.gameObject.CompareTag(m_TagName))
                {
                    GameObject instance = Instantiate(m_CollisionEffect);
                    instance.transform.position = colInfo.contacts[0].point + m_CollisionEffectOffset;
                    Destroy(instance, m_CollisionEffectTime);


                }
            }
        }
    }
}
