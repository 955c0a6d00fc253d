/*
 * A type editor that adds nothing to Core.TypeEditorBase and is hidden from COM.
 */
using System.Runtime.InteropServices;

namespace nsoftware.SecureBlackbox
{
	[System.Runtime.InteropServices.ComVisible(false)]
	public class AboutArchiveReaderTypeEditor : Core.TypeEditorBase {
		public AboutArchiveReaderTypeEditor() : base() {}
	}
}
