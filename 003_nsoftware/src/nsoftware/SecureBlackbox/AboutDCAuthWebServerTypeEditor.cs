/*
 * An otherwise empty subclass of TypeEditorBase, hidden from COM.
 */
using Core;
using System.Runtime.InteropServices;

namespace nsoftware.SecureBlackbox
{
  [ComVisible(false)]
  public class AboutDCAuthWebServerTypeEditor : TypeEditorBase
  {
    public AboutDCAuthWebServerTypeEditor()
    {
    }
  }
}
