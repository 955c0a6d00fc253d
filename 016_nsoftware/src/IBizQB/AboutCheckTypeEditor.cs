using System;
using System.ComponentModel;
using System.Drawing.Design;

using nsoftware.core;

namespace nsoftware.IBizQB{
  [System.Runtime.InteropServices.ComVisible(false)]
  public class AboutCheckTypeEditor : UITypeEditor{
    /// <summary>
    /// Shows the About dialog. It always returns an empty string, so the edited property never
    /// changes.
    /// </summary>
    public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value){
      int i = 0;

      //Mono runtime opens the website instead of showing the dialog
      if(System.Type.GetType("Mono.Runtime")!=null){
        System.Diagnostics.Process.Start("http://www.nsoftware.com/?about-BB-mono");
        return "";
      }

      String version = null;
      try{
        version = ibq42ba.a(32, null, ref i, ref version, false);
      } catch (Exception){}//empty catch is ok to use in .NET for silently failing on design-time only features.
      // A nonzero i after the lookup replaces whatever version text was read.
      if (i != 0) version = ibq42ba.a(i);
      new ibq42f9(version).ShowDialog();
      return "";
    }
    /// <summary>
    /// Modal (the "..." button) only when an instance is being edited.
    /// </summary>
    public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context){
      if (context != null && context.Instance != null){
        return UITypeEditorEditStyle.Modal;
      }

      return base.GetEditStyle(context);
    }
  }
}
