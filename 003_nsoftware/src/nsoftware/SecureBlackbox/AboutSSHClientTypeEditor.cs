/*
 * Type editor hidden from COM that adds nothing to TypeEditorBase.
 */
namespace nsoftware.SecureBlackbox;

using Core;

[System.Runtime.InteropServices.ComVisibleAttribute(false)]
public class AboutSSHClientTypeEditor: TypeEditorBase
{
  public AboutSSHClientTypeEditor() : base() 
  {
  }
}
