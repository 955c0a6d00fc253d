/*
 * Gives handlers the URI and content type of a needed object, both read-only. Base64 is the only
 * flag a handler can set, and it starts false.
 */
namespace nsoftware.SecureBlackbox
{
using System;

public class JAdESSignerObjectNeededEventArgs: EventArgs
{
  internal string Charset;
  
  internal String _URI; // readonly
  internal String _ContentType; // readonly
  internal bool _Base64;
  public String URI
  {
    get { return _URI; }
  }
  public String ContentType
  {
    get { return _ContentType; }
  }
  public bool Base64
  {
    get { return _Base64; }
    set { _Base64 = value; }
  }

  public JAdESSignerObjectNeededEventArgs()
  {
  }

}
}
