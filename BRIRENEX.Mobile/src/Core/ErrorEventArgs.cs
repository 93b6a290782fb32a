/*
 * Carries one error message to ErrorReported handlers; the message is set only by the constructor.
 */
using System;

namespace BRIRENEX.Mobile.Core
{
    public class ErrorEventArgs : EventArgs
    {
        public ErrorEventArgs(string message)
        {
            Message = message;
        }

        public string Message { get; private set; }
    }
}
