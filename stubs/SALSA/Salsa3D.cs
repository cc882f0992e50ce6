// Stand-in for SALSA's Salsa3D (CrazyMinnow.SALSA): the lip-sync component; a holder that keeps its audio source,
// clip, mesh and tuning values. No mouth shapes are driven.
using UnityEngine;

namespace CrazyMinnow.SALSA
{
    public class Salsa3D : MonoBehaviour
    {
        /// <summary>The audio whose loudness would drive the mouth.</summary>
        public AudioSource audioSrc;
        public AudioClip audioClip;
        /// <summary>The head mesh whose blend shapes form the mouth.</summary>
        public SkinnedMeshRenderer skinnedMeshRenderer;
        /// <summary>Loudness thresholds of the small, medium and large mouth shapes.</summary>
        public float saySmallTrigger;
        public float sayMediumTrigger;
        public float sayLargeTrigger;
        /// <summary>Seconds between loudness samples.</summary>
        public float audioUpdateDelay;
        /// <summary>Speed of the change between shapes.</summary>
        public float blendSpeed;
        /// <summary>Share (0..100) of each shape's full motion allowed.</summary>
        public float rangeOfMotion;

        /// <summary>Links the mouth shapes found on the mesh (none here: the mesh has no blend shapes).</summary>
        public void AutoLinkMouth()
        {
        }

        /// <summary>Stops talking: the mouth rests (it never moves here).</summary>
        public void Stop()
        {
        }
    }
}
