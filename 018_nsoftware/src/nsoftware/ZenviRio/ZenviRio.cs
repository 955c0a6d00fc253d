/*
 * Holds event-argument classes that carry error, status, warning and SSL certificate details to
 * handlers, a license provider for the Address component, and design-time type editors that pass a
 * numeric selector to a base-class routine. Each event-argument class exposes read-only properties
 * over internal fields, so code in this assembly fills them before raising an event. Accept on the
 * SSL server authentication arguments is the only property a handler can set. The license provider
 * first tries a saved runtime key and then falls back to a key generator, saving any key that
 * generator returns.
 */
namespace nsoftware.ZenviRio {
[System.Runtime.InteropServices.ComVisible(false)]
public class AboutAccountTypeEditor : App.Transactions.TypeEditorBase { public override object EditValue(System.ComponentModel.ITypeDescriptorContext context, System.IServiceProvider provider, object value) { return p(74, context, provider, value); } }
public class AddressErrorEventArgs : System.EventArgs
{
public int ErrorCode { get {
return _ErrorCode;
} }

public string Description { get {
return _Description;
} }

internal string Charset = null;
internal int _ErrorCode = 0;
internal string _Description = null;
}


internal sealed class AddressExtraValues : System.ComponentModel.LicenseProvider
{
public override System.ComponentModel.License GetLicense (System.ComponentModel.LicenseContext context, System.Type type, object instance, bool allowExceptions)
{
int p = 0;
App.Transactions.LicenseBlob localLic = null;
// A null context returns no license at all, not an empty blob.
if (null == context)
{
   return null;
}

if (context.UsageMode == System.ComponentModel.LicenseUsageMode.Runtime)
{
   string s = null;
   // A SecurityException is swallowed and leaves s null, so control falls through to key
   // generation.
   try
   {
      s = context.GetSavedLicenseKey(type, null);
   }
   catch (System.Security.SecurityException)
   {
   }

   if (s != null)
   {
      // The key text gets a trailing NUL and is encoded with the platform default encoding. The
      // cast on the next line throws if instance is not an Address.
      localLic = (new App.Transactions.LicenseBlob(System.Text.Encoding.Default.GetBytes(s + "\0")));
      Address olic = (Address)instance;
      olic.RuntimeLicense = s;
   }


   if (localLic != null)
      return localLic;
}

// This is reached at design time, or at runtime when no saved key was found. A generator exception
// leaves key null, and then nothing is saved.
if (localLic == null)
{
   string key = null;
   try
   {
     key = App.Transactions.LicenseKeyGenerator.B(71, type, ref p);
   }
   catch (System.Exception)
   {
   }

   if (key != null)
      context.SetSavedLicenseKey(type, key);
}

// Every path that reaches here returns the same blob built from null, even after a key was
// generated and saved.
return new App.Transactions.LicenseBlob(null);
}
}

[System.Runtime.InteropServices.ComVisible(false)]
public class AboutAddressTypeEditor : App.Transactions.TypeEditorBase { public override object EditValue(System.ComponentModel.ITypeDescriptorContext context, System.IServiceProvider provider, object value) { return p(71, context, provider, value); } }
public class AdjustinventoryErrorEventArgs : System.EventArgs
{
public int ErrorCode { get {
return _ErrorCode;
} }

public string Description { get {
return _Description;
} }

internal string Charset = null;
internal int _ErrorCode = 0;
internal string _Description = null;
}


public class AdjustinventorySSLServerAuthenticationEventArgs : System.EventArgs
{
public byte[] CertEncodedB { get {
return _CertEncodedB;
} }

public string CertEncoded { get {
// The text form is computed from the raw bytes and Charset on each read, not stored.
return App.Transactions.CertificateTextEncoder.G(CertEncodedB, Charset);
} }

public string CertSubject { get {
return _CertSubject;
} }

public string CertIssuer { get {
return _CertIssuer;
} }

public string Status { get {
return _Status;
} }

public bool Accept { 
get { return _Accept; }
set { _Accept = value; }
}

internal string Charset = null;
internal byte[] _CertEncodedB = null;
internal string _CertSubject = null;
internal string _CertIssuer = null;
internal string _Status = null;
/// <summary>
/// Accept is false until a handler sets it.
/// </summary>
internal bool _Accept = false;
}


public class AdjustinventorySSLStatusEventArgs : System.EventArgs
{
public string Message { get {
return _Message;
} }

internal string Charset = null;
internal string _Message = null;
}


public class AdjustinventoryStatusEventArgs : System.EventArgs
{
public string Message { get {
return _Message;
} }

internal string Charset = null;
internal string _Message = null;
}


public class AdjustinventoryWarningEventArgs : System.EventArgs
{
internal static char[] WarningChars;
public int Code { get {
return _Code;
} }

public string Description { get {
return _Description;
} }

internal string Charset = null;
internal int _Code = 0;
internal string _Description = null;
}


}
