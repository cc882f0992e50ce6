/*
 * Runs in edit mode as well and pushes each rendered image through the assigned material before it
 * reaches the destination.
 */
using UnityEngine;

[ExecuteInEditMode]
public class CustomPost : MonoBehaviour
{

    public Material customPost;

    void OnRenderImage(RenderTexture sourceImage, RenderTexture destinationImage)
    {
        Graphics.Blit(sourceImage, destinationImage, customPost);
    }
}
