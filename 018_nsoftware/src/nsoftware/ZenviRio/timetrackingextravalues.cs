/*
 * Supplies design-time and runtime licensing for the Timetracking control, an About-box type
 * editor, and the argument classes for its Error, SSL server authentication, SSL status, Status
 * and Warning events. The license provider first tries a key saved in the license context at
 * runtime, then falls back to generating one and saving it into the context. Each event-argument
 * class keeps internal backing fields behind public read-only properties; Accept is the one
 * property a handler can also set.
 */
using System;
using System.ComponentModel;
using System.Data.SqlTypes;
using System.Drawing.Design;
using System.Runtime.InteropServices;
using System.Security;
using System.Text;
using System.Windows.Forms;

namespace nsoftware.ZenviRio {
	// License provider for the Timetracking control
	internal sealed class TimetrackingExtraValues : LicenseProvider {
		/// <summary>
		/// A null context yields null. At runtime a saved key ends the search. Otherwise, including
		/// at runtime with no saved key, it generates a key, saves it when one is returned, and
		/// still returns a keyless blob.
		/// </summary>
		public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions)
		{
		    int TSMV_CRC = 0; 
        
          App.Transactions.LicenseBlob license = null;
        
		  if (context == null)
		    return null;               
		  if (context.UsageMode == LicenseUsageMode.Runtime) {
		    // at Runtime GetSavedLicenseKey is called in case the user does 
		    // runtime-only licensing but has no licenses installed on the actual system
		    string savedKey = null;
		    // A SecurityException leaves savedKey null, so the method falls through to the
		    // key-generation path below.
		    try { savedKey = context.GetSavedLicenseKey(type, null); }
		    catch (SecurityException) { } // do nothing,
            if (savedKey != null) {
              // The key gets a trailing NUL character before being encoded with the system default
              // encoding.
              license = new App.Transactions.LicenseBlob(System.Text.Encoding.Default.GetBytes(savedKey + "\0"));
              // The cast throws if instance is not a Timetracking, and a null instance makes the
              // next assignment throw.
              Timetracking c = (Timetracking)instance;
              c.RuntimeLicense = savedKey;
            }
		    if (license != null)
				  return license;                     // return license if it has been created
		  }

	      if (license == null) {
            string key = null;
            // Any exception leaves key null, so nothing is saved into the context.
            try { key = App.Transactions.LicenseKeyGenerator.B(68, type, ref TSMV_CRC); }
            catch (Exception) {}
            if (key != null) {
			  // If a license has been found then store it.
              context.SetSavedLicenseKey(type, key);
            }
          }

		  return new App.Transactions.LicenseBlob(null); // create a license without a key - given type requires a license, but none exists
		}
    }

	[ComVisibleAttribute(false)]
	public class AboutTimetrackingTypeEditor : App.Transactions.TypeEditorBase {
		/// <summary>
		/// Passes 68, the same value the license provider uses, along with the editor's arguments.
		/// </summary>
		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value) { return p(68, context, provider, value); }
    }

	public class VendorErrorEventArgs : EventArgs
	{
		internal string Charset = null;
		internal int _ErrorCode = 0;
		public int ErrorCode { get { return _ErrorCode; } }
		internal string _Description = null;
		public string Description { get { return _Description; } }
		public VendorErrorEventArgs() {}
	}

	public class VendorSSLServerAuthenticationEventArgs : EventArgs
	{
		internal string Charset = null;
		internal byte[] _CertEncodedB = null;
		public byte[] CertEncodedB { get { return _CertEncodedB; } }
		/// <summary>
		/// Recomputed on each read from the raw certificate bytes and this event's Charset.
		/// </summary>
		public string CertEncoded { get { return App.Transactions.CertificateTextEncoder.G(CertEncodedB, Charset); } }
		internal string _CertSubject = null;
		public string CertSubject { get { return _CertSubject; } }
		internal string _CertIssuer = null;
		public string CertIssuer { get { return _CertIssuer; } }
		internal string _Status = null;
		public string Status { get { return _Status; } }
		internal bool _Accept = false;
		/// <summary>
		/// Starts false, so a handler must set it to true to change the outcome.
		/// </summary>
		public bool Accept { get { return _Accept; } set { _Accept = value; } }
		public VendorSSLServerAuthenticationEventArgs() {}
	}

	public class VendorSSLStatusEventArgs : EventArgs
	{
		internal string Charset = null;
		internal string _Message = null;
		public string Message { get { return _Message; } }
		public VendorSSLStatusEventArgs() {}
	}

	public class VendorStatusEventArgs : EventArgs
	{
		internal string Charset = null;
		internal string _Message = null;
		public string Message { get { return _Message; } }
		public VendorStatusEventArgs() {}
	}

	public class VendorWarningEventArgs : EventArgs
	{
		internal string Charset = null;
		internal int _Code = 0;
		public int Code { get { return _Code; } }
		internal string _Description = null;
		public string Description { get { return _Description; } }
		public VendorWarningEventArgs() {}
	}
}
