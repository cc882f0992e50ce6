// Stand-in for DebugMenu (a runtime tweak-menu package): a component singleton; TweakObject records the object it was asked to show, nothing is drawn.
using UnityEngine;

public class DebugMenu : MonoBehaviour
{
    /// <summary>The menu that woke last and is not destroyed; null when there is none.</summary>
    public static DebugMenu Instance { get; private set; }

    /// <summary>The object last handed to TweakObject.</summary>
    public object TweakedObject { get; private set; }

    private void Awake()
    {
        Instance = this;
    }

    private void OnDestroy()
    {
        if (Instance == this)
        {
            Instance = null;
        }
    }

    /// <summary>Shows obj's fields for tweaking at run time; here it only keeps obj.</summary>
    public void TweakObject(object obj)
    {
        TweakedObject = obj;
    }
}
