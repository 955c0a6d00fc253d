/*
 * Lets a property grid pick a Certificate in a modal selector form. The editor seeds the form with
 * the current value and reads Cert back after OK. Cert wraps the result of T() in a new
 * Certificate and passes value.Unwrap() to I, with null passed through in both directions.
 */
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using Records;

namespace nsoftware.@async.DraviNix {

  internal sealed class CertificateUITypeEditor : ModalUITypeEditor {

    protected override Form CreateForm(object value) {
      return new CertificateSelectorForm((Certificate) value);
    }

    protected override object GetValue(Form form) {
      return ((CertificateSelectorForm) form).Cert;
    }
  }

  internal sealed class CertificateSelectorForm : SelectorFormBase {

    public CertificateSelectorForm(Certificate certificate) : base() {
      Cert = certificate;
    }

    public Certificate Cert {
      get { 
        CertificateData cert = T();
        return (cert != null) ? new Certificate(cert) : null;
      }
      set {
        I((value != null) ? value.Unwrap() : null);
      }

    }

  }

}
