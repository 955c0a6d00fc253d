/*
 * Event data carrying one string value, read-only outside the assembly.
 */
using System;
namespace nsoftware.SecureBlackbox {
	public class DCAuthCustomParametersReceivedEventArgs : EventArgs 
	{
		internal string Charset;
		internal string _Value;
		public string Value
		{
			get { return _Value; }
		}
	}
}
