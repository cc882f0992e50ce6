/*
 * Draws the camera's image as horizontal bands that slide sideways over a separately rendered
 * background, all driven by one transition amount. Each Update makes sure a screen-sized
 * background texture exists. It then re-renders the camera into that texture with only the
 * background layers, while the image effects from this component onward are switched off.
 * OnRenderImage blits that background to the output and draws the normal image on top as textured
 * quads, one per band. Each band is offset by a damped oscillation whose settings blend from the
 * bottom band to the top one.
 */
using UnityEngine;
using System.Linq;

/* This sits on the camera, applies the texture from RenderImage to the effect. It get's the shader, etc. */
[RequireComponent (typeof (Camera))]
[ExecuteInEditMode]
public class TransitionEffect : MonoBehaviour
{
    private const string SCENE_BACKGROUND_LAYER = "SceneBackground";
    
    [SerializeField]
    [Range(-1,1)]
    [Tooltip("The current progress of the transition.  0 is unprogressed, 1 transitions to the right, -1 to the left")]
    private float m_transitionAmount = 0;

    [SerializeField]
    private Settings m_topSettings;

    [SerializeField]
    private Settings m_bottomSettings;
    

    [SerializeField]
    private int m_numBands = 8;

    [SerializeField]
    [Range(0,1)]
    [Tooltip("How much of the availble space the band fills.")]
    private float m_bandHeight = 1;

    [SerializeField]
    [Range(0,1)]
    [Tooltip("How much the texture squishes with the band height.")]
    private float m_vHeight = 1;

    [SerializeField]
    [Tooltip("Background layers are rendered behind the effect")]
    private LayerMask m_sceneBackgroundLayer;

    /// <summary>
    /// Tuning for one end of the band stack: the bottom band uses m_bottomSettings, the top band
    /// uses m_topSettings, and the bands between blend linearly.
    /// </summary>
    [System.Serializable]
    private class Settings
    {
        [Range(0,1)]
        [Tooltip("How far into the transition before this end of the transition moves.  The transition speed is set by the remaining time.")]
        public float m_Delay;
        
        [Tooltip("The number of oscilations that will be performed across the duration of the transition")]
        public float m_numOscilations;
        
        [Tooltip("The power function that is applied to the damping.  At the wholly in point, then the oscilations are 100% damped, at wholly out they are 0% damped.  Realistic physics would have a value greater than one.")]
        public float m_dampingPower;

        /// <summary>
        /// Returns a band's horizontal offset in screen widths. Example: blended delay 0.2,
        /// duration 0.8 and transitionValue 0.6 give t 0.5. Damping power 2 then gives damping
        /// 0.25, and one oscillation gives an angle of π, so the result is -0.25 and the band
        /// swings slightly the other way. At t 1 the angle is 0 and damping is 1, so the result is
        /// ±1, a full width off screen.
        /// </summary>
        public static float CalcXValue(float transitionValue, Settings a, Settings b, float alpha, float duration)
        {
            float xPos;
            float delay = Mathf.Lerp(a.m_Delay, b.m_Delay, alpha);
            float numOscilations = Mathf.Lerp(a.m_numOscilations, b.m_numOscilations, alpha);
            float dampingPower = Mathf.Lerp(a.m_dampingPower, b.m_dampingPower, alpha);

            float xPosAbs = Mathf.Abs(transitionValue);
            float xPosSign = Mathf.Sign(transitionValue);
       
            // Caps the duration so the motion ends by a transition amount of 1, given this band's
            // delay.
            duration = Mathf.Min(duration, 1-delay);
            //we're in the delay, early out, it's before the transition has started
            if(xPosAbs <= delay) 
            {
                xPos = 0;
            }
            else
            {   
                float t = Mathf.Clamp01((xPosAbs - delay)/duration);
                
                float damping = Mathf.Pow(t, dampingPower);
                
                // The angle falls from 2π·numOscilations to 0, so the cosine ends at 1 and the
                // band lands exactly at ±1.
                float rad = Mathf.Lerp(2*Mathf.PI*numOscilations, 0, t);
                xPos = xPosSign*damping*Mathf.Cos(rad);

            }
            return xPos;
        }
    }

    private Material m_material;
    private RenderTexture m_backgroundTexture;
    private MonoBehaviour[] m_fullPostFX;
    private bool[] m_postFxStatus;
    private Camera m_camera;
    private bool m_isInit = false;

    void Awake()
    {
        init();
    }

    void Update()
    {
        // Runs init here if Awake has not.
        if(!m_isInit)
        {
            init();
        }
        check_background_texture();
        capture_camera();
    }

    void OnRenderImage(RenderTexture src, RenderTexture dest)
    {
        // Saves the active target so it can be restored. Drawing goes straight into dest with a
        // 0–1 orthographic projection in which y 0 is the bottom of the screen.
        var lastRT = RenderTexture.active;
        
        RenderTexture.active = dest;
        GL.PushMatrix();
        GL.LoadProjectionMatrix(Matrix4x4.identity);
        GL.LoadOrtho();
        
        // Keeps every band at least a pixel tall.
        var bandNum = System.Math.Min(m_numBands, Screen.height);
        
        // The background captured in Update goes down first, so bands that have slid away uncover
        // it.
        if(m_backgroundTexture != null)
            Graphics.Blit(m_backgroundTexture, dest);

        m_material.mainTexture = src;
        m_material.SetPass(0);
        
        // Used as the duration for every band. Each band's delay is at most the larger end delay,
        // so all bands move for the same span and differ only in when they start.
        var maxDelay = 1-Mathf.Max(m_topSettings.m_Delay, m_bottomSettings.m_Delay);
        // Draw the full screen texture as a bunch of horizontal bands
        GL.Begin(GL.QUADS);

        float depth = 0.1f;
        // Each band's slot is 1/bandNum tall and padding is half a slot. With 8 bands, band 0 is
        // centred at 0.0625, and with m_bandHeight 0.5 it covers y 0.03125 to 0.09375.
        float vPadding = 0.5f/bandNum;
        float hPadding = 0.5f/bandNum;
        for (int i = 0; i < bandNum; i++)
        {
            float yc = (i+0.5f)*2.0f*vPadding; //in the center of the band
            float yt = yc - vPadding*m_bandHeight;
            float yb = yc + vPadding*m_bandHeight;

            float xc = (i+0.5f)*hPadding*2.0f; //in the center of the band
            // Texture v range: at m_vHeight 1 the band samples its whole slot of the source,
            // squishing the image into the thinner band; at 0 it samples only the part it covers.
            float xt = Mathf.Lerp(xc - hPadding*m_bandHeight, xc - hPadding, m_vHeight);
            float xb = Mathf.Lerp(xc + hPadding*m_bandHeight, xc + hPadding, m_vHeight);
            //alpha for interpolation/lerping
            float alpha = i/(float)(bandNum-1);

            //value of the transition curve
            float xPos = Settings.CalcXValue(m_transitionAmount, m_bottomSettings, m_topSettings, alpha, maxDelay);
            //map the transition value to the screen and texture coord extents
            float xPos0 =   xPos;
            // Each quad spans one screen width from the offset with u running 0 to 1, so an offset
            // of 1 puts the band fully past the right edge.
            float xPos1 =   xPos+1;
  
            GL.TexCoord2(0, xt);
            GL.Vertex3(xPos0, yt, depth);
            GL.TexCoord2(0, xb);
            GL.Vertex3(xPos0, yb, depth);
            GL.TexCoord2(1, xb);
            GL.Vertex3(xPos1, yb, depth);
            GL.TexCoord2(1, xt);
            GL.Vertex3(xPos1, yt, depth);
        }                

        GL.End();
        GL.PopMatrix();

        RenderTexture.active = lastRT;

    }

    private void init()
    {
        m_material = new Material(Shader.Find("Hidden/TransitionBandSlide"));
        // Keeps the material out of saved scenes and builds and stops it being unloaded as unused.
        m_material.hideFlags = HideFlags.DontSaveInEditor | HideFlags.DontSaveInBuild | HideFlags.DontUnloadUnusedAsset;
        m_camera = GetComponent<Camera>();
        find_postfx();
        m_isInit = true;
    }

    private void find_postfx()
    {
        var components = GetComponents<MonoBehaviour>();
        bool foundSelf = false;
        // Collects components from this one onward in component order, this one included, that
        // define OnRenderImage without ImageEffectOpaque. They are turned off during the
        // background render, which also keeps this effect from running inside its own capture.
        m_fullPostFX = components.Where(b => 
        {
            bool isPostFX = false;
            foundSelf |= (b == this);
            var type = b.GetType();
            var method = type.GetMethod("OnRenderImage", 
            System.Reflection.BindingFlags.Public 
            | System.Reflection.BindingFlags.NonPublic 
            | System.Reflection.BindingFlags.Instance);
            if(method != null)
            {
                if(foundSelf && !method.GetCustomAttributes(typeof(ImageEffectOpaque), true).Any())
                {
                    isPostFX = true;
                }
            }
            return isPostFX;
        }).ToArray();
        // Reallocated only when the count changes.
        if(m_postFxStatus == null || m_postFxStatus.Length != m_fullPostFX.Length)
        {
            m_postFxStatus = new bool[m_fullPostFX.Length];
        }
    }
    private void capture_camera()
    {
        if(m_camera != null)
        {
            // These camera settings are restored after the extra render, so the frame's normal
            // render is unchanged.
            var target = m_camera.targetTexture;
            var culling = m_camera.cullingMask;
            var path = m_camera.renderingPath;

            for (int i=0; i<m_fullPostFX.Length; ++i)
            {
                m_postFxStatus[i] = m_fullPostFX[i].enabled;
                m_fullPostFX[i].enabled = false;
            }
            
            m_camera.targetTexture = m_backgroundTexture;
            // Only the layers in m_sceneBackgroundLayer reach the background, rendered with the
            // forward path.
            m_camera.cullingMask = m_sceneBackgroundLayer;
            m_camera.renderingPath = RenderingPath.Forward;
            m_camera.Render();
            
            for (int i=0; i<m_fullPostFX.Length; ++i)
            {
                m_fullPostFX[i].enabled = m_postFxStatus[i];
            }

            m_camera.renderingPath = path;
            m_camera.cullingMask = culling;
            m_camera.targetTexture = target;
        }
    }
    private void check_background_texture()
    {
        //do Update stuff if screen has resized
        if(m_backgroundTexture == null 
            || m_backgroundTexture.width != Screen.width
            || m_backgroundTexture.height != Screen.height)
        {      
            // Recreated whenever the texture is missing or the screen size changes. It has a
            // 24-bit depth buffer and uses a half-float format when the camera allows HDR.
            m_backgroundTexture = new RenderTexture(Screen.width, Screen.height, 24, 
                m_camera.allowHDR? RenderTextureFormat.ARGBHalf : RenderTextureFormat.ARGB32);
        }
    }

}
