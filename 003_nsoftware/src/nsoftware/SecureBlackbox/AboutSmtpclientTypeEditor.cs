/*
 * Gives an About property a design-time editor by handing each edit request to the shared base
 * editor, along with this editor's fixed code.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms.Design;
 
namespace nsoftware.SecureBlackbox {

[System.Runtime.InteropServices.ComVisibleAttribute(false)]
///<summary>The preferred way to specify the About property in design mode.</summary>
public class AboutSmtpclientTypeEditor : AboutTypeEditorBase  {

 
  public override object EditValue(ITypeDescriptorContext context,
                                                  IServiceProvider provider,
                                                  object value)
  {
    // Context, provider and value pass through unchanged; the base overload works out and returns
    // the result.
    return base.EditValue( 302, context, provider, value);
  }
 
}

}
