/*
 * Shows a per-player spring effect whenever an AuctionActivateSpring event is raised. The listener
 * is added in Awake and removed in OnDestroy. Each event moves one spring from the list, enables
 * it and plays its animation.
 */
using System.Collections.Generic;
using GalvoNor;
using UnityEngine;

public class AuctionSpring : BaseGameObject
{
	#region Events
	public class AuctionActivateSpring : KNBaseEvent
	{
		public int PlayerID;
		public Vector3 Position;
	}
	#endregion

	#region Inspector Fields
	[SerializeField] private List<GameObject> Springs = new List<GameObject>();
	#endregion

	protected override void Awake()
	{
		base.Awake();
		KNEvents.Instance.AddListener<AuctionActivateSpring>(OnActivateSpring);
	}

	protected override void OnDestroy()
	{
		KNEvents.Instance.RemoveListener<AuctionActivateSpring>(OnActivateSpring);
		base.OnDestroy();
	}

	protected override void Start()
	{
		base.Start();
	}

	void Update()
	{
	}

	/// <summary>
	/// Called on the AuctionActivateSpring Event
	/// </summary>
	/// <param name="e">The event</param>
	private void OnActivateSpring(AuctionActivateSpring e)
	{
		//get the correct spring based on playerId and activated it
		var spring = Springs[e.PlayerID];
		// PlayerID indexes Springs directly, so the list needs one entry per player in ID order;
		// an ID outside the list throws before anything moves.
		spring.transform.position = e.Position;
		spring.SetActive(true);
		spring.GetComponent<Animator>().Play("AuctionSpring");
	}
}
