/*
 * Lazily created singleton that loads sprite atlases from asset bundles or Resources and looks
 * sprites up by name. Both loaders add a low-res or master suffix to the path. Because
 * LoadAllSpritesAtStart returns true, each atlas loaded so far has its sprites copied into a name
 * dictionary at once instead of being kept for per-name atlas queries. SetImageToSpriteFromAtlas
 * replaces an image's sprite with the atlas sprite of the same name.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.U2D;

public class AtlasLoader : MonoBehaviour
{
	static AtlasLoader m_Instance = null;
	
	Dictionary<SpriteAtlas, Sprite[]> m_AtlasSpriteDictionary = new Dictionary<SpriteAtlas, Sprite[]>();
	List<SpriteAtlas> m_Atlases = new List<SpriteAtlas>();
	Dictionary<string, Sprite> m_NameToSpriteDictionary = new Dictionary<string, Sprite>();
	
	public static AtlasLoader Instance
	{
		get
		{
			if (m_Instance == null)
			{
				// The first access builds a host object and marks it to persist across scene
				// loads, so later accesses reuse the same instance.
				var gm = new GameObject();
				gm.name = "AtlasLoader";
				gm.AddComponent<AtlasLoader>();
				
				DontDestroyOnLoad(gm);
				
				m_Instance = gm.GetComponent<AtlasLoader>();
			}
			
			return m_Instance;
		}
	}

	bool LoadAllSpritesAtStart
	{
		get { return true; }
	}
	
	bool UseLowRes
	{
		get
		{
			// systemMemorySize is reported in megabytes, so a machine reporting 999 loads the
			// _lowres variant and one reporting 1000 or more loads _master.
			return SystemInfo.systemMemorySize < 1000;
		}
	}

	void LoadSpritesFromSpriteAtlas(SpriteAtlas spriteAtlas)
	{
		if (spriteAtlas != null)
		{
			Sprite[] sprites = new Sprite[spriteAtlas.spriteCount];
			
			// Atlases that yield no sprites are not registered. Adding the same atlas twice makes
			// Add throw.
			if (spriteAtlas.GetSprites(sprites) > 0)
			{
				m_AtlasSpriteDictionary.Add(spriteAtlas, sprites);
				
				for (int i = 0; i < sprites.Length; ++i)
				{
					// Sprites taken from an atlas carry a "(Clone)" suffix, so it is stripped to
					// let lookups use plain names. A name repeated across atlases makes Add throw.
					sprites[i].name = sprites[i].name.Replace("(Clone)", string.Empty);
					m_NameToSpriteDictionary.Add(sprites[i].name, sprites[i]);
				}
			}
		}
	}
	
	public void LoadSpriteAtlasFromBundle(string path)
	{
		path += (UseLowRes ? "_lowres" : "_master");

		AssetBundle spriteAtlasBundle = null;
		spriteAtlasBundle = AssetBundle.LoadFromFile(path);
		if (spriteAtlasBundle != null)
		{
			Object[] spriteAtlasBundleObjects = spriteAtlasBundle.LoadAllAssets();
			
			for (int i = 0; i < spriteAtlasBundleObjects.Length; ++i)
			{
				if (LoadAllSpritesAtStart)
				{
					LoadSpritesFromSpriteAtlas(spriteAtlasBundleObjects[i] as SpriteAtlas);
				}
				else
				{
					m_Atlases.Add(spriteAtlasBundleObjects[i] as SpriteAtlas);
				}
			}
		}
		else
		{
			Debug.LogError("Asset bundle load failed: " + path);
		}
	}
	
	public void LoadSpriteAtlasFromResources(string path)
	{
		path += (UseLowRes ? "_lowres" : "_master");

		SpriteAtlas spriteAtlas = Resources.Load(path) as SpriteAtlas;
		if (LoadAllSpritesAtStart)
		{
			LoadSpritesFromSpriteAtlas(spriteAtlas);
		}
		else
		{
			m_Atlases.Add(spriteAtlas);
		}
	}
	
	public Sprite GetSprite(string name)
	{
		// The stored atlases are searched only while nothing has been extracted. Once any atlas is
		// extracted, only the name dictionary answers.
		if (m_AtlasSpriteDictionary == null || m_AtlasSpriteDictionary.Count == 0)
		{
			for (int i = 0; i < m_Atlases.Count; ++i)
			{
				Sprite sprite = m_Atlases[i].GetSprite(name);
				if (sprite != null)
				{
					return sprite;
				}
			}
		}
		else
		{
			if (m_NameToSpriteDictionary.ContainsKey(name))
			{
				return m_NameToSpriteDictionary[name];
			}
		}
		
		return null;
	}
	
	public static void SetImageToSpriteFromAtlas(Image targetImage, Sprite desiredSprite)
	{
		if (Instance != null && desiredSprite != null)
		{
			Sprite theSprite = Instance.GetSprite(desiredSprite.name);

			if (targetImage != null)
			{
				// Keeps the passed sprite when no atlas sprite shares its name.
				targetImage.sprite = theSprite != null ? theSprite : desiredSprite;
			}
		}
	}
}
