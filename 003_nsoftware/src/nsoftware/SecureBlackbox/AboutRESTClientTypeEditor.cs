/*
 * Empty type editor, hidden from COM, that takes all its behaviour from TypeEditorBase.
 */
using System.Runtime.InteropServices;
using Core;
namespace nsoftware.SecureBlackbox
{
	[ComVisible(false)]
	public class AboutRESTClientTypeEditor  : TypeEditorBase 
	{
	}
}
