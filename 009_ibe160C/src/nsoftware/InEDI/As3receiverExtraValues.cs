/*
 * Provides the license check for As3receiver and a type editor that hands editing to the inherited
 * be method. At runtime, GetLicense first uses a key saved in the license context and copies it
 * onto the receiver instance. Otherwise it asks ibe160C.n.E for a key and stores it in the
 * context.
 */
namespace nsoftware.InEDI {
	using System;
	using System.Text;
	using System.Runtime.InteropServices;
	using System.ComponentModel;
	
	internal sealed class As3receiverExtraValues : LicenseProvider
	{
		public override System.ComponentModel.License GetLicense(System.ComponentModel.LicenseContext context, System.Type type, object instance, bool allowExceptions)
		{
			int ver = 0;
			
			ibe160C.Y key = null;
			
			if(context == null)
				return null;
			
			if(context.UsageMode == LicenseUsageMode.Runtime)
				{
					string savedKey = null;
				// A SecurityException here is swallowed, so savedKey stays null and the code falls
				// through to the key lookup.
				try
				{savedKey = context.GetSavedLicenseKey(type, null); }
					catch(System.Security.SecurityException)
				{
					}
					
					if(savedKey != null)
					{
						key = new ibe160C.Y(System.Text.Encoding.Default.GetBytes(savedKey + (char)(0)));
						// The cast assumes instance is an As3receiver; any other non-null object
						// throws InvalidCastException.
						As3receiver receiver = ((As3receiver)(instance));
						receiver.RuntimeLicense = savedKey;
					}
					
					if(key != null)
						return key;
			}
			
			if(key == null)
			{
				string licenseKey = null;
				try { licenseKey = ibe160C.n.E(94, type, ref ver); } catch(Exception) { }
				
				if(licenseKey != null)
					context.SetSavedLicenseKey(type, licenseKey);
			}
			
			// Reached whenever no saved key was used, even if a key was just saved above.
			return new ibe160C.Y(null);
		}
		}
		
	[ComVisible(false)]
		public class AboutAs3receiverTypeEditor : ibe160C.I
		{
			public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
			{
				return be(94, context, provider, value);
			}
			}
			
	} //end namespace
