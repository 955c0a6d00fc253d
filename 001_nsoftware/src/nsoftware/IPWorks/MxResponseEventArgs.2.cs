/*
 * Carries one response's values read-only. Each public property returns an internal field that
 * only this assembly sets, and a handler sees the defaults of 0, null and false for anything left
 * unset.
 */
using System;

namespace nsoftware.IPWorks {
	public class MxResponseEventArgs : EventArgs {
		public int RequestId {
			get {
				return _RequestId;
			}
		}
		public string Domain {
			get {
				return _Domain;
			}
		}
		public string MailServer {
			get {
				return _MailServer;
			}
		}
		public int Precedence {
			get {
				return _Precedence;
			}
		}
		public int TimeToLive {
			get {
				return _TimeToLive;
			}
		}
		public int StatusCode {
			get {
				return _StatusCode;
			}
		}
		public string Description {
			get {
				return _Description;
			}
		}
		public bool Authoritative {
			get {
				return _Authoritative;
			}
		}

		/// <summary>
		/// Charset has no public getter.
		/// </summary>
		internal string Charset = null;
		internal int _RequestId = 0;
		internal string _Domain = null;
		internal string _MailServer = null;
		internal int _Precedence = 0;
		internal int _TimeToLive = 0;
		internal int _StatusCode = 0;
		internal string _Description = null;
		internal bool _Authoritative = false;
	}
}
