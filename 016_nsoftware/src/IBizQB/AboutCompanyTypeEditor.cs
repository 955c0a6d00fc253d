using System;
using System.ComponentModel;
using System.Drawing.Design;

using nsoftware.core;


namespace nsoftware.IBizQB{
/*
 * This class is used by the control to display the "About" dialog.
 */
[System.Runtime.InteropServices.ComVisible(false)]
public class AboutCompanyTypeEditor : UITypeEditor
{
    /// <summary>
    /// Shows the About dialog. It always returns an empty string, so the About property is never
    /// changed by editing.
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
        version = ibq42ba.a(91, null, ref i, ref version, false);
      } catch (Exception){}//empty catch is ok to use in .NET for silently failing on design-time only features.
      // A nonzero i after the lookup replaces whatever version text was read.
      if (i != 0) version = ibq42ba.a(i);
      new ibq42f9(version).ShowDialog();
      return "";
    }
    /// <summary>
    /// Modal (the "..." button) only when an instance is being edited; otherwise the base style
    /// applies.
    /// </summary>
    public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context){
      if (context != null && context.Instance != null){
        return UITypeEditorEditStyle.Modal;
      }

      return base.GetEditStyle(context);
    }
}
}
