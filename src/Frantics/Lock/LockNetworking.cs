/*
 * Registers the four Lock message types with the network sender under this level's id. Client
 * state and bomb warnings pass true as the flag; gyro and button messages pass false.
 */
using UnityEngine;
using Frantics.Core;
using GalvoNor;

namespace Frantics.Lock {
	public class LockNetworking : LevelNetworking {

		protected override void RegisterMessages() {
			base.RegisterMessages ();
			NetworkSender.Instance.RegisterMessage<LockClientState, LockStateUpdateMessageEvent>(LevelId, true);
			NetworkSender.Instance.RegisterMessage<LockBombWarningMessage, LockBombWarningMessageEvent>(LevelId, true);
			NetworkSender.Instance.RegisterMessage<GyroAxisMessage, LockGyroAxisMessageEvent>(LevelId, false);
			NetworkSender.Instance.RegisterMessage<ButtonDownMessage, LockButtonDownMessageEvent>(LevelId, false);
		}

	}

}
