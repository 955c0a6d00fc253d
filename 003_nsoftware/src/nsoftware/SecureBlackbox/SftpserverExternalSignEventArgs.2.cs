/*
 * Carries one signing request to OnExternalSign handlers. FireExternalSign fills the underscore
 * fields directly, so the mask starts all false. Only writes through the properties flag slots 0
 * to 4, in declaration order. Of these values, only SignedData is copied back to the engine;
 * changes to the other properties stay in this object.
 */
using System;

namespace nsoftware.SecureBlackbox {
  public class SftpserverExternalSignEventArgs : EventArgs {

  public string _OperationId;
  public string OperationId
  {
    get { return _OperationId; }
    set { _modifiedMask[ 0] = true; _OperationId = value; }
  }

  public string _HashAlgorithm;
  public string HashAlgorithm
  {
    get { return _HashAlgorithm; }
    set { _modifiedMask[ 1] = true; _HashAlgorithm = value; }
  }

  public string _Pars;
  public string Pars
  {
    get { return _Pars; }
    set { _modifiedMask[ 2] = true; _Pars = value; }
  }

  public string _Data;
  public string Data
  {
    get { return _Data; }
    set { _modifiedMask[ 3] = true; _Data = value; }
  }

  public string _SignedData;
  public string SignedData
  {
    get { return _SignedData; }
    set { _modifiedMask[ 4] = true; _SignedData = value; }
  }

  public string Charset;
  public long _ConnectionID;

  private bool[] _modifiedMask = new bool[5];
  }

}
