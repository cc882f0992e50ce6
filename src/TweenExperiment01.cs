/*
 * Swaps two sprites on a repeating timer. After each wait, one sprite shrinks to zero and then the
 * other grows to half scale. The coroutine performs one swap, flips the phase and starts itself
 * again, so the cycle repeats. Start disables the component if either sprite is missing.
 */
using UnityEngine;
using DG.Tweening;
using System.Collections;


public class TweenExperiment01 : MonoBehaviour {

	public RectTransform sprite1;
	public RectTransform sprite2;

	public Ease easeIn;
	public Ease easeOut;

	int phase = 0;

	public float wait = 5f;

	public float outTime = 0.2f;
	
	public float inTime = 0.2f;

	// Use this for initialization
	void Start () 
	{

		if(sprite1 == null || sprite2 == null)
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


			seq.Append(sprite1.DOScale(0, outTime).SetEase(easeOut))
				.Append(sprite2.DOScale(0.5f, inTime).SetEase(easeIn));



		}
		else
		{
			Sequence seq = DOTween.Sequence();
			
			
			seq.Append(sprite2.DOScale(0, outTime).SetEase(easeOut))
				.Append(sprite1.DOScale(0.5f, inTime).SetEase(easeIn));


		}

		phase++;

		StartTimer();

	}

	void StartTimer()
	{
		StartCoroutine(WaitForIt());
	}

}
