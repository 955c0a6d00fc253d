/*
 * Declares public support types for the SOAP verifier API: an empty designer type editor, the
 * verifier's exception type and one EventArgs class per verifier event. Each event-args class
 * keeps its data in internal fields, set only from within the assembly, and exposes them through
 * public getters. The few properties with setters are the values a handler can write back. Every
 * class stores a Charset, but only the intercept arguments make it public.
 */
namespace nsoftware.SecureBlackbox {
  using System;
  using System.ComponentModel;
  using System.ComponentModel.Design;
  using System.ComponentModel.Design.Serialization;
  using System.Drawing.Design;
  using System.Runtime.CompilerServices;
  using System.Runtime.InteropServices;

  using Core;

  [ComVisible(false)]
  public class AboutSOAPSignerTypeEditor : TypeEditorBase {
    public AboutSOAPSignerTypeEditor() {}
  }

  
  [Serializable]
  public class SecureBlackboxSOAPVerifierException : SecureBlackboxException {

    public SecureBlackboxSOAPVerifierException() : base() {}

    public SecureBlackboxSOAPVerifierException(String msg) : base(msg) {}

    public SecureBlackboxSOAPVerifierException(String msg, Exception e) : base(msg, e) {}

    /// <summary>
    /// These internal constructors turn the library's internal error types into this public
    /// exception through the base constructors, so code outside the assembly cannot build one from
    /// those types.
    /// </summary>
    internal SecureBlackboxSOAPVerifierException(SecureBlackboxErrorBase e) : base(e) {}

    internal SecureBlackboxSOAPVerifierException(Core.SecureBlackboxException2 e) : base(e) {}
  }

  public class SOAPVerifierSupercoreInterceptEventArgs : System.EventArgs {

    /// <summary>
    /// Charset is the only value here a handler can change; OpId, Id and Obj are read-only.
    /// </summary>
    internal string _charset;
    internal int _opId;
    internal string _id;
    internal object _obj;

    public int OpId {
      get { return _opId;}
    }

    public string Id {
      get { return _id;}
    }

    public object Obj {
      get { return _obj;}
    }

    public string Charset {
      get { return _charset;}
      set { _charset = value;}
    }
  }

  public class SOAPVerifierChainElementDownloadEventArgs : System.EventArgs {

    /// <summary>
    /// Charset here has no public accessor, unlike on the intercept arguments, and the same holds
    /// for every class below.
    /// </summary>
    internal String Charset;
    internal int _Kind;
    internal String _CertRDN;
    internal String _CACertRDN;
    internal String _Location;
    internal int _Action;

    public int Kind {
      get { return _Kind;}
    }

    public String CertRDN {
      get { return _CertRDN;}
    }

    public String CACertRDN {
      get { return _CACertRDN;}
    }

    public String Location {
      get { return _Location;}
    }

    public int Action {
      get { return _Action;}
      // Action is the one value a handler can change on this event; Kind, CertRDN, CACertRDN and
      // Location are read-only.
      set { _Action = value;}
    }

  }

  public class SOAPVerifierChainElementNeededEventArgs : System.EventArgs {

    internal String Charset;
    internal int _Kind;
    internal String _CertRDN;
    internal String _CACertRDN;

    public int Kind {
      get { return _Kind;}
    }

    public String CertRDN {
      get { return _CertRDN;}
    }

    public String CACertRDN {
      get { return _CACertRDN;}
    }

  }

  public class SOAPVerifierChainElementStoreEventArgs : System.EventArgs {

    internal String Charset;
    internal int _Kind;
    internal byte[] _Body;
    internal string _URI;

    public int Kind {
      get { return _Kind;}
    }

    public byte[] Body {
      get { return _Body;}
    }

    public string URI {
      get { return _URI;}
      // URI can be written by a handler; Kind and Body cannot.
      set { _URI = value;}
    }
  }

  public class SOAPVerifierChainValidatedEventArgs : System.EventArgs {

    internal String Charset;
    internal int _Index;
    internal String _EntityLabel;
    internal String _SubjectRDN;
    internal int _ValidationResult;
    internal int _ValidationDetails;
    internal bool _Cancel;

    public int Index {
      get { return _Index;}
    }

    public String EntityLabel {
      get { return _EntityLabel;}
    }

    public String SubjectRDN {
      get { return _SubjectRDN;}
    }

    public int ValidationResult {
      get { return _ValidationResult;}
    }

    public int ValidationDetails {
      get { return _ValidationDetails;}
    }

    public bool Cancel {
      get { return _Cancel;}
      // Cancel is the only writable member; Index, EntityLabel, SubjectRDN and both validation
      // codes are read-only.
      set { _Cancel = value;}
    }

  }

  public class SOAPVerifierChainValidationProgressEventArgs : System.EventArgs {

    internal String Charset;
    internal String _EventKind;
    internal String _CertRDN;
    internal String _CACertRDN;
    internal int _Action;

    public String EventKind {
      get { return _EventKind;}
    }

    public String CertRDN {
      get { return _CertRDN;}
    }

    public String CACertRDN {
      get { return _CACertRDN;}
    }

    public int Action {
      get { return _Action;}
      // Action is writable; EventKind and both RDNs are read-only.
      set { _Action = value;}
    }

  }

  public class SOAPVerifierErrorEventArgs : System.EventArgs {

    internal String Charset;
    internal int _ErrorCode;
    internal String _Description;

    public int ErrorCode {
      get { return _ErrorCode;}
    }

    public String Description {
      get { return _Description;}
    }
  }

  public class SOAPVerifierMessageLoadedEventArgs : System.EventArgs {

    internal String Charset;
    internal bool _Cancel;

    public bool Cancel {
      get { return _Cancel;}
      // Cancel is the only member on this event, and a handler can set it.
      set { _Cancel = value;}
    }
  }

  public class SOAPVerifierNotificationEventArgs : System.EventArgs {

    internal String Charset;
    internal String _EventID;
    internal String _EventParam;

    public String EventID {
      get { return _EventID;}
    }

    public String EventParam {
      get { return _EventParam;}
    }

  }

  public class SOAPVerifierReferenceValidatedEventArgs : System.EventArgs {

    internal String Charset;
    internal int _ReferenceIndex;
    internal String _ID;
    internal String _URI;
    internal String _RefType;
    internal bool _DigestValid;

    public int ReferenceIndex {
      get { return _ReferenceIndex;}
    }

    public String ID {
      get { return _ID;}
    }

    public String URI {
      get { return _URI;}
    }

    public String RefType {
      get { return _RefType;}
    }

    public bool DigestValid {
      get { return _DigestValid;}
    }
  }

  public class SOAPVerifierResolveReferenceEventArgs : System.EventArgs {

    internal String Charset;
    internal int _ReferenceIndex;
    internal String _URI;

    public int ReferenceIndex {
      get { return _ReferenceIndex;}
    }

    public String URI {
      get { return _URI;}
    }
  }

}
