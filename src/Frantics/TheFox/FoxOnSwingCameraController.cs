using Frantics.Core;
using UnityEngine;

namespace Frantics.TheFox
{
    /// <summary>
    /// Camera for fox on a swing.
    /// </summary>
    public class FoxOnSwingCameraController : Frantics.Core.BaseGameCameraController
    {
        public virtual void SetFoxIntroCamera(float duration = 0.0f)
        {
        }

        public virtual void SetGamePlayCamera(float duration = 0.0f)
        {
        }
    }
}
