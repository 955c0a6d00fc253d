namespace nsoftware.ZenviRio {
using System;
using System.Web;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing.Design;
using System.Runtime.InteropServices;
using App.Transactions;


/// <summary>
///		AboutQbobjectTypeEditor TypeEditor.
/// <para><para>The AboutQbobject type editor is invoked whenever a property of type AboutQbobject is featured in the Properties Editor for an IPWorks component.
///   To invoke it, simply click on the "..." button next to the property in the editor.  A property editor may also feature a dropdown list of pre-set values.
/// </para></para>
///	Assign to a property at design-time:
///    Property Pages: In 'Property Pages', click the ellipsis button next to the property.  
///    .NET Property Browsers: In Visual Studio's 'Properties' Window, click on the ellipsis button next to the property.
///</summary>
[ComVisible(false)]
public class AboutQbobjectTypeEditor : TypeEditorBase {


 	/// <summary>
 	/// The result of p is returned unchanged. No argument is checked here, so a null context or
 	/// provider is passed on to p exactly as received.
 	/// </summary>
 	public override Object EditValue(ITypeDescriptorContext context, IServiceProvider provider, Object value) {
		return p(88, context, provider, value);
	}

}

}
