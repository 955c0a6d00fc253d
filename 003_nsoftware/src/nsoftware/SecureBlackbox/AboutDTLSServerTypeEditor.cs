/*
 * Type editor with only a parameterless constructor that inherits all its behavior from
 * TypeEditorBase.
 */
using Core;

namespace nsoftware.SecureBlackbox
{
	[System.Runtime.InteropServices.ComVisible(false)]
	public class AboutDTLSServerTypeEditor : Core.TypeEditorBase
	{
		public AboutDTLSServerTypeEditor() : base() {}
	} // class AboutDTLSServerTypeEditor

} // namespace nsoftware.SecureBlackbox
