/*
 * Event data exposing an error code and a description, both settable only within this assembly.
 */
using System;

namespace nsoftware.SecureBlackbox
{
	public class SoapquicksignerAsyncCompletedEventArgs : EventArgs
	{
		/// <summary>
		/// Stays zero unless code in the assembly assigns it.
		/// </summary>
		internal int _ErrorCode = 0;
		public int ErrorCode { get {
			return _ErrorCode;
		} }
		internal string _Description;
		public string Description { get {
			return _Description;
		} }

	}
}
