/*
 * Keeps named stopwatches in one static dictionary for ad hoc timing. Start and Reset create a
 * stopwatch on first use of a name, while Stop and StopAndShow ignore unknown names. Elapsed
 * milliseconds are shown in message boxes, and reading the results zeroes the timers.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using System.Windows.Forms;

namespace MyProfiler
{
    public static class TimeIt
    {
        private static Dictionary<string, Stopwatch> Result = new Dictionary<string, Stopwatch>();
        public static void Clear()
        {
            Result.Clear();
        }

        /// <summary>
        /// Stops and zeroes every stopwatch but keeps the names. Clear removes the names
        /// altogether.
        /// </summary>
        public static void Reset()
        {
            foreach (var item in Result)
            {
                item.Value.Reset();
            }
        }
        public static void Reset(string name)
        {
            if (!Result.ContainsKey(name))
            {
                var sw = new Stopwatch();
                Result.Add(name, sw);
            }
            Result[name].Reset();
        }
        public static void Start(string name)
        {
            if (!Result.ContainsKey(name))
            {
                var sw = new Stopwatch();
                Result.Add(name, sw);
            }
            Result[name].Start();
        }
        public static void Stop(string name)
        {
            if (Result.ContainsKey(name))
            {
                Result[name].Stop();
            }
        }

        public static void StopAndShow(string name)
        {
            if (Result.ContainsKey(name))
            {
                Result[name].Stop();
                MessageBox.Show(String.Format("{0} : {1}ms\r\n", name, Result[name].ElapsedMilliseconds));
                // Zeroed after display, so the next Start for this name counts from zero.
                Result[name].Reset();
            }
        }

        public static void Show()
        {
            MessageBox.Show(ResultString);
        }
        public static string ResultString
        {
            get
            {
                StringBuilder sb = new StringBuilder();
                foreach (var item in Result)
                {
                    sb.AppendFormat("{0} : {1}ms\r\n", item.Key, item.Value.ElapsedMilliseconds);
                    // Reading ResultString stops and zeroes every stopwatch, so a second read
                    // right after the first reports 0ms for each name.
                    item.Value.Reset();
                }
                return sb.ToString();
            }
        }
    }
}
