/*
 * Shrinks a target by wrapping it: SetTarget moves this object onto the target and reparents the
 * target under it, so scaling the wrapper scales the target. Shrink starts a state machine that
 * LateUpdate advances each frame through shrinking, a timed shrunk phase and unshrinking. It takes
 * curves, speed and lifetime from FinalRules.Instance and raises ShrinkedEvent and UnshrinkedEvent
 * at the phase ends. The rigidbody under the wrapper has its mass scaled on shrink and restored on
 * unshrink.
 */
using GalvoNor;
using UnityEngine;

namespace Frantics.Final {
  public class FinalShrinkModifier : BaseGameObject, IFinalSceneContextInjector {
    public class ShrinkedEvent : KNBaseEvent {
    }

    public class UnshrinkedEvent : KNBaseEvent {
    }

    private enum State {
      Idle,
      Shrink,
      Shrinked,
      Unshrink,
    }

    public bool Shrinked {
      get {
        // True in every state except Idle, including while still unshrinking.
        return m_State != State.Idle;
      }
    }
    private State m_State;
    private Rigidbody m_Rigidbody;
    private float m_MassMultiplier;
    private float m_ShrinkProgression;
    private bool m_TargetSet = false;
    private float m_LifeTime = 1f;

    public FinalSceneContext Final { get; set; }

    protected override void Awake() {
      base.Awake();

      this.Inject(gameObject);
    }

    private void LateUpdate() {
      switch (m_State) {
        case State.Idle:
          break;
        case State.Shrink:
          cachedTransform.localScale = Vector3.one * Mathf.Clamp01(FinalRules.Instance.ShrinkRayShrinkingCurve.Evaluate(m_ShrinkProgression));
          // At speed 1 and 60 frames per second each frame adds about 0.0167, so the phase takes
          // about 60 frames.
          m_ShrinkProgression += Time.deltaTime * FinalRules.Instance.ShrinkRayShrinkingSpeed;
          if (m_ShrinkProgression >= 1f) {
            m_ShrinkProgression = 0f;
            m_State = State.Shrinked;
            KNEvents.Instance.Raise(new ShrinkedEvent() {
              sender = gameObject,
            });
          }
          break;
        case State.Shrinked:
          m_LifeTime -= Time.deltaTime;
          if (m_LifeTime <= 0f) {
            Unshrink();
          }
          break;
        case State.Unshrink:
          // The child's world position is saved and applied to the wrapper after zeroing the
          // child's local offset. This lets the wrapper catch up with wherever the target moved
          // before scaling around it.
          Vector3 temp = cachedTransform.GetChild(0).position;
          cachedTransform.GetChild(0).localPosition = Vector3.zero;
          cachedTransform.localScale = Vector3.one * Mathf.Clamp01(FinalRules.Instance.ShrinkRayUnshrinkingCurve.Evaluate(m_ShrinkProgression));
          cachedTransform.position = temp;
          m_ShrinkProgression += Time.deltaTime * FinalRules.Instance.ShrinkRayShrinkingSpeed;
          if (m_ShrinkProgression >= 1f) {
            m_State = State.Idle;
            KNEvents.Instance.Raise(new UnshrinkedEvent() {
              sender = gameObject,
            });
          }
          break;
      }
    }

    public void SetTarget(Transform target) {
      if (target != null) {
        cachedTransform.localScale = Vector3.one;
        cachedTransform.position = target.position;
        cachedTransform.SetParent(target.parent, true);
        target.SetParent(cachedTransform, true);
        m_TargetSet = true;
        m_Rigidbody = cachedGameObject.GetComponentInChildren<Rigidbody>();
      }
    }

    public void RemoveTarget() {
      cachedTransform.localScale = Vector3.one;
      if (m_TargetSet) {
        cachedTransform.GetChild(0).SetParent(cachedTransform.parent, true);
        m_TargetSet = false;
      }
      cachedTransform.SetParent(null);
    }

    public void Shrink() {
      m_ShrinkProgression = 0f;
      m_LifeTime = FinalRules.Instance.ShrinRayLifeTime;
      m_State = State.Shrink;
      if (m_Rigidbody != null) {
        // Uses the last curve key's value as the multiplier. With the default curve ending at 0.5
        // the mass halves, and Unshrink multiplies by 1 / 0.5 = 2 to restore it.
        m_MassMultiplier = FinalRules.Instance.ShrinkRayShrinkingCurve.keys[FinalRules.Instance.ShrinkRayShrinkingCurve.keys.Length - 1].value;
        m_Rigidbody.mass *= m_MassMultiplier;
      }
    }

    public void Unshrink() {
      if (m_Rigidbody != null) {
        m_Rigidbody.mass *= 1f / m_MassMultiplier;
      }
      m_State = State.Unshrink;
      // After a completed shrink progress is already 0, so unshrinking starts at the beginning of
      // its curve.
      m_ShrinkProgression = Mathf.Clamp01(m_ShrinkProgression);
    }
  }
}
