/*
 * A serializable colour set (avatar, UI, secondary UI) that one player can claim: Assign stores
 * the GUID, Unassign nulls it, and IsAssigned treats a null or empty GUID alike as unclaimed.
 */
using UnityEngine;
using GalvoNor;
using System;
using Frantics.UI;
using Frantics.Core;

namespace Frantics.Core
{
    [Serializable]
    public class PlayerColors
    {
        public Color AvatarColor;
        public Color UIColor;
        public Color UISecondaryColor;
        private string PlayerGUID;

        public bool IsAssigned()
        {
            return !string.IsNullOrEmpty(PlayerGUID);
        }

        public string GetAssignedPlayerGUID()
        {
            return PlayerGUID;
        }

        public void Assign(string playerGUID)
        {
            PlayerGUID = playerGUID;
        }

        public void Unassign()
        {
            PlayerGUID = null;
        }

    }
}
