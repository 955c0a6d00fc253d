/*
 * Design-time property editor whose edit action opens an about box through the inherited helper.
 */
namespace nsoftware.SecureBlackbox {
	[System.Runtime.InteropServices.ComVisible(false)]
	public class AboutOfficequicksignerTypeEditor : nsoftware.SecureBlackbox.Design.AboutTypeEditorBase {
		public override object EditValue(System.ComponentModel.ITypeDescriptorContext context, System.IServiceProvider provider, object value) {
			// The helper's return value becomes the property's edited value.
			return ShowAboutBox(813, context, provider, value);
		}
	}
}
