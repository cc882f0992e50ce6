/*
 * A Text component whose starting text serves as a format string, filled in with the arguments
 * given on each Format call.
 */
using UnityEngine;
using UnityEngine.UI;

public class FormattedText : Text
{
    private string m_textFormat;

    public void Format(params object[] args)
    {
        try
        {
            // The first call saves the current text as the template, so later calls format from it
            // and not from text that was already formatted.
            if (m_textFormat == null)
            {
                m_textFormat = this.text;
            }
            this.text = string.Format(m_textFormat, args);
        }
        catch
        {
            D.CoreError("Format error with '" + m_textFormat + "' and " + args.Length + " arguments.", null);
            this.text = "FORMAT ERROR!";
        }
    }
}
