/*
 * Reports a validated signature's index, entity label, certificate identifiers and an integer
 * ValidationResult. Everything is read-only except Cancel, which a handler can set. The byte-array
 * getters return the stored arrays directly.
 */
namespace nsoftware.SecureBlackbox {
  using System;

  public class XMLVerifierSignatureValidatedEventArgs : EventArgs {
    internal string Charset;

    internal int _Index;
    public int Index{
      get { return _Index; }
    }

    internal string _EntityLabel;
    public string EntityLabel{
      get { return _EntityLabel; }
    }

    internal string _IssuerRDN;
    public string IssuerRDN{
      get { return _IssuerRDN; }
    }

    internal byte[] _SerialNumber;
    public byte[] SerialNumber{
      get { return _SerialNumber; }
    }

    internal byte[] _SubjectKeyID;
    public byte[] SubjectKeyID{
      get { return _SubjectKeyID; }
    }

    /// <summary>
    /// ValidationResult is a plain int with no range check here, so any value assigned inside the
    /// assembly passes through.
    /// </summary>
    internal int _ValidationResult;
    public int ValidationResult{
      get { return _ValidationResult; }
    }

    internal bool _Cancel;
    public bool Cancel{
      get { return _Cancel; }
      set { _Cancel = value; }
    }

    public XMLVerifierSignatureValidatedEventArgs() {}
  }
}
