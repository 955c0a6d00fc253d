using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Runtime.InteropServices;
using System.Windows.Forms.Design;

namespace nsoftware.DraviNix {
[System.Runtime.InteropServices.ComVisible(false)]public class AboutCertmgrTypeEditor : Internal.AboutTypeEditorBase { public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value) { return ShowAbout(57, context, provider, value); } }
[System.Runtime.InteropServices.ComVisible(false)]public class AboutMibbrowserTypeEditor : Internal.AboutTypeEditorBase { public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value) { return ShowAbout(85, context, provider, value); } }
[System.Runtime.InteropServices.ComVisible(false)]public class AboutSnmpagentTypeEditor : Internal.AboutTypeEditorBase { public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value) { return ShowAbout(65, context, provider, value); } }
[System.Runtime.InteropServices.ComVisible(false)]public class AboutSnmpmgrTypeEditor : Internal.AboutTypeEditorBase { public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value) { return ShowAbout(64, context, provider, value); } }
[System.Runtime.InteropServices.ComVisible(false)]public class AboutSnmptcpagentTypeEditor : Internal.AboutTypeEditorBase { public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value) { return ShowAbout(67, context, provider, value); } }
[System.Runtime.InteropServices.ComVisible(false)]public class AboutSnmptcpmgrTypeEditor : Internal.AboutTypeEditorBase { public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value) { return ShowAbout(66, context, provider, value); } }
[System.Runtime.InteropServices.ComVisible(false)]public class AboutSnmptcptrapmgrTypeEditor : Internal.AboutTypeEditorBase { public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value) { return ShowAbout(76, context, provider, value); } }
[System.Runtime.InteropServices.ComVisible(false)]public class AboutSnmptrapmgrTypeEditor : Internal.AboutTypeEditorBase { public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value) { return ShowAbout(75, context, provider, value); } }
}
