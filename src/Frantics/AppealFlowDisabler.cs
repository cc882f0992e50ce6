using UnityEngine;
using U = UnityEngine;

namespace Frantics {
	/// <summary>
	/// This script is just here to be placed on projct testing scenes and disable those if the build isn't a 'development' build.
	/// </summary>
	public class AppealFlowDisabler : U.MonoBehaviour {
		
		void Start() {
			// Because this runs in Start, the object's own Awake and OnEnable have already run
			// once before it is deactivated.
			if ( !LansaRex.Build.RuntimeBuildSettings.RuntimeInstance.IsDevelopment) {
				this.gameObject.SetActive( false);
			}
		}
	}
}
