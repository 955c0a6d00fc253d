/*
 * Event data holding an error code and a description, both readable but settable only from inside
 * the assembly.
 */
using System;
namespace nsoftware.SecureBlackbox {
	public class DCAuthAsyncCompletedEventArgs : EventArgs 
	{
		internal int _ErrorCode;
		internal string _Description;
		public int ErrorCode
		{
			get { return _ErrorCode; }
		}
		public string Description
		{
			get { return _Description; }
		}
	}
}
