/*
 * Event-argument types for an XML encryption component: code inside this assembly fills the
 * internal backing fields, and handlers read them through get-only properties.
 */
using System;
using System.Windows.Forms;

namespace nsoftware.IPWorksEncrypt {
	public class XMLEncryptEncryptedDataInfoEventArgs : EventArgs{
		/// <summary>
		/// Charset has no public property, so handlers cannot see it.
		/// </summary>
		internal string Charset = null;

		internal string _EncryptedDataId = null;
		public string EncryptedDataId {
			get { return _EncryptedDataId; }
		}

		internal int _Scope = 0;
		public int Scope {
			get { return _Scope; }
		}

		internal string _MIMEType = null;
		public string MIMEType {
			get { return _MIMEType; }
		}
	}

	public class XMLEncryptErrorEventArgs : EventArgs{
		internal string Charset = null;

		internal int _ErrorCode = 0;
		public int ErrorCode {
			get { return _ErrorCode; }
		}

		internal string _Description = null;
		public string Description {
			get { return _Description; }
		}
	}

	public class XMLEncryptProgressEventArgs : EventArgs{
		internal string Charset = null;

		/// <summary>
		/// This is a long rather than an int, so byte counts above about 2.1 billion still fit.
		/// </summary>
		internal long _BytesProcessed = 0;
		public long BytesProcessed {
			get { return _BytesProcessed; }
		}

		internal int _PercentProcessed = 0;
		public int PercentProcessed {
			get { return _PercentProcessed; }
		}

		internal int _Operation = 0;
		public int Operation {
			get { return _Operation; }
		}

		/// <summary>
		/// IsEOF is the only property here with a setter, so a Progress handler can overwrite the
		/// value held in _IsEOF.
		/// </summary>
		internal bool _IsEOF = false;
		public bool IsEOF {
			get { return _IsEOF; }
			set { _IsEOF = value; }
		}
	}

	public class XMLEncryptStatusEventArgs : EventArgs{
		internal string Charset = null;

		internal string _Message = null;
		public string Message {
			get { return _Message; }
		}
	}
}
