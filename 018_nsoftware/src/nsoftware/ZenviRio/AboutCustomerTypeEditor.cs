/*
 * Design-time editor whose value editing is handed to the base helper p with the fixed code 36.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using App.Transactions;
using System.Runtime.InteropServices;

namespace nsoftware.ZenviRio
{
	[ComVisible(false)]
	public class AboutCustomerTypeEditor : TypeEditorBase
	{
		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			return p(36, context, provider, value);
		}
	}
}
