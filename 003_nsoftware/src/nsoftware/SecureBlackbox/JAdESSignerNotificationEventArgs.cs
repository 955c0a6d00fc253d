/*
 * Delivers a notification as an event ID and a parameter string, both read-only to handlers and
 * set only inside the assembly.
 */
namespace nsoftware.SecureBlackbox
{
using System;

public class JAdESSignerNotificationEventArgs: EventArgs
{
  internal string Charset;
  
  internal String _EventID; // readonly
  internal String _EventParam; // readonly
  public String EventID
  {
    get { return _EventID; }
  }
  public String EventParam
  {
    get { return _EventParam; }
  }

  public JAdESSignerNotificationEventArgs()
  {
  }

}
}
