using System;
using System.Collections;
using PaymentGateway;

namespace nsoftware.InPay {
  public enum Check21CollectionTypes { ctForwardInfo = 1 }

  public enum Check21RecordTypes { rtNoChecks = 0 }

  public enum Check21SSLStartModes { sslNone = 3 }

  public enum CompressionTypes { icJPEG = 0 }

  /// <summary>The originator of a Check21 file (the file header's name, routing, reference and company id).</summary>
  public class Origin {
    private readonly StringSlots obj;
    public Origin() : this(new StringSlots()) {}
    internal Origin(StringSlots obj) { this.obj = obj; }
    internal StringSlots Unwrap() { return obj; }
    public string Name { get { return obj.GetName(); } set { obj.SetName(value); } }
    public string RoutingNumber { get { return obj.GetRoutingNumber(); } set { obj.SetRoutingNumber(value); } }
    public string Reference { get { return obj.GetReference(); } set { obj.SetReference(value); } }
    public string CompanyId { get { return obj.GetCompanyId(); } set { obj.SetCompanyId(value); } }
  }

  public class Check21ErrorEventArgs : EventArgs {
    internal int _ErrorCode;
    internal string _Description;
    internal string Charset;
    public int ErrorCode { get { return _ErrorCode; } }
    public string Description { get { return _Description; } }
  }

  public class Check21SSLStatusEventArgs : EventArgs {
    internal string Charset;
    internal string _Message;
    public string Message { get { return _Message; } }
  }

  public class Check21StatusEventArgs : EventArgs {
    internal string Charset;
    internal string _Message;
    public string Message { get { return _Message; } }
  }

  public class InPayCheck21Exception : Exception {
    private readonly int code;
    internal InPayCheck21Exception(GatewayException e) : base(e.GetDescription(), e) { code = e.GetCode(); }
    public int Code { get { return code; } }
  }

  /// <summary>The exception of the item wrappers (CheckDetail, FTPSettings).</summary>
  public class InPayException : Exception {
    private readonly int code;
    internal InPayException(GatewayException e) : base(e.GetDescription(), e) { code = e.GetCode(); }
    public int Code { get { return code; } }
  }

  internal interface IDescriptiveObject {
    string[] GetDescriptiveProps();
    bool GetShouldSerialize();
  }

  internal delegate object WrapFunction(object o);

  /// <summary>Enumerator that wraps each raw element as it is read.</summary>
  internal class WrappingEnumerator : IEnumerator {
    private readonly IEnumerator inner;
    private readonly WrapFunction wrap;
    internal WrappingEnumerator(IEnumerator inner, WrapFunction wrap) { this.inner = inner; this.wrap = wrap; }
    public object Current { get { object o = inner.Current; return o == null ? null : wrap(o); } }
    public bool MoveNext() { return inner.MoveNext(); }
    public void Reset() { inner.Reset(); }
  }
}
