/*
 * Supplies the license check for the UDP component and a set of WebDAV event argument classes.
 * Each argument class stores its values in internal fields, which only code in this assembly can
 * fill, and exposes them through getters. The byte-array values are turned into text on request
 * using the class's Charset field. Every argument class passes its cancellation token straight to
 * the AsyncEventArgs base.
 */
using System;
using System.ComponentModel;
using System.Text;
using System.Threading;
using TlsHandshake;
namespace nsoftware.@async.IPWorks
{
	#region UDP
	/// <summary>
	/// License provider whose GetLicense first tries a key saved in the license context and
	/// otherwise looks up a design-time key to save.
	/// </summary>
	internal class UDPExtraValues : LicenseProvider
	{
		/// <summary>
		/// Returns null only when context is null. At runtime a saved key wins; in every other case
		/// the method ends by returning a ProductLicense built from null, whether or not a
		/// design-time key was found. The instance is expected to be a UDP, since a found runtime
		/// key is copied onto it.
		/// </summary>
		public override License GetLicense(LicenseContext context, System.Type type, object instance, bool allowExceptions)
		{
			ProductLicense license = null;

			// Without a context there is nowhere to read or save a key, so no license is produced.
			if (context == null)
				return null;
			

			// *Works class documents should maintain their own saved design-time keys.
			if (context.UsageMode == LicenseUsageMode.Runtime)
			{
				string lic = null;
				try
				{
					// Any exception from the context is swallowed, leaving lic null so the method
					// falls through to the design-time search.
					lic = context.GetSavedLicenseKey(type, null); // did the provider save a key to the context?
				}
				catch(Exception) {}
				if (lic != null)
				{
					// The key is encoded with the platform default encoding plus a trailing NUL
					// char, so for a three-character key in a single-byte encoding the array holds
					// four bytes ending in zero.
					license = new ProductLicense(Encoding.Default.GetBytes(lic + (char)0));
					((UDP)instance).RuntimeLicense = lic;
				}

				// Only the runtime path with a saved key returns early; design-time use, or
				// runtime with no saved key, continues below.
				if (license != null)
					return license;
			}

			// If we haven't been given a valid design-time license key,
			// check the documents for a saved design-time key.
			if (license == null)
			{
				string lic = null;
				int langid = 0;
				try
				{
					// Search failures are swallowed like the runtime lookup. The langid value
					// filled through ref is not read afterwards.
					lic = LicenseHelper.FindDesignTimeKey(13, type, ref langid);
				}
				catch(Exception) {}
				// Storing the found key in the context lets GetSavedLicenseKey return it in a
				// later runtime call.
				if (lic != null)
					context.SetSavedLicenseKey(type, lic);
			}
			// Reached both when a design-time key was saved and when none was found, so callers
			// cannot tell the two apart from the returned object.
			return new ProductLicense(null);
		}
	}
	#endregion
	#region WebDAVConnectedEventArgs
	/// <summary>
	/// Like the other argument classes below, it is read-only to handlers; values come from the
	/// internal fields set before the event is raised.
	/// </summary>
	public class WebDAVConnectedEventArgs : AsyncEventArgs
	{
		/// <summary>
		/// Charset is read only by properties that decode byte arrays into strings, such as
		/// CertEncoded and Text.
		/// </summary>
		internal string Charset;
		internal int _StatusCode;

		internal string _Description;

		/// <summary>
		/// The token is handed to AsyncEventArgs unchanged; this class keeps no copy of it.
		/// </summary>
		public WebDAVConnectedEventArgs(CancellationToken cancellationToken) : base(cancellationToken) {}


		//*** Properties - Start

		public int StatusCode
		{
			get { return this._StatusCode; }
		}

		public string Description
		{
			get { return this._Description; }
		}

		//*** Properties - End
	}
	#endregion

	#region WebDAVConnectionStatusEventArgs
	public class WebDAVConnectionStatusEventArgs : AsyncEventArgs
	{
		internal string Charset;
		internal string _ConnectionEvent;
		internal int _StatusCode;

		internal string _Description;

		public WebDAVConnectionStatusEventArgs(CancellationToken cancellationToken) : base(cancellationToken) {}


		//*** Properties - Start

		public string ConnectionEvent
		{
			get { return this._ConnectionEvent; }
		}

		public int StatusCode
		{
			get { return this._StatusCode; }
		}

		public string Description
		{
			get { return this._Description; }
		}

		//*** Properties - End
	}
	#endregion

	#region WebDAVDirListEventArgs
	public class WebDAVDirListEventArgs : AsyncEventArgs
	{
		internal string Charset;
		internal string _ResourceURI;
		internal string _DisplayName;
		internal string _ContentLanguage;
		/// <summary>
		/// A 64-bit length, so sizes above the int limit of about 2.1 GB still fit.
		/// </summary>
		internal Int64 _ContentLength;

		internal string _ContentType;
		/// <summary>
		/// Kept as a string, not a parsed date, so the value is passed through without date
		/// conversion.
		/// </summary>
		internal string _LastModified;

		public WebDAVDirListEventArgs(CancellationToken cancellationToken) : base(cancellationToken) {}


		//*** Properties - Start

		public string ResourceURI
		{
			get { return this._ResourceURI; }
		}

		public string DisplayName
		{
			get { return this._DisplayName; }
		}

		public string ContentLanguage
		{
			get { return this._ContentLanguage; }
		}

		public Int64 ContentLength
		{
			get { return this._ContentLength; }
		}

		public string ContentType
		{
			get { return this._ContentType; }
		}

		public string LastModified
		{
			get { return this._LastModified; }
		}

		//*** Properties - End
	}
	#endregion

	#region WebDAVDisconnectedEventArgs
	public class WebDAVDisconnectedEventArgs : AsyncEventArgs
	{
		internal string Charset;
		internal int _StatusCode;

		internal string _Description;

		public WebDAVDisconnectedEventArgs(CancellationToken cancellationToken) : base(cancellationToken) {}


		//*** Properties - Start

		public int StatusCode
		{
			get { return this._StatusCode; }
		}

		public string Description
		{
			get { return this._Description; }
		}

		//*** Properties - End
	}
	#endregion

	#region WebDAVEndTransferEventArgs
	public class WebDAVEndTransferEventArgs : AsyncEventArgs
	{
		internal string Charset;
		internal int _Direction;
	
		public WebDAVEndTransferEventArgs(CancellationToken cancellationToken) : base(cancellationToken) {}


		//*** Properties - Start

		public int Direction
		{
			get { return this._Direction; }
		}

		//*** Properties - End
	}
	#endregion

	#region WebDAVErrorEventArgs
	public class WebDAVErrorEventArgs : AsyncEventArgs
	{
		internal string Charset;
		internal int _ErrorCode;

		internal string _Description;

		public WebDAVErrorEventArgs(CancellationToken cancellationToken) : base(cancellationToken) {}


		//*** Properties - Start

		public int ErrorCode
		{
			get { return this._ErrorCode; }
		}

		public string Description
		{
			get { return this._Description; }
		}

		//*** Properties - End
	}
	#endregion

	#region WebDAVHeaderEventArgs
	public class WebDAVHeaderEventArgs : AsyncEventArgs
	{
		internal string Charset;
		internal string _Field;
		internal string _Value;

		public WebDAVHeaderEventArgs(CancellationToken cancellationToken) : base(cancellationToken) {}


		//*** Properties - Start

		public string Field
		{
			get { return this._Field; }
		}

		public string Value
		{
			get { return this._Value; }
		}

		//*** Properties - End
	}
	#endregion

	#region WebDAVLogEventArgs
	public class WebDAVLogEventArgs : AsyncEventArgs
	{
		internal string Charset;
		internal int _LogLevel;
		internal string _Message;

		internal string _LogType;

		public WebDAVLogEventArgs(CancellationToken cancellationToken) : base(cancellationToken) {}


		//*** Properties - Start

		public int LogLevel
		{
			get { return this._LogLevel; }
		}

		public string Message
		{
			get { return this._Message; }
		}

		public string LogType
		{
			get { return this._LogType; }
		}

		//*** Properties - End
	}
	#endregion

	#region WebDAVRedirectEventArgs
	public class WebDAVRedirectEventArgs : AsyncEventArgs
	{
		internal string Charset;
		internal string _Location;

		/// <summary>
		/// Defaults to false until a handler sets it, since bool fields start false.
		/// </summary>
		internal bool _Accept;

		public WebDAVRedirectEventArgs(CancellationToken cancellationToken) : base(cancellationToken) {}


		//*** Properties - Start

		public string Location
		{
			get { return this._Location; }
		}

		/// <summary>
		/// Unlike the read-only members, this has a setter, so a handler's choice is stored back on
		/// the same argument object.
		/// </summary>
		public bool Accept
		{
			get { return this._Accept; }
			set { this._Accept = value; }
		}

		//*** Properties - End
	}
	#endregion

	#region WebDAVResourcePropertiesEventArgs
	public class WebDAVResourcePropertiesEventArgs : AsyncEventArgs
	{
		internal string Charset;
		internal string _ResourceURI;
		internal string _ResourceProperties;

		public WebDAVResourcePropertiesEventArgs(CancellationToken cancellationToken) : base(cancellationToken) {}


		//*** Properties - Start

		public string ResourceURI
		{
			get { return this._ResourceURI; }
		}

		public string ResourceProperties
		{
			get { return this._ResourceProperties; }
		}

		//*** Properties - End
	}
	#endregion

	#region WebDAVSetCookieEventArgs
	public class WebDAVSetCookieEventArgs : AsyncEventArgs
	{
		internal string Charset;
		internal string _Name;
		internal string _Value;
		internal string _Expires;
		internal string _Domain;

		internal string _Path;
		internal bool _Secure;

		public WebDAVSetCookieEventArgs(CancellationToken cancellationToken) : base(cancellationToken) {}


		//*** Properties - Start

		public string Name
		{
			get { return this._Name; }
		}

		public string Value
		{
			get { return this._Value; }
		}

		public string Expires
		{
			get { return this._Expires; }
		}

		public string Domain
		{
			get { return this._Domain; }
		}

		public string Path
		{
			get { return this._Path; }
		}

		public bool Secure
		{
			get { return this._Secure; }
		}

		//*** Properties - End
	}
	#endregion

	#region WebDAVSSLServerAuthenticationEventArgs
	public class WebDAVSSLServerAuthenticationEventArgs : AsyncEventArgs
	{
		internal string Charset;
		/// <summary>
		/// Raw certificate bytes; CertEncoded gives the same data decoded as text.
		/// </summary>
		internal byte[] _CertEncodedB;
		internal string _CertSubject;
		internal string _CertIssuer;
		internal string _Status;

		internal bool _Accept;

		public WebDAVSSLServerAuthenticationEventArgs(CancellationToken cancellationToken) : base(cancellationToken) {}


		//*** Properties - Start

		public byte[] CertEncodedB
		{
			// Returns the stored array itself, so changes made through it alter the bytes that
			// CertEncoded decodes.
			get { return this._CertEncodedB; }
		}

		public string CertEncoded
		{
			// Decodes on every access with the current Charset, producing a new string each time
			// rather than caching one.
			get { return Common.TextCodec.DecodeText(CertEncodedB, this.Charset); }
		}

		public string CertSubject
		{
			get { return this._CertSubject; }
		}

		public string CertIssuer
		{
			get { return this._CertIssuer; }
		}

		public string Status
		{
			get { return this._Status; }
		}

		/// <summary>
		/// Writable so a handler can record its decision on the certificate; its initial value is
		/// whatever the internal field holds when the event is raised.
		/// </summary>
		public bool Accept
		{
			get { return this._Accept; }
			set { this._Accept = value; }
		}

		//*** Properties - End
	}
	#endregion

	#region WebDAVSSLStatusEventArgs
	public class WebDAVSSLStatusEventArgs : AsyncEventArgs
	{
		internal string Charset;
		internal string _Message;

		public WebDAVSSLStatusEventArgs(CancellationToken cancellationToken) : base(cancellationToken) {}


		//*** Properties - Start

		public string Message
		{
			get { return this._Message; }
		}

		//*** Properties - End
	}
	#endregion

	#region WebDAVStartTransferEventArgs
	public class WebDAVStartTransferEventArgs : AsyncEventArgs
	{
		internal string Charset;
		internal int _Direction;
	
		public WebDAVStartTransferEventArgs(CancellationToken cancellationToken) : base(cancellationToken) {}


		//*** Properties - Start

		public int Direction
		{
			get { return this._Direction; }
		}

		//*** Properties - End
	}
	#endregion

	#region WebDAVStatusEventArgs
	public class WebDAVStatusEventArgs : AsyncEventArgs
	{
		internal string Charset;
		internal string _HTTPVersion;
		internal int _StatusCode;

		internal string _Description;

		public WebDAVStatusEventArgs(CancellationToken cancellationToken) : base(cancellationToken) {}


		//*** Properties - Start

		public string HTTPVersion
		{
			get { return this._HTTPVersion; }
		}

		public int StatusCode
		{
			get { return this._StatusCode; }
		}

		public string Description
		{
			get { return this._Description; }
		}

		//*** Properties - End
	}
	#endregion

	#region WebDAVTransferEventArgs
	public class WebDAVTransferEventArgs : AsyncEventArgs
	{
		internal string Charset;
		internal int _Direction;
		/// <summary>
		/// Int64 keeps byte counts correct for transfers larger than the int range.
		/// </summary>
		internal Int64 _BytesTransferred;
		internal int _PercentDone;

		internal byte[] _TextB;

		public WebDAVTransferEventArgs(CancellationToken cancellationToken) : base(cancellationToken) {}


		//*** Properties - Start

		public int Direction
		{
			get { return this._Direction; }
		}

		public Int64 BytesTransferred
		{
			get { return this._BytesTransferred; }
		}

		public int PercentDone
		{
			get { return this._PercentDone; }
		}

		public byte[] TextB
		{
			// The same array reference is handed out each time, not a copy.
			get { return this._TextB; }
		}

		public string Text
		{
			// Decoded from TextB with Charset on each read, so the result follows any later change
			// to either field.
			get { return Common.TextCodec.DecodeText(TextB, this.Charset); }
		}

		//*** Properties - End
	}
	#endregion
}
