/*
 * A design-time property editor that builds a web address from a lookup result, opens it in the
 * default handler, and returns a fixed text as the edited value.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using System.Windows.Forms;
using System.Drawing.Design;
namespace nsoftware.core {
[System.Runtime.InteropServices.ComVisible(false)]
public class ips81p : UITypeEditor
{
    public object EditValue(int nNodeId,
    ITypeDescriptorContext context,
    System.IServiceProvider provider,
    object val) {
        int nExtLen = 0;
        string strIPSIdent = null;
        // If the lookup throws, the error is ignored, so nExtLen stays 0 and strIPSIdent stays
        // null, and the address is still built.
        try {
            strIPSIdent = ips81gj.a(nNodeId, null, ref nExtLen,
                ref strIPSIdent, false);
        } catch(Exception) { }
        // Turns the count into a letter, so 0 gives 'A' and 2 gives 'C'.
        char cExt = (char)((int)'A' + nExtLen);
        string url = "http://www.vendor.example/about/?prod=ISN8A" +
            "&code=" + cExt +
            "&bld=4315&nodeid=" + ips81f6.a() +
            "&sno=" + strIPSIdent;
        System.Diagnostics.Process.Start(url);
        return "IP*Works! SSL V8 [Build 4315]";
    }
    public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context) {
        // Offers a modal editor only when a context with an instance exists; otherwise the base
        // style is used.
        if (!(context == null || context.Instance == null)) {
            return UITypeEditorEditStyle.Modal;
        }
        return base.GetEditStyle(context);
    }
}
}
