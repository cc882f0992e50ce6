/*
 * Scene context for the Hot level, built on the server scene context. It exposes typed accessors
 * that are resolved on first use and then cached. The rules, tutorial and player manager accessors
 * cast the base class's general objects to their Hot types. The UI, part manager and pool manager
 * accessors search this object's children. The extension method lets a component find the nearest
 * HotSceneContext above it in the hierarchy, and logs a warning when none exists.
 */
using UnityEngine;
using Frantics.Core;
using GalvoNor;
using UnityEngine.Networking;
using DG.Tweening;
using UnityEngine.PostProcessing;

namespace Frantics.Hot {
    public class HotSceneContext : ServerSceneContext
    {        
        public override string LevelName{
            get{
                return "Hot";
            }
        }

        public HotRules HotRules{
            get{
                if (m_HotRules == null)
                {
                    // The cast requires the scene's GameRules to be a HotRules; any other rules
                    // object throws here. A successful cast is cached, so later calls skip it.
                    m_HotRules = (HotRules)GameRules;
                }
                return m_HotRules;
            }
        }

        public HotServerUI SpecificServerUI
        {
            get
            {
                if (m_SpecificServerUI == null)
                {
                    // GetComponentInChildren searches this object and its active children. If
                    // nothing is found the cache stays null, so the search runs again on each
                    // access.
                    m_SpecificServerUI = GetComponentInChildren<HotServerUI>();
                }

                return m_SpecificServerUI;
            }
        }

        public HotTutorial SpecificTutorial
        {
            get
            {
                if (m_SpecificTutorial == null)
                {
                    m_SpecificTutorial = (HotTutorial)Tutorial;
                }
                return m_SpecificTutorial;
            }
        }

        public HotPlayerManager SpecificPlayerManager
        {
            get
            {
                if (m_SpecificPlayerManager == null)
                {
                    m_SpecificPlayerManager = (HotPlayerManager)PlayerManager;
                }
                return m_SpecificPlayerManager;
            }
        }

        public HotPartManager PartManager{
            get{
                if (m_PartManager == null)
                {
                    m_PartManager = GetComponentInChildren<HotPartManager>();
                }
                return m_PartManager;
            }
        }

        public HotPoolManager PoolManager
        {
            get
            {
                if (m_PoolManager == null)
                {
                    m_PoolManager = GetComponentInChildren<HotPoolManager>();
                }
                return m_PoolManager;
            }
        }

        HotRules m_HotRules;
        HotServerUI m_SpecificServerUI;
        HotPartManager m_PartManager;
        HotPoolManager m_PoolManager;
        HotTutorial m_SpecificTutorial;
        HotPlayerManager m_SpecificPlayerManager;
    }

    public static class IHotSceneContextInjectorExtensions{
        /// Call this in OnEnable for injected MonoBehaviours
        public static void Inject(this IHotSceneContextInjector context, GameObject gameObject){
            // Passing true also includes inactive parents, so a component under a disabled object
            // can still find the context.
            context.HotSceneContext = gameObject.GetComponentInParent<HotSceneContext>(true);
            // When no context is found, a warning is logged and the injected reference is left
            // null, so callers must cope with a missing context.
            if (context.HotSceneContext == null) {
                D.GameWarning("Missing " + typeof(HotSceneContext).Name + " in scene!", null);
                return;
            }
        }
    }
}
