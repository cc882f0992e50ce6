/*
 * Pass-specific server UI. Awake adds a custom FSM state, Start locates the Pass scene context,
 * and coin counters are spawned from a prefab onto the main server canvas. Coin counters need
 * Start to have run first.
 */
using Frantics.PlayerComponents;
using Frantics.UI;
using Frantics.UIClient;
using Frantics.UIServer;
using GalvoNor;

using Debug = UnityDBG.D;

using UnityEngine;

namespace Frantics.Pass
{
    public class PassServerUI : UIServerGameSpecific, IPassSceneContextInjector
    {
        /// <summary>
        /// Key for the extra FSM state created in Awake; only CUSTOM is defined here.
        /// </summary>
        public enum EServerUIState
        {
            CUSTOM = 2
        }

        [SerializeField]
        private GameObject m_CoinUIPrefab = null;
        
        private FSMState m_CustomState;

        public PassServerSceneContext PassSceneContext { get; set; }
        public Transform DefaultCanvas { get { return PassSceneContext.ServerUI.Canvas.transform; } }

        protected override void Awake()
        {
            base.Awake();
            
            // Only an enter callback is registered, and OnEnterCustomToGame is empty.
            m_CustomState = CreateState(EServerUIState.CUSTOM, null, OnEnterCustomToGame, null);
        }

        protected override void Start()
        {
            base.Start();

            // Inject runs in Start rather than Awake, so PassSceneContext, and therefore
            // DefaultCanvas, is null until Start has run.
            this.Inject(gameObject);
        }
        
        private void OnEnterCustomToGame(FSMState fromState)
        {

        }

        /// <summary>
        /// The coin UI is parented to DefaultCanvas and moved to the reference's world position,
        /// then tied to its player.
        /// </summary>
        public PassCoinUI InstantiateCoinUI(ServerPlayer player, RectTransform reference)
        {
            PassCoinUI coinUI = InstantiateUIPrefab<PassCoinUI>(m_CoinUIPrefab, DefaultCanvas);
            var rt = coinUI.GetComponent<RectTransform>();
            rt.position = reference.position;
            coinUI.Player = player;
            return coinUI;
        }

        /// <summary>
        /// Returns null when the prefab is null or when the new instance has no T, in which case
        /// the instance still remains. Passing false keeps the prefab's local values relative to
        /// parent.
        /// </summary>
        public T InstantiateUIPrefab<T>(GameObject prefab, Transform parent = null) where T : UnityEngine.Component
        {
            GameObject newObj = null;

            if (prefab != null)
            {
                newObj = Instantiate(prefab, parent, false) as GameObject;
            }

            return newObj != null ? newObj.GetComponentInChildren<T>() : null;
        }
    }
}
