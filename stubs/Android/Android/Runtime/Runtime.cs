// Stand-in for Android.Runtime (Mono.Android): the [GeneratedEnum] marker, plus DeviceLog, the stand-in phone's
// "screen messages" sink where toasts and notifications land so the console phone can print them.
using System;
using System.Collections.Generic;

namespace Android.Runtime
{
    /// <summary>Marks a parameter whose int values Android maps to an enum. No behaviour.</summary>
    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue | AttributeTargets.Property)]
    public sealed class GeneratedEnumAttribute : Attribute
    {
    }

    /// <summary>
    /// What the phone's screen showed besides the page (toasts, notifications), one line each, in order.
    /// Thread-safe: any thread may add; the console phone drains it after each action.
    /// </summary>
    public static class DeviceLog
    {
        private static readonly object Gate = new object();
        private static readonly List<string> Lines = new List<string>();

        /// <summary>Raised (on the adding thread) after a line is added.</summary>
        public static event Action<string> LineAdded;

        public static void Add(string line)
        {
            lock (Gate)
            {
                Lines.Add(line);
            }
            LineAdded?.Invoke(line);
        }

        /// <summary>Returns the lines added since the last drain and forgets them.</summary>
        public static string[] Drain()
        {
            lock (Gate)
            {
                var result = Lines.ToArray();
                Lines.Clear();
                return result;
            }
        }

        /// <summary>Returns the lines added since the last drain without forgetting them.</summary>
        public static string[] Peek()
        {
            lock (Gate)
            {
                return Lines.ToArray();
            }
        }
    }
}
