/*
 * A COM-hidden type editor that adds no behaviour of its own to TypeEditorBase.
 */
using System.Runtime.InteropServices;
using Core;

namespace nsoftware.SecureBlackbox
{
	[ComVisible(false)]
	public class AboutSymmetricCryptoTypeEditor : TypeEditorBase
	{
		public AboutSymmetricCryptoTypeEditor() { }
	}
}
