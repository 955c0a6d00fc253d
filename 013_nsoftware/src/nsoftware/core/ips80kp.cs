/*
 * Builds a query string from a product code, an index letter, a node value and a serial, opens it
 * through the shell, and returns a fixed display string. It also serves as a property-grid type
 * editor whose edit style is modal when an instance is being edited.
 */
namespace nsoftware.core {
using System;
using System.Diagnostics;




    [System.Runtime.InteropServices.ComVisible(false)]
  public class ips80kp : System.Drawing.Design.UITypeEditor {
    public object a(int productCode, System.ComponentModel.ITypeDescriptorContext context, IServiceProvider provider, object value) {
                int codeIndex = 0;
                string serial = null;
            // Any exception is swallowed, so serial may stay null and codeIndex stays 0.
            try {
                    serial = ips80im.a(productCode, null, ref codeIndex, ref serial, false);
            }
                catch (Exception) {
                }
                
                // The index becomes a capital letter, so 0 gives 'A' and 2 gives 65+2=67, 'C'.
                char codeChar = (char)(65 + codeIndex);
                String url = "http://www.productinfo.example/about/?prod=ISN8A";
                url = url + "&code=" + codeChar;
                url = url + "&bld=3575&nodeid=";
                url = url + ips80i0.a();
                url = url + "&sno=" + serial;
                // Passing a plain string lets the shell open it with its default handler.
                Process.Start(url);
                return "IP*Works! SSL V8 [Build 3575]";
        }

        public override System.Drawing.Design.UITypeEditorEditStyle GetEditStyle(System.ComponentModel.ITypeDescriptorContext context) {
            // Without a context or an instance, the base class decides the edit style.
            if (context == null || context.Instance == null) {
                return base.GetEditStyle(context);
            }

            return System.Drawing.Design.UITypeEditorEditStyle.Modal;


        }


    }

}
