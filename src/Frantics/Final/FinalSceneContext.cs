/*
 * Server-side scene context for the final level, exposing its rules, networking, UI, game state,
 * player manager, camera, tutorial, placeable tracker and destructible floor to other components.
 * Most of these are cast from the base class's members or found among the context's children on
 * first access, then cached. Components obtain the context through the Inject extension, which
 * searches up their parent chain.
 */
using Frantics.Core;
using Frantics.UIClient;
using UnityEngine;

namespace Frantics.Final {
  public class FinalSceneContext : ServerSceneContext {
    // Components.
    private FinalRules m_FinalRules;
    private FinalNetworking m_FinalNetworking;
    private FinalServerUI m_SpecificServerUI;
    private FinalGameState m_SpecificGameState;
    private FinalPlayerManager m_SpecificPlayerManager;
    private FinalCameraController m_SpecificCameraController;
    private FinalPlaceableTracker m_PlaceableTracker;
    private FinalDestructibleFloor m_Floor;

    public override string LevelName {
      get { return "Final"; }
    }
    public FinalRules FinalRules {
      get {
        if (m_FinalRules == null) {
          // The cast throws if the base GameRules is not a FinalRules asset.
          m_FinalRules = (FinalRules)GameRules;
        }
        return m_FinalRules;
      }
    }
    public FinalNetworking Networking {
      get {
        if (m_FinalNetworking == null) {
          m_FinalNetworking = (FinalNetworking)LevelNetworking;
        }
        return m_FinalNetworking;
      }
    }
    public FinalServerUI SpecificServerUI {
      get {
        if (m_SpecificServerUI == null) {
          // GetComponentInChildren also checks this object. A null result is not remembered, so a
          // later read searches again.
          m_SpecificServerUI = GetComponentInChildren<FinalServerUI>();
        }
        return m_SpecificServerUI;
      }
    }
    public FinalGameState SpecificGameState {
      get {
        if (m_SpecificGameState == null) {
          m_SpecificGameState = GetComponentInChildren<FinalGameState>();
        }
        return m_SpecificGameState;
      }
    }
    public FinalPlayerManager SpecificPlayerManager {
      get {
        if (m_SpecificPlayerManager == null) {
          m_SpecificPlayerManager = GetComponentInChildren<FinalPlayerManager>();
        }
        return m_SpecificPlayerManager;
      }
    }
    public FinalCameraController SpecificCameraController {
      get {
        if (m_SpecificCameraController == null) {
          m_SpecificCameraController = GetComponentInChildren<FinalCameraController>();
        }
        return m_SpecificCameraController;
      }
    }
    public FinalTutorial SpecificTutorial {
      get {
        // Not cached; the cast runs on every read.
        return (FinalTutorial)Tutorial;
      }
    }
    public FinalPlaceableTracker PlaceableTracker {
      get {
        if (m_PlaceableTracker == null) {
          m_PlaceableTracker = GetComponentInChildren<FinalPlaceableTracker>();
        }
        return m_PlaceableTracker;
      }
    }
    public FinalDestructibleFloor Floor {
      get {
        if (m_Floor == null) {
          m_Floor = GetComponentInChildren<FinalDestructibleFloor>();
        }
        return m_Floor;
      }
    }

    // Reference points.
    [SerializeField] private Transform m_PlayerDiesBelowHeight;

    // Properties.
    public float PlayerDiesBelowHeight {
      // Reads the assigned transform's current height, so that reference must be set in the
      // inspector, and moving the object moves the death line.
      get { return m_PlayerDiesBelowHeight.position.y; }
    }

    // Restart the level
    private bool m_IsRestarting;
    public void RestartGame() {
      // The flag is never cleared here, so only the first call clears the client UI and completes
      // the level. Later calls do nothing.
      if (!m_IsRestarting) {
        m_IsRestarting = true;
        PlayerManager.UpdateAllClientStatesUI(UIClientStates.EMPTY);
        FlowManager.Instance.CompleteLevel(LevelName, null, true);
      }
    }
  }

  public static class IFinalSceneContextInjectorExtensions {

    public static void Inject(this IFinalSceneContextInjector context, GameObject gameObject) {
      // Passing true lets the search include inactive parents.
      context.Final = gameObject.GetComponentInParent<FinalSceneContext>(true);

      // With no context found, only a warning is logged and Final stays null.
      if (context.Final == null) {
        D.GameWarning(string.Format("Missing {0} in scene!", typeof(FinalSceneContext).Name), null);
        return;
      }
    }
  }
}
