/*
 * Empty COM-invisible type editor that adds nothing to TypeEditorBase.
 */
using System.Runtime.InteropServices;
using Core;

namespace nsoftware.SecureBlackbox
{
	[ComVisibleAttribute(false)]
	public class AboutJAdESVerifierTypeEditor : TypeEditorBase
	{
		public AboutJAdESVerifierTypeEditor()
		{
		}
	}
}
