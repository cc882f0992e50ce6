using System;
using UnityEngine;

public static class PictureHelper
{
	static int m_PixtureDimension = 256;
	static float m_DarkImagePixelValueThreshold = 0.3f;
	static float m_MaxColorMultiplier = 3.5f;

	/// <summary>
	/// Crops the centre square into a 256×256 image, optionally rotates or flips it in a second
	/// pass, then brightens it if dark. Only an absolute rotate of 90, 180 or 270 turns it.
	/// </summary>
	public static Texture2D MakePicture(Texture2D rawImage, int rotate, bool flip)
	{
		rawImage.filterMode = FilterMode.Trilinear;
		// Uploads the pixels and mipmaps so DrawTexture samples current data.
		rawImage.Apply(true);

		RenderTexture rt = new RenderTexture(m_PixtureDimension, m_PixtureDimension, 32);
		Graphics.SetRenderTarget(rt);

		// The view covers only the centre square. For 640×480, ratio is 0.375 and x spans 0.125 to
		// 0.875, which is the middle 480 columns.
		bool isPortriatFile = rawImage.height > rawImage.width;
		if (isPortriatFile)
		{
			float ratio = rawImage.width / (float)rawImage.height / 2f;
			GL.LoadPixelMatrix(0, 1, 0.5f + ratio, 0.5f - ratio);
		}
		else
		{
			float ratio = rawImage.height / (float)rawImage.width / 2f;
			GL.LoadPixelMatrix(0.5f - ratio, 0.5f + ratio, 1, 0);
		}

		GL.Clear(true, true, new Color(0f, 0f, 0f, 0f));
		Graphics.DrawTexture(new Rect(0, 0, 1, 1), rawImage);

		Texture2D croppedImge = new Texture2D(m_PixtureDimension, m_PixtureDimension, TextureFormat.RGB24, false);
        croppedImge.name = "PictureHelperCroppedPicture";
		croppedImge.filterMode = FilterMode.Trilinear;
		// ReadPixels copies from rt, which is still the active render target.
		croppedImge.ReadPixels(new Rect(0, 0, m_PixtureDimension, m_PixtureDimension), 0, 0, false);
		croppedImge.Apply(false);

		if (rotate > 0 || flip)
		{
			if (flip)
			{
				GL.LoadPixelMatrix(1, 0, 1, 0);

				// With exactly one camera device, this call replaces the mirrored matrix, so no
				// mirror is applied.
				if (WebCamTexture.devices.Length == 1)
				{
					GL.LoadPixelMatrix(0, 1, 1, 0);
				}
			}
			else
			{
				GL.LoadPixelMatrix(0, 1, 1, 0);
			}

			// Using Abs makes -90 take the 90 case. Any other value leaves the image unrotated.
			int mod = Math.Abs(rotate);
			switch (mod)
			{
				case 90:
					// Rotating the unit square about the origin moves it outside 0..1. The
					// translation brings it back, so it still fills the target.
					GL.MultMatrix(Matrix4x4.TRS(new Vector3(1, 0, 0), Quaternion.Euler(0f, 0f, 90f), Vector3.one));
				break;

				case 180:
					GL.MultMatrix(Matrix4x4.TRS(new Vector3(1, 1, 0), Quaternion.Euler(0f, 0f, 180f), Vector3.one));
				break;

				case 270:
					GL.MultMatrix(Matrix4x4.TRS(new Vector3(0, 1, 0), Quaternion.Euler(0f, 0f, 270f), Vector3.one));
				break;
			}

			GL.Clear(true, true, new Color(0f, 0f, 0f, 0f));

			Graphics.DrawTexture(new Rect(0, 0, 1, 1), croppedImge);

			croppedImge.ReadPixels(new Rect(0, 0, m_PixtureDimension, m_PixtureDimension), 0, 0, false);
			croppedImge.Apply(false);
		}

		RenderTexture.active = null;
		rt.Release();
		UnityEngine.Object.Destroy(rt);

		AdjustDarkImage(croppedImge);

		return croppedImge;
	}

	// For some reason WebCamTexture can return dark textures, this method adjusts the pixel colors after it gets a webcam image to make it brighter
	private static void AdjustDarkImage(Texture2D texture)
	{
		if (texture == null)
		{
			return;
		}

		Color[] pixels = texture.GetPixels();
		if (pixels == null || pixels.Length == 0)
		{
			return;
		}

		float averageIntesityValue = 0f;
		for (int i = 0; i < pixels.Length; i++) // Every pixel has a value from 0f to 1f. Black = 0, white = 1
		{
			averageIntesityValue += (pixels[i].r + pixels[i].g + pixels[i].b) / 3f;
		}

		// This divides by 256×256, which equals the pixel count of the textures MakePicture
		// creates.
		averageIntesityValue /= (m_PixtureDimension * m_PixtureDimension); // Average image intensity value from 0f to 1f

		if (averageIntesityValue > 0f && averageIntesityValue < m_DarkImagePixelValueThreshold) // Adjust the colors of the texture if the image is way too dark
		{
			// For example, an average of 0.1 gives 3. Averages below about 0.086 all get the 3.5
			// cap. An all-black image is left unchanged.
			float multiplier = Mathf.Clamp(m_DarkImagePixelValueThreshold / averageIntesityValue, 0f, m_MaxColorMultiplier); // Adjust colors by multiplying with this depending on how dark the image was and how much dark image we should allow
			Color[] newPixels = new Color[pixels.Length];
			for (int i = 0; i < newPixels.Length; i++)
			{
				// Multiply the color values by a multiplier, clamp not needed here, because it's taken care of in multiplier calculations
				newPixels[i].r = pixels[i].r * multiplier;
				newPixels[i].g = pixels[i].g * multiplier;
				newPixels[i].b = pixels[i].b * multiplier;
			}

			texture.SetPixels(newPixels);
			texture.Apply();
		}
	}
}
