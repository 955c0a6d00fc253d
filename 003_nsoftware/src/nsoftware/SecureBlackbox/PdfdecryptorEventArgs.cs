/*
 * Supplies license objects for a Passwordvault component and defines the argument objects passed
 * to Pdfdecryptor event handlers. At runtime GetLicense first tries a saved key. If that yields
 * nothing, it asks sbx220w.f.S for a key and stores any result in the context. The type editor
 * passes editing to its base X with the same constant 411 that GetLicense passes to S. The event
 * argument classes expose internally set fields, and only a few of them have setters a handler can
 * use.
 */
using System;
using System.Text;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Windows.Forms.Design;
using System.Reflection;
using System.Windows.Forms;
namespace nsoftware.SecureBlackbox {
internal sealed class PasswordvaultExtraValues : LicenseProvider {
public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions)
{
// licenseFlags is only passed by ref to S, and its value afterwards is never read.
int licenseFlags = 0;
sbx220w.K target = ((sbx220w.K)(null));
// skip holds an inverted condition, so each block runs only when skip is false; a null context
// returns a null License at once.
bool skip = (!(((context)==(null))));
if (!skip){
return ((License)(null));
}
// Only runtime use reads a saved key; any other usage mode goes straight to the second block.
skip = (!(((context.UsageMode)==(LicenseUsageMode.Runtime))));
string ret;
if (!skip){
ret = ((string)(null));
try {
// A SecurityException is swallowed, which leaves ret null, the same as finding no saved key.
ret = context.GetSavedLicenseKey(type, ((Assembly)(null)));
}
catch(System.Security.SecurityException){
}
skip = ((ret)==(null));
if (!skip){
// A trailing NUL is added before conversion with the system default encoding, so a key "abc" gives
// four bytes.
target = ((new sbx220w.K(Encoding.Default.GetBytes(((ret)+("\0"))))));
// instance must be a Passwordvault: another type throws InvalidCastException here, and null fails
// on the next line.
Passwordvault target_unconv = ((Passwordvault)(instance));
target_unconv.RuntimeLicense = ret;
}
// target is still null only when no saved key was found.
skip = ((target)==(null));
if (!skip){
return target;
}
}
// Runs at design time or when no saved key was found; an exception from S is swallowed, and then
// nothing is saved.
skip = (!(((target)==(null))));
if (!skip){
ret = ((string)(null));
try {
ret = sbx220w.f.S(411, type, ref licenseFlags);
}
catch(System.Exception){
}
skip = ((ret)==(null));
if (!skip){
context.SetSavedLicenseKey(type, ret);
}
}
// Whatever happened above, the result here is a new K built from null.
return ((License)(((License)(((object)(((new sbx220w.K(null)))))))));
}
}
[System.Runtime.InteropServices.ComVisible(false)]
public class AboutPasswordvaultTypeEditor : sbx220w.n {
public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
{
return X(411, context, provider, value);
}
}
/// <summary>
///The event args class for the SupercoreIntercept event of a Pdfdecryptor component.
/// </summary>
public class PdfdecryptorSupercoreInterceptEventArgs : EventArgs {
internal int _opId;
public int OpId{
get { return _opId; }
}
/// <summary>
/// Backs the Charset property below, the only settable member of this class.
/// </summary>
internal string _charset = ((string)(null));
public string Id{
get { return _id; }
}
internal string _id = ((string)(null));
public object Obj{
get { return _obj; }
}
internal object _obj = ((object)(null));
public string Charset{
get { return _charset; }
set { _charset = value; }
}
}
/// <summary>
///The event args class for the PdfdecryptorDocumentLoaded event of a Pdfdecryptor component.
/// </summary>
public class PdfdecryptorDocumentLoadedEventArgs : EventArgs {
internal string Charset = ((string)(null));
public bool Cancel{
get { return _Cancel; }
// Unlike the other members, this one can be set by a handler.
set { _Cancel = value; }
}
internal bool _Cancel = false;
}
/// <summary>
///The event args class for the PdfdecryptorEncrypted event of a Pdfdecryptor component.
/// </summary>
public class PdfdecryptorEncryptedEventArgs : EventArgs {
internal string Charset = ((string)(null));
internal bool _CertUsed = false;
public bool CertUsed{
get { return _CertUsed; }
}
internal string _IssuerRDN = ((string)(null));
public string IssuerRDN{
get { return _IssuerRDN; }
}
internal byte[] _SerialNumber = ((byte[])(null));
public byte[] SerialNumber{
get { return _SerialNumber; }
}
internal byte[] _SubjectKeyID = ((byte[])(null));
public byte[] SubjectKeyID{
get { return _SubjectKeyID; }
}
internal bool _NeedCredential = false;
public bool NeedCredential{
get { return _NeedCredential; }
}
internal bool _SkipThis = false;
public bool SkipThis{
get { return _SkipThis; }
// The only writable member here, next to read-only certificate details.
set { _SkipThis = value; }
}
}
/// <summary>
///The event args class for the PdfdecryptorError event of a Pdfdecryptor component.
/// </summary>
public class PdfdecryptorErrorEventArgs : EventArgs {
internal string Charset = ((string)(null));
internal int _ErrorCode = 0;
public int ErrorCode{
get { return _ErrorCode; }
}
internal string _Description = ((string)(null));
public string Description{
get { return _Description; }
}
}
/// <summary>
///The event args class for the PdfdecryptorExternalDecrypt event of a Pdfdecryptor component.
/// </summary>
public class PdfdecryptorExternalDecryptEventArgs : EventArgs {
internal string Charset = ((string)(null));
internal string _OperationId = ((string)(null));
public string OperationId{
get { return _OperationId; }
}
internal string _Algorithm = ((string)(null));
public string Algorithm{
get { return _Algorithm; }
}
internal string _Pars = ((string)(null));
public string Pars{
get { return _Pars; }
}
internal string _EncryptedData = ((string)(null));
public string EncryptedData{
get { return _EncryptedData; }
}
internal string _Data = ((string)(null));
public string Data{
get { return _Data; }
// Data is the only member of this class a handler can assign.
set { _Data = value; }
}
}
/// <summary>
///The event args class for the PdfdecryptorNotification event of a Pdfdecryptor component.
/// </summary>
public class PdfdecryptorNotificationEventArgs : EventArgs {
internal string Charset = ((string)(null));
internal string _EventID = ((string)(null));
public string EventID{
get { return _EventID; }
}
internal string _EventParam = ((string)(null));
public string EventParam{
get { return _EventParam; }
}
}
}
