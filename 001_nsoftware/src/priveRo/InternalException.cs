using jRH = CertificateTools.NativeException;
using nsoftware.IPWorks;


namespace priveRo {
  /// <summary>
  /// Internal use only.
  /// </summary>
  internal sealed class InternalException : @jRH {
    /// <summary>
    /// Simple constructor to initialize exception.
    /// </summary>
    public InternalException(int code, string message) : base(code, message) {}
  }

} // Namespace priveRo
