/*
 * Serializable inspector data that pairs language codes with a TextMeshPro font asset and
 * material, plus a default font material.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;

namespace LansaRex
{
	[System.Serializable]
	public class FontConfig
	{
		public Material DefaultFontMaterial;
		public List<LanguageFontConfig> LanguageFontConfig;
	}

	[System.Serializable]
	public class LanguageFontConfig
	{
		public string LangCode;
		public TMP_FontAsset FontAsset;
		public Material FontMaterial;
	}
}
