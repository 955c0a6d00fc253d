/*
 * Type editor that adds no behaviour of its own and defers every edit to TypeEditorBase.
 */
namespace nsoftware.IPWorksSSNMP {
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using MibParsing;

[ComVisible(false)]
public class AboutSnmpmgrTypeEditor: TypeEditorBase {
  public override Object EditValue(ITypeDescriptorContext context, IServiceProvider provider, Object value) {
    // Passes all arguments through unchanged, led by the constant 64 that the base overload takes.
    return EditValue(64, context, provider, value);
  }
}
}
