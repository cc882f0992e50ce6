/*
 * Moves every renderer under the given object, except those carrying BlinkRimIgnore, onto
 * instances of the replacement material for the duration, then puts back copies of its original
 * materials. Before the wait, each replaced material's _Tint is set once to the player's avatar
 * colour when SetPlayer has supplied a player. StartBlinking stops any running blink, sets the
 * flag and starts the coroutine; the coroutine reverts, caches, replaces and tints, waits, then
 * reverts and clears the flag.
 */
using System.Collections;
using System.Collections.Generic;
using Frantics.PlayerComponents;
using GalvoNor;
using UnityEngine;

namespace Frantics
{
	public class BlinkRimEffect : BaseGameObject 
	{
		[SerializeField]
		private Material m_ReplacementMaterial;

		public Material ReplacementMaterial
		{
			get{ return m_ReplacementMaterial; }
			set{ m_ReplacementMaterial = value; }
		}

		private IEnumerator m_BlinkingCR = null;
		/// <summary>
		/// Source of the tint colour; while it is null, _Tint keeps the replacement material's own
		/// value.
		/// </summary>
		private ServerPlayer m_Player = null;
		private bool m_IsBlinking = false;
		private Dictionary<Renderer, Material[]> m_OriginalMaterialsDictionary = new Dictionary<Renderer, Material[]>();
		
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

		public void SetPlayer(ServerPlayer player)
		{
			m_Player = player;
		}
		
		/// <summary>
		/// Stopping first restores any current blink, so a repeat call restarts the timer instead
		/// of stacking coroutines.
		/// </summary>
		public void StartBlinking(GameObject parentObject, float duration)
		{
			StopBlinking();
			
			m_BlinkingCR = BlinkingCoroutine(parentObject, duration);
			
			// Set before StartCoroutine, so the coroutine can clear it when it finishes.
			m_IsBlinking = true;

			StartCoroutine(m_BlinkingCR);
		}

		/// <summary>
		/// True from StartBlinking until the coroutine ends or StopBlinking runs.
		/// </summary>
		public bool IsBlinking()
		{
			return m_IsBlinking;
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
			// Clears leftovers so Dictionary.Add in CacheMaterials does not throw for a renderer
			// already cached.
			RevertToOriginalMaterials();
			
			CacheMaterials(parentObject);
			
			var allRenderers = ReplaceMaterials(parentObject);
			

			// Only renderers that ReplaceMaterials actually swapped are tinted; ignored ones still
			// hold their own materials. The colour is written once, not per frame.
			for(int i = 0; i < allRenderers.Length; i++)
			{
				if(allRenderers[i] != null)
				{
					if (allRenderers[i].GetComponent<BlinkRimIgnore>() != null)
					{
						continue;
					}
					for(int j = 0; j < allRenderers[i].materials.Length; j++)
					{
						if (m_Player != null)
						{
							allRenderers[i].materials[j].SetColor("_Tint", m_Player.PlayerData.AvatarColor);
						}
					}
				}
			}
			
			var timeStamp = Time.time;
			
			float p = 0.0f;
			
			// Pure wait: with duration 0.5 the loop ends on the first frame more than 0.5 s after
			// the start.
			while(p <= 1.0f)
			{
				p = (Time.time - timeStamp) / duration;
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
				if(renderers[i] != null)
				{
					// Ignored renderers are never cached, so RevertToOriginalMaterials never
					// destroys or replaces their materials.
					if (renderers[i].GetComponent<BlinkRimIgnore>() != null)
					{
						continue;
					}
					var materials = new Material[renderers[i].materials.Length];

					for (int j = 0; j < materials.Length; j++)
					{
						materials[j] = new Material(renderers[i].materials[j]);
						materials[j].name = renderers[i].materials[j].name;
					}

					m_OriginalMaterialsDictionary.Add(renderers[i], materials);
				}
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
					// Destroys the replacement instances before reassigning the cached copies;
					// renderers destroyed meanwhile are skipped.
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
			
			// After this, later reverts and OnDestroy find nothing to restore or destroy.
			m_OriginalMaterialsDictionary = new Dictionary<Renderer, Material[]>();
		}
	
		private Renderer[] ReplaceMaterials(GameObject parentObject)
		{
			var allRenderers = parentObject.GetComponentsInChildren<Renderer>();

			for (int i = 0; i < allRenderers.Length; i++)
			{
				if(allRenderers[i] != null)
				{
					// This skip must match the one in CacheMaterials: a renderer replaced but not
					// cached would never get its materials back.
					if (allRenderers[i].GetComponent<BlinkRimIgnore>() != null)
					{
						continue;
					}
					var oldMaterials = allRenderers[i].materials;
					var materials = new Material[oldMaterials.Length];
					
					for(int j = 0; j < materials.Length; j++)
					{
						materials[j] = new Material(ReplacementMaterial);
						
						materials[j].name = ReplacementMaterial.name + " (Instance)";
						
						// Textures come from the old materials, which stay on the renderer until
						// the array is assigned below.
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
					
					for(int j = 0; j < oldMaterials.Length; j++)
					{
						Destroy(oldMaterials[j]);
					}
				}
			}
			
			return allRenderers;
		}
		
		/// <summary>
		/// Tries _ColorCLR, then _MainTex; null when neither holds a texture.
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
		
		/// <summary>
		/// Tries _NormalMap, then _BumpMap; null when neither holds a texture.
		/// </summary>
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
