/*
 * Event data for an external signing request. The handler reads the read-only operation id, hash
 * algorithm, parameters and data, and writes its result into SignedData, the only settable
 * property.
 */
using System;
namespace nsoftware.SecureBlackbox {
  public class CertificatemanagerExternalSignEventArgs : EventArgs {
    internal string   Charset = null;
    public  string OperationId {
      get { return _OperationId; }
    }
    internal string  _OperationId = null;
    public  string HashAlgorithm {
      get { return _HashAlgorithm; }
    }
    internal string  _HashAlgorithm = null;
    public  string Pars {
      get { return _Pars; }
    }
    internal string  _Pars = null;
    public  string Data {
      get { return _Data; }
    }
    internal string  _Data = null;
    public  string SignedData {
      get { return _SignedData; }
      set { _SignedData = value; }
    }
    /// <summary>
    /// Stays null unless the handler assigns it.
    /// </summary>
    internal string  _SignedData = null;

    public CertificatemanagerExternalSignEventArgs() : base() {}

  }

}
