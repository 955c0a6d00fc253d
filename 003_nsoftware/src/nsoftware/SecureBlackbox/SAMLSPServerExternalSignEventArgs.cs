/*
 * Supplies an external-sign request with its connection ID, operation ID, hash algorithm name,
 * parameter string and data. The handler returns its result by setting SignedData, the only
 * writable property.
 */
using System;
namespace nsoftware.SecureBlackbox{
  public class SAMLSPServerExternalSignEventArgs : EventArgs{
		internal string Charset;
    internal long _ConnectionID;
    internal string _OperationId;
    internal string _HashAlgorithm;
    internal string _Pars;
    internal string _Data;
    internal string _SignedData;

    public long ConnectionID{
      get { return _ConnectionID; }
    }

    public string OperationId{
      get { return _OperationId; }
    }

    public string HashAlgorithm{
      get { return _HashAlgorithm; }
    }

    public string Pars{
      get { return _Pars; }
    }

    public string Data{
      get { return _Data; }
    }

    public string SignedData{
      get { return _SignedData; }
      set { _SignedData = value; }
    }
  }
}
