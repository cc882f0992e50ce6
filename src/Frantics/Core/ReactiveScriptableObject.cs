/*
 * ScriptableObject base that raises OnChanged whenever Unity validates it, for example after an
 * edit in the inspector.
 */
using System;
using UnityEngine;

namespace Frantics.Core
{
    public class ReactiveScriptableObject : ScriptableObject
    {
        public event Action OnChanged;

        void OnValidate()
        {
            // Invoke the OnChanged event
            OnChanged?.Invoke();
        }
    }
}
