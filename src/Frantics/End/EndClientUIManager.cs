/*
 * Declares settable slots for the end scene's shared and client contexts. It also adds one
 * end-specific client UI state, CUSTOM_STATE, numbered HIGHEST + 1, which is 22.
 */
using Frantics.UIClient;
using Frantics.UIServer;
using UnityEngine;
using DG.Tweening;

namespace Frantics.End
{
    public interface IEndSceneContextInjector
    {
        EndSceneContext EndSceneContext { get; set; }
    }

    public interface IEndClientSceneContextInjector
    {
        EndClientSceneContext EndClientSceneContext { get; set; }
    }

    public enum EndUIClientStates : byte
    {
        CUSTOM_STATE = (byte)UIClientStates.HIGHEST + 1
    }
}
