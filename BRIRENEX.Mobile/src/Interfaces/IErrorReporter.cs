namespace BRIRENEX.Mobile.Interfaces
{
	/// <summary>
	/// This is a distinct type from BRIRENEX.Mobile.Core.IErrorReporter, and the two are not
	/// interchangeable.
	/// </summary>
	public interface IErrorReporter
	{
		void ReportError(string error);
	}
}
