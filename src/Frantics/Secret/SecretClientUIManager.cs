/*
 * Declares the secret scene's context slots and its client UI states for the fox call and message
 * flow, numbered 22 to 25 after HIGHEST.
 */
using Frantics.UIClient;
using Frantics.UIServer;
using UnityEngine;

namespace Frantics.Secret
{
    public interface ISecretSceneContextInjector
    {
        SecretSceneContext SecretSceneContext { get; set; }
    }

    public interface ISecretClientSceneContextInjector
    {
        SecretClientSceneContext SecretClientSceneContext { get; set; }
    }

    public enum SecretUIClientStates : byte
    {
        FOX_CALL = (byte)UIClientStates.HIGHEST + 1,
        FOX_TALK,
        WAIT_FOR_ACCEPT_MESSAGE,
        WAIT_FOR_READ_MESSAGE,
    }
}
