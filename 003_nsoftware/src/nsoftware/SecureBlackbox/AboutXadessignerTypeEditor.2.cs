using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Windows.Forms;

namespace nsoftware.SecureBlackbox {
#if !MONOTOUCH && !ANDROID && !XAMARINFORMS
  [System.Runtime.InteropServices.ComVisible(false)]
  public class AboutXadessignerTypeEditor : AboutTypeEditorBase {
	public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value) { return Edit(782, context, provider, value); }
  }
#endif
}
