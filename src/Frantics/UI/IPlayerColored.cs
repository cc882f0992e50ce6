/*
 * Lists the player color roles, plus contracts for items assigned to a player and items positioned
 * by a swipe.
 */
using Frantics.Core;
using UnityEngine;

namespace Frantics.UI
{
    [System.Serializable]
    public enum PlayerColorType
    {
        AvatarColor,
        UIPrimaryColor,
        UISecondaryColor
    }

    public interface IPlayerColored
    {
        void SetPlayer(PlayerData player);
    }

    public interface ISwipeItem
    {
        void SetPosition(float pos);
    }
}
