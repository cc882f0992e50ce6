/*
 * Two event payloads on KNBaseEvent: one carries a play config and a particle instance, the other
 * the instance to stop.
 */
using System;
using GalvoNor;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Frantics.Particles
{
    public class PlayParticleSystem : KNBaseEvent
    {
        public ParticleManager.PlayConfig Config;
        public FranticsParticleSystem ParticleSystemInstance;
    }

    public class StopParticleSystem : KNBaseEvent
    {
        public FranticsParticleSystem ParticleSystemInstance;
    }
}
