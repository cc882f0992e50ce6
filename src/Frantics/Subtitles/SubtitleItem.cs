/*
 * One subtitle entry: its index, the time span it is shown, and its text.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Frantics.Subtitles
{
    public struct SubtitleItem
    {
        public int Index;
        public float StartTime;
        public float EndTime;
        public string Text;
    }
}
