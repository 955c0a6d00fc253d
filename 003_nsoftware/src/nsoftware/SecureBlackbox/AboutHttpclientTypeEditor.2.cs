/*
 * Overrides the design-time EditValue hook so that editing a value hands the context, provider and
 * value, with the fixed code 601, to the base class's EditAboutValue.
 */
#pragma warning disable CS1591

using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Drawing.Design;
using System.Runtime.InteropServices;

namespace nsoftware.SecureBlackbox
{
	/// <summary>
	/// Hidden from COM clients.
	/// </summary>
	[ComVisible(false)]
	public class AboutHttpclientTypeEditor : AboutTypeEditorBase
	{
		public override object EditValue(System.ComponentModel.ITypeDescriptorContext context,
				System.IServiceProvider provider,
				object value) 
		{
			return EditAboutValue(601, context, provider, value);
        }
    }
}
