/*
 * Declares a type editor, hidden from COM, that adds nothing to TypeEditorBase.
 */
using Core;
using System.Runtime.InteropServices;
namespace nsoftware.SecureBlackbox {
	[ComVisibleAttribute(false)]
	public class AboutWebSocketClientTypeEditor : TypeEditorBase {}
}
