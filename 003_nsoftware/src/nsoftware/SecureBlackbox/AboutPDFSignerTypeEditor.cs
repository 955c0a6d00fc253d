/*
 * Declares an empty TypeEditorBase subclass whose constructor only calls the base constructor.
 */
using Core;

using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Drawing.Text;

using nsoftware.SecureBlackbox;

namespace nsoftware.SecureBlackbox
{
	[System.Runtime.InteropServices.ComVisible(false)]	public class AboutPDFSignerTypeEditor : TypeEditorBase
	{
		public AboutPDFSignerTypeEditor(): base() {}
	}
}
