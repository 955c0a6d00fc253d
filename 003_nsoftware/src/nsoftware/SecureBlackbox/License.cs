/*
 * Two design-time property editors that each pass the edit to the base UITypeEditorBase overload
 * along with their own fixed integer, so the shared base handles the rest.
 */
using System;
using System.Runtime.InteropServices;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Windows.Forms;
using sbx220w;

namespace nsoftware.SecureBlackbox {
[ComVisible(false)]
public class AboutTspserverTypeEditor : UITypeEditorBase
{
/// <summary>
/// Forwards the context, provider and value unchanged with 913, and returns whatever the base
/// overload returns.
/// </summary>
public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
{
return this.EditValue(913, context, provider, value);
}
}


[ComVisible (false)]
public class AboutUsermanagerTypeEditor : UITypeEditorBase
{
///<summary> UITypeEditor implementation </summary>
public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
{
  // Same forwarding as the editor above, with 606; that is the number the Usermanager license
  // checks use.
  return this.EditValue(606, context, provider, value);
}
}
}
