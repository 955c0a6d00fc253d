/*
 * Provides a design-time property editor for an about item by passing every edit, with a fixed
 * code, to the base class helper, so the edited value returned is whatever that helper produces.
 */
using System;
using System.ComponentModel;
using System.Security;
using System.Drawing.Design;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Web;

namespace nsoftware.ZenviRio
{
  // *************************************************************************
  //  ABOUTITEM EDITOR
  // *************************************************************************

  [ComVisible(false)]
  public class AboutItemTypeEditor : App.Transactions.TypeEditorBase
  {
    public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
    {
		return p(65, context, provider, value);
    }
  }
} // END namespace
