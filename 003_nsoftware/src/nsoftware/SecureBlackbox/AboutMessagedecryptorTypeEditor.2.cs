namespace nsoftware.SecureBlackbox
{
    // <summary>
    // Represents an AboutMessagedecryptorTypeEditor class.
    // </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class AboutMessagedecryptorTypeEditor : sbx220w.n
    {
        // <summary>
        // Retrieves the data about the product.
        // </summary>
        public override object EditValue(System.ComponentModel.ITypeDescriptorContext context, System.IServiceProvider provider, object value)
        {
    // Passes 280 where the encryptor's editor passes 279; copying one editor into another means
    // changing this value.
    return X(280, context, provider, value);
        }
    }
    
}
