/*
 * Runs the final level's server-side win countdown after injecting the scene context in Awake.
 * StartWinCountdown creates one CountdownUI on first use and otherwise stops the running one. It
 * then shows a clock countdown of the rules' EliminationDelay, passing onFinished through.
 */
using System;
using Frantics.UI;
using Frantics.UIServer;

namespace Frantics.Final {
  public class FinalServerUI : UIServerGameSpecific, IFinalSceneContextInjector {
    public FinalSceneContext Final { get; set; }

    private CountdownUI m_WinCountdownUI;

    protected override void Awake() {
      base.Awake();

      this.Inject(gameObject);
    }

    public void StartWinCountdown(Action onFinished) {
      if (m_WinCountdownUI == null)
        m_WinCountdownUI = GenericUI.GetCountdown();
      else
        m_WinCountdownUI.StopCountdown();

      float delay = FinalRules.Instance.EliminationDelay;
      m_WinCountdownUI.ShowCountdownWithSeconds(delay, CountdownUI.CountdownStyle.CLOCK, null, true, onFinished);
    }

    public void StopWinCountDown() {
      if (m_WinCountdownUI != null) {
        m_WinCountdownUI.StopCountdown();
      }
    }
  }
}
