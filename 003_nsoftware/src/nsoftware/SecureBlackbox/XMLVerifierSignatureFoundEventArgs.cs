/*
 * Describes a found signature by index, entity label and certificate identifiers (issuer RDN,
 * serial number, subject key ID), plus a CertFound flag. The identifiers are read-only.
 */
namespace nsoftware.SecureBlackbox {
  using System;

  public class XMLVerifierSignatureFoundEventArgs : EventArgs {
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

    /// <summary>
    /// Getters return the stored arrays themselves, not copies, so changing a returned array
    /// changes the data this object holds.
    /// </summary>
    internal byte[] _SerialNumber;
    public byte[] SerialNumber{
      get { return _SerialNumber; }
    }

    internal byte[] _SubjectKeyID;
    public byte[] SubjectKeyID{
      get { return _SubjectKeyID; }
    }

    internal bool _CertFound;
    public bool CertFound{
      get { return _CertFound; }
    }

    /// <summary>
    /// ValidateSignature and ValidateChain are the only writable properties. A handler sets them
    /// and leaves the rest untouched.
    /// </summary>
    internal bool _ValidateSignature;
    public bool ValidateSignature{
      get { return _ValidateSignature; }
      set { _ValidateSignature = value; }
    }

    internal bool _ValidateChain;
    public bool ValidateChain{
      get { return _ValidateChain; }
      set { _ValidateChain = value; }
    }

    public XMLVerifierSignatureFoundEventArgs() {}
  }
}
