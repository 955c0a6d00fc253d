/*
 * Resolves a runtime license key for a component and defines the event-argument classes that carry
 * LDAP results, connection and SSL status, certificate details and directory listings to event
 * handlers. GetLicense first looks for a key saved in the license context at runtime and, if one
 * is found, also hands it to the component instance. Otherwise it asks a helper for a key and
 * saves it into the context. Each event-args class exposes read-only properties over internal
 * fields that the raising code fills, except for two settable reply flags, and Charset is used to
 * turn byte payloads into text.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Net.Mail;
using System.Runtime;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Timers;

namespace nsoftware.IPWorks {
internal class JSONExtraValues : LicenseProvider {
	/// <summary>
	/// Returns a license built from the key only at runtime when a saved key exists. Every other
	/// path ends with a license built from null, after possibly saving a key looked up by the
	/// helper. A null context yields null.
	/// </summary>
	public override System.ComponentModel.License GetLicense(LicenseContext context, Type type, Object instance, bool allowExceptions) {
		CertificateTools.ComponentLicense license = null;
	
		if (context == null)
			return null;

		if (context.UsageMode == LicenseUsageMode.Runtime) {
			string key = null;
			// Any exception from reading the saved key is swallowed, so a failed read is treated
			// the same as having no key.
			try {
				key = context.GetSavedLicenseKey(type, null);
			}
			catch (Exception) {
			}
	
			if (key != null) {
				// The key gets a trailing NUL before it is encoded with the system default code
				// page, and the same key is copied to the instance's RuntimeLicense. Because
				// instance is cast to JSON, any other object type throws InvalidCastException
				// here.
				license = new CertificateTools.ComponentLicense(Encoding.Default.GetBytes(key + "\0"));
				((JSON)instance).RuntimeLicense = key;
			}

			if (license != null)
				return license;
		}
		
		// license is always null at this point, because a non-null license was already returned
		// above. This branch therefore runs in design mode, and at runtime when no saved key was
		// found.
		if (license == null) {
			string key = null;
			int code = 0;
			try {
				// code is passed by reference but is not read after the call. If the helper
				// throws, key stays null and nothing is saved.
				key = CertificateTools.LicenseHelper.GetLicenseKey(68, type, ref code);
			}
			catch (Exception) {
			}

			// The saved key is what a later runtime call reads back through GetSavedLicenseKey.
			if (key != null)
				context.SetSavedLicenseKey(type, key);
		}

		// This is reached even right after a key was saved, so the returned license never carries
		// that key.
		return new CertificateTools.ComponentLicense(null);
	}
}
/// <summary>
/// Like the other event-args classes below, its fields are internal so that only code in this
/// assembly can fill them before the event is raised.
/// </summary>
public class LDAPComputerListEventArgs : EventArgs {
	internal string Charset;

	internal string _name;
	public string name { get { return _name; } }
	internal string _operatingSystem;
	public string operatingSystem { get { return _operatingSystem; } }
	internal string _lastLogon;
	public string lastLogon { get { return _lastLogon; } }
	internal int _logonCount;
	public int logonCount { get { return _logonCount; } }
	internal string _dn;
	public string dn { get { return _dn; } }
}
public class LDAPConnectedEventArgs : EventArgs {
	internal string Charset;

	internal int _StatusCode;
	public int StatusCode { get { return _StatusCode; } }
	internal string _Description;
	public string Description { get { return _Description; } }
}
public class LDAPConnectionStatusEventArgs : EventArgs {
	internal string Charset;

	internal string _ConnectionEvent;
	public string ConnectionEvent { get { return _ConnectionEvent; } }
	internal int _StatusCode;
	public int StatusCode { get { return _StatusCode; } }
	internal string _Description;
	public string Description { get { return _Description; } }
}
public class LDAPDisconnectedEventArgs : EventArgs {
	internal string Charset;

	internal int _StatusCode;
	public int StatusCode { get { return _StatusCode; } }
	internal string _Description;
	public string Description { get { return _Description; } }
}
public class LDAPErrorEventArgs : EventArgs {
	internal string Charset;

	internal int _ErrorCode;
	public int ErrorCode { get { return _ErrorCode; } }
	internal string _Description;
	public string Description { get { return _Description; } }
}
public class LDAPExtendedResponseEventArgs : EventArgs {
	internal string Charset;

	internal int _MessageId;
	public int MessageId { get { return _MessageId; } }
	internal string _DN;
	public string DN { get { return _DN; } }
	internal int _ResultCode;
	public int ResultCode { get { return _ResultCode; } }
	internal string _ResultDescription;
	public string ResultDescription { get { return _ResultDescription; } }
	internal string _ResponseName;
	public string ResponseName { get { return _ResponseName; } }
	internal byte[] _ResponseValueB;
	public byte[] ResponseValueB { get { return _ResponseValueB; } }
	/// <summary>
	/// Decodes ResponseValueB with Charset on every read, so the text depends on the Charset value
	/// at the time of reading, not when the bytes were stored.
	/// </summary>
	public string ResponseValue { get { return Asn1Support.EncodingHelper.ToText(ResponseValueB, Charset); } }
}
public class LDAPGroupListEventArgs : EventArgs {
	internal string Charset;

	internal string _name;
	public string name { get { return _name; } }
	internal string _description;
	public string description { get { return _description; } }
	internal string _dn;
	public string dn { get { return _dn; } }
}
public class LDAPPITrailEventArgs : EventArgs {
	internal string Charset;

	internal int _Direction;
	public int Direction { get { return _Direction; } }
	internal string _Description;
	public string Description { get { return _Description; } }
	internal string _Message;
	public string Message { get { return _Message; } }
}
public class LDAPResultEventArgs : EventArgs {
	internal string Charset;

	internal int _MessageId;
	public int MessageId { get { return _MessageId; } }
	internal string _DN;
	public string DN { get { return _DN; } }
	internal int _ResultCode;
	public int ResultCode { get { return _ResultCode; } }
	internal string _ResultDescription;
	public string ResultDescription { get { return _ResultDescription; } }
}
public class LDAPSearchCompleteEventArgs : EventArgs {
	internal string Charset;

	internal int _MessageId;
	public int MessageId { get { return _MessageId; } }
	internal string _DN;
	public string DN { get { return _DN; } }
	internal int _ResultCode;
	public int ResultCode { get { return _ResultCode; } }
	internal string _ResultDescription;
	public string ResultDescription { get { return _ResultDescription; } }
}
public class LDAPSearchPageEventArgs : EventArgs {
	internal string Charset;

	internal int _MessageId;
	public int MessageId { get { return _MessageId; } }
	internal string _DN;
	public string DN { get { return _DN; } }
	internal int _ResultCode;
	public int ResultCode { get { return _ResultCode; } }
	internal string _ResultDescription;
	public string ResultDescription { get { return _ResultDescription; } }
	/// <summary>
	/// CancelSearch is the only writable member of this class, which lets a handler pass a value
	/// back to the code that raised the event.
	/// </summary>
	internal bool _CancelSearch;
	public bool CancelSearch { get { return _CancelSearch; } set { _CancelSearch = value; } }
}
public class LDAPSearchResultEventArgs : EventArgs {
	internal string Charset;

	internal int _MessageId;
	public int MessageId { get { return _MessageId; } }
	internal string _DN;
	public string DN { get { return _DN; } }
}
public class LDAPSearchResultReferenceEventArgs : EventArgs {
	internal string Charset;

	internal int _MessageId;
	public int MessageId { get { return _MessageId; } }
	internal string _LdapUrl;
	public string LdapUrl { get { return _LdapUrl; } }
}
public class LDAPSSLServerAuthenticationEventArgs : EventArgs {
	internal string Charset;

	internal byte[] _CertEncodedB;
	public byte[] CertEncodedB { get { return _CertEncodedB; } }
	/// <summary>
	/// Decodes CertEncodedB with Charset on each read, the same way ResponseValue does for extended
	/// responses.
	/// </summary>
	public string CertEncoded { get { return Asn1Support.EncodingHelper.ToText(CertEncodedB, Charset); } }
	internal string _CertSubject;
	public string CertSubject { get { return _CertSubject; } }
	internal string _CertIssuer;
	public string CertIssuer { get { return _CertIssuer; } }
	internal string _Status;
	public string Status { get { return _Status; } }
	/// <summary>
	/// Accept is writable so a handler can return its decision. Its value is whatever the raising
	/// code put in _Accept, or false if nothing set it.
	/// </summary>
	internal bool _Accept;
	public bool Accept { get { return _Accept; } set { _Accept = value; } }
}
public class LDAPSSLStatusEventArgs : EventArgs {
	internal string Charset;

	internal string _Message;
	public string Message { get { return _Message; } }
}
public class LDAPUserListEventArgs : EventArgs {
	internal string Charset;

	internal string _name;
	public string name { get { return _name; } }
	internal string _description;
	public string description { get { return _description; } }
	internal string _lastLogon;
	public string lastLogon { get { return _lastLogon; } }
	internal string _memberOf;
	public string memberOf { get { return _memberOf; } }
	internal string _dn;
	public string dn { get { return _dn; } }
}
}
