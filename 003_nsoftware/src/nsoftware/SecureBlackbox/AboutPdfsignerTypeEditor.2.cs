/*
 * Design-time property editor that hands editing to the base class's about box, passing a fixed
 * identifier with the context and current value.
 */
namespace nsoftware.SecureBlackbox {
	using System;
	using System.ComponentModel;
    using System.Drawing.Design;
	using System.ComponentModel.Design;
    using sbx220w;

	[System.Runtime.InteropServices.ComVisible(false)]
	public class AboutPdfsignerTypeEditor : AboutTypeEditorBase {
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value) {
            // The designer stores whatever this returns as the property's value.
            return ShowAboutBox(791, context, provider,
                value);
        }
    }
}
