/*
 * Handles a player entering a Flap trap trigger. Activations by human players are reported to the
 * game state, then the base action runs. Each FlapStunObject inside the trigger box is told which
 * player set it off, that avatar's grin sound plays, and the player's game-specific stat goes up
 * by one.
 */
using Frantics.Flap;
using Frantics.PlayerComponents;
using System.Linq;
using Frantics.Core;
using UnityEngine;

namespace Frantics.Triggers
{
    public class FlapTrapActivator : BaseAction, IFlapSceneContextInjector
    {
        public Frantics.Flap.FlapSceneContext FlapSceneContext { get; set; }

        [Header("Trigger Action")]
        [SerializeField]
        private BoxCollider trigger;

        protected override void Awake()
        {
            base.Awake();
            this.Inject(cachedGameObject);
        }

        protected override void PerformAction(Collider other)
        {
            ServerPlayer serverPlayer = other.gameObject.GetComponent<ServerPlayer>();

            if (serverPlayer)
            {
                // Only non-AI players count toward the game state's trap activation; the stun
                // objects, sound and stat apply to AI players too.
                if (!serverPlayer.PlayerData.IsControlledByAI)
                {
                    ((FlapGameState)(object)FlapSceneContext.GameState).TrapActivated();
                }

                base.PerformAction(other);

                // The box is centred on the trigger's transform position, with half extents of
                // size / 2 and no rotation.
                var results = Physics.OverlapBox(trigger.transform.position, trigger.size / 2f);
               
                // The query is deferred, so it only runs in the foreach below, after the sound has
                // started.
                var colliders = from col in results
                                where col.gameObject.GetComponent<FlapStunObject>() == true
                                select col.gameObject.GetComponent<FlapStunObject>();

                AudioHelper.PlayAvatarAudio(AudioList.Sounds.CHS_DUMMY_EVILGRIN, serverPlayer.AvatarInfo.AvatarID, false);

                foreach (var col in colliders)
                {
                    col.SetActivatedPlayer(serverPlayer);
                }

                serverPlayer.AddToStat(PlayerStatisticsType.GAME_SPECIFIC_SECRET_VALUE, 1);
            }            
        }

        protected override void Revert(UnityEngine.Collider other)
        {
        }
    }
}
