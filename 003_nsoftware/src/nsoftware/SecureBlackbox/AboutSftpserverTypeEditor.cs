/*
 * Design-time editor for the About property: it opens modally, and EditValue ignores the value it
 * is given and returns a fixed product string.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;

namespace nsoftware.SecureBlackbox {

public class AboutSftpserverTypeEditor : UITypeEditor
{
    public AboutSftpserverTypeEditor()
    {
    }
		
    public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
    {
        return UITypeEditorEditStyle.Modal;
    }

    public override object EditValue(ITypeDescriptorContext context, IServiceProvider isp, object value)
    {
      return "SecureBlackbox 2022 - www.nsoftware.example";
    }

  }
}
