/*
 * Defines a license provider for the licensing framework and a set of event-argument classes that
 * carry data for asynchronous events. GetLicense first looks for a saved runtime key. If none is
 * found, it asks a helper for a key and saves any result back through the license context. Each
 * event-argument class takes a CancellationToken that goes to AsyncEventArgs, keeps its values in
 * internal fields set from outside the class, and exposes them through properties. Where a value
 * arrives as bytes, the matching string property decodes it on each read with that instance's
 * Charset.
 */
#pragma warning disable 1591

#region Using Directives

using System;
using System.ComponentModel;
using Microsoft.Win32;

using System.Threading;

#endregion

namespace nsoftware.async.IPWorks {
	/// <summary>
	/// As a System.ComponentModel.LicenseProvider subclass, this class supplies licenses through
	/// GetLicense. The instance it is given is treated as an XML object.
	/// </summary>
	internal class XMLExtraValues : LicenseProvider {

		public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions) {
			TlsHandshake.ProductLicense license = null;
			// A null context returns null at once, so no key is read, stored or saved.
			if (context == null) {
				return null;
			}
	
			// Saved keys are read only in runtime mode; at design time control skips to the helper
			// lookup below.
			if (context.UsageMode == LicenseUsageMode.Runtime) {
				string key = null;
				// Any exception from the saved-key lookup is caught and discarded, which leaves
				// key null and moves on to the helper path.
				try { key = context.GetSavedLicenseKey(type, null); } catch (Exception e) { e.GetType(); }
		        if (key != null) {
					// The key is converted with the platform default encoding after a trailing NUL
					// character is appended. The same key string is then copied onto the
					// instance's RuntimeLicense.
					license = new TlsHandshake.ProductLicense(System.Text.Encoding.Default.GetBytes(key + "\0"));
					((XML)instance).RuntimeLicense = key;
		        }
				// A license built just above is never null, so a runtime call that finds a saved
				// key returns here.
				if (license != null) return license;
			}

			// This is always true when reached, because the only assignment to license is followed
			// by the return above.
			if (license == null) {
				string key = null; int resultLen = 0;
				// Failures in the helper are swallowed like those above. resultLen is passed by
				// reference but is not read afterwards.
				try {key = TlsHandshake.LicenseHelper._dqh(82, type, ref resultLen); } catch (Exception e) { e.GetType(); }
				if (key != null) {
					// Saving the key into the context is what lets a later runtime call find it
					// through GetSavedLicenseKey.
					context.SetSavedLicenseKey(type, key);
				}
			}
			// Whatever happened above, control reaching here returns a license built from a null
			// byte array.
			return new TlsHandshake.ProductLicense((byte[])null);
		}
	}
 

	/// <summary>
	/// Carries one integer index for a buddy update.
	/// </summary>
	public class XMPPBuddyUpdateEventArgs : AsyncEventArgs {
		
		
		/// <summary>
		/// Charset is read only by classes that decode byte arrays, namely certificate and transfer
		/// data; here it is just stored.
		/// </summary>
		internal string Charset;
		internal int _BuddyIdx;

		/// <summary>
		/// Like every class below, this one only forwards the token to AsyncEventArgs.
		/// </summary>
		public XMPPBuddyUpdateEventArgs(CancellationToken cancellationToken) : base(cancellationToken) { }
		public int BuddyIdx { get { return _BuddyIdx; } }

	}

	/// <summary>
	/// Pairs a numeric status code with its description text.
	/// </summary>
	public class XMPPConnectedEventArgs : AsyncEventArgs {
		
		
		internal string Charset;
		internal int _StatusCode;
		internal string _Description;

		public XMPPConnectedEventArgs(CancellationToken cancellationToken) : base(cancellationToken) { }
		public int StatusCode { get { return _StatusCode; } }
		public string Description { get { return _Description; } }

	}

	/// <summary>
	/// Adds a ConnectionEvent string to the status code and description pair.
	/// </summary>
	public class XMPPConnectionStatusEventArgs : AsyncEventArgs {
		
		
		internal string Charset;
		internal string _ConnectionEvent;
		internal int _StatusCode;
		internal string _Description;

		public XMPPConnectionStatusEventArgs(CancellationToken cancellationToken) : base(cancellationToken) { }
		public string ConnectionEvent { get { return _ConnectionEvent; } }
		public int StatusCode { get { return _StatusCode; } }
		public string Description { get { return _Description; } }

	}

	public class XMPPDisconnectedEventArgs : AsyncEventArgs {
		
		
		internal string Charset;
		internal int _StatusCode;
		internal string _Description;

		public XMPPDisconnectedEventArgs(CancellationToken cancellationToken) : base(cancellationToken) { }
		public int StatusCode { get { return _StatusCode; } }
		public string Description { get { return _Description; } }

	}

	/// <summary>
	/// Direction is a plain int and Success a bool; both are read-only to handlers.
	/// </summary>
	public class XMPPEndTransferEventArgs : AsyncEventArgs {
		
		
		internal string Charset;
		internal int _Direction;
		internal string _FileId;
		internal string _FileName;
		internal bool _Success;

		public XMPPEndTransferEventArgs(CancellationToken cancellationToken) : base(cancellationToken) { }
		public int Direction { get { return _Direction; } }
		public string FileId { get { return _FileId; } }
		public string FileName { get { return _FileName; } }
		public bool Success { get { return _Success; } }

	}

	/// <summary>
	/// Holds an error code and its description, with no settable members.
	/// </summary>
	public class XMPPErrorEventArgs : AsyncEventArgs {
		
		
		internal string Charset;
		internal int _ErrorCode;
		internal string _Description;

		public XMPPErrorEventArgs(CancellationToken cancellationToken) : base(cancellationToken) { }
		public int ErrorCode { get { return _ErrorCode; } }
		public string Description { get { return _Description; } }

	}

	/// <summary>
	/// Ignore is the only member a handler can write; every other value here is read-only.
	/// </summary>
	public class XMPPIQEventArgs : AsyncEventArgs {
		
		
		internal string Charset;
		internal string _Iq;
		internal string _Id;
		internal string _From;
		internal string _IqType;
		internal bool _Ignore;

		public XMPPIQEventArgs(CancellationToken cancellationToken) : base(cancellationToken) { }
		public string Iq { get { return _Iq; } }
		public string Id { get { return _Id; } }
		public string From { get { return _From; } }
		public string IqType { get { return _IqType; } }
		/// <summary>
		/// A value a handler assigns is stored directly in _Ignore, where code with internal access
		/// can read it.
		/// </summary>
		public bool Ignore {
			get { return _Ignore; }
			set { _Ignore = value; }
		}

	}

	/// <summary>
	/// Holds an incoming message split into sender parts, type, subject, thread and plain and HTML
	/// bodies; none of it is writable.
	/// </summary>
	public class XMPPMessageInEventArgs : AsyncEventArgs {
		
		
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

		public XMPPMessageInEventArgs(CancellationToken cancellationToken) : base(cancellationToken) { }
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

	/// <summary>
	/// Direction is an int that comes with the Pi text; nothing here is writable.
	/// </summary>
	public class XMPPPITrailEventArgs : AsyncEventArgs {
		
		
		internal string Charset;
		internal int _Direction;
		internal string _Pi;

		public XMPPPITrailEventArgs(CancellationToken cancellationToken) : base(cancellationToken) { }
		public int Direction { get { return _Direction; } }
		public string Pi { get { return _Pi; } }

	}

	/// <summary>
	/// Availability is kept as an int alongside the user, domain, resource and status strings.
	/// </summary>
	public class XMPPPresenceEventArgs : AsyncEventArgs {
		
		
		internal string Charset;
		internal string _User;
		internal string _Domain;
		internal string _Resource;
		internal int _Availability;
		internal string _Status;

		public XMPPPresenceEventArgs(CancellationToken cancellationToken) : base(cancellationToken) { }
		public string User { get { return _User; } }
		public string Domain { get { return _Domain; } }
		public string Resource { get { return _Resource; } }
		public int Availability { get { return _Availability; } }
		public string Status { get { return _Status; } }

	}

	/// <summary>
	/// Carries no data beyond the token and an unread Charset.
	/// </summary>
	public class XMPPReadyToSendEventArgs : AsyncEventArgs {
		
		
		internal string Charset;

		public XMPPReadyToSendEventArgs(CancellationToken cancellationToken) : base(cancellationToken) { }

	}

	public class XMPPSSLServerAuthenticationEventArgs : AsyncEventArgs {
		
		
		internal string Charset;
		/// <summary>
		/// Raw certificate bytes; CertEncoded is derived from these.
		/// </summary>
		internal byte[] _CertEncodedB;
		internal string _CertSubject;
		internal string _CertIssuer;
		internal string _Status;
		internal bool _Accept;

		public XMPPSSLServerAuthenticationEventArgs(CancellationToken cancellationToken) : base(cancellationToken) { }
		public byte[] CertEncodedB { get { return _CertEncodedB; } }
		/// <summary>
		/// Decodes again on each read with no caching, so the result depends on Charset at the
		/// moment of access.
		/// </summary>
		public string CertEncoded { get { return Common.TextCodec.DecodeText(CertEncodedB, Charset); } }
		public string CertSubject { get { return _CertSubject; } }
		public string CertIssuer { get { return _CertIssuer; } }
		public string Status { get { return _Status; } }
		/// <summary>
		/// The handler's decision is written straight to _Accept.
		/// </summary>
		public bool Accept {
			get { return _Accept; }
			set { _Accept = value; }
		}

	}

	public class XMPPSSLStatusEventArgs : AsyncEventArgs {
		
		
		internal string Charset;
		internal string _Message;

		public XMPPSSLStatusEventArgs(CancellationToken cancellationToken) : base(cancellationToken) { }
		public string Message { get { return _Message; } }

	}

	/// <summary>
	/// FileName and Accept are writable, so a handler can both decide on the transfer and change
	/// the file name.
	/// </summary>
	public class XMPPStartTransferEventArgs : AsyncEventArgs {
		
		
		internal string Charset;
		internal int _Direction;
		internal string _FileId;
		internal string _User;
		internal string _Domain;
		internal string _Resource;
		internal string _FileName;
		internal string _Datetime;
		/// <summary>
		/// Size is a long, so lengths beyond the int range fit.
		/// </summary>
		internal long _Size;
		internal bool _Accept;

		public XMPPStartTransferEventArgs(CancellationToken cancellationToken) : base(cancellationToken) { }
		public int Direction { get { return _Direction; } }
		public string FileId { get { return _FileId; } }
		public string User { get { return _User; } }
		public string Domain { get { return _Domain; } }
		public string Resource { get { return _Resource; } }
		/// <summary>
		/// An assigned name replaces the value in _FileName that the raising code filled in.
		/// </summary>
		public string FileName {
			get { return _FileName; }
			set { _FileName = value; }
		}
		public string Datetime { get { return _Datetime; } }
		public long Size { get { return _Size; } }
		public bool Accept {
			get { return _Accept; }
			set { _Accept = value; }
		}

	}

	/// <summary>
	/// Accept is the one writable member, holding the handler's answer to the request.
	/// </summary>
	public class XMPPSubscriptionRequestEventArgs : AsyncEventArgs {
		
		
		internal string Charset;
		internal string _From;
		internal string _Domain;
		internal bool _Accept;

		public XMPPSubscriptionRequestEventArgs(CancellationToken cancellationToken) : base(cancellationToken) { }
		public string From { get { return _From; } }
		public string Domain { get { return _Domain; } }
		public bool Accept {
			get { return _Accept; }
			set { _Accept = value; }
		}

	}

	/// <summary>
	/// Like ReadyToSend, this class carries only the token and Charset.
	/// </summary>
	public class XMPPSyncEventArgs : AsyncEventArgs {
		
		
		internal string Charset;

		public XMPPSyncEventArgs(CancellationToken cancellationToken) : base(cancellationToken) { }

	}

	public class XMPPTransferEventArgs : AsyncEventArgs {
		
		
		internal string Charset;
		internal int _Direction;
		internal string _FileId;
		internal string _FileName;
		/// <summary>
		/// BytesTransferred is a long, while PercentDone is a separate int.
		/// </summary>
		internal long _BytesTransferred;
		internal int _PercentDone;
		internal byte[] _TextB;
		internal bool _Cancel;

		public XMPPTransferEventArgs(CancellationToken cancellationToken) : base(cancellationToken) { }
		public int Direction { get { return _Direction; } }
		public string FileId { get { return _FileId; } }
		public string FileName { get { return _FileName; } }
		public long BytesTransferred { get { return _BytesTransferred; } }
		public int PercentDone { get { return _PercentDone; } }
		public byte[] TextB { get { return _TextB; } }
		/// <summary>
		/// Text is decoded from TextB with Charset on every access, just as CertEncoded is.
		/// </summary>
		public string Text { get { return Common.TextCodec.DecodeText(TextB, Charset); } }
		/// <summary>
		/// A handler sets Cancel to store true or false in _Cancel, where code with internal access
		/// can read it.
		/// </summary>
		public bool Cancel {
			get { return _Cancel; }
			set { _Cancel = value; }
		}

	}
}
#pragma warning restore 1591
