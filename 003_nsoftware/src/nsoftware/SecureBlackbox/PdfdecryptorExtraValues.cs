/*
 * Provides licenses for Pdfdecryptor components through LicenseProvider: at runtime, a key saved
 * in the context is used and copied to RuntimeLicense; otherwise a looked-up key is saved back
 * into the context.
 */
using System.ComponentModel;

namespace nsoftware.SecureBlackbox
{
internal sealed class PdfdecryptorExtraValues : LicenseProvider
{
  public override License GetLicense(LicenseContext context, System.Type type, object instance, bool allowExceptions)
  {
    int __ret = 0;
    sbx220w.K __klbf = null;

    if (null == context)
      return null;

    if (context.UsageMode == LicenseUsageMode.Runtime)
			{
			string lk = null;
			try
			    {
			    // A SecurityException here is swallowed, so denied access behaves as if no key was
			    // saved.
			    lk = context.GetSavedLicenseKey(type, null);
			    }
			    catch (System.Security.SecurityException) { }
			if (lk != null)
				{
				// The key is passed as null-terminated bytes.
				__klbf = new sbx220w.K(System.Text.Encoding.Default.GetBytes(lk + "\0"));
				
				var pinstance = (Pdfdecryptor) instance;
				pinstance.RuntimeLicense = lk;
				}
				
			if (__klbf != null)
		    	return __klbf;
		    	}
    if (__klbf == null)
			{
			string __key = null;
			try
		  {
		  __key = sbx220w.f.S(794, type, ref __ret);
				}
			catch (System.Exception) { }

			if (__key != null)
			    context.SetSavedLicenseKey(type, __key);
			}
		
		return new sbx220w.K(null);
  }
}
}
