using UnityEngine;

namespace Frantics.Wrapper
{
	/// <summary>
	/// Texture scaler. Allows you to scale textures through the gpu, very fast. Usefull for various things like render textures: scaling, line, sphere,circle drawing etc.
	/// </summary>
	public class TextureScaler
	{
		/// <summary>
		/// Returns a scaled copy of given texture. 
		/// </summary>
		/// <param name="src">Source texture to scale</param>
		/// <param name="width">Destination texture width</param>
		/// <param name="height">Destination texture height</param>
		/// <param name="mode">Filtering mode</param>
		public static Texture2D scaled(Texture2D src, int width, int height, FilterMode mode = FilterMode.Trilinear)
		{
			Rect texR = new Rect(0, 0, width, height);
			// This must run first, because ReadPixels copies from the render target _gpu_scale
			// leaves active.
			_gpu_scale(src, width, height, mode);

			//Get rendered data back to a new texture
			Texture2D result = new Texture2D(width, height, TextureFormat.ARGB32, true);
            result.name = "ScaledTexture";
			// The readback is sized in pixels, matching the width×height render target.
			result.Resize(width, height);
			result.ReadPixels(texR, 0, 0, true);
			result.Apply(true);
			_release_active();
			return result;
		}

		/// <summary>
		/// Scales the texture data of the given texture.
		/// </summary>
		/// <param name="tex">Texure to scale</param>
		/// <param name="width">New width</param>
		/// <param name="height">New height</param>
		/// <param name="mode">Filtering mode</param>
		public static void scale(Texture2D tex, int width, int height, FilterMode mode = FilterMode.Trilinear)
		{
			Rect texR = new Rect(0, 0, width, height);
			_gpu_scale(tex, width, height, mode);

			// Update new texture
			tex.Resize(width, height);
			tex.ReadPixels(texR, 0, 0, true);
			tex.Apply(true);
			_release_active();
		}

		#region Internal

		/// <summary>
		/// Leaves rtt as the active render target for the caller's ReadPixels. The 0..1 pixel
		/// matrix lets the unit rect fill it at any size.
		/// </summary>
		static void _gpu_scale(Texture2D src, int width, int height, FilterMode fmode)
		{
			//We need the source texture in VRAM because we render with it
			src.filterMode = fmode;
			src.Apply(true);

			//Using RTT for best quality and performance. Thanks, Unity 5
			RenderTexture rtt = new RenderTexture(width, height, 32);

			//Set the RTT in order to render to it
			Graphics.SetRenderTarget(rtt);

			//Setup 2D matrix in range 0..1, so nobody needs to care about sized
			GL.LoadPixelMatrix(0, 1, 1, 0);

			//Then clear & draw the texture to fill the entire RTT.
			GL.Clear(true, true, new Color(0, 0, 0, 0));
			Graphics.DrawTexture(new Rect(0, 0, 1, 1), src);
		}

		/// <summary>
		/// Unbinds and frees the render target left active by _gpu_scale.
		/// </summary>
		static void _release_active()
		{
			RenderTexture rtt = RenderTexture.active;
			RenderTexture.active = null;
			if (rtt != null)
			{
				rtt.Release();
				Object.DestroyImmediate(rtt);
			}
		}
		#endregion
	}
}
