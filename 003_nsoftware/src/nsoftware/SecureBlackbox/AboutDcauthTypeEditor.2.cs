/*
 * Design-time type editor that hands all value editing to the inherited X method.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Security.Permissions;


namespace nsoftware.SecureBlackbox {
[System.Runtime.InteropServices.ComVisible(false)]
public class AboutDcauthTypeEditor : sbx220w.n {

/// <summary>
/// Forwards every argument unchanged, adding the constant 999, and returns X's result.
/// </summary>
public override object  EditValue(ITypeDescriptorContext context, IServiceProvider provider, object  value)  { return X(999, context, provider, value); }

}
}
