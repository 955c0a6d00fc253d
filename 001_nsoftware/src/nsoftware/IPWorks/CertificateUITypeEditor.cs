/*
 * Lets a property grid edit a Certificate through a modal selector form, converting between the
 * public Certificate wrapper and the MQT value that the form holds.
 */
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace nsoftware.IPWorks {
#pragma warning disable 1591
  internal sealed class CertificateUITypeEditor : ModalUITypeEditor {

    protected override Form CreateForm(object value) {
        // A value that is not a Certificate makes this cast throw.
        return new CertificateSelectorForm((Certificate)value);
    }

    protected override object GetValue(Form form) {
        return ((CertificateSelectorForm)form).Cert;
    }
  }

  internal sealed class CertificateSelectorForm : ipw240P.dIF {

    public CertificateSelectorForm(Certificate certificate) {
      Cert = certificate;
    }

    public Certificate Cert {
      get {
        ipw240P.MQT selected = gC();
        // Returns null when nothing is selected, not an empty Certificate.
        return selected != null ? new Certificate(selected) : null;
      }
      set {
        gN(value != null ? value.Unwrap() : null);
      }
    }
  }
#pragma warning restore 1591
}
