/*
 * Whenever inspector values change, rewrites the text on this object's UI Text and TextMeshPro
 * components, passing it through the Arabic correction routines with the chosen number format.
 */
using UnityEngine;

public class PE_ArabicTest : MonoBehaviour
{
    public string text;

    public int numberFormat;
    public bool useTMPCorrection;

    void OnValidate()
    {
        UnityEngine.UI.Text textComponent = GetComponent<UnityEngine.UI.Text>();
        if (textComponent)
        {
            textComponent.text = EasyAlphabetArabic.EasyArabicCore.CorrectString(text, numberFormat);
        }
        TMPro.TMP_Text tmpComponent = GetComponent<TMPro.TMP_Text>();
        if (tmpComponent)
        {
            // The TextMeshPro-specific correction goes together with right-to-left mode, which is
            // set below. Plain correction leaves that mode off.
            tmpComponent.text = useTMPCorrection ? EasyAlphabetArabic.EasyArabicCore.CorrectTextMeshPro(text, numberFormat, true) : EasyAlphabetArabic.EasyArabicCore.CorrectString(text, numberFormat);
        }
        if (tmpComponent)
        {
            tmpComponent.isRightToLeftText = useTMPCorrection;
        }
    }
}
