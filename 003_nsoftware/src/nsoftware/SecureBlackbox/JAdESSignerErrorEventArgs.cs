/*
 * Passes an error code and its description to error handlers; neither has a public setter, so
 * handlers can only read them.
 */
namespace nsoftware.SecureBlackbox
{
using System;

public class JAdESSignerErrorEventArgs: EventArgs
{
  internal string Charset;
  
  internal int _ErrorCode; // readonly
  internal String _Description; // readonly
  public int ErrorCode
  {
    get { return _ErrorCode; }
  }
  public String Description
  {
    get { return _Description; }
  }

  public JAdESSignerErrorEventArgs()
  {
  }

}
}
