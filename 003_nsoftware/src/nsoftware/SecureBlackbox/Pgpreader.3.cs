using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
namespace nsoftware.SecureBlackbox{
/// <summary>
/// Carries an intercepted internal operation to a handler; only Charset can be written back, and
/// every other member is read-only for the handler.
/// </summary>
public class PgpreaderSupercoreInterceptEventArgs : EventArgs {

  /// <summary>
  /// Pairs with Id; several operations may run at once, so handlers should key per-operation state
  /// on this value rather than on event order.
  /// </summary>
  internal int _opId;
  /// <summary>
  /// The id of the operation that generated the event.
  /// 
  ///  This uniquely identifies the operation that generated the event. It can be used to 
  ///  discriminate between several simultaneous operations.
  ///  
  /// 
  /// </summary>
  public int OpId {
    get {
      return _opId;
    }
  }

  internal string _id = null;
  /// <summary>
  /// Operation name for which an event was generated.
  /// 
  /// 
  /// </summary>
  public string Id {
    get {
      return _id;
    }
  }

  internal object _obj = null;
  /// <summary>
  /// An object which was fed into the currently intercepted operation.
  /// 
  ///  This field holds the instance of the object which is being fed into the intercepted operation.
  ///  
  /// 
  /// </summary>
  public object Obj {
    get {
      return _obj;
    }
  }

  /// <summary>
  /// Unlike the other event args, this charset is public and writable: a handler may change it
  /// during the event to alter how string data in this intercepted operation is encoded and
  /// decoded.
  /// </summary>
  internal string _charset = null;
  /// <summary>
  /// Character set to use to encode String objects.
  /// 
  ///  When input or output data are represented by a String object, this property 
  ///  provides the in-event hint for Supercore on how to encode and decode this data.  
  ///  Possible values are:
  /// 
  ///  <ul>
  ///  <li> <b>auto</b> - an automatic mode, discriminate between a 8-bit string and a Unicode string 
  ///  and encode/decode accordingly. This is the default value. This mode implies that any string whose 
  ///  contents go beyond the 8-bit range and thus require wide encoding, will be encoded using
  ///  <i>unicode</i> character set. In all other cases, <i>iso-latin-1</i> will be used. <br/></li>
  ///  <li> <b>native</b> - Raw strings, suitable for keeping content of any kind without applying any encoding. No 
  ///  encoding or decoding will be applied with this option. <br/></li>
  ///  <li> <b>unicode</b> - Unicode, or UTF-16 LE <br/></li>
  ///  </ul>
  /// 
  ///  Plus all commonly used character sets such as "iso-latin-1", "ks_c_5601-1987",
  ///  "big5", and others.
  /// 
  /// 
  /// </summary>
  public string Charset {
    get {
      return _charset;
    }
    set {
      _charset = value;
    }
  }
  
};

public class PgpreaderEncryptionInfoEventArgs : EventArgs {

  /// <summary>
  /// Internal charset hint, set alongside the event's values; it is not exposed to handlers, unlike
  /// the settable Charset on the intercept event args.
  /// </summary>
  internal string Charset = null;

  /// <summary>
  /// A "|"-separated list with one ID per possible encryption key, e.g. two candidate keys give
  /// "ID1|ID2"; an empty string means no ID could be stated, so split on "|" and expect zero-length
  /// input.
  /// </summary>
  internal string _KeyIDs = null;
  /// <summary>
  /// Key identifiers.
  /// 
  ///  This parameter provides possible IDs of the encryption keys: one ID per 
  ///  one possible encryption key; multiple IDs are to be separated by |
  ///  
  ///  In case no ID can be stated, an empty string will be provided here.
  ///  
  /// 
  /// </summary>
  public string KeyIDs {
    get {
      return _KeyIDs;
    }
  }

  internal bool _IntegrityProtected = false;
  /// <summary>
  /// Says whether integrity protection is in use.
  /// 
  /// </summary>
  public bool IntegrityProtected {
    get {
      return _IntegrityProtected;
    }
  }

  internal bool _PassphraseUsed = false;
  /// <summary>
  /// Says whether a passphrase was used during encryption.
  /// 
  /// </summary>
  public bool PassphraseUsed {
    get {
      return _PassphraseUsed;
    }
  }
  
};

public class PgpreaderErrorEventArgs : EventArgs {

  internal string Charset = null;

  internal int _ErrorCode = 0;
  /// <summary>
  /// The error code.
  /// 
  /// </summary>
  public int ErrorCode {
    get {
      return _ErrorCode;
    }
  }

  internal string _Description = null;
  /// <summary>
  /// The Error description.
  /// 
  /// </summary>
  public string Description {
    get {
      return _Description;
    }
  }
  
};

public class PgpreaderExternalDecryptEventArgs : EventArgs {

  internal string Charset = null;

  /// <summary>
  /// A string, unlike the int OpId on the intercept event, so it can tie this call to other
  /// background and foreground operations that use the same global identifier.
  /// </summary>
  internal string _OperationId = null;
  /// <summary>
  /// An ID of this operation.
  /// 
  ///  Being a global operation identifier, it can be used to associate this call to 
  ///  other, background and foreground operations.
  /// 
  /// </summary>
  public string OperationId {
    get {
      return _OperationId;
    }
  }

  internal string _Algorithm = null;
  /// <summary>
  /// An encryption algorithm to invoke.
  /// 
  ///  This value directly reflects the ID of the respective encryption algorithm 
  ///  to use.
  /// 
  /// </summary>
  public string Algorithm {
    get {
      return _Algorithm;
    }
  }

  internal string _Pars = null;
  /// <summary>
  /// Encryption settings.
  /// 
  /// </summary>
  public string Pars {
    get {
      return _Pars;
    }
  }

  /// <summary>
  /// EncryptedData and Data are strings rather than byte arrays, so binary content travels in
  /// whatever string form the component chooses; keep the same form when writing Data back.
  /// </summary>
  internal string _EncryptedData = null;
  /// <summary>
  /// The data that needs to be decrypted.
  /// 
  /// </summary>
  public string EncryptedData {
    get {
      return _EncryptedData;
    }
  }

  /// <summary>
  /// Starts null; this is the only output of the external decryption step, so a handler that never
  /// assigns it hands back no plaintext.
  /// </summary>
  internal string _Data = null;
  /// <summary>
  /// <i>Output:</i> The handler should report the decrypted data in this 
  ///  parameter.
  /// 
  /// 
  /// </summary>
  public string Data {
    get {
      return _Data;
    }
    set {
      _Data = value;
    }
  }
  
};

public class PgpreaderFileExtractionFinishEventArgs : EventArgs {

  internal string Charset = null;

  internal string _Filename = null;
  /// <summary>
  /// The file which has just been extracted from the package.
  /// 
  /// 
  /// </summary>
  public string Filename {
    get {
      return _Filename;
    }
  }

  internal string _Timestamp = null;
  /// <summary>
  /// The timestamp in the archived file's metadata.
  /// 
  /// </summary>
  public string Timestamp {
    get {
      return _Timestamp;
    }
  }
  
};

public class PgpreaderFileExtractionStartEventArgs : EventArgs {

  internal string Charset = null;

  internal string _Filename = null;
  /// <summary>
  /// The file which is in the process of extraction.
  /// 
  /// </summary>
  public string Filename {
    get {
      return _Filename;
    }
  }

  internal string _Timestamp = null;
  /// <summary>
  /// The timestamp in the file's record.
  /// 
  /// </summary>
  public string Timestamp {
    get {
      return _Timestamp;
    }
  }

  /// <summary>
  /// Starts false on each new instance, so a file is extracted unless the handler sets Skip to true
  /// during this event.
  /// </summary>
  internal bool _Skip = false;
  /// <summary>
  /// <i>Input/Output:</i> Controls skipping of this file.
  /// 
  ///  <i>Note:</i> To skip the file, you should set this parameter to true; 
  ///  to extract it, set to false.
  ///  
  /// 
  /// </summary>
  public bool Skip {
    get {
      return _Skip;
    }
    set {
      _Skip = value;
    }
  }
  
};

/// <summary>
/// Raised per key that needs a secret; a handler answers through Passphrase or declines through
/// Skip.
/// </summary>
public class PgpreaderKeyPassphraseNeededEventArgs : EventArgs {

  internal string Charset = null;

  internal string _KeyID = null;
  /// <summary>
  /// The key ID.
  /// 
  ///  This parameter provides the ID of the key for which a passphrase 
  ///  is required.
  /// 
  /// </summary>
  public string KeyID {
    get {
      return _KeyID;
    }
  }

  internal string _UserID = null;
  /// <summary>
  /// The key's User ID (in a short form).
  /// 
  /// </summary>
  public string UserID {
    get {
      return _UserID;
    }
  }

  internal bool _MainKey = false;
  /// <summary>
  /// Says whether the key is a main key of the keypair or a subordinated one.
  /// 
  /// </summary>
  public bool MainKey {
    get {
      return _MainKey;
    }
  }

  /// <summary>
  /// Starts null; this is the only channel back to the reader for this key's secret, so a handler
  /// that leaves it unset supplies no passphrase.
  /// </summary>
  internal string _Passphrase = null;
  /// <summary>
  /// <i>Input/Output:</i> The passphrase for this key.
  /// 
  ///  This parameter can be used to provide the passphrase to a certain key.
  /// 
  /// 
  /// 
  /// </summary>
  public string Passphrase {
    get {
      return _Passphrase;
    }
    set {
      _Passphrase = value;
    }
  }

  /// <summary>
  /// When a handler sets this to true, Passphrase is ignored, so setting both is pointless; it
  /// starts false on each new instance.
  /// </summary>
  internal bool _Skip = false;
  /// <summary>
  /// <i>Input/Output:</i> Setting this to true will make the module skip this key.
  /// 
  ///  <i>Note:</i> when <code>Skip</code> is true, the value of 
  ///  <code>Passphrase</code> is ignored.
  /// 
  /// </summary>
  public bool Skip {
    get {
      return _Skip;
    }
    set {
      _Skip = value;
    }
  }
  
};

public class PgpreaderMultipleFilesFoundEventArgs : EventArgs {

  internal string Charset = null;

  internal string _TarFilename = null;
  /// <summary>
  /// The name of the archive found.
  /// 
  ///  This parameter provides the name of the respective inner archive found within 
  ///  a PGP package.
  ///  
  /// 
  /// </summary>
  public string TarFilename {
    get {
      return _TarFilename;
    }
  }

  /// <summary>
  /// Starts false on each new instance, so an inner archive is not extracted unless the handler
  /// sets Proceed to true.
  /// </summary>
  internal bool _Proceed = false;
  /// <summary>
  /// <i>Input/Output:</i> Controls further extraction.
  /// 
  ///  This parameter should be used by the caller to decide whether the found archive 
  ///  should be extracted, or skipped. To tell the module to proceed, set this 
  ///  parameter to true.
  /// </summary>
  public bool Proceed {
    get {
      return _Proceed;
    }
    set {
      _Proceed = value;
    }
  }
  
};

public class PgpreaderNotificationEventArgs : EventArgs {

  internal string Charset = null;

  internal string _EventID = null;
  /// <summary>
  /// Type of notification.
  /// 
  /// </summary>
  public string EventID {
    get {
      return _EventID;
    }
  }

  internal string _EventParam = null;
  /// <summary>
  /// A parameter associated with the event.
  /// 
  /// </summary>
  public string EventParam {
    get {
      return _EventParam;
    }
  }
  
};

/// <summary>
/// Raised when a passphrase, not tied to a listed key, is needed; it has the same answer-or-skip
/// contract as the key passphrase event.
/// </summary>
public class PgpreaderPassphraseNeededEventArgs : EventArgs {

  internal string Charset = null;

  internal string _Passphrase = null;
  /// <summary>
  /// <i>Input/Output:</i> The passphrase to use during this operation.
  /// 
  /// 
  /// 
  /// 
  /// </summary>
  public string Passphrase {
    get {
      return _Passphrase;
    }
    set {
      _Passphrase = value;
    }
  }

  /// <summary>
  /// Same rule as the key passphrase event: a true Skip makes any value placed in Passphrase
  /// ignored.
  /// </summary>
  internal bool _Skip = false;
  /// <summary>
  /// <i>Input/Output:</i> Setting this to true will make the module skip this key.
  /// 
  ///  <i>Note:</i> when <code>skip</code> is true, the value of <code>passphrase</code> 
  ///  is ignored.
  /// 
  /// 
  /// </summary>
  public bool Skip {
    get {
      return _Skip;
    }
    set {
      _Skip = value;
    }
  }
  
};

public class PgpreaderProgressEventArgs : EventArgs {

  internal string Charset = null;

  /// <summary>
  /// Current is measured against Total; e.g. Current 250 of Total 1000 means a quarter done. Total
  /// may be 0 (its initial value), so guard any division by it.
  /// </summary>
  internal long _Current = 0;
  /// <summary>
  /// A current position of the operation's "progress needle".
  /// 
  /// </summary>
  public long Current {
    get {
      return _Current;
    }
  }

  internal long _Total = 0;
  /// <summary>
  /// An upper limit for the operation's progress indicator.
  /// 
  /// </summary>
  public long Total {
    get {
      return _Total;
    }
  }

  /// <summary>
  /// Starts false on each new instance; the operation runs on unless a handler sets Cancel to true
  /// during this event.
  /// </summary>
  internal bool _Cancel = false;
  /// <summary>
  /// <i>Input/Output:</i> Cancels this operation.
  /// 
  ///  This parameter allows the recipient of the event to decide at run-time whether 
  ///  the operation in question should be cancelled or not. To cancel the operation, 
  ///  set this parameter to true.
  /// 
  /// 
  /// </summary>
  public bool Cancel {
    get {
      return _Cancel;
    }
    set {
      _Cancel = value;
    }
  }
  
};

public class PgpreaderSignedEventArgs : EventArgs {

  internal string Charset = null;

  /// <summary>
  /// Also "|"-separated, one entry per signature, so a message with three signatures carries three
  /// IDs in this one string.
  /// </summary>
  internal string _KeyIDs = null;
  /// <summary>
  /// Key identifiers.
  /// 
  ///  Multiple signature IDs are separated by a vertical bar (|).
  /// 
  /// </summary>
  public string KeyIDs {
    get {
      return _KeyIDs;
    }
  }

  internal int _SignatureType = 0;
  /// <summary>
  /// Signature type.
  /// 
  /// </summary>
  public int SignatureType {
    get {
      return _SignatureType;
    }
  }
  
};

}
