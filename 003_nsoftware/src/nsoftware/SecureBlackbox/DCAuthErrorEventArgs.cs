/*
 * Event data pairing an integer error code with a text description; handlers outside the assembly
 * can read but not change either.
 */
using System;
using System.ComponentModel;
namespace nsoftware.SecureBlackbox {
	public class DCAuthErrorEventArgs : EventArgs 
	{
		internal string Charset;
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
