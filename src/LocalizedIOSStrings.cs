/*
 * Asset holding, per language code, the app name and camera usage text, plus the localization keys
 * for those two strings.
 */
using UnityEngine;
using System.Collections.Generic;

[CreateAssetMenu]
public class LocalizedIosStrings : ScriptableObject {
	[System.Serializable]
	public class LocalizedStrings {
		public string LanguageCode;
		public string AppName;
		public string CameraUsageDescription;
	}

	public string AppNameLocKey = "GEN_Title";
	public string CameraUsageDescriptionLocKey = "GEN_AllowCameraPrompt";
	public List<LocalizedStrings> LocalizedStringsList;
}
