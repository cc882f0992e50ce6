// Stand-in for the phone's vibrator (the Android vibrator service, LansaRex.Android): nothing shakes here; each request
// is recorded in order with its pattern and logged, and the vibrator keeps whether a looping pattern is still on.
using System.Collections.Generic;

namespace LansaRex.Android
{
    public static class AndroidVibrator
    {
        /// <summary>One request to the vibrator: a pattern of off/on milliseconds (a single duration is {0, ms}),
        /// the index to loop back to (-1: play once), or a cancel.</summary>
        public class Request
        {
            public long[] Pattern;
            public int Repeat;
            public bool Cancel;
        }

        private static readonly List<Request> s_Requests = new List<Request>();
        private static bool s_Looping;

        public static IReadOnlyList<Request> Requests
        {
            get { return s_Requests; }
        }

        /// <summary>Whether a looping pattern was started and not cancelled since.</summary>
        public static bool IsLooping
        {
            get { return s_Looping; }
        }

        public static void Vibrate(long milliseconds)
        {
            Vibrate(new long[] { 0, milliseconds }, -1);
        }

        public static void Vibrate(long[] pattern, int repeat)
        {
            s_Requests.Add(new Request { Pattern = (long[])pattern.Clone(), Repeat = repeat });
            s_Looping = repeat >= 0 && repeat < pattern.Length;
            UnityEngine.Debug.Log("[Vibrator] pattern " + string.Join(",", pattern) + (s_Looping ? ", looping from " + repeat : string.Empty));
        }

        public static void Cancel()
        {
            if (s_Looping)
            {
                UnityEngine.Debug.Log("[Vibrator] the looping pattern stops");
            }
            s_Requests.Add(new Request { Cancel = true, Repeat = -1 });
            s_Looping = false;
        }
    }
}
