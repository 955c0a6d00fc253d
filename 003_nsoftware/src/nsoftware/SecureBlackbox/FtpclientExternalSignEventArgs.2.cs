/*
 * Event data for an external signing request. The operation id, hash algorithm, parameters and
 * data are read-only strings, and SignedData is the one value a handler can write back.
 */
using System;

namespace nsoftware.SecureBlackbox
{
  public class FtpclientExternalSignEventArgs : EventArgs
  {
    internal String Charset = null;
    internal String _OperationId = null;
    public String OperationId
    {
      get { return _OperationId; }
    }
    internal String _HashAlgorithm = null;
    public String HashAlgorithm
    {
      get { return _HashAlgorithm; }
    }
    internal String _Pars = null;
    public String Pars
    {
      get { return _Pars; }
    }
    internal String _Data = null;
    public String Data
    {
      get { return _Data; }
    }
    /// <summary>
    /// Starts null and changes only when a handler assigns it.
    /// </summary>
    internal String _SignedData = null;
    public String SignedData
    {
      get { return _SignedData; }
      set { _SignedData = value; }
    }
  }
}
