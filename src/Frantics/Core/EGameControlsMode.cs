namespace Frantics.Core
{
    public enum EGameControlsMode
    {
        // modes with !=100 are input modes that can be set in the request for new game
        GYRO2D = 0,
        GYRO3D = 1,
        SWIPE = 2,
        ONE_BUTTON = 3,
        DRAG = 4,

        // special mode used for tutorials
        NONE = 100
    }
}
