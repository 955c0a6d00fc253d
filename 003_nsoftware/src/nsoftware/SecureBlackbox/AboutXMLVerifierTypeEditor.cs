/*
 * Declares an empty type editor that is hidden from COM.
 */
using System.Runtime.InteropServices;

namespace nsoftware.SecureBlackbox
{
	[ComVisible(false)]
	public class AboutXMLVerifierTypeEditor : Core.TypeEditorBase
	{
	}
}
