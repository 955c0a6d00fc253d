namespace nsoftware.SecureBlackbox {
    using System;
    using System.ComponentModel;
    using System.Runtime.InteropServices;
    
    //
    // AboutAuthenticodesignerTypeEditor
    //

    /// <summary>
    /// The UITypeEditor class for the About property.
    /// @cond notdocumented
    /// </summary>
    
    [ComVisible(false)]
    public class AboutAuthenticodesignerTypeEditor : sbx220w.n
    {
        /// <summary>
        /// The designer calls this when the About entry is edited, and whatever it returns becomes
        /// the property's value.
        /// </summary>
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            // Context, provider and current value pass through unchanged.
            return X(0xda, context, provider, value);
        }

    }
}
/// @endcond
