/*
 * Provides a license provider for Websocket and a set of About type editors. At runtime the
 * provider first tries the license key saved in the context. A key found there is copied onto the
 * Websocket instance and returned as a license. Otherwise it asks norsaRix.Y.O for a key and saves
 * any result back to the context. Each editor forwards EditValue to the inherited u with its own
 * fixed integer.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Drawing.Design;

namespace nsoftware.IPWorks {
  #pragma warning disable 1591 

  internal sealed class WebsocketExtraValues : LicenseProvider 
  {
    /// <summary>
    /// Returns null for a null context and a key-based license at runtime when a key is saved;
    /// every other path ends with a license built from null. The instance must be a Websocket, or
    /// the cast throws.
    /// </summary>
    public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions)
    { 
      norsaRix.R lic = null;
      String licstr = null; 
      int ld = 0;

      if (context == null)
        return null;
      else if (context.UsageMode==LicenseUsageMode.Runtime)
      {
        licstr = null;
        try
        {
          // A SecurityException is swallowed, so lacking permission behaves as if no key were
          // saved.
          licstr = context.GetSavedLicenseKey(type, null);
        }
        catch (System.Security.SecurityException) { }

        if (licstr != null)
        {
          // The key is encoded with the platform default encoding plus a trailing NUL character.
          lic = new norsaRix.R(System.Text.Encoding.Default.GetBytes(licstr + '\0'));
          ((Websocket)instance).RuntimeLicense = licstr;
        }
        
        if (lic != null)
          return lic;
      }

      if (lic == null)
      {
        licstr = null; 
        ld = 0;
        try
        {
         // Any exception leaves licstr null, so nothing is saved to the context.
         licstr = norsaRix.Y.O(20, type, ref ld);
        }
        catch (System.Exception) { }

        if(licstr != null)
            context.SetSavedLicenseKey(type, licstr);
      }

      return new norsaRix.R(null);
    }
  }

  #pragma warning restore 1591



					[ComVisible(false)]
				public class AboutWebsocketTypeEditor : norsaRix.T
	{
		/// <summary>
		/// Passes this editor's fixed integer and all arguments to the inherited u and returns its
		/// result unchanged.
		/// </summary>
		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value) {
			return u(20, context, provider, value);
		}
	}

					[ComVisible(false)]
				public class AboutWebuploadTypeEditor : norsaRix.T
	{
		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value) {
			return u(51, context, provider, value);
		}
	}

					[ComVisible(false)]
				public class AboutWhoisTypeEditor : norsaRix.T
	{
		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value) {
			return u(53, context, provider, value);
		}
	}

					[ComVisible(false)]
				public class AboutXmlTypeEditor : norsaRix.T
	{
		internal static int[] vy;

		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value) {
			return u(82, context, provider, value);
		}
	}

					[ComVisible(false)]
				public class AboutXmppTypeEditor : norsaRix.T
	{
		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value) {
			return u(70, context, provider, value);
		}
	}
}
