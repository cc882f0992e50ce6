/*
 * Copies local position, rotation and scale from one hierarchy onto another when run from the
 * inspector context menu. It first gathers every descendant of both roots into two lists and
 * copies the root transform. It then applies each source child's values to every target descendant
 * with the same name.
 */
using UnityEngine;
using System.Collections.Generic;

public class MatchTransformScript : MonoBehaviour {
	public GameObject Original;
	public GameObject NewObject;
	
	
	List<GameObject> m_OriginalList = new List<GameObject>();
	List<GameObject> m_NewList = new List<GameObject>();
	

	[ContextMenu("MatchBones")]
	void MatchBones()
	{
		m_OriginalList.Clear();
		m_NewList.Clear();

		if(Original == null || NewObject == null)
			return;

		RecursiveChildSearch(Original, m_OriginalList);
		RecursiveChildSearch(NewObject, m_NewList);

		NewObject.transform.localPosition = Original.transform.localPosition;
		NewObject.transform.localRotation = Original.transform.localRotation;
		NewObject.transform.localScale = Original.transform.localScale;

		for(int i = 0; i < m_OriginalList.Count; i++)
		{
			for(int j = 0; j < m_NewList.Count; j++)
			{
				// Matching is by name alone, not by path. A duplicated name is copied to every
				// target that shares it, and a later source with the same name overwrites an
				// earlier one.
				if(m_OriginalList[i].name == m_NewList[j].name)
				{
					m_NewList[j].transform.localPosition = m_OriginalList[i].transform.localPosition;
					m_NewList[j].transform.localRotation = m_OriginalList[i].transform.localRotation;
					m_NewList[j].transform.localScale = m_OriginalList[i].transform.localScale;
				}
			}
		}
	}

	void RecursiveChildSearch(GameObject child, List<GameObject> list)
	{
		for(int i = 0; i < child.transform.childCount; i++)
		{
			list.Add(child.transform.GetChild(i).gameObject);
			RecursiveChildSearch(child.transform.GetChild(i).gameObject, list);
		}

	}
}
