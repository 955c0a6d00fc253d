namespace nsoftware.InEDI {
  [System.Runtime.InteropServices.ComVisible(false)]
  public class AboutMllpclientTypeEditor : ibe160C.I {
    public override object EditValue(System.ComponentModel.ITypeDescriptorContext context, System.IServiceProvider provider, object value) {
      return be(83, context, provider, value);
    }
  }
}
