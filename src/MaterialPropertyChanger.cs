using GalvoNor;
using UnityEngine;

/// <summary>
/// Allows us to quickly and easily modify values on MaterialPropertyBlocks to be applied to Renderers.
/// MaterialPropertyBlocks are applied per renderer and prevent the render from being batched.
/// Also, everytime a MaterialPropertyBlock is passed into a renderer. This throws away the old one and so we have to be sure
/// to retrieve the PropertyBlock (This should be the same object as the one we pass in so god knows why this is needed. Unity?)
/// </summary>
public class MaterialPropertyChanger : BaseGameObject
{
    private static MaterialPropertyChanger m_Instance;
    private MaterialPropertyBlock m_MaterialPropertyBlock;
    
    /// <summary>
    /// Creates its own host object on first use and keeps it across scene loads. One block is
    /// shared by every renderer.
    /// </summary>
    public static MaterialPropertyChanger Instance
    {
        get
        {
            if (m_Instance == null)
            {
                GameObject obj = new GameObject("MaterialPropertyChanger");
                m_Instance = obj.AddComponent<MaterialPropertyChanger>();
                DontDestroyOnLoad(obj);
            }
            return m_Instance;
        }
    }
    
    /// <summary>
    /// AddComponent runs Awake immediately, so the block exists before Instance returns.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        m_MaterialPropertyBlock = new MaterialPropertyBlock();
    }

    public void SetColor(Renderer renderer, string propertyName, Color color)
    {
        if(renderer == null) return;
        
        // Just in case something else is using the propertyblock. We clear each time we use it then pass it back to the renderer
        // We can only hope it does not get overriden in the process. This has happened before and has been a massive pain in the backside to figure out why a material violently flickers between two colors :(
        m_MaterialPropertyBlock.Clear();
        // The shared block may still hold values from another renderer. Clear it, then read this
        // renderer's overrides so they are kept.
        renderer.GetPropertyBlock(m_MaterialPropertyBlock);
        m_MaterialPropertyBlock.SetColor(propertyName, color);
        // The block only affects the renderer through this call. Editing the block afterwards
        // changes nothing on screen.
        renderer.SetPropertyBlock(m_MaterialPropertyBlock);
        // For some reason we have to repass the material property block back into the renderer to update the shader.
        // Returning the material block via renderer.getPropertyBlock does not assign it to the renderer for some reason
        // https://forum.unity3d.com/threads/material-property-block-override-not-working.533752/
    }

    /// <summary>
    /// Same clear, read, set, write-back order as SetColor, for the same reasons.
    /// </summary>
    public void SetFloat(Renderer renderer, string propertyName, float value)
    {
        if (renderer == null) return;
        
        m_MaterialPropertyBlock.Clear();
        renderer.GetPropertyBlock(m_MaterialPropertyBlock);
        m_MaterialPropertyBlock.SetFloat(propertyName, value);
        renderer.SetPropertyBlock(m_MaterialPropertyBlock);
    }

    public void SetTexture(Renderer renderer, string propertyName, Texture texture)
    {
        if (renderer == null) return;
        
        m_MaterialPropertyBlock.Clear();
        renderer.GetPropertyBlock(m_MaterialPropertyBlock);
        m_MaterialPropertyBlock.SetTexture(propertyName, texture);
        renderer.SetPropertyBlock(m_MaterialPropertyBlock);
    }

    public void SetVector(Renderer renderer, string propertyName, Vector4 vector)
    {
        if (renderer == null) return;

        m_MaterialPropertyBlock.Clear();
        renderer.GetPropertyBlock(m_MaterialPropertyBlock);
        m_MaterialPropertyBlock.SetVector(propertyName, vector);
        renderer.SetPropertyBlock(m_MaterialPropertyBlock);
   }
}
