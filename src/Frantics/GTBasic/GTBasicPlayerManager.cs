/*
 * Server player manager that receives client gyro-axis messages and applies each one to the
 * movement of the player whose Guid sent it.
 */
using Frantics.PlayerComponents;
using GalvoNor;

namespace Frantics.GTBasic
{
    public class GTBasicPlayerManager : ServerPlayerManager, IGTBasicSceneContextInjector
    {
        public GTBasicServerSceneContext GTBasicSceneContext { get; set; }
        protected override void Awake()
        {
            base.Awake();
            this.Inject(gameObject);

            KNEvents.Instance.AddListener<GTBasicGyroAxisMessageEvent>(OnGyroAxisMessage);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // Removing the listener keeps KNEvents from calling into a destroyed manager.
            KNEvents.Instance.RemoveListener<GTBasicGyroAxisMessageEvent>(OnGyroAxisMessage);
        }

        void OnGyroAxisMessage(GTBasicGyroAxisMessageEvent e)
        {
            UpdateMovementForID(e.PlayerGuid, e.Message);
        }
    }
}
