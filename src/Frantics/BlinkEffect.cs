/*
 * Moves every renderer under a given object onto instances of a replacement material for a set
 * time, then puts back copies of the originals. While the blink runs, it writes 1 - p into each
 * instance's _Ghost float as progress p climbs from 0 past 1. The coroutine reverts leftovers,
 * caches copies of each renderer's current materials in the dictionary, then replaces them,
 * carrying over colour and normal textures. RevertToOriginalMaterials destroys what each cached
 * renderer holds, reassigns the copies and starts an empty dictionary, so entries exist only while
 * a blink is applied.
 */
using System.Collections;
using System.Collections.Generic;
using GalvoNor;
using UnityEngine;

namespace Frantics
{
	public class BlinkEffect : BaseGameObject 
	{
		/// <summary>
		/// Template cloned once per material slot in ReplaceMaterials; it must be assigned before
		/// StartBlinking, since its name is read there.
		/// </summary>
		[SerializeField]
		private Material m_ReplacementMaterial;

		public Material ReplacementMaterial
		{
			get{ return m_ReplacementMaterial; }
			set{ m_ReplacementMaterial = value; }
		}
		
		/// <summary>
		/// Maps each renderer to copies of its pre-blink materials; CacheMaterials fills it and
		/// RevertToOriginalMaterials swaps it for an empty one.
		/// </summary>
		private Dictionary<Renderer, Material[]> m_OriginalMaterialsDictionary = new Dictionary<Renderer, Material[]>();

		private bool m_IsBlinking = false;
		public bool IsBlinking { get { return m_IsBlinking; } }
		
		private IEnumerator m_BlinkingCR = null;
		
		/// <summary>
		/// Destroys copies still cached when the object goes away mid-blink; after a completed
		/// revert the dictionary is empty and nothing runs.
		/// </summary>
		protected override void OnDestroy()
		{
			base.OnDestroy();

			foreach (var pair in m_OriginalMaterialsDictionary)
			{
				if(pair.Value != null && pair.Value.Length > 0)
				{
					for(int i = 0; i < pair.Value.Length; i++)
					{
						pair.Value[i].mainTexture = null;	
						Destroy(pair.Value[i]);
						pair.Value[i] = null;
					}
				}
			}
		}
		
		/// <summary>
		/// Stopping first reverts any current blink, so a second call restarts the timer instead of
		/// running two coroutines over the same renderers.
		/// </summary>
		public void StartBlinking(GameObject parentObject, float duration)
		{
			StopBlinking();
			
			m_BlinkingCR = BlinkingCoroutine(parentObject, duration);
			
			StartCoroutine(m_BlinkingCR);
		}
		
		public void StopBlinking()
		{
			if(m_BlinkingCR != null)
			{
				StopCoroutine(m_BlinkingCR);
				m_BlinkingCR = null;
			}
			
			RevertToOriginalMaterials();
			
			m_IsBlinking = false;
		}
		
		private IEnumerator BlinkingCoroutine(GameObject parentObject, float duration)
		{
			// Unity runs a started coroutine up to its first yield at once, so this flag is
			// already true when StartBlinking returns.
			m_IsBlinking = true;
			
			// Clears leftover entries so the Dictionary.Add calls in CacheMaterials do not throw
			// on a renderer cached earlier.
			RevertToOriginalMaterials();
			
			CacheMaterials(parentObject);
			
			var allRenderers = ReplaceMaterials(parentObject);
			var timeStamp = Time.time;
			
			float p = 0.0f;
			
			// p is elapsed time over duration: with duration 2, after 0.5 s _Ghost is 0.75; the
			// loop ends after the first frame where p passes 1, and a zero duration gives NaN and
			// ends it after one frame.
			while(p <= 1.0f)
			{
				p = (Time.time - timeStamp) / duration;
				for(int i = 0; i < allRenderers.Length; i++)
				{
					if(allRenderers[i] != null && allRenderers[i].materials != null)
					{
						for(int j = 0; j < allRenderers[i].materials.Length; j++)
						{
							if(allRenderers[i].materials[j] != null)
							{
								// The replacement shader may lack _Ghost, so the property is
								// checked before writing.
								if(allRenderers[i].materials[j].HasProperty("_Ghost"))
								{
									allRenderers[i].materials[j].SetFloat("_Ghost", 1.0f - p);
								}
							}
						}
					}
				}
				yield return null;
			}
			
			RevertToOriginalMaterials();
			
			m_IsBlinking = false;
		}
		
		private Renderer[] CacheMaterials(GameObject parentObject)
		{
			var renderers = parentObject.GetComponentsInChildren<Renderer>();
			
			for (int i = 0; i < renderers.Length; i++) 
			{
				var materials = new Material[renderers[i].materials.Length];
				
				for (int j = 0; j < materials.Length; j++) 
				{
					materials [j] = new Material (renderers[i].materials[j]);
					materials [j].name = renderers[i].materials[j].name;
				}

				m_OriginalMaterialsDictionary.Add(renderers[i], materials);
			}
			
			return renderers;
		}
		
		private void RevertToOriginalMaterials()
		{
			//We need to check for excess materials on the object, and destroy them
			
			foreach (var pair in m_OriginalMaterialsDictionary)
			{
				if(pair.Key != null)
				{
					// Destroys the replacement instances still assigned; renderers destroyed
					// meanwhile are skipped and get nothing reassigned.
					for(int i = 0; i < pair.Key.materials.Length; i++)
					{
						Destroy(pair.Key.materials[i]);
					}
					
					//This will take the materials from the original materials
					//and then set them on the renderer
					Material[] materials = new Material[pair.Value.Length];
					
					for(int i = 0; i < pair.Value.Length; i++)
					{
						materials[i] = pair.Value[i];
					}
					
					pair.Key.materials = materials;
				}
			}
			
			m_OriginalMaterialsDictionary = new Dictionary<Renderer, Material[]>();
		}
	
		/// <summary>
		/// Gives each slot its own replacement instance, so the slot count matches the original;
		/// textures are read from the old materials before the array is swapped.
		/// </summary>
		private Renderer[] ReplaceMaterials(GameObject parentObject)
		{
			var allRenderers = parentObject.GetComponentsInChildren<Renderer>();

			for (int i = 0; i < allRenderers.Length; i++)
			{
				if(allRenderers[i] != null)
				{
					var oldMaterials = allRenderers[i].materials;
					var materials = new Material[oldMaterials.Length];
					
					for(int j = 0; j < materials.Length; j++)
					{
						materials[j] = new Material(ReplacementMaterial);
						
						materials[j].name = ReplacementMaterial.name + " (Instance)";
						
						var origMatColorCLR = GetColorCLRTexture(allRenderers[i].materials[j]);
						if(origMatColorCLR != null)
						{
							materials[j].SetTexture("_ColorCLR", origMatColorCLR);
						}
						
						var origMatNormalMap = GetNormalMapTexture(allRenderers[i].materials[j]);
						if(origMatNormalMap != null)
						{
							materials[j].SetTexture("_NormalMap", origMatNormalMap);
						}
					}
					
					//Set all the materials
					allRenderers[i].materials = materials;
					
					// Old instances are destroyed only after the new ones are assigned; their
					// contents survive as the copies CacheMaterials made.
					for(int j = 0; j < oldMaterials.Length; j++)
					{
						Destroy(oldMaterials[j]);
					}
				}
			}
			
			return allRenderers;
		}
		
		/// <summary>
		/// Prefers a non-null _ColorCLR texture, falls back to _MainTex, and returns null if
		/// neither is set.
		/// </summary>
		private Texture GetColorCLRTexture(Material mat)
		{
			if(mat.HasProperty("_ColorCLR"))
			{
				var tex = mat.GetTexture("_ColorCLR");
				if(tex != null)
				{
					return tex;	
				}
			}

			if(mat.HasProperty("_MainTex"))	
			{
				var tex = mat.GetTexture("_MainTex");
				if(tex != null)
				{
					return tex;
				}
			}
			
			return null;
		}
		
		private Texture GetNormalMapTexture(Material mat)
		{
			if(mat.HasProperty("_NormalMap"))
			{
				var tex = mat.GetTexture("_NormalMap");
				if(tex != null)
				{
					return tex;	
				}
			}

			if(mat.HasProperty("_BumpMap"))	
			{
				var tex = mat.GetTexture("_BumpMap");
				if(tex != null)
				{
					return tex;
				}
			}
			
			return null;
		}
	}
}
