/*
 * Bot controller for the Walk scene that mirrors its player's client state. State-update events
 * carrying its own player's guid drive its state machine. On entering the tactical state it waits
 * a random 3 to 7 whole seconds, then raises a ready event.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Networking.NetworkSystem;
using Frantics.Core;
using GalvoNor;
using GalvoNor.AI;

namespace Frantics.Walk
{
	public class WalkAI : BaseAI, IWalkSceneContextInjector
	{
		public WalkSceneContext WalkSceneContext { get; set; }

		protected override void InitializeAI()
		{
			base.InitializeAI();
			this.Inject(gameObject);

			CreateCoroutineState(WalkUIClientStates.SHOW_GAMELIST, null, OnGameListEnter, null);
			CreateCoroutineState(WalkUIClientStates.SHOW_TACTICAL, null, OnReadyPossibleEnter, null);

			KNEvents.Instance.AddListener<WalkStateUpdateMessageEvent>(OnClientStateUpdated);
		}

		private void OnClientStateUpdated(WalkStateUpdateMessageEvent e)
		{
			// A destroyed Unity object compares equal to null, so a listener left after
			// destruction removes itself on its next event.
			if(this == null)
			{
				KNEvents.Instance.RemoveListener<WalkStateUpdateMessageEvent>(OnClientStateUpdated);
				return;
			}

			if(Player.Guid != e.PlayerGuid)
				return;

			SetClientState(e.Message);
		}

		private IEnumerator OnGameListEnter(FSMState from) 
		{
			yield break;
		}

		private IEnumerator OnReadyPossibleEnter(FSMState from)
		{
			// Random.Range with ints excludes the upper bound, so the wait is 3, 4, 5, 6 or 7
			// seconds.
			yield return new WaitForSeconds(Random.Range(3, 8)); 
			var e = new WalkPlayerReadyEvent { PlayerGuid = Player.Guid, Message = new EmptyMessage() };
			KNEvents.Instance.Raise(e);
		}
	}
}
