// Stand-in for the engine's WebCamTexture and WebCamDevice (UnityEngine): this machine has no camera, so the device
// list is empty and a webcam texture never plays (its size stays at the engine's 16x16 placeholder).
namespace UnityEngine
{
    public struct WebCamDevice
    {
        public string name { get; set; }
        public bool isFrontFacing { get; set; }
    }

    public sealed class WebCamTexture : Texture
    {
        public WebCamTexture()
        {
            m_Width = 16;
            m_Height = 16;
        }

        public WebCamTexture(string deviceName)
            : this()
        {
            this.deviceName = deviceName;
        }

        public WebCamTexture(int requestedWidth, int requestedHeight)
            : this()
        {
            this.requestedWidth = requestedWidth;
            this.requestedHeight = requestedHeight;
        }

        public static WebCamDevice[] devices
        {
            get { return new WebCamDevice[0]; }
        }

        public string deviceName { get; set; } = "";
        public int requestedWidth { get; set; }
        public int requestedHeight { get; set; }
        public bool isPlaying { get { return false; } }
        public int videoRotationAngle { get { return 0; } }
        public bool videoVerticallyMirrored { get { return false; } }

        /// <summary>No camera: nothing starts.</summary>
        public void Play()
        {
        }

        public void Pause()
        {
        }

        public void Stop()
        {
        }

        public Color GetPixel(int x, int y)
        {
            return Pixels[Mathf.Clamp(y, 0, m_Height - 1) * m_Width + Mathf.Clamp(x, 0, m_Width - 1)];
        }

        public Color[] GetPixels()
        {
            return (Color[])Pixels.Clone();
        }

        public Color32[] GetPixels32()
        {
            Color[] pixels = Pixels;
            Color32[] result = new Color32[pixels.Length];
            for (int i = 0; i < pixels.Length; i++)
            {
                result[i] = pixels[i];
            }
            return result;
        }
    }
}
