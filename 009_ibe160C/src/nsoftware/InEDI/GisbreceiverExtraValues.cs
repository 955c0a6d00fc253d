/*
 * License provider for Gisbreceiver: in runtime mode it first reads the key saved in the license
 * context, and if one exists it builds a license from it and copies the key onto the Gisbreceiver
 * instance. Otherwise it asks ibe160C.n.E for a key, saves any key it gets into the context, and
 * returns a license built from null.
 */
using System;
using System.ComponentModel;
using System.Security;
using System.Text;
using System.Drawing.Design;
using nsoftware.InEDI;
namespace nsoftware.InEDI
{
	///<summary>
	/// Supplies licenses for the Gisbreceiver class.
	///</summary>
	///<exclude />
	[
	EditorBrowsableAttribute(EditorBrowsableState.Never)
	]
	internal sealed class GisbreceiverExtraValues : LicenseProvider
	{
		public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions)
		{
			int dwEax = 0;
			ibe160C.Y lic = null;
			string rtk;
			if (context == null)
			{
				return null;
			}
			if (context.UsageMode == LicenseUsageMode.Runtime)
			{
				rtk = null;
				try
				{
					rtk = context.GetSavedLicenseKey(type, null);
				}
				catch (SecurityException e) { }
				if (rtk != null)
				{
					// The key gets a trailing NUL before being turned into bytes in the system
					// default encoding.
					lic = new ibe160C.Y(Encoding.Default.GetBytes(rtk + "\0"));
					Gisbreceiver comp = (Gisbreceiver) instance;
					comp.RuntimeLicense = rtk;
				}
				if (lic != null)
				{
					return lic;
				}
			}
			if (lic == null)
			{
				rtk = null;
				try
				{
					rtk = ibe160C.n.E(98, type, ref dwEax);
				}
				catch (Exception e) { }
				if (rtk != null)
				{
					context.SetSavedLicenseKey(type, rtk);
				}
			}
			// Reached whether or not a key was found, and the found key is not passed to this
			// license.
			return new ibe160C.Y(null);
		}
	}
}
