/*
 * Jitters a UI element: every m_SecondsBetweenResample seconds it picks a random local x and y
 * within ±m_Amplitude, and each frame it eases toward that point with SmoothDamp.
 */
using UnityEngine;

namespace Frantics.UI
{
    public class Wiggle : MonoBehaviour
    {

        [SerializeField] float m_MovementTime = 1;
        [SerializeField] float m_Amplitude = 2;
        [SerializeField] float m_SecondsBetweenResample = 0.2f;

        Vector3 destination;
        Vector3 vel;
        float currentTime;
        RectTransform m_RectTransform;

        // Use this for initialization
        void Start()
        {
            m_RectTransform = GetComponent<RectTransform>();
        }

        // Update is called once per frame
        void Update()
        {

            if (!m_RectTransform)
            {
                return;
            }

            if (currentTime > m_SecondsBetweenResample)
            {
                // destination starts at zero, so during the first interval the element eases
                // toward its local origin.
                currentTime = 0;
                destination = generateRandomVector(m_Amplitude);

            }

            // The smoothing time is deltaTime × m_MovementTime, so larger values make the motion
            // slower.
            m_RectTransform.localPosition = Vector3.SmoothDamp(transform.localPosition, destination, ref vel, Time.deltaTime * m_MovementTime);

            currentTime += Time.deltaTime;
        }

        Vector3 generateRandomVector(float amp)
        {
            Vector3 v;
            v = new Vector3();
            // Only x and y are randomised; z stays 0, so SmoothDamp also pulls the local z to 0.
            for (int i = 0; i < 2; i++)
            {
                float val = Random.Range(-amp, amp);
                v[i] = val;
            }
            return v;
        }
    }
}
