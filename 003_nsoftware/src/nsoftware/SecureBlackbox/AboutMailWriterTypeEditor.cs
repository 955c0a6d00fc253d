/*
 * Declares a type editor that is hidden from COM and adds nothing to TypeEditorBase beyond an
 * empty public constructor.
 */
using System.ComponentModel.Design;
using System.Runtime.InteropServices;
using nsoftware.SecureBlackbox;
using Core;

namespace nsoftware.SecureBlackbox
{
	[ComVisible(false)]
	public class AboutMailWriterTypeEditor: TypeEditorBase
	{ 
		public AboutMailWriterTypeEditor()
		{
		}
	}

} //end namespace nsoftware.SecureBlackbox
