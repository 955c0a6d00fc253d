/*
 * Supplies Ipinfo licenses through the .NET LicenseProvider mechanism. At runtime, a key saved in
 * the license context is wrapped in an XTf and copied into the component's RuntimeLicense.
 * Otherwise a key from XTi.P with code 15, when one is obtained, is saved into the context, and an
 * XTf built from null is returned.
 */
using System;
using System.ComponentModel;
using System.Security.Permissions;
using norviNor;
namespace nsoftware.IPWorks {
    internal sealed class IpinfoExtraValues : LicenseProvider {
        public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions) {
            XTf license = null;
            if(context == null) {return null;}
            if(context.UsageMode == LicenseUsageMode.Runtime) {
                string key = null;
                try {key = context.GetSavedLicenseKey(type, null);}
                catch(System.Security.SecurityException){}
                if(key != null) {
                    license = new XTf(System.Text.Encoding.Default.GetBytes(key+"\0"));
                    // A direct cast, so an instance that is not an Ipinfo throws
                    // InvalidCastException here.
                    Ipinfo ctl = (Ipinfo)instance;
                    ctl.RuntimeLicense = key;
                }
                if (license != null) {return license;}
            }
            if(license == null) {
                string key = null;
                int debugdays = 0;
                try { key = XTi.P(15, type, ref debugdays);}
                catch(Exception){}
                if(key != null) context.SetSavedLicenseKey(type, key);
            }
            return new XTf(null);
        }
    }
}
