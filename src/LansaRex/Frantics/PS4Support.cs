/*
 * While KeepPS4Alive is true, calls SCEBridge.PS4PowerTick at most once every 50 seconds of real
 * time. The first call comes on the first frame, because NextTickTime starts at zero.
 */
using LansaRex.PS4;
using UnityEngine;

namespace LansaRex.Frantics
{
    public class PS4Support : MonoBehaviour
    {
        private float NextTickTime;

        public bool KeepPS4Alive
        {
            get; set;
        }
        private void Awake()
        {
        }

        void Update ()
        {
            if (KeepPS4Alive && NextTickTime < Time.realtimeSinceStartup)
            {
                SCEBridge.PS4PowerTick();
                // realtimeSinceStartup ignores Time.timeScale, so the interval holds even when the
                // game is paused.
                NextTickTime = Time.realtimeSinceStartup + 50;
            }
            
        }
    }
}
