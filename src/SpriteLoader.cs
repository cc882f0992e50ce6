using UnityEngine;
using UnityEngine.UI;
using U = UnityEngine;

public class SpriteLoader : MonoBehaviour
{
	#region Vars
	Image m_CachedImage = null;

	public Image CachedImage
	{
		get
		{
			if (m_CachedImage == null)
				m_CachedImage = GetComponent<Image>();
			return m_CachedImage;
		}
	}
	#endregion

	#region MonoBehaviours
	/// <summary>
	/// Runs on every enable, not only the first, so the sprite is looked up again each time.
	/// </summary>
	void OnEnable()
	{
		LoadImage();
	}
	#endregion


	#region Image Helpers
	/// <summary>
	/// Here, our CustomImage (this object) is caching the image we want. Let's update our sprite from our
	/// Atlasloader.
	/// </summary>
	void LoadImage()
	{
		// The current sprite's name is the atlas lookup key. With no Image or no sprite nothing
		// happens, and a miss keeps the existing sprite.
		if( CachedImage != null && CachedImage.sprite != null) {
			string spriteName = CachedImage.sprite.name;

			Sprite retrievedSprite = AtlasLoader.Instance.GetSprite(spriteName);
			if (retrievedSprite != null)
				CachedImage.sprite = retrievedSprite;
		}
	}
	#endregion

}//END
