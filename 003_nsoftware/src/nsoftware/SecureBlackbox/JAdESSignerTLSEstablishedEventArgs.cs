/*
 * Reports an established TLS connection: host, version, cipher suite and connection ID are
 * read-only, and Abort is the only flag a handler can set.
 */
namespace nsoftware.SecureBlackbox
{
using System;

public class JAdESSignerTLSEstablishedEventArgs: EventArgs
{
  internal string Charset;
  
  internal String _Host; // readonly
  internal String _Version; // readonly
  internal String _Ciphersuite; // readonly
  /// <summary>
  /// ConnectionId returns this array itself rather than a copy.
  /// </summary>
  internal byte[] _ConnectionId; // readonly
  internal bool _Abort;
  public String Host
  {
    get { return _Host; }
  }
  public String Version
  {
    get { return _Version; }
  }
  public String Ciphersuite
  {
    get { return _Ciphersuite; }
  }
  public byte[] ConnectionId
  {
    get { return _ConnectionId; }
  }
  public bool Abort
  {
    get { return _Abort; }
    set { _Abort = value; }
  }

  public JAdESSignerTLSEstablishedEventArgs()
  {
  }

}
}
