/*
 * The same six public Vector2 fields as TweenExperiment02, paired start and end by suffix.
 */
using UnityEngine;

public partial class TweenExperiment03
{
    public Vector2 startPos1, startPos2, startPos4;
    public Vector2 endPos1, endPos2, endPos4;
}
