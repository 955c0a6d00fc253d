/*
 * Shows a modal message dialog when a property is edited at design time and returns an empty
 * string in every case; under Mono it opens a web page instead of the dialog.
 */
using nsoftware.core.j2cs;
using System;
using System.ComponentModel;
using System.Diagnostics;
using nsoftware.core;
using System.Windows.Forms;
using System.Runtime;
using System.Runtime.InteropServices;
using System.Drawing.Design;

namespace nsoftware.IBizQB {
  [ComVisibleAttribute(false)] public class AboutInvoiceTypeEditor: UITypeEditor {
    public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value){
    int errorCode = 0;
    String errMsg = null;
    // Type.GetType finds Mono.Runtime only when running on Mono.
    if (Type.GetType("Mono.Runtime") != null) {
      Process.Start("http://www.nsoftware.example/?about-BB-mono");
      return "";
    }

    try {
      errMsg = ibq42ba.a(38, null, ref errorCode, ref errMsg, false);
    } catch (Exception) {}
    // A nonzero errorCode replaces the message, including when the call above threw before
    // returning one.
    if (errorCode != 0) errMsg = ibq42ba.a(errorCode);

    new ibq42f9(errMsg).ShowDialog();
    return "";
     }

    /// <summary>
    /// The modal editor is offered only when a component instance is being edited; otherwise the
    /// base style applies.
    /// </summary>
    public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context) {
      if (context != null && context.Instance != null) {
        return UITypeEditorEditStyle.Modal;
      }
      return base.GetEditStyle(context);
    }
  }
}
