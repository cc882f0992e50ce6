/*
 * Toggles five sprites between start and end layouts on a repeating timer. Even phases tween
 * toward the end values and odd phases back to the start ones, all over the same tween time. Three
 * sprites move their anchored position and two change scale. Sprites 2 and 3 follow the inspector
 * curve, while the rest use the OutBouncy025 ease. Start disables the component if any sprite is
 * unassigned.
 */
using UnityEngine;
using Frantics;
using DG.Tweening;
using System.Collections;


public partial class TweenExperiment02 : MonoBehaviour {
	
	public RectTransform sprite1;
	public RectTransform sprite2;
	public RectTransform sprite3;
	public RectTransform sprite4;
	public RectTransform sprite5;


	public float startSize3;
	public float endSize3;

	public float startSize5;
	public float endSize5;

	public AnimationCurve sprite2Curve;

	int phase = 0;
	
	public float wait = 5f;
	
	public float tweenTime = 0.2f;

	// Use this for initialization
	void Start () 
	{
		
		if(sprite1 == null || sprite2 == null || sprite3 == null || sprite4 == null || sprite5 == null)
		{
			Debug.Log("Hook up some sprites!");
			
			this.enabled = false;
			
			return;
		}
		
		StartTimer();
		
		
	}
	
	IEnumerator WaitForIt()
	{
		yield return new WaitForSeconds(wait);
		
		if(phase % 2 == 0)
		{


			Sequence seq = DOTween.Sequence();
			
			
			// Append places the first tween at time zero of the empty sequence, and each Insert at
			// 0 runs alongside it, so all five tweens play at once.
			seq.Append(sprite1.DOAnchorPos(endPos1, tweenTime).SetEase(FranticsCustomEases.OutBouncy025() ));
			   seq.Insert(0, sprite2.DOAnchorPos(endPos2, tweenTime).SetEase(sprite2Curve));
			   seq.Insert(0, sprite3.DOScale(endSize3, tweenTime).SetEase(sprite2Curve));
			   seq.Insert(0, sprite4.DOAnchorPos(endPos4, tweenTime).SetEase(FranticsCustomEases.OutBouncy025()));
			   seq.Insert(0, sprite5.DOScale(endSize5, tweenTime).SetEase(FranticsCustomEases.OutBouncy025()));


		}
		else
		{

			Sequence seq = DOTween.Sequence();
			
			
			seq.Append(sprite1.DOAnchorPos(startPos1, tweenTime).SetEase(FranticsCustomEases.OutBouncy025() ));
			   seq.Insert(0, sprite2.DOAnchorPos(startPos2, tweenTime).SetEase(sprite2Curve));
			   seq.Insert(0, sprite3.DOScale(startSize3, tweenTime).SetEase(sprite2Curve));
			   seq.Insert(0, sprite4.DOAnchorPos(startPos4, tweenTime).SetEase(FranticsCustomEases.OutBouncy025()));
			   seq.Insert(0, sprite5.DOScale(startSize5, tweenTime).SetEase(FranticsCustomEases.OutBouncy025()));


		}
		
		phase++;
		
		StartTimer();
		
	}
	
	void StartTimer()
	{
		StartCoroutine(WaitForIt());
	}
}
