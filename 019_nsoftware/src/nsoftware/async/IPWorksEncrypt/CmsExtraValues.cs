using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Text;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using nsoftware.IPWorksEncrypt;

namespace nsoftware.@async.IPWorksEncrypt {
  internal sealed class CmsExtraValues : LicenseProvider {
		public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions) {
			ipc220B.v ret = null;
			// Without a context there is nothing to read or save, so no license is returned.
			if (context == null) return null;
			/* for design-time entitlement, this is the first condition you'll hit. */
			if (context.UsageMode == LicenseUsageMode.Runtime) {
				string key = null;
				/* look it up in the context */
				try {
					key = context.GetSavedLicenseKey(type, null);
				} catch(System.Security.SecurityException) { }
				if (key != null) {
					/* perform the validation here based on key */
					ret = new ipc220B.v(System.Text.Encoding.Default.GetBytes(key+"\0"));
					// The instance is cast to Cms, so any other instance type throws here.
					Cms ctl = (Cms)instance;
					ctl.RuntimeLicense = key;
				}
				if (ret != null) return ret;
			}
			if (ret == null) {
				/* check the component license */
				string key = null;
				int res = 0;
				try {
					key = ipc220B.j.n(87, type, ref res);
				} catch(Exception) { }
				// The key is saved only when the fetch returned one. Exceptions from the fetch are
				// ignored.
				if (key != null)
					context.SetSavedLicenseKey(type, key);
			}
			// This fallback returns a license built from null, never null itself, so a missing key
			// does not by itself fail the lookup.
			return new ipc220B.v(null);
		}
  }

  public class DesErrorEventArgs : EventArgs {
    internal string Charset = null;

    internal int _ErrorCode = 0;
    /// <summary>
    ///   <para>
    /// 	Contains the value of the error returned by the component.
    ///   </para>
    /// </summary>
    public int ErrorCode {get{return _ErrorCode;}}

    internal string _Description = null;
    /// <summary>
    ///   <para>
    /// 	Contains the explanation of the error returned by the component.
    ///   </para>
    /// </summary>
    public string Description {get{return _Description;}}
  }

  public class DesProgressEventArgs : EventArgs {
    internal string Charset = null;

    internal long _BytesProcessed = 0;
    /// <summary>
    ///   <para>
    /// 	Contains the number of bytes that have been encrypted or decrypted so far.
    ///   </para>
    /// </summary>
    public long BytesProcessed {get{return _BytesProcessed;}}

    internal int _PercentProcessed = 0;
    /// <summary>
    ///   <para>
    /// 	Contains the percentage of the total input that has been encrypted or decrypted so far.
    ///   </para>
    /// </summary>
    public int PercentProcessed {get{return _PercentProcessed;}}
  }
}
