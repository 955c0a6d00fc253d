/*
 * Overrides EditValue to pass the context, provider and value unchanged, plus the fixed number
 * 912, to the inherited X.
 */
namespace nsoftware.SecureBlackbox
{
	[System.Runtime.InteropServices.ComVisible(false)]
	public class AboutAsicverifierTypeEditor : sbx220w.n
	{
		public override object EditValue(System.ComponentModel.ITypeDescriptorContext context, System.IServiceProvider provider, object value)
		{
			return base.X(912, context, provider, value);
		}
	}
}
