/*
 * Design-time editor for the About property that hands all editing to the inherited EditUDT
 * routine of UDTEditor.
 */
namespace nsoftware.SecureBlackbox
{
	using System;
	using System.ComponentModel;
	using System.Drawing.Design;
	using System.Windows.Forms;
	using System.Windows.Forms.Design;
	using sbx220w;

	#pragma warning disable 0219, 1591

	///<summary>Provides a user interface for viewing and editing property About</summary>
	[System.Runtime.InteropServices.ComVisible(false)]
	public class AboutSoapquicksignerTypeEditor : UDTEditor
	{
		/// <summary>
		/// Returns whatever EditUDT returns, passing context, provider and value through unchanged.
		/// </summary>
		public override object EditValue(System.ComponentModel.ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			// This fixed code is the only input this class adds.
			int ret = 921;
			return base.EditUDT(ret, context, provider, value);
		}
	}
}
