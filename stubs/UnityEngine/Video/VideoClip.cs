// Stand-in for the engine's VideoClip (UnityEngine.Video): an asset with a length, frame count and frame rate; no pictures.
namespace UnityEngine.Video
{
    public class VideoClip : Object
    {
        [SerializeField]
        private double m_Length;

        [SerializeField]
        private double m_FrameRate = 30.0;

        public double length
        {
            get { return m_Length; }
        }

        public double frameRate
        {
            get { return m_FrameRate; }
        }

        public ulong frameCount
        {
            get { return (ulong)System.Math.Round(m_Length * m_FrameRate); }
        }
    }
}
