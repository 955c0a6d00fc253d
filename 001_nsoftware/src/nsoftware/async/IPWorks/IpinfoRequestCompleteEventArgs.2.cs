/*
 * Reports a completed request's id, status code and description as read-only event data set
 * through internal fields.
 */
namespace nsoftware.@async.IPWorks {
	using System;
	using System.ComponentModel;

	public class IpinfoRequestCompleteEventArgs : EventArgs {
		#region Properties

		public int RequestId {
			get { return _RequestId; }
		}
		public int StatusCode {
			get { return _StatusCode; }
		}
		public string Description {
			get { return _Description; }
		}
		#endregion
		#region Fields

		internal string Charset = null;
		/// <summary>
		/// Values stay zero or null until assigned.
		/// </summary>
		internal int _RequestId = 0;
		internal int _StatusCode = 0;
		internal string _Description = null;
		#endregion
	}
}
