/*
 * In development builds with runtime rule tweaking enabled, creates the debug menu under this
 * object and hands it the flow configuration to tweak live.
 */
using GalvoNor;
using LansaRex.Build;
using UnityEngine;

namespace Frantics {
    public class FranticsDebugMenu : MonoBehaviour {
        [SerializeField]
        private DebugMenu debugMenuPrefab = null;

        private void Awake() {
            if( RuntimeBuildSettings.RuntimeInstance.IsDevelopment && FranticsSettings.FlowConfig.RuntimeRulesTweaking ) {
                Instantiate( debugMenuPrefab, transform );
                DebugMenu.Instance.TweakObject( FranticsSettings.FlowConfig );
            }    
         }
    }
}
