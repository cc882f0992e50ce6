using UnityEngine;

namespace Frantics.Kings
{
    /// <summary>
    /// The win meter above the hill. The hill trigger sets the players on the hill and the fill in
    /// seconds; the meter shows them as the mockup's bar of lit cells (full, it blinks the win) and
    /// carries the bulb pins that a tin foil hat's arcs reach for.
    /// </summary>
    public class KingsWinMeter : KingsWinMeterMockup
    {
        /// <summary>Seconds of fill that light the whole bar (the hill trigger's flag raise time).</summary>
        [SerializeField]
        private float m_FillTime = 10.0f;

        [SerializeField]
        private Transform m_BulbPinLeft;

        [SerializeField]
        private Transform m_BulbPinRight;

        public Transform BulbPinLeft { get { return m_BulbPinLeft; } }

        public Transform BulbPinRight { get { return m_BulbPinRight; } }

        /// <summary>The fill in seconds, shown as the part of the bar it lights; the bar once full shows the win.</summary>
        public new float progress
        {
            set
            {
                bool wasFull = base.progress >= 1.0f;
                base.progress = Mathf.Clamp01(value / m_FillTime);
                if (!wasFull && base.progress >= 1.0f)
                {
                    D.GameLog("KingsWinMeter: full, the hill held by " + playerCount + " players");
                }
            }
        }

        /// <summary>Empties the bar and clears the readout for a new round.</summary>
        public void Reset()
        {
            progress = 0.0f;
            playerCount = 0;
        }
    }
}
