using System;

namespace BRIRENEX.Mobile.Interfaces
{
	/// <summary>
	/// This is a distinct type from BRIRENEX.Mobile.Core.IErrorSource, and the two are not
	/// interchangeable.
	/// </summary>
	public interface IErrorSource
	{
		event EventHandler<ErrorEventArgs> ErrorReported;
	}
}
