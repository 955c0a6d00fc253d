/*
 * Empty COM-hidden type editor subclass for the message decryptor.
 */
using System.Runtime.InteropServices;
using Core;

namespace nsoftware.SecureBlackbox
{
	[ComVisible(false)]
	public class AboutMessageDecryptorTypeEditor : TypeEditorBase
	{
	}
}
