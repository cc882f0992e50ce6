// Part of the engine stand-in's UI/events (no engine counterpart): listeners added in code belong to one object and are not copied by
// Instantiate, as in the engine (which copies only persistent, inspector-set calls). They are kept beside the object, not in its fields,
// so the stand-in's cloner (which copies every field of engine types) leaves them behind.
using System.Runtime.CompilerServices;

namespace UnityEngine.Events
{
    internal static class RuntimeListeners<TOwner, TState> where TOwner : class where TState : class, new()
    {
        private static readonly ConditionalWeakTable<TOwner, TState> s_States = new ConditionalWeakTable<TOwner, TState>();

        public static TState Of(TOwner owner)
        {
            return s_States.GetValue(owner, _ => new TState());
        }
    }
}
