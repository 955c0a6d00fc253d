/*
 * Overrides EditValue so that the 699 code, the descriptor context, the service provider and the
 * current value all go to the inherited X, and returns whatever X returns.
 */
namespace nsoftware.SecureBlackbox {
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;

using System.Windows.Forms;
using System.Drawing.Design;
using sbx220w;

[ComVisible(false)]
public class AboutWebdavserverTypeEditor : sbx220w.n {

   public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value) { return X(699, context, provider, value); } 

   public AboutWebdavserverTypeEditor() : base() {}
}
}
