/*
 * Supplies a serializable SecureBlackboxException subclass whose four constructors forward
 * unchanged to the matching base constructors.
 */
using System;

namespace nsoftware.SecureBlackbox
{
  #region OfficeVerifierException

  [Serializable]
  #pragma warning disable 1591
  public class SecureBlackboxOfficeVerifierException : SecureBlackboxException
  {
    public SecureBlackboxOfficeVerifierException() : base() {}
    public SecureBlackboxOfficeVerifierException(string msg) : base(msg) {}
    public SecureBlackboxOfficeVerifierException(string msg, Exception e) : base(msg, e) {}
    /// <summary>
    /// Internal constructor that builds the exception from a core error object.
    /// </summary>
    internal SecureBlackboxOfficeVerifierException(Core.SecureBlackboxErrorBase e) : base(e) {}
  }
  #pragma warning restore
  #endregion
}
