using System;

namespace TlsHandshake
{
  /// <summary>
  /// Defaults of "" let FindKeyEntry and GetFriendlyName use Alias and FriendlyName without a null
  /// check when the attributes are absent.
  /// </summary>
  internal class KeyEntry
  {
    // Public constructor for the class.
    public KeyEntry() : base() { }

    internal Pkcs8KeyBag PrivateKey; // A shrouded (encrypted) PKCS #8 key bag.
    internal EncryptedKeyBag EncryptedKey; // An unencrypted PKCS #8 PrivateKeyInfo structure.
    internal String Alias = ""; // The localKeyID value (if any).
    internal String FriendlyName = ""; // The friendlyName value (if any).
  }
}
