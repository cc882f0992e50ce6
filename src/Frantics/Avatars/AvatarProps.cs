/*
 * Avatar prop ids are distinct powers of two, so they could be combined bitwise; Highest is the
 * next bit above Bandages.
 */
namespace Frantics.Avatars
{
    public enum AvatarProps
    {
        None = 0,
        Sunglasses = 1,
        Deadstache = 2,
        Cowboyhat = 4,
        FlowerHat = 8,
        Mustache = 16,
        PunkWristbands = 32,
        RoundGlasses = 64,
        SafetyHat = 128,
        SailorHat = 256,
        Bandages = 512,
        Highest = 1024
    }
}
