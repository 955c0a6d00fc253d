/*
 * Declares an empty type editor hidden from COM that adds nothing to TypeEditorBase.
 */
using Core;
using nsoftware.SecureBlackbox;
using System.Runtime.InteropServices;

namespace nsoftware.SecureBlackbox {
	[ComVisible(false)]
	public class AboutXMLDecryptorTypeEditor : Core.TypeEditorBase {

		public AboutXMLDecryptorTypeEditor ()
		{
		}
	}
}
