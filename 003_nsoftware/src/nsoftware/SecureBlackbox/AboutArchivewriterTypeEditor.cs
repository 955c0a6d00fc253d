/*
 * Design-time type editor whose EditValue hands the edit to the inherited DoEditorEdit with the
 * fixed selector 821 and returns that result unchanged.
 */
using sbx220w;

namespace nsoftware.SecureBlackbox
{

	[System.Runtime.InteropServices.ComVisible(false)]
	public class AboutArchivewriterTypeEditor : TypeEditor
	{
		public override object EditValue(System.ComponentModel.ITypeDescriptorContext context, System.IServiceProvider provider, object value)
		{
			return (object)DoEditorEdit(821, context, provider, value);
		}
	}

}
