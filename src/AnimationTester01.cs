using UnityEngine;

/// <summary>
/// Writes targetInt into the named integer parameter every frame, so Inspector edits show up at
/// once.
/// </summary>
public class AnimationTester01 : MonoBehaviour {

	public Animator targetAnimator = null;

	public int targetInt = 0;
	public string targetParameterName = "";

	

	// Use this for initialization
	void Start () 
	{
		
	}
	
	// Update is called once per frame
	void Update () 
	{
		if(targetAnimator != null)
		{
			targetAnimator.SetInteger(targetParameterName, targetInt);
		}
		
	}


}
