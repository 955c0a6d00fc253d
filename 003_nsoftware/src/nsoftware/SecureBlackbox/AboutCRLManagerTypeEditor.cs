/*
 * Empty design-time type editor, hidden from COM, inheriting everything from TypeEditorBase.
 */
using System.Drawing.Design;
using System.Runtime.InteropServices;

namespace nsoftware.SecureBlackbox
{
	[ComVisible(false)]
	public class AboutCRLManagerTypeEditor : global::Core.TypeEditorBase
	{
	}
}
