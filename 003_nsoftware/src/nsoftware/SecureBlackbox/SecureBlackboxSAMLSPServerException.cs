/*
 * Defines a serializable SecureBlackboxException subclass with the standard constructors, plus an
 * internal one that passes a Core.SecureBlackboxException2 to the base.
 */
using System;
namespace nsoftware.SecureBlackbox
{
  [Serializable()]
  public class SecureBlackboxSAMLSPServerException : SecureBlackboxException
  {
    public SecureBlackboxSAMLSPServerException() { }
    internal SecureBlackboxSAMLSPServerException(Core.SecureBlackboxException2 e) : base(e) { }
    public SecureBlackboxSAMLSPServerException(string msg) : base(msg) { }
    public SecureBlackboxSAMLSPServerException(string msg, Exception e) : base(msg, e) { }
  }
}
