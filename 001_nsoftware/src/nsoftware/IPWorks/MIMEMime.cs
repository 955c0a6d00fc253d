/*
 * Defines the argument objects for a MIME component's Error, Header and Progress events. Code in
 * the same assembly fills the internal fields, and event handlers read them through get-only
 * properties.
 */
using System;
using System.ComponentModel;
using Asn1Support;
using CertificateTools;

namespace nsoftware.IPWorks {
	#region EventArg classes


	public class MIMEErrorEventArgs : EventArgs {
	
		internal String Charset;
		internal int _ErrorCode;
		internal String _Description;
		/// <summary>
		/// The error code as received by the component.
		/// </summary>
		public int ErrorCode {
			get {return _ErrorCode;}
		}
		
		/// <summary>
		/// A description of the error.
		/// </summary>
		public String Description {
			get {return _Description;}
		}
		
		public MIMEErrorEventArgs() {}
	}

	public class MIMEHeaderEventArgs : EventArgs {
	
		internal String Charset;
		internal int _PartIndex;
		internal String _Field;
		internal byte[] _ValueB;
		public int PartIndex {
			get {return _PartIndex;}
		}
		
		public String Field {
			get {return _Field;}
		}
		
		public byte[] ValueB {
			get {return _ValueB;}
		}
		
		public String Value {
			get {
				// Decodes the header bytes on every read, using the Charset stored with them;
				// ValueB gives the same bytes undecoded.
				return Asn1Support.EncodingHelper.ToText(ValueB, Charset);
			} 
		}
		
		public MIMEHeaderEventArgs() {}
	}

	public class MIMEProgressEventArgs : EventArgs {
	
		internal String Charset;
		internal int _PercentDone;
		/// <summary>
		/// Exposes the stored _PercentDone as is, with no clamping to a 0 to 100 range.
		/// </summary>
		public int PercentDone {
			get {return _PercentDone;}
		}
		
		public MIMEProgressEventArgs() {}
	}
	
	#endregion
}
