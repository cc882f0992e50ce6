using Frantics.Core;
using UnityEngine;

namespace Frantics.TheFox
{
    /// <summary>
    /// Camera for fox on a swing.
    /// </summary>
    public class FoxOnSwingCameraController : Frantics.Core.BaseGameCameraController
    {
    }
}
