/*
 * Event data giving a TSA and a timestamp request string; TimestampResponse and SuppressDefault
 * are the two values a handler can write back.
 */
using System;
namespace nsoftware.SecureBlackbox {
	public class DCAuthTimestampRequestEventArgs : EventArgs 
	{
		internal string Charset;
		internal string _TSA;
		internal string _TimestampRequest;
		internal string _TimestampResponse;
		internal bool _SuppressDefault;
		public string TSA
		{
			get { return _TSA; }
		}
		public string TimestampRequest
		{
			get { return _TimestampRequest; }
		}
		public string TimestampResponse
		{
			get { return _TimestampResponse; }
			set
			{
				_TimestampResponse = value;
			}
		}
		/// <summary>
		/// Like TimestampResponse, its setter stores the handler's value unchanged.
		/// </summary>
		public bool SuppressDefault
		{
			get { return _SuppressDefault; }
			set
			{
				_SuppressDefault = value;
			}
		}
	}
}
