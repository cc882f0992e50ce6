// Stand-in for the engine's Graphics (UnityEngine): there is no graphics device, so blits and draws do nothing.
namespace UnityEngine
{
    public static class Graphics
    {
        public static void Blit(Texture source, RenderTexture dest)
        {
        }

        public static void Blit(Texture source, RenderTexture dest, Material mat)
        {
        }

        public static void SetRenderTarget(RenderTexture rt)
        {
        }

        public static void DrawTexture(Rect screenRect, Texture texture)
        {
        }
    }
}
