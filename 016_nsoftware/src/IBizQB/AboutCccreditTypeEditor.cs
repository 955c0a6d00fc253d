/*
 * Serves as a design-time property editor. On Mono it opens a web page; elsewhere it fetches text
 * through ibq42ba.a and shows it in a modal ibq42f9 form. Editing always yields an empty string.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using nsoftware.core.j2cs;
using System.Runtime.InteropServices;
namespace nsoftware.IBizQB {
[ComVisible(false)]
public class AboutCccreditTypeEditor : UITypeEditor {
public override Object EditValue(ITypeDescriptorContext context, IServiceProvider provider, Object value) {
int dummyAssembly = 0;
String aboutInfo = null;

Type runningAssembly = Type.GetType("Mono.Runtime");
if (runningAssembly != null) {
System.Diagnostics.Process.Start("http://www.vendor.example/?about-BB-mono");
return "";
}
if (runningAssembly == null) {
try {
aboutInfo = nsoftware.core.ibq42ba.a(34, null, ref dummyAssembly, ref aboutInfo, false);
}
catch (Exception){
}

// A nonzero code set by the first call replaces the text with a second lookup.
if (dummyAssembly != 0) {
aboutInfo = nsoftware.core.ibq42ba.a(dummyAssembly);
}

nsoftware.core.ibq42f9 form = new nsoftware.core.ibq42f9(aboutInfo);
form.ShowDialog();
}

return "";
}

public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context) {
// Modal only when both context and its Instance are non-null; otherwise the base class decides.
if (context != null) {
if (context.Instance != null) {
return UITypeEditorEditStyle.Modal;
}
}

return base.GetEditStyle(context);
}

}
}
