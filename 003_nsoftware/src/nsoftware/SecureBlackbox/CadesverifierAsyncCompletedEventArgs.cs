/*
 * Carries an error code and a description to asynchronous completion handlers. The fields are
 * internal and set within the assembly, and handlers read them through read-only properties.
 */
using CadesSigning;

namespace nsoftware.SecureBlackbox
{
	using System;

	using CadesSigning;


	//gets/receives data for the async completed event (CadesverifierAsyncCompletedEventArgs)
	public class CadesverifierAsyncCompletedEventArgs : EventArgs
	{
		internal int _ErrorCode;
		internal string _Description;

		public int ErrorCode { get { return _ErrorCode; } }
		public string Description { get { return _Description; } }
		public CadesverifierAsyncCompletedEventArgs() { }
	}

}
