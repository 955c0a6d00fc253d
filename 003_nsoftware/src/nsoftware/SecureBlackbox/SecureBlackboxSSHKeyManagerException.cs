/*
 * Exception type thrown by SSHKeyManager's members. The internal constructor wraps a
 * SecureBlackboxErrorBase, while the public ones take a message and an optional inner exception.
 */
namespace nsoftware.SecureBlackbox;
using System;
using Core;

//
// SecureBlackboxSSHKeyManagerException
//
[Serializable]
public class SecureBlackboxSSHKeyManagerException : SecureBlackboxException
{
  public SecureBlackboxSSHKeyManagerException() : base() {}
  public SecureBlackboxSSHKeyManagerException(String msg) : base(msg) {}
  public SecureBlackboxSSHKeyManagerException(String msg, Exception e) : base(msg, e) {}
  internal SecureBlackboxSSHKeyManagerException(SecureBlackboxErrorBase e) : base(e) { }
}
