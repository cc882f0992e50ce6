using UnityEngine;

/// <summary>
/// Adds up this object's movement in four directions as values from 0 to 1 and publishes them,
/// scaled by intensity, as the global shader vector _EdgeVelocities.
/// </summary>
public class EdgeWarningHeuristics : MonoBehaviour {


	public AnimationCurve velocityMapping;

	public float velocityFactor = 200f;
	public float intensity = 1f;

	Vector4 buckets;

	Vector3 lastPosition;

	// Use this for initialization
	void Start () {
		buckets = new Vector4();
		lastPosition = transform.position;
	}
	
	// Update is called once per frame
	void Update () {

		Vector3 localMoveVect = transform.InverseTransformPoint(lastPosition.x,lastPosition.y,lastPosition.z);

		// x and y grow with movement toward local +x and +y, and z and w toward -x and -y. Each
		// adds the curve's value and is clamped, so a bucket only drops if the curve returns
		// negative values.
		buckets = new Vector4 ( Mathf.Clamp01(buckets.x + velocityMapping.Evaluate(localMoveVect.x * Time.deltaTime*-1 * velocityFactor)), Mathf.Clamp01(buckets.y + velocityMapping.Evaluate(localMoveVect.y * Time.deltaTime*-1 * velocityFactor)), 
									Mathf.Clamp01(buckets.z + velocityMapping.Evaluate(localMoveVect.x * Time.deltaTime * velocityFactor)), Mathf.Clamp01(buckets.w + velocityMapping.Evaluate(localMoveVect.y * Time.deltaTime * velocityFactor)) );

		Shader.SetGlobalVector("_EdgeVelocities", buckets * intensity);
		lastPosition = transform.position;
	}
}
