/*
 * Holds an integer switch value and, in BoolMode, shows the localized OnTextKey for any positive
 * value and OffTextKey otherwise. For example, Value = 3 shows the on text and BoolValue is true,
 * while 0 or -2 shows the off text.
 */
using UnityEngine;
using TMPro;
using LansaRex;

namespace Frantics {
    public class SelSwitchButton : MonoBehaviour {

        private int m_Value;

        public bool BoolMode = true;

        public string OnTextKey = "GEN_On";
        public string OffTextKey = "GEN_Off";

        public int Value {
            get {
                return m_Value;
            }
            set {
                m_Value = value;
                // When BoolMode is false, setting Value leaves the label alone, and the caller
                // sets Text itself.
                if (BoolMode) {
                    Text = value > 0 ? OnTextKey.NapLocalized() : OffTextKey.NapLocalized();
                }
            }
        }

        public bool BoolValue {
            get {
                return m_Value > 0;
            }
            set {
                Value = value ? 1 : 0;
            }
        }

        public string Text {
            set {
                m_SwitchText.SetNapText(value);
            }
        }

        [SerializeField]
        private TMP_Text m_SwitchText;        
    }
}
