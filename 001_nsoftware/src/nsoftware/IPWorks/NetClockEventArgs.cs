using System;

namespace nsoftware.IPWorks {
	// Event data of NetClock, absent from the shipped files. Written from the component's Fire methods:
	// the fields they fill, the public read-only view, and setters where the component reads the value back.
	public class NetClockErrorEventArgs : EventArgs {
		internal string Charset;
		internal int _ErrorCode;
		internal string _Description;
		public int ErrorCode { get { return _ErrorCode; } }
		public string Description { get { return _Description; } }
	}
}
