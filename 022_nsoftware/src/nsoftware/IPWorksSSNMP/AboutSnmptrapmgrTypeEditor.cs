/*
 * Type editor whose EditValue hands every edit to the base class's EditAboutValue with the fixed
 * code 75.
 */
using System.Runtime.InteropServices;

namespace nsoftware.IPWorksSSNMP {
[ComVisible(false)]
public class AboutSnmptrapmgrTypeEditor : MibParsing.TypeEditorBase
{
	public override System.Object EditValue(System.ComponentModel.ITypeDescriptorContext context, System.IServiceProvider provider, System.Object value)
	{
		return EditAboutValue(75, context, provider, value);
	
	}
}
}
