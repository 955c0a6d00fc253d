/*
 * Supplies the license for a Keymgr instance to the .NET component licensing system. At runtime a
 * saved license key is used first. Otherwise it tries to obtain a key, stores it in the context,
 * and returns a license built from null.
 */
using System;
using System.Text;
using System.ComponentModel;
using System.Security;
using System.Xml.XPath;

using nsoftware.IPWorksEncrypt;
using nsoftware.System.Runtime.InteropServices;
namespace nsoftware.@async.IPWorksEncrypt {
    #region KeymgrLicenseProvider

    internal sealed class KeymgrExtraValues : LicenseProvider {
        public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions) {
            ipc220B.v l = null;
            if (context != null) {
                if (context.UsageMode == LicenseUsageMode.Runtime) {
                    string key = null;
                    // A SecurityException while reading the saved key is swallowed, which leaves
                    // key null so the lookup path below runs.
                    try { key = context.GetSavedLicenseKey(type, null); } catch(SecurityException) { }
                    if (key != null) {
                        // The key is encoded with the default code page plus a trailing NUL, and
                        // instance must be a Keymgr or the cast throws.
                        l = new ipc220B.v(Encoding.Default.GetBytes(key + "\0"));
                        ((Keymgr)instance).RuntimeLicense = key;
                    }
                    if (l != null) return l;
                }

                if (l == null) {
                    string key = null;
                    int locinfo = 0;
                    try { key = ipc220B.j.n(10, type, ref locinfo); }
                    catch(Exception) { }
                    if (key != null) context.SetSavedLicenseKey(type, key);
                }
                return new ipc220B.v(null);
            }
            // With no context the result is null whatever allowExceptions says.
            return null;
        }
    }
    #endregion
}
