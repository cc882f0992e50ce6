/*
 * Hides every listed object on Start, then turns on a random number of them, picking each from a
 * shrinking copy of the list so no entry is chosen twice.
 */
using System;
using System.Collections.Generic;
using GalvoNor;
using UnityEngine;

public class ChuSegmentObjectRandomiser : BaseGameObject
{
    [SerializeField]
    private List<GameObject> m_RandomObjects = new List<GameObject>();

    [SerializeField]
    private int m_MaxObjects = 3;
    [SerializeField]
    private int m_MinObjects;

    private int m_NumObjects;

    protected override void Start()
    {
        base.Start();
        EnableRandomObjects();
    }

    [ContextMenu("DebugEnableRandomObjects")]
    private void EnableRandomObjects()
    {
        m_RandomObjects.ForEach(obj =>
        {
            if (obj != null)
            {
                obj.SetActive(false);
            }
        });


        // Rounds min plus a random share of the range to the nearest whole number. With min 0, max
        // 3 and a random value of 0.6 that is (int)(1.8 + 0.5) = 2, and the clamp then caps it at
        // the list size.
        m_NumObjects = Mathf.Clamp(m_MinObjects + (int)((m_MaxObjects - m_MinObjects) * UnityEngine.Random.value + 0.5f), 0, m_RandomObjects.Count);
        // Make sure not the same object 
        List<GameObject> tempList = new List<GameObject>(m_RandomObjects);
        for (int i = 0; i < m_NumObjects; i++)
        {
            var rand = (int)(UnityEngine.Random.value * tempList.Count);
            if (tempList[rand] != null)
            {
                tempList[rand].SetActive(true);
            }
            tempList.RemoveAt(rand);
        }

    }

}
