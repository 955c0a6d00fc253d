// Written from its callers (absent from the part): the base of the About... type editors that the
// component property grids show; EditValue opens the About box of the component.
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;

namespace App.Transactions {
	public abstract class TypeEditorBase : UITypeEditor {
		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context) {
			return UITypeEditorEditStyle.Modal;
		}

		/// <summary>Shows the About box of the component with the given product number and gives the value back unchanged.</summary>
		protected object p(int product, ITypeDescriptorContext context, IServiceProvider provider, object value) {
			string name = context != null && context.Instance != null ? context.Instance.GetType().Name : "component";
			MessageBox.Show("ZenviRio " + name + " (product " + product + ")", "About");
			return value;
		}

		protected object EditAboutValue(int product, ITypeDescriptorContext context, IServiceProvider provider, object value) { return p(product, context, provider, value); }
		protected object EditLicenseValue(int product, ITypeDescriptorContext context, IServiceProvider provider, object value) { return p(product, context, provider, value); }
		protected object EditValue(int product, ITypeDescriptorContext context, IServiceProvider provider, object value) { return p(product, context, provider, value); }
	}
}
