/*
 * Holds a shared static default crypto provider that hands out hash algorithms and random number
 * generators. SetDefault replaces it from a FIPS flag, a provider object or a provider name, and
 * GetDefault returns the latest one.
 */
namespace nsoftware.core {
using System;

internal abstract class CryptoProvider
{
  public abstract string GetName();
  public abstract System.Security.Cryptography.HashAlgorithm CreateHashAlgorithm(String algorithm);
  public abstract System.Security.Cryptography.RandomNumberGenerator CreateRandomNumberGenerator(String algorithm);

  public static object CreateInstance(Type type) {
    return Activator.CreateInstance(type);
  }

  public static void SetDefault(bool fips) {
    SetDefault((object)Create(fips));
  }

  public static void SetDefault(object provider) {
string providerName;
    // Arguments that are neither a CryptoProvider nor a String leave the current default
    // unchanged.
    if (provider is CryptoProvider)
      defaultProvider = (CryptoProvider)provider;
    else if (provider is String)
    {
      providerName = (string) provider;
      // A null or empty name selects the standard provider.
      if (providerName == null || providerName.Length == 0 || StringUtil.EqualsIgnoreCase(providerName, StandardCryptoProvider.Name))
        defaultProvider = new StandardCryptoProvider();
      else if (StringUtil.EqualsIgnoreCase(providerName, "/n software Default FIPS-Compliant Crypto Provider"))
        defaultProvider = new FipsCryptoProvider();
      else
      {
        try
        {
          // Any other name goes to CustomCryptoProvider. If that throws, the old default is kept
          // and the error is rethrown with code 202.
          defaultProvider = new CustomCryptoProvider(providerName);
        }
        catch (Exception err)
        {
          throw new RalnoLorException(err, 202, "Could not set default crypto provider: " + RalnoLorException.GetMessage(err));
        }
      }
    }
  }

  public static CryptoProvider GetDefault() {
    return defaultProvider;
  }

  public static CryptoProvider Create(bool fips) {
    if (fips)
      return new FipsCryptoProvider();
    else
      return new StandardCryptoProvider();
  }

  /// <summary>
  /// Starting with a standard provider means GetDefault returns a usable object before any
  /// SetDefault call.
  /// </summary>
  private static CryptoProvider defaultProvider = new StandardCryptoProvider();
}

}
