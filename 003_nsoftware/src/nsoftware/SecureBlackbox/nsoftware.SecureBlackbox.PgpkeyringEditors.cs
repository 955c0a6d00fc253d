/*
 * Supplies the designer editor for the About property: EditValue passes 514 with the context,
 * provider and value to X, inherited from sbx220w.n, and returns its result.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using sbx220w;

namespace nsoftware.SecureBlackbox {
  [ComVisible(false)]
  public class AboutPgpkeyringTypeEditor : sbx220w.n {
    public override Object EditValue(ITypeDescriptorContext context, IServiceProvider provider, Object value) {
        return X(514, context, provider, value);
    }
  }

}
