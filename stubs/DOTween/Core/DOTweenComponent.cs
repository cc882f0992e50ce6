// Stand-in for DOTween's runner component (DG.Tweening.Core.DOTweenComponent): lives on a hidden object kept across
// scene loads and steps every running tween once per frame by the frame time (unscaled when DOTween.defaultTimeScaleIndependent).
using UnityEngine;

namespace DG.Tweening.Core
{
    public class DOTweenComponent : MonoBehaviour
    {
        void Update()
        {
            DOTween.Step(DOTween.defaultTimeScaleIndependent ? Time.unscaledDeltaTime : Time.deltaTime);
        }
    }
}
