/*
 * Base for property-grid editors that open a modal form: a subclass builds the form from the
 * current value and reads the edited value back from it.
 */
using System;

using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.ComponentModel;
using System.Security.Permissions;

namespace nsoftware.IPWorks {
#pragma warning disable 1591
  internal abstract class ModalUITypeEditor : UITypeEditor {

    [SecurityPermissionAttribute(SecurityAction.LinkDemand)]
    public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context) {
      // The style is Modal only when a real instance is being edited; otherwise the default
      // UITypeEditor style applies.
      if (context != null && context.Instance != null) {
        return UITypeEditorEditStyle.Modal;
      }

      return base.GetEditStyle(context);
    }

    [SecurityPermissionAttribute(SecurityAction.LinkDemand)]
    public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value) {
      if (context != null && context.Instance != null && provider != null) {
        IWindowsFormsEditorService iewfs = (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));
        Form form = CreateForm(value);

        if (iewfs != null && form != null) {
          // Only an OK result replaces the value; a cancelled dialog or a missing editor service
          // returns the original value.
          if (iewfs.ShowDialog(form) == DialogResult.OK) {
            value = GetValue(form);
          }
        }
      }
        
      return value;
    }

    protected abstract Form CreateForm(object value);
    protected abstract object GetValue(Form form);
  }

  
  internal sealed class MultilineUITypeEditor : ModalUITypeEditor {

    protected override Form CreateForm(object value) {
      // A value that is not a string makes this cast throw; a null value casts to null.
      return new ipw240P.dIB((string)value);
    }

    protected override object GetValue(Form form) {
      return ((ipw240P.dIB)form).m();
    }

  }
#pragma warning restore 1591
}
