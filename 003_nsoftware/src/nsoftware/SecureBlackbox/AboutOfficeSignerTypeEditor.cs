/*
 * Declares a type editor that adds nothing to Core.TypeEditorBase beyond an empty public
 * constructor.
 */
namespace nsoftware.SecureBlackbox {
    #region AboutOfficeSignerTypeEditor
[System.Runtime.InteropServices.ComVisible(false)]
public class AboutOfficeSignerTypeEditor : Core.TypeEditorBase {
  public AboutOfficeSignerTypeEditor() 
  {
  }
}
    #endregion
} // nsoftware.SecureBlackbox
