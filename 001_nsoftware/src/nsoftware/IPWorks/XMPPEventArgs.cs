/*
 * Supplies a component license through the .NET LicenseProvider mechanism and defines the argument
 * objects handed to XMPP event handlers. At runtime GetLicense first tries the key saved in the
 * license context, copies it onto the instance and returns a license built from it. Otherwise it
 * looks a key up, saves any key it finds back into the context, and returns a license built from
 * null. Each event args class keeps its data in internal fields that are filled in before the
 * event is raised, and exposes them as read-only properties. Accept, Ignore, Cancel and one
 * FileName property are settable so a handler can write a value back into the args object.
 */
using System;
using System.ComponentModel;
using System.Text;

namespace nsoftware.IPWorks {
class XMLExtraValues : LicenseProvider {
	/// <summary>
	/// Returns null only when context is null. Every other path returns a ComponentLicense.
	/// </summary>
	public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions) {
  		CertificateTools.ComponentLicense license = null;
  		if (context == null) return null;
  		
  		// Saved keys are read only in runtime mode. In design-time mode control goes straight to
  		// the lookup below.
  		if (context.UsageMode == LicenseUsageMode.Runtime) {
  			string savedKey = null;
  			// Any failure while reading the saved key is swallowed, which leaves savedKey null so
  			// the lookup path runs instead.
  			try {
				savedKey = context.GetSavedLicenseKey(type, null);
			}
			catch (Exception) { }
			if (savedKey != null) {
				// The key is converted with the system default encoding, and a trailing NUL
				// character is appended first. On the next line, an instance that is not an XML
				// throws InvalidCastException, and a null instance throws NullReferenceException.
				license = new CertificateTools.ComponentLicense(Encoding.Default.GetBytes(savedKey + "\0"));
				((XML)instance).RuntimeLicense = savedKey;
			}
			
			if (license != null) return license;
		}
		
  		// Always true when reached, since a non-null license was already returned above. This
  		// branch runs in design-time mode or when no saved key exists.
  		if (license == null) {
  			string key = null;
  			int status = 0;
  			try {
  				// Lookup errors are swallowed, so key stays null and nothing is saved.
  				key = CertificateTools.LicenseHelper.LookupLicenseKey(82, type, ref status);
  			}
  			catch (Exception) {}
  			if (key != null) {
  				// Storing the key in the context is what the runtime branch above reads back
  				// through GetSavedLicenseKey.
  				context.SetSavedLicenseKey(type, key);
  			}
  		}
  		// The license is built from null whether or not a key was found. On this path the key
  		// reaches later calls only through the saved context.
  		return new CertificateTools.ComponentLicense(null);
  	}
}
// Event Params
	public	class XMPPBuddyUpdateEventArgs : System.EventArgs {
		internal string Charset;
		internal int _BuddyIdx;

		public int BuddyIdx { get { return _BuddyIdx; } }
	}
	public	class XMPPConnectedEventArgs : System.EventArgs {
		internal string Charset;
		internal int _StatusCode;
		internal string _Description;

		public int StatusCode { get { return _StatusCode; } }
		public string Description { get { return _Description; } }
	}
	public	class XMPPConnectionStatusEventArgs : System.EventArgs {
		internal string Charset;
		internal string _ConnectionEvent;
		internal int _StatusCode;
		internal string _Description;

		public string ConnectionEvent { get { return _ConnectionEvent; } }
		public int StatusCode { get { return _StatusCode; } }
		public string Description { get { return _Description; } }
	}
	public	class XMPPDisconnectedEventArgs : System.EventArgs {
		internal string Charset;
		internal int _StatusCode;
		internal string _Description;

		public int StatusCode { get { return _StatusCode; } }
		public string Description { get { return _Description; } }
	}
	public	class XMPPEndTransferEventArgs : System.EventArgs {
		internal string Charset;
		internal int _Direction;
		internal string _FileId;
		internal string _FileName;
		internal bool _Success;

		public int Direction { get { return _Direction; } }
		public string FileId { get { return _FileId; } }
		public string FileName { get { return _FileName; } }
		public bool Success { get { return _Success; } }
	}
	public	class XMPPErrorEventArgs : System.EventArgs {
		internal string Charset;
		internal int _ErrorCode;
		internal string _Description;

		public int ErrorCode { get { return _ErrorCode; } }
		public string Description { get { return _Description; } }
	}
	public	class XMPPIQEventArgs : System.EventArgs {
		internal string Charset;
		internal string _Iq;
		internal string _Id;
		internal string _From;
		internal string _IqType;
		internal bool _Ignore;

		public string Iq { get { return _Iq; } }
		public string Id { get { return _Id; } }
		public string From { get { return _From; } }
		public string IqType { get { return _IqType; } }
		/// <summary>
		/// Ignore is the only settable member of this class.
		/// </summary>
		public bool Ignore {
			get { return _Ignore; }
			set { _Ignore = value; }
		}
	}
	public	class XMPPMessageInEventArgs : System.EventArgs {
		internal string Charset;
		internal string _MessageId;
		internal string _From;
		internal string _Domain;
		internal string _Resource;
		internal int _MessageType;
		internal string _Subject;
		internal string _MessageThread;
		internal string _MessageText;
		internal string _MessageHTML;
		internal string _Other;

		public string MessageId { get { return _MessageId; } }
		public string From { get { return _From; } }
		public string Domain { get { return _Domain; } }
		public string Resource { get { return _Resource; } }
		public int MessageType { get { return _MessageType; } }
		public string Subject { get { return _Subject; } }
		public string MessageThread { get { return _MessageThread; } }
		public string MessageText { get { return _MessageText; } }
		public string MessageHTML { get { return _MessageHTML; } }
		public string Other { get { return _Other; } }
	}
	public	class XMPPPITrailEventArgs : System.EventArgs {
		internal string Charset;
		internal int _Direction;
		internal string _Pi;

		public int Direction { get { return _Direction; } }
		public string Pi { get { return _Pi; } }
	}
	public	class XMPPPresenceEventArgs : System.EventArgs {
		internal string Charset;
		internal string _User;
		internal string _Domain;
		internal string _Resource;
		internal int _Availability;
		internal string _Status;

		public string User { get { return _User; } }
		public string Domain { get { return _Domain; } }
		public string Resource { get { return _Resource; } }
		public int Availability { get { return _Availability; } }
		public string Status { get { return _Status; } }
	}
	/// <summary>
	/// Carries only Charset, so a handler receives no event data from it.
	/// </summary>
	public	class XMPPReadyToSendEventArgs : System.EventArgs {
		internal string Charset;
	}
	public	class XMPPSSLServerAuthenticationEventArgs : System.EventArgs {
		internal string Charset;
		internal byte[] _CertEncodedB;
		internal string _CertSubject;
		internal string _CertIssuer;
		internal string _Status;
		internal bool _Accept;

		public byte[] CertEncodedB { get { return _CertEncodedB; } }
		/// <summary>
		/// Decodes the raw certificate bytes with Charset on every read. A new string is produced
		/// on each call instead of being cached.
		/// </summary>
		public string CertEncoded { get { return Asn1Support.EncodingHelper.ToText(CertEncodedB, Charset); } }
		public string CertSubject { get { return _CertSubject; } }
		public string CertIssuer { get { return _CertIssuer; } }
		public string Status { get { return _Status; } }
		/// <summary>
		/// Settable so a handler can record its decision on the server certificate in the args
		/// object.
		/// </summary>
		public bool Accept {
			get { return _Accept; }
			set { _Accept = value; }
		}
	}
	public	class XMPPSSLStatusEventArgs : System.EventArgs {
		internal string Charset;
		internal string _Message;

		public string Message { get { return _Message; } }
	}
	public	class XMPPStartTransferEventArgs : System.EventArgs {
		internal string Charset;
		internal int _Direction;
		internal string _FileId;
		internal string _User;
		internal string _Domain;
		internal string _Resource;
		internal string _FileName;
		internal string _Datetime;
		internal long _Size;
		internal bool _Accept;

		public int Direction { get { return _Direction; } }
		public string FileId { get { return _FileId; } }
		public string User { get { return _User; } }
		public string Domain { get { return _Domain; } }
		public string Resource { get { return _Resource; } }
		/// <summary>
		/// FileName is settable here, unlike the read-only FileName in the end and progress args,
		/// so a handler can replace the name before accepting.
		/// </summary>
		public string FileName {
			get { return _FileName; }
			set { _FileName = value; }
		}
		public string Datetime { get { return _Datetime; } }
		public long Size { get { return _Size; } }
		/// <summary>
		/// Settable so a handler can accept or decline the transfer described by the read-only
		/// fields above.
		/// </summary>
		public bool Accept {
			get { return _Accept; }
			set { _Accept = value; }
		}
	}
	public	class XMPPSubscriptionRequestEventArgs : System.EventArgs {
		internal string Charset;
		internal string _From;
		internal string _Domain;
		internal bool _Accept;

		public string From { get { return _From; } }
		public string Domain { get { return _Domain; } }
		/// <summary>
		/// Settable so a handler can record its answer to the subscription request.
		/// </summary>
		public bool Accept {
			get { return _Accept; }
			set { _Accept = value; }
		}
	}
	/// <summary>
	/// Like the ready-to-send args, it holds nothing but Charset.
	/// </summary>
	public	class XMPPSyncEventArgs : System.EventArgs {
		internal string Charset;
	}
	public	class XMPPTransferEventArgs : System.EventArgs {
		internal string Charset;
		internal int _Direction;
		internal string _FileId;
		internal string _FileName;
		/// <summary>
		/// The byte count is a long, so it can exceed int range, while the percentage stays an int.
		/// </summary>
		internal long _BytesTransferred;
		internal int _PercentDone;
		internal byte[] _TextB;
		internal bool _Cancel;

		public int Direction { get { return _Direction; } }
		public string FileId { get { return _FileId; } }
		public string FileName { get { return _FileName; } }
		public long BytesTransferred { get { return _BytesTransferred; } }
		public int PercentDone { get { return _PercentDone; } }
		public byte[] TextB { get { return _TextB; } }
		/// <summary>
		/// Decodes TextB with Charset each time it is read. This is the string view of the raw
		/// transfer bytes.
		/// </summary>
		public string Text { get { return Asn1Support.EncodingHelper.ToText(TextB, Charset); } }
		/// <summary>
		/// Settable so a handler can ask to stop the transfer in progress.
		/// </summary>
		public bool Cancel {
			get { return _Cancel; }
			set { _Cancel = value; }
		}
	}
}
