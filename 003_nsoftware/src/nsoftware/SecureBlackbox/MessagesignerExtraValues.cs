namespace nsoftware.SecureBlackbox
{
	using System;
	using System.ComponentModel;
	using System.Security;
	using System.Security.Permissions;
	using System.Text;

	using sbx220w;



	/// <summary>
	/// Licence provider for Messagesigner. Runtime keys saved in the licence context are tried
	/// first, and the design-time lookup runs only when none is found.
	/// </summary>
	[SecurityPermissionAttribute(SecurityAction.LinkDemand, UnmanagedCode=true)]
	[SecurityPermissionAttribute(SecurityAction.InheritanceDemand, UnmanagedCode=true)]
	internal sealed class MessagesignerExtraValues : LicenseProvider
	{
		[SecurityPermissionAttribute(SecurityAction.LinkDemand, UnmanagedCode=true)]
		[SecurityPermissionAttribute(SecurityAction.InheritanceDemand, UnmanagedCode=true)]
		public override License GetLicense(LicenseContext context, Type type, object instance, 
			bool allowExceptions)
		{
			int ret_code = 0;
			License lic = null;

			// There is no context to read a saved key from or store one in.
			if(context == null)
			{
				return null; 
			}

			// to save some runtime resources, try to get a runtime license first
			if(context.UsageMode == LicenseUsageMode.Runtime)
			{
				string key = null;
				try 
				{
					// A SecurityException means no runtime key is saved, so it falls through to
					// the design-time path.
					key = context.GetSavedLicenseKey(type, null);
				}
				catch (System.Security.SecurityException)
				{
					// it is OK here, no runtime license found
				}

				if(key != null)
				{
					// The key is passed as bytes with a trailing NUL, so the licence receives a
					// zero-terminated string.
					lic = new ComponentLicense(Encoding.Default.GetBytes(key+"\x00"));
					// The instance must be a Messagesigner, or this cast throws
					// InvalidCastException.
					Messagesigner obj = (Messagesigner) instance;
					obj.RuntimeLicense = key;
				}

				if(lic != null)
				{
					return lic;
				}
			}


			// if we are here, we need to get a design-time license or everything failed
			if(lic == null) 
			{
				String lic_key = null;
				try 
				{
					lic_key = MessagesignerLicenseChecker.GetDesignLicenseKey(0x115, type, ref ret_code);
				}
				catch(Exception)
				{
					// it is OK here too, no design license found
				}

				if(lic_key != null)
				{
					// Saving the key in the context lets later runtime calls find it through
					// GetSavedLicenseKey.
					context.SetSavedLicenseKey(type, lic_key);
				}
			}

			return new ComponentLicense(null);
		}
	} // MessagesignerExtraValues
} // nsoftware.SecureBlackbox
