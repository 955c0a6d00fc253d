/*
 * A design-time editor that opens a web page in the default browser, with a letter code, node id
 * and serial in its query string, and then returns a fixed product and build string as the edited
 * value.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Diagnostics;
using System.Resources;
using System.Drawing.Design;
using System.Windows.Forms.Design;
namespace nsoftware.core{
  [ComVisibleAttribute(false)]
  public class ibp50mj : UITypeEditor{
    public object a(int productId, ITypeDescriptorContext context, IServiceProvider provider, object value){
      int licenseCode = 0;
      string serial = default(string);
      // If the lookup throws, licenseCode stays 0 and serial stays null, and the URL is still
      // built.
      try{
        serial = ibp50ml.a(productId, (Type)null, ref licenseCode, ref serial, false) ;
      }catch (Exception){
      }
      // The code becomes a letter, so 0 gives 'A' and 2 gives 'C'.
      char codeChar = (char)(65 + licenseCode);
      string url = "http://www.vendor.example/about/?prod=BPN5A"; object baseUrl = url; object[] parts=new object[] {baseUrl, "&code=", codeChar, "&bld=4415&nodeid=", ibp50if.a(), "&sno=", serial} ;
      url = string.Concat(parts);
      Process.Start(url);
      return "E-Payment Integrator V5 [Build 4415]";
    }
    public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context){
      // The editor is Modal only when both the context and its Instance are non-null; otherwise
      // the base style is used.
      if (!(((context == null) ? (true) : (context.Instance == null)))){
        return UITypeEditorEditStyle.Modal;
      }
      return base.GetEditStyle(context);
    }
  }
}
