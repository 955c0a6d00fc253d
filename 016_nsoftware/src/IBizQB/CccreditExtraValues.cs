/*
 * Supplies component licenses. At runtime it tries the saved key, or a key from ibq42ba.a when
 * there is no entry assembly, and returns it wrapped in an ibq42z if one exists. Otherwise it
 * stores any newly fetched key in the context and returns an ibq42z built from null.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using System.Windows.Forms;
using nsoftware.core.j2cs;
namespace nsoftware.IBizQB {
class CccreditExtraValues : LicenseProvider {
public override License GetLicense(LicenseContext context, Type type, Object instance, bool allowExceptions) {
nsoftware.core.ibq42z result = null;
int dummyAssembly = 0;
if (context != null) {
if (context.UsageMode == LicenseUsageMode.Runtime) {
String licenseInfo = context.GetSavedLicenseKey(type, null);
if (licenseInfo == null && Assembly.GetEntryAssembly() == null) {
licenseInfo = nsoftware.core.ibq42ba.a(34, type, ref dummyAssembly);
}
if (licenseInfo != null) {
result = new nsoftware.core.ibq42z(nsoftware.core.ibq42bt.c(nsoftware.core.j2cs.ibq42d.a(licenseInfo + "\0")));
}
nsoftware.core.ibq42ba.a(34, type, result);
if (result != null) {
return result;
}
}
if (result == null) {
String key = null;
try {
key = nsoftware.core.ibq42ba.a(34, type, ref dummyAssembly);
}
catch (Exception) {
}

if (key != null) {
context.SetSavedLicenseKey(type, key);
}

}

return new nsoftware.core.ibq42z(null);
}

// Reached only when context is null, so null is returned.
return result;
}

}
}
