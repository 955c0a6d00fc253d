/*
 * Holds a product label in ABOUT_TEXT and a virtual EditValue that returns null whatever it is
 * given.
 */
using System;
using System.Drawing.Design;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Runtime.CompilerServices;

namespace nsoftware.@async.DraviNix {
  public class AboutTypeEditor {
    internal const string ABOUT_TEXT = "DraviNix 2024 [Build 9149]";

    public virtual object EditValue(System.ComponentModel.ITypeDescriptorContext context, System.IServiceProvider provider, object value) { return null; }
  }

}
