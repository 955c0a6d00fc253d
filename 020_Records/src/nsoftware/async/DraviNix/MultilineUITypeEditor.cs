/*
 * Edits a string property in a modal Records.MultilineEditorForm seeded with the current string.
 * After OK the new value comes from the form's T().
 */
using System.Drawing.Design;		// for UITypeEditor
using System.Windows.Forms;
using System.Windows.Forms.Design;	// for IWindowsFormsEditorService


namespace nsoftware.@async.DraviNix {

  internal sealed class MultilineUITypeEditor : ModalUITypeEditor {

    protected override Form CreateForm(object value) {
      return new Records.MultilineEditorForm((string) value);
    }

    protected override object GetValue(Form form) {
      return ((Records.MultilineEditorForm) form).T();
    }

  }

}
