namespace ibe160C {
    // Base of the About... designer editors named by the components' About properties.
    public class I : System.Drawing.Design.UITypeEditor {
        /// <summary>Edits the About value; the value is returned unchanged.</summary>
        protected object be(int product, System.ComponentModel.ITypeDescriptorContext context, System.IServiceProvider provider, object value) {
            return value;
        }
    }
}
