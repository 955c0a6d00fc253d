/*
 * Property-grid editor that, under Mono, opens a web page; elsewhere it shows a modal dialog whose
 * text is fetched with code 33. Each edit returns an empty string.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing.Design;
using nsoftware.core;

namespace nsoftware.IBizQB {
  [System.Runtime.InteropServices.ComVisible(false)]
  public class AboutCcchargeTypeEditor : UITypeEditor {
    public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value) {
      int errorCode = 0;
      string s1 = null;
      if (Type.GetType("Mono.Runtime") != null) {
        Process.Start("http://www.vendor.example/?about-BB-mono");
        return "";
      } else {
        try {
          s1 = ibq42ba.a(33, (Type) null, ref errorCode, ref s1, false);
        } catch (Exception ex) {
        }
        // Exceptions from the fetch are ignored, so the fallback text is used only when errorCode
        // is nonzero.
        if (errorCode != 0)
          s1 = ibq42ba.a(errorCode);
        new ibq42f9(s1).ShowDialog();
        return "";
      }
    }

    /// <summary>
    /// The editor is modal only when a real object instance is being edited.
    /// </summary>
    public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context) {
      if (context != null && context.Instance != null)
        return UITypeEditorEditStyle.Modal;
      return base.GetEditStyle(context);
    }
  }
}
