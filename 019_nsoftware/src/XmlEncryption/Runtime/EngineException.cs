using System;

namespace XmlEncryption {
  /// <summary>Error raised by the engines with a numeric code (written from its callers).</summary>
  internal class EngineException : Exception {
    private readonly int code;
    public EngineException(int code, string message) : base(message) { this.code = code; }
    public EngineException(string message) : this(-1, message) {}
    public EngineException(Exception inner) : base(inner.Message, inner) { code = Y(inner); }
    public EngineException(Exception inner, int code, string message) : base(message, inner) { this.code = code; }
    public int Code { get { return code; } }
    public int GetCode() { return code; }
    public string GetDescription() { return Message; }
    public int S() { return code; }
    public int GetErrorCode() { return code; }
    public string GetMessage() { return Message; }
    public string c() { return Message; }

    /// <summary>The message of an exception.</summary>
    public static string c(Exception ex) { return ex.Message; }

    /// <summary>The code of an exception: its own for EngineException, else its HResult.</summary>
    public static int Y(Exception ex) { EngineException ee = ex as EngineException; return ee != null ? ee.code : ex.HResult; }
  }
}
