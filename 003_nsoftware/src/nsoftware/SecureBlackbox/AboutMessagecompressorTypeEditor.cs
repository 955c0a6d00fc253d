/*
 * Design-time About editor for the message compressor. EditValue passes a fixed integer, together
 * with the designer's context, provider and value, to the shared base routine and returns its
 * result.
 */
using System;
using System.ComponentModel;

namespace nsoftware.SecureBlackbox{

  /// <summary>
  /// Design-time editor (invisible at runtime).
  /// </summary>
  [System.Runtime.InteropServices.ComVisible(false)]
  public class AboutMessagecompressorTypeEditor : AboutTypeEditorBase {
    public override Object EditValue(ITypeDescriptorContext context, IServiceProvider provider, Object value) {
      return EditValuebase(275, context, provider, value);
	   }
  }
}
