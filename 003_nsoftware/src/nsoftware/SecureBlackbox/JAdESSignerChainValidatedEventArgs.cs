/*
 * Passes one chain-validation outcome to handlers. Index, entity label, subject RDN, result and
 * details are read-only, and Cancel is the only property a handler can write.
 */
namespace nsoftware.SecureBlackbox
{
using System;

public class JAdESSignerChainValidatedEventArgs: EventArgs
{
  /// <summary>
  /// Internal only; no public member exposes it.
  /// </summary>
  internal string Charset;
  
  internal int _Index;
  internal String _EntityLabel; // readonly
  internal String _SubjectRDN; // readonly
  internal int _ValidationResult; // readonly
  internal int _ValidationDetails; // readonly
  internal bool _Cancel;
  public int Index
  {
    get { return _Index; }
  }
  public String EntityLabel
  {
    get { return _EntityLabel; }
  }
  public String SubjectRDN
  {
    get { return _SubjectRDN; }
  }
  public int ValidationResult
  {
    get { return _ValidationResult; }
  }
  public int ValidationDetails
  {
    get { return _ValidationDetails; }
  }
  public bool Cancel
  {
    get { return _Cancel; }
    set { _Cancel = value; }
  }

  /// <summary>
  /// The constructor sets nothing, so Cancel starts false.
  /// </summary>
  public JAdESSignerChainValidatedEventArgs()
  {
  }

}
}
