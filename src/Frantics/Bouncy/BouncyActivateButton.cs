/*
 * Acts as a floor pad: when an object on the GamePlayer layer enters its trigger outside the
 * cooldown, it spawns the prefab at a random spawn point, pushes it with an impulse along
 * m_Direction and squashes the pad. After the cooldown ends, Update puts the pad back to its
 * default height every frame.
 */
using UnityEngine;
namespace Frantics.Bouncy
{
    public class BouncyActivateButton : MonoBehaviour
    {
        [Header("Scene references")]
        [SerializeField]
        private Transform m_Pad;
        [SerializeField]
        private Transform[] m_SpawnPoint;
        [SerializeField]
        private GameObject m_SpawnPrefab;
        [SerializeField]
        private Transform m_SpawnParent;
        [SerializeField]
        private BouncyTrap[] m_Traps;
        [SerializeField]
        private Vector3 m_Direction;

        [Header("Configuration")]
        [SerializeField]
        private float m_Force = 10.0f;
        [SerializeField]
        private float m_CoolDown = 5.0f;
        [SerializeField]
        private bool m_StayDownIfActivatedTrap = true;
        [SerializeField]
        private float m_PressedPadHeight;

        float m_DefaultPadHeight;
        float m_DefaultPadYPos;
        bool m_IsPressed;
        private bool m_active = true;
        float m_PressedTimer = 0;
        private bool m_StayDown;

        void Start()
        {
            // Default scale and height are captured here, so the pad has to be unpressed when the
            // scene starts.
            m_DefaultPadHeight = m_Pad.localScale.y;
            m_DefaultPadYPos = m_Pad.localPosition.y;
        }

        void Update()
        {
            // Runs every frame once the cooldown time has passed, keeping the pad at its default
            // shape.
            if(m_PressedTimer < Time.time)
                SetPressed(false);
        }

        void SetPressed(bool pressed)
        {
            if (pressed)
            {
                // Integer Random.Range excludes the maximum, so any spawn point can be picked.
                int s = Random.Range(0, m_SpawnPoint.Length);
                GameObject go = Object.Instantiate(m_SpawnPrefab, m_SpawnParent);
                go.transform.position = m_SpawnPoint[s].position;
                go.GetComponent<Rigidbody>().AddForce(m_Direction * m_Force, ForceMode.Impulse);
                // Presses are ignored and the pad stays down until this time.
                m_PressedTimer = Time.time + m_CoolDown;
            }

            Vector3 scale = m_Pad.localScale;
            scale.y = pressed ? m_PressedPadHeight : m_DefaultPadHeight;
            m_Pad.localScale = scale;

            // With default height 1 and pressed height 0.4 the pad drops by 0.3, which keeps the
            // bottom edge level when the mesh is centred on its pivot.
            float padHeightChange = (m_DefaultPadHeight - m_PressedPadHeight)/ 2.0f;

            Vector3 pos = m_Pad.localPosition;
            pos.y = m_DefaultPadYPos - (pressed ? padHeightChange : 0.0f);
            m_Pad.localPosition = pos;
        }

        private void OnTriggerEnter(Collider other)
        {
            // Only GamePlayer objects press the pad, and only when the cooldown has run out.
            if ((other.gameObject.layer != LayerMask.NameToLayer("GamePlayer")) || m_PressedTimer >= Time.time)
                return;

            SetPressed(true);
        }
    }
}
