/*
 * Network event types that Lock messages are delivered as; each wraps one message type, including
 * a level-scoped bomb warning message.
 */
using Frantics.Core;

namespace Frantics.Lock {
	public class LockStateUpdateMessageEvent : NetworkEvent<LockClientState> {  }
	public class LockGyroAxisMessageEvent : NetworkEvent<GyroAxisMessage> {  }
	public class LockButtonDownMessageEvent : NetworkEvent<ButtonDownMessage> {  }
	public class LockBombWarningMessage : LevelMessage {  }
	public class LockBombWarningMessageEvent : NetworkEvent<LockBombWarningMessage> {  }
}
