/*
 * Holds the prefab references for the normal lance and the super lance.
 */
namespace Frantics.Psycho
{
	using Core;
	using UnityEngine;

	public class PsychoServerSpecificAssets : ServerSpecificAssets
	{
		public PsychoLance LancePrefab;
		public PsychoLance SuperLancePrefab;
	}
}
