/*
 * Draws green wireframe boxes in the scene view for each BoxCollider on this object and its
 * children, even when the object is not selected; other collider types are skipped.
 */
using UnityEngine;
using U = UnityEngine;

public class AlwaysDrawChildColliders : MonoBehaviour
{
	#region Monobehaviours
	void OnDrawGizmos()
	{
		Collider[] kids = this.gameObject.GetComponentsInChildren<Collider>();

		Gizmos.color = Color.green;
		for( int i = 0; i < kids.Length; i++) {
			if( kids[i] != null) {
				var kidBoxCollider = kids[i] as BoxCollider;
				if( kidBoxCollider == null)
					continue;

				// lossyScale carries world scale into the matrix, so the collider's local size is
				// drawn correctly.
				Matrix4x4 cubeTransform = Matrix4x4.TRS(kids[i].transform.position, kids[i].transform.rotation, kids[i].transform.lossyScale);
				Gizmos.matrix = cubeTransform;

				var size = kidBoxCollider.size;

				Gizmos.DrawWireCube(Vector3.zero, size);
			}//END if kids[i] not null
		}//END draw all colliders in children
	}
	#endregion
}//END
