/*
 * Passes a TSA and a timestamp request to a handler, which may write a timestamp response of its
 * own.
 */
using System;

namespace nsoftware.SecureBlackbox{
	public class DCAuthWebServerTimestampRequestEventArgs : EventArgs {
		internal string Charset;
		internal string _TSA;
		internal string _TimestampRequest;
		internal string _TimestampResponse;
		/// <summary>
		/// SuppressDefault and TimestampResponse are the two values a handler can write back, and
		/// they start at their type defaults, false and null.
		/// </summary>
		internal bool _SuppressDefault;
		
		public string TSA {
			get { return _TSA; }
		}
		
		public string TimestampRequest {
			get { return _TimestampRequest; }
		}
		
		public string TimestampResponse {
			get { return _TimestampResponse; }
			set { _TimestampResponse = value; }
		}
		
		public bool SuppressDefault {
			get { return _SuppressDefault; }
			set { _SuppressDefault = value; }
		}
		
		public DCAuthWebServerTimestampRequestEventArgs() : base() { }
	}
}
