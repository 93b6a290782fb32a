using System;

namespace BRIRENEX.Mobile.Core
{
    /// <summary>
    /// This is a distinct type from BRIRENEX.Mobile.Interfaces.IErrorSource, and the two are not
    /// interchangeable.
    /// </summary>
    public interface IErrorSource
    {
        event EventHandler<ErrorEventArgs> ErrorReported;
    }
}
