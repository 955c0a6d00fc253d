/*
 * Reports chain-validation progress: the kind and both RDNs are read-only, and Action is the only
 * value a handler can change.
 */
namespace nsoftware.SecureBlackbox
{
using System;

public class JAdESSignerChainValidationProgressEventArgs: EventArgs
{
  internal string Charset;
  
  internal String _EventKind; // readonly
  internal String _CertRDN; // readonly
  internal String _CACertRDN; // readonly
  internal int _Action;
  public String EventKind
  {
    get { return _EventKind; }
  }
  public String CertRDN
  {
    get { return _CertRDN; }
  }
  public String CACertRDN
  {
    get { return _CACertRDN; }
  }
  public int Action
  {
    get { return _Action; }
    set { _Action = value; }
  }

  /// <summary>
  /// Action starts at 0 until assembly code or a handler sets it.
  /// </summary>
  public JAdESSignerChainValidationProgressEventArgs()
  {
  }

}
}
