/*
 * Empty type editor: every member comes from TypeEditorBase.
 */
namespace nsoftware.SecureBlackbox
{
	using TypeEditorBase = Core.TypeEditorBase;

	[System.Runtime.InteropServices.ComVisible(false)]
	public class AboutAuthenticodeVerifierTypeEditor : TypeEditorBase 
	{
		public AboutAuthenticodeVerifierTypeEditor()
		{
		}
	}
}
