/*
 * Carries an error code and its description to handlers; neither has a public setter, so only code
 * in this assembly sets them.
 */
namespace nsoftware.SecureBlackbox
{
using System;

public class JAdESSignerAsyncCompletedEventArgs: EventArgs
{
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

  public JAdESSignerAsyncCompletedEventArgs()
  {
  }

}
}
