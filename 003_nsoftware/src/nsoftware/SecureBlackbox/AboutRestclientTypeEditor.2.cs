/*
 * EditValue passes its context, provider and value, together with the number 677, to X and returns
 * X's result.
 */
namespace nsoftware.SecureBlackbox {
[System.Runtime.InteropServices.ComVisible(false)]
public class AboutRestclientTypeEditor : sbx220w.n {
  public override object EditValue(System.ComponentModel.ITypeDescriptorContext context, System.IServiceProvider provider, object value) { return X(677, context, provider, value);}
}
}
