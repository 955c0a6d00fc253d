/*
 * Overrides EditValue so each edit request goes, with the constant 602, to the inherited X, and
 * X's result is returned unchanged.
 */
using System;
using System.Windows.Forms.Design;
using System.ComponentModel;

namespace nsoftware.SecureBlackbox {
   /// <summary>
   /// ComVisible(false) keeps this class hidden from COM clients.
   /// </summary>
   [System.Runtime.InteropServices.ComVisible(false)]
   public class AboutHttpserverTypeEditor : sbx220w.n 
{
      public override object EditValue(System.ComponentModel.ITypeDescriptorContext context, System.IServiceProvider provider, object value) 
{
         return X(602, context, provider, value);
      }
   }
}
