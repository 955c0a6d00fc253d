/*
 * Provides the license for a Mailreader: at runtime, a saved key is copied onto the instance and
 * wrapped in the returned object; otherwise, a key from the helper call is stored in the context,
 * and an object built from null is returned.
 */
using System;
using System.ComponentModel;

namespace nsoftware.SecureBlackbox {
	internal sealed class MailreaderExtraValues : LicenseProvider {
			public override License GetLicense( LicenseContext context, Type type, object instance, bool allowExceptions ) {
			int TRErrorInfo = 0;
			sbx220w.K license = null;
			if (context == null) {
				return null;
			}
			if (context.UsageMode == LicenseUsageMode.Runtime) {
				string key = null;
					try { key = context.GetSavedLicenseKey( type, null ); } catch ( System.Security.SecurityException ) { }
				if (key != null) {
					 license = new sbx220w.K( System.Text.Encoding.Default.GetBytes( key + "\0" ) );
						// The cast throws if the instance is not a Mailreader.
						Mailreader licensedComponent = ( Mailreader )instance;
						licensedComponent.RuntimeLicense = key;
				 }
				
				if (license != null) {
					return license;
				}
			}

			if (license == null) {
				string key = null;
					try { key = sbx220w.f.S( 301, type, ref TRErrorInfo ); } catch ( Exception ) { }
				if (key != null) {
					context.SetSavedLicenseKey( type, key );
				}
			}
			return new sbx220w.K( null );
		}
	}
}
