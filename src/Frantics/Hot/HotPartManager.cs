using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Frantics.Hot
{
    /// <summary>
    /// Holds the vehicle part prefabs of the scene and hands them out by the types the rules make
    /// available (the tutorial's lists in a tutorial); the first available type of each kind is
    /// the default part.
    /// </summary>
    public class HotPartManager : GalvoNor.BaseGameObject, IHotSceneContextInjector
    {
        [Header("Vehicle Parts")]
        [SerializeField]
        private List<HotVehicleFrame> m_FramePrefabs;

        [SerializeField]
        private List<HotVehicleEngine> m_EnginePrefabs;

        [SerializeField]
        private List<HotVehicleWheel> m_WheelPrefabs;

        [SerializeField]
        private List<HotVehicleBoostItem> m_BoostItemPrefabs;

        public HotSceneContext HotSceneContext { get; set; }

        private bool IsTutorial => HotSceneContext.Config.IsTutorial;

        private List<HotVehicleFrame.FrameType> FrameTypes => IsTutorial ? HotRules.Instance.TutorialAvailableFrameTypes : HotRules.Instance.AvailableFrameTypes;

        private List<HotVehicleEngine.EngineType> EngineTypes => IsTutorial ? HotRules.Instance.TutorialAvailableEngineTypes : HotRules.Instance.AvailableEngineTypes;

        private List<HotVehicleWheel.WheelsType> WheelTypes => IsTutorial ? HotRules.Instance.TutorialAvailableWheelTypes : HotRules.Instance.AvailableWheelTypes;

        private List<HotVehicleBoostItem.BoostItemType> BoostItemTypes => IsTutorial ? HotRules.Instance.TutorialAvailableBoostItemTypes : HotRules.Instance.AvailableBoostItemTypes;

        protected override void Awake()
        {
            base.Awake();

            this.Inject(gameObject);
        }

        /// <summary>
        /// The default vehicle, in the order of HotVehiclePartPosition (the list index is the
        /// part's position): frame, engine, drive wheels, support wheels, then the default boost
        /// item when the rules list one.
        /// </summary>
        public List<IHotVehiclePart> GetDefaultParts()
        {
            var parts = new List<IHotVehiclePart>
            {
                GetPart(m_FramePrefabs, x => x.Type == FrameTypes[0]),
                GetPart(m_EnginePrefabs, x => x.Type == EngineTypes[0]),
                GetPart(m_WheelPrefabs, x => x.Type == WheelTypes[0]),
                GetPart(m_WheelPrefabs, x => x.Type == WheelTypes[0]),
            };
            if (BoostItemTypes.Count > 0)
            {
                parts.Add(GetBoostItem(BoostItemTypes[0]));
            }
            return parts;
        }

        /// <summary>
        /// One prefab per available frame type, in a random order; skipDefault leaves out the
        /// default (first) type.
        /// </summary>
        public List<HotVehicleFrame> GetAllFrames(bool skipDefault = false)
        {
            return GetAll(m_FramePrefabs, FrameTypes, skipDefault, (x, t) => x.Type == t);
        }

        public List<HotVehicleEngine> GetAllEngines(bool skipDefault = false)
        {
            return GetAll(m_EnginePrefabs, EngineTypes, skipDefault, (x, t) => x.Type == t);
        }

        public List<HotVehicleWheel> GetAllWheels(bool skipDefault = false)
        {
            return GetAll(m_WheelPrefabs, WheelTypes, skipDefault, (x, t) => x.Type == t);
        }

        public HotVehicleBoostItem GetBoostItem(HotVehicleBoostItem.BoostItemType type)
        {
            return GetPart(m_BoostItemPrefabs, x => x.Type == type);
        }

        private static T GetPart<T>(List<T> prefabs, Func<T, bool> match) where T : UnityEngine.Object
        {
            T prefab = prefabs.FirstOrDefault(match);
            if (prefab == null)
            {
                throw new Exception(typeof(T).Name + " prefab missing!");
            }
            return prefab;
        }

        private static List<T> GetAll<T, TType>(List<T> prefabs, List<TType> types, bool skipDefault, Func<T, TType, bool> match) where T : UnityEngine.Object
        {
            IEnumerable<TType> available = skipDefault ? types.Skip(1) : types;
            return available.Select(t => GetPart(prefabs, x => match(x, t)))
                .OrderBy(x => UnityEngine.Random.Range(0f, float.MaxValue))
                .ToList();
        }
    }
}
