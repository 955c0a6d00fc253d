/*
 * Checks a certificate's signature algorithm and host name against caller settings, maps OIDs to
 * names, and serializes RSA, DSA, EC and Edwards keys to bytes or PEM text.
 * ValidateSignatureAlgorithm turns the certificate's algorithm name into a hash and signature pair
 * and asks IsAlgorithmAllowed whether a comma-separated allow list accepts it. ValidateServerName
 * tries the subject common name first and then the alternative names, both split by the same
 * quote- and escape-aware ParseDistinguishedName and compared through MatchesNameWithWildcard.
 * Both validators report failure as a nonzero code plus a message in the first slot of the error
 * array. The encoders build PKCS#1, EC private key and PKCS#8 style structures with Asn1Node,
 * whose Begin and End calls must pair up in order.
 */
using System;
using System.Security.Cryptography;
namespace TlsHandshake {
internal partial class CertificateHelper {
/// <summary>
/// Maps the certificate's trimmed signature algorithm name, compared case-insensitively, to a hash
/// and a signature family, then asks IsAlgorithmAllowed about that pair. Example: "RSA_SHA256RSA"
/// becomes sha256 and rsa; with allowed set to "sha1-rsa" the check fails, error[0] receives a
/// message listing the allow list, and 0x118 is returned. The caller must pass an array with at
/// least one slot, because error[0] is written directly.
/// </summary>
public static uint ValidateSignatureAlgorithm(string allowed,Certificate2 cert,string[]error){
// An empty allow list accepts every certificate, including algorithm names that would otherwise be
// unrecognized.
if(StringUtil.IsNullOrEmpty(allowed))return TlsConstants.Ok;
 string algorithm=cert.GetSignatureAlgorithm().Trim();bool supported=true;
// Several spellings share a pair, so sha1RSA and RSA_SHA1RSA, or RSA_MD5 and RSA_MD5RSA, are
// judged alike. A name with no branch, including EdDSA and RSASSA_PSS from MapSignatureOid, falls
// to the final else and is rejected with 0x118 before the allow list is consulted.
if(StringUtil.EqualsIgnoreCase(algorithm,"sha1RSA"))supported=IsAlgorithmAllowed(allowed,"sha1","rsa");
else if(StringUtil.EqualsIgnoreCase(algorithm,"DATA_STRUCTURE"))supported=IsAlgorithmAllowed(allowed,"sha1","dsa");
else if(StringUtil.EqualsIgnoreCase(algorithm,"dsa-with-sha256"))supported=IsAlgorithmAllowed(allowed,"sha256","dsa");
else if(StringUtil.EqualsIgnoreCase(algorithm,"RSA_MD5"))supported=IsAlgorithmAllowed(allowed,"md5","rsa");
else if(StringUtil.EqualsIgnoreCase(algorithm,"RSA_MD5RSA"))supported=IsAlgorithmAllowed(allowed,"md5","rsa");
else if(StringUtil.EqualsIgnoreCase(algorithm,"RSA_SHA1RSA"))supported=IsAlgorithmAllowed(allowed,"sha1","rsa");
else if(StringUtil.EqualsIgnoreCase(algorithm,"RSA_SHA256RSA"))supported=IsAlgorithmAllowed(allowed,"sha256","rsa");
else if(StringUtil.EqualsIgnoreCase(algorithm,"RSA_SHA384RSA"))supported=IsAlgorithmAllowed(allowed,"sha384","rsa");
else if(StringUtil.EqualsIgnoreCase(algorithm,"RSA_SHA512RSA"))supported=IsAlgorithmAllowed(allowed,"sha512","rsa");
else if(StringUtil.EqualsIgnoreCase(algorithm,"RSA_SHA224RSA"))supported=IsAlgorithmAllowed(allowed,"sha224","rsa");
else if(StringUtil.EqualsIgnoreCase(algorithm,"ECDSA_SHA1"))supported=IsAlgorithmAllowed(allowed,"sha1","ecdsa");
else if(StringUtil.EqualsIgnoreCase(algorithm,"ECDSA_SHA224"))supported=IsAlgorithmAllowed(allowed,"sha224","ecdsa");
else if(StringUtil.EqualsIgnoreCase(algorithm,"ECDSA_SHA256"))supported=IsAlgorithmAllowed(allowed,"sha256","ecdsa");
else if(StringUtil.EqualsIgnoreCase(algorithm,"ECDSA_SHA384"))supported=IsAlgorithmAllowed(allowed,"sha384","ecdsa");
else if(StringUtil.EqualsIgnoreCase(algorithm,"ECDSA_SHA512"))supported=IsAlgorithmAllowed(allowed,"sha512","ecdsa");
else{error[0]="Unrecognized server certificate signature algorithm ("+algorithm+").";return 0x118;}
// Reached only for a recognized name whose hash and signature pair no entry of the allow list
// accepts.
if(!supported){error[0]="Unsupported certificate signature algorithm ("+algorithm+"). "
+"Supported signature algorithms: "+allowed;return 0x118;}
return TlsConstants.Ok;
}

/// <summary>
/// Skips the check when serverName is null or empty. Otherwise the name passes if it matches the
/// subject common name or, failing that, any dns: or ip: entry of the alternative names text. Here
/// error may be null; 0x113 is returned on a mismatch either way.
/// </summary>
public static uint ValidateServerName(string serverName,Certificate2 cert,string[]error){
if(StringUtil.IsNullOrEmpty(serverName))return TlsConstants.Ok;
if(!MatchesSubjectCommonName(cert.GetKeyName(),serverName)&&!MatchesSubjectAltName(cert.GetAltNamesText(),serverName)){
if(error!=null)error[0]="Server name does not match server certificate";
return 0x113;}
return TlsConstants.Ok;
}
/// <summary>
/// Scans the comma-separated allow list for one hash-signature entry that accepts both the given
/// hash and the given signature. Example: allowed "sha256-rsa, all-ecdsa" with hash sha1 and
/// signature ecdsa fails on the first entry; the second sets hashOk through all and signatureOk
/// through ecdsa, then breaks and returns true.
/// </summary>
private static bool IsAlgorithmAllowed(string allowed,string hash,string signature){
string[]entries=StringUtil.Split(allowed,",",true,true);
bool hashOk=false;bool signatureOk=false;
for(int i=0;i<entries.Length;i++){
string[]pair=StringUtil.Split(entries[i],"-",true,true);
// Both halves are trimmed and lowercased, so case and spacing in the allow list do not matter when
// compared with the lowercase hash and signature passed in.
if(pair.Length==2){string hashName=pair[0].Trim().ToLower(System.Globalization.CultureInfo.InvariantCulture);
string signatureName=pair[1].Trim().ToLower(System.Globalization.CultureInfo.InvariantCulture);
hashOk=false;signatureOk=false;
if(!hashOk){if(hashName.Equals("none")&&hashName.Equals(hash))hashOk=true;
else if(hashName.Equals("md5")&&hashName.Equals(hash))hashOk=true;
else if(hashName.Equals("sha1")&&hashName.Equals(hash))hashOk=true;
else if(hashName.Equals("sha224")&&hashName.Equals(hash))hashOk=true;
else if(hashName.Equals("sha256")&&hashName.Equals(hash))hashOk=true;
else if(hashName.Equals("sha384")&&hashName.Equals(hash))hashOk=true;
else if(hashName.Equals("sha512")&&hashName.Equals(hash))hashOk=true;
else if(hashName.Equals("all"))hashOk=true;}
if(!signatureOk){if(signatureName.Equals("anonymous")&&signatureName.Equals(signature))signatureOk=true;
else if(signatureName.Equals("rsa")&&signatureName.Equals(signature))signatureOk=true;
else if(signatureName.Equals("dsa")&&signatureName.Equals(signature))signatureOk=true;
else if(signatureName.Equals("ecdsa")&&signatureName.Equals(signature))signatureOk=true;
else if(signatureName.Equals("all"))signatureOk=true;}
// The hash and the signature must both match within the same entry. Entries that do not split
// into exactly two parts are ignored, and "all" on either side accepts any value.
if(hashOk&signatureOk)break;
}
}
// If the loop ends without a break, the flags hold a partial result from the last two-part entry,
// which is never both true, so false is returned; a list with no two-part entries also yields
// false.
return hashOk&signatureOk;
}
private static bool MatchesNameWithWildcard(string name,string pattern){
string[]nameLabels=StringUtil.RegexSplit(name,"\\.");
string[]patternLabels=StringUtil.RegexSplit(pattern,"\\.");
if(nameLabels.Length!=patternLabels.Length)return false;
for(int i=0;i<patternLabels.Length;i++){
if(patternLabels[i].Contains("*")&&i!=0)
return false;
if(!WildcardMatcher.Matches(nameLabels[i],patternLabels[i],true))return false;
}
return true;
}
/// <summary>
/// Checks only the first field that starts with cn= after lowercasing; later CN fields are not
/// consulted, and a subject with no CN never matches. The pattern passed on is lowercased with its
/// cn= prefix removed, while serverName is passed as given.
/// </summary>
private static bool MatchesSubjectCommonName(string subject,string serverName){
Common.ObjectList fields=ParseDistinguishedName(subject);
for(int i=0;i<fields.Count;i++){
string field=((string)fields[i]).ToLower(System.Globalization.CultureInfo.InvariantCulture);
if(field.StartsWith("cn=",System.StringComparison.Ordinal)){
return MatchesNameWithWildcard(serverName,StringUtil.SubstringFrom(field,3));
}
}
return false;
}
/// <summary>
/// Reuses the distinguished-name splitter, so entries are separated by unescaped, unquoted commas.
/// Entries are lowercased and must start with dns: or ip:; the remainder goes through the same
/// label-by-label wildcard rules as the CN, so an ip: entry must equal the server name in label
/// count too. Other entry types are skipped, and null or empty inputs return false.
/// </summary>
private static bool MatchesSubjectAltName(string altNames,string serverName){
if(StringUtil.IsNullOrEmpty(altNames)||StringUtil.IsNullOrEmpty(serverName))
return false;
Common.ObjectList fields=ParseDistinguishedName(altNames);
for(int i=0;i<fields.Count;i++){
string field=((string)fields[i]).ToLower(System.Globalization.CultureInfo.InvariantCulture);
if(field.StartsWith("dns:",System.StringComparison.Ordinal)&&MatchesNameWithWildcard(serverName,StringUtil.SubstringFrom(field,4))
||field.StartsWith("ip:",System.StringComparison.Ordinal)&&MatchesNameWithWildcard(serverName,StringUtil.SubstringFrom(field,3)))
return true;
}
return false;
}
/// <summary>
/// Characters taken literally after a backslash; any other character after a backslash starts a
/// two-character escape that ParseDistinguishedName collects and converts.
/// </summary>
private static bool IsSpecialDnChar(char c){
switch(c){
case',':
case '=':
case'+':
case'<':
case'>':
case'#':
case':':
case';':
case'\\':
case'"':return true;
default:return false;
}
}
/// <summary>
/// Splits a distinguished name into fields on commas that are neither escaped nor inside double
/// quotes, dropping the quotes and resolving escapes as it goes. Example: CN=a\,b, O="x,y" yields
/// CN=a,b and O=x,y. Each field is trimmed; empty fields between commas are kept as empty strings.
/// </summary>
private static Common.ObjectList ParseDistinguishedName(string dn){
string current="";
Common.ObjectList fields=new Common.ObjectList();
bool escaped=false;
bool quoted=false;
string hex="";
for(int i=0;i<dn.Length;i++){
char c=dn[i];
// Inside quotes a backslash escapes just the next character and commas stay part of the text; only
// a closing quote ends the quoted run.
if(quoted){
if(escaped){
current+=c.ToString();
escaped=false;continue;
}
if(c=='\\'){
escaped=true;continue;}
if(c=='"'){
quoted=false;continue;}
current+=c.ToString();continue;}
if(escaped){
if(IsSpecialDnChar(c)){
current+=c.ToString();
escaped=false;continue;
}
// The first non-special character after a backslash is held in hex and escaped stays set; the
// second completes the pair, which ParseHexEscape turns into one character.
if(hex.Length==0){
hex+=c.ToString();
continue;}
hex+=c.ToString();
current+=((char)ParseHexEscape(hex)).ToString();
escaped=false;continue;}
if(c==','){
fields.Add((object)current.Trim());
current="";continue;}
if(c=='\\'){
// hex is cleared at each backslash so every escape starts with an empty buffer.
escaped=true;hex="";continue;}
if(c=='"'){
quoted=true;continue;}
current+=c.ToString();
}
// The last field has no comma after it, so it is added here; an input ending with a comma adds
// nothing more.
if(current.Length>0)
fields.Add((object)current.Trim());
return fields;
}
/// <summary>
/// Passes AesBlockSize as the numeric base to Convert.ToInt32; ParseDistinguishedName casts the
/// result to a char.
/// </summary>
private static int ParseHexEscape(string hex){return Convert.ToInt32(hex,AesBlockSize);}
/// <summary>
/// Accepts only digits and dots, with at least one dot and no empty component. "1.2" is valid; "12"
/// has no dot, "1." ends empty, ".1" and "1..2" have empty components, and an empty string has no
/// dot, so all of these are rejected.
/// </summary>
public static bool IsValidOid(string oid){
int digits=0;
int dots=0;
for(int i=0;i<oid.Length;i++){
char c=oid[i];
if(c>='0'&&c<='9')digits++;
else if(c=='.'){
if(digits==0)
return false;
digits=0;
dots++;
}
else return false;
}
// digits counts only the current component, so this catches a trailing dot that the loop cannot
// see.
return dots>0&&digits>0;
}
/// <summary>
/// Checks a short list of signature OIDs first, so a name given here wins over the general table
/// for the same OID. For example 1.3.14.3.2.29 returns sha1RSA, the spelling
/// ValidateSignatureAlgorithm recognizes, not the OIWSEC_sha1RSASign name further down.
/// </summary>
public static string MapSignatureOid(string oid){
if(oid.Equals("1.3.14.3.2.29"))return"sha1RSA";
else if(oid.Equals("1.2.840.113549.1.1.5"))
return"RSA_SHA1RSA";
else if(oid.Equals("1.2.840.10040.4.3"))
return"DATA_STRUCTURE";
else if(oid.Equals("1.2.840.113549.1.1.4"))
return"RSA_MD5";
else if(oid.Equals("1.2.840.10045.4.1"))return"ECDSA_SHA1";
else if(oid.Equals("1.2.840.10045.4.3.1"))
return"ECDSA_SHA224";
else if(oid.Equals("1.2.840.10045.4.3.2"))
return"ECDSA_SHA256";
else if(oid.Equals("1.2.840.10045.4.3.3"))
return"ECDSA_SHA384";
else if(oid.Equals("1.2.840.10045.4.3.4"))
return"ECDSA_SHA512";
else if(oid.Equals("1.3.101.112")||oid.Equals("1.3.101.113"))
return"EdDSA";
else if(oid.Equals("1.2.840.113549.1.1.10"))
return"RSASSA_PSS";
// Any other OID, such as 1.2.840.113549.1.1.11, falls through to the general table.
return MapOidToName(oid);
}
/// <summary>
/// Looks an OID up with exact, case-sensitive comparison in a fixed chain where the first matching
/// branch wins. Unknown input comes back unchanged rather than null, so "1.2.3" returns "1.2.3" and
/// callers cannot tell a missing entry by the result type.
/// </summary>
public static string MapOidToName(string oid){
 if(oid.Equals("1.2.840.113549"))return"RSA";
else if(oid.Equals("1.2.840.113549.1"))return"PKCS";
else if(oid.Equals("1.2.840.113549.2"))
return"RSA_HASH";
else if(oid.Equals("1.2.840.113549.3"))
return"RSA_ENCRYPT";
else if(oid.Equals("1.2.840.113549.1.1"))
return"PKCS_1";
else if(oid.Equals("1.2.840.113549.1.2"))
return"PKCS_2";
else if(oid.Equals("1.2.840.113549.1.3"))
return"PKCS_3";
else if(oid.Equals("1.2.840.113549.1.4"))
return"PKCS_4";
else if(oid.Equals("1.2.840.113549.1.5"))
return"PKCS_5";
else if(oid.Equals("1.2.840.113549.1.6"))
return"PKCS_6";
else if(oid.Equals("1.2.840.113549.1.7"))
return"PKCS_7";
else if(oid.Equals("1.2.840.113549.1.8"))
return"PKCS_8";
else if(oid.Equals("1.2.840.113549.1.9"))
return"PKCS_9";
else if(oid.Equals("1.2.840.113549.1.10"))
return"PKCS_10";
else if(oid.Equals("1.2.840.113549.1.12"))
return"PKCS_12";
else if(oid.Equals("1.2.840.113549.1.1.2"))
return"RSA_MD2";
else if(oid.Equals("1.2.840.113549.1.1.3"))
return"RSA_MD4";
else if(oid.Equals("1.2.840.113549.1.1.4"))
return"RSA_MD5";
else if(oid.Equals("1.2.840.113549.1.1.1"))
return"RSA_RSA";
else if(oid.Equals("1.2.840.113549.1.1.2"))
return"RSA_MD2RSA";
else if(oid.Equals("1.2.840.113549.1.1.3"))
return"RSA_MD4RSA";
else if(oid.Equals("1.2.840.113549.1.1.4"))
return"RSA_MD5RSA";
else if(oid.Equals("1.2.840.113549.1.1.5"))
return"RSA_SHA1RSA";
else if(oid.Equals("1.2.840.113549.1.1.6"))
return"RSA_SETOAEP_RSA";
else if(oid.Equals("1.2.840.113549.1.1.11"))
return"RSA_SHA256RSA";
else if(oid.Equals("1.2.840.113549.1.1.12"))
return"RSA_SHA384RSA";
else if(oid.Equals("1.2.840.113549.1.1.13"))
return"RSA_SHA512RSA";
else if(oid.Equals("1.2.840.113549.1.1.14"))
return"RSA_SHA224RSA";
else if(oid.Equals("1.2.840.113549.1.3.1"))
return"RSA_DH";
else if(oid.Equals("1.2.840.113549.1.7.1"))
return"RSA_data";
else if(oid.Equals("1.2.840.113549.1.7.2"))
return"RSA_signedData";
else if(oid.Equals("1.2.840.113549.1.7.3"))
return"RSA_envelopedData";
else if(oid.Equals("1.2.840.113549.1.7.4"))
return"RSA_signEnvData";
else if(oid.Equals("1.2.840.113549.1.7.5"))
return"RSA_digestedData";
else if(oid.Equals("1.2.840.113549.1.7.5"))
return"RSA_hashedData";
else if(oid.Equals("1.2.840.113549.1.7.6"))
return"RSA_encryptedData";
else if(oid.Equals("1.2.840.113549.1.9.1"))
return"RSA_emailAddr";
else if(oid.Equals("1.2.840.113549.1.9.2"))
return"RSA_unstructName";
else if(oid.Equals("1.2.840.113549.1.9.3"))
return"RSA_contentType";
else if(oid.Equals("1.2.840.113549.1.9.4"))
return"RSA_messageDigest";
else if(oid.Equals("1.2.840.113549.1.9.5"))
return"RSA_signingTime";
else if(oid.Equals("1.2.840.113549.1.9.6"))
return"RSA_counterSign";
else if(oid.Equals("1.2.840.113549.1.9.7"))
return"RSA_challengePwd";
else if(oid.Equals("1.2.840.113549.1.9.8"))
return"RSA_unstructAddr";
else if(oid.Equals("1.2.840.113549.1.9.9"))
return"RSA_extCertAttrs";
else if(oid.Equals("1.2.840.113549.1.9.15"))
return"RSA_SMIMECapabilities";
else if(oid.Equals("1.2.840.113549.1.9.15.1"))
return"RSA_preferSignedData";
else if(oid.Equals("1.2.840.113549.3.2"))
return"RSA_RC2CBC";
else if(oid.Equals("1.2.840.113549.3.4"))
return"RSA_RC4";
else if(oid.Equals("1.2.840.113549.3.7"))
return"RSA_DES_EDE3_CBC";
else if(oid.Equals("1.2.840.113549.3.9"))
return"RSA_RC5_CBCPad";
else if(oid.Equals("1.2.840.10046"))return"ANSI_x942";
else if(oid.Equals("1.2.840.10046.2.1"))
return"ANSI_x942_DH";
else if(oid.Equals("1.2.840.10040"))return"X957";
else if(oid.Equals("1.2.840.10040.4.1"))
return"X957_DSA";
else if(oid.Equals("1.2.840.10040.4.3"))
return"DATA_STRUCTURE";
else if(oid.Equals("2.16.840.1.101.3.4.3.2"))
return"dsa-with-sha256";
else if(oid.Equals("2.5"))return"DS";
else if(oid.Equals("2.5.8"))return"DSALG";
else if(oid.Equals("2.5.8.1"))return"DSALG_CRPT";
else if(oid.Equals("2.5.8.2"))return"DSALG_HASH";
else if(oid.Equals("2.5.8.3"))return"DSALG_SIGN";
else if(oid.Equals("2.5.8.1.1"))return"DSALG_RSA";
else if(oid.Equals("1.3.14"))return"OIW";
else if(oid.Equals("1.3.14.3.2"))return"OIWSEC";
else if(oid.Equals("1.3.14.3.2.2"))
return"OIWSEC_md4RSA";
else if(oid.Equals("1.3.14.3.2.3"))
return"OIWSEC_md5RSA";
else if(oid.Equals("1.3.14.3.2.4"))
return"OIWSEC_md4RSA2";
else if(oid.Equals("1.3.14.3.2.6"))
return"OIWSEC_desECB";
else if(oid.Equals("1.3.14.3.2.7"))
return"OIWSEC_desCBC";
else if(oid.Equals("1.3.14.3.2.8"))
return"OIWSEC_desOFB";
else if(oid.Equals("1.3.14.3.2.9"))
return"OIWSEC_desCFB";
else if(oid.Equals("1.3.14.3.2.10"))
return"OIWSEC_desMAC";
else if(oid.Equals("1.3.14.3.2.11"))
return"OIWSEC_rsaSign";
else if(oid.Equals("1.3.14.3.2.12"))return"OIWSEC_dsa";
else if(oid.Equals("1.3.14.3.2.13"))
return"OIWSEC_shaDSA";
else if(oid.Equals("1.3.14.3.2.14"))
return"OIWSEC_mdc2RSA";
else if(oid.Equals("1.3.14.3.2.15"))
return"OIWSEC_shaRSA";
else if(oid.Equals("1.3.14.3.2.16"))
return"OIWSEC_dhCommMod";
else if(oid.Equals("1.3.14.3.2.17"))
return"OIWSEC_desEDE";
else if(oid.Equals("1.3.14.3.2.18"))return"OIWSEC_sha";
else if(oid.Equals("1.3.14.3.2.19"))
return"OIWSEC_mdc2";
else if(oid.Equals("1.3.14.3.2.20"))
return"OIWSEC_dsaComm";
else if(oid.Equals("1.3.14.3.2.21"))
return"OIWSEC_dsaCommSHA";
else if(oid.Equals("1.3.14.3.2.22"))
return"OIWSEC_rsaXchg";
else if(oid.Equals("1.3.14.3.2.23"))
return"OIWSEC_keyHashSeal";
else if(oid.Equals("1.3.14.3.2.24"))
return"OIWSEC_md2RSASign";
else if(oid.Equals("1.3.14.3.2.25"))
return"OIWSEC_md5RSASign";
else if(oid.Equals("1.3.14.3.2.26"))
return"OIWSEC_sha1";
else if(oid.Equals("1.3.14.3.2.27"))
return"OIWSEC_dsaSHA1";
else if(oid.Equals("1.3.14.3.2.28"))
return"OIWSEC_dsaCommSHA1";
else if(oid.Equals("1.3.14.3.2.29"))
return"OIWSEC_sha1RSASign";
else if(oid.Equals("1.3.14.7.2"))return"OIWDIR";
else if(oid.Equals("1.3.14.7.2.1"))
return"OIWDIR_CRPT";
else if(oid.Equals("1.3.14.7.2.2"))
return"OIWDIR_HASH";
else if(oid.Equals("1.3.14.7.2.3"))
return"OIWDIR_SIGN";
else if(oid.Equals("1.3.14.7.2.2.1"))
return"OIWDIR_md2";
else if(oid.Equals("1.3.14.7.2.3.1"))
return"OIWDIR_md2RSA";
else if(oid.Equals("2.16.840.1.101.2.1"))
return"INFOSEC";
else if(oid.Equals("2.16.840.1.101.2.1.1.1"))
return"INFOSEC_sdnsSignature";
else if(oid.Equals("2.16.840.1.101.2.1.1.2"))
return"INFOSEC_mosaicSignature";
else if(oid.Equals("2.16.840.1.101.2.1.1.3"))
return"INFOSEC_sdnsConfidentiality";
else if(oid.Equals("2.16.840.1.101.2.1.1.4"))
return"INFOSEC_mosaicConfidentiality";
else if(oid.Equals("2.16.840.1.101.2.1.1.5"))
return"INFOSEC_sdnsIntegrity";
else if(oid.Equals("2.16.840.1.101.2.1.1.6"))
return"INFOSEC_mosaicIntegrity";
else if(oid.Equals("2.16.840.1.101.2.1.1.7"))
return"INFOSEC_sdnsTokenProtection";
else if(oid.Equals("2.16.840.1.101.2.1.1.8"))
return"INFOSEC_mosaicTokenProtection";
else if(oid.Equals("2.16.840.1.101.2.1.1.9"))
return"INFOSEC_sdnsKeyManagement";
else if(oid.Equals("2.16.840.1.101.2.1.1.10"))
return"INFOSEC_mosaicKeyManagement";
else if(oid.Equals("2.16.840.1.101.2.1.1.11"))
return"INFOSEC_sdnsKMandSig";
else if(oid.Equals("2.16.840.1.101.2.1.1.12"))
return"INFOSEC_mosaicKMandSig";
else if(oid.Equals("2.16.840.1.101.2.1.1.13"))
return"INFOSEC_SuiteASignature";
else if(oid.Equals("2.16.840.1.101.2.1.1.14"))
return"INFOSEC_SuiteAConfidentiality";
else if(oid.Equals("2.16.840.1.101.2.1.1.15"))
return"INFOSEC_SuiteAIntegrity";
else if(oid.Equals("2.16.840.1.101.2.1.1.16"))
return"INFOSEC_SuiteATokenProtection";
else if(oid.Equals("2.16.840.1.101.2.1.1.17"))
return"INFOSEC_SuiteAKeyManagement";
else if(oid.Equals("2.16.840.1.101.2.1.1.18"))
return"INFOSEC_SuiteAKMandSig";
else if(oid.Equals("2.16.840.1.101.2.1.1.19"))
return"INFOSEC_mosaicUpdatedSig";
else if(oid.Equals("2.16.840.1.101.2.1.1.20"))
return"INFOSEC_mosaicKMandUpdSig";
else if(oid.Equals("2.16.840.1.101.2.1.1.21"))
return"INFOSEC_mosaicUpdatedInteg";
return oid;
}
/// <summary>
/// Returns PEM text whose label depends on whether EncodeRsaParameters finds private components.
/// </summary>
public static string RsaToPem(RSAParameters key){
return StringUtil.BytesToString(EncodeRsaParameters(key,true));
}
/// <summary>
/// Builds a PKCS#1 style sequence: a 0 version integer when the key has D or both P and Q, then
/// modulus, exponent, D, P, Q, DP, DQ and InverseQ in that order. Null or empty fields are skipped
/// rather than written as zero, so a public key yields just modulus and exponent. With pem set the
/// bytes are wrapped under RSA PRIVATE KEY or RSA PUBLIC KEY; otherwise raw bytes return, which
/// RsaToPkcs8Pem relies on.
/// </summary>
public static byte[]EncodeRsaParameters(RSAParameters key,bool pem){
Asn1Node node=new Asn1Node();node.InitSequence();
// A key with P and Q but no D still counts as private and gets the version field.
bool isPrivate=(key.D!=null&&key.D.Length>0)||((key.P!=null&&key.P.Length>0)&&(key.Q!=null&&key.Q.Length>0));
if(isPrivate)node.AddInteger(0);
if((key.Modulus!=null)&&(key.Modulus.Length>0))node.AddBigInteger(key.Modulus);
if((key.Exponent!=null)&&(key.Exponent.Length>0))node.AddBigInteger(key.Exponent);
if((key.D!=null)&&(key.D.Length>0))node.AddBigInteger(key.D);
if((key.P!=null)&&(key.P.Length>0))node.AddBigInteger(key.P);
if((key.Q!=null)&&(key.Q.Length>0))node.AddBigInteger(key.Q);
if((key.DP!=null)&&(key.DP.Length>0))node.AddBigInteger(key.DP);
if((key.DQ!=null)&&(key.DQ.Length>0))node.AddBigInteger(key.DQ);
if((key.InverseQ!=null)&&(key.InverseQ.Length>0))node.AddBigInteger(key.InverseQ);
if(pem)return StringUtil.ToPem(node.ToBytes(),"RSA "+(isPrivate?"PRIVATE":"PUBLIC")+" KEY");
return node.ToBytes();
}
public static string DsaToPem(DSAParameters key){
return StringUtil.BytesToString(EncodeDsaParameters(key,true));
}
/// <summary>
/// DSA counterpart: a 0 version integer only when X is present, then P, Q, G, Y and X, each skipped
/// when null or empty. Privacy rests on X alone, so a key with Y but no X is labelled DSA PUBLIC
/// KEY.
/// </summary>
public static byte[] EncodeDsaParameters(DSAParameters key,bool pem){
Asn1Node node=new Asn1Node();node.InitSequence();
bool isPrivate=key.X!=null&&key.X.Length>0;
if(isPrivate)node.AddInteger(0);
if((key.P!=null)&&(key.P.Length>0))node.AddBigInteger(key.P);
if((key.Q!=null)&&(key.Q.Length>0))node.AddBigInteger(key.Q);
if((key.G!=null)&&(key.G.Length>0))node.AddBigInteger(key.G);
if((key.Y!=null)&&(key.Y.Length>0))node.AddBigInteger(key.Y);
if((key.X!=null)&&(key.X.Length>0))node.AddBigInteger(key.X);
if(pem)return StringUtil.ToPem(node.ToBytes(),"DSA "+(isPrivate?"PRIVATE":"PUBLIC")+" KEY");
return node.ToBytes();
}
/// <summary>
/// Propagates the MailException that EncodeEcPrivateKey throws for EdDSA keys or keys without a
/// private part.
/// </summary>
public static string EcToPem(AlgorithmParameters key){return StringUtil.BytesToString(EncodeEcPrivateKey(key,true));}
/// <summary>
/// Writes an EC private key structure: version 1, the private key as a primitive element with tag
/// 4, the curve OID wrapped in tag 160 and, when a public key exists, the public point as a bit
/// string wrapped in tag 161. Each BeginTag is closed by its EndTag before the outer EndSequence;
/// moving these calls would change the nesting of the output.
/// </summary>
public static
byte[]EncodeEcPrivateKey(AlgorithmParameters key,bool pem){
if(key.IsEdDsa())
throw new MailException(283,"Cannot encode key: EdDSA is not supported in PKCS1 format.");
if(!key.HasPrivateKey())
throw new MailException(283,"Cannot encode key: only the private key is supported "+
"in ECDSA PKCS1 format.");
int size=key.GetKeySize();Asn1Node node=new Asn1Node();node.BeginSequence();
node.AddInteger(1);node.AddPrimitive(key.PrivateKey,4);
node.BeginTag(160);
node.AddOid(key.GetCurveOid());node.EndTag();
if(key.HasPublicKey()){ByteBuffer point=new ByteBuffer();
// A leading 4 marks the uncompressed point form, followed by X and then Y, each run through
// PadBytes with the value from GetKeySize.
point.AppendByte(4);
point.AppendBytes(AlgorithmParameters.PadBytes(key.PublicX,size));
point.AppendBytes(AlgorithmParameters.PadBytes(key.PublicY,size));
node.BeginTag(161);
node.AddBitString(point.ToArray(),3);
node.EndTag();
}node.EndSequence();
if(pem)return StringUtil.ToPem(node.ToBytes(),"EC PRIVATE KEY");
return node.ToBytes();
}
/// <summary>
/// Wraps the raw PKCS#1 bytes from EncodeRsaParameters in a PKCS#8 style envelope: a 0 version only
/// for private keys, an algorithm sequence with OID 1.2.840.113549.1.1.1 (RSA_RSA in MapOidToName)
/// and a NULL, then the inner bytes. Private keys embed them through AddEncapsulated with tag 4
/// under PRIVATE KEY; public keys carry them as a bit string under PUBLIC KEY. isPrivate repeats
/// the rule of EncodeRsaParameters so both layers agree.
/// </summary>
public static string RsaToPkcs8Pem(RSAParameters key){
Asn1Node node=new Asn1Node();
node.InitSequence();
bool isPrivate=(key.D!=null&&key.D.Length>0)||((key.P!=null&&key.P.Length>0)&&(key.Q!=null&&key.Q.Length>0));
byte[]encoded=EncodeRsaParameters(key,false);
if(isPrivate)node.AddInteger(0);
Asn1Node algorithm=new Asn1Node();
algorithm.InitSequence();
algorithm.AddOid("1.2.840.113549.1.1.1");
algorithm.AddNull();
node.AddNode(algorithm);
if(isPrivate)node.AddEncapsulated(encoded,4);
else node.AddBitString(encoded,3);
return StringUtil.BytesToString(StringUtil.ToPem(node.ToBytes(),isPrivate?"PRIVATE KEY":"PUBLIC KEY"));
}
/// <summary>
/// The algorithm sequence carries OID 1.2.840.10040.4.1 (X957_DSA in MapOidToName) plus a parameter
/// sequence of P, Q and G, which are added unconditionally, so the caller must supply them. A
/// private key places X alone, as an integer, inside the tag 4 encapsulation; otherwise Y is
/// written as an integer inside a bit string.
/// </summary>
public static string DsaToPkcs8Pem(DSAParameters key){
Asn1Node node=new Asn1Node();node.InitSequence();
bool isPrivate=key.X!=null&&key.X.Length>0;
if(isPrivate)node.AddInteger(0);
Asn1Node algorithm=new Asn1Node();algorithm.InitSequence();
algorithm.AddOid("1.2.840.10040.4.1");
Asn1Node parameters=new Asn1Node();parameters.InitSequence();parameters.AddBigInteger(key.P);
parameters.AddBigInteger(key.Q);parameters.AddBigInteger(key.G);algorithm.AddNode(parameters);
node.AddNode(algorithm);
if(isPrivate){Asn1Node privateKey=new Asn1Node();privateKey.AddBigInteger(key.X);
node.AddEncapsulated(privateKey.ToBytes(),4);
}
else{Asn1Node publicKey=new Asn1Node();
publicKey.AddBigInteger(key.Y);
node.AddBitString(publicKey.ToBytes(),3);
}
return StringUtil.BytesToString(StringUtil.ToPem(node.ToBytes(),isPrivate?"PRIVATE KEY":"PUBLIC KEY"));
}
/// <summary>
/// Returns an empty string for keys that are neither ECDSA nor ECDH. The algorithm sequence holds
/// OID 1.2.840.10045.2.1 and the curve OID. Private output, chosen only when publicOnly is false
/// and a private key exists, nests a sequence of version 1, the private key and the optional tag
/// 161 point inside tag 4; unlike EncodeEcPrivateKey it has no tag 160 curve, which appears only in
/// the algorithm sequence.
/// </summary>
public static string EcToPkcs8Pem(AlgorithmParameters key,bool publicOnly){
if(!key.IsEcdsa()&&!key.IsEcdh())return"";
bool isPrivate=!publicOnly&&key.HasPrivateKey();
Asn1Node node=new Asn1Node();int size=key.GetKeySize();node.BeginSequence();
if(isPrivate)node.AddInteger(0);
node.BeginSequence();node.AddOid("1.2.840.10045.2.1");node.AddOid(key.GetCurveOid());
node.EndSequence();
if(isPrivate){node.BeginTag(4);node.BeginSequence();node.AddInteger(1);node.AddPrimitive(key.PrivateKey,4);
if(key.HasPublicKey()){ByteBuffer point=new ByteBuffer();
point.AppendByte(4);point.AppendBytes(AlgorithmParameters.PadBytes(key.PublicX,size));
point.AppendBytes(AlgorithmParameters.PadBytes(key.PublicY,size));
node.BeginTag(161);node.AddBitString(point.ToArray(),3);
node.EndTag();
}
node.EndSequence();node.EndTag();
}
else{ByteBuffer point=new ByteBuffer();point.AppendByte(4);
// Public output reads PublicX and PublicY whenever the private branch is not taken, including when
// publicOnly is set on a key that also has a private part.
point.AppendBytes(AlgorithmParameters.PadBytes(key.PublicX,size));
point.AppendBytes(AlgorithmParameters.PadBytes(key.PublicY,size));
node.AddBitString(point.ToArray(),3);
}
node.EndSequence();
return StringUtil.BytesToString(StringUtil.ToPem(node.ToBytes(),isPrivate?"PRIVATE KEY":"PUBLIC KEY"));
}
/// <summary>
/// Handles Edwards and Montgomery curve keys and returns an empty string for anything else. The
/// version is 1 when a public key accompanies a private one and 0 otherwise, and the algorithm
/// sequence holds only the curve OID with no parameters. The private key is written as a primitive
/// tag 4 element inside the tag 4 wrapper, followed by the public key with tag 129 when present;
/// public-only output puts EdPublicKey in a bit string.
/// </summary>
public static string EdToPkcs8Pem(AlgorithmParameters key,bool publicOnly){
if(!key.IsEdwardsCurve()&&!key.IsMontgomeryCurve())return"";
bool isPrivate=!publicOnly&&key.EdPrivateKey!=null&&key.EdPrivateKey.Length>0;
bool hasPublic=key.EdPublicKey!=null&&key.EdPublicKey.Length>0;
Asn1Node node=new Asn1Node();node.BeginSequence();
if(isPrivate)node.AddInteger(hasPublic?1:0);
node.BeginSequence();node.AddOid(key.GetCurveOid());node.EndSequence();
if(isPrivate){node.BeginTag(4);
node.AddPrimitive(key.EdPrivateKey,4);
node.EndTag();
if(hasPublic)
node.AddPrimitive(key.EdPublicKey,129);
}
else node.AddBitString(key.EdPublicKey,3);
node.EndSequence();
return StringUtil.BytesToString(StringUtil.ToPem(node.ToBytes(),isPrivate?"PRIVATE KEY":"PUBLIC KEY"));
}
/// <summary>
/// Builds GeneralNames from text of the form type:value, split on every comma, so a value cannot
/// contain a comma. The type is matched by prefix after lowercasing: email, uri, dns, rid and ip
/// map to tags 1, 6, 2, 8 and 7, while dirname and any other type throw MailException. The type is
/// not trimmed, so "dns:a, dns:b" fails on " dns" in the second entry.
/// </summary>
public static GeneralNames ParseSubjectAltNames(string altNames){
GeneralNames names=new GeneralNames();
foreach(string entry in StringUtil.RegexSplit(altNames,",")){
int colon=entry.IndexOf(':');
// A missing colon gives -1 and a leading colon gives 0, both rejected; an empty value after the
// colon is accepted.
if(colon<=0||colon>=entry.Length)
throw new MailException("Bad format in SubjectAltNames");
string type=StringUtil.Substring(entry,0,colon).ToLower(System.Globalization.CultureInfo.InvariantCulture);
string value=StringUtil.SubstringFrom(entry,colon+1);
int tag=0;
AsnElement name=new GeneralName(){NameValue=value
};
if(type.StartsWith("email",System.StringComparison.Ordinal))
tag=1;
else if(type.StartsWith("uri",System.StringComparison.Ordinal))
tag=6;
else if(type.StartsWith("dns",System.StringComparison.Ordinal))
tag=2;
else if(type.StartsWith("rid",System.StringComparison.Ordinal))
tag=8;
else if(type.StartsWith("ip",System.StringComparison.Ordinal))
tag=7;
else if(type.StartsWith("dirname",System.StringComparison.Ordinal)){
tag=4;
throw new MailException(type+" not supported.");
}else{
throw new MailException(type+" not supported.");
}
// ORs in 128, so dns is stored as 130 and email as 129.
name.SetTag(tag|128);
names.Add(name);
}
return names;
}
}   // CertificateHelper
} // TlsHandshake
