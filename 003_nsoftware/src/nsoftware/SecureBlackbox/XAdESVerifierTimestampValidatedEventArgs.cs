/*
 * Event data reporting a validated timestamp: its identifying values, a time string and three
 * integer codes covering the timestamp and its chain are read-only; Cancel is the only value a
 * handler can write back.
 */
using System;
using nsoftware.SecureBlackbox;

namespace nsoftware.SecureBlackbox {
	public class XAdESVerifierTimestampValidatedEventArgs : System.EventArgs {
		internal string Charset;
		internal int _Index;
		internal string _EntityLabel;
		internal string _IssuerRDN;
		internal byte[] _SerialNumber;
		internal byte[] _SubjectKeyID;
		internal string _Time;
		internal int _ValidationResult;
		internal int _ChainValidationResult;
		internal int _ChainValidationDetails;
		internal bool _Cancel;

		public int Index {
			get { return _Index; }
		}

		public string EntityLabel {
			get { return _EntityLabel; }
		}

		public string IssuerRDN {
			get { return _IssuerRDN; }
		}

		public byte[] SerialNumber {
			get { return _SerialNumber; }
		}

		public byte[] SubjectKeyID {
			get { return _SubjectKeyID; }
		}

		/// <summary>
		/// Time is held as a plain string and is not parsed here, so callers must convert it
		/// themselves.
		/// </summary>
		public string Time {
			get { return _Time; }
		}

		public int ValidationResult {
			get { return _ValidationResult; }
		}

		public int ChainValidationResult {
			get { return _ChainValidationResult; }
		}

		public int ChainValidationDetails {
			get { return _ChainValidationDetails; }
		}

		/// <summary>
		/// Cancel reads false unless internal code or a handler sets _Cancel.
		/// </summary>
		public bool Cancel {
			set { _Cancel = value; }
			get { return _Cancel; }
		}

		public XAdESVerifierTimestampValidatedEventArgs() : base() {
		}
	}
}
