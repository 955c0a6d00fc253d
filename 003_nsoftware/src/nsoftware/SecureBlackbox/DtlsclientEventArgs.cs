/*
 * Provides licensing for the Dcauthwebserver component and defines the argument classes for
 * Dtlsclient events. At runtime, GetLicense takes a saved key from the LicenseContext, wraps it as
 * the returned License and copies it into the component's RuntimeLicense. Otherwise it asks
 * sbx220w.f.S for key text and stores that text in the context. Each event-argument class holds
 * its values in internal fields that code in this assembly fills in, with read-only properties
 * except where a handler can set a value.
 */
#pragma warning disable 1591

using System;
using System.Text;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Security.Permissions;

namespace nsoftware.SecureBlackbox {
  internal sealed class DcauthwebserverExtraValues : LicenseProvider {
    /// <summary>
    /// Returns null when context is null. A License built from a key is returned only in runtime
    /// mode when a saved key exists. Every other path tries to store key text and then returns a
    /// value built from null, so the text fetched here is never returned directly.
    /// </summary>
    public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions) {
      int LicResult = 0;
      sbx220w.K LicKey = null;
      if (context == null)
        return null;
      if (context.UsageMode == LicenseUsageMode.Runtime) {
        string savedKey = null;
        // A SecurityException while reading the saved key is swallowed, which leaves savedKey null
        // and sends control to the lookup below.
        try { savedKey = context.GetSavedLicenseKey(type, null); } catch (System.Security.SecurityException) { }
        if (savedKey != null) {
          // The key bytes get a trailing NUL. The instance must be a Dcauthwebserver, or the cast
          // on the next line throws InvalidCastException.
          LicKey = new sbx220w.K(Encoding.Default.GetBytes(savedKey + "\0"));
          Dcauthwebserver ctl = (Dcauthwebserver)instance;
          ctl.RuntimeLicense = savedKey;
        }
        if (LicKey != null)
          return LicKey;
      }
      if (LicKey == null) {
        string lctext = null;
        // Any exception from the lookup is swallowed, so a failed lookup simply saves nothing.
        try { lctext = sbx220w.f.S(998, type, ref LicResult); } catch (System.Exception) { }
        if (lctext != null) context.SetSavedLicenseKey(type, lctext);
      }
      return new sbx220w.K(null);
    }
  }
  [ComVisible(false)]
  public class AboutDcauthwebserverTypeEditor : sbx220w.n {
    /// <summary>
    /// Passes the same 998 argument that GetLicense uses to the inherited X, along with the editor
    /// arguments unchanged.
    /// </summary>
    public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value) {  return X(998, context, provider, value);  }
  }

	public class DtlsclientSupercoreInterceptEventArgs : EventArgs {
		internal int _opId = 0;
		public int OpId { get { return _opId; } }

		internal string _charset = null;
		/// <summary>
		/// Unlike every other value in this class, Charset has a public setter, so a handler can
		/// change it.
		/// </summary>
		public string Charset { get { return _charset; } set { _charset = value; } }

		internal string _id = null;
		public string Id { get { return _id; } }

		internal object _obj = null;
		public object Obj { get { return _obj; } }

	}

	public class DtlsclientErrorEventArgs : EventArgs {
		/// <summary>
		/// This Charset is internal with no property, so handlers cannot read it.
		/// </summary>
		internal String Charset = null;

		internal int _ErrorCode = 0;
		public int ErrorCode { get { return _ErrorCode; } }

		internal string _Description = null;
		public string Description { get { return _Description; } }

	}

	public class DtlsclientExternalSignEventArgs : EventArgs {
		internal String Charset = null;

		internal string _OperationId = null;
		public string OperationId { get { return _OperationId; } }

		internal string _HashAlgorithm = null;
		public string HashAlgorithm { get { return _HashAlgorithm; } }

		internal string _Pars = null;
		public string Pars { get { return _Pars; } }

		internal string _Data = null;
		public string Data { get { return _Data; } }

		internal string _SignedData = null;
		/// <summary>
		/// SignedData is the only writable property in this class, which makes it the handler's way
		/// to pass a value back.
		/// </summary>
		public string SignedData { get { return _SignedData; } set { _SignedData = value; } }

	}

	public class DtlsclientNotificationEventArgs : EventArgs {
		internal String Charset = null;

		internal string _EventID = null;
		public string EventID { get { return _EventID; } }

		internal string _EventParam = null;
		public string EventParam { get { return _EventParam; } }

	}

	public class DtlsclientTLSCertNeededEventArgs : EventArgs {
		internal String Charset = null;

		internal string _Host = null;
		public string Host { get { return _Host; } }

		internal string _CANames = null;
		public string CANames { get { return _CANames; } }

	}

	public class DtlsclientTLSCertValidateEventArgs : EventArgs {
		internal String Charset = null;

		internal string _ServerHost = null;
		public string ServerHost { get { return _ServerHost; } }

		internal string _ServerIP = null;
		public string ServerIP { get { return _ServerIP; } }

		internal bool _Accept = false;
		/// <summary>
		/// Accept starts false and keeps that value unless a handler sets it.
		/// </summary>
		public bool Accept { get { return _Accept; } set { _Accept = value; } }

	}

	public class DtlsclientTLSEstablishedEventArgs : EventArgs {
		internal String Charset = null;

		internal string _Host = null;
		public string Host { get { return _Host; } }

		internal string _Version = null;
		public string Version { get { return _Version; } }

		internal string _Ciphersuite = null;
		public string Ciphersuite { get { return _Ciphersuite; } }

		internal byte[] _ConnectionId = null;
		/// <summary>
		/// The getter returns the stored array itself, not a copy, so a handler that changes its
		/// bytes also changes the internal field.
		/// </summary>
		public byte[] ConnectionId { get { return _ConnectionId; } }

		internal bool _Abort = false;
		/// <summary>
		/// Abort starts false and changes only if a handler sets it.
		/// </summary>
		public bool Abort { get { return _Abort; } set { _Abort = value; } }

	}

	public class DtlsclientTLSHandshakeEventArgs : EventArgs {
		internal String Charset = null;

		internal string _Host = null;
		public string Host { get { return _Host; } }

		internal bool _Abort = false;
		public bool Abort { get { return _Abort; } set { _Abort = value; } }

	}

	public class DtlsclientTLSPSKEventArgs : EventArgs {
		internal String Charset = null;

		internal string _Host = null;
		public string Host { get { return _Host; } }

		internal string _Hint = null;
		public string Hint { get { return _Hint; } }

	}

	public class DtlsclientTLSShutdownEventArgs : EventArgs {
		internal String Charset = null;

		internal string _Host = null;
		public string Host { get { return _Host; } }

	}

}
#pragma warning restore 1591
