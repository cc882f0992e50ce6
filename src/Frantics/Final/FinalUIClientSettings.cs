/*
 * ScriptableObject asset, created from the editor's asset menu, that adds final-scene client UI
 * data to the base UIClientSettings: crown-auction how-to-win localization keys and input
 * instructions, crown tips, and button icons.
 */
using Frantics.UIClient;
using UnityEngine;


namespace Frantics.Final
{
    [CreateAssetMenu( menuName = "Frantics/Final - Client UI Settings" )]
    public class FinalUIClientSettings : UIClientSettings
    {
        [Header("How To Play (Crown Auction)")]
        public string                       HowToWinCrownAuctionLocalizationKey;
        public string[]                     AdditionalHowToWinCrownAuctionKeys;
        public HowToPlayInputInstruction[]  HowToPlayCrownAuctionInstructions;

        [Header("Crown tips")]
        public string[]                     ClientCrownTips         = new string[0];
        public string[]                     ClientCrownTutorialTips = new string[0];

        public Sprite[]                     ButtonIcons = new Sprite[0];
    }
}
