/*
 * Declares serializable UnityEvent subclasses with Texture2D, string and int arguments, so the
 * Inspector can show them.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using Object = System.Object;

namespace UnityEngine.Events.CustomEvents
{
    [Serializable]
    public class Texture2DUnityEvent : UnityEvent<Texture2D> { }

    [Serializable]
    public class StringUnityEvent : UnityEvent<string> { }

    [Serializable]
    public class IntUnityEvent : UnityEvent<int> { }
}
