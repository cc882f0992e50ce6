/*
 * Speed maps an input of 0 to 1 onto the renderer's _Speed shader value of 0 to 2; Lerp clamps
 * values outside that range.
 */
using UnityEngine;

public class PRT_Dir_MeteorCorona : GalvoNor.BaseGameObject
{
    [SerializeField]
    private MeshRenderer m_Renderer;
    public float Speed
    {
        set { MaterialPropertyChanger.Instance.SetFloat(m_Renderer, "_Speed", Mathf.Lerp(0, 2, value)); }
    } 
}
