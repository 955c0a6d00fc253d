/*
 * Design-time About editor for one component. EditValue passes a fixed integer, together with the
 * designer's context, provider and value, to the shared base routine and returns what that routine
 * returns.
 */
using System;
using System.ComponentModel;

namespace nsoftware.SecureBlackbox{

  /// <summary>
  /// Design-time editor (invisible at runtime).
  /// </summary>
  [System.Runtime.InteropServices.ComVisible(false)]
  public class AboutMailwriterTypeEditor : AboutTypeEditorBase {
    public override Object EditValue(ITypeDescriptorContext context, IServiceProvider provider, Object value) {
      return EditValuebase(300, context, provider, value);
	   }
  }
}
