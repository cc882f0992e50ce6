/*
 * ScriptableObject asset, created from the Frantics asset menu, that holds one game's client UI
 * configuration. It covers the game-specific UI prefab, how-to-play text and input hints, action
 * button and launcher sprites, gyro arrow and launcher options, result texts, and tips.
 */
using Frantics.UI;
using UnityEngine;

namespace Frantics.UIClient
{
    [CreateAssetMenu(menuName = "Frantics/Client UI Settings")]
    public class UIClientSettings : ScriptableObject
    {
        [Header("Specific UI")]
        public UIClientGameSpecific SpecificUIPrefab;

        [Header("How To Play")]
        public bool UseHowToPlay;
        public string HowToWinLocalizationKey;
        public string[] AdditionalHowToWinKeys;
        /// <summary>
        /// Each entry pairs an input-hint prefab with an optional sprite and a localization key.
        /// </summary>
        public HowToPlayInputInstruction[] HowToPlayInstructions;

        [Header("Action button")]
        public Sprite ButtonSprite2D;
        public long OnPressVibrationDuration;

        [Header("Action launcher")]
        public Sprite LauncherSprite2D;

        [Header("Gyro")]
        public bool GyroArrowEnabled = false;

        [Header("Generic UI settings")]
        public bool UsePlayerColorOnStart = true;
        public bool ShowSmallAvatarImage = true;
        public ClientSwipeLauncher.LauncherPositionEnum LauncherPosition = ClientSwipeLauncher.LauncherPositionEnum.BOTTOM;
        [Range(0f, 1f)]
        public float LauncherMinimumMagnitude = .171f;

        [Header("Player choice panel")]
        public string PlayerChoicePanelAcceptButtonText = "ACCEPT";

        [Header("Results")]
        public string WinGameText = string.Empty;
        public string LostGameText = string.Empty;

        [Header("Client tips")]
        public string[] ClientTips = new string[] { };
        public string[] ClientTutorialTips = new string[] { };

    }
}
