/*
 * Holds event data for the agent: the component fills internal fields, and public getters expose
 * them.
 */
namespace nsoftware.IPWorksSSNMP {
	using System;

	/// <summary>
	/// Carries a received packet that could not be processed, with its source and the error.
	/// </summary>
	public class SnmpagentBadPacketEventArgs : System.EventArgs {

		internal string Charset = null;

		public byte[] PacketB {
			get {
				return _PacketB;
			}
		}
		internal byte[] _PacketB = null;

		public string Packet {
			get {
				// Each read decodes the raw bytes again using Charset, which is null unless the
				// component set it.
				return MibParsing.TextCodec.GetString(PacketB, Charset);
			}
		}

		public string SourceAddress {
			get {
				return _SourceAddress;
			}
		}
		internal string _SourceAddress = null;

		public int SourcePort {
			get {
				return _SourcePort;
			}
		}
		internal int _SourcePort = 0;

		public int ErrorCode {
			get {
				return _ErrorCode;
			}
		}
		internal int _ErrorCode = 0;

		public string ErrorDescription {
			get {
				return _ErrorDescription;
			}
		}
		internal string _ErrorDescription = null;

		/// <summary>
		/// This is the only property a handler can change; the rest are read-only.
		/// </summary>
		public bool Report {
			get {
				return _Report;
			}
			set {
				_Report = value;
			}
		}
		/// <summary>
		/// Report stays false unless a handler sets it.
		/// </summary>
		internal bool _Report = false;

	}

	/// <summary>
	/// Carries a user's authentication and encryption settings as plain strings.
	/// </summary>
	public class SnmpagentCacheEntryEventArgs : System.EventArgs {

		internal string Charset = null;

		public string User {
			get {
				return _User;
			}
		}
		internal string _User = null;

		public string AuthenticationProtocol {
			get {
				return _AuthenticationProtocol;
			}
		}
		internal string _AuthenticationProtocol = null;

		public string AuthenticationPassword {
			get {
				return _AuthenticationPassword;
			}
		}
		internal string _AuthenticationPassword = null;

		public string EncryptionAlgorithm {
			get {
				return _EncryptionAlgorithm;
			}
		}
		internal string _EncryptionAlgorithm = null;

		public string EncryptionPassword {
			get {
				return _EncryptionPassword;
			}
		}
		internal string _EncryptionPassword = null;

	}
}
