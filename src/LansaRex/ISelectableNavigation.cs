/*
 * Lets navigation be switched on or off and reports whether the object is visible.
 */
using UnityEngine;

namespace LansaRex
{
    public interface ISelectableNavigation
    {
        void EnableNavigation();
        void DisableNavigation();
        bool IsVisible { get; }
    }
}
