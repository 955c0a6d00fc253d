using System;

namespace PaymentGateway {
  /// <summary>A component that receives its engine's error events.</summary>
  internal interface ComponentHost {
    void FireError(int errorCode, string description);
  }
  internal interface ILevel2Component : ComponentHost {}
  internal interface ILevel3Component : ComponentHost {}

  /// <summary>Base of the engines: timeout, Config through ProcessSetting, charset, sync root and text helpers.</summary>
  internal class ITimeoutSettings : StringHelper {
    private int timeout = 30;
    public ITimeoutSettings(object syncRoot) : base(syncRoot) {}

    /// <summary>Timeout in seconds.</summary>
    public int J() { return timeout; }
    public int GetTimeout() { return timeout; }
    public void rn(int seconds) { timeout = seconds; }
    public void SetTimeout(int seconds) { rn(seconds); }

    public virtual void FireError(int errorCode, string description) {}
    /// <summary>Requests run synchronously, so there are no pending events to process.</summary>
    public void DoEvents() {}
    public void ReportError(GatewayException error) { Z(error); }

    public override string Config(string configuration) { return ProcessSetting(new FieldRequest(configuration)); }
    protected internal virtual string ProcessSetting(FieldRequest request) { return base.m(request.Configuration); }

    public int TextLength(string value) { return N(value); }
    public int ParseInt(string value) { return i(value); }
    public int CompareText(string a, string b) { return string.CompareOrdinal(a, b); }
    public int CompareIgnoreCase(string a, string b) { return string.Compare(a, b, StringComparison.OrdinalIgnoreCase); }
  }

  /// <summary>Base of the engines' records: a copy of the fields.</summary>
  internal class RecordBase : ICloneable {
    public virtual object Clone() { return MemberwiseClone(); }
  }
}
