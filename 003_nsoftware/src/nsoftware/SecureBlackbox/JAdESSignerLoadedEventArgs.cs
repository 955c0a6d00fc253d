/*
 * Carries a single Cancel flag that handlers may set; it starts false.
 */
namespace nsoftware.SecureBlackbox
{
using System;

public class JAdESSignerLoadedEventArgs: EventArgs
{
  internal string Charset;
  
  internal bool _Cancel;
  public bool Cancel
  {
    get { return _Cancel; }
    set { _Cancel = value; }
  }

  public JAdESSignerLoadedEventArgs()
  {
  }

}
}
