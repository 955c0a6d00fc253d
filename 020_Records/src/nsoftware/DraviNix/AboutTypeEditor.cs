/*
 * Property-grid editors that act as an About button for the components: editing the property opens
 * a product web page and returns a fixed about text. The shared EditValue overload takes a control
 * id and looks up license details for it. It builds the page address from the product code, a code
 * letter, the build number, the node id and the license identifier. Each subclass overrides the
 * standard EditValue to call the shared overload with its own control id.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Diagnostics;
using Records;

namespace nsoftware.DraviNix
{
  [System.Runtime.InteropServices.ComVisible(false)]
  public class AboutTypeEditor : UITypeEditor
  {
    /// <summary>
    /// This text is returned as the edited value, so the property shows it after every edit.
    /// </summary>
    internal const String ABOUT_TEXT = "DraviNix 2024 [Build 9149]";

    public Object EditValue(int ctlid, ITypeDescriptorContext context, IServiceProvider provider, Object value)
    {
      int pnInfo = 0;
      string mIdent = null;
      try
      {
        // License lookup errors are swallowed, and the page opens anyway with whatever pnInfo and
        // mIdent hold at that point.
        mIdent = LicenseHelper.GetLicense(ctlid, null, ref pnInfo, ref mIdent, false);
      }
      catch (Exception) { }

      // pnInfo becomes a letter offset from 'A': 0 gives 'A' and 2 gives 'C'.
      char code = (char)('A' + (char)pnInfo);
      string url = "http://www.vendor.example/about/?prod=" + LicenseHelper.ProductCode;
      url = url + "&code=" + code + "&bld=9149" + "&nodeid=" + NodeIdProvider.GetNodeId() + "&sno=" + mIdent;
      Process.Start(url);

      return ABOUT_TEXT;
    }

    public override System.Drawing.Design.UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
    {
      // Modal style makes the property grid show a button that calls EditValue; without a context
      // instance the base style is used.
      if (context != null && context.Instance != null)
        return UITypeEditorEditStyle.Modal;

      return base.GetEditStyle(context);
    }
  }

  [System.Runtime.InteropServices.ComVisible(false)]
  public class AboutCertMgrTypeEditor : AboutTypeEditor
  {
    /// <summary>
    /// Routes the designer's call to the shared overload with this editor's control id.
    /// </summary>
    public override Object EditValue(ITypeDescriptorContext context, IServiceProvider provider, Object value)
    {
      return EditValue(57, context, provider, value);
    }
  }

  [System.Runtime.InteropServices.ComVisible(false)]
  public class AboutMibBrowserTypeEditor : AboutTypeEditor
  {
    public override Object EditValue(ITypeDescriptorContext context, IServiceProvider provider, Object value)
    {
      return EditValue(85, context, provider, value);
    }
  }

  [System.Runtime.InteropServices.ComVisible(false)]
  public class AboutSNMPAgentTypeEditor : AboutTypeEditor
  {
    public override Object EditValue(ITypeDescriptorContext context, IServiceProvider provider, Object value)
    {
      return EditValue(65, context, provider, value);
    }
  }

  [System.Runtime.InteropServices.ComVisible(false)]
  public class AboutSNMPMgrTypeEditor : AboutTypeEditor
  {
    public override Object EditValue(ITypeDescriptorContext context, IServiceProvider provider, Object value)
    {
      return EditValue(64, context, provider, value);
    }
  }

  [System.Runtime.InteropServices.ComVisible(false)]
  public class AboutSNMPTCPAgentTypeEditor : AboutTypeEditor
  {
    public override Object EditValue(ITypeDescriptorContext context, IServiceProvider provider, Object value)
    {
      return EditValue(67, context, provider, value);
    }
  }

  [System.Runtime.InteropServices.ComVisible(false)]
  public class AboutSNMPTCPMgrTypeEditor : AboutTypeEditor
  {
    public override Object EditValue(ITypeDescriptorContext context, IServiceProvider provider, Object value)
    {
      return EditValue(66, context, provider, value);
    }
  }

  [System.Runtime.InteropServices.ComVisible(false)]
  public class AboutSNMPTCPTrapMgrTypeEditor : AboutTypeEditor
  {
    public override Object EditValue(ITypeDescriptorContext context, IServiceProvider provider, Object value)
    {
      return EditValue(76, context, provider, value);
    }
  }

  [System.Runtime.InteropServices.ComVisible(false)]
  public class AboutSNMPTrapMgrTypeEditor : AboutTypeEditor
  {
    public override Object EditValue(ITypeDescriptorContext context, IServiceProvider provider, Object value)
    {
      return EditValue(75, context, provider, value);
    }
  }
}
