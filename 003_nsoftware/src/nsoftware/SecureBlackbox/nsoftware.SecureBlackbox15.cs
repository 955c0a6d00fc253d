/*
 * Supplies license objects for a set of components through the System.ComponentModel licensing
 * mechanism, with one sealed LicenseProvider subclass per component and the same GetLicense logic
 * in each. At runtime a provider first asks the LicenseContext for a key saved under the requested
 * type; if one exists, it wraps the key bytes in a z, copies the key string into the component's
 * RuntimeLicense property and returns that object. Otherwise it gets a key string from o.x,
 * passing a number fixed per class together with the type, stores any non-null result back into
 * the context, and returns a z built from null. A null context yields null before any of this.
 */
using velsaNo;
namespace nsoftware.SecureBlackbox {
/// <summary>
/// GetLicense for OfficeSigner. The local az stays null until a saved key is found, and that alone
/// decides which of the two branches below produces the result.
/// </summary>
internal sealed class OfficeSignerExtraValues : System.ComponentModel.LicenseProvider{public override System.ComponentModel.License GetLicense(System.ComponentModel.LicenseContext context,System.Type type,object instance,bool allowExceptions) {int on=0;z az=null;if( ( null==context ) ) {
// The null return happens before any lookup or access to the instance. The saved-key path that
// follows runs only in Runtime usage mode, so any other mode goes straight to the o.x branch.
return null;}if( System.ComponentModel.LicenseUsageMode.Runtime==context.UsageMode ) {
string key=null;try {
// Any exception from the lookup is caught and dropped, leaving key null, so control falls through
// to the o.x branch exactly as if no key had been saved.
key=( context.GetSavedLicenseKey( type,null ) );}catch( System.Exception x ) {
}
 if( null!=key ) {
// The key is encoded with the default code page and a trailing NUL character is added before the
// bytes go to z, so a 10-character ASCII key gives an 11-byte array. The instance must be an
// OfficeSigner: the cast throws for any other type, and a null instance fails on the property
// assignment.
az=new z( System.Text.Encoding.Default.GetBytes( key + "\0" ) );OfficeSigner ctrl=(OfficeSigner)instance;ctrl.RuntimeLicense=key;}
// Here az is non-null only when a saved key was found, so a found key returns at this point and
// never reaches the o.x call.
if( null!=az ) {
// Control reaches this test only with az still null, which covers both non-Runtime usage and
// Runtime usage without a saved key.
return az;}}if( null==az ) {
string runtimelicense=null;try {
// o.x receives 811, the component type and the local on by reference. If it throws, runtimelicense
// stays null and nothing is saved.
runtimelicense=o.x(811,type,ref on);}catch( System.Exception x ) {
}
 if( null!=runtimelicense ) {
// A non-null key is stored in the context under this type, where GetSavedLicenseKey in the runtime
// branch looks keys up. Whether or not one was stored, the caller gets a z built from null, so
// this path never returns null itself.
context.SetSavedLicenseKey(type, runtimelicense);}}return new z( null );}}
/// <summary>
/// Same provider logic for OfficeVerifier; only the cast target and the number passed to o.x differ
/// from the class above.
/// </summary>
internal sealed class OfficeVerifierExtraValues : System.ComponentModel.LicenseProvider{public override System.ComponentModel.License GetLicense(System.ComponentModel.LicenseContext context,System.Type type,object instance,bool allowExceptions) {int on=0;z az=null;if( ( null==context ) ) {
return null;}if( System.ComponentModel.LicenseUsageMode.Runtime==context.UsageMode ) {
string key=null;try {
key=( context.GetSavedLicenseKey( type,null ) );}catch( System.Exception x ) {
}
 if( null!=key ) {
// RuntimeLicense receives the string as read from the context, without the NUL that was added only
// for the bytes given to z.
az=new z( System.Text.Encoding.Default.GetBytes( key + "\0" ) );OfficeVerifier ctrl=(OfficeVerifier)instance;ctrl.RuntimeLicense=key;}
if( null!=az ) {
return az;}}if( null==az ) {
string runtimelicense=null;try {
// This class passes 812, one above the OfficeSigner provider's 811. Every provider in this file
// passes its own number here.
runtimelicense=o.x(812,type,ref on);}catch( System.Exception x ) {
}
 if( null!=runtimelicense ) {
context.SetSavedLicenseKey(type, runtimelicense);}}return new z( null );}}
/// <summary>
/// Provider for OTPClient. The saved-key lookup is keyed by the type argument, so a key saved for
/// one component type is not returned when another type is requested.
/// </summary>
internal sealed class OTPClientExtraValues : System.ComponentModel.LicenseProvider{public override System.ComponentModel.License GetLicense(System.ComponentModel.LicenseContext context,System.Type type,object instance,bool allowExceptions) {int on=0;z az=null;if( ( null==context ) ) {
return null;}if( System.ComponentModel.LicenseUsageMode.Runtime==context.UsageMode ) {
string key=null;try {
key=( context.GetSavedLicenseKey( type,null ) );}catch( System.Exception x ) {
}
 if( null!=key ) {
// A saved key is applied to the instance only after z has been constructed, so an exception thrown
// by z's constructor would leave RuntimeLicense unchanged.
az=new z( System.Text.Encoding.Default.GetBytes( key + "\0" ) );OTPClient ctrl=(OTPClient)instance;ctrl.RuntimeLicense=key;}
if( null!=az ) {
return az;}}if( null==az ) {
string runtimelicense=null;try {
// OTPClient passes 201 and the OTPServer provider passes 202. No result from o.x is checked beyond
// null before it is saved.
runtimelicense=o.x(201,type,ref on);}catch( System.Exception x ) {
}
 if( null!=runtimelicense ) {
context.SetSavedLicenseKey(type, runtimelicense);}}return new z( null );}}
/// <summary>
/// Provider for OTPServer, following the same order: null context check, runtime saved-key lookup,
/// then the o.x fallback.
/// </summary>
internal sealed class OTPServerExtraValues : System.ComponentModel.LicenseProvider{public override System.ComponentModel.License GetLicense(System.ComponentModel.LicenseContext context,System.Type type,object instance,bool allowExceptions) {int on=0;z az=null;if( ( null==context ) ) {
return null;}if( System.ComponentModel.LicenseUsageMode.Runtime==context.UsageMode ) {
string key=null;try {
key=( context.GetSavedLicenseKey( type,null ) );}catch( System.Exception x ) {
}
 if( null!=key ) {
// In Runtime mode with a saved key, this is the only place the OTPServer instance is touched. The
// fallback branch never reads or writes the instance.
az=new z( System.Text.Encoding.Default.GetBytes( key + "\0" ) );OTPServer ctrl=(OTPServer)instance;ctrl.RuntimeLicense=key;}
if( null!=az ) {
return az;}}if( null==az ) {
string runtimelicense=null;try {
// OTPServer passes 202. An exception from o.x is swallowed here too, giving the same outcome as a
// null result: nothing is saved, and a z from null is returned.
runtimelicense=o.x(202,type,ref on);}catch( System.Exception x ) {
}
 if( null!=runtimelicense ) {
context.SetSavedLicenseKey(type, runtimelicense);}}return new z( null );}}
/// <summary>
/// Provider for PasswordVault. Since allowExceptions is never consulted, the outcome on missing
/// keys is the same whatever the caller passes.
/// </summary>
internal sealed class PasswordVaultExtraValues : System.ComponentModel.LicenseProvider{public override System.ComponentModel.License GetLicense(System.ComponentModel.LicenseContext context,System.Type type,object instance,bool allowExceptions) {int on=0;z az=null;if( ( null==context ) ) {
return null;}if( System.ComponentModel.LicenseUsageMode.Runtime==context.UsageMode ) {
string key=null;try {
key=( context.GetSavedLicenseKey( type,null ) );}catch( System.Exception x ) {
}
 if( null!=key ) {
// The cast requires a PasswordVault instance; the key bytes passed to z depend on the machine's
// default encoding for any non-ASCII characters in the key.
az=new z( System.Text.Encoding.Default.GetBytes( key + "\0" ) );PasswordVault ctrl=(PasswordVault)instance;ctrl.RuntimeLicense=key;}
if( null!=az ) {
return az;}}if( null==az ) {
string runtimelicense=null;try {
// PasswordVault passes 411 to o.x.
runtimelicense=o.x(411,type,ref on);}catch( System.Exception x ) {
}
 if( null!=runtimelicense ) {
context.SetSavedLicenseKey(type, runtimelicense);}}return new z( null );}}
/// <summary>
/// Provider for PDFDecryptor.
/// </summary>
internal sealed class PDFDecryptorExtraValues : System.ComponentModel.LicenseProvider{public override System.ComponentModel.License GetLicense(System.ComponentModel.LicenseContext context,System.Type type,object instance,bool allowExceptions) {int on=0;z az=null;if( ( null==context ) ) {
return null;}if( System.ComponentModel.LicenseUsageMode.Runtime==context.UsageMode ) {
string key=null;try {
key=( context.GetSavedLicenseKey( type,null ) );}catch( System.Exception x ) {
}
 if( null!=key ) {
// The PDFDecryptor instance gets the saved key only in Runtime mode, so in any other mode its
// RuntimeLicense is left as it was.
az=new z( System.Text.Encoding.Default.GetBytes( key + "\0" ) );PDFDecryptor ctrl=(PDFDecryptor)instance;ctrl.RuntimeLicense=key;}
if( null!=az ) {
return az;}}if( null==az ) {
string runtimelicense=null;try {
// PDFDecryptor passes 794. The four PDF providers use 791 to 794, and this one takes the highest.
runtimelicense=o.x(794,type,ref on);}catch( System.Exception x ) {
}
 if( null!=runtimelicense ) {
context.SetSavedLicenseKey(type, runtimelicense);}}return new z( null );}}
/// <summary>
/// Provider for PDFEncryptor.
/// </summary>
internal sealed class PDFEncryptorExtraValues : System.ComponentModel.LicenseProvider{public override System.ComponentModel.License GetLicense(System.ComponentModel.LicenseContext context,System.Type type,object instance,bool allowExceptions) {int on=0;z az=null;if( ( null==context ) ) {
return null;}if( System.ComponentModel.LicenseUsageMode.Runtime==context.UsageMode ) {
string key=null;try {
key=( context.GetSavedLicenseKey( type,null ) );}catch( System.Exception x ) {
}
 if( null!=key ) {
az=new z( System.Text.Encoding.Default.GetBytes( key + "\0" ) );PDFEncryptor ctrl=(PDFEncryptor)instance;ctrl.RuntimeLicense=key;}
if( null!=az ) {
return az;}}if( null==az ) {
string runtimelicense=null;try {
// PDFEncryptor passes 793.
runtimelicense=o.x(793,type,ref on);}catch( System.Exception x ) {
}
 if( null!=runtimelicense ) {
context.SetSavedLicenseKey(type, runtimelicense);}}return new z( null );}}
/// <summary>
/// Provider for PDFSigner.
/// </summary>
internal sealed class PDFSignerExtraValues : System.ComponentModel.LicenseProvider{public override System.ComponentModel.License GetLicense(System.ComponentModel.LicenseContext context,System.Type type,object instance,bool allowExceptions) {int on=0;z az=null;if( ( null==context ) ) {
return null;}if( System.ComponentModel.LicenseUsageMode.Runtime==context.UsageMode ) {
string key=null;try {
key=( context.GetSavedLicenseKey( type,null ) );}catch( System.Exception x ) {
}
 if( null!=key ) {
// The cast target is PDFSigner; passing an instance of another PDF component to this provider
// throws InvalidCastException at this point.
az=new z( System.Text.Encoding.Default.GetBytes( key + "\0" ) );PDFSigner ctrl=(PDFSigner)instance;ctrl.RuntimeLicense=key;}
if( null!=az ) {
return az;}}if( null==az ) {
string runtimelicense=null;try {
// PDFSigner passes 791.
runtimelicense=o.x(791,type,ref on);}catch( System.Exception x ) {
}
 if( null!=runtimelicense ) {
context.SetSavedLicenseKey(type, runtimelicense);}}return new z( null );}}
/// <summary>
/// Provider for PDFVerifier.
/// </summary>
internal sealed class PDFVerifierExtraValues : System.ComponentModel.LicenseProvider{public override System.ComponentModel.License GetLicense(System.ComponentModel.LicenseContext context,System.Type type,object instance,bool allowExceptions) {int on=0;z az=null;if( ( null==context ) ) {
return null;}if( System.ComponentModel.LicenseUsageMode.Runtime==context.UsageMode ) {
string key=null;try {
key=( context.GetSavedLicenseKey( type,null ) );}catch( System.Exception x ) {
}
 if( null!=key ) {
az=new z( System.Text.Encoding.Default.GetBytes( key + "\0" ) );PDFVerifier ctrl=(PDFVerifier)instance;ctrl.RuntimeLicense=key;}
if( null!=az ) {
return az;}}if( null==az ) {
string runtimelicense=null;try {
// PDFVerifier passes 792.
runtimelicense=o.x(792,type,ref on);}catch( System.Exception x ) {
}
 if( null!=runtimelicense ) {
context.SetSavedLicenseKey(type, runtimelicense);}}return new z( null );}}
/// <summary>
/// Provider for PGPKeyManager. The four PGP providers pass numbers from 514 to 517, in an order
/// that does not follow the order of the classes.
/// </summary>
internal sealed class PGPKeyManagerExtraValues : System.ComponentModel.LicenseProvider{public override System.ComponentModel.License GetLicense(System.ComponentModel.LicenseContext context,System.Type type,object instance,bool allowExceptions) {int on=0;z az=null;if( ( null==context ) ) {
return null;}if( System.ComponentModel.LicenseUsageMode.Runtime==context.UsageMode ) {
string key=null;try {
key=( context.GetSavedLicenseKey( type,null ) );}catch( System.Exception x ) {
}
 if( null!=key ) {
az=new z( System.Text.Encoding.Default.GetBytes( key + "\0" ) );PGPKeyManager ctrl=(PGPKeyManager)instance;ctrl.RuntimeLicense=key;}
if( null!=az ) {
return az;}}if( null==az ) {
string runtimelicense=null;try {
// PGPKeyManager passes 515.
runtimelicense=o.x(515,type,ref on);}catch( System.Exception x ) {
}
 if( null!=runtimelicense ) {
context.SetSavedLicenseKey(type, runtimelicense);}}return new z( null );}}
/// <summary>
/// Provider for PGPKeyring.
/// </summary>
internal sealed class PGPKeyringExtraValues : System.ComponentModel.LicenseProvider{public override System.ComponentModel.License GetLicense(System.ComponentModel.LicenseContext context,System.Type type,object instance,bool allowExceptions) {int on=0;z az=null;if( ( null==context ) ) {
return null;}if( System.ComponentModel.LicenseUsageMode.Runtime==context.UsageMode ) {
string key=null;try {
key=( context.GetSavedLicenseKey( type,null ) );}catch( System.Exception x ) {
}
 if( null!=key ) {
az=new z( System.Text.Encoding.Default.GetBytes( key + "\0" ) );PGPKeyring ctrl=(PGPKeyring)instance;ctrl.RuntimeLicense=key;}
if( null!=az ) {
return az;}}if( null==az ) {
string runtimelicense=null;try {
// PGPKeyring passes 514.
runtimelicense=o.x(514,type,ref on);}catch( System.Exception x ) {
}
 if( null!=runtimelicense ) {
context.SetSavedLicenseKey(type, runtimelicense);}}return new z( null );}}
/// <summary>
/// Provider for PGPReader.
/// </summary>
internal sealed class PGPReaderExtraValues : System.ComponentModel.LicenseProvider{public override System.ComponentModel.License GetLicense(System.ComponentModel.LicenseContext context,System.Type type,object instance,bool allowExceptions) {int on=0;z az=null;if( ( null==context ) ) {
return null;}if( System.ComponentModel.LicenseUsageMode.Runtime==context.UsageMode ) {
string key=null;try {
key=( context.GetSavedLicenseKey( type,null ) );}catch( System.Exception x ) {
}
 if( null!=key ) {
az=new z( System.Text.Encoding.Default.GetBytes( key + "\0" ) );PGPReader ctrl=(PGPReader)instance;ctrl.RuntimeLicense=key;}
if( null!=az ) {
return az;}}if( null==az ) {
string runtimelicense=null;try {
// PGPReader passes 517.
runtimelicense=o.x(517,type,ref on);}catch( System.Exception x ) {
}
 if( null!=runtimelicense ) {
context.SetSavedLicenseKey(type, runtimelicense);}}return new z( null );}}
/// <summary>
/// Provider for PGPWriter.
/// </summary>
internal sealed class PGPWriterExtraValues : System.ComponentModel.LicenseProvider{public override System.ComponentModel.License GetLicense(System.ComponentModel.LicenseContext context,System.Type type,object instance,bool allowExceptions) {int on=0;z az=null;if( ( null==context ) ) {
return null;}if( System.ComponentModel.LicenseUsageMode.Runtime==context.UsageMode ) {
string key=null;try {
key=( context.GetSavedLicenseKey( type,null ) );}catch( System.Exception x ) {
}
 if( null!=key ) {
az=new z( System.Text.Encoding.Default.GetBytes( key + "\0" ) );PGPWriter ctrl=(PGPWriter)instance;ctrl.RuntimeLicense=key;}
if( null!=az ) {
return az;}}if( null==az ) {
string runtimelicense=null;try {
// PGPWriter passes 516.
runtimelicense=o.x(516,type,ref on);}catch( System.Exception x ) {
}
 if( null!=runtimelicense ) {
context.SetSavedLicenseKey(type, runtimelicense);}}return new z( null );}}
/// <summary>
/// Provider for POP3Client.
/// </summary>
internal sealed class POP3ClientExtraValues : System.ComponentModel.LicenseProvider{public override System.ComponentModel.License GetLicense(System.ComponentModel.LicenseContext context,System.Type type,object instance,bool allowExceptions) {int on=0;z az=null;if( ( null==context ) ) {
return null;}if( System.ComponentModel.LicenseUsageMode.Runtime==context.UsageMode ) {
string key=null;try {
key=( context.GetSavedLicenseKey( type,null ) );}catch( System.Exception x ) {
}
 if( null!=key ) {
az=new z( System.Text.Encoding.Default.GetBytes( key + "\0" ) );POP3Client ctrl=(POP3Client)instance;ctrl.RuntimeLicense=key;}
if( null!=az ) {
return az;}}if( null==az ) {
string runtimelicense=null;try {
// POP3Client passes 303. A key found here is saved only for this type, and a later runtime call
// reads it back in the branch above.
runtimelicense=o.x(303,type,ref on);}catch( System.Exception x ) {
}
 if( null!=runtimelicense ) {
context.SetSavedLicenseKey(type, runtimelicense);}}return new z( null );}}
/// <summary>
/// Provider for PublicKeyCrypto.
/// </summary>
internal sealed class PublicKeyCryptoExtraValues : System.ComponentModel.LicenseProvider{public override System.ComponentModel.License GetLicense(System.ComponentModel.LicenseContext context,System.Type type,object instance,bool allowExceptions) {int on=0;z az=null;if( ( null==context ) ) {
return null;}if( System.ComponentModel.LicenseUsageMode.Runtime==context.UsageMode ) {
string key=null;try {
key=( context.GetSavedLicenseKey( type,null ) );}catch( System.Exception x ) {
}
 if( null!=key ) {
az=new z( System.Text.Encoding.Default.GetBytes( key + "\0" ) );PublicKeyCrypto ctrl=(PublicKeyCrypto)instance;ctrl.RuntimeLicense=key;}
if( null!=az ) {
return az;}}if( null==az ) {
string runtimelicense=null;try {
// PublicKeyCrypto passes 405.
runtimelicense=o.x(405,type,ref on);}catch( System.Exception x ) {
}
 if( null!=runtimelicense ) {
context.SetSavedLicenseKey(type, runtimelicense);}}return new z( null );}}
/// <summary>
/// Provider for RESTClient.
/// </summary>
internal sealed class RESTClientExtraValues : System.ComponentModel.LicenseProvider{public override System.ComponentModel.License GetLicense(System.ComponentModel.LicenseContext context,System.Type type,object instance,bool allowExceptions) {int on=0;z az=null;if( ( null==context ) ) {
return null;}if( System.ComponentModel.LicenseUsageMode.Runtime==context.UsageMode ) {
string key=null;try {
key=( context.GetSavedLicenseKey( type,null ) );}catch( System.Exception x ) {
}
 if( null!=key ) {
az=new z( System.Text.Encoding.Default.GetBytes( key + "\0" ) );RESTClient ctrl=(RESTClient)instance;ctrl.RuntimeLicense=key;}
if( null!=az ) {
return az;}}if( null==az ) {
string runtimelicense=null;try {
// RESTClient passes 677, while the RESTServer provider below passes 679, so the two numbers are
// not consecutive.
runtimelicense=o.x(677,type,ref on);}catch( System.Exception x ) {
}
 if( null!=runtimelicense ) {
context.SetSavedLicenseKey(type, runtimelicense);}}return new z( null );}}
/// <summary>
/// Provider for RESTServer.
/// </summary>
internal sealed class RESTServerExtraValues : System.ComponentModel.LicenseProvider{public override System.ComponentModel.License GetLicense(System.ComponentModel.LicenseContext context,System.Type type,object instance,bool allowExceptions) {int on=0;z az=null;if( ( null==context ) ) {
return null;}if( System.ComponentModel.LicenseUsageMode.Runtime==context.UsageMode ) {
string key=null;try {
key=( context.GetSavedLicenseKey( type,null ) );}catch( System.Exception x ) {
}
 if( null!=key ) {
az=new z( System.Text.Encoding.Default.GetBytes( key + "\0" ) );RESTServer ctrl=(RESTServer)instance;ctrl.RuntimeLicense=key;}
if( null!=az ) {
return az;}}if( null==az ) {
string runtimelicense=null;try {
// RESTServer passes 679.
runtimelicense=o.x(679,type,ref on);}catch( System.Exception x ) {
}
 if( null!=runtimelicense ) {
context.SetSavedLicenseKey(type, runtimelicense);}}return new z( null );}}
/// <summary>
/// Provider for Rnd; its structure matches the other providers, with Rnd as the cast target.
/// </summary>
internal sealed class RndExtraValues : System.ComponentModel.LicenseProvider{public override System.ComponentModel.License GetLicense(System.ComponentModel.LicenseContext context,System.Type type,object instance,bool allowExceptions) {int on=0;z az=null;if( ( null==context ) ) {
return null;}if( System.ComponentModel.LicenseUsageMode.Runtime==context.UsageMode ) {
string key=null;try {
key=( context.GetSavedLicenseKey( type,null ) );}catch( System.Exception x ) {
}
 if( null!=key ) {
az=new z( System.Text.Encoding.Default.GetBytes( key + "\0" ) );Rnd ctrl=(Rnd)instance;ctrl.RuntimeLicense=key;}
if( null!=az ) {
return az;}}if( null==az ) {
string runtimelicense=null;try {
// Rnd passes 407.
runtimelicense=o.x(407,type,ref on);}catch( System.Exception x ) {
}
 if( null!=runtimelicense ) {
context.SetSavedLicenseKey(type, runtimelicense);}}return new z( null );}}
/// <summary>
/// Provider for SAMLIdPServer. The SAML server providers pass 802 and 803, and the SAML reader and
/// writer pass 787 and 788.
/// </summary>
internal sealed class SAMLIdPServerExtraValues : System.ComponentModel.LicenseProvider{public override System.ComponentModel.License GetLicense(System.ComponentModel.LicenseContext context,System.Type type,object instance,bool allowExceptions) {int on=0;z az=null;if( ( null==context ) ) {
return null;}if( System.ComponentModel.LicenseUsageMode.Runtime==context.UsageMode ) {
string key=null;try {
key=( context.GetSavedLicenseKey( type,null ) );}catch( System.Exception x ) {
}
 if( null!=key ) {
az=new z( System.Text.Encoding.Default.GetBytes( key + "\0" ) );SAMLIdPServer ctrl=(SAMLIdPServer)instance;ctrl.RuntimeLicense=key;}
if( null!=az ) {
return az;}}if( null==az ) {
string runtimelicense=null;try {
// SAMLIdPServer passes 803.
runtimelicense=o.x(803,type,ref on);}catch( System.Exception x ) {
}
 if( null!=runtimelicense ) {
context.SetSavedLicenseKey(type, runtimelicense);}}return new z( null );}}
/// <summary>
/// Provider for SAMLReader.
/// </summary>
internal sealed class SAMLReaderExtraValues : System.ComponentModel.LicenseProvider{public override System.ComponentModel.License GetLicense(System.ComponentModel.LicenseContext context,System.Type type,object instance,bool allowExceptions) {int on=0;z az=null;if( ( null==context ) ) {
return null;}if( System.ComponentModel.LicenseUsageMode.Runtime==context.UsageMode ) {
string key=null;try {
key=( context.GetSavedLicenseKey( type,null ) );}catch( System.Exception x ) {
}
 if( null!=key ) {
az=new z( System.Text.Encoding.Default.GetBytes( key + "\0" ) );SAMLReader ctrl=(SAMLReader)instance;ctrl.RuntimeLicense=key;}
if( null!=az ) {
return az;}}if( null==az ) {
string runtimelicense=null;try {
// SAMLReader passes 787.
runtimelicense=o.x(787,type,ref on);}catch( System.Exception x ) {
}
 if( null!=runtimelicense ) {
context.SetSavedLicenseKey(type, runtimelicense);}}return new z( null );}}
/// <summary>
/// Provider for SAMLSPServer.
/// </summary>
internal sealed class SAMLSPServerExtraValues : System.ComponentModel.LicenseProvider{public override System.ComponentModel.License GetLicense(System.ComponentModel.LicenseContext context,System.Type type,object instance,bool allowExceptions) {int on=0;z az=null;if( ( null==context ) ) {
return null;}if( System.ComponentModel.LicenseUsageMode.Runtime==context.UsageMode ) {
string key=null;try {
key=( context.GetSavedLicenseKey( type,null ) );}catch( System.Exception x ) {
}
 if( null!=key ) {
az=new z( System.Text.Encoding.Default.GetBytes( key + "\0" ) );SAMLSPServer ctrl=(SAMLSPServer)instance;ctrl.RuntimeLicense=key;}
if( null!=az ) {
return az;}}if( null==az ) {
string runtimelicense=null;try {
// SAMLSPServer passes 802.
runtimelicense=o.x(802,type,ref on);}catch( System.Exception x ) {
}
 if( null!=runtimelicense ) {
context.SetSavedLicenseKey(type, runtimelicense);}}return new z( null );}}
/// <summary>
/// Provider for SAMLWriter.
/// </summary>
internal sealed class SAMLWriterExtraValues : System.ComponentModel.LicenseProvider{public override System.ComponentModel.License GetLicense(System.ComponentModel.LicenseContext context,System.Type type,object instance,bool allowExceptions) {int on=0;z az=null;if( ( null==context ) ) {
return null;}if( System.ComponentModel.LicenseUsageMode.Runtime==context.UsageMode ) {
string key=null;try {
key=( context.GetSavedLicenseKey( type,null ) );}catch( System.Exception x ) {
}
 if( null!=key ) {
az=new z( System.Text.Encoding.Default.GetBytes( key + "\0" ) );SAMLWriter ctrl=(SAMLWriter)instance;ctrl.RuntimeLicense=key;}
if( null!=az ) {
return az;}}if( null==az ) {
string runtimelicense=null;try {
// SAMLWriter passes 788.
runtimelicense=o.x(788,type,ref on);}catch( System.Exception x ) {
}
 if( null!=runtimelicense ) {
context.SetSavedLicenseKey(type, runtimelicense);}}return new z( null );}}
/// <summary>
/// Provider for SFTPClient, the last in the file, with the same null-context, saved-key and o.x
/// sequence as every class above.
/// </summary>
internal sealed class SFTPClientExtraValues : System.ComponentModel.LicenseProvider{public override System.ComponentModel.License GetLicense(System.ComponentModel.LicenseContext context,System.Type type,object instance,bool allowExceptions) {int on=0;z az=null;if( ( null==context ) ) {
return null;}if( System.ComponentModel.LicenseUsageMode.Runtime==context.UsageMode ) {
string key=null;try {
key=( context.GetSavedLicenseKey( type,null ) );}catch( System.Exception x ) {
}
 if( null!=key ) {
// The cast requires an SFTPClient instance. After a successful lookup, the z returned below and
// the instance's RuntimeLicense both come from the same key.
az=new z( System.Text.Encoding.Default.GetBytes( key + "\0" ) );SFTPClient ctrl=(SFTPClient)instance;ctrl.RuntimeLicense=key;}
if( null!=az ) {
return az;}}if( null==az ) {
string runtimelicense=null;try {
// SFTPClient passes 801, next to the 802 and 803 used by the SAML server providers.
runtimelicense=o.x(801,type,ref on);}catch( System.Exception x ) {
}
 if( null!=runtimelicense ) {
// As in every provider, the o.x path returns a z built from null whether or not a key was stored
// in the context.
context.SetSavedLicenseKey(type, runtimelicense);}}return new z( null );}}
}
