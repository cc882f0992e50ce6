/*
 * An empty MonoBehaviour that declares no fields or methods.
 */
namespace Frantics.Psycho
{
	using UIServer;
	using UIClient;
	using UnityEngine;
	using GalvoNor;
	using static D;
	using Networking;
	using Core;
	using Boosts;

	public class PsychoResultManager : MonoBehaviour
	{
	}
}
