/// <summary>
/// Specific UI for each mg.
/// There are a few UI elements that are generic for all games.
/// This is where the game specific needs are taken care of.
/// 
/// Add's functionallity to:
/// - UIServerGame
/// - UISererStateMachine
/// </summary>

namespace Frantics.UIServer
{
    using UnityEngine;
    using GalvoNor;

    /// <summary>
    /// Base for per-game host UI states; GenericUI gives the states access to the shared elements.
    /// </summary>
    public class UIServerGameSpecific : FiniteStateMachine {

        public UIServerGeneric GenericUI { get; set; }
    }
}
