/*
 * Type editor that adds nothing of its own, hidden from COM, with all behavior inherited from
 * Core.TypeEditorBase.
 */
using System.Runtime.InteropServices;
using nsoftware.SecureBlackbox;

namespace nsoftware.SecureBlackbox {
	[ComVisible(false)]
	public class AboutXAdESSignerTypeEditor : Core.TypeEditorBase {
		public AboutXAdESSignerTypeEditor() : base() {
		}
	}
}
