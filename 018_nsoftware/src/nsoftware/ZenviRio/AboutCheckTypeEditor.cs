/*
 * Design-time type editor: EditValue passes its context, provider and value, along with the
 * constant 32, to the inherited p and returns whatever p gives back.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Runtime.InteropServices;
using System.Windows.Forms;

using App.Transactions;
  

namespace nsoftware.ZenviRio {
[ComVisible(false)]
public class AboutCheckTypeEditor : TypeEditorBase {
  public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, Object value) {
    return p(32, context, provider, value);
  }
}
}
