using U = UnityEngine;

namespace Frantics.Core
{
	/// <summary>
	/// This when inherited by game server controllers, makes sure that game specific sprites/prefabs only get loaded when the game is loaded, not for everyone at the very beginnning.
	/// </summary>
	public class ServerSpecificAssets : GalvoNor.BaseGameObject, ISceneContextInjector
	{
		#region ISceneContextInjector

		public ServerSceneContext SceneContext { get; set; }

		#endregion
		#region Monobehaviours

		protected override void Awake() {
			base.Awake();

			// Done in Awake so SceneContext is set before any Start runs. If no context is among
			// the parents, it stays null after a warning.
			this.Inject( gameObject);
		}

		#endregion
	}
}
