/*
 * A TypeEditorBase subclass whose only member calls the base constructor.
 */
using System.ComponentModel.Design;

using Core;

namespace nsoftware.SecureBlackbox
{
	[System.Runtime.InteropServices.ComVisible(false)]
	public class AboutOTPClientTypeEditor : TypeEditorBase
	{
		public AboutOTPClientTypeEditor() : base()
		{
		}
	}
}
