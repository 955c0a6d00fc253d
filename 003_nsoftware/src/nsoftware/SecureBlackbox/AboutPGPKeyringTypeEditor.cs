/*
 * Declares an empty, COM-invisible type editor derived from TypeEditorBase.
 */
using Core;

namespace nsoftware.SecureBlackbox
{
	[System.Runtime.InteropServices.ComVisible(false)]
	public class AboutPGPKeyringTypeEditor : TypeEditorBase
	{
	}
}
