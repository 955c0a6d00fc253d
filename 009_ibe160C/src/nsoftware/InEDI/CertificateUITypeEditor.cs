namespace nsoftware.InEDI {
  /// <summary>Designer editor named by the Certificate properties' Editor attributes.</summary>
  public class CertificateUITypeEditor : System.Drawing.Design.UITypeEditor {
  }
}
