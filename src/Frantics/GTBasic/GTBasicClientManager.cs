/*
 * Connects network events to the client UI. State updates from the server are read into one reused
 * GTBasicClientState and passed to the UI, and gyro readings are sent on to the server. Listeners
 * are added in Awake and removed in OnDestroy.
 */
using GalvoNor;

namespace Frantics.GTBasic
{
    public class GTBasicClientManager : BaseGameObject, IGTBasicClientSceneContextInjector
    {
        GTBasicClientState m_ClientState;

        public GTBasicClientSceneContext GTBasicClientSceneContext { get; set; }

        protected override void Awake()
        {
            // Created before the listeners are added, so OnClientStateUpdated never sees a null
            // state.
            m_ClientState = new GTBasicClientState();
            base.Awake();
            GTBasicClientSceneContextInjector.Inject(this, gameObject);
            KNEvents.Instance.AddListener<GTBasicStateUpdateMessageEvent>(OnClientStateUpdated);
            KNEvents.Instance.AddListener<GenericGyroEvents.GyroDataUpdated>(OnGyroUpdated);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            KNEvents.Instance.RemoveListener<GTBasicStateUpdateMessageEvent>(OnClientStateUpdated);
            KNEvents.Instance.RemoveListener<GenericGyroEvents.GyroDataUpdated>(OnGyroUpdated);
        }

        void OnClientStateUpdated(GTBasicStateUpdateMessageEvent e)
        {
            // Every update overwrites this same instance, so the UI is handed one shared object
            // each time rather than a fresh copy.
            m_ClientState.Deserialize(e.NetworkReader);
            GTBasicClientSceneContext.ClientUI.SetClientState(m_ClientState);
        }

        void OnGyroUpdated(GenericGyroEvents.GyroDataUpdated e)
        {
            // send to server here
            GTBasicClientSceneContext.LevelNetworking.SendToServer(e.gyroAxis, NetworkSender.Channel.Reliable);
        }
    }
}
