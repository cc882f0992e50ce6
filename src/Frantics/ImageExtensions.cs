using UnityEngine;
using UnityEngine.UI;

namespace Frantics
{
	/// <summary>
	/// Helpers called on UI images.
	/// </summary>
	public static class ImageExtensions
	{
		#region Sprites

		/// <summary>
		/// Shows the sprite on the image, taking the copy with the same name from the loaded sprite
		/// atlas when there is one (see AtlasLoader.SetImageToSpriteFromAtlas, which does the work).
		/// </summary>
		public static void SetImageToSpriteFromAtlas(this Image image, Sprite sprite)
		{
			AtlasLoader.SetImageToSpriteFromAtlas(image, sprite);
		}

		#endregion
	}
}
