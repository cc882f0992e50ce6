/*
 * Blinks this object's own renderers by swapping each material's shader to the blink shader for a
 * set time, then restoring. The coroutine first restores any leftover state, stores a copy of
 * every material with its original shader, and replaces each slot with a copy using the blink
 * shader. Each frame it writes progress into _BlinkSpeed and, when a player is set, the avatar
 * colour into _Tint. RestoreMaterials then destroys the blink materials, reassigns the stored
 * copies with their shaders and clears the cache.
 */
using System.Collections;
using System.Collections.Generic;
using Frantics.PlayerComponents;
using GalvoNor;
using UnityEngine;

namespace Frantics
{
	public class ShaderBlinkEffect : BaseGameObject 
	{
		[SerializeField]
		private Shader m_BlinkShader;
		
		private Dictionary<Renderer, List<MaterialShaderInfo>> m_RenderShaderDictionary = new Dictionary<Renderer, List<MaterialShaderInfo>>();

		private ServerPlayer m_Player = null;

		private IEnumerator m_BlinkingCoroutine = null;

		public void SetPlayer(ServerPlayer player)
		{
			m_Player = player;
		}
		
		public void StartBlinking(float duration)
		{
			StopBlinking();

			m_BlinkingCoroutine = BlinkingCR(duration);
			
			StartCoroutine(m_BlinkingCoroutine);
		}
		
		/// <summary>
		/// m_BlinkingCoroutine is never reset to null, so after the first start every call
		/// restores; with an empty cache that does nothing.
		/// </summary>
		public void StopBlinking()
		{
			if(m_BlinkingCoroutine != null)
			{
				StopCoroutine(m_BlinkingCoroutine);
				RestoreMaterials();
			}
		}

		private IEnumerator BlinkingCR(float duration)
		{
			var allRenderers = CacheShaders();
			var startTime = Time.time;
			// p is clamped to 0..1: with duration 2, at 0.5 s _BlinkSpeed is 0.25; a zero duration
			// skips the loop and restores at once.
			while (Time.time - startTime < duration)
			{
				float p = Mathf.Clamp01((Time.time - startTime)/duration);
				for (int i = 0; i < allRenderers.Length; i++)
				{
					var materials = allRenderers[i].materials;
					for (int j = 0; j < materials.Length; j++)
					{
						materials[j].SetFloat("_BlinkSpeed", p);
						if (m_Player != null)
						{
							materials[j].SetColor("_Tint", m_Player.PlayerData.AvatarColor);
						}
					}
					allRenderers[i].materials = materials;
				}
				yield return null;
			}
			
			RestoreMaterials();
		}
		
		private Renderer[] CacheShaders()
		{
			// Restoring first clears the cache, so Add below does not throw for a renderer still
			// cached from an interrupted blink.
			RestoreMaterials();
			
			var allRenderers = cachedGameObject.GetComponentsInChildren<Renderer>();
			
			// Hang on to the list of materials and it's shaders
			for (int i = 0; i < allRenderers.Length; i++) 
			{
				var materialArray = new List<MaterialShaderInfo>();
				
				for (int j = 0; j < allRenderers[i].materials.Length; j++) 
				{
					var materialShaderInfo = new MaterialShaderInfo 
					{
						Material = new Material(allRenderers[i].materials[j]),
						Shader = allRenderers [i].materials [j].shader
					};

					materialShaderInfo.Material.name = allRenderers[i].materials[j].name;
					materialArray.Add(materialShaderInfo);
				}

				m_RenderShaderDictionary.Add(allRenderers[i], materialArray);
			}
			
			//Set the material to the blink shader
			for(int i = 0; i < allRenderers.Length; i++)
			{
				var materialArray = new Material[allRenderers[i].materials.Length];
				
				for(int j = 0; j < materialArray.Length; j++)
				{
					// The copy keeps all property values; only its shader is switched below.
					materialArray[j] = new Material(allRenderers[i].materials[j]);
					
					materialArray[j].name = allRenderers[i].materials[j].name;
					Destroy(allRenderers[i].materials[j]);
					materialArray[j].shader = m_BlinkShader;
				}
				
				allRenderers[i].materials = materialArray;
			}
			
			return allRenderers;
		}
		
		private void RestoreMaterials()
		{
			foreach (var pair in m_RenderShaderDictionary)
			{
				var materialArray = new Material[pair.Value.Count];
				
				for (int i = 0; i < pair.Value.Count; i++) 
				{
					//Set both the material and the shader back to what they were before blinking
					materialArray [i] = pair.Value[i].Material;
					// Puts the recorded shader back on the cached copy before it returns to the
					// renderer.
					materialArray[i].shader = pair.Value[i].Shader;
				}

				for(int i = 0; i < pair.Key.materials.Length; i++)
				{
					Destroy(pair.Key.materials[i]);
				}
				
				//Set all the materials
				pair.Key.materials = materialArray;
			}
			m_RenderShaderDictionary.Clear();
		}
		
		private struct MaterialShaderInfo
		{
			public Material Material;
			public Shader Shader;
		}
	}
}
