using System;
using System.ComponentModel;

namespace App.Transfers
{
  /// <summary>
  /// Runtime-licence checks of the components. No licence store exists here: no key is found and
  /// no key passes, so a component fails the way it does on a bad key.
  /// </summary>
  static class LicenseHelper
  {
    /// <summary>Checks a runtime key: always refused.</summary>
    public static void R(int product, Type type, String key)
    {
      throw new LicenseException(type, null, "No valid runtime license for " + type.Name + ".");
    }

    /// <summary>Looks up the key of an installed licence: there is none.</summary>
    public static String s(int product, Type type, ref int result)
    {
      result = -1;
      return null;
    }

    /// <summary>The LicenseInfo setting.</summary>
    public static String D(int product, Type type, String key, String extra)
    {
      return "No valid license found.";
    }
  }

  /// <summary>The licence a provider hands back: the saved key, or none.</summary>
  sealed class RuntimeKeyLicense : License
  {
    private String key;

    public RuntimeKeyLicense(String key) { this.key = key; }
    public override String LicenseKey { get { return key ?? ""; } }
    public override void Dispose() { }
  }

  /// <summary>Licence context swapped in while validating under ASP.NET.</summary>
  class RuntimeLicenseContext : LicenseContext
  {
  }
}
