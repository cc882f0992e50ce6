// Stand-in for the engine's UnityAction delegates (UnityEngine.Events): plain delegates.
namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);
}
