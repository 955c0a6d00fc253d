#if NET35 || NET40 || (!WT && !USE_NEW_VISUAL_UI) || (!MONO && (NET40 || NET35))
using System.Runtime.InteropServices;
#endif
using System.ComponentModel;
using System;
namespace nsoftware.SecureBlackbox {
#if NET35 || NET40 || (!WT && !USE_NEW_VISUAL_UI) || (!MONO && (NET40 || NET35))
    [ComVisibleAttribute(false), ]
#endif
    public class AboutWebdavclientTypeEditor : sbx220w.n {
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value) {
            return X(704, context, provider, value);
        }
    }
}
