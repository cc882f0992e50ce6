/*
 * Client state for the secret game. It adds a target player, mission type, server VO flag and next
 * game name to the base state. CopyState and IsEqual cover all four fields on top of the base
 * fields. Serialize and Deserialize only defer to the base.
 */
using System;
using Frantics.UIClient;
using UnityEngine.Networking;

namespace Frantics.Secret
{
public class SecretClientState : BaseClientState
{
    public SecretClientState()
    {
        TargetPlayerGuid = null;
        MissionType = 0;
        PlayImportantClientVOOnServer = false;
    }
    public string TargetPlayerGuid { get; set; }
    public int MissionType { get; set; }

    public bool PlayImportantClientVOOnServer { get; set; }
    
    public string NextGameName { get; set; }

    public override void CopyState(SyncState s)
    {
        base.CopyState(s);
        // The cast throws if s is not a SecretClientState.
        SecretClientState target = (SecretClientState)s;
        TargetPlayerGuid = target.TargetPlayerGuid;
		MissionType = target.MissionType;
		PlayImportantClientVOOnServer = target.PlayImportantClientVOOnServer;
        NextGameName = target.NextGameName;
    }

    public override bool IsEqual(SyncState s)
    {
        SecretClientState target = (SecretClientState)s;
        // Null on both sides counts as equal; a null and a set name do not.
        bool equal = this.MissionType == target.MissionType
            && this.PlayImportantClientVOOnServer == target.PlayImportantClientVOOnServer;
        if(equal)
        {
            // The static string.Equals is used so null names compare without throwing.
            equal &= string.Equals(NextGameName, target.NextGameName);
        }
        if(equal)
        {
            equal &= string.Equals(TargetPlayerGuid, target.TargetPlayerGuid);
        }
        // Because && short-circuits, base.IsEqual only runs when all four of this class's fields
        // already match.
        return equal && base.IsEqual(s);
    }

    public override void Deserialize(NetworkReader reader)
    {
        base.Deserialize(reader);
    }

    public override void Serialize(NetworkWriter writer)
    {
        base.Serialize(writer);
    }
}
}
