/*
 * Supplies licenses for AESFile through the LicenseManager. At runtime, a key saved in the context
 * becomes an embedded license and is also copied into the component's RuntimeLicense. Otherwise a
 * runtime key is looked up, handed to the context to save, and an empty embedded license is
 * returned.
 */
#pragma warning disable CS1591,CS0169,CS0067,CS0219,CS1574,CS1570,CS0618,CS0675,CS0465,CS0693

using System;
using System.ComponentModel;
using XmlEncryption;

namespace nsoftware.IPWorksEncrypt {

	/// <summary>
	/// This internal class supplies licenses for the AESFile class.
	/// </summary>
	internal sealed class AESFileExtraValues : LicenseProvider {

		public override License GetLicense(LicenseContext context, Type type, Object instance, bool allowExceptions) {
			XmlEncryption.EmbeddedLicense aLic = null;

			if (context == null) return null;

			if (context.UsageMode == LicenseUsageMode.Runtime) {
				string saved = null;
				try { saved = context.GetSavedLicenseKey(type, null); }
				catch (Exception) {}
				if (saved != null) {
					// The saved key is null-terminated and encoded with the default encoding
					// before it is wrapped.
					aLic = new XmlEncryption.EmbeddedLicense(System.Text.Encoding.Default.GetBytes(saved+"\0"));
					((AESFile)instance).RuntimeLicense = saved;
				}
				if (aLic != null) return aLic;
			}
			if (aLic == null) {
				string str = null;
				int bString = 0;
				try {
					str = XmlEncryption.LicenseHelper.GetRuntimeLicense(89, type, ref bString);
				}
				catch(Exception ) {}

				// A failed lookup leaves str null, so nothing is saved.
				if (str != null) context.SetSavedLicenseKey(type, str);
			}
			return new XmlEncryption.EmbeddedLicense(null);
		}
	}
}
#pragma warning restore CS1591,CS0169,CS0067,CS0219,CS1574,CS1570,CS0618,CS0675,CS0465,CS0693
