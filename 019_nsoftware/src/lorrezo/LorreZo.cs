/*
 * Declares three sealed exception types with no members of their own. Each constructor only passes
 * a numeric code, a message and, in the second form, an inner exception to the base type oeJ, so
 * the types differ only by name and can be caught apart.
 */
namespace lorrezo {
  #region Using Directives
  using System;
  using nsoftware.IPWorksEncryptInterop;
  #endregion

  #region Events

  #region ErrorEventException TYPE
  /// <summary>
  /// Internal, so only code in this assembly can name, throw or catch it by this type.
  /// </summary>
  internal sealed class ErrorEventException : oeJ {
    internal ErrorEventException(int code, string message) : base(code, message) {}
    /// <summary>
    /// Keeps the causing exception as the inner one, next to the same code and message.
    /// </summary>
    internal ErrorEventException(System.Exception innerException, int code, string message) : base(innerException, code, message) {}
  }
  #endregion

  #region LogEventException TYPE
  internal sealed class LogEventException : oeJ {
    internal LogEventException(int code, string message) : base(code, message) {}
    internal LogEventException(System.Exception innerException, int code, string message) : base(innerException, code, message) { }
  }
  #endregion

  #region StatusEventException TYPE
  internal sealed class StatusEventException : oeJ {
    internal StatusEventException(int code, string message) : base(code, message) {}
    internal StatusEventException(System.Exception innerException, int code, string message) : base(innerException, code, message) { }
  }
  #endregion

  #endregion
}
