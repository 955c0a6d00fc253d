/*
 * Design-time type editor whose EditValue hands the fixed code 923, with context, provider and
 * value, to the inherited base_EditValue.
 */
using System;
using System.Windows.Forms;
using System.Drawing.Design;
using System.ComponentModel;
namespace nsoftware.SecureBlackbox
{
  /// <summary>
  /// Hidden from COM clients.
  /// </summary>
  [System.Runtime.InteropServices.ComVisible(false)]
  public class AboutSoapsignerTypeEditor : UniversalEditor { public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value) { return base_EditValue(923, context, provider, value); } }
}
