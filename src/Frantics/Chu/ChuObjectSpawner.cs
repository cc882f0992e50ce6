/*
 * Awake destroys this object if either list is empty. Start instantiates a random layout under it
 * and places one prefab at each direct child of that layout.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Frantics.Chu
{
	public class ChuObjectSpawner : MonoBehaviour
	{
		public GameObject[] m_Layouts;
		public List<GameObject> m_ObjectPrefabs = new List<GameObject>();

		void Awake ()
		{
			if (m_ObjectPrefabs.Count == 0 || m_Layouts.Length == 0)
			{
				D.GameWarning("Empty lists. Deleting...");
				Destroy(gameObject);

				return;
			}
		}

		void Start () 
		{
			GameObject layoutToLoad = (GameObject)Instantiate(m_Layouts[Random.Range(0, m_Layouts.Length)]);
			layoutToLoad.transform.position = this.transform.position;
			layoutToLoad.transform.parent = this.transform;

			ChuSmartObjPosition child = null;
			int objID = 0;

			foreach (Transform obj in layoutToLoad.transform)
			{
				child = obj.gameObject.GetComponent<ChuSmartObjPosition>();

				if (child != null) {
					// objID is clamped into the prefab list, e.g. 7 with 3 prefabs gives 2; a
					// child without ChuSmartObjPosition reuses the previous child's ID, or 0 for
					// the first.
					objID = Mathf.Clamp (child.objID, 0, m_ObjectPrefabs.Count - 1);
				}

				// Null prefab entries leave that position empty.
				if (m_ObjectPrefabs[objID] != null) {
					GameObject newObj = (GameObject)Instantiate(
						m_ObjectPrefabs[objID], obj.position, Quaternion.identity);

					newObj.transform.SetParent (this.gameObject.transform);
				}
				
			}
		}
	}
}
