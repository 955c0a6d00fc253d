/*
 * Design-time type editor whose EditValue passes the context, service provider and current value,
 * with the fixed identifier 911, to the inherited RunEditor and returns its result.
 */
namespace nsoftware.SecureBlackbox {
using System; using System.Net; using System.Text; using System.IO; using System.Security.Cryptography; using System.Collections; using System.Globalization; using System.Runtime.InteropServices; using sbx220w; using System.ComponentModel;
using System.ComponentModel.Design;
/// <summary>
/// Hides this class from COM clients.
/// </summary>
[ComVisible(false)]
public class AboutAsicsignerTypeEditor : TypeEditor {
	public override Object EditValue( ITypeDescriptorContext context, IServiceProvider provider, Object value) {
		return RunEditor(911, context, provider, value);
	}
}
}
