/*
 * Empty design-time type editor, hidden from COM, that adds nothing to TypeEditorBase.
 */
using Core;
using nsoftware.SecureBlackbox;

namespace nsoftware.SecureBlackbox
{
	[System.Runtime.InteropServices.ComVisible(false)]
	public class AboutOCSPManagerTypeEditor : TypeEditorBase
	{
		public AboutOCSPManagerTypeEditor()
		{
		}
	}
}
