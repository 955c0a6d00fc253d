/*
 * Empty COM-invisible type editor; all behavior comes from Core.TypeEditorBase.
 */
namespace nsoftware.SecureBlackbox
{
  [System.Runtime.InteropServices.ComVisible(false)]
  public class AboutPGPReaderTypeEditor : Core.TypeEditorBase
  {
  }
}
