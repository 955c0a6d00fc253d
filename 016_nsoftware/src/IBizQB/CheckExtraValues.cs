using System;
using System.ComponentModel;
using System.ComponentModel.Design;

using nsoftware.core;
using nsoftware.core.j2cs;

namespace nsoftware.IBizQB{
  /// <summary>
  /// Licence provider for a type. It returns null only when no context is given; every other path
  /// returns a licence object.
  /// </summary>
  class CheckExtraValues : LicenseProvider{

    public override License GetLicense(LicenseContext context, Type type, Object instance, bool allowExceptions){
      int i = 0;

    ibq42z lic = null;
    if (context == null)  return lic;

    if (context.UsageMode == LicenseUsageMode.Runtime){
        // We first look to see if a key was saved in the context...
        String key = (String)context.GetSavedLicenseKey(type, null);
        // The fallback lookup runs only when nothing was saved and there is no entry assembly, as
        // when an unmanaged host such as ASP.NET starts the process.
        if (key == null && System.Reflection.Assembly.GetEntryAssembly() == null) key = ibq42ba.a(32, type, ref i);
        if(key!=null) lic = new ibq42z(ibq42bt.c(ibq42d.a(key+"\0")));
        ibq42ba.a(32, type, lic);
    }

    if (lic == null){ // No key found...
        // Try to Load a key from an embedded resource (without displaying a dialog)...
        String defaultKey = null;
        try{
             defaultKey = (String)ibq42ba.a(32, type, ref i);
        } catch (Exception){}//empty catch is ok to use in .NET for silently failing on design-time only features.
        // If Quiet type resource embeded, remember it in the license context so we don't have to perform this work again...
        if (defaultKey != null)
            context.SetSavedLicenseKey(type, (String)defaultKey);

        // With no key found, a licence object is still built, from a null argument.
        lic = new ibq42z(null);
    }
  return lic;
  }
  }
}
