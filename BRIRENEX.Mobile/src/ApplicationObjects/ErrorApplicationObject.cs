/*
 * Relays error messages to ErrorReported subscribers on the main thread via the MvvmCross
 * dispatcher. A report made while nobody listens is dropped before any dispatch.
 */
using System;
using BRIRENEX.Mobile.Interfaces;

namespace BRIRENEX.Mobile.ApplicationObjects
{
    public class ErrorApplicationObject : MvvmCross.Base.MvxMainThreadDispatchingObject, IErrorReporter, IErrorSource
    {
        /// <summary>
        /// Reports the specified error
        /// </summary>
        public void ReportError(string error)
        {
            if (ErrorReported == null)
                return;

            InvokeOnMainThread(() =>
            {
                // The handler is copied so that one removed after the dispatch is queued cannot
                // cause a null invocation.
                var ev = ErrorReported;
                if (ev != null)
                    ev(this, new ErrorEventArgs(error));
            });
        }

        public event EventHandler<ErrorEventArgs> ErrorReported;
    }
}
