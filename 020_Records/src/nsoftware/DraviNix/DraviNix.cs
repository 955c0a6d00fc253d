/*
 * Holds the license check, the CertMgr event argument classes, and designer editors for
 * certificate and multiline text properties. CheckLicense asks LicenseHelper for a license. On
 * failure it shows a message and may open a licensing web page. Each event args class keeps
 * internal fields that the component fills, and exposes them through read-only properties.
 * ModalUITypeEditor shows a form, chosen by a derived class, as a modal dialog. It reads the new
 * value back from that form only when the dialog ends with OK.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using Records;

namespace nsoftware.DraviNix
{
  [EditorBrowsable(EditorBrowsableState.Never) ]
  [System.ComponentModel.Browsable(false)]
  [System.Runtime.InteropServices.ComVisible(false)]
  public class DraviNix
  {
    public static void CheckLicense(string plat)
    {
      int pnInfo = 0;
      string mIdent = null;
      try
      {
        // The flag is set before GetLicense runs; only the exact string "nugetcore" turns it on,
        // and a null plat turns it off.
        LicenseHelper.IsCoreEdition = "nugetcore".Equals(plat);
        LicenseHelper.GetLicense(0, null, ref pnInfo, ref mIdent, false);
      }
      catch (Exception)
      {
        // pnInfo, which the failed lookup may have updated through ref, becomes a letter offset
        // from 'A', so 1 gives 'B'.
        char code = (char)('A' + (char)pnInfo);
        string message = "A valid license must be installed before using this product. Click OK below to visit our site and obtain trial keys. [Code {0}: NodeId: {1}]";
        if ((DialogResult)LicenseHelper.ShowMessage(string.Format(message, code, NodeIdProvider.GetNodeId()), "DraviNix 2024 .NET Edition", MessageBoxButtons.OKCancel) == DialogResult.OK)
        {
          string url = "http://lic.vendor.example/lic/?prod=" + LicenseHelper.ProductCode;
          // The platform value is added to the page address only when one was given.
          if (!string.IsNullOrEmpty(plat))
            url = url + "&a=" + plat;
          url = url + "&code=" + code + "&bld=9149" + "&nodeid=" + NodeIdProvider.GetNodeId() + "&sno=" + mIdent;
          System.Diagnostics.Process.Start(url);
        }
      }
    }
  }

  public class CertMgrCertChainEventArgs : System.EventArgs
  {
    #region Member Constants

    /// <summary>
    /// The CertEncoded getter reads Charset to turn the raw certificate bytes into a string.
    /// </summary>
    internal string Charset = null;

    internal byte[] _CertEncodedB = null;
    internal string _CertSubject = null;

    internal string _CertIssuer = null;

    internal string _CertSerialNumber = null;

    internal int _TrustStatus = 0;

    internal int _TrustInfo = 0;

    #endregion

    #region Accessors

    public byte[] CertEncodedB
    {
      get { return _CertEncodedB; }
    }

    public string CertEncoded
    {
      // The string is converted from the byte form on each read, so the string and byte properties
      // always agree.
      get { return EngineIdCodec.BytesToString(CertEncodedB, Charset); }
    }

    public string CertSubject
    {
      get { return _CertSubject; }
    }

    public string CertIssuer
    {
      get { return _CertIssuer; }
    }

    public string CertSerialNumber
    {
      get { return _CertSerialNumber; }
    }

    public int TrustStatus
    {
      get { return _TrustStatus; }
    }

    public int TrustInfo
    {
      get { return _TrustInfo; }
    }

    #endregion
  }

  public class CertMgrCertListEventArgs : System.EventArgs
  {
    #region Member Constants

    internal string Charset = null;

    internal byte[] _CertEncodedB = null;
    internal string _CertSubject = null;

    internal string _CertIssuer = null;

    internal string _CertSerialNumber = null;

    internal bool _HasPrivateKey = false;

    #endregion

    #region Accessors

    public byte[] CertEncodedB
    {
      get { return _CertEncodedB; }
    }

    public string CertEncoded
    {
      get { return EngineIdCodec.BytesToString(CertEncodedB, Charset); }
    }

    public string CertSubject
    {
      get { return _CertSubject; }
    }

    public string CertIssuer
    {
      get { return _CertIssuer; }
    }

    public string CertSerialNumber
    {
      get { return _CertSerialNumber; }
    }

    public bool HasPrivateKey
    {
      get { return _HasPrivateKey; }
    }

    #endregion
  }

  public class CertMgrErrorEventArgs : System.EventArgs
  {
    #region Member Constants

    internal string Charset = null;

    internal int _ErrorCode = 0;

    internal string _Description = null;

    #endregion

    #region Accessors

    public int ErrorCode
    {
      get { return _ErrorCode; }
    }

    public string Description
    {
            get { return _Description; }
        }

    #endregion
  }

  public class CertMgrKeyListEventArgs : System.EventArgs
  {
    #region Member Constants

    internal string Charset = null;

    internal string _KeyContainer = null;

    internal int _KeyType = 0;

    internal string _AlgId = null;

    internal int _KeyLen = 0;

    #endregion

    #region Accessors

    public string KeyContainer
    {
      get { return _KeyContainer; }
    }

    public int KeyType
    {
      get { return _KeyType; }
    }

    public string AlgId
    {
      get { return _AlgId; }
    }

    public int KeyLen
    {
      get { return _KeyLen; }
    }

    #endregion
  }

  public class CertMgrLogEventArgs : System.EventArgs
  {
    #region Member Constants

    internal string Charset = null;

    internal int _LogLevel = 0;

    internal string _Message = null;

    internal string _LogType = null;

    #endregion

    #region Accessors

    public int LogLevel
    {
      get { return _LogLevel; }
    }

    public string Message
    {
      get { return _Message; }
    }

    public string LogType
    {
      get { return _LogType; }
    }

    #endregion
  }

  public class CertMgrStoreListEventArgs : System.EventArgs
  {
    #region Member Constants

    internal string Charset = null;

    internal string _CertStore = null;

    #endregion

    #region Accessors

    public string CertStore
    {
      get { return _CertStore; }
    }

    #endregion
  }

  // UI Type Editors

  abstract class ModalUITypeEditor : System.Drawing.Design.UITypeEditor
  {
    #region implement in derived class

    /// <summary>
    /// Derived editors build the dialog from the current value here. Returning null skips the
    /// dialog and leaves the value unchanged.
    /// </summary>
    protected abstract Form CreateForm(object value);

    /// <summary>
    /// Called only after the dialog returns OK, to read the chosen value from the same form.
    /// </summary>
    protected abstract object GetValue(Form form);

    #endregion

    [System.Security.Permissions.SecurityPermissionAttribute(System.Security.Permissions.SecurityAction.LinkDemand)]
    public override System.Drawing.Design.UITypeEditorEditStyle GetEditStyle(System.ComponentModel.ITypeDescriptorContext context)
    {
      if (context != null && context.Instance != null)
        return System.Drawing.Design.UITypeEditorEditStyle.Modal;

      return base.GetEditStyle(context);
    }

    [System.Security.Permissions.SecurityPermissionAttribute(System.Security.Permissions.SecurityAction.LinkDemand)]
    public override object EditValue(System.ComponentModel.ITypeDescriptorContext context, System.IServiceProvider provider, object value)
    {
      // Without a context instance or a service provider the value comes back unchanged. The same
      // happens when the dialog is cancelled or no editor service is found.
      if (context != null && context.Instance != null && provider != null)
      {
        System.Windows.Forms.Design.IWindowsFormsEditorService editorService = (System.Windows.Forms.Design.IWindowsFormsEditorService)provider.GetService(typeof(System.Windows.Forms.Design.IWindowsFormsEditorService));
        // The form is created before the service check, so CreateForm runs even when no editor
        // service is available.
        Form form = CreateForm(value);
        if (editorService != null && form != null)
        {
          if (editorService.ShowDialog(form) == DialogResult.OK)
          {
            value = GetValue(form);
          }
        }
      }

      return value;
    }
  }

  sealed class CertificateUITypeEditor : ModalUITypeEditor
  {
    protected override Form CreateForm(object value)
    {
      // A null value casts fine and starts the form with no selection; a value of any other type
      // throws InvalidCastException.
      return new CertificateSelectorForm((Certificate)value);
    }

    protected override object GetValue(Form form)
    {
      return ((CertificateSelectorForm)form).Cert;
    }
  }

  sealed class CertificateSelectorForm : Records.CertificateSelectorForm2
  {
    public CertificateSelectorForm(Certificate certificate)
    {
      // The Cert setter unwraps the certificate into the base form's selection.
      Cert = certificate;
    }

    public Certificate Cert
    {
      get
      {
        // Each read wraps the current selection in a new Certificate, or returns null when nothing
        // is selected.
        Certificate2 c = base.GetSelectedCertificate();
        return c != null ? new Certificate(c) : null;
      }
      set
      {
        base.SetSelectedCertificate(value != null ? value.Unwrap() : null);
      }
    }
  }

  sealed class MultilineUITypeEditor : ModalUITypeEditor
  {
    protected override Form CreateForm(object value)
    {
      // The property value must be a string or null.
      return new Records.MultilineTextForm((string)value);
    }

    protected override object GetValue(Form form)
    {
      return ((Records.MultilineTextForm)form).GetText();
    }
  }
}
