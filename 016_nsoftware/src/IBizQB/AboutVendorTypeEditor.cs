/*
 * Shows vendor information from a design-time property editor. On Mono it opens a web page and
 * skips the dialog. Otherwise it asks core for an info string, swaps in a status-based message if
 * the call reports failure, and shows the result in a modal dialog.
 */
namespace nsoftware.IBizQB {
  using System;
  using System.ComponentModel;
  using System.Diagnostics;
  using System.Windows.Forms;
  using System.Drawing.Design;
  using System.Runtime.InteropServices;
  using core;

  [ComVisible(false)]
  public class AboutVendorTypeEditor : UITypeEditor {

    public override System.Object EditValue(ITypeDescriptorContext context, IServiceProvider provider, System.Object value) {
      int status = 0;
      string info = null;
      if (Type.GetType("Mono.Runtime") != null) {
        Process.Start("http://www.vendor.example/?about-BB-mono");
        return "";
      }
      try {
        info = nsoftware.core.ibq42ba.a(40, null, ref status, ref info, false);
      }
      catch (Exception) {}
      // Exceptions from the call are swallowed, so only a non-zero status selects the fallback
      // message.
      if (status != 0) {
        info = nsoftware.core.ibq42ba.a(status);
      }
      ibq42f9 rec = new ibq42f9(info);
      rec.ShowDialog();
      return "";
    }

    public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context) {
      // A modal style needs a real target instance, so without one the base style applies.
      if (context != null && context.Instance != null) {
        return UITypeEditorEditStyle.Modal;
      }
      return base.GetEditStyle(context);
    }

  }

}
