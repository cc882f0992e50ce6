/*
 * Looks up rocket part prefabs by type, following the rules of the current rocket scene. The
 * prefab lists are filled in the inspector, and the rules supply which frame, booster, special and
 * boost item types are available. Each lookup matches a prefab by its Type. The first available
 * frame and booster form the default loadout, the GetAll methods turn available types into prefab
 * lists, and GetAssemblePart maps a part to its assembly prefab by part type and subtype.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Frantics.Rocket
{
    public class RocketPartGift {
        public IRocketPart Part;
        public RocketPartPosition Position;
    }

    // Manages parts at runtime
    public class RocketPartManager : GalvoNor.BaseGameObject, IRocketSceneContextInjector
    {
        /// <summary>
        /// The default types, GetDefaultParts, GetAllParts and GetAllBoostItems read this, so it
        /// must be assigned before they are called; GetAllFrames, GetAllBoosters and GetAllSpecials
        /// read RocketRules.Instance instead.
        /// </summary>
        public RocketServerSceneContext Rocket { get; set; }

        [Header("Vehicle Parts")]
        [SerializeField]
        List<RocketFrame> m_FramePrefabs;

        [SerializeField]
        List<RocketBooster> m_BoosterPrefabs;

        [SerializeField]
        List<RocketSpecial> m_SpecialPrefabs;

        [SerializeField]
        List<RocketBoostItem> m_BoostItemPrefabs;

        [Header("Assemble Parts")]
        [SerializeField]
        List<RocketAssemblePart> m_AssemblePrefabs;

        protected override void Awake()
        {
            base.Awake();

            // inject context
            this.Inject(gameObject);
        }

        /// <summary>
        /// The first available frame type is the default, and GetAllFrames with skipDefault drops
        /// that same entry.
        /// </summary>
        public RocketFrame.FrameType DefaultFrameType
        {
            get { return Rocket.RocketRules.AvailableFrames[0]; }
        }

        public RocketBooster.BoosterType DefaultBoosterType
        {
            get { return Rocket.RocketRules.AvailableBoosters[0]; }
        }

        // Returns parts for default loadout, distributed by position
        public Dictionary<RocketPartPosition, List<IRocketPart>> GetDefaultParts()
        {
            // Each position holds a one-element list; if no prefab has the default type, the
            // lookup returns null and that null becomes the list's only entry.
            Dictionary<RocketPartPosition, List<IRocketPart>> result = new Dictionary<RocketPartPosition, List<IRocketPart>>();

            result.Add(RocketPartPosition.FRAME, new List<IRocketPart> { GetFrame(DefaultFrameType) });
            result.Add(RocketPartPosition.BOOSTER, new List<IRocketPart> { GetBooster(DefaultBoosterType) });

            return result;
        }

        // lists all parts of this rocket
        public List<IRocketPart> GetAllParts()
        {
            // Keeps rules order, frames then boosters then specials, and leaves out boost items;
            // where no prefab matches it adds null instead of throwing as the GetAll methods below
            // do.
            List<IRocketPart> result = new List<IRocketPart>();

            var frames = Rocket.RocketRules.AvailableFrames;
            var boosters = Rocket.RocketRules.AvailableBoosters;
            var specials = Rocket.RocketRules.AvailableSpecials;

            foreach (var frame in frames) {
                result.Add(GetFrame(frame));
            }

            foreach (var booster in boosters) {
                result.Add(GetBooster(booster));
            }

            foreach (var special in specials) {
                result.Add(GetSpecial(special));
            }

            return result;
        }

        public List<RocketFrame> GetAllFrames(bool skipDefault = false)
        {
            var availableFrames = RocketRules.Instance.AvailableFrames;

            // Skip(1) drops the default frame, e.g. available [A, B, C] gives prefabs for B and C
            // only.
            if (skipDefault) {
                availableFrames = availableFrames.Skip(1).ToList();
            }

            var framePrefabs = new List<RocketFrame>();
            foreach (var t in availableFrames) {
                var framePrefab = m_FramePrefabs.FirstOrDefault(x => x.Type == t);

                // A type with no prefab throws rather than leaving a gap in the result.
                if (framePrefab == null) {
                    throw new Exception("frame prefab for " + t + " does not exists!");
                }

                framePrefabs.Add(framePrefab);
            }

            // Shuffles by sorting on a random key; OrderBy computes each element's key once, so
            // the result is a random permutation that can differ on each call.
            return framePrefabs.OrderBy(x => UnityEngine.Random.Range(0f, Single.MaxValue)).ToList();
        }

        public RocketFrame GetFrame(RocketFrame.FrameType type)
        {
            return m_FramePrefabs.FirstOrDefault(x => x.Type == type);
        }

        /// <summary>
        /// Follows the same steps as GetAllFrames for boosters: an optional skip of the default
        /// first entry, a throw on a missing prefab and a shuffled result.
        /// </summary>
        public List<RocketBooster> GetAllBoosters(bool skipDefault = false)
        {
            var availableBoosters = RocketRules.Instance.AvailableBoosters;

            if (skipDefault) {
                availableBoosters = availableBoosters.Skip(1).ToList();
            }

            var boosterPrefabs = new List<RocketBooster>();
            foreach (var t in availableBoosters) {
                var boosterPrefab = m_BoosterPrefabs.FirstOrDefault(x => x.Type == t);

                if (boosterPrefab == null) {
                    throw new Exception("booster prefab for " + t + " does not exists!");
                }

                boosterPrefabs.Add(boosterPrefab);
            }

            return boosterPrefabs.OrderBy(x => UnityEngine.Random.Range(0f, Single.MaxValue)).ToList();
        }

        public RocketBooster GetBooster(RocketBooster.BoosterType type)
        {
            return m_BoosterPrefabs.FirstOrDefault(x => x.Type == type);
        }

        /// <summary>
        /// There is no default to skip here; otherwise it uses the same lookup, throw and shuffle
        /// as GetAllFrames.
        /// </summary>
        public List<RocketSpecial> GetAllSpecials()
        {
            var availableSpecials = RocketRules.Instance.AvailableSpecials;

            var specialPrefabs = new List<RocketSpecial>();
            foreach (var t in availableSpecials) {
                var specialPrefab = m_SpecialPrefabs.FirstOrDefault(x => x.Type == t);

                if (specialPrefab == null) {
                    throw new Exception("special prefab for " + t + " does not exists!");
                }

                specialPrefabs.Add(specialPrefab);
            }

            return specialPrefabs.OrderBy(x => UnityEngine.Random.Range(0f, Single.MaxValue)).ToList();
        }

        public RocketSpecial GetSpecial(RocketSpecial.SpecialType type)
        {
            return m_SpecialPrefabs.FirstOrDefault(x => x.Type == type);
        }

        public List<RocketBoostItem> GetAllBoostItems(bool excludeDefaultParts)
        {
            var availableBoostItems = Rocket.RocketRules.AvailableBoostItems;

            var boostItemPrefabs = new List<RocketBoostItem>();
            foreach (var t in availableBoostItems) {
                var boostItemPrefab = m_BoostItemPrefabs.FirstOrDefault(x => x.Type == t);

                if (boostItemPrefab == null) {
                    throw new Exception("frame prefab for " + t + " does not exists!");
                }

                boostItemPrefabs.Add(boostItemPrefab);
            }

            // remove boostitems if they are part of default
            if (excludeDefaultParts) {
                // Default parts come from GetDefaultParts through the scene's part manager, and
                // the result keeps rules order without shuffling. The null check covers a missing
                // list, and Remove drops only the first equal prefab for each default part that is
                // a boost item.
                var defaultParts = Rocket.PartManager.GetDefaultParts().Values.ToList();
                foreach (var part in defaultParts) {
                    if (part == null) continue;

                    for (int index = 0; index < part.Count; index++) {
                        if (part[index] is RocketBoostItem) {
                            boostItemPrefabs.Remove((RocketBoostItem)part[index]);
                        }
                    }
                }
            }

            return boostItemPrefabs;
        }

        public RocketBoostItem GetBoostItem(RocketBoostItem.BoostItemType type)
        {
            return m_BoostItemPrefabs.FirstOrDefault(x => x.Type == type);
        }

        /// <summary>
        /// The subtype is the part's own type enum cast to byte, e.g. a booster whose type has
        /// value 2 gives 2 and matches the assemble prefab with PartType BOOSTER and SubType 2.
        /// </summary>
        public RocketAssemblePart GetAssemblePart(IRocketPart part)
        {
            // Stays -1 for any other part type, so only an assemble prefab with SubType -1 can
            // match; if none matches, the result is null.
            int subType = -1;
            if (part.PartType == RocketPartType.FRAME) {
                subType = (byte)((RocketFrame)part).Type;
            }
            else if (part.PartType == RocketPartType.BOOSTER) {
                subType = (byte)((RocketBooster)part).Type;
            }
            else if (part.PartType == RocketPartType.SPECIAL) {
                subType = (byte)((RocketSpecial)part).Type;
            }
            else if (part.PartType == RocketPartType.BOOST_ITEM) {
                subType = (byte)((RocketBoostItem)part).Type;
            }

            return m_AssemblePrefabs.FirstOrDefault(x => x.PartType == part.PartType && x.SubType == subType);
        }
    }
}
