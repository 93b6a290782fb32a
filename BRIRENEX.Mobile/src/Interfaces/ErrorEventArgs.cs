/*
 * Event arguments carrying one error message, fixed by the constructor.
 */
using System;
namespace BRIRENEX.Mobile.Interfaces
{
	public class ErrorEventArgs : EventArgs
	{
		public ErrorEventArgs(string message)
		{
			this.Message = message;
		}

		public string Message { get; private set; }
	}
}
