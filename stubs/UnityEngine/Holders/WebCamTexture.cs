// Stand-in for the engine's WebCamTexture and WebCamDevice (UnityEngine): the cameras are those of the stand-in device
// (UnityEngine.StandIn.Device.Cameras; none on the TV). A webcam texture of one of them plays: it turns into a 64x48 picture
// of what the camera sees (a plain gradient); until then, or without a camera, its size stays at the engine's 16x16 placeholder.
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
            get { return StandIn.Device.Cameras.ToArray(); }
        }

        public string deviceName { get; set; } = "";
        public int requestedWidth { get; set; }
        public int requestedHeight { get; set; }
        public bool isPlaying { get; private set; }
        public int videoRotationAngle { get { return 0; } }
        public bool videoVerticallyMirrored { get { return false; } }

        /// <summary>Starts the camera of that name (any, when no name is given), if the device has one.</summary>
        public void Play()
        {
            if (!StandIn.Device.Cameras.Exists(c => deviceName == "" || c.name == deviceName))
            {
                return;
            }
            m_Width = 64;
            m_Height = 48;
            Color[] picture = Pixels;
            for (int i = 0; i < picture.Length; i++)
            {
                picture[i] = new Color((i % m_Width) / (float)m_Width, (i / m_Width) / (float)m_Height, 0.5f);
            }
            isPlaying = true;
        }

        public void Pause()
        {
            isPlaying = false;
        }

        public void Stop()
        {
            isPlaying = false;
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
