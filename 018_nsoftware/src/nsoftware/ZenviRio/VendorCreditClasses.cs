using System;
using System.Drawing.Design;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Runtime.InteropServices;
using System.Text;

using App.Transactions;
namespace nsoftware.ZenviRio
{
#region Classes
	internal sealed class VendorExtraValues : System.ComponentModel.LicenseProvider
	{
		public override System.ComponentModel.License GetLicense(System.ComponentModel.LicenseContext context, Type type, object instance, bool allowExceptions)
		{
			// A null context gives no license at all, and allowExceptions is never consulted.
			if (null == context) { return null; }

			LicenseBlob license = null;
			if (context.UsageMode == System.ComponentModel.LicenseUsageMode.Runtime)
			{
				string key = null;
				// A SecurityException leaves the key null, so the method continues as if no key
				// were saved.
				try { key = context.GetSavedLicenseKey(type, null); } catch (System.Security.SecurityException) {}
				if (key != null)
				{
					// The key is encoded with the system ANSI code page, and a terminating zero
					// byte is appended before wrapping it.
					license = new LicenseBlob(Encoding.Default.GetBytes(key + "\0"));
					// The instance must be a Vendor. Any other type throws on the cast, and a null
					// instance throws on the next line.
					Vendor vendor = (Vendor)instance;
					vendor.RuntimeLicense = key;
				}
				if (license != null) { return license; }
			}

			if (license == null)
			{
				int code = 0;
				string lic = null;
				// Any exception leaves lic null, and then nothing is saved.
				try { lic = LicenseKeyGenerator.B(40, type, ref code); } catch (Exception) {}
				// A key saved in the context is what GetSavedLicenseKey reads back in runtime
				// mode.
				if (lic != null) { context.SetSavedLicenseKey(type, lic); }
			}
			// Every non-null context gets a license object, even one holding no key bytes.
			return new LicenseBlob(null);
		}
	}


	#pragma warning disable 1591
	[ComVisible(false)]
	public class AboutVendorTypeEditor : TypeEditorBase
	{
		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			return p(40, context, provider, value);
		}
	}
	#pragma warning restore 1591
#endregion

#region Event Args Classes

  public class VendorcreditErrorEventArgs : EventArgs
	{
    internal string Charset = null;

		/// <summary>
    /// An error code associated with the error.
    /// </summary>
		public int ErrorCode { get { return _ErrorCode; } }
    internal int _ErrorCode = 0;

    /// <summary>
    /// A description of the error.
    /// </summary>
		public string Description { get { return _Description; } }
    internal string _Description = null;


  }

  public class VendorcreditSSLServerAuthenticationEventArgs : EventArgs
	{
    internal string Charset = null;

		/// <summary>
    /// The encoded certificate sent by the server.
    /// </summary>
		public byte[] CertEncodedB { get { return _CertEncodedB; } }
    /// <summary>
    /// CertEncoded is rebuilt from these bytes and Charset on every read.
    /// </summary>
    internal byte[] _CertEncodedB = null;

		/// <summary>
    /// The encoded certificate sent by the server.
    /// </summary>
		public string CertEncoded { get { return CertificateTextEncoder.G(CertEncodedB, Charset); } }

		/// <summary>
    /// The name of the certificate owner.
    /// </summary>
		public string CertSubject { get { return _CertSubject; } }
    internal string _CertSubject = null;

		/// <summary>
    /// The name of the certificate issuer.
    /// </summary>
		public string CertIssuer { get { return _CertIssuer; } }
    internal string _CertIssuer = null;

    /// <summary>
    /// A status message from the component regarding validation of the server certificate.
    /// </summary>
		public string Status { get { return _Status; } }
    internal string _Status = null;

    /// <summary>
    /// This parameter should be set to true to accept the certificate and continue the connection attempt.  Set it to false to terminate the connection.
    /// </summary>
		public bool Accept { get { return _Accept; } set { _Accept = value; } }
    /// <summary>
    /// The certificate is rejected unless a handler sets Accept to true.
    /// </summary>
    internal bool _Accept = false;


  }

  public class VendorcreditSSLStatusEventArgs : EventArgs
	{
    internal string Charset = null;

    /// <summary>
    /// A message returned by the component.
    /// </summary>
		public string Message { get { return _Message; } }
    internal string _Message = null;


  }

  public class VendorcreditStatusEventArgs : EventArgs
	{
    internal string Charset = null;

    /// <summary>
    /// A message returned by the component.
    /// </summary>
		public string Message { get { return _Message; } }
    internal string _Message = null;


  }

  public class VendorcreditWarningEventArgs : EventArgs
	{
    internal string Charset = null;

    /// <summary>
    /// An error type associated with the warning.
    /// </summary>
		public int Code { get { return _Code; } }
    internal int _Code = 0;

    /// <summary>
    /// A description of the warning.
    /// </summary>
		public string Description { get { return _Description; } }
    internal string _Description = null;


  }

#endregion
}
