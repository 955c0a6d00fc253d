/*
 * A type editor hidden from COM that only forwards construction to Core.TypeEditorBase.
 */
namespace nsoftware.SecureBlackbox {
  using System.Runtime.InteropServices;

  using nsoftware.SecureBlackbox;

  [System.Runtime.InteropServices.ComVisible(false)]
  public class AboutWebDAVServerTypeEditor : Core.TypeEditorBase {
		public AboutWebDAVServerTypeEditor() : base() {
		}
    
  }
}
