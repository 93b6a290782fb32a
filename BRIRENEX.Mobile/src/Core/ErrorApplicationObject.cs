/*
 * Raises ErrorReported on the main thread for each reported message, through the MvvmCross
 * dispatcher. Reports with no listener are dropped, and the null-conditional call covers handlers
 * removed before the dispatch runs.
 */
using MvvmCross.Base;
using System;
using BRIRENEX.Mobile.Interfaces;

namespace BRIRENEX.Mobile.Core
{
    public class ErrorApplicationObject : MvxMainThreadDispatchingObject, IErrorReporter, IErrorSource
    {
        /// <summary>
        /// Reports the specified error
        /// </summary>
        public void ReportError(string error)
        {
            if (ErrorReported == null)
                return;

            InvokeOnMainThread(() => ErrorReported?.Invoke(this, new ErrorEventArgs(error)));
        }

        public event EventHandler<ErrorEventArgs> ErrorReported;
    }
}
