/*
 * Declares a type editor that is hidden from COM and has no members of its own, so all of its
 * behavior comes from Core.TypeEditorBase.
 */
namespace nsoftware.SecureBlackbox
{
	[System.Runtime.InteropServices.ComVisible(false)]
	public class AboutSAMLWriterTypeEditor : Core.TypeEditorBase
	{
	}
}
