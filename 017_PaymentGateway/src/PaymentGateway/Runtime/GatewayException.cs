using System;

namespace PaymentGateway {
  /// <summary>Error raised by the engines: a code and a message (T() and W()).</summary>
  internal class GatewayException : Exception {
    private readonly int code;
    public GatewayException(int code, string message) : base(message) { this.code = code; }
    public GatewayException(Exception inner, int code, string message) : base(message, inner) { this.code = code; }
    public int T() { return code; }
    public string W() { return Message; }
    public int GetCode() { return code; }
    public string GetDescription() { return Message; }
    public int GetErrorCode() { return code; }
    public string GetMessage() { return Message; }
  }
}
