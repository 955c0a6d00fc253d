/*
 * Base for property-grid editors that show a form as a modal dialog. Subclasses build the form
 * from the current value in CreateForm and read the result in GetValue. The modal style is offered
 * only when the context names an instance; otherwise the base style is used.
 */
using System.ComponentModel;
using System.Drawing.Design;
using System.Security.Permissions;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace nsoftware.@async.DraviNix {

  internal abstract class ModalUITypeEditor : UITypeEditor {

    protected abstract Form CreateForm(object value);

    protected abstract object GetValue(Form form);

    [SecurityPermission(SecurityAction.LinkDemand)]
    public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context) {
      if (context != null && context.Instance != null) {
        return UITypeEditorEditStyle.Modal;
      }
      else return base.GetEditStyle(context);
    }

    [SecurityPermission(SecurityAction.LinkDemand)]
    public override object EditValue(ITypeDescriptorContext context, System.IServiceProvider provider, object value) {
      // The value passed in comes back unchanged in these cases: no context instance, no provider,
      // no editor service, no form, or a dialog that ends with anything but OK.
      if (context != null && context.Instance != null && provider != null) {
        IWindowsFormsEditorService editorService = (IWindowsFormsEditorService) provider.GetService(typeof(IWindowsFormsEditorService));
        Form form = CreateForm(value);

        if (editorService != null && form != null) {
          if (editorService.ShowDialog(form) == DialogResult.OK) {
            value = GetValue(form);
          }
        }
      }

      return value;  // Return the value

    }

  }

}
