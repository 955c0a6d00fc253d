/*
 * Design-time type editor that handles value edits by delegating to the inherited editor logic,
 * supplying a fixed first argument.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using nsoftware;

namespace nsoftware.SecureBlackbox {
  [System.Runtime.InteropServices.ComVisible(false)]
  public class AboutSftpserverTypeEditor : SbAboutforComponentsTypeEditor {
    public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value) {
      // Returns the four-argument base overload's result as the edited value, with 800 passed
      // ahead of the caller's arguments.
      return EditValue(800, context, provider, value);
    }
  }
}
