/*
 * Declares an empty class, hidden from COM, that adds nothing to what it inherits from
 * Core.TypeEditorBase.
 */
using System.Runtime.InteropServices;

namespace nsoftware.SecureBlackbox{
	[ComVisibleAttribute(false)]
	public class AboutPGPWriterTypeEditor : Core.TypeEditorBase {	}

}
