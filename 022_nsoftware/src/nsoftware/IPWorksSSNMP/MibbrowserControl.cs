/*
 * Supplies the license provider named on Mibbrowser and the designer editor for its About
 * property. At runtime GetLicense first tries a key saved in the license context and copies it
 * into the component's RuntimeLicense. Otherwise it asks LicenseHelper for a key, saves any key it
 * gets to the context, and returns a license built with no key.
 */
namespace nsoftware.IPWorksSSNMP {
	using System;
	using System.Runtime.InteropServices;
	using System.Windows.Forms;
	using System.Windows.Forms.Design;
	using System.ComponentModel;
	using nsoftware.IPWorksSSNMP;
	using MibParsing;

	internal sealed class MibbrowserExtraValues : System.ComponentModel.LicenseProvider {
		public override System.ComponentModel.License GetLicense(System.ComponentModel.LicenseContext context, Type type, Object instance, bool allowExceptions)
		{
			int verParam = 0;
			MibParsing.ByteLicense devChk = null;
			String rtkToWrite;
			nsoftware.IPWorksSSNMP.Mibbrowser ob;
			// A null context yields no license.
			if (null == context) return null;
			if (context.UsageMode == LicenseUsageMode.Runtime) {
				rtkToWrite = null;
				try {
					// Security and URI-format errors are swallowed, leaving the key null so the
					// lookup path below runs.
					rtkToWrite = context.GetSavedLicenseKey(type, null);;
				}
				catch (System.Security.SecurityException e) {
				}
				catch (System.UriFormatException e) {
				}
				if (rtkToWrite != null) {
					// Bytes come from the default encoding, with a trailing zero character
					// appended.
					devChk = new MibParsing.ByteLicense(System.Text.Encoding.Default.GetBytes(rtkToWrite + (char) 0));

					ob = (nsoftware.IPWorksSSNMP.Mibbrowser) instance;
					// Casting assumes the licensed instance is a Mibbrowser.
					ob.RuntimeLicense = rtkToWrite;
				}
				if(devChk != null)
					return devChk;
			}

			if(devChk == null) {
				rtkToWrite = null;
				try {
					rtkToWrite = MibParsing.LicenseHelper.L(85, type, ref verParam);
				} catch (System.Exception e) {
				}
				if (rtkToWrite != null)
					context.SetSavedLicenseKey(type, rtkToWrite);
			}

			return new MibParsing.ByteLicense(null);
		}
	}
	[System.Runtime.InteropServices.ComVisible(false)]
	public class AboutMibbrowserTypeEditor : MibParsing.TypeEditorBase
	{
		public override Object EditValue(ITypeDescriptorContext context, IServiceProvider provider,Object value) {
			return c(85, context, provider, value);
		}
	}
}
