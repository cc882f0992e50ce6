/*
 * Plain data holder that groups avatar views and widgets, each keyed by string, with a modular
 * camera controller.
 */
using System.Collections.Generic;
using Frantics.Avatars;
using LansaRex.CameraSystem;

public class AdditiveHandOffInfo 
{
    public Dictionary<string, PlayerAvatarView> AvatarViews;
    public Dictionary<string, PlayerAvatarWidget> AvatarWidgets;
    public BaseModularCameraController CameraController;
}
