/*
 * Holds the input names that shortcut code passes to Input.GetKey and Input.GetKeyDown for each
 * controller button; the class is a MonoBehaviour but has only static fields.
 */
using UnityEngine;
using UnityEngine.Networking;

namespace GalvoNor
{
    /// <summary>
    /// Maps the ps4 controller buttons.
    /// </summary>
    public class PS4ControllerMap : MonoBehaviour
    {
        /// <summary>
        /// Single letters name keyboard keys in Unity's input, while "joystick button N" names a
        /// button on any connected joystick; the fields are not readonly, so reassigning one
        /// changes what every reader checks.
        /// </summary>
        public static string BUTTON_X = "x";                        // "Cross"
        public static string BUTTON_CIRCLE = "c";                   // "Circle"
        public static string BUTTON_SQUARE = "q";                   // "Square"
        public static string BUTTON_TRIANGLE = "t";                 // "Triangle"
        public static string BUTTON_L1 = "l";
        public static string BUTTON_R1 = "p";
        public static string BUTTON_L2 = "joystick button 6";
        public static string BUTTON_R2 = "joystick button 7";
        public static string BUTTON_SHARE = "joystick button 8";
        public static string BUTTON_OPTIONS = "o";                  // "Options"
        public static string BUTTON_L3 = "joystick button 10";
        public static string BUTTON_R3 = "joystick button 11";
        public static string BUTTON_PS = "joystick button 12";
        public static string BUTTON_PAD_PRESS = "joystick button 13";   //Trackpad
    }
}
