// Stand-in for Xamarin.Insights: reports and timings are recorded in memory, never sent.
using System;
using System.Collections.Generic;

namespace Xamarin
{
    public static class Insights
    {
        public enum Severity { Warning, Error, Critical }

        public static readonly List<Exception> Reports = new List<Exception>();

        public static void Initialize(string apiKey, object appContext) { }

        public static void Report(Exception exception, IDictionary<string, string> extraData = null, Severity warningLevel = Severity.Warning)
        {
            lock (Reports) Reports.Add(exception);
        }

        /// <summary>Times nothing: disposing the handle ends the (unrecorded) span.</summary>
        public static IDisposable TrackTime(string identifier, IDictionary<string, string> table = null) => new TimeHandle();

        private sealed class TimeHandle : IDisposable
        {
            public void Dispose() { }
        }
    }
}
