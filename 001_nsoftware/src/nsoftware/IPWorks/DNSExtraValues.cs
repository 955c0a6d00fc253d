/*
 * Supplies licenses for the DNS component. At runtime it prefers a key saved in the license
 * context and copies it into the component. Otherwise it gets a key from LicenseHelper, stores it
 * in the context, and returns a license with no key bytes.
 */
using System;
using Asn1Support;
using CertificateTools;
using System.ComponentModel;

namespace nsoftware.IPWorks {
   #pragma warning disable CS1591

   internal class DNSExtraValues : LicenseProvider {
		public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions) {
			License lob = null;
			if (context == null)
				return null;
			if (context.UsageMode == LicenseUsageMode.Runtime) {
				string rtk = null;
				try { rtk = context.GetSavedLicenseKey(type, null); }
				catch (Exception) { }  // probably Windows Forms.
				if (rtk != null) {
					// The license bytes are rtk with a null character appended; instance is cast
					// to DNS.
					lob = new ComponentLicense(System.Text.Encoding.Default.GetBytes(rtk + Char.MinValue));
					((DNS)instance).RuntimeLicense = rtk;
				}
				if (lob != null) {
					return lob;
               }
			}
			if (lob == null) {
				string rtk = null;
                int rval_ch = 0;
				try { rtk = LicenseHelper.GetRuntimeKey(58, type, ref rval_ch); }
				catch (Exception) { }  // probably Windows Forms.
                // The stored key is what a later runtime call reads back through
                // GetSavedLicenseKey.
                if (rtk != null) context.SetSavedLicenseKey(type, rtk);
			}
			return new ComponentLicense(null);
		}

		public DNSExtraValues() {
		}
   }
}
