/*
 * Supplies a license provider and a design-time type editor for the Oftpserver component, plus a
 * set of event-argument classes for Pop events. At runtime the provider first looks for a license
 * key saved in the LicenseContext. If it finds one, it builds the license from the key's bytes and
 * copies the key onto the component instance. If it finds none, it asks ibe160C.n.E for a key and
 * saves that key back into the context. Each event-argument class exposes public getters over
 * internal fields that the raising code fills in, plus an internal Charset that is used when a
 * byte array is read as a string.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Permissions;
using System.Drawing.Design;

namespace nsoftware.InEDI {
  #region OftpserverExtraValues
  internal sealed class OftpserverExtraValues: LicenseProvider {
    public override License GetLicense(LicenseContext context, Type type, Object instance, Boolean allowExceptions) {
       
       Int32 licenseFlags = 0;
       ibe160C.Y license = null;
       String licenseKey;

       Oftpserver component = null;

       // A null context yields no license at all, rather than the fallback object returned at the
       // end.
       if (context == null) {
         return null;
       }
       if (context != null)  {
         if (context.UsageMode == LicenseUsageMode.Runtime) {
           licenseKey = null;
           try {
             // A SecurityException leaves licenseKey null, so control falls through to the key
             // lookup below.
             licenseKey = context.GetSavedLicenseKey(type, null);
           } catch(SecurityException) {}
           if (licenseKey != null) {
             license = new ibe160C.Y(System.Text.Encoding.Default.GetBytes(licenseKey + '\u0000'));
             // instance must be an Oftpserver here, or the cast throws.
             component = (Oftpserver)instance;
             component.RuntimeLicense = licenseKey;
           }
           // This only returns a license when a saved runtime key was found; design-time requests
           // skip this block entirely.
           if (license != null) {
             return license;
           }
         }
         if (license == null) {
           licenseKey = null;
           try {
                    // Any exception from the lookup is swallowed, and nothing is saved when that
                    // happens.
                    licenseKey = ibe160C.n.E(87, type, ref licenseFlags);
           } catch(Exception) {}
           if (licenseKey != null) {
             context.SetSavedLicenseKey(type, licenseKey);
           }
         }
       }
       return new ibe160C.Y(null);
     }
  }

  #endregion
  
  #region AboutOftpserverTypeEditor
  [ComVisible(false)]
  public class AboutOftpserverTypeEditor: ibe160C.I {
    
    public override Object EditValue(ITypeDescriptorContext context, IServiceProvider provider, Object value) {
      // Passes 87 to the base editor, the same number the license lookup passes to ibe160C.n.E.
      return be(87, context, provider, value);
    }
  }
  #endregion

  #region PopConnectionStatusEventArgs

  /// <summary>
  /// As in the other event-argument classes, callers can only read the underscore fields, which are
  /// written from inside the assembly.
  /// </summary>
  public class PopConnectionStatusEventArgs : EventArgs {

    internal String Charset = null;

    public String ConnectionEvent { get { return _ConnectionEvent; } }
    internal String _ConnectionEvent = null;

    public Int32 StatusCode { get { return _StatusCode; } }
    internal Int32 _StatusCode = 0;

    public String Description { get { return _Description; } }
    internal String _Description = null;

  }

  #endregion

  #region PopEndTransferEventArgs

  public class PopEndTransferEventArgs : EventArgs {

    internal String Charset = null;

    public Int32 Direction { get { return _Direction; } }
    internal Int32 _Direction = 0;

  }

  #endregion

  #region PopErrorEventArgs

  public class PopErrorEventArgs : EventArgs {

    internal String Charset = null;

    public Int32 ErrorCode { get { return _ErrorCode; } }
    internal Int32 _ErrorCode = 0;

    public String Description { get { return _Description; } }
    internal String _Description = null;

  }

  #endregion

  #region PopHeaderEventArgs

  public class PopHeaderEventArgs : EventArgs {

    internal String Charset = null;

    public String Field { get { return _Field; } }
    internal String _Field = null;

    public String Value { get { return _Value; } }
    internal String _Value = null;

  }

  #endregion

  #region PopMessageListEventArgs

  public class PopMessageListEventArgs : EventArgs {

    internal String Charset = null;

    public Int32 MessageNumber { get { return _MessageNumber; } }
    internal Int32 _MessageNumber = 0;

    public String MessageUID { get { return _MessageUID; } }
    internal String _MessageUID = null;

    public Int32 MessageSize { get { return _MessageSize; } }
    internal Int32 _MessageSize = 0;

  }

  #endregion

  #region PopPITrailEventArgs

  public class PopPITrailEventArgs : EventArgs {

    internal String Charset = null;

    public Int32 Direction { get { return _Direction; } }
    internal Int32 _Direction = 0;

    public String Message { get { return _Message; } }
    internal String _Message = null;

  }

  #endregion

  #region PopSSLServerAuthenticationEventArgs

  public class PopSSLServerAuthenticationEventArgs : EventArgs {

    internal String Charset = null;

    public Byte[] CertEncodedB { get { return _CertEncodedB; } }
    internal Byte[] _CertEncodedB = null;
    /// <summary>
    /// Computed on every read by passing the raw bytes and Charset to ibe160C.Kb.U, so CertEncodedB
    /// stays the stored form.
    /// </summary>
    public String CertEncoded { get { return ibe160C.Kb.U(CertEncodedB, Charset); } }

    public String CertSubject { get { return _CertSubject; } }
    internal String _CertSubject = null;

    public String CertIssuer { get { return _CertIssuer; } }
    internal String _CertIssuer = null;

    public String Status { get { return _Status; } }
    internal String _Status = null;

    /// <summary>
    /// Accept is the only setter in these classes, so a handler can record its decision for the
    /// caller to read after the event returns; it defaults to false.
    /// </summary>
    public Boolean Accept { get { return _Accept; } set { _Accept = value; } }
    internal Boolean _Accept = false;

  }

  #endregion

  #region PopSSLStatusEventArgs

  public class PopSSLStatusEventArgs : EventArgs {

    internal String Charset = null;

    public String Message { get { return _Message; } }
    internal String _Message = null;

  }

  #endregion

  #region PopStartTransferEventArgs

  public class PopStartTransferEventArgs : EventArgs {

    internal String Charset = null;

    public Int32 Direction { get { return _Direction; } }
    internal Int32 _Direction = 0;

  }

  #endregion

  #region PopTransferEventArgs

  public class PopTransferEventArgs : EventArgs {

    internal String Charset = null;

    public Int32 Direction { get { return _Direction; } }
    internal Int32 _Direction = 0;

    /// <summary>
    /// This is Int64, so counts beyond Int32.MaxValue fit, while PercentDone stays Int32.
    /// </summary>
    public Int64 BytesTransferred { get { return _BytesTransferred; } }
    internal Int64 _BytesTransferred = 0;

    public Int32 PercentDone { get { return _PercentDone; } }
    internal Int32 _PercentDone = 0;

    public Byte[] TextB { get { return _TextB; } }
    internal Byte[] _TextB = null;
    /// <summary>
    /// Rebuilt from TextB and Charset on every access rather than cached.
    /// </summary>
    public String Text { get { return ibe160C.Kb.U(TextB, Charset); } }

    public Boolean EOL { get { return _EOL; } }
    internal Boolean _EOL = false;

  }

  #endregion
} //end namespace
