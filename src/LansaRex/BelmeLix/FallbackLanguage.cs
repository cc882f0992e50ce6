/*
 * Defines a language-change event carrying From and To strings, and a serializable pair mapping
 * one ISO code to a fallback code.
 */
using System;
using GalvoNor;
using UnityEngine;

namespace LansaRex.BelmeLix
{

    public class LanguageChangedEvent : KNBaseEvent
    {
        public string To;
        public string From;
    }

    [Serializable]
    public class FallbackLanguage
    {
        public string ISOCode;
        public string FallbackISOCode;
    }

}
