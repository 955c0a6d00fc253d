namespace nsoftware.IPWorksEncrypt {
using System;

	/// <summary>Error event data of XMLSig (written from the component, which fills the fields).</summary>
	public class XMLSigErrorEventArgs : EventArgs {
		/// <summary>A code indicating the error.</summary>
		public int ErrorCode { get { return _ErrorCode; } }
		/// <summary>Text description of the error.</summary>
		public string Description { get { return _Description; } }

		internal string Charset = null;
		internal int _ErrorCode = 0;
		internal string _Description = null;
	}

	/// <summary>Progress event data of XMLSig; a handler may set IsEOF, which the component hands back to the engine.</summary>
	public class XMLSigProgressEventArgs : EventArgs {
		/// <summary>The number of bytes processed.</summary>
		public long BytesProcessed { get { return _BytesProcessed; } }
		/// <summary>The percentage of the operation done.</summary>
		public int PercentProcessed { get { return _PercentProcessed; } }
		/// <summary>The current operation.</summary>
		public int Operation { get { return _Operation; } }
		/// <summary>Whether the end of the data is reached.</summary>
		public bool IsEOF { get { return _IsEOF; } set { _IsEOF = value; } }

		internal string Charset = null;
		internal long _BytesProcessed = 0;
		internal int _PercentProcessed = 0;
		internal int _Operation = 0;
		internal bool _IsEOF = false;
	}

	/// <summary>SignatureInfo event data of XMLSig: fired for each signature found while verifying.</summary>
	public class XMLSigSignatureInfoEventArgs : EventArgs {
		/// <summary>The Id of the signature.</summary>
		public string SignatureId { get { return _SignatureId; } }
		/// <summary>Whether a signer certificate was read from the signature's KeyInfo.</summary>
		public bool SignerCertParsed { get { return _SignerCertParsed; } }

		internal string Charset = null;
		internal string _SignatureId = null;
		internal bool _SignerCertParsed = false;
	}

	/// <summary>Status event data of XMLSig.</summary>
	public class XMLSigStatusEventArgs : EventArgs {
		/// <summary>The status message.</summary>
		public string Message { get { return _Message; } }

		internal string Charset = null;
		internal string _Message = null;
	}

	/// <summary>The components' view of the engine's signature references (the list itself, not a copy).</summary>
	public class XMLSigReferenceList {
		private readonly System.Collections.IList list;
		internal XMLSigReferenceList(System.Collections.IList list, bool readOnly) { this.list = list; }
		/// <summary>The number of references.</summary>
		public int Count { get { return list.Count; } }
	}
}
