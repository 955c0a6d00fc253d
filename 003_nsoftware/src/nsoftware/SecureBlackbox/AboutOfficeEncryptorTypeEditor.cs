/*
 * Declares a COM-hidden editor type that adds nothing beyond TypeEditorBase.
 */
using System.Runtime.InteropServices;
using Core;

namespace nsoftware.SecureBlackbox
{
	[ComVisible(false)]
	public class AboutOfficeEncryptorTypeEditor : TypeEditorBase
	{
		public AboutOfficeEncryptorTypeEditor()
		{
		}
	}
}
