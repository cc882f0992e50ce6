/*
 * On Awake, clones each assigned prefab as a child of this object's transform and logs its name;
 * null array entries are skipped.
 */
using UnityEngine;

namespace Frantics.Core
{
    public class GenericInstantiator : MonoBehaviour
    {
        [SerializeField] private GameObject[] m_Spawns;

        private void Awake()
        {
            foreach (var go in m_Spawns)
            {
	            if (go != null)
	            {
					var instantiatedGo = Instantiate(go, this.transform);
                    D.CoreLog("Instantiating generic object " + instantiatedGo.name + " in " + gameObject.name);
				}
            }
        }
    }
}
