/*
 * Replaces one material slot on the attached Renderer: slot 0 for the pillow and slot 1 for the
 * rim.
 */
using UnityEngine;
using GalvoNor;

public class PillowMaterialController : GalvoNor.BaseGameObject
{
    public void ChangePillowMaterial(Material mat)
    {
        Renderer rend = GetComponent<Renderer>();
        // Works on the array that sharedMaterials returns and assigns the whole array back,
        // because changing one element alone does not update the renderer.
        Material[] newSharedMaterials = rend.sharedMaterials;
        newSharedMaterials[0] = mat;
        rend.sharedMaterials = newSharedMaterials;

    }

    public void ChangeRimMaterial(Material mat)
    {
        Renderer rend = GetComponent<Renderer>();
        Material[] newSharedMaterials = rend.sharedMaterials;
        // The renderer needs at least two material slots, or indexing slot 1 throws.
        newSharedMaterials[1] = mat;
        rend.sharedMaterials = newSharedMaterials;
    }
}
