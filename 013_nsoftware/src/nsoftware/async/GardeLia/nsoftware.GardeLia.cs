/*
 * Resolves a license for the Soap component, and defines event-argument classes that carry
 * connection, data, error and SSL details to handlers. At runtime GetLicense first uses the key
 * saved in the license context, copies it onto the Soap instance and returns a license built from
 * it. Otherwise it looks up a design-time key, saves it into the context and returns a license
 * built from null. The event-argument classes expose read-only getters over internal fields, and
 * Charset turns byte fields into text.
 */
using System;
using System.Text;
using nsoftware.@async.GardeLia;

namespace nsoftware.@async.GardeLia
{
  internal sealed class SoapExtraValues : System.ComponentModel.LicenseProvider
  {
    #region GetLicense

    public override System.ComponentModel.License GetLicense(
      System.ComponentModel.LicenseContext context, Type type,
      System.Object instance, bool allowExceptions)
    {
      FtpClient.ProviderLicense license = null;

      // With no context there is nothing to look up, so null is returned instead of a license.
      if (context == null) return null;
      if (context.UsageMode == System.ComponentModel.LicenseUsageMode.Runtime)
      {
        // Look for a runtime license first.

        string sa = null;
        try
        {
          // A SecurityException is swallowed and leaves sa null, so the lookup falls through to
          // the design-time path.
          sa = context.GetSavedLicenseKey(type, null);
        }
        catch (System.Security.SecurityException)
        {
        }
        if (sa != null)
        {
          // The key is passed as null-terminated bytes in the system default encoding.
          license = new FtpClient.ProviderLicense(System.Text.Encoding.Default.GetBytes(sa + "\0"));
          // instance must be a Soap here, and the saved key is copied to its RuntimeLicense.
          Soap s = (Soap) instance;
          s.RuntimeLicense = sa;
        }
        if (license != null) return license;
      }
      if (license == null)
      {
        // Look for a design-time license.
        string da = null;
        int error = 0;
        try
        {
          // Any exception is swallowed and leaves da null, so no key gets saved.
          da = FtpClient.LicenseHelper.GetDesignTimeLicense(55, type, ref error);
        }
        catch (Exception)
        {
        }
        // Saving the key in the context lets a later runtime call to GetSavedLicenseKey find it.
        if (da != null) context.SetSavedLicenseKey(type, da);
      }
      return new FtpClient.ProviderLicense(null);
    }
    #endregion
  }

	public class SslclientConnectedEventArgs : EventArgs
	{
		public int StatusCode { get { return _StatusCode; } }
		internal int _StatusCode = 0;
		public string Description { get { return _Description; } }
		internal string _Description = null;
		internal string Charset = null;
	}
	public class SslclientConnectionStatusEventArgs : EventArgs
	{
		public string ConnectionEvent { get { return _ConnectionEvent; } }
		internal string _ConnectionEvent = null;
		public int StatusCode { get { return _StatusCode; } }
		internal int _StatusCode = 0;
		public string Description { get { return _Description; } }
		internal string _Description = null;
		internal string Charset = null;
	}
	public class SslclientDataInEventArgs : EventArgs
	{
		public byte[] TextB { get { return _TextB; } }
		internal byte[] _TextB = null;
		/// <summary>
		/// Decoded from TextB with Charset on every read; the result is not cached.
		/// </summary>
		public string Text { get { return FtpClient.TextCodec.Decode(TextB, Charset); } }
		public bool EOL { get { return _EOL; } }
		internal bool _EOL = false;
		internal string Charset = null;
	}
	public class SslclientDisconnectedEventArgs : EventArgs
	{
		public int StatusCode { get { return _StatusCode; } }
		internal int _StatusCode = 0;
		public string Description { get { return _Description; } }
		internal string _Description = null;
		internal string Charset = null;
	}
	public class SslclientErrorEventArgs : EventArgs
	{
		public int ErrorCode { get { return _ErrorCode; } }
		internal int _ErrorCode = 0;
		public string Description { get { return _Description; } }
		internal string _Description = null;
		internal string Charset = null;
	}
	public class SslclientReadyToSendEventArgs : EventArgs
	{
		internal string Charset = null;
	}
	public class SslclientSSLServerAuthenticationEventArgs : EventArgs
	{
		public byte[] CertEncodedB { get { return _CertEncodedB; } }
		internal byte[] _CertEncodedB = null;
		public string CertEncoded { get { return FtpClient.TextCodec.Decode(CertEncodedB, Charset); } }
		public string CertSubject { get { return _CertSubject; } }
		internal string _CertSubject = null;
		public string CertIssuer { get { return _CertIssuer; } }
		internal string _CertIssuer = null;
		public string Status { get { return _Status; } }
		internal string _Status = null;
		/// <summary>
		/// Accept is the only settable member in these classes, so a handler can hand a decision
		/// back through it.
		/// </summary>
		public bool Accept { get { return _Accept; } set { _Accept = value; } }
		internal bool _Accept = false;
		internal string Charset = null;
	}
	public class SslclientSSLStatusEventArgs : EventArgs
	{
		public string Message { get { return _Message; } }
		internal string _Message = null;
		internal string Charset = null;
	}
}
