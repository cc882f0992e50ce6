/*
 * Shows a live camera feed in a RawImage. Start picks a camera and plays it into the image. Each
 * Update, once the texture reports a usable size, it sizes the object to the feed's aspect,
 * rotates the image by the camera's reported angle and flips it when the feed is vertically
 * mirrored. Enabling and disabling resume and pause the feed, and destruction stops and releases
 * it.
 */
using GalvoNor;

using UnityEngine;
using UnityEngine.UI;

namespace Frantics.Wrapper
{
    public class WebCamWidget : MonoBehaviour
    {
        public RawImage image;
        public RectTransform imageParent;
        [SerializeField] private float m_ScaleFactor;
        /// <summary>
        /// One-shot flag, like m_hasSetImageAspect: the object scale and image size are computed on
        /// the first usable frame and never again.
        /// </summary>
        private bool m_HasScaledRawImage = false;
        private int m_HasUpdatedCount = 0;

        private WebCamTexture tex;
        private Rect defaultRect = new Rect(0, 0, 1, 1);
        /// <summary>
        /// A UV rect starting at y = 1 with height -1 samples the texture upside down, cancelling
        /// vertical mirroring.
        /// </summary>
        private Rect fixedRect = new Rect(0, 1, 1, -1);
        private bool m_hasSetImageAspect;
    
        private void Awake()
        {
            KNEvents.Instance.AddListener<LansaRex.AppRunningInBackgroundChanged>(OnAppRunningInBackgroundChanged);
        }
    
        // Start is called before the first frame update
        void Start()
        {
            InitializeWebCam();
        }

        // Update is called once per frame
        void Update()
        {
            UpdateImageSizeAndRotation();
        }
    
        private void OnDisable()
        {
            if (tex != null)
            {
                if (tex.isPlaying)
                {
                    tex.Pause();
                }
            }
        }
    
        private void OnEnable()
        {
            // On the first enable the texture does not exist yet, because Start runs after
            // OnEnable; Start then creates and plays it.
            if (tex != null)
            {
                if (!tex.isPlaying)
                {
                    tex.Play();
                }
            }
        }
    
        private void OnDestroy()
        {
            if (image != null)
            {
                image.texture = null;
            }
        
            if (tex != null)
            {
                tex.Stop();
                // Outside the editor the texture object is destroyed; in both cases the field is
                // cleared.
                if (!Application.isEditor)
                {
                    DestroyImmediate(tex);
                }
                tex = null;
            }
        }
    
        private void OnAppRunningInBackgroundChanged(LansaRex.AppRunningInBackgroundChanged e)
        {
        }
    
        public WebCamTexture GetTexture()
        {
            return tex;
        }
    
        public int GetPictureRotation()
        {
            // Negated to match the z rotation applied to the image each frame, so a reported 90
            // gives -90. Needs a created texture.
            return -tex.videoRotationAngle;
        }
    
        public bool IsPictureVerticallyMirrored()
        {
            return tex.videoVerticallyMirrored;
        }
    
        public bool IsWebCamSupported()
        {
            return WebCamTexture.devices.Length > 0;
        }
    
        public bool IsWebCamRunning()
        {
            return tex != null && tex.isPlaying;
        }
    
        public Texture2D GetTexture2D()
        {
            // Copies the current frame into a new Texture2D of the feed's size on each call, and
            // the caller owns the result. Needs a created texture.
            Texture2D LoadedTexture = new Texture2D(tex.width, tex.height);
            LoadedTexture.name = "WebCamWidget_WebCamTextureAsTexture2D";
            LoadedTexture.SetPixels32(tex.GetPixels32());
            return LoadedTexture;
        }

        private void InitializeWebCam()
        {
            if (tex != null)
            {
                tex.Stop();
                if (!Application.isEditor)
                {
                    DestroyImmediate(tex);
                    tex = null;
                }
            }
        
            if (WebCamTexture.devices.Length == 0)
            {
                return;
            }
        
            // A lone camera is used whichever way it faces, with positive x scale. With several
            // cameras, the first front-facing one is chosen and the parent is flipped on x,
            // mirroring the preview.
            if (WebCamTexture.devices.Length == 1)
            {
                WebCamDevice device = WebCamTexture.devices[0];
                tex = new WebCamTexture(device.name);
                tex.name = "WebCamWidget_WebCamTexture";
                tex.filterMode = FilterMode.Bilinear;
                image.texture = tex;
                tex.Play();
                imageParent.localScale = new Vector3(1 * m_ScaleFactor, 1 * m_ScaleFactor, 1 * m_ScaleFactor);
            }
            else
            {
                string FrontCamList = string.Empty;
            
                foreach (WebCamDevice cam in WebCamTexture.devices)
                {
                    if (cam.isFrontFacing)
                    {
                        FrontCamList = cam.name;
                        break;
                    }
                }

                tex = new WebCamTexture(FrontCamList);
                tex.name = "WebCamWidget_WebCamTexture";
                tex.filterMode = FilterMode.Bilinear;
                image.texture = tex;
                tex.Play();
                imageParent.localScale = new Vector3(-1 * m_ScaleFactor, 1 * m_ScaleFactor, 1 * m_ScaleFactor);
            }
        }

        private void UpdateImageSizeAndRotation()
        {
            if (tex == null)
            {
                return;
            }
        
            // Widths under 100 are skipped, so the one-shot sizing below waits until the texture
            // reports a larger resolution.
            if (tex.width < 100)
            {
                return;
            }
            if (!m_HasScaledRawImage)
            {
                // Stretches the longer side by the aspect ratio: 1280x720 gives scale (1.78, 1,
                // 1), and 720x1280 gives (1, 1.78, 1).
                if (tex.width > tex.height)
                {
                    transform.localScale = new Vector3(tex.width / (float) tex.height, 1, 1);
                }
                else
                {
                    transform.localScale = new Vector3(1, tex.height / (float) tex.width, 1);
                }
                m_HasScaledRawImage = true;
            }
        
            // Applied every frame, so changes in the reported angle are followed even after sizing
            // is done.
            image.rectTransform.localEulerAngles = new Vector3(0, 0, -tex.videoRotationAngle);

            image.uvRect = tex.videoVerticallyMirrored ? fixedRect : defaultRect;

        
        
            if (!m_hasSetImageAspect)
            {
                // The aspect is kept at least 1, so 720/1280 = 0.5625 becomes 1.78. At 90 or 270
                // degrees the width is derived from the height, otherwise the height from the
                // width. For example, a 400x400 rect at angle 0 becomes 400x711.
                float aspect = (float) tex.width / (float) tex.height;
                if (aspect < 1)
                {
                    aspect = 1 / aspect;
                }
            
                Vector2 sizeDelta = image.rectTransform.sizeDelta;
            
                if (tex.videoRotationAngle == 270 || tex.videoRotationAngle == 90)
                {
                    sizeDelta.x = sizeDelta.y * aspect;
                }
                else
                {
                    sizeDelta.y = sizeDelta.x * aspect;
                }
            
                image.rectTransform.sizeDelta = sizeDelta;
                m_hasSetImageAspect = true;
            }
        }
    }
}
