/*
 * Puts the build's app version into this object's TMP text when the object starts.
 */
using UnityEngine;
using LansaRex.Build;

public class VersionNumber : MonoBehaviour
{
    private void Start()
    {
        var text = this.GetComponent<TMPro.TMP_Text>();
        if(text)
        {
            text.SetNapText(RuntimeBuildSettings.RuntimeInstance.AppVersion);
        }

    }
}
