/*
 * Wraps a Windows CryptoAPI provider handle and one key handle. AcquireContext must run first
 * because GetUserKey, GenKey and ImportKey all use hProv. A key is then obtained by fetching the
 * user key, generating one or importing a blob. AcquireContext calls Dispose first, so acquiring
 * again releases both earlier handles.
 */
using System;
using nsoftware.Sys.Internal.Public;

namespace ipw240P
{
  /// <summary>
  /// ImportKey fills the code with the native last-error value.
  /// </summary>
  internal sealed class CryptException : EEException
  {
    public CryptException(int code, String message) : base(code, message)
    {
    }
  }

  internal sealed class CryptoKey
  {
    private const uint PROV_RSA_FULL = 1;
    private const uint PROV_DSS = 3;
    private const uint PROV_RSA_SCHANNEL = 12;
    private const uint PROV_DSS_DH = 13;
    private const uint PROV_DH_SCHANNEL = 18;
    private const uint PROV_RSA_AES = 24;

    private const uint CRYPT_NEWKEYSET = 8;
    private const uint CRYPT_DELETEKEYSET = 16;
    private const int NTE_BAD_KEYSET = unchecked((int)0x80090016);

    /// <summary>
    /// Zero means no handle is held, which CloseCSP and ReleaseKey test before releasing.
    /// </summary>
    private IntPtr hProv;
    private IntPtr hKey;

    internal CryptoKey()
    {
      this.hProv = IntPtr.Zero;
      hKey = IntPtr.Zero;
    }

    ~CryptoKey()
    {
      Dispose();
    }

    internal IntPtr GetProv()
    {
      return this.hProv;
    }

    internal IntPtr GetKey()
    {
      return hKey;
    }

    /// <summary>
    /// Each handle is zeroed after release, so a second call does nothing; the finalizer and
    /// AcquireContext both call it.
    /// </summary>
    internal void Dispose()
    {
      CloseCSP();
      ReleaseKey();
    }

    private void CloseCSP()
    {
      if (this.hProv != IntPtr.Zero)
      {
        WinSSL.CryptReleaseContext(this.hProv, 0);
        hProv = IntPtr.Zero;
      }
    }

    private void ReleaseKey()
    {
      if (hKey != IntPtr.Zero)
      {
        WinSSL.CryptDestroyKey(hKey);
        hKey = IntPtr.Zero;
      }
    }

    /// <summary>
    /// csp is passed by ref because a numeric type suffix is stripped from it: for "Name:24" this
    /// returns 24 and leaves csp as "Name". If the suffix does not parse, csp stays whole, matches
    /// no listed name and gets PROV_RSA_FULL.
    /// </summary>
    public static uint GetProvType(ref string csp)
    {
      int ixType;
      uint type;

      if (Utils.IsEmpty(csp))
      {
        return PROV_RSA_FULL;
      }

      // Is the type appended to the end of the CSP name?
      ixType = csp.IndexOf(":");
      if (ixType > 0)
      {
        try
        {
          type = UInt32.Parse(csp.Substring(ixType + 1));
          csp = csp.Substring(0, ixType);
          return type;
        }
        catch (Exception) {}
      }

      // Comparison ignores case under the current culture.
      if (String.Compare(csp, "Microsoft Base DSS and Diffie-Hellman Cryptographic Provider", StringComparison.CurrentCultureIgnoreCase) == 0)
      {
        return PROV_DSS_DH;
      }
      else if (String.Compare(csp, "Microsoft Base DSS Cryptographic Provider", StringComparison.CurrentCultureIgnoreCase) == 0)
      {
        return PROV_DSS;
      }
      else if (String.Compare(csp, "Microsoft DH SChannel Cryptographic Provider", StringComparison.CurrentCultureIgnoreCase) == 0)
      {
        return PROV_DH_SCHANNEL;
      }
      else if (String.Compare(csp, "Microsoft Enhanced DSS and Diffie-Hellman Cryptographic Provider", StringComparison.CurrentCultureIgnoreCase) == 0)
      {
        return PROV_DSS_DH;
      }
      else if (String.Compare(csp, "Microsoft Enhanced RSA and AES Cryptographic Provider", StringComparison.CurrentCultureIgnoreCase) == 0)
      {
        return PROV_RSA_AES;
      }
      else if (String.Compare(csp, "Microsoft RSA SChannel Cryptographic Provider", StringComparison.CurrentCultureIgnoreCase) == 0)
      {
        return PROV_RSA_SCHANNEL;
      }
      else
        return PROV_RSA_FULL;
    }

    internal void AcquireContext(string csp, string container)
    {
      AcquireContext(csp, container, 0);
    }

    internal void AcquireContext(string csp, string container, uint flags)
    {
      String s;
      
      Dispose();

      if (csp != null && csp.Length == 0)
      {
        csp = null;
      }

      uint csptype = GetProvType(ref csp);

      // If the first attempt fails with NTE_BAD_KEYSET, a retry adds CRYPT_NEWKEYSET to create the
      // keyset. Any other failure throws, except when CRYPT_DELETEKEYSET was requested; then it
      // returns quietly.
      if (!WinSSL.CryptAcquireContext(ref this.hProv, container, csp, csptype, flags))
      {
        if ((flags & CRYPT_DELETEKEYSET) != CRYPT_DELETEKEYSET)
        {
          if (NTE_BAD_KEYSET == NSSystem.GetLastError())
          {
            if (!WinSSL.CryptAcquireContext(ref this.hProv, container,
                                            csp, csptype,
                                            CRYPT_NEWKEYSET | flags))
            {
              s = String.Format("Could not create new keyset: {0}", NSSystem.FormatLastError());
              throw new EEException(221, s);
            }
          }
          else
          {
            s = String.Format("Could not acquire CSP: {0}", NSSystem.FormatLastError());
            throw new EEException(221, s);
          }
        }
      }
    }

    internal bool GetUserKey(int keyspec)
    {
      // Failure shows as a false result, not an exception.
      ReleaseKey();

      return (WinSSL.CryptGetUserKey(hProv, keyspec, ref hKey));
    }

    internal void GenKey(int algid, uint keysize)
    {
      GenKey(algid, keysize, 1);
    }

    internal void GenKey(int algid, uint keysize, int keyspec)
    {
      // Key size fills the upper 16 bits and keyspec the lower: keysize 2048 with keyspec 1 gives
      // 0x08000001. Sizes above 65535 lose their high bits.
      if (!WinSSL.CryptGenKey(hProv, algid, (keysize << 16) | (uint) keyspec, ref hKey))
      {
        throw new EEException(222, "Could not generate key.");
      }
    }

    internal void ImportKey(byte[] blob, uint keytype)
    {
      // A null blob throws at blob.Length before the native call.
      if (!WinSSL.CryptImportKey(hProv, blob, blob.Length, IntPtr.Zero, keytype, ref hKey))
      {
          throw new CryptException((int)NSSystem.GetLastError(), "Could not import key.");
      }
    }
  }
}
