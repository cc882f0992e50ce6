/*
 * Variant of MarkSelected that shows imageToTurnOn while selected and hides it otherwise, instead
 * of recolouring.
 */
using GalvoNor;
using UnityEngine;
using UnityEngine.UI;

public class MarkSelectedTurnOnObject : MarkSelected
{
    public GameObject imageToTurnOn;

    protected override void Start()
    {
        base.Start();

        // The object starts hidden until the first selection.
        imageToTurnOn.SetActive(false);
    }

    protected override void SetSelected(bool selected)
    {
        imageToTurnOn.SetActive(selected);
    }
}
