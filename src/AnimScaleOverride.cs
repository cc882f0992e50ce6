/*
 * Each LateUpdate, resets local scale uniformly to Scale, overriding earlier per-frame changes.
 */
using GalvoNor;
using UnityEngine;

public class AnimScaleOverride : BaseGameObject
{
    public float Scale = 1f;

    protected override void Start()
    {
        base.Start();
    }

    void LateUpdate()
    {
        transform.localScale = Vector3.one * Scale;
    }
}
