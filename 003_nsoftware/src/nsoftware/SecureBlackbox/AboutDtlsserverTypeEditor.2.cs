/*
 * Lets a design-time value editor delegate each edit to the base sbUITypeEditor overload, passing
 * the fixed number 861 along.
 */
using System.ComponentModel;

namespace nsoftware.SecureBlackbox
{
  [System.Runtime.InteropServices.ComVisible(false)]
  public class AboutDtlsserverTypeEditor : sbUITypeEditor
  {
    public override object EditValue(ITypeDescriptorContext context, System.IServiceProvider provider, object value)
    {
      return EditValue(861, context, provider, value);
    }
  }
}
