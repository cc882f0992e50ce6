/*
 * Moves this object to the scene root WaitTime seconds after its first frame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DetachFromParent : MonoBehaviour
{
    public int WaitTime;

    IEnumerator Start()
    {
        yield return new WaitForSeconds(WaitTime);
        transform.parent = null;
    }

    void Update()
    {

    }
}
