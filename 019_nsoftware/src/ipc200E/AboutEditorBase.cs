using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;

namespace ipc200E {
  /// <summary>Base of the About editors (written from its callers): a modal editor that shows the product information.</summary>
  public class x : UITypeEditor {
    public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context) { return UITypeEditorEditStyle.Modal; }

    protected object e(int product, ITypeDescriptorContext context, IServiceProvider provider, object value) {
      MessageBox.Show(Convert.ToString(value), "About");
      return value;
    }
  }
}
