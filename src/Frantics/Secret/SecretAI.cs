/*
 * Automated player for the secret game. It takes client states sent for its own player guid and
 * advances through the fox call on timers, raising the events a client would. FOX_CALL waits the
 * pickup duration, then moves to FOX_TALK and reports the accepted call. FOX_TALK waits the call
 * duration, then moves to WAIT_FOR_READ_MESSAGE and reports completion. The read-message state
 * raises call-complete once the text duration passes.
 */
using GalvoNor;
using GalvoNor.AI;

using UnityEngine;

namespace Frantics.Secret
{
public class SecretAI : BaseAI, ISecretSceneContextInjector
{
	public SecretSceneContext SecretSceneContext { get; set; }

	FSMState m_IdleState;
	FSMState m_FoxCallState;
	FSMState m_FoxTalkState;
	FSMState m_WaitForAcceptMessageState;
	FSMState m_WaitForReadMessageState;

	[SerializeField] float m_durationBeforePickup = 3f;
	[SerializeField] float m_durationOfCall = 5f;
	[SerializeField] float m_durationOfText = 2f;

	protected override void InitializeAI()
	{
		base.InitializeAI();
		this.Inject(gameObject);

		m_FoxCallState = CreateState(SecretUIClientStates.FOX_CALL, OnFoxCallUpdate, null, null);
		m_FoxTalkState = CreateState(SecretUIClientStates.FOX_TALK, OnFoxTalkUpdate, null, null);
		// This state has no update callback, so the AI stays in it until a state message moves it
		// on.
		m_WaitForAcceptMessageState = CreateState(SecretUIClientStates.WAIT_FOR_ACCEPT_MESSAGE, null, null, null);
		m_WaitForReadMessageState = CreateState(SecretUIClientStates.WAIT_FOR_READ_MESSAGE, OnFoxReadMessage, null, null);

		KNEvents.Instance.AddListener<SecretStateUpdateMessageEvent>(OnClientStateUpdated);
	}

	void OnClientStateUpdated(SecretStateUpdateMessageEvent e)
    {
        // Unity's null check is true once this object is destroyed. The listener then unregisters
        // itself, because the event system still holds it.
        if (this == null)
        {
            KNEvents.Instance.RemoveListener<SecretStateUpdateMessageEvent>(OnClientStateUpdated);
            return;
        }
        // The event is broadcast for every player, so messages meant for other players are
        // ignored.
        if (Player.Guid != e.PlayerGuid)
        {
            return;
        }

		SetClientState(e.Message);
    }

	void OnFoxCallUpdate()
	{
		if (CurrentStateTime > m_durationBeforePickup)
		{
			ChangeState(SecretUIClientStates.FOX_TALK);

            KNEvents.Instance.Raise(new SecretAcceptedCallEvent()
            {
                PlayerGuid = Player.Guid,
                Message = new AcceptedCallMessage()
            });
        }
	}
	void OnFoxTalkUpdate()
	{
		if (CurrentStateTime > m_durationOfCall)
		{
			ChangeState(SecretUIClientStates.WAIT_FOR_READ_MESSAGE);

            KNEvents.Instance.Raise(new SecretFoxPhoneCallCompletedEvent()
            {
                PlayerGuid = this.Player.Guid
            });
        }
	}

	void OnFoxReadMessage()
	{
		// CurrentStateTime counts from entering this state. With the default of 2, the event is
		// raised once more than 2 seconds have passed.
		if (CurrentStateTime > m_durationOfText)
		{
			KNEvents.Instance.Raise(new SecretCallCompleteEvent() { PlayerGuid = Player.Guid, Message = new CallCompletedMessage() });
		}
	}
}
}
