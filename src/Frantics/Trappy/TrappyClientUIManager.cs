/*
 * Declares a trap placement client state, byte-backed field kinds, and the slots for the Trappy
 * scene contexts.
 */
using Frantics.UI;
using Frantics.UIClient;
using Frantics.UIServer;
using UnityEngine;

namespace Frantics.Trappy
{
    public enum TrappyUIClientStates : byte
    {
        /// <summary>
        /// This is HIGHEST + 1, which is 22 with the shared list as it stands.
        /// </summary>
        PLACE_TRAPS = (byte)UIClientStates.HIGHEST + 1,
    }

    public enum FieldType : byte
    {
        NORMAL,
        SPIKE_TRAP,
        OBSTACLE,
        SPAWNPOINT
    }

    public interface ITrappySceneContextInjector
    {
        TrappySceneContext Trappy { get; set; }
    }

    public interface ITrappyClientSceneContextInjector
    {
        TrappyClientSceneContext TrappyClientSceneContext { get; set; }
    }
}
