/*
 * Supplies licenses for an item component. At runtime it reuses a key saved in the license context
 * and records it on the instance. When no saved key is found, it tries to obtain a new key, saves
 * it in the context, and returns an empty license blob.
 */
using System;
using System.ComponentModel;

namespace nsoftware.ZenviRio
{
	/// <summary>
	/// Summary description for ItemLicenseProvider.
	/// </summary>
	sealed class ItemExtraValues: LicenseProvider
	{
		public override License GetLicense(LicenseContext context,
		Type type, object instance, bool allowExceptions)
		{
			int status = 0;
			App.Transactions.LicenseBlob license = null;

			// Without a context there is nowhere to read or save a key, so no license is returned.
			if (context == null)
			{
				return null;
			}

			if (context.UsageMode == LicenseUsageMode.Runtime)
			{
				string key;
				key = null;

				try
				{
					// A security exception is swallowed so that the code below treats it the same
					// as having no saved key.
					key = context.GetSavedLicenseKey(type, null);
				}
				catch(System.Security.SecurityException)
				{
				}

				if(key != null)
				{
					// The trailing NUL terminates the key bytes. The instance must be an Item, or
					// the cast below throws.
					license = new App.Transactions.LicenseBlob(System.Text.Encoding.Default.GetBytes(key + "\0"));
					Item item = (Item) instance;
					item.RuntimeLicense = key;
				}

				if(license != null)
				{
				  return license;
				}
			}

			if (license == null)
			{
				string newKey = null;
				try
				{
					// Any failure leaves newKey null, so nothing is saved and the empty blob is
					// still returned.
					newKey = App.Transactions.LicenseKeyGenerator.B(65, type, ref status);
				}
				catch(Exception)
				{
				}

				if (newKey != null)
				{
				  context.SetSavedLicenseKey(type, newKey);
				}
			}

			return new App.Transactions.LicenseBlob(null);
		}
	}
}
