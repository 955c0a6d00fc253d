/*
 * Supplies a license provider for the Twofish component and argument classes for XML encryption
 * events. At runtime the provider reads the saved key and stores it on the component. Otherwise it
 * asks LicenseKeys.C for a key and saves it to the context. The event-argument classes expose
 * read-only properties over internal fields that other code fills in.
 */
using System;
using System.Runtime;
using System.IO.Compression;
using System.Reflection;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.ComponentModel;
using XmlEncryption;
#pragma warning disable CA1901
namespace nsoftware.@async.IPWorksEncrypt {
internal sealed class TwofishExtraValues : LicenseProvider {
public override System.ComponentModel.License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions)
{
LicenseData l = null;
// A null context yields null instead of a license object.
if (context == null) return null;
if (context.UsageMode == LicenseUsageMode.Runtime) {
string lk = null;
// Any failure to read the key is swallowed, which leaves lk null so the lookup falls through to
// the later branch.
try { lk = context.GetSavedLicenseKey(type, (Assembly) null); }
catch (Exception) { }
if (lk != null)
{
// A null terminator is appended to the key before it is encoded into bytes.
l = new LicenseData(Encoding.Default.GetBytes(lk + "\0"));
// The instance must be a Twofish, or this cast throws InvalidCastException.
Twofish ctl = (Twofish) instance;
ctl.RuntimeLicense = lk;
}
if (l != null) return l;
}
// This branch runs at design time or when no runtime key was saved.
if (l == null)
{
string k = null;
int ret = 0;
try { k = LicenseKeys.C(31, type, ref ret); }
catch (Exception) { }
if (k != null) context.SetSavedLicenseKey(type, k);
}
// When no runtime key was found, the result is a LicenseData built from null, never null itself.
return new LicenseData(null);
}
}
public class XMLEncryptEncryptedDataInfoEventArgs : EventArgs
{
  internal string Charset = null;
  internal string _EncryptedDataId = null;
  internal int _Scope = 0;
  internal string _MIMEType = null;
  public string EncryptedDataId { get { return _EncryptedDataId; } }
  public int Scope { get { return _Scope; } }
  public string MIMEType { get { return _MIMEType; } }
}
public class XMLEncryptErrorEventArgs : EventArgs
{
  internal string Charset = null;
  internal int _ErrorCode = 0;
  internal string _Description = null;
  public int ErrorCode { get { return _ErrorCode; } }
  public string Description { get { return _Description; } }
}
public class XMLEncryptProgressEventArgs : EventArgs
{
  internal string Charset = null;
  internal long _BytesProcessed = 0;
  internal int _PercentProcessed = 0;
  internal int _Operation = 0;
  internal bool _IsEOF = false;
  public long BytesProcessed { get { return _BytesProcessed; } }
  public int PercentProcessed { get { return _PercentProcessed; } }
  public int Operation { get { return _Operation; } }
  /// <summary>
  /// IsEOF is the only settable property, so a handler can write a value back.
  /// </summary>
  public bool IsEOF { get { return _IsEOF; } set { _IsEOF = value; } }
}
public class XMLEncryptStatusEventArgs : EventArgs
{
  internal string Charset = null;
  internal string _Message = null;
  public string Message { get { return _Message; } }
}
}
#pragma warning restore CA1901
