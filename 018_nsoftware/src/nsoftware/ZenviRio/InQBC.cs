/*
 * Supplies a license provider for the Adjustinventory component, a design-time type editor, and
 * event-argument classes for the Bill events. At runtime the provider reads a saved key from the
 * license context, wraps it in a LicenseBlob and copies it to the instance's RuntimeLicense.
 * Otherwise it generates a key, saves it into the context and returns an empty blob. The
 * event-argument classes expose read-only properties over internal fields that the raising code
 * fills; Accept is the only settable property.
 */
namespace nsoftware.ZenviRio {
  using System;
  using System.Runtime.InteropServices;
  using System.ComponentModel;
  using System.Reflection.Emit;
  using System.Drawing.Design;
  using System.Text;
  using System.Windows.Forms;

  internal sealed class AdjustinventoryExtraValues : LicenseProvider {
    /// <summary>
    /// Returns null when context is null; every other path returns a LicenseBlob.
    /// </summary>
    public override  License GetLicense(System.ComponentModel.LicenseContext context, System.Type type, object instance, bool allowExceptions) {
      int  keyState = 0;
      App.Transactions.LicenseBlob  license = null;

      if (null==context) {
        return null;
      }
      if (context.UsageMode==LicenseUsageMode.Runtime) {
      string  key = null;
      try {
        // A SecurityException is swallowed, leaving key null so the generation branch below runs.
        key = context.GetSavedLicenseKey(type, null);
      } catch (System.Security.SecurityException) {
      }
      if (!(null==key)) {
      // The key gets a trailing NUL character and is encoded with the system default code page.
      license = new App.Transactions.LicenseBlob(System.Text.Encoding.Default.GetBytes(key + "\x0000"));
      // The cast assumes instance is an Adjustinventory; any other non-null type throws
      // InvalidCastException.
      Adjustinventory p = (Adjustinventory)instance;
      p.RuntimeLicense = key;
      }
      if (!(null==license)) {
      return license;
      }
      }
      // This branch is reached at design time, or at runtime when no saved key was found.
      if (null==license) {
      string  key = null;
      try {
        // Any exception leaves key null, so nothing is saved into the context.
        key = App.Transactions.LicenseKeyGenerator.B(94, type, ref keyState);
      } catch (Exception) {
      }
      if (!(null==key)) {
        context.SetSavedLicenseKey(type, key);
      }
      }
      // The empty blob is returned whether or not a key was generated and saved.
      return new App.Transactions.LicenseBlob(null);
    }
  }

  [global::System.Runtime.InteropServices.ComVisible(false)]
  public class AboutAdjustinventoryTypeEditor : App.Transactions.TypeEditorBase {
    public override  object EditValue(System.ComponentModel.ITypeDescriptorContext context, System.IServiceProvider provider, object value) {
      return p(94, context, provider, value);
    }
  }

  public class BillErrorEventArgs : System.EventArgs {
    internal String Charset = null;

    internal int _ErrorCode = 0;
    public int ErrorCode {
      get {
        return _ErrorCode;
      }
    }

    internal String _Description = null;
    public String Description {
      get {
        return _Description;
      }
    }
  }

  public class BillSSLServerAuthenticationEventArgs : System.EventArgs {
    internal String Charset = null;

    internal byte[] _CertEncodedB = null;
    public byte[] CertEncodedB {
      get {
        return _CertEncodedB;
      }
    }

    public String CertEncoded {
      get {
        // Recomputed on every read from CertEncodedB, using Charset.
        return App.Transactions.CertificateTextEncoder.G(CertEncodedB, Charset);
      }
    }

    internal String _CertSubject = null;
    public String CertSubject {
      get {
        return _CertSubject;
      }
    }

    internal String _CertIssuer = null;
    public String CertIssuer {
      get {
        return _CertIssuer;
      }
    }

    internal String _Status = null;
    public String Status {
      get {
        return _Status;
      }
    }

    /// <summary>
    /// Starts false and is writable, so an event handler can change it.
    /// </summary>
    internal bool _Accept = false;
    public bool Accept {
      get {
        return _Accept;
      }
      set {
        _Accept = value;
      }
    }
  }

  public class BillSSLStatusEventArgs : System.EventArgs {
    internal String Charset = null;

    internal String _Message = null;
    public String Message {
      get {
        return _Message;
      }
    }
  }

  public class BillStatusEventArgs : System.EventArgs {
    internal String Charset = null;

    internal String _Message = null;
    public String Message {
      get {
        return _Message;
      }
    }
  }

  public class BillWarningEventArgs : System.EventArgs {
    internal static byte[] Buffer;
    internal String Charset = null;

    internal int _Code = 0;
    public int Code {
      get {
        return _Code;
      }
    }

    internal String _Description = null;
    public String Description {
      get {
        return _Description;
      }
    }
  }
}
