using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace nsoftware.IPWorksS3
{
  /// <summary>The engine the component creates in its constructor.</summary>
  public partial class S3client
  {
    private App.Transfers.S3ClientCore obj;
  }

  /// <summary>Designer editor of the About property (no dialog).</summary>
  public class AboutS3clientTypeEditor : UITypeEditor
  {
  }

  /// <summary>
  /// Base for designer editors that open a modal form and return a value only when it is confirmed.
  /// </summary>
  internal abstract class ModalUITypeEditor : UITypeEditor
  {
    public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
    {
      if (context != null && context.Instance != null)
        return UITypeEditorEditStyle.Modal;
      return base.GetEditStyle(context);
    }

    public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
    {
      if (context != null && context.Instance != null && provider != null)
      {
        IWindowsFormsEditorService service = (IWindowsFormsEditorService) provider.GetService(typeof(IWindowsFormsEditorService));
        Form form = CreateForm(value);
        if (service != null && form != null && service.ShowDialog(form) == DialogResult.OK)
          value = GetValue(form);
      }
      return value;
    }

    protected abstract Form CreateForm(object value);
    protected abstract object GetValue(Form form);
  }

  /// <summary>Designer editor of the certificate properties: the certificate picker.</summary>
  internal sealed class CertificateUITypeEditor : ModalUITypeEditor
  {
    protected override Form CreateForm(object value)
    {
      return new CertificateSelectorForm((Certificate) value);
    }

    protected override object GetValue(Form form)
    {
      return ((CertificateSelectorForm) form).Cert;
    }
  }

  /// <summary>The picker over a Certificate: the current one preselected, the chosen one returned.</summary>
  internal sealed class CertificateSelectorForm : App.Transfers.CertificateSelectorForm
  {
    public CertificateSelectorForm(Certificate certificate)
    {
      Cert = certificate;
    }

    public Certificate Cert
    {
      get
      {
        App.Transfers.CertificateEntry selected = SelectedEntry();
        return selected != null ? new Certificate(selected) : null;
      }
      set
      {
        ApplySelectedEntry(value != null ? value.Unwrap() : null);
      }
    }
  }
}
