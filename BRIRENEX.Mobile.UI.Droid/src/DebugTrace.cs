/*
 * Defines three Trace overloads that take a level, a tag and a message as a delegate, a plain
 * string or a format string with arguments. The formatted overload turns a FormatException into an
 * error-level trace.
 */
using System;
using MvvmCross.Logging;

namespace BRIRENEX.Mobile.UI.Droid
{
    public class DebugTrace
    {
        private readonly IMvxLog _log;

        public void Trace(MvxLogLevel level, string tag, Func<string> message)
        {
        }

        public void Trace(MvxLogLevel level, string tag, string message)
        {
        }

        public void Trace(MvxLogLevel level, string tag, string message, params object[] args)
        {
            try
            {
            }
            catch (FormatException)
            {
                // Re-enters this same overload at Error level, passing the original level and
                // message as format arguments so the failed trace is still recorded.
                Trace(MvxLogLevel.Error, tag, "Exception during trace of {0} {1}", level, message);
            }
        }
    }
}
