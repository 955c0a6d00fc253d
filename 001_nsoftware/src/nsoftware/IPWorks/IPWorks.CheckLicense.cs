/*
 * Validates the installed license for the given platform. If validation throws, it shows an
 * OK/Cancel dialog with a letter code and node id. On OK it opens a trial-key page through the
 * shell, with those values in the query.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.InteropServices;

using Asn1Support;
using CertificateTools;

namespace nsoftware.IPWorks {
	[ComVisibleAttribute(false), EditorBrowsable(EditorBrowsableState.Never), Browsable(false)]
	public class IPWorks {
		public static void CheckLicense(String plat) {
			int par = 0;
			String sno = null;
			try {
				// Only the exact lowercase string "nugetcore" sets the flag; a null plat gives
				// false rather than throwing.
				CertificateTools.LicenseHelper.IsNuGetCore = "nugetcore".Equals(plat);
				CertificateTools.LicenseHelper.ValidateLicense(0, null, ref par, ref sno, false);
			} catch (Exception) {
				// The letter is 65 plus par, so par 0 gives 'A' and par 3 gives 'D'. Par holds
				// whatever ValidateLicense left in it before throwing.
				char code = (char)(65 + par); // Find the expiration code.
				if ((CertificateTools.UserChoice)CertificateTools.LicenseHelper.ShowMessage("A valid license must be installed before using this product. Click OK below to visit our site and obtain trial keys. [Code " + code.ToString() + ": NodeId: " + CertificateTools.NodeIdProvider.GetNodeId() + "]", "IPWorks 2026 .NET Edition", CertificateTools.DialogButtons.OKCancel) == CertificateTools.UserChoice.OK) {
					String url = "http://licensing.example/lic/?prod=" + CertificateTools.LicenseHelper.ProductCode;
					// A null or empty plat leaves the platform parameter out of the query.
					if (!String.IsNullOrEmpty(plat))
						url = url + "&a=" + plat;
					url = url + "&code=" + code + "&bld=9785&nodeid=" + CertificateTools.NodeIdProvider.GetNodeId() + "&sno=" + sno;
					Process.Start(new ProcessStartInfo(url) { UseShellExecute = true });
				}
			}
		}
	}
}
