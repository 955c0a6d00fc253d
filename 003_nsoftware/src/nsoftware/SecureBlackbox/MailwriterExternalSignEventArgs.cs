using System;

using nsoftware.SecureBlackbox;

namespace nsoftware.SecureBlackbox {
	/// <summary>
	/// [DO NOT USE DIRECTLY. This class is intended to be used only as an "argument" for the event it's named for.] Provides information for the ExternalSign event.
	/// </summary>
	public class MailwriterExternalSignEventArgs: System.EventArgs {

		internal string Charset = null;
		/// <summary>
		/// These inputs are read-only to handlers and null until filled internally.
		/// </summary>
		internal string _OperationId = null;
		public string OperationId  { 
			get {
				return _OperationId;
			}
		}
		internal string _HashAlgorithm = null;
		public string HashAlgorithm  { 
			get {
				return _HashAlgorithm;
			}
		}
		internal string _Pars = null;
		public string Pars  { 
			get {
				return _Pars;
			}
		}
		internal string _Data = null;
		public string Data  { 
			get {
				return _Data;
			}
		}
		/// <summary>
		/// SignedData is the only value a handler can write back; it stays null unless the handler
		/// assigns it.
		/// </summary>
		internal string _SignedData = null;
		public string SignedData  { 
			get {
				return _SignedData;
			} 
			set { 
				_SignedData = value;
			}
		}

		public MailwriterExternalSignEventArgs() {
		}
	}
}
