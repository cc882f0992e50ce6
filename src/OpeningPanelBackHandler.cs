/*
 * Back handler that holds navigation focus while enabled and quits the application when Escape
 * reaches it. It reports itself visible only while active in the hierarchy.
 */
using UnityEngine;

public class OpeningPanelBackHandler : ClientBackHandlerBase
{
    protected override void OnEnable()
    {
        base.OnEnable();

        EnableNavigation();
    }

    protected override void OnDisable()
    {
        base.OnDisable();

        DisableNavigation();
    }

    protected override void BackWasPressed()
    {
        base.BackWasPressed();

        Application.Quit();
    }

    public override bool IsVisible => cachedGameObject.activeInHierarchy;
}
