/*
 * An editor-created rules asset for the Hot mode that holds tuning values for vehicle parts,
 * gliding, cameras, assembly timing, respawning, track combining and widgets. It also converts
 * vehicle parts to and from text. The static Instance property finds the active rules through the
 * scene context on first use and caches them. GetPartsString turns a list of live parts into
 * "type:value" pairs separated by commas. GetPartDefinitionsFromString reads such a string back
 * into display definitions, looked up in the serialized definition lists. GetDefintionFromPart and
 * GetPartGiftName map one live part to its definition and its localized name.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine.PostProcessing;
using Frantics.Core;

namespace Frantics.Hot{
    [CreateAssetMenu(menuName = "Game rules/Hot")]
    public class HotRules : GameRules{
        
        [Header("Vehicle")]
        [Tooltip("Minimum velocity against the surface that cart parts needs to achieve in order to trigger car 'hit' sound.")]
        public float MinContactVelocityMagSound = 3.5f;

        [Header("Vehicle Parts")]
        [Tooltip("First element in list will be DEFAULT vehicle part")]
        public List<HotVehicleFrame.FrameType> AvailableFrameTypes;
        [Tooltip("First element in list will be DEFAULT vehicle part")]
        public List<HotVehicleEngine.EngineType> AvailableEngineTypes;
        [Tooltip("First element in list will be DEFAULT vehicle part")]
        public List<HotVehicleWheel.WheelsType> AvailableWheelTypes;
        [Tooltip("First element in list will be DEFAULT vehicle part")]
        public List<HotVehicleBoostItem.BoostItemType> AvailableBoostItemTypes;
        /// <summary>
        /// These tutorial lists are kept separate from the lists above, so the tutorial can offer a
        /// different set of parts without changing the normal selection.
        /// </summary>
        [Tooltip("First element in list will be DEFAULT vehicle part")]
        public List<HotVehicleFrame.FrameType> TutorialAvailableFrameTypes;
        [Tooltip("First element in list will be DEFAULT vehicle part")]
        public List<HotVehicleEngine.EngineType> TutorialAvailableEngineTypes;
        [Tooltip("First element in list will be DEFAULT vehicle part")]
        public List<HotVehicleWheel.WheelsType> TutorialAvailableWheelTypes;
        [Tooltip("First element in list will be DEFAULT vehicle part")]
        public List<HotVehicleBoostItem.BoostItemType> TutorialAvailableBoostItemTypes;
        
        /// <summary>
        /// These are the lookup tables that GetFrame, GetEngine, GetWheel and GetBoostItem search.
        /// Each lookup takes the first entry whose Type matches, so a duplicate Type is shadowed by
        /// the earlier entry, and a Type with no entry yields null.
        /// </summary>
        [SerializeField] List<FrameDefinition> m_FrameDefinitions;
        [SerializeField] List<EngineDefinition> m_EngineDefinitions;
        [SerializeField] List<WheelDefinition> m_WheelDefinitions;
        [SerializeField] List<BoostItemDefinition> m_BoostItemDefinitions;

        public bool ElementParticlesOnBothWheels;

        [Header("Glider configuration")]
        public float GliderLiftVelocityPower = 2f;
        public float GliderLiftMultiplier = 0.4f;
        public float GliderMaxLift = 10f;
        public float GliderCorrectionTorque = 0.05f;
        public float PropellorUpwardsForceFraction = 0.5f;

        [Header("Game configurations")]
        public int AssembleRoundsCount = 3;
        public float DelayBetweenShowingStartLineWidgetsAndRoundIntro = 2f;

        [Header("Camera settings")]
        public float RaceCameraMaxDistanceForFullWeight = 15.0f;
        public float RaceCameraRemovePlayerDistance = 15f;
        public float AssemblyCameraInterpolationDuration = 1.0f;
        public float RaceCameraInterpolationDuration = 2.0f;
        public float RaceCameraDelayRemoveTracking = 0.3f;
        public float RaceCameraDelayRemoveTrackingForBreakaway = 0.3f;
        public float RaceResultsCameraTransitionDuration = 1.5f;
        public float DirectlyToFinishCameraDuration = 5.0f;
        public float PrepareRaceCameraTransitionDuration = 0.5f;
        public float StartLineCameraTransitionDuration = 0.25f;
        public float TutorialToRaceCameraDuration = 0.5f;
        public float TutorialSkipDuration = 20f;
        
        public DepthOfFieldModel.Settings DefaultDOFSettings;
        public DepthOfFieldModel.Settings AssembleDOFSettings;
        public DepthOfFieldModel.Settings StartingRaceDOFSettings;

        [Header("Assemble configurations")]
        public float VehicleSpawnOverGroundHeight = 1.2f;
        public float DelayBetweenPartAppliedAndReturningAvatar = 2f;
        public float DelayBetweenReturningAvatarAndNextRound = 1.5f;
        public float NewPartZoomedOnDuration = 0.5f;
        public float DelayBetweenTutorialVOAndAssemble = 2.5f;
        public float AssembleDelayBetweenPoofAndReplacingPart = 0.2f;
        public float AssembleSignStartSpeed = 1f;
        public float AssembleSignMaxSpeed = 2f;
        public float AssembleSignAcceleration = 0.5f;
        public float AvatarMoveDuration = 0.6f;
        public float AvatarMoveHeight = 8f;
        public float AssebleFallingPartFallDistance = 0.75f;
        public float AssembleFallingPartStartSpeed = 0.5f;
        public float AssembleFallingPartMaxSpeed = 1f;
        public float AssembleFallingPartAcceleration = 0.01f;

        [Header("Flip respawning")]
        public float MaxVelocityForRespawn = 2;
        public float FlippedDurationForRespawn = 0.5f;
        public float PlayerRespawnFreezeDuration = 1.0f;

        [Header("Round track combining")]
        public bool Round2AddNewTrackPart = true;
        public bool Round2RandomisePartA = true;
        public bool Round3AddNewTrackPart;
        public bool Round3RandomisePartA = true;
        public bool Round3RandomisePartB = true;
        public bool Round3TwistPartA = true;

        [Header("Client configurations")]
        public int RaceStartVibrationLength = 500;

        [Header("Widget settings")]
        public bool AssembleWidgetShowName = true;
        public AnimalDisplayMode AssembleWidgetShowAnimal;
        public bool AssembleWidgetShowPhoto = true;
        public DisplayMode AssembleWidgetDisplayMode;
        public bool StartLineWidgetShowName = true;
        public AnimalDisplayMode StartLineWidgetShowAnimal;
        public bool StartLineWidgetShowPhoto = true;
        public DisplayMode StartLineWidgetDisplayMode;

        /// <summary>
        /// Static cache shared by every caller of Instance. It is filled lazily and then reused
        /// without searching the scene again.
        /// </summary>
        static HotRules m_CurrentRules;
        public static HotRules Instance
        {
            get {
                // Resolution order is a HotSceneContext first, then a HotClientSceneContext as the
                // fallback. The fallback branch expects a HotClientSceneContext to exist whenever
                // no HotSceneContext is found.
                if (m_CurrentRules == null) {

                    HotSceneContext context = GameObject.FindObjectOfType<HotSceneContext>();
                    if (context != null) {
                        m_CurrentRules = context.HotRules;
                    } else {
                        m_CurrentRules = GameObject.FindObjectOfType<HotClientSceneContext>().HotRules;
                    }
                }

                return m_CurrentRules;
            }
        }

        /// <summary>
        /// Display data for one part. DisplayName is used as a localization key by GetPartGiftName,
        /// and Description is localized by the caller that shows it.
        /// </summary>
        [System.Serializable]
        public class PartDefinition{
            public string DisplayName;
            public string Description;
            public Sprite UISprite;
        }

        [System.Serializable]
        public class FrameDefinition : PartDefinition{
            public HotVehicleFrame.FrameType Type;
        }

        [System.Serializable]
        public class EngineDefinition : PartDefinition{
            public HotVehicleEngine.EngineType Type;
        }

        [System.Serializable]
        public class WheelDefinition : PartDefinition{
            public HotVehicleWheel.WheelsType Type;
        }

        [System.Serializable]
        public class BoostItemDefinition : PartDefinition {
            public HotVehicleBoostItem.BoostItemType Type;
        }

        /// <summary>
        /// Each part becomes its PartType cast to a byte, a colon, then its concrete Type cast to a
        /// byte. For example, a frame whose PartType casts to 0 and Type to 2, followed by an
        /// engine with 1 and 3, gives "0:2,1:3". The output order matches the list order.
        /// </summary>
        public string GetPartsString(List<IHotVehiclePart> parts){
            string partsStr = string.Empty;
            for (int i = 0; i < parts.Count; i++)
            {
                IHotVehiclePart part = parts[i];

                partsStr += (byte)part.PartType + ":";
                // Frame, engine and wheel are matched by exact runtime type, while the boost item
                // uses "is" and so also matches subclasses. A part that matches no branch writes
                // only its PartType and the colon.
                if (part.GetType() == typeof(HotVehicleFrame)){
                    partsStr += (byte)((HotVehicleFrame)part).Type;
                }else if (part.GetType() == typeof(HotVehicleEngine)){
                    partsStr += (byte)((HotVehicleEngine)part).Type;
                }else if (part.GetType() == typeof(HotVehicleWheel)){
                    partsStr += (byte)((HotVehicleWheel)part).Type;
                }else if (part is HotVehicleBoostItem){
                    partsStr += (byte)((HotVehicleBoostItem)part).Type;
                }

                // A comma goes after every entry but the last, so the string has no trailing
                // separator and splits back into exactly parts.Count items.
                if (i != parts.Count - 1){
                    partsStr += ",";
                }
            }

            return partsStr;
        }

        /// <summary>
        /// This reverses GetPartsString by splitting on commas and then splitting each item on a
        /// colon. The result holds one definition per recognized item, in string order. An empty
        /// string splits into one empty item with a single field, so it throws rather than
        /// returning an empty list.
        /// </summary>
        public List<PartDefinition> GetPartDefinitionsFromString(string partsStr){
            List<PartDefinition> parts = new List<PartDefinition>();

            string[] splitParts = partsStr.Split(',');
            foreach (var item in splitParts)
            {
                // Every item must have exactly two colon-separated fields. Any other shape aborts
                // the whole parse with an exception that includes the full string.
                if (partsStr == null || item.Split(':').Length != 2){
                    throw new System.Exception("partsStr has error! - partsStr: " + partsStr);
                }

                // byte.Parse throws on non-numeric text or on values outside 0 to 255, and that
                // aborts the parse as well.
                var partType = byte.Parse(item.Split(':')[0]);
                var partValue = byte.Parse(item.Split(':')[1]);

                // An item whose part type matches no case is skipped without adding anything. A
                // matched type with no definition entry adds null to the list.
                switch ((HotVehiclePartType)partType)
                {
                    case HotVehiclePartType.FRAME:
                        parts.Add(GetFrame((HotVehicleFrame.FrameType)partValue));
                        break;

                    case HotVehiclePartType.ENGINE:
                        parts.Add(GetEngine((HotVehicleEngine.EngineType)partValue));
                        break;

                    case HotVehiclePartType.WHEELS:
                        parts.Add(GetWheel((HotVehicleWheel.WheelsType)partValue));
                        break;

                    case HotVehiclePartType.BOOST_ITEM:
                        parts.Add(GetBoostItem((HotVehicleBoostItem.BoostItemType)partValue));
                        break;
                }
            }

            return parts;
        }

        PartDefinition GetFrame(HotVehicleFrame.FrameType type){
            return m_FrameDefinitions.FirstOrDefault(x => x.Type == type);
        }

        PartDefinition GetEngine(HotVehicleEngine.EngineType type){
            return m_EngineDefinitions.FirstOrDefault(x => x.Type == type);
        }

        PartDefinition GetWheel(HotVehicleWheel.WheelsType type){
            return m_WheelDefinitions.FirstOrDefault(x => x.Type == type);
        }

        PartDefinition GetBoostItem(HotVehicleBoostItem.BoostItemType type) {
            return m_BoostItemDefinitions.FirstOrDefault(x => x.Type == type);
        }

        /// <summary>
        /// Uses the same type dispatch as GetPartsString: exact type checks for frame, engine and
        /// wheel, and "is" for boost items. Returns null when the part matches no branch or its
        /// Type has no definition entry.
        /// </summary>
        public PartDefinition GetDefintionFromPart(IHotVehiclePart part){
            PartDefinition def = null;

            if (part.GetType() == typeof(HotVehicleFrame))
            {
                def = GetFrame(((HotVehicleFrame)part).Type);
            }
            else if (part.GetType() == typeof(HotVehicleEngine))
            {
                def = GetEngine(((HotVehicleEngine)part).Type);
            }
            else if (part.GetType() == typeof(HotVehicleWheel))
            {
                def = GetWheel(((HotVehicleWheel)part).Type);
            }
            else if (part is HotVehicleBoostItem)
            {
                def = GetBoostItem(((HotVehicleBoostItem)part).Type);
            }

            return def;
        }

        /// @return Check localization files for all @ref EngineType etc. definitions, might return no valid entry
        public string GetPartGiftName(IHotVehiclePart part, HotVehiclePartPosition position) {
            PartDefinition def = GetDefintionFromPart(part);
            return GetPartGiftName(def, position);
        }

        /// <summary>
        /// The wheel positions add a suffix to the key before localizing. For example, DisplayName
        /// "Tyre" at DRIVE_WHEELS looks up "TyreRear", at SUPPORT_WHEELS it looks up "TyreFront",
        /// and any other position looks up "Tyre" as it is.
        /// </summary>
        public string GetPartGiftName(PartDefinition partDef, HotVehiclePartPosition position) {
            string name = partDef.DisplayName;
            if(position == HotVehiclePartPosition.DRIVE_WHEELS)
                name += "Rear";
            else if(position == HotVehiclePartPosition.SUPPORT_WHEELS)
                name += "Front";
            return name.NapLocalized();
        }
    }
}
