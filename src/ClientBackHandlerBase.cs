/*
 * Polls Escape every frame through WindowFocusManager, checked against this object's transform,
 * and calls the overridable BackWasPressed, which does nothing here. Subclasses add or remove
 * themselves from WindowFocusManager focus through EnableNavigation and DisableNavigation.
 */
using LansaRex;
using UnityEngine;

public class ClientBackHandlerBase : GalvoNor.BaseGameObject, ISelectableNavigation
{
    private void Update()
    {
        if (WindowFocusManager.GetKeyDown(cachedTransform, KeyCode.Escape))
        {
            BackWasPressed();
        }
    }

    protected virtual void BackWasPressed()
    {
    }

    public virtual void EnableNavigation()
    {
        WindowFocusManager.Instance.PushFocus(this);
    }

    public virtual void DisableNavigation()
    {
        WindowFocusManager.Instance.PopFocus(this);
    }

    public virtual bool IsVisible => true;
}
