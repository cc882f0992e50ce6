/*
 * Plays the fox introduction after the delay: switches to the fox camera, waits for the "Intro"
 * clip, pauses half a second, returns to the gameplay camera and moves the fox pillow back.
 */
using System.Collections;
using Frantics.TheFox;
using UnityEngine;

namespace Frantics.Trappy
{
  public class TrappyFoxIntro : Fox, ITrappySceneContextInjector
  {
    public TrappySceneContext Trappy { get; set; }

    protected override void Awake()
    {
      base.Awake();
      this.Inject(gameObject);
    }

    public IEnumerator PlayFoxIntro(float delay = 0.0f)
    {
      yield return new WaitForSeconds(delay);

      // Injects again if the context is still unset.
      if (Trappy == null)
      {
        this.Inject(gameObject);
      }

      // FoxCamera ON
      ((TrappyCameraController)Trappy.CameraController).SetFoxIntroCamera();

      yield return StartCoroutine(FoxDramaController.PlayFoxClip("Intro"));

      yield return new WaitForSeconds(0.5f);

      // FoxCamera OFF
      ((TrappyCameraController)Trappy.CameraController).SetGamePlayCamera(0.5f);

      // Send to backstage its pillow
      Trappy.TrappyGameState.MoveFoxPillowBack();
    }
  }
}
