using FtpClient;
using System;
using System.ComponentModel;
using System.Security.Permissions;
using System.Security.Policy;
using System.Text;

namespace nsoftware.GardeLia {
	#region ImapExtraValues
	/// <summary>
	/// Supplies the component's license at design time and at run time. A license object is
	/// returned on every path once a context exists; only a null context yields null.
	/// </summary>
	internal sealed class ImapExtraValues : LicenseProvider {
		public ImapExtraValues() {}

		/// <summary>
		/// Only the run-time branch can hand back a license built from a saved key. Every other
		/// path ends with a license built from a null key, after possibly storing a key for later
		/// run-time use.
		/// </summary>
		public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions) {
			ProductLicense license = null;
			// With no licensing context there is nothing to read or store, so no license is
			// returned at all.
			if (context == null) return null;
			if (context.UsageMode == LicenseUsageMode.Runtime) {
				string savedKey = null;
				// A security exception while reading the saved key is swallowed, so a partially
				// trusted caller is treated the same as one with no saved key.
				try {
					savedKey = context.GetSavedLicenseKey(type, null);
				} catch (System.Security.SecurityException) {
				}
				if (savedKey != null) {
					// The saved key is passed as bytes in the system default encoding with a
					// trailing NUL terminator appended, so the text "ABC" becomes four bytes.
					license = new ProductLicense(Encoding.Default.GetBytes(savedKey + "\0"));
					// The instance is cast to Imap without a check; a null instance or one of
					// another type throws here, after the license object has been built.
					Imap imap = (Imap)instance;
					// The saved key is also copied onto the instance, so the component sees the
					// same key the license was built from.
					imap.RuntimeLicense = savedKey;
				}
				// A saved key at run time ends the lookup; the fall-through below runs only when
				// no key was saved or when not at run time.
				if (license != null) return license;
			}
			if (license == null) {
				string key = null;
				int code = 0;
				try {
					// The numeric argument and the code it fills are passed as they stand. Any
					// exception from the lookup leaves the key null, which skips the store below.
					key = LicenseHelper2.d(31, type, ref code);
				} catch (Exception) {
				}
				// A found key is written back into the context so a later run-time call can read
				// it through GetSavedLicenseKey.
				if (key != null) context.SetSavedLicenseKey(type, key);
			}
			// This result carries no key bytes, unlike the license built from a saved key.
			return new ProductLicense(null);
		}
	}
	#endregion

	#region LdapDisconnectedEventArgs
	/// <summary>This event is fired when the server closes the connection.</summary>
	public class LdapDisconnectedEventArgs : EventArgs {
		
		#pragma warning disable 1591
		/// <summary>
		/// Shared by every instance of this class rather than held per event.
		/// </summary>
		internal static byte[] StaticBytes;
		/// <summary>
		/// Every event argument class carries a Charset field. Classes with byte properties use it
		/// to turn those bytes into text; here nothing reads it.
		/// </summary>
		internal string Charset = null;
		public LdapDisconnectedEventArgs() {}

		/// <summary>The status code of the message.</summary>
    	public int StatusCode { get {
			return _StatusCode;
		}
		}
		internal int _StatusCode = 0;
		
		/// <summary>Contains a text description of the status.</summary>
    	public string Description { get {
			return _Description;
		}
		}
		internal string _Description = null;
    
	}
    #endregion
    
    #region LdapErrorEventArgs
	/// <summary>Fired when information is available about errors during data delivery.</summary>
	public class LdapErrorEventArgs : EventArgs {
			
		#pragma warning disable 1591
		internal string Charset = null;
		public LdapErrorEventArgs() {}
		
		/// <summary>
		/// The error code.
		/// 
		/// </summary>
		public int ErrorCode { get {
			return _ErrorCode;
		}
		}
		internal int _ErrorCode = 0;

		/// <summary>
		/// A detailed description of the error.
		/// 
		/// </summary>
		public string Description { get {
			return _Description;
		}
		}
		internal string _Description = null;
	}
    #endregion

    #region LdapPITrailEventArgs
	/// <summary>This event may be fired many times during the processing of a method.</summary>
	public class LdapPITrailEventArgs : EventArgs {

		#pragma warning disable 1591
		internal string Charset = null;
		public LdapPITrailEventArgs() {}
		
		/// <summary>The direction of the data.</summary>
    	public int Direction { get {
			return _Direction;
		}
		}
		internal int _Direction = 0;
		
		/// <summary>Indicates the LDAP transaction type.</summary>
    	public string Description { get {
			return _Description;
		}
		}
		internal string _Description = null;
		
		/// <summary>The message exchanged between client and server.</summary>
    	public string Message { get {
			return _Message;
		}
		}
		internal string _Message = null;
	}
    #endregion
    
    #region LdapResultEventArgs
	/// <summary>This event is fired at the end of a method.</summary>
	public class LdapResultEventArgs : EventArgs {
		
		#pragma warning disable 1591
		internal string Charset = null;
		public LdapResultEventArgs() {}
		
		/// <summary>The ID of the associated operation.</summary>
    	public int MessageId { get {
			return _MessageId;
		}
		}
		internal int _MessageId = 0;
		
		/// <summary>The DN of the entry being searched, compared, added, deleted, modified, copied or renamed.</summary>
    	public string DN { get {
			return _DN;
		}
		}
		internal string _DN = null;
		
		/// <summary>The result code indicating the success or failure of an LDAP operation.</summary>
    	public int ResultCode { get {
			return _ResultCode;
		}
		}
		internal int _ResultCode = 0;
		
		/// <summary>The (optional) information returned with the ResultCode.</summary>
    	public string ResultDescription { get {
			return _ResultDescription;
		}
		}
		internal string _ResultDescription = null;
	}
    #endregion
    
    #region LdapConnectedEventArgs
	/// <summary>This event is fired immediately after a connection completes (either successfully or not).</summary>
	public class LdapConnectedEventArgs : EventArgs {
            
		#pragma warning disable 1591
		internal string Charset = null;
		public LdapConnectedEventArgs() {}
		
		/// <summary>The status code of the message.</summary>
    	public int StatusCode { get {
			return _StatusCode;
		}
		}
		internal int _StatusCode = 0;
		
		/// <summary>Contains a text description of the status.</summary>
    	public string Description { get {
			return _Description;
		}
		}
		internal string _Description = null;
    
	}
    #endregion
    
    #region LdapConnectionStatusEventArgs
	/// <summary>Shows the progress of the LDAP connection.</summary>
	public class LdapConnectionStatusEventArgs : EventArgs {
	
	    #pragma warning disable 1591
		internal string Charset = null;
		public LdapConnectionStatusEventArgs() {}
		
		/// <summary>Name of the connection event.</summary>
    	public string ConnectionEvent { get {
			return _ConnectionEvent;
		}
		}
		internal string _ConnectionEvent = null;
		
		/// <summary>The status code.</summary>
    	public int StatusCode { get {
			return _StatusCode;
		}
		}
		internal int _StatusCode = 0;
		
		/// <summary>The status description.</summary>
    	public string Description { get {
			return _Description;
		}
		}
		internal string _Description = null;
	}
	#endregion

    #region LdapSearchResultEventArgs
	/// <summary>Fired for each search result returned by the LDAP server.</summary>
	public class LdapSearchResultEventArgs : EventArgs {
	
	    #pragma warning disable 1591
		internal string Charset = null;
		public LdapSearchResultEventArgs() {}
		
		/// <summary>The ID of the associated search request.</summary>
    	public int MessageId { get {
			return _MessageId;
		}
		}
		internal int _MessageId = 0;
		
		/// <summary>The DN of the search result entry.</summary>
    	public string DN { get {
			return _DN;
		}
		}
		internal string _DN = null;
	}
	#endregion

    #region LdapSearchResultReferenceEventArgs
	/// <summary>Fired for each search result reference returned by the LDAP server.</summary>
	public class LdapSearchResultReferenceEventArgs : EventArgs {
	
	    #pragma warning disable 1591
		internal string Charset = null;
		public LdapSearchResultReferenceEventArgs() {}
		
		/// <summary>The ID of the associated search request.</summary>
    	public int MessageId { get {
			return _MessageId;
		}
		}
		internal int _MessageId = 0;
		
		/// <summary>An LDAP URL pointing to where the search may be continued.</summary>
    	public string LdapUrl { get {
			return _LdapUrl;
		}
		}
		internal string _LdapUrl = null;
	}
	#endregion

    #region LdapSearchCompleteEventArgs
	/// <summary>Fired at the end of a search after all results have been received.</summary>
	public class LdapSearchCompleteEventArgs : EventArgs {
	
	    #pragma warning disable 1591
		internal string Charset = null;
		public LdapSearchCompleteEventArgs() {}
		
		/// <summary>The ID of the associated search request.</summary>
    	public int MessageId { get {
			return _MessageId;
		}
		}
		internal int _MessageId = 0;
		
		/// <summary>The DN of the search result entry.</summary>
    	public string DN { get {
			return _DN;
		}
		}
		internal string _DN = null;
		
		/// <summary>The result code for the search.</summary>
    	public int ResultCode { get {
			return _ResultCode;
		}
		}
		internal int _ResultCode = 0;
		
		/// <summary>The (optional) information returned with the ResultCode.</summary>
    	public string ResultDescription { get {
			return _ResultDescription;
		}
		}
		internal string _ResultDescription = null;
	}
	#endregion

    #region LdapSearchPageEventArgs
	/// <summary>Fired for each page of results returned by a search.</summary>
	public class LdapSearchPageEventArgs : EventArgs {
	
	    #pragma warning disable 1591
		internal string Charset = null;
		public LdapSearchPageEventArgs() {}
		
		/// <summary>The ID of the associated search request.</summary>
    	public int MessageId { get {
			return _MessageId;
		}
		}
		internal int _MessageId = 0;
		
		/// <summary>The DN of the search result entry.</summary>
    	public string DN { get {
			return _DN;
		}
		}
		internal string _DN = null;
		
		/// <summary>The result code for the search.</summary>
    	public int ResultCode { get {
			return _ResultCode;
		}
		}
		internal int _ResultCode = 0;
		
		/// <summary>The (optional) information returned with the ResultCode.</summary>
    	public string ResultDescription { get {
			return _ResultDescription;
		}
		}
		internal string _ResultDescription = null;
		
		/// <summary>A flag that may be set in the event handler to cancel the search process.</summary>
    	public bool CancelSearch {
			get { return _CancelSearch; }
			set { _CancelSearch = value; } }
		/// <summary>
		/// Starts false, so the search carries on unless a handler sets this to true.
		/// </summary>
		internal bool _CancelSearch = false;
	}
	#endregion

    #region LdapSSLServerAuthenticationEventArgs
	/// <summary>Provides the server's SSL certificate for validation in the event handler before the SSL connection proceeds.</summary>
	public class LdapSSLServerAuthenticationEventArgs : EventArgs {
	
        #pragma warning disable 1591
		internal string Charset = null;
		public LdapSSLServerAuthenticationEventArgs() {}
		
		/// <summary>A base64-encoded certificate (PEM/base64 encoding of the DER certificate).</summary>
    	public byte[] CertEncodedB { get {
			return _CertEncodedB;
		}
		}
		internal byte[] _CertEncodedB = null;
		
		/// <summary>A base64-encoded certificate (PEM/base64 encoding of the DER certificate).</summary>
    	public string CertEncoded { get {
			// A new string is decoded from the bytes with the event's Charset on every read; a
			// null Charset or null bytes are handled by StringConverter.F.
			return FtpClient.StringConverter.F(CertEncodedB, Charset);
		}
		}

		/// <summary>The subject of the certificate used for authentication.</summary>
		public string CertSubject {
			get { return _CertSubject; } }
		internal string _CertSubject = null;
			
		/// <summary>The issuer of the certificate used for authentication.   </summary>
		public string CertIssuer {
			get { return _CertIssuer; } }
		internal string _CertIssuer = null;
			
		/// <summary>The status message from validating the certificate.</summary>
		public string Status {
			get { return _Status; } }
		internal string _Status = null;

		/// <summary>Whether the server certificate is accepted.</summary>
		public bool Accept {
			// This is the only writable member here besides CancelSearch. The handler's choice is
			// read back from this field after the event returns.
			get { return _Accept; }
			set { _Accept = value; } }
		/// <summary>
		/// Starts false, so a certificate is rejected unless the handler sets Accept to true.
		/// </summary>
		internal bool _Accept = false;
	}
	#endregion

    #region LdapSSLStatusEventArgs
	/// <summary>Shows the progress of the secure connection.</summary>
	public class LdapSSLStatusEventArgs : EventArgs {
	  
	    #pragma warning disable 1591
		internal string Charset = null;
		public LdapSSLStatusEventArgs() {}
		
		/// <summary>A message describing the secure connection status.</summary>
    	public string Message { get {
			return _Message;
		}
		}
		internal string _Message = null;
	}
	#endregion
	
    #region LdapUserListEventArgs
	/// <summary>Returned by the ListUsers method.</summary>
	public class LdapUserListEventArgs : EventArgs {
	  
	    #pragma warning disable 1591
		internal string Charset = null;
		public LdapUserListEventArgs() {}
		
		/// <summary>The common name or account name of the user.</summary>
    	public string name { get {
			return _name;
		}
		}
		internal string _name = null;
		
		/// <summary>The description of the user record.</summary>
    	public string description { get {
			return _description;
		}
		}
		internal string _description = null;
		
		/// <summary>The last time the user logged in to the server.</summary>
    	public string lastLogon { get {
			return _lastLogon;
		}
		}
		internal string _lastLogon = null;
		
		/// <summary>The DN of the group(s) to which the user belongs.</summary>
    	public string memberOf { get {
			return _memberOf;
		}
		}
		/// <summary>
		/// A single string, even when the user belongs to several groups.
		/// </summary>
		internal string _memberOf = null;
		
		/// <summary>The user's distinguished name.</summary>
    	public string dn { get {
			return _dn;
		}
		}
		internal string _dn = null;
	}
	#endregion
    
    #region LdapGroupListEventArgs
	/// <summary>Returned by the ListGroups method.</summary>
	public class LdapGroupListEventArgs : EventArgs {
	  
	    #pragma warning disable 1591
		internal string Charset = null;
		public LdapGroupListEventArgs() {}
		
		/// <summary>The common name or account name of the group.</summary>
    	public string name { get {
			return _name;
		}
		}
		internal string _name = null;
		
		/// <summary>The description of the group record.</summary>
    	public string description { get {
			return _description;
		}
		}
		internal string _description = null;
		
		/// <summary>The group's distinguished name.</summary>
    	public string dn { get {
			return _dn;
		}
		}
		internal string _dn = null;
	}
	#endregion

    #region LdapExtendedResponseEventArgs
	/// <summary>Fired by the SendExtended method for each response received from the LDAP server.</summary>
	public class LdapExtendedResponseEventArgs : EventArgs {
	  
	    #pragma warning disable 1591
		internal string Charset = null;
		public LdapExtendedResponseEventArgs() {}
		
		/// <summary>The ID of the associated extended request.</summary>
    	public int MessageId { get {
			return _MessageId;
		}
		}
		internal int _MessageId = 0;
		
		/// <summary>The DN returned with the response.</summary>
    	public string DN { get {
			return _DN;
		}
		}
		internal string _DN = null;
		
		/// <summary>The result code of the extended operation.</summary>
    	public int ResultCode { get {
			return _ResultCode;
		}
		}
		internal int _ResultCode = 0;

    	/// <summary>The (optional) information returned with the ResultCode.</summary>
    	public string ResultDescription { get {
			return _ResultDescription;
		}
		}
		internal string _ResultDescription = null;

    	/// <summary>The name (OID) of the response returned by the LDAP server.</summary>
    	public string ResponseName { get {
			return _ResponseName;
		}
		}
		internal string _ResponseName = null;
		
		/// <summary>The data returned by the LDAP server.</summary>
    	public byte[] ResponseValueB { get {
			return _ResponseValueB;
		}
		}
		internal byte[] _ResponseValueB = null;
		
		/// <summary>The data returned by the LDAP server.</summary>
    	public string ResponseValue { get {
			// Decoded again with Charset on every read; the result is not cached.
			return FtpClient.StringConverter.F(ResponseValueB, Charset);
		}
		}
	}
	#endregion
    
    #region LdapComputerListEventArgs
	/// <summary>Returned by the ListComputers method.</summary>
	public class LdapComputerListEventArgs : EventArgs {
	  
	    #pragma warning disable 1591
		internal string Charset = null;
		public LdapComputerListEventArgs() {}
		
		/// <summary>The computer's NetBIOS name.</summary>
    	public string name { get {
			return _name;
		}
		}
		internal string _name = null;

    	/// <summary>The operating system of the computer.</summary>
    	public string operatingSystem { get {
			return _operatingSystem;
		}
		}
		internal string _operatingSystem = null;
		
		/// <summary>The last time the computer logged on.</summary>
    	public string lastLogon { get {
			return _lastLogon;
		}
		}
		internal string _lastLogon = null;
		
		/// <summary>The logon count for the computer.</summary>
    	public int logonCount { get {
			return _logonCount;
		}
		}
		/// <summary>
		/// Starts at zero, the same as an int field that is never set.
		/// </summary>
		internal int _logonCount = 0;

    	/// <summary>The distinguished name of the computer.</summary>
    	public string dn { get {
			return _dn;
		}
		}
		internal string _dn = null;
	}
	#endregion
}
