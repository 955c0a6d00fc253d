/*
 * Type editor hidden from COM; all of its behaviour comes from its base class.
 */
using System.Runtime.InteropServices;

namespace nsoftware.SecureBlackbox
{
	[ComVisible(false)]
	public class AboutDCAuthTypeEditor : Core.TypeEditorBase
	{
		public AboutDCAuthTypeEditor() 
        {
		}
	}
}
