/*
 * Event data holding a name and value pair of strings, exposed read-only to handlers.
 */
using System;
namespace nsoftware.SecureBlackbox {
	public class DCAuthParameterReceivedEventArgs : EventArgs 
	{
		internal string Charset;
		internal string _Name;
		internal string _Value;
		public string Name
		{
			get { return _Name; }
		}
		public string Value
		{
			get { return _Value; }
		}
	}
}
