/*
 * Supplies the design-time editor that the Cardvalidator About property names in its Editor
 * attribute, and EditValue hands the context, provider and value unchanged to the inherited h
 * helper, passing 71 with them.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using nsoftware.InPay;
using System.Runtime.InteropServices;
using PaymentGateway;

namespace nsoftware.InPay {
  [ComVisible(false)]
  public class AboutCardvalidatorTypeEditor : PaymentGateway.TypeEditorBase {

    public override object EditValue(System.ComponentModel.ITypeDescriptorContext context, IServiceProvider provider, object value) {
      return h(71, context, provider, value);
    }
  }
}
