/*
 * Supplies a modal property-grid editor that shows an about dialog built from a name looked up
 * through the core library, or, on Mono, opens a web page instead. Editing always sets the value
 * to an empty string.
 */
using System;
using System.Runtime.InteropServices;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms.Design;
using System.Diagnostics;
using nsoftware.core;

namespace nsoftware.IBizQB {
  [ComVisible(false)]
  public class AboutEmployeeTypeEditor : UITypeEditor {
    public override Object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value) {
      int rc = 0;
      string name = null;

      if (Type.GetType("Mono.Runtime") != null) {
        System.Diagnostics.Process.Start("http://www.vendor.example/?about-BB-mono");
      } else {
        try {
          name = nsoftware.core.ibq42ba.a(37, null, ref rc, ref name, false);
        } catch (Exception) {
            // not available.
        }

        // If the lookup left a nonzero code in rc, name is rebuilt from that code. An exception
        // leaves rc at 0, so the dialog then gets a null name.
        if (rc != 0) {
          name = nsoftware.core.ibq42ba.a(rc);
        }

        new nsoftware.core.ibq42f9(name).ShowDialog();
      }

      return "";
    }

    public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context) {
      if (context != null && context.Instance != null) {
        return UITypeEditorEditStyle.Modal;
      }

      return base.GetEditStyle(context);
    }
  }
}
