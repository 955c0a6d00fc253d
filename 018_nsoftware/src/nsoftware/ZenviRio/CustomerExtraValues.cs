/*
 * Licenses components at runtime by reading the context's saved key, wrapping it in a LicenseBlob
 * and copying it onto the Customer instance. When no saved key is found, or in design mode, it
 * asks LicenseKeyGenerator.B for a key and saves that to the context.
 */
namespace nsoftware.ZenviRio
{
	using System;
	using System.ComponentModel;

	using App.Transactions;

	#region CustomerExtraValues
	internal sealed class CustomerExtraValues : LicenseProvider
	{
		public override License GetLicense(LicenseContext context, Type type, object instance,
			bool allowExceptions)
		{
			int _err = 0;

			/* Locals */
			LicenseBlob _licfile = null;
			string _lickey;

			if (null == context) return null;

			if (LicenseUsageMode.Runtime == context.UsageMode)
			{
				_lickey = null;
				try { _lickey = context.GetSavedLicenseKey(type, null); } catch (System.Security.SecurityException) {}
				if (null != _lickey)
				{
					// The key is encoded with the system default encoding plus a trailing null
					// character.
					_licfile = new LicenseBlob(System.Text.Encoding.Default.GetBytes(_lickey + "\0"));
					// The cast throws unless the instance is a Customer.
					Customer _lic = (Customer)instance;
					_lic.RuntimeLicense = _lickey;
				}
				if (null != _licfile) return _licfile;
			}

			if (_licfile == null)
			{
				_lickey = null;
				// Any failure leaves the key null, so nothing is saved.
				try { _lickey = LicenseKeyGenerator.B(36, type, ref _err); } catch { }
				if (null != _lickey)
				{
					context.SetSavedLicenseKey(type, _lickey);
				}
			}

			return new LicenseBlob(null);
		}
	}
#endregion
}
