/*
 * Adds no members of its own; its behavior comes from TypeEditorBase.
 */
namespace nsoftware.SecureBlackbox
{
	using System.Runtime.InteropServices;
	
	
	[ComVisible(false)]
	public class AboutPOP3ClientTypeEditor : Core.TypeEditorBase
	{
		public AboutPOP3ClientTypeEditor() : 
				base()
		{
		}
	}
}
