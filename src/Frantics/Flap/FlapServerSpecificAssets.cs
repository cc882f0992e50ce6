/*
 * Adds the material used for the invulnerability blink to the server-only asset set.
 */
using UnityEngine;

using Frantics.Flap;
using Frantics.Core;

namespace Frantics.Flap
{
	public class FlapServerSpecificAssets : Frantics.Core.ServerSpecificAssets
	{
		public Material		PlayerInvulnerabilityBlinkMaterial;
	}
}
