/*
 * Provides the licensing hook, the exception type and the event-argument types for the SOAP client
 * component. The license provider works in two branches. At runtime it turns a saved key into a
 * license and hands the key to the component instance. Otherwise it looks up a key for the type
 * and saves it into the licensing context. The exception type passes every constructor and its
 * serialization override straight to its base. The event-argument classes are plain holders:
 * internal fields are written from inside the assembly, getter-only properties expose values to
 * handlers, and settable properties are the ones a handler can change.
 */
using System;
using System.Text;
using System.ComponentModel;
using System.Windows.Forms;
using nsoftware.SecureBlackbox;

namespace nsoftware.SecureBlackbox
{
	internal sealed class SmtpclientExtraValues : LicenseProvider
    {
        /// <summary>
        /// Returns null when no context is given. At runtime, a saved key becomes the license and
        /// is also stored on the instance. The instance must be an Smtpclient, or the cast throws
        /// InvalidCastException. If no license comes from that branch, including at design time, it
        /// looks up a key for the type, saves it into the context, and returns a license built from
        /// null.
        /// </summary>
        public override License GetLicense(LicenseContext context, Type type, Object instance, bool allowExceptions)
        {
			// id is only passed by reference to the lookup call; its value afterwards is not read
			// here.
			int id = 0;
			License license = null;

			if (null == context)
				return null;

			if (context.UsageMode == LicenseUsageMode.Runtime)
			{
				string key = null;

				// A SecurityException while reading the saved key is swallowed. That leaves key
				// null, so control falls through to the lookup branch below.
				try
				{
                    key = context.GetSavedLicenseKey(type, null);
                }
                catch (System.Security.SecurityException)
                { }

				if (key != null)
				{
					// A trailing NUL character is appended before conversion with
					// Encoding.Default, so the bytes depend on the process's default encoding. For
					// example, key "AB" becomes 0x41 0x42 0x00 in any ASCII-compatible encoding.
					license = new sbx220w.K(System.Text.Encoding.Default.GetBytes(key + "\0"));
					Smtpclient ctl = (Smtpclient)instance;
					// The key text, without the appended NUL, is copied to the component's
					// RuntimeLicense property.
					ctl.RuntimeLicense = key;
				}

				if (license != null)
					return license;
			}

			if (license == null)
			{
				string key = null;

				try
				{
					// Any exception from the lookup is swallowed, so a failure only means no key
					// is saved.
					key = sbx220w.f.S(302, type, ref id);
				}
				catch (Exception)
				{ }

				// Saving the key into the context lets a later runtime request read it back
				// through GetSavedLicenseKey.
				if (key != null)
					context.SetSavedLicenseKey(type, key);
			}

            // Reached whenever the runtime branch produced no license, so the caller still gets a
            // non-null License object.
            return (License)new sbx220w.K(null);
        }
    }

	/// <summary>
	/// The Serializable attribute and the protected serialization constructor let instances be
	/// serialized. GetObjectData only calls the base, so this type adds no state of its own.
	/// </summary>
	[System.SerializableAttribute()]
	public class SecureBlackboxSoapclientException : SecureBlackboxException
	{
		public SecureBlackboxSoapclientException() { }
		public SecureBlackboxSoapclientException(string msg) : base(msg) { }
		public SecureBlackboxSoapclientException(string msg, Exception e) : base(msg, e) { }

		protected SecureBlackboxSoapclientException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
				: base(info, context)
		{ }

		[System.Security.SecurityCritical]
		public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
		{
			base.GetObjectData(info, context);
		}

		/// <summary>
		/// The internal constructor passes the given value to the matching base constructor.
		/// </summary>
		internal SecureBlackboxSoapclientException(sbx220w.zi e) : base(e) { }
	}

	/// <summary>
	/// OpId, Id and Obj are getter-only for handlers. Charset is publicly readable and writable
	/// here, unlike the other argument classes, where Charset is an internal field.
	/// </summary>
	public class SoapclientSupercoreInterceptEventArgs : EventArgs
    {
		internal int _opId;
		public int OpId { get { return _opId; } }

		internal string _charset = null;
		internal string _id = null;
		public string Id { get { return _id; } }

		internal object _obj = null;
		public object Obj { get { return _obj; } }

		public string Charset { get { return _charset; } set { _charset = value; } }

		//% Constructor
		public SoapclientSupercoreInterceptEventArgs() { }
	}

	public class SoapclientBeforeReceiveAttachmentEventArgs : EventArgs
    {
		/// <summary>
		/// Charset is internal, so handlers cannot read or set it.
		/// </summary>
		internal string Charset = null;

		//% Constructor
		public SoapclientBeforeReceiveAttachmentEventArgs() { }
	}

	public class SoapclientBeforeSendAttachmentEventArgs : EventArgs
    {
		internal string Charset = null;
		/// <summary>
		/// This is the only settable value in this class, and it starts false.
		/// </summary>
		internal bool _LastAttachment = false;
		public bool LastAttachment { get { return _LastAttachment; } set { _LastAttachment = value; } }

		//% Constructor
		public SoapclientBeforeSendAttachmentEventArgs() { }
	}

	public class SoapclientCookieEventArgs : EventArgs
    {
		internal string Charset = null;
		internal string _CookieText = null;
		public string CookieText { get { return _CookieText; } }

		//% Constructor
		public SoapclientCookieEventArgs() { }
	}

	public class SoapclientDocumentBeginEventArgs : EventArgs
    {
		internal string Charset = null;

		//% Constructor
		public SoapclientDocumentBeginEventArgs() { }
	}

	public class SoapclientDocumentEndEventArgs : EventArgs
    {
		internal string Charset = null;

		//% Constructor
		public SoapclientDocumentEndEventArgs() { }
	}

	public class SoapclientErrorEventArgs : EventArgs
    {
		internal string Charset = null;
		/// <summary>
		/// ErrorCode stays 0 and Description stays null until assigned from inside the assembly.
		/// </summary>
		internal int _ErrorCode = 0;
		public int ErrorCode { get { return _ErrorCode; } }

		internal string _Description = null;
		public string Description { get { return _Description; } }

		//% Constructor
		public SoapclientErrorEventArgs() { }
	}

	public class SoapclientExternalSignEventArgs : EventArgs
    {
		internal string Charset = null;
		internal string _OperationId = null;
		public string OperationId { get { return _OperationId; } }

		internal string _HashAlgorithm = null;
		public string HashAlgorithm { get { return _HashAlgorithm; } }

		internal string _Pars = null;
		public string Pars { get { return _Pars; } }

		internal string _Data = null;
		public string Data { get { return _Data; } }

		/// <summary>
		/// SignedData is the only settable member and starts null, so it stays null unless a
		/// handler assigns it.
		/// </summary>
		internal string _SignedData = null;
		public string SignedData { get { return _SignedData; } set { _SignedData = value; } }

		//% Constructor
		public SoapclientExternalSignEventArgs() { }
	}

	public class SoapclientHeadersPreparedEventArgs : EventArgs
    {
		internal string Charset = null;

		//% Constructor
		public SoapclientHeadersPreparedEventArgs() { }
	}

	public class SoapclientHeadersReceivedEventArgs : EventArgs
    {
		internal string Charset = null;

		//% Constructor
		public SoapclientHeadersReceivedEventArgs() { }
	}

	public class SoapclientNotificationEventArgs : EventArgs
    {
		internal string Charset = null;
		internal string _EventID = null;
		public string EventID { get { return _EventID; } }

		internal string _EventParam = null;
		public string EventParam { get { return _EventParam; } }

		//% Constructor
		public SoapclientNotificationEventArgs() { }
	}

	public class SoapclientProgressEventArgs : EventArgs
    {
		internal string Charset = null;
		/// <summary>
		/// Total and Current are longs, so byte counts above int.MaxValue still fit.
		/// </summary>
		internal long _Total = 0;
		public long Total { get { return _Total; } }

		internal long _Current = 0;
		public long Current { get { return _Current; } }

		/// <summary>
		/// Cancel starts false, so progress goes on unless a handler sets it.
		/// </summary>
		internal bool _Cancel = false;
		public bool Cancel { get { return _Cancel; } set { _Cancel = value; } }

		//% Constructor
		public SoapclientProgressEventArgs() { }
	}

	public class SoapclientRedirectionEventArgs : EventArgs
    {
		internal string Charset = null;
		internal string _OldURL = null;
		public string OldURL { get { return _OldURL; } }

		/// <summary>
		/// NewURL is writable, unlike OldURL, so a handler can replace the target address.
		/// </summary>
		internal string _NewURL = null;
		public string NewURL { get { return _NewURL; } set { _NewURL = value; } }

		/// <summary>
		/// AllowRedirection starts false, so it reads false unless a handler sets it to true.
		/// </summary>
		internal bool _AllowRedirection = false;
		public bool AllowRedirection { get { return _AllowRedirection; } set { _AllowRedirection = value; } }

		//% Constructor
		public SoapclientRedirectionEventArgs() { }
	}

	public class SoapclientTLSCertNeededEventArgs : EventArgs
    {
		internal string Charset = null;
		internal string _Host = null;
		public string Host { get { return _Host; } }

		internal string _CANames = null;
		public string CANames { get { return _CANames; } }

		//% Constructor
		public SoapclientTLSCertNeededEventArgs() { }
	}

	public class SoapclientTLSCertValidateEventArgs : EventArgs
    {
		internal string Charset = null;
		internal string _ServerHost = null;
		public string ServerHost { get { return _ServerHost; } }

		internal string _ServerIP = null;
		public string ServerIP { get { return _ServerIP; } }

		/// <summary>
		/// Accept starts false, so a handler that never sets it leaves the certificate not
		/// accepted.
		/// </summary>
		internal bool _Accept = false;
		public bool Accept { get { return _Accept; } set { _Accept = value; } }

		//% Constructor
		public SoapclientTLSCertValidateEventArgs() { }
	}

	public class SoapclientTLSEstablishedEventArgs : EventArgs
    {
		internal string Charset = null;
		internal string _Host = null;
		public string Host { get { return _Host; } }

		internal string _Version = null;
		public string Version { get { return _Version; } }

		internal string _Ciphersuite = null;
		public string Ciphersuite { get { return _Ciphersuite; } }

		/// <summary>
		/// ConnectionId returns the stored array itself, so a handler that changes its elements
		/// changes that same array.
		/// </summary>
		internal byte[] _ConnectionId = null;
		public byte[] ConnectionId { get { return _ConnectionId; } }

		/// <summary>
		/// Abort starts false and is the only member a handler can set here.
		/// </summary>
		internal bool _Abort = false;
		public bool Abort { get { return _Abort; } set { _Abort = value; } }

		//% Constructor
		public SoapclientTLSEstablishedEventArgs() { }
	}

	public class SoapclientTLSHandshakeEventArgs : EventArgs
    {
		internal string Charset = null;
		internal string _Host = null;
		public string Host { get { return _Host; } }

		/// <summary>
		/// As in the TLS-established arguments, Abort starts false and only changes if a handler
		/// sets it.
		/// </summary>
		internal bool _Abort = false;
		public bool Abort { get { return _Abort; } set { _Abort = value; } }

		//% Constructor
		public SoapclientTLSHandshakeEventArgs() { }
	}

	public class SoapclientTLSPSKEventArgs : EventArgs
    {
		internal string Charset = null;
		internal string _Host = null;
		public string Host { get { return _Host; } }

		/// <summary>
		/// Host and Hint are getter-only, and both stay null unless filled from inside the
		/// assembly.
		/// </summary>
		internal string _Hint = null;
		public string Hint { get { return _Hint; } }

		//% Constructor
		public SoapclientTLSPSKEventArgs() { }
	}
	public class SoapclientTLSShutdownEventArgs : EventArgs
    {
		internal string Charset = null;
		/// <summary>
		/// Host is the only value exposed; it stays null unless filled from inside the assembly.
		/// </summary>
		internal string _Host = null;
		public string Host { get { return _Host; } }

		//% Constructor
		public SoapclientTLSShutdownEventArgs() { }
	}
}
