/*
 * A public Vector2 Offset on UIFollower, and likewise on its nested FollowerConfig class.
 */
using UnityEngine;

public partial class UIFollower
{
    public Vector2 Offset;

    public partial class FollowerConfig
    {
        public Vector2 Offset;
    }
}
