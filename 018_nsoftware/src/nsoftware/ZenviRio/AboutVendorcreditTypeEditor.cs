/*
 * Design-time editor for a vendor credit value: EditValue passes 41 and its own arguments to the
 * base class's EditAboutValue.
 */
namespace nsoftware.ZenviRio {
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Runtime.InteropServices;

[ComVisibleAttribute(false)]
 public class AboutVendorcreditTypeEditor: App.Transactions.TypeEditorBase {
 public override System.Object EditValue(ITypeDescriptorContext context, IServiceProvider provider, Object value) {
   return base.EditAboutValue( 41, context, provider, value);
 }

}

}
