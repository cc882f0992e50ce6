/*
 * One public Vector2 field, scrollRate, on ScrollUV.
 */
using UnityEngine;

public partial class ScrollUV
{
    public Vector2 scrollRate;
}
