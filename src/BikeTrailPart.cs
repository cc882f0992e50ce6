/*
 * Tags a pooled trail segment with the ID of the player whose bike left it.
 */
using GalvoNor;
using UnityEngine;

public class BikeTrailPart: BaseGameObject
{
	public int PlayerID;
}
