/*
 * Polls keyboard keys and L1/R1 chords once per frame and keeps one pressed flag per shortcut, so
 * any code can ask the lazily created singleton whether a shortcut fired. Awake builds the table
 * with every flag false, Update rewrites the flags from the input state, and IsShortcutPressed
 * only reads them. Because the flags come from GetKeyDown, each flag is true only during the frame
 * in which its key went down.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using GalvoNor;

namespace Frantics
{
    /// <summary>
    /// This class is used to check all the button presses that are classified as "Shortcuts".
    /// Can be asked about these from anywhere in the code.
    /// </summary>
	public class ShortcutController : ExtendedMonoBehaviour
    {
        /// <summary>
        /// All the shortcut keys available
        /// </summary>
		public enum EShortcuts {
            END_ROUND,
            SKIP_CUSTOMIZATION,
            START_GAME,
            TOGGLE_IMPORTANT_VO_ON_SERVER,
            TOGGLE_UI,
            TOGGLE_FAST_GAME,
            RETURN_TO_WRAPPER,
            TOGGLE_SOUNDS,
            TOGGLE_ALMOST_PAUSE,
            TOGGLE_DEBUG_HUD,
            RESTART_GAME,
            SWITCH_LANG,
            AI_AUTOPLAY,
            ASSIGN_RANDOM_SECRET_MISSION,
            OPEN_HELP
        }
		
		private static ShortcutController m_Instance;
		public static ShortcutController Instance
        {
            get
            {
				// AddComponent runs Awake straight away, and Awake sets m_Instance, so this getter
				// returns the component it has just created.
				if (m_Instance == null)
                {
                    var scController = new GameObject("ShortcutController");
                    scController.AddComponent<ShortcutController>();
                }
                return m_Instance;
            }
        }


        /// <summary>
        /// Dictionary with the button pressed status of the shortcuts
        /// </summary>
        private Dictionary<int, bool> m_ShortcutPressedDict = new Dictionary<int, bool>();

        protected override void Awake()
        {
            //Singleton class copy-paste
            if (m_Instance != null && m_Instance != this)
            {
				Destroy(gameObject);
				return;
            }
            
            m_Instance = this;
            // Keeps the controller alive across scene loads.
            DontDestroyOnLoad(gameObject);
			
			base.Awake();


			m_ShortcutPressedDict = new Dictionary<int, bool>();
            // The keys are the enum values 0 to 14, one per member; this matches only while the
            // enum keeps its default consecutive numbering, and IsShortcutPressed throws for any
            // value that has no key.
            int count = Enum.GetNames(typeof(EShortcuts)).Length;
            for (int i = 0; i < count; i++)
                m_ShortcutPressedDict.Add(i, false);
        }

        /// <summary>
        /// The held state of L1 and R1 decides which shortcut a face button press stands for: X
        /// alone is START_GAME, R1 without L1 plus X is END_ROUND, L1 without R1 plus X is
        /// TOGGLE_FAST_GAME, and both held with the trackpad press is SKIP_CUSTOMIZATION.
        /// </summary>
        private void Update()
        {
            //The button presses get updated each frame

            m_ShortcutPressedDict[(int)EShortcuts.END_ROUND] =
                Input.GetKeyDown(KeyCode.R)
                || (!Input.GetKey(PS4ControllerMap.BUTTON_L1) && Input.GetKey(PS4ControllerMap.BUTTON_R1) && Input.GetKeyDown(PS4ControllerMap.BUTTON_X));

            m_ShortcutPressedDict[(int)EShortcuts.SKIP_CUSTOMIZATION] =
                Input.GetKeyDown(KeyCode.W)
                || (Input.GetKey(PS4ControllerMap.BUTTON_L1) && Input.GetKey(PS4ControllerMap.BUTTON_R1) && Input.GetKeyDown(PS4ControllerMap.BUTTON_PAD_PRESS));

            m_ShortcutPressedDict[(int)EShortcuts.START_GAME] =
                Input.GetKeyDown(KeyCode.X)
                || (!Input.GetKey(PS4ControllerMap.BUTTON_L1) && !Input.GetKey(PS4ControllerMap.BUTTON_R1) && Input.GetKeyDown(PS4ControllerMap.BUTTON_X));

            m_ShortcutPressedDict[(int)EShortcuts.TOGGLE_IMPORTANT_VO_ON_SERVER] =
                Input.GetKeyDown(KeyCode.F)
                || (!Input.GetKey(PS4ControllerMap.BUTTON_L1) && Input.GetKey(PS4ControllerMap.BUTTON_R1) && Input.GetKeyDown(PS4ControllerMap.BUTTON_SQUARE));
            
            // RESTART_GAME and TOGGLE_UI share the circle button and differ only in which shoulder
            // button is held.
            m_ShortcutPressedDict[(int)EShortcuts.RESTART_GAME] =
                Input.GetKeyDown(KeyCode.F8)
                || (Input.GetKey(PS4ControllerMap.BUTTON_R1) && !Input.GetKey(PS4ControllerMap.BUTTON_L1) && Input.GetKeyDown(PS4ControllerMap.BUTTON_CIRCLE));

            m_ShortcutPressedDict[(int)EShortcuts.TOGGLE_UI] =
                Input.GetKeyDown(KeyCode.F2)
                || (Input.GetKey(PS4ControllerMap.BUTTON_L1) && !Input.GetKey(PS4ControllerMap.BUTTON_R1) && Input.GetKeyDown(PS4ControllerMap.BUTTON_CIRCLE));

            m_ShortcutPressedDict[(int)EShortcuts.TOGGLE_FAST_GAME] =
                Input.GetKeyDown(KeyCode.F4)
                || (Input.GetKey(PS4ControllerMap.BUTTON_L1) && !Input.GetKey(PS4ControllerMap.BUTTON_R1) && Input.GetKeyDown(PS4ControllerMap.BUTTON_X));

            // TOGGLE_SOUNDS, ASSIGN_RANDOM_SECRET_MISSION and OPEN_HELP have no controller chord
            // and react to their key alone.
            m_ShortcutPressedDict[(int)EShortcuts.TOGGLE_SOUNDS] =
                Input.GetKeyDown(KeyCode.F6);

            m_ShortcutPressedDict[(int)EShortcuts.RETURN_TO_WRAPPER] =
                Input.GetKeyDown(KeyCode.F5)
                || (Input.GetKey(PS4ControllerMap.BUTTON_L1) && !Input.GetKey(PS4ControllerMap.BUTTON_R1) && Input.GetKeyDown(PS4ControllerMap.BUTTON_SQUARE));

            m_ShortcutPressedDict[(int)EShortcuts.TOGGLE_DEBUG_HUD] =
                Input.GetKeyDown(KeyCode.F1)
                || (Input.GetKey(PS4ControllerMap.BUTTON_L1) && Input.GetKey(PS4ControllerMap.BUTTON_R1) && Input.GetKeyDown(PS4ControllerMap.BUTTON_SQUARE));

            m_ShortcutPressedDict[(int)EShortcuts.SWITCH_LANG] =
                Input.GetKeyDown(KeyCode.F9)
                || (Input.GetKey(PS4ControllerMap.BUTTON_L1) && Input.GetKey(PS4ControllerMap.BUTTON_R1) && Input.GetKeyDown(PS4ControllerMap.BUTTON_TRIANGLE));

            m_ShortcutPressedDict[(int)EShortcuts.AI_AUTOPLAY] =
                Input.GetKeyDown(KeyCode.A)
                || (!Input.GetKey(PS4ControllerMap.BUTTON_L1) && Input.GetKey(PS4ControllerMap.BUTTON_R1) && Input.GetKeyDown(PS4ControllerMap.BUTTON_TRIANGLE));

            m_ShortcutPressedDict[(int)EShortcuts.ASSIGN_RANDOM_SECRET_MISSION] =
                Input.GetKeyDown(KeyCode.M);

            m_ShortcutPressedDict[(int)EShortcuts.OPEN_HELP] =
                Input.GetKeyDown(KeyCode.H);
        }

        /// <summary>
        /// Checks the named key directly rather than the table, so it also works for keys that are
        /// not shortcuts; it is true only in the frame of the press, and only while neither L1 nor
        /// R1 is held.
        /// </summary>
        public bool IsDownWithoutModifiers(string key)
        {
            return Input.GetKeyDown(key)
                   && !Input.GetKey(PS4ControllerMap.BUTTON_L1)
                   && !Input.GetKey(PS4ControllerMap.BUTTON_R1);
        }

        public bool IsShortcutPressed(EShortcuts shortcut)
        {
            // Reads the value Update last stored, so within a frame the answer depends on whether
            // this component's Update has already run.
            return m_ShortcutPressedDict[(int)shortcut];
        }
    }
}
