/*
 * Swaps one material slot on the target's Renderer when the action runs, and puts back that slot's
 * original material when it is reverted. The original is read from sharedMaterials once in Awake,
 * so Revert restores the startup material. Both directions skip silently when the target has no
 * Renderer at runtime. materialIdOnTarget must be a valid slot index.
 */
using UnityEngine;

namespace Frantics.Triggers
{
    public class ChangeMaterialAction : BaseAction
    {
        [Header("'Change Material' Specific Settings")]
        public GameObject targetObject;
        public int materialIdOnTarget;
        public Material changeToMaterial;

        private Material originalMaterial;

        protected override void Awake()
        {
            base.Awake();

            originalMaterial = targetObject.GetComponent<Renderer>().sharedMaterials[materialIdOnTarget];
        }

        protected override void PerformAction(Collider other) 
        {
            base.PerformAction(other);
            Renderer r = targetObject.GetComponent<Renderer>();
            if (r != null) 
            {
                // A single-slot renderer is changed through sharedMaterial directly.
                if (materialIdOnTarget == 0 && r.sharedMaterials.Length == 1) 
                {
                    r.sharedMaterial = changeToMaterial;
                } 
                else 
                {
                    // sharedMaterials returns a copy of the array, so the changed copy must be
                    // assigned back before the renderer changes.
                    Material[] mats = r.sharedMaterials;
                    mats[materialIdOnTarget] = changeToMaterial;
                    r.sharedMaterials = mats;
                }
            }
        }

        protected override void Revert(Collider other) 
        {
            base.Revert(other);
            Renderer r = targetObject.GetComponent<Renderer>();
            if (r != null) 
            {
                if (materialIdOnTarget == 0 && r.sharedMaterials.Length == 1) 
                {
                    targetObject.GetComponent<Renderer>().sharedMaterial = originalMaterial;
                } 
                else 
                {
                    Material[] mats = r.sharedMaterials;
                    mats[materialIdOnTarget] = originalMaterial;
                    r.sharedMaterials = mats;
                }
            }
        }
    }
}
