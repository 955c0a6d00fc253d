/*
 * Defines the objects that carry IMAP event data to handlers, a license provider that resolves a
 * runtime key for the Http control, and the IMAP exception type. Each event-args class exposes
 * public read-only properties over internal fields, so only code in this assembly fills them in
 * before raising an event. A few properties are settable so a handler can write a choice back. The
 * license provider either returns a license built from a saved key, or saves a key obtained from a
 * helper and returns a license built from null.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using FtpClient;
using System.Text;
namespace nsoftware.GardeLia{
  public class ImapErrorEventArgs : EventArgs{
    public int ErrorCode {get{ return _ErrorCode;} }
    public string Description {get{ return _Description;} }
    /// <summary>
    /// Charset stays null unless set inside the assembly. Of the classes here, only the certificate
    /// args read it, in CertEncoded.
    /// </summary>
    internal string Charset = null;
    internal int _ErrorCode;
    internal string _Description;
  }

  public class ImapConnectionStatusEventArgs : EventArgs{
    public string ConnectionEvent {get{ return _ConnectionEvent;} }
    public int StatusCode {get{ return _StatusCode;} }
    public string Description {get{ return _Description;} }
    internal string Charset = null;
    internal string _ConnectionEvent;
    internal int _StatusCode;
    internal string _Description;
  }

  public class ImapEndTransferEventArgs : EventArgs{
    public int Direction {get{ return _Direction;} }
    internal string Charset = null;
    internal int _Direction;
  }

  public class ImapHeaderEventArgs : EventArgs{
    public string Field {get{ return _Field;} }
    public string Value {get{ return _Value;} }
    internal string Charset = null;
    internal string _Field;
    internal string _Value;
  }

  public class ImapIdleInfoEventArgs : EventArgs{
    public string Message {get{ return _Message;} }
    /// <summary>
    /// Cancel and Accept are the only settable properties in this file, so a handler can write a
    /// value back into _Cancel. It starts as false.
    /// </summary>
    public bool Cancel {
      get{ return _Cancel;}
      set{ _Cancel = value;}
    }
    internal string Charset = null;
    internal string _Message;
    internal bool _Cancel;
  }

  public class ImapMailboxACLEventArgs : EventArgs{
    public string Mailbox {get{ return _Mailbox;} }
    public string User {get{ return _User;} }
    public string Rights {get{ return _Rights;} }
    internal string Charset = null;
    internal string _Mailbox;
    internal string _User;
    internal string _Rights;
  }

  public class ImapMailboxListEventArgs : EventArgs{
    public string Mailbox {get{ return _Mailbox;} }
    public string Separator {get{ return _Separator;} }
    public string Flags {get{ return _Flags;} }
    internal string Charset = null;
    internal string _Mailbox;
    internal string _Separator;
    internal string _Flags;
  }

  public class ImapMessageInfoEventArgs : EventArgs{
    public string MessageId {get{ return _MessageId;} }
    public string Subject {get{ return _Subject;} }
    public string MessageDate {get{ return _MessageDate;} }
    public string From {get{ return _From;} }
    public string Flags {get{ return _Flags;} }
    public long Size {get{ return _Size;} }
    internal string Charset = null;
    internal string _MessageId;
    internal string _Subject;
    internal string _MessageDate;
    internal string _From;
    internal string _Flags;
    internal long _Size;
  }

  public class ImapMessagePartEventArgs : EventArgs{
    public string PartId {get{ return _PartId;} }
    public long Size {get{ return _Size;} }
    public string ContentType {get{ return _ContentType;} }
    public string Filename {get{ return _Filename;} }
    public string ContentEncoding {get{ return _ContentEncoding;} }
    public string Parameters {get{ return _Parameters;} }
    public string MultipartMode {get{ return _MultipartMode;} }
    public string ContentId {get{ return _ContentId;} }
    public string ContentDisposition {get{ return _ContentDisposition;} }
    internal string Charset = null;
    internal string _PartId;
    internal long _Size;
    internal string _ContentType;
    internal string _Filename;
    internal string _ContentEncoding;
    internal string _Parameters;
    internal string _MultipartMode;
    internal string _ContentId;
    internal string _ContentDisposition;
  }

  public class ImapPITrailEventArgs : EventArgs{
    public int Direction {get{ return _Direction;} }
    public string Message {get{ return _Message;} }
    internal string Charset = null;
    internal int _Direction;
    internal string _Message;
  }

  public class ImapSSLServerAuthenticationEventArgs : EventArgs{
    
    /// <summary>
    /// Returns the stored array itself, not a copy, so a handler that changes its contents changes
    /// what any later reader of _CertEncodedB sees.
    /// </summary>
    public byte[] CertEncodedB {get{ return _CertEncodedB; } }
    /// <summary>
    /// Computed on every read by passing the raw bytes and Charset to StringConverter.F. Nothing is
    /// cached.
    /// </summary>
    public string CertEncoded {get{ return FtpClient.StringConverter.F(_CertEncodedB,Charset); } }
    public string CertSubject {get{ return _CertSubject; } }
    public string CertIssuer {get{ return _CertIssuer; } }
    public string Status {get{ return _Status; } }
    /// <summary>
    /// Accept starts as false, so the handler must set it explicitly.
    /// </summary>
    public bool Accept {
      get{ return _Accept; }
      set{ _Accept = value; }
    }
    internal string Charset = null;
    internal byte[] _CertEncodedB;
    internal string _CertSubject;
    internal string _CertIssuer;
    internal string _Status;
    internal bool _Accept;
  }

  public class ImapSSLStatusEventArgs : EventArgs{
    public string Message {get{ return _Message;} }
    internal string Charset = null;
    internal string _Message;
  }

  public class ImapStartTransferEventArgs : EventArgs{
    public int Direction {get{ return _Direction;} }
    internal string Charset = null;
    internal int _Direction;
  }

  public class ImapTransferEventArgs : EventArgs{
    public int Direction {get{ return _Direction;} }
    public long BytesTransferred {get{ return _BytesTransferred;} }
    public int PercentDone {get{ return _PercentDone;} }
    public string Text {get{ return _Text;} }
    internal string Charset = null;
    internal int _Direction;
    internal long _BytesTransferred;
    internal int _PercentDone;
    internal string _Text;
  }

  /// <summary>
  /// The license framework calls GetLicense with a LicenseContext. The method returns null only
  /// when that context is null.
  /// </summary>
  internal sealed class HttpExtraValues : LicenseProvider{
    public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions) {
      ProductLicense license = null;
      if (context != null) {
	if (context.UsageMode == LicenseUsageMode.Runtime) {
	  string licenseKey = null;
	  // A SecurityException is swallowed. licenseKey then stays null and control falls through to
	  // the helper path.
	  try {
            licenseKey = context.GetSavedLicenseKey(type, null);
	  }
	  catch (System.Security.SecurityException){}
	  if(licenseKey != null) {
            // The key plus a NUL terminator is turned into bytes with the process default
            // encoding. For example, "ABC" becomes the four bytes of "ABC\0", since ASCII
            // characters take one byte each.
            license = new ProductLicense(Encoding.Default.GetBytes(licenseKey + "\0"));
            // The cast throws InvalidCastException if instance is not an Http, so this provider
            // only works with that control type.
            Http control = (Http)instance;
            control.RuntimeLicense = licenseKey;
	  }
          if (license != null)
            return license;
	}

	// Reached in design-time mode, or in runtime mode when no saved key was found.
	if(license == null) {
	  string usageKey = null;
	  int expDate = 0;
	  try{
	    // Any exception from the helper is ignored. usageKey then stays null and nothing is saved.
	    usageKey = LicenseHelper2.d(18,type,ref expDate);
	  }
	  catch(Exception){}

	  // Storing the key in the context for this type lets a later runtime call find it through
	  // GetSavedLicenseKey.
	  if(usageKey != null) context.SetSavedLicenseKey(type, usageKey);   
	}

        // Every non-null context that did not return earlier gets a license built from null,
        // whether or not a key was saved.
        return new ProductLicense(null);
      }
      return null;
    }
  }

  [Serializable]
  public class GardeLiaImapException : GardeLiaException{
    public GardeLiaImapException(){ }
    public GardeLiaImapException(string msg) : base(msg){ }
    public GardeLiaImapException(string msg, Exception e) : base(msg,e){ }
    /// <summary>
    /// The protected constructor rebuilds the exception from serialized data, which [Serializable]
    /// types need.
    /// </summary>
    protected GardeLiaImapException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context){ }
    [System.Security.SecurityCritical]
    public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context){
      base.GetObjectData(info,context);
    }
    /// <summary>
    /// This internal constructor wraps an EngineException2, so only code in this assembly can raise
    /// this type from an engine error.
    /// </summary>
    internal GardeLiaImapException(EngineException2 e) : base(e){}
  }

}
