/*
 * Outside development builds, deactivates its own GameObject at Start.
 */
using Frantics.Core;
using LansaRex.Build;
using UnityEngine;
using DG.Tweening;

namespace Frantics {
  public class NetworkDebugger : MonoBehaviour {
    private void Start() {
      if( !RuntimeBuildSettings.RuntimeInstance.IsDevelopment ) {
        gameObject.SetActive( false );
      }
    }
  }
}
