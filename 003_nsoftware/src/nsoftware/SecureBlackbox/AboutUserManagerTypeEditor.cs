/*
 * A COM-hidden Core.TypeEditorBase subclass adding only a parameterless constructor.
 */
namespace nsoftware.SecureBlackbox {
	using System.Runtime.InteropServices;

	[ComVisible(false)]
	public class AboutUserManagerTypeEditor : Core.TypeEditorBase {
		public AboutUserManagerTypeEditor() : base() {
		}
	}

}
