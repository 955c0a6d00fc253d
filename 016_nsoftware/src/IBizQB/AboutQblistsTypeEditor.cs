/*
 * Supplies a modal design-time editor for a property. Under Mono it starts a process on a fixed
 * address and shows nothing. Otherwise it fetches a string through core.ibq42ba and shows it in a
 * core.ibq42f9 dialog. Either way the edited value comes back as an empty string.
 */
using System;
using System.Web;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Diagnostics;

namespace nsoftware.IBizQB {
    [System.Runtime.InteropServices.ComVisibleAttribute(false)]
    public class AboutQblistsTypeEditor : UITypeEditor {

        public override object EditValue(System.ComponentModel.ITypeDescriptorContext context, System.IServiceProvider provider, object value) {
            int rc = 0;
            String result = null;
          
           // Type.GetType finds this type only on the Mono runtime, so this branch skips the
           // dialog there.
           if (Type.GetType("Mono.Runtime") != null) {
              Process.Start("http://www.componentvendor.example/?about-BB-mono");
              return "";
           }
            
           // Any exception is swallowed: result stays null and rc keeps whatever it held at that
           // point.
           try {
              result = core.ibq42ba.a(93, null, ref rc, ref result, false);
           }
           catch (Exception) {}
           // A nonzero rc replaces result with the string returned for that code.
           if (rc != 0) { 
              result = core.ibq42ba.a(rc);
           }


           core.ibq42f9 wnd = new core.ibq42f9(result);
           wnd.ShowDialog();
            
           return "";
        }
        
        public override UITypeEditorEditStyle GetEditStyle(System.ComponentModel.ITypeDescriptorContext context) {
            // The modal (ellipsis) style is offered only when an instance is being edited;
            // otherwise the base style applies.
            if (context != null && context.Instance != null) {
			    return UITypeEditorEditStyle.Modal;
            } else {
                return base.GetEditStyle(context);
            }
        }
    }
}
