/*
 * Client manager for the secret game. It supplies SecretClientState as its state type. On each
 * state update event it passes the event's network reader to UpdateState.
 */
using Frantics.Core;
using Frantics.UIClient;

using GalvoNor;
using UnityEngine;

namespace Frantics.Secret
{
public class SecretClientManager : BaseClientManager, ISecretClientSceneContextInjector
{
	public SecretClientSceneContext SecretClientSceneContext { get; set; }

	protected override BaseClientState InstantiateClientState()
	{
		return new SecretClientState();
	}

	protected override void Awake()
	{
		base.Awake();
		this.Inject(gameObject);

		KNEvents.Instance.AddListener<SecretStateUpdateMessageEvent>(OnClientStateUpdated);
	}

	void OnClientStateUpdated(SecretStateUpdateMessageEvent e)
	{
		UpdateState(e.NetworkReader);
	}
}
}
