using System;
using System.Text;
using System.ComponentModel;
using nsoftware.IPWorksEncrypt;
using System.Security;
using ipc220B;
namespace nsoftware.@async.IPWorksEncrypt {

    internal sealed class IdeaExtraValues :  LicenseProvider {
        /// <summary>
        /// Returns null only when there is no context; every other path ends by returning a v,
        /// built from the saved key when one is found at run time and from null otherwise.
        /// </summary>
        public override License GetLicense(LicenseContext context, System.Type type, object instance, bool allowExceptions) {
            v lic = null;
            if (context == null) return null;

            if (context.UsageMode == LicenseUsageMode.Runtime) {
                string licenseKey = null;
                // A SecurityException while reading the saved key is swallowed, leaving the key
                // null so the fallback below runs.
                try { licenseKey = context.GetSavedLicenseKey(type, null); } catch (SecurityException)  { }
                if (licenseKey != null) {
                    // The key's bytes get a trailing NUL before being passed to v, using the
                    // platform default encoding.
                    lic = new v(System.Text.Encoding.Default.GetBytes(licenseKey + "\0"));
                    // The instance must be an Idea, or this cast throws; the key found is also
                    // stored on it.
                    Idea control = (Idea)instance;
                    control.RuntimeLicense = licenseKey;
                }
                if (lic != null) return lic;
            }
            // Reached at design time, or at run time when no saved key exists.
            if (lic == null) {
                String rtkey = null;
                int isDbg = 0;
                try {
                    rtkey = j.n(65, type, ref isDbg);
                } catch (Exception) { }
                // A key is saved only when j.n returned one; any exception from it is swallowed
                // and leaves nothing saved.
                if (rtkey != null) context.SetSavedLicenseKey(type, rtkey);
            }

            return new v(null);
        }
    }

    /// <summary>
    /// Public getters expose read-only values through internal fields that code in this assembly
    /// fills in before raising the event.
    /// </summary>
    public class JweErrorEventArgs : EventArgs {
        
        public int ErrorCode { 
            get { 
                return _ErrorCode;
            }
        }
        
        public string Description { 
            get { 
                return _Description;
            }
        }
        internal string Charset = null;
        internal int _ErrorCode;
        internal string _Description;
    
    }

    public class JweHeaderParamEventArgs : EventArgs {
        
        public string Name { 
            get { 
                return _Name;
            }
        }
        
        public string Value { 
            get { 
                return _Value;
            }
        }
        
        public int DataType { 
            get { 
                return _DataType;
            }
        }
        internal string Charset = null;
        internal string _Name;
        internal string _Value;
        internal int _DataType;
    
    }

    public class JweRecipientInfoEventArgs : EventArgs {
        
        public string KeyId { 
            get { 
                return _KeyId;
            }
        }
        
        public string Algorithm { 
            get { 
                return _Algorithm;
            }
        }
        internal string Charset = null;
        internal string _KeyId;
        internal string _Algorithm;
    
    }

}
