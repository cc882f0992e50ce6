/*
 * Serializable announcement kinds: text only, text with a sprite, or a replacement by AI or by a
 * player.
 */
using System;

namespace Frantics.UIServer
{
    [Serializable]
    public enum ServerAnnouncementType
    {
        TEXT_ONLY,
        TEXT_AND_SPRITE,
        REPLACED_BY_AI,
        REPLACED_BY_PLAYER
    }
}
