namespace nsoftware.ZenviRio {
	using System;
	using System.Runtime.InteropServices;
	using System.Text;
	using System.ComponentModel;
	using App.Transactions;
	#region InvoiceExtraValues

	/// <summary>
	/// Licence provider for Invoice. At run time a saved key is returned as the licence; otherwise
	/// a key is read and saved into the context, and an empty blob is returned.
	/// </summary>
	sealed class InvoiceExtraValues : LicenseProvider {
		public override System.ComponentModel.License GetLicense(System.ComponentModel.LicenseContext context, System.Type type, object instance, bool allowExceptions) {
			int epv = 0;
			LicenseBlob lic = null;
			string key;
			Invoice obj;
			// With no context there is nothing to read or save, so no licence is returned.
			if (null == context) {
				return null;
			}
			if (context.UsageMode == System.ComponentModel.LicenseUsageMode.Runtime) {
				key = null;
				// A security exception leaves key null, so the key is then read below instead.
				try { key = context.GetSavedLicenseKey(type, null); }
				catch (System.Security.SecurityException) {}
				if (key != null) {
					// The key is NUL-terminated before it is encoded with the system default code
					// page.
					lic = new LicenseBlob(System.Text.Encoding.Default.GetBytes(key + "\0"));
					// The instance must be an Invoice, because the saved key is also copied onto
					// it.
					obj = (Invoice)instance;
					obj.RuntimeLicense = key;
				}
				if (lic != null) {
					return lic;
				}
			}

			// Reached at design time, or at run time when no key was saved.
			if (lic == null) {
				key = null;
				try {
					// Any failure leaves key null, so nothing is saved.
					key = LicenseKeyGenerator.ReadKey(38, type, ref epv);
				}
				catch (System.Exception) {}
				if (key != null) {
					context.SetSavedLicenseKey(type, key);
				}
			}
			// A blob is returned even when no key was found.
			return new LicenseBlob(null);
		}
	}
	#endregion
	#region AboutInvoiceTypeEditor 

		[ComVisibleAttribute(false)]
		public class AboutInvoiceTypeEditor : TypeEditorBase
		{
			public override Object EditValue(ITypeDescriptorContext context, IServiceProvider provider, Object value)
			{
				// Passes the same 38 that the licence provider uses.
				return base.EditValue(38, context, provider, value);
			}
		}

	#endregion

	#region ItemErrorEventArgs

	/// <summary>
	///  Information about an error.
	/// </summary>
	public class ItemErrorEventArgs : EventArgs {
		internal string Charset = null;
		/// <summary>
		/// The error code.
		/// </summary>
		public int ErrorCode {
			get { return _ErrorCode; }
		}
		internal int _ErrorCode = 0;

		/// <summary>
		///  A description of the error.
		/// </summary>
		public string Description {
			get { return _Description; }
		}
		internal string _Description = null;

	}

	#endregion


	#region ItemSSLServerAuthenticationEventArgs

	/// <summary>
	///  Information about the TLS/SSL certificate chain presented by the server.
	/// </summary>
	public class ItemSSLServerAuthenticationEventArgs : EventArgs {
		internal string Charset = null;
		/// <summary>
		///  The text of the certificate.
		/// </summary>
		public byte[] CertEncodedB {
			get { return _CertEncodedB; }
		}
		internal byte[] _CertEncodedB = null;

		/// <summary>
		/// The text of the certificate.
		/// </summary>
		public string CertEncoded {
			// This is decoded from the raw bytes with Charset each time it is read.
			get { return CertificateTextEncoder.BytesToString(CertEncodedB, Charset); }
		}
		
		/// <summary>
		///  The certificate's subject.
		/// </summary>
		public string CertSubject {
			get { return _CertSubject; }
		}
		internal string _CertSubject = null;
		
		/// <summary>
		///  The certificate issuer.
		/// </summary>
		public string CertIssuer {
			get { return _CertIssuer; }
		}
		internal string _CertIssuer = null;
		
		/// <summary>
		///  Status of the certificate.
		/// </summary>
		public string Status {
			get { return _Status; }
		}
		internal string _Status = null;
		
		/// <summary>
		///  Set to true to accept the certificate.
		/// </summary>
		public bool Accept {
			get { return _Accept; }
			set { _Accept = value; }
		}
		/// <summary>
		/// Defaults to false. Accept is the only setter here, so a handler reports its choice
		/// through it.
		/// </summary>
		internal bool _Accept = false;
		
	}

	#endregion


	#region ItemSSLStatusEventArgs

	/// <summary>
	///  This event gives statuses about the SSL session.
	/// </summary>
	public class ItemSSLStatusEventArgs : EventArgs {
		internal string Charset = null;
		/// <summary>
		///  This parameter is used to pass out messages.
		/// </summary>
		public string Message {
			get { return _Message; }
		}
		internal string _Message = null;

	}

	#endregion

	#region ItemStatusEventArgs

	/// <summary>
	///  Gives information about the progress of the communication.
	/// </summary>
	public class ItemStatusEventArgs : EventArgs {
		internal string Charset = null;
		/// <summary>
		///  The status message.
		/// </summary>
		public string Message {
			get { return _Message; }
		}
		internal string _Message = null;

	}

	#endregion

	#region ItemWarningEventArgs

	/// <summary>
	///  Reports warning messages.
	/// </summary>
	public class ItemWarningEventArgs : EventArgs {
		internal string Charset = null;
		/// <summary>
		///  The warning code.
		/// </summary>
		public int Code {
			get { return _Code; }
		}
		internal int _Code = 0;

		/// <summary>
		///  The warning description.
		/// </summary>
		public string Description {
			get { return _Description; }
		}
		internal string _Description = null;

	}

	#endregion
}
