/*
 * Hands an external-signing request to a handler. Operation ID, hash algorithm, parameters and
 * data are read-only, and the handler writes its result into SignedData.
 */
namespace nsoftware.SecureBlackbox
{
using System;

public class JAdESSignerExternalSignEventArgs: EventArgs
{
  internal string Charset;
  
  internal String _OperationId; // readonly
  internal String _HashAlgorithm; // readonly
  internal String _Pars; // readonly
  internal String _Data; // readonly
  /// <summary>
  /// Stays null until set, as the constructor leaves it unset.
  /// </summary>
  internal String _SignedData;
  public String OperationId
  {
    get { return _OperationId; }
  }
  public String HashAlgorithm
  {
    get { return _HashAlgorithm; }
  }
  public String Pars
  {
    get { return _Pars; }
  }
  public String Data
  {
    get { return _Data; }
  }
  public String SignedData
  {
    get { return _SignedData; }
    set { _SignedData = value; }
  }

  public JAdESSignerExternalSignEventArgs()
  {
  }

}
}
