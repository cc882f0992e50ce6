/*
 * Inspector-serialized font replacement data: each entry pairs an old TextMeshPro font asset with
 * a new asset and material.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;

public class PE_FontData : MonoBehaviour
{
    public List<FontReplacement> FontReplacements;

}

[System.Serializable]
public class FontReplacement
{
    public TMP_FontAsset OldAsset;
    public TMP_FontAsset NewAsset;
    public Material NewMat;
}
