/*
 * Holds one spawn position as a fraction of the track, limited to 0–1 in the inspector.
 */
using UnityEngine;
using System;

namespace Frantics.Bike
{
    [Serializable]
    public class SpawnPoint
    {
        [Range(0f, 1f)] public double SpawnPosition;
    }
}
