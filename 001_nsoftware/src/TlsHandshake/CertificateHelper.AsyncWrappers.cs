/*
 * Configures a ChainValidator from the string, flag and boolean arguments and awaits
 * ValidateChainAsync for the given certificates and keys. ExportAsync forwards its arguments by
 * position, so filePath reaches SetCrlPath and keyStorageFlags becomes keyFlags, with an empty key
 * name and secret and system-store use turned on.
 */
using System;
using System.Threading.Tasks;

namespace TlsHandshake
{
internal partial class CertificateHelper
{
internal static async Task<uint> ExportAsync(Certificate2 settings,string filePath,string password,string friendlyName,int flags,string[] certificates,string[] keys,int keyStorageFlags){
return await ParseAsyncWithOptions(settings,filePath,password,"",friendlyName,flags,certificates,keys,keyStorageFlags,true,"").ConfigureAwait(false);
}
internal static async Task<uint> ParseAsyncWithOptions(Certificate2 exportSettings,string subject,string issuer,string keyName,string container,int providerType,string[] certificates,string[] keys,int keyFlags,bool exportable,string secret){
// Bits 1 and 2 of keyFlags select 256 or 512, and bits 4 and 8 select 1024 or 2048, with the lower
// bit winning in each pair. For example, keyFlags 3 gives 256, and keyFlags 6 gives 1536.
int revocationMode=0;
if((keyFlags&1)!=0){
revocationMode|=256;
} else if((keyFlags&2)!=0){
revocationMode|=512;
}
if((keyFlags&4)!=0){
revocationMode|=1024;
} else if((keyFlags&8)!=0){
revocationMode|=2048;
}
ChainValidator validator=new ChainValidator();
validator.SetCrlPath(subject);
validator.SetOcspPath(issuer);
validator.ResetCaches(keyName);
validator.SetRootPath(container);
validator.SetRevocationFlags(providerType);
validator.SetRevocationMode(revocationMode);
validator.SetUseSystemStore(exportable);
validator.SetApplicationPolicy(secret);
validator.SetCheckTime(LicenseChecker._Asg);
return await validator.ValidateChainAsync(exportSettings,certificates,keys).ConfigureAwait(false);
}
}
}
