namespace nsoftware.SecureBlackbox
{
    // <summary>
    // Represents an AboutMessageencryptorTypeEditor class.
    // </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class AboutMessageencryptorTypeEditor : sbx220w.n
    {
        // <summary>
        // Retrieves the data about the product.
        // </summary>
        public override object EditValue(System.ComponentModel.ITypeDescriptorContext context, System.IServiceProvider provider, object value)
        {
    // 279 is the same value Messageencryptor passes to its licence calls; keep the two in step.
    return X(279, context, provider, value);
        }
    }
    
}
