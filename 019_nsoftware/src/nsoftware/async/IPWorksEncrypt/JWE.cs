/*
 * Event argument types for errors, header parameters and recipient info. Each has read-only public
 * properties backed by internal fields, which code in the same assembly fills in.
 */
using System;
using System.ComponentModel;


namespace nsoftware.async.IPWorksEncrypt {
	public class JWEErrorEventArgs: EventArgs {
		public int ErrorCode { get { return _ErrorCode; } }
		public string Description { get { return _Description; } }
			
		/// <summary>
		/// Charset has no public property here.
		/// </summary>
		internal String Charset = null;
		internal Int32 _ErrorCode = 0;
		internal String _Description = null;
	}

	public class JWEHeaderParamEventArgs: EventArgs {
		public string Name { get { return _Name; } }
		public string Value { get { return _Value; } }
		public int DataType { get { return _DataType; } }
			
		internal String Charset = null;
		internal String _Name = null;
		internal String _Value = null;
		/// <summary>
		/// Stays 0 unless set by the code that raises the event.
		/// </summary>
		internal Int32 _DataType = 0;
	}

	public class JWERecipientInfoEventArgs: EventArgs {
		public string KeyId { get { return _KeyId; } }
		public string Algorithm { get { return _Algorithm; } }
			
		internal String Charset = null;
		internal String _KeyId = null;
		internal String _Algorithm = null;
	}
}
