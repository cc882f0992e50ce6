/*
 * Exposes the chair mine prefab as a server asset assigned in the inspector.
 */
using GalvoNor;
using UnityEngine;
using Frantics.Networking;
using Frantics.Core;

namespace Frantics.Chair
{
    public class ChairServerSpecificAssets : ServerSpecificAssets
    {
        public ChairMine ChairMinePrefab;
    }
}
