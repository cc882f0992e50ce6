/*
 * Keeps a list of particle systems and two fixed offsets: a step of 2.5 units along x, and a
 * camera position 3 units up and 8 units back.
 */
using System.Collections.Generic;
using GalvoNor;
using UnityEngine;

namespace Frantics.Particles
{
    public class ParticleGalleryController : MonoBehaviour
    {
        private List<FranticsParticleSystem> m_PRTList = new List<FranticsParticleSystem>();
        private Vector3 m_IntervalOffset = Vector3.right * 2.5f;
		private Vector3 m_CameraOffset = new Vector3(0f, 3f, -8f); 
    }
}
