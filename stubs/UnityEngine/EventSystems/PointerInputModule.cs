// Stand-in for the engine's PointerInputModule (UnityEngine.EventSystems): pointer data per id; no raycasting.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public abstract class PointerInputModule : BaseInputModule
    {
        protected void ClearSelection()
        {
            eventSystem.SetSelectedGameObject(null, GetBaseEventData());
        }
    }
}
