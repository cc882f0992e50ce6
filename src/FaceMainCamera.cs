/*
 * Rotates the object every frame, after updates, so its forward axis points at the main camera.
 * Frames with no main camera are skipped.
 */
using UnityEngine;

public class FaceMainCamera : GalvoNor.BaseGameObject
{
	// Use this for initialization
	protected override void Start () 
	{
	    base.Start();
	}
	
	void LateUpdate () 
	{
		if (Camera.main != null)
		{
			transform.rotation = Quaternion.LookRotation((Camera.main.transform.position - transform.position).normalized);
		}
	}
}
