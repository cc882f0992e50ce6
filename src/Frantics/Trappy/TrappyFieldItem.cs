/*
 * Registers a board object with the field manager under its field type, and plays its trap
 * animation when something enters its trigger. A spike trap also hides the ground tile beneath it
 * while enabled and restores the tile when disabled. The tile is located once, by raycast.
 */
using System.Linq;
using GalvoNor;
using UnityEngine;

namespace Frantics.Trappy
{
    public class TrappyFieldItem : BaseGameObject, ITrappySceneContextInjector
    {
        [SerializeField]
        private FieldType m_FieldType;

        [SerializeField]
        private Animator m_Animator;
        [SerializeField]
        private string m_AnimationTrigger;

        private GameObject m_VisualElement;

        private bool isTrapEnabled = true;

        public TrappySceneContext Trappy { get; set; }
        
        protected override void Awake()
        {
            base.Awake();
            this.Inject(gameObject);

            if (m_FieldType == FieldType.SPAWNPOINT)
            {
                Trappy.FieldsManager.RegisterItem(cachedTransform, m_FieldType);
            }
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            Trappy.FieldsManager.RegisterItem(cachedTransform, m_FieldType);
        
            if (m_FieldType == FieldType.SPIKE_TRAP)
            {
                if (m_VisualElement == null)
                {
                    // Casts 10 units downward from 5 units above a point offset by 0.5 in x and
                    // -0.5 in z, against the GameplayGround layer only. The first hit in the
                    // result that is not this object is kept as the tile.
                    RaycastHit[] hits = Physics.RaycastAll(cachedTransform.position + new Vector3(0.5f, 5, -0.5f), Vector3.down, 10f,
                        1 << LayerMask.NameToLayer("GameplayGround"));

                    if (hits.Length > 0)
                    {
                        m_VisualElement = hits.ToList().Where(h => h.collider.gameObject != gameObject).First().collider.gameObject;
                    }
                }
                
                if (m_VisualElement != null)
                {
                    m_VisualElement.SetActive(false);
                }
            }
        }
        
        protected override void OnDisable()
        {
            base.OnDisable();

            if (m_VisualElement != null)
            {
                m_VisualElement.SetActive(true);
            }
        }

        public void OnTriggerEnter(Collider other)
        {
            // A trap switched off through EnabledTrap ignores triggers, and an item without an
            // Animator never animates.
            if (m_Animator != null && isTrapEnabled)
            {
                m_Animator.SetTrigger(m_AnimationTrigger);
            }
        }

        /// <summary>
        /// Disabling also fires the Animator's Reset trigger; re-enabling fires no trigger.
        /// </summary>
        public void EnabledTrap(bool enabled)
        {
            isTrapEnabled = enabled;
            if (!enabled)
            {
                if (m_Animator != null)
                {
                    m_Animator.SetTrigger("Reset");
                }
            }
        }
    }
}
