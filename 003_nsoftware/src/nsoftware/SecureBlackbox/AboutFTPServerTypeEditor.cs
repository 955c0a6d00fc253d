
/*
 * Declares an empty type editor, hidden from COM, that takes all its behavior from
 * Core.TypeEditorBase.
 */
namespace nsoftware.SecureBlackbox
{
	[System.Runtime.InteropServices.ComVisible(false)]
	public class AboutFTPServerTypeEditor : Core.TypeEditorBase
	{ 
	}
}
