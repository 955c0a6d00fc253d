/*
 * Declares a type editor hidden from COM that adds no behavior of its own; everything it does
 * comes from Core.TypeEditorBase.
 */
using System.Runtime.InteropServices;

namespace nsoftware.SecureBlackbox
{
	/// <include file='Doc\AboutCertificateManagerTypeEditor.cs.xml' path='docs/members[@name="AboutCertificateManagerTypeEditor"]/AboutCertificateManagerTypeEditor/*'/>
	[ComVisible(false)]
	public class AboutCertificateManagerTypeEditor : Core.TypeEditorBase
	{
		public AboutCertificateManagerTypeEditor() : base() {
		}
		
			
	}


}
