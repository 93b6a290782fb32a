namespace BRIRENEX.Mobile.Core
{
    /// <summary>
    /// This is a distinct type from BRIRENEX.Mobile.Interfaces.IErrorReporter, and the two are not
    /// interchangeable.
    /// </summary>
    public interface IErrorReporter
    {
        void ReportError(string error);
    }
}
