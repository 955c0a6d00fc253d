using System;
using System.ComponentModel;
using nsoftware.core;

namespace nsoftware.InPay {
  /// <summary>One card range of a card range response: its bounds and whether it is added (A) or deleted (D).</summary>
  public class CardRange {
    private readonly string[] obj;
    internal CardRange(string[] obj) { this.obj = obj; }
    public string RangeStart { get { return obj[0]; } }
    public string RangeEnd { get { return obj[1]; } }
    public string RangeAction { get { return obj[2]; } }
  }

  /// <summary>The card ranges of the last RequestCardRanges.</summary>
  public class CardRangeList : EPList<CardRange> {
    internal CardRangeList(core.j2cs.ibp50s list, bool readOnly) : base(list, readOnly, o => new CardRange((string[])o), c => c) {}
  }

  public class ThreedsecureCardRangeEventArgs : EventArgs {
    internal string _RangeStart, _RangeEnd, _RangeAction;
    public string RangeStart { get { return _RangeStart; } }
    public string RangeEnd { get { return _RangeEnd; } }
    public string RangeAction { get { return _RangeAction; } }
  }

  public class ThreedsecureDataPacketInEventArgs : EventArgs {
    internal byte[] _DataPacketB;
    public byte[] DataPacketB { get { return _DataPacketB; } }
    public string DataPacket { get { return ibp50h.a(_DataPacketB); } }
  }

  public class ThreedsecureDataPacketOutEventArgs : EventArgs {
    internal byte[] _DataPacketB;
    public byte[] DataPacketB { get { return _DataPacketB; } }
    public string DataPacket { get { return ibp50h.a(_DataPacketB); } }
  }

  public class ThreedsecureErrorEventArgs : EventArgs {
    internal int _ErrorCode;
    internal string _Description;
    public int ErrorCode { get { return _ErrorCode; } }
    public string Description { get { return _Description; } }
  }

  public class ThreedsecureSSLServerAuthenticationEventArgs : EventArgs {
    internal byte[] _CertEncodedB;
    internal string _CertSubject, _CertIssuer, _Status;
    internal bool _Accept;
    public byte[] CertEncodedB { get { return _CertEncodedB; } }
    public string CertSubject { get { return _CertSubject; } }
    public string CertIssuer { get { return _CertIssuer; } }
    public string Status { get { return _Status; } }
    public bool Accept { get { return _Accept; } set { _Accept = value; } }
  }

  public class ThreedsecureSSLStatusEventArgs : EventArgs {
    internal string _Message;
    public string Message { get { return _Message; } }
  }

  public class InPayThreedsecureException : Exception {
    private readonly int code;
    internal InPayThreedsecureException(ibp50gv e) : base(e.b(), e) { code = e.a(); }
    public int Code { get { return code; } }
  }

  /// <summary>Licence of Threedsecure: a saved runtime key, else the development key (which the helper refuses).</summary>
  internal sealed class ThreedsecureExtraValues : LicenseProvider {
    public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions) {
      if (context == null) return null;
      if (context.UsageMode == LicenseUsageMode.Runtime) {
        string saved = null;
        try { saved = context.GetSavedLicenseKey(type, null); } catch (System.Security.SecurityException) {}
        if (saved != null) {
          ((Threedsecure)instance).RuntimeLicense = saved;
          return new PaymentGateway.ByteLicense(System.Text.Encoding.Default.GetBytes(saved + "\0"));
        }
      }
      string key = null;
      int result = 0;
      try { key = ibp50ml.a(26, type, ref result); } catch (Exception) {}
      if (key != null) context.SetSavedLicenseKey(type, key);
      return new PaymentGateway.ByteLicense(null);
    }
  }

  [System.Runtime.InteropServices.ComVisible(false)]
  public class AboutThreedsecureTypeEditor : PaymentGateway.TypeEditorBase {
    public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value) {
      return h(26, context, provider, value);
    }
  }
}
