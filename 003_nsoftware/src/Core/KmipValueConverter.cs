/*
 * Translates between the integer codes used by the KMIP attribute and server types and the names
 * or numeric identifiers used by CryptoHelpers, SBStrUtils and the curve lookups, and builds or
 * reads KMIP attributes from plain strings. Many members come in pairs: a To or Build method turns
 * an integer into a name or identifier, and a matching Parse method maps it back, returning -1, 0
 * or a fixed default for anything it doesn't recognise. GetAttribute and GetAttributeValue use
 * those parsers and the XML, JSON and TTLV encoders to convert attribute values to and from text.
 * ChangeCiphersuites and ChangeECCurves parse list strings and toggle server entries.
 * ApplySettings copies socket and TLS settings onto a TElKMIPSimpleServer in a fixed order and
 * calls both of them.
 */
using System;
namespace Core
{
/// <summary>
/// Holds only static methods and no fields, so nothing here keeps state between calls.
/// </summary>
public class KmipValueConverter
{

/// <summary>
/// Maps an algorithm number to a public-key identifier and asks CryptoHelpers for its name;
/// ParseWireCode is the inverse. For example, 6 selects 29702.
/// </summary>
public static string ToWireCodeString(int algorithm)
{
int code;
switch(algorithm) {
case 4: code = 29697;
break;
case 5: code = 29698;
break;
case 26: code = 29701;
break;
case 6: code = 29702;
break;
case 13: code = 29703;
break;
case 14: code = 29705;
break;
default: code = 32767;
break;
}
// The identifier chosen above goes to CryptoHelpers unchanged, including the 32767 fallback for
// unlisted numbers. This method adds no check of its own on the returned name.
string name = CryptoHelpers.GetPublicKeyAlgorithmName(code);
return name;}

/// <summary>
/// Inverse of ToWireCodeString: CryptoHelpers turns the name into an identifier, and the six known
/// identifiers map back, e.g. 29702 gives 6. Anything else gives -1, which GetAttribute treats as a
/// cue to try its next parser.
/// </summary>
public static int ParseWireCode(string name)
{
int code = CryptoHelpers.GetPublicKeyAlgorithmId(name);
int result;
switch(code) {
case 29697: result = 4;
break;
case 29698: result = 5;
break;
case 29701: result = 26;
break;
case 29702: result = 6;
break;
case 29703: result = 13;
break;
case 29705: result = 14;
break;
default: result = -1;
break;
}
return result;}

/// <summary>
/// Builds a symmetric algorithm name from an algorithm number and, for numbers 3, 17 and 25, a key
/// size. For those three numbers, 128, 192 and 256 bits each select their own identifier. For
/// example, (17, 192) picks 28698, while (17, 512) falls back to 28690, an identifier that has no
/// size.
/// </summary>
public static string BuildAlgorithmWireName(int algorithm, int keyBits)
{
int code;
switch(algorithm) {
case 1: code = 28674;
break;
case 2: code = 28675;
break;
// Number 3 with any key size other than 128, 192 or 256 skips the CryptoHelpers lookup and returns
// the literal "AES". ParseAlgorithmCode's default branch turns that literal back into 3.
case 3:
if (keyBits == 128)
{
code = 28677;
}
else if (keyBits == 192)
{
code = 28678;
}
else if (keyBits == 256)
{
code = 28679;
}
else
{
string aesName = "AES";
return aesName;
}
break;
case 21: code = 28676;
break;
case 22: code = 28673;
break;
case 19: code = 28692;
break;
case 16: code = 28688;
break;
case 17:
if (keyBits == 128)
{
code = 28697;
}
else if (keyBits == 192)
{
code = 28698;
}
else if (keyBits == 256)
{
code = 28699;
}
else
{
code = 28690;
}
break;
case 25:
if (keyBits == 128)
{
code = 28694;
}
else if (keyBits == 192)
{
code = 28695;
}
else if (keyBits == 256)
{
code = 28696;
}
else
{
code = 28689;
}
break;
// Unlisted numbers pass 32767 to the lookup; the name that comes back depends on
// GetSymmetricAlgorithmName.
default: code = 32767;
break;
}
string name = CryptoHelpers.GetSymmetricAlgorithmName(code);
return name;}

/// <summary>
/// Inverse of BuildAlgorithmWireName. The sized and unsized identifiers for 3, 17 and 25 all
/// collapse to one number each, so the key size is not part of the result.
/// </summary>
public static int ParseAlgorithmCode(string name)
{
int code = CryptoHelpers.GetSymmetricAlgorithmId(name);
int result;
switch(code) {
case 28674: result = 1;
break;
case 28675: result = 2;
break;
case 28677:
case 28678:
case 28679: result = 3;
break;
case 28676: result = 21;
break;
case 28673: result = 22;
break;
case 28692: result = 19;
break;
case 28688: result = 16;
break;
case 28690:
case 28697:
case 28698:
case 28699: result = 17;
break;
case 28689:
case 28694:
case 28695:
case 28696: result = 25;
break;
// The literal "AES" is checked only when the identifier lookup gave none of the listed values.
// This lets the literal that BuildAlgorithmWireName returns for unusual key sizes still parse to
// 3; any other unknown name gives -1.
default:
if (SBStrUtils.__Global.StringEquals(name, "AES", true))
{
result = 3;
}
else
{
result = -1;
}
break;
}
return result;}

/// <summary>
/// Maps a hash algorithm name, through CryptoHelpers.GetHashAlgorithmId, to 1–9 or 11. No case
/// produces 10, and unknown names give -1.
/// </summary>
public static int ParseIdentifierCode(string name)
{
int code = CryptoHelpers.GetHashAlgorithmId(name);
int result;
switch(code) {
case 28931: result = 1;
break;
case 28936: result = 2;
break;
case 28930: result = 3;
break;
case 28929: result = 4;
break;
case 28935: result = 5;
break;
case 28932: result = 6;
break;
case 28933: result = 7;
break;
case 28934: result = 8;
break;
case 28937: result = 9;
break;
case 28941: result = 11;
break;
default: result = -1;
break;
}
return result;}

/// <summary>
/// Maps an algorithm number from 1 to 16 to an identifier for FindPublicKeyAlgorithmName. Numbers
/// 1–3 stay the same, 4–8 become 7–11, 9 becomes 5, 10 and 11 become 34 and 35, and 12–16 become 15
/// and 17–20. ParseSignatureAlgorithmCode undoes exactly this table.
/// </summary>
public static string ToKmipCodeName(int algorithm)
{
int code;
switch(algorithm) {
case 1: code = 1;
break;
case 2: code = 2;
break;
case 3: code = 3;
break;
case 4: code = 7;
break;
case 5: code = 8;
break;
case 6: code = 9;
break;
case 7: code = 10;
break;
case 8: code = 11;
break;
case 9: code = 5;
break;
case 10: code = 34;
break;
case 11: code = 35;
break;
case 12: code = 15;
break;
case 13: code = 17;
break;
case 14: code = 18;
break;
case 15: code = 19;
break;
case 16: code = 20;
break;
default: code = 32767;
break;
}
string name = CryptoHelpers.FindPublicKeyAlgorithmName(code);
return name;}

/// <summary>
/// Inverse of ToKmipCodeName, used by GetAttribute for digital-signature algorithm attributes; a
/// name whose identifier is 34 gives 10. Unlisted identifiers give -1, so the caller can fall back
/// to reading a plain number.
/// </summary>
public static int ParseSignatureAlgorithmCode(string name)
{
int code = CryptoHelpers.FindPublicKeyAlgorithmId(name);
int result;
switch(code) {
case 1: result = 1;
break;
case 2: result = 2;
break;
case 3: result = 3;
break;
case 7: result = 4;
break;
case 8: result = 5;
break;
case 9: result = 6;
break;
case 10: result = 7;
break;
case 11: result = 8;
break;
case 5: result = 9;
break;
case 34: result = 10;
break;
case 35: result = 11;
break;
case 15: result = 12;
break;
case 17: result = 13;
break;
case 18: result = 14;
break;
case 19: result = 15;
break;
case 20: result = 16;
break;
default: result = -1;
break;
}
return result;}

/// <summary>
/// Turns a usage number into a single-bit mask, but not in straight order. Numbers 1–5 give 1, 2,
/// 4, 8 and 16, while 7 gives 64, 8 gives 128 and 9 gives 32. Number 6 and every other value give
/// 0, which leaves a mask unchanged if OR-ed into it.
/// </summary>
public static int ToCryptoUsageMask(int usage)
{
int mask;
switch(usage) {
case 1: mask = 1;
break;
case 2: mask = 2;
break;
case 3: mask = 4;
break;
case 4: mask = 8;
break;
case 5: mask = 16;
break;
case 7: mask = 64;
break;
case 8: mask = 128;
break;
case 9: mask = 32;
break;
default: mask = 0;
break;
}
return mask;}

/// <summary>
/// Parses an object-type name, accepting several spellings per type, into 1–5 or 7–9; no name
/// produces 6, and unknown names give -1. Each condition of the form !A ? B : true equals A || B,
/// and the three-spelling forms nest this twice to give A || B || C.
/// </summary>
public static int ParseObjectTypeCode(string name)
{
int result;
if (!SBStrUtils.__Global.StringEquals(name, "Certificate", true) ? SBStrUtils.__Global.StringEquals(name, "Cert", true) : true)
{
result = 1;
}
else if (!(!SBStrUtils.__Global.StringEquals(name, "SymmetricKey", true) ? SBStrUtils.__Global.StringEquals(name, "Symmetric Key", true) : true) ? SBStrUtils.__Global.StringEquals(name, "SymKey", true) : true)
{
result = 2;
}
else if (!(!SBStrUtils.__Global.StringEquals(name, "PublicKey", true) ? SBStrUtils.__Global.StringEquals(name, "Public Key", true) : true) ? SBStrUtils.__Global.StringEquals(name, "PubKey", true) : true)
{
result = 3;
}
else if (!(!SBStrUtils.__Global.StringEquals(name, "PrivateKey", true) ? SBStrUtils.__Global.StringEquals(name, "Private Key", true) : true) ? SBStrUtils.__Global.StringEquals(name, "PrivKey", true) : true)
{
result = 4;
}
else if (!SBStrUtils.__Global.StringEquals(name, "SplitKey", true) ? SBStrUtils.__Global.StringEquals(name, "Split Key", true) : true)
{
result = 5;
}
else if (!SBStrUtils.__Global.StringEquals(name, "SecretData", true) ? SBStrUtils.__Global.StringEquals(name, "Secret Data", true) : true)
{
result = 7;
}
else if (SBStrUtils.__Global.StringEquals(name, "Object", true))
{
result = 8;
}
else if (!SBStrUtils.__Global.StringEquals(name, "PGPKey", true) ? SBStrUtils.__Global.StringEquals(name, "PGP Key", true) : true)
{
result = 9;
}
else
{
result = -1;
}
return result;}

/// <summary>
/// Inverse of ParseObjectTypeCode, using the first spelling for each type, so 3 gives "PublicKey",
/// which parses back to 3. Any other number gives "Unknown", which ParseObjectTypeCode rejects with
/// -1.
/// </summary>
public static string ToKeyTypeName(int objectType)
{
string name;
switch(objectType) {
case 1: name = "Certificate";
break;
case 2: name = "SymmetricKey";
break;
case 3: name = "PublicKey";
break;
case 4: name = "PrivateKey";
break;
case 5: name = "SplitKey";
break;
case 7: name = "SecretData";
break;
case 8: name = "Object";
break;
case 9: name = "PGPKey";
break;
default: name = "Unknown";
break;
}
return name;}

/// <summary>
/// Passes 1–6 through unchanged and maps every other value, including 0 and negatives, to 0.
/// </summary>
public static int NormalizeEnumValue(int value)
{
int result;
switch(value) {
case 1: result = 1;
break;
case 2: result = 2;
break;
case 3: result = 3;
break;
case 4: result = 4;
break;
case 5: result = 5;
break;
case 6: result = 6;
break;
default: result = 0;
break;
}
return result;}

/// <summary>
/// Parses one of five state names into 1–5 and anything else into -1. The sixth name that
/// ToKeyStateName can produce has no entry here.
/// </summary>
public static int ParseKeyStateCode(string name)
{
int state;
if (SBStrUtils.__Global.StringEquals(name, "PreActive", true))
{
state = 1;
}
else if (SBStrUtils.__Global.StringEquals(name, "Active", true))
{
state = 2;
}
else if (SBStrUtils.__Global.StringEquals(name, "Deactivated", true))
{
state = 3;
}
else if (SBStrUtils.__Global.StringEquals(name, "Compromised", true))
{
state = 4;
}
else if (SBStrUtils.__Global.StringEquals(name, "Destroyed", true))
{
state = 5;
}
else
{
state = -1;
}
return state;}

/// <summary>
/// Inverse of ParseKeyStateCode plus a sixth name for 6. Any other state keeps the default and
/// returns null, not the "Unknown" that the other name methods return.
/// </summary>
public static string ToKeyStateName(int state)
{
string name = default(string);
switch(state) {
case 1: name = "PreActive";
break;
case 2: name = "Active";
break;
case 3: name = "Deactivated";
break;
case 4: name = "Compromised";
break;
case 5: name = "Destroyed";
break;
case 6: name = "DestroyedCompromised";
break;
}
return name;}

/// <summary>
/// Maps a short code to a flag: 1–4 give 1, 2, 4 and 8, and 5 gives 64. ToShortCode is the exact
/// inverse, so ToShortCode(ToUsageFlags(5)) is 5; unlisted inputs become 0 in both directions.
/// </summary>
public static int ToUsageFlags(short code)
{
int flags;
switch(code) {
case 2: flags = 2;
break;
case 3: flags = 4;
break;
case 4: flags = 8;
break;
case 1: flags = 1;
break;
case 5: flags = 64;
break;
default: flags = 0;
break;
}
return flags;}

/// <summary>
/// Only single flags are cases, so a combined value such as 3 (1 and 2) gives 0 rather than either
/// code.
/// </summary>
public static short ToShortCode(int flags)
{
short code;
switch(flags) {
case 2: code = 2;
break;
case 4: code = 3;
break;
case 8: code = 4;
break;
case 1: code = 1;
break;
case 64: code = 5;
break;
default: code = 0;
break;
}
return code;}

/// <summary>
/// Keeps codes 1 and 2 and maps every other short to 0.
/// </summary>
public static int NormalizeShortCode(short code)
{
int result;
switch(code) {
case 1: result = 1;
break;
case 2: result = 2;
break;
default: result = 0;
break;
}
return result;}

/// <summary>
/// Matches a mode name against a fixed list and returns 1–17 in list order; the CBC-MAC mode
/// accepts three spellings. An unrecognised name gives 0 rather than the -1 most of the other
/// parsers use.
/// </summary>
public static int ParseBlockCipherMode(string name)
{
int mode;
if (SBStrUtils.__Global.StringEquals(name, "CBC", true))
{
mode = 1;
}
else if (SBStrUtils.__Global.StringEquals(name, "ECB", true))
{
mode = 2;
}
else if (SBStrUtils.__Global.StringEquals(name, "PCBC", true))
{
mode = 3;
}
else if (SBStrUtils.__Global.StringEquals(name, "CFB", true))
{
mode = 4;
}
else if (SBStrUtils.__Global.StringEquals(name, "OFB", true))
{
mode = 5;
}
else if (SBStrUtils.__Global.StringEquals(name, "CTR", true))
{
mode = 6;
}
else if (SBStrUtils.__Global.StringEquals(name, "CMAC", true))
{
mode = 7;
}
else if (SBStrUtils.__Global.StringEquals(name, "CCM", true))
{
mode = 8;
}
else if (SBStrUtils.__Global.StringEquals(name, "GCM", true))
{
mode = 9;
}
else if (!(!SBStrUtils.__Global.StringEquals(name, "CBC_MAC", true) ? SBStrUtils.__Global.StringEquals(name, "CBC MAC", true) : true) ? SBStrUtils.__Global.StringEquals(name, "CBCMAC", true) : true)
{
mode = 10;
}
else if (SBStrUtils.__Global.StringEquals(name, "XTS", true))
{
mode = 11;
}
else if (SBStrUtils.__Global.StringEquals(name, "AESKEYWRAPPADDING", true))
{
mode = 12;
}
else if (SBStrUtils.__Global.StringEquals(name, "NISTKEYWRAP", true))
{
mode = 13;
}
else if (SBStrUtils.__Global.StringEquals(name, "X9102AESKW", true))
{
mode = 14;
}
else if (SBStrUtils.__Global.StringEquals(name, "X9102TDKW", true))
{
mode = 15;
}
else if (SBStrUtils.__Global.StringEquals(name, "X9102AKW1", true))
{
mode = 16;
}
else if (SBStrUtils.__Global.StringEquals(name, "X9102AKW2", true))
{
mode = 17;
}
else
{
mode = 0;
}
return mode;}

/// <summary>
/// Parses a padding name into 2–10. Any other name falls through to 1, so unlike the other parsers
/// this one has no failure value.
/// </summary>
public static int ParsePaddingMethod(string name)
{
int padding;
if (SBStrUtils.__Global.StringEquals(name, "OAEP", true))
{
padding = 2;
}
else if (SBStrUtils.__Global.StringEquals(name, "PKCS5", true))
{
padding = 3;
}
else if (SBStrUtils.__Global.StringEquals(name, "SSL3", true))
{
padding = 4;
}
else if (SBStrUtils.__Global.StringEquals(name, "ZEROS", true))
{
padding = 5;
}
else if (SBStrUtils.__Global.StringEquals(name, "ANSIX923", true))
{
padding = 6;
}
else if (SBStrUtils.__Global.StringEquals(name, "ISO10126", true))
{
padding = 7;
}
else if (SBStrUtils.__Global.StringEquals(name, "PKCS1", true))
{
padding = 8;
}
else if (SBStrUtils.__Global.StringEquals(name, "X931", true))
{
padding = 9;
}
else if (SBStrUtils.__Global.StringEquals(name, "PSS", true))
{
padding = 10;
}
else
{
padding = 1;
}
return padding;}

/// <summary>
/// Resolves a curve in two stages. First the name is read as an object identifier and looked up
/// through SBECCommon and then SBKMIPCommon, and any exception there sets -1. Only after that is
/// the name compared, in order, against a decimal constant or a spelled name for each curve, and
/// the first match wins.
/// </summary>
public static int ParseEllipticCurveCode(string name)
{
int curve;
try {
curve = SBECCommon.__Global.GetCurveByOID(SBStrUtils.__Global.StrToOID(name));
curve = SBKMIPCommon.__Global.KMIPEllipticCurve(curve);
}
catch (Exception) {
curve = -1;
}
// The fallback runs whenever the first stage ended at -1. Some curves have two entries that give
// the same code: SECP224R1 and NIST_P224 both yield 4, and SECP384R1 and NIST_P384 both yield 10.
// If nothing matches, curve stays -1.
if (curve == -1)
{
// Each test has the form !A ? B : true, that is A || B. The name matches if it equals the decimal
// text of the integer constant or the spelled curve name.
if (!SBStrUtils.__Global.StringEquals(name, ValueUtilities.IntToString(25089), true) ? SBStrUtils.__Global.StringEquals(name, "SECP112R1", true) : true)
{
curve = 16;
}
else if (!SBStrUtils.__Global.StringEquals(name, ValueUtilities.IntToString(25090), true) ? SBStrUtils.__Global.StringEquals(name, "SECP112R2", true) : true)
{
curve = 17;
}
else if (!SBStrUtils.__Global.StringEquals(name, ValueUtilities.IntToString(25091), true) ? SBStrUtils.__Global.StringEquals(name, "SECP128R1", true) : true)
{
curve = 18;
}
else if (!SBStrUtils.__Global.StringEquals(name, ValueUtilities.IntToString(25092), true) ? SBStrUtils.__Global.StringEquals(name, "SECP128R2", true) : true)
{
curve = 19;
}
else if (!SBStrUtils.__Global.StringEquals(name, ValueUtilities.IntToString(25093), true) ? SBStrUtils.__Global.StringEquals(name, "SECP160K1", true) : true)
{
curve = 20;
}
else if (!SBStrUtils.__Global.StringEquals(name, ValueUtilities.IntToString(25094), true) ? SBStrUtils.__Global.StringEquals(name, "SECP160R1", true) : true)
{
curve = 21;
}
else if (!SBStrUtils.__Global.StringEquals(name, ValueUtilities.IntToString(25095), true) ? SBStrUtils.__Global.StringEquals(name, "SECP160R2", true) : true)
{
curve = 22;
}
else if (!SBStrUtils.__Global.StringEquals(name, ValueUtilities.IntToString(25096), true) ? SBStrUtils.__Global.StringEquals(name, "SECP192K1", true) : true)
{
curve = 23;
}
else if (!SBStrUtils.__Global.StringEquals(name, ValueUtilities.IntToString(25098), true) ? SBStrUtils.__Global.StringEquals(name, "SECP224K1", true) : true)
{
curve = 24;
}
else if (!SBStrUtils.__Global.StringEquals(name, ValueUtilities.IntToString(25099), true) ? SBStrUtils.__Global.StringEquals(name, "SECP224R1", true) : true)
{
curve = 4;
}
else if (!SBStrUtils.__Global.StringEquals(name, ValueUtilities.IntToString(25100), true) ? SBStrUtils.__Global.StringEquals(name, "SECP256K1", true) : true)
{
curve = 25;
}
else if (!SBStrUtils.__Global.StringEquals(name, ValueUtilities.IntToString(25102), true) ? SBStrUtils.__Global.StringEquals(name, "SECP384R1", true) : true)
{
curve = 10;
}
else if (!SBStrUtils.__Global.StringEquals(name, ValueUtilities.IntToString(25103), true) ? SBStrUtils.__Global.StringEquals(name, "SECP521R1", true) : true)
{
curve = 13;
}
else if (!SBStrUtils.__Global.StringEquals(name, ValueUtilities.IntToString(25104), true) ? SBStrUtils.__Global.StringEquals(name, "SECT113R1", true) : true)
{
curve = 26;
}
else if (!SBStrUtils.__Global.StringEquals(name, ValueUtilities.IntToString(25105), true) ? SBStrUtils.__Global.StringEquals(name, "SECT113R2", true) : true)
{
curve = 27;
}
else if (!SBStrUtils.__Global.StringEquals(name, ValueUtilities.IntToString(25106), true) ? SBStrUtils.__Global.StringEquals(name, "SECT131R1", true) : true)
{
curve = 28;
}
else if (!SBStrUtils.__Global.StringEquals(name, ValueUtilities.IntToString(25107), true) ? SBStrUtils.__Global.StringEquals(name, "SECT131R2", true) : true)
{
curve = 29;
}
else if (!SBStrUtils.__Global.StringEquals(name, ValueUtilities.IntToString(25108), true) ? SBStrUtils.__Global.StringEquals(name, "SECT163K1", true) : true)
{
curve = 2;
}
else if (!SBStrUtils.__Global.StringEquals(name, ValueUtilities.IntToString(25109), true) ? SBStrUtils.__Global.StringEquals(name, "SECT163R1", true) : true)
{
curve = 30;
}
else if (!SBStrUtils.__Global.StringEquals(name, ValueUtilities.IntToString(25110), true) ? SBStrUtils.__Global.StringEquals(name, "SECT163R2", true) : true)
{
curve = 3;
}
else if (!SBStrUtils.__Global.StringEquals(name, ValueUtilities.IntToString(25111), true) ? SBStrUtils.__Global.StringEquals(name, "SECT193R1", true) : true)
{
curve = 31;
}
else if (!SBStrUtils.__Global.StringEquals(name, ValueUtilities.IntToString(25112), true) ? SBStrUtils.__Global.StringEquals(name, "SECT193R2", true) : true)
{
curve = 32;
}
else if (!SBStrUtils.__Global.StringEquals(name, ValueUtilities.IntToString(25113), true) ? SBStrUtils.__Global.StringEquals(name, "SECT233K1", true) : true)
{
curve = 5;
}
else if (!SBStrUtils.__Global.StringEquals(name, ValueUtilities.IntToString(25114), true) ? SBStrUtils.__Global.StringEquals(name, "SECT233R1", true) : true)
{
curve = 6;
}
else if (!SBStrUtils.__Global.StringEquals(name, ValueUtilities.IntToString(25115), true) ? SBStrUtils.__Global.StringEquals(name, "SECT239K1", true) : true)
{
curve = 33;
}
else if (!SBStrUtils.__Global.StringEquals(name, ValueUtilities.IntToString(25116), true) ? SBStrUtils.__Global.StringEquals(name, "SECT283K1", true) : true)
{
curve = 8;
}
else if (!SBStrUtils.__Global.StringEquals(name, ValueUtilities.IntToString(25117), true) ? SBStrUtils.__Global.StringEquals(name, "SECT283R1", true) : true)
{
curve = 9;
}
else if (!SBStrUtils.__Global.StringEquals(name, ValueUtilities.IntToString(25118), true) ? SBStrUtils.__Global.StringEquals(name, "SECT409K1", true) : true)
{
curve = 11;
}
else if (!SBStrUtils.__Global.StringEquals(name, ValueUtilities.IntToString(25119), true) ? SBStrUtils.__Global.StringEquals(name, "SECT409R1", true) : true)
{
curve = 12;
}
else if (!SBStrUtils.__Global.StringEquals(name, ValueUtilities.IntToString(25120), true) ? SBStrUtils.__Global.StringEquals(name, "SECT571K1", true) : true)
{
curve = 14;
}
else if (!SBStrUtils.__Global.StringEquals(name, ValueUtilities.IntToString(25121), true) ? SBStrUtils.__Global.StringEquals(name, "SECT571R1", true) : true)
{
curve = 15;
}
else if (!SBStrUtils.__Global.StringEquals(name, ValueUtilities.IntToString(25122), true) ? SBStrUtils.__Global.StringEquals(name, "PRIME192V2", true) : true)
{
curve = 34;
}
else if (!SBStrUtils.__Global.StringEquals(name, ValueUtilities.IntToString(25123), true) ? SBStrUtils.__Global.StringEquals(name, "PRIME192V3", true) : true)
{
curve = 35;
}
else if (!SBStrUtils.__Global.StringEquals(name, ValueUtilities.IntToString(25124), true) ? SBStrUtils.__Global.StringEquals(name, "PRIME239V1", true) : true)
{
curve = 36;
}
else if (!SBStrUtils.__Global.StringEquals(name, ValueUtilities.IntToString(25125), true) ? SBStrUtils.__Global.StringEquals(name, "PRIME239V2", true) : true)
{
curve = 37;
}
else if (!SBStrUtils.__Global.StringEquals(name, ValueUtilities.IntToString(25126), true) ? SBStrUtils.__Global.StringEquals(name, "PRIME239V3", true) : true)
{
curve = 38;
}
else if (!SBStrUtils.__Global.StringEquals(name, ValueUtilities.IntToString(25127), true) ? SBStrUtils.__Global.StringEquals(name, "C2PNB163V1", true) : true)
{
curve = 39;
}
else if (!SBStrUtils.__Global.StringEquals(name, ValueUtilities.IntToString(25128), true) ? SBStrUtils.__Global.StringEquals(name, "C2PNB163V2", true) : true)
{
curve = 40;
}
else if (!SBStrUtils.__Global.StringEquals(name, ValueUtilities.IntToString(25129), true) ? SBStrUtils.__Global.StringEquals(name, "C2PNB163V3", true) : true)
{
curve = 41;
}
else if (!SBStrUtils.__Global.StringEquals(name, ValueUtilities.IntToString(25130), true) ? SBStrUtils.__Global.StringEquals(name, "C2PNB176W1", true) : true)
{
curve = 42;
}
else if (!SBStrUtils.__Global.StringEquals(name, ValueUtilities.IntToString(25131), true) ? SBStrUtils.__Global.StringEquals(name, "C2TNB191V1", true) : true)
{
curve = 43;
}
else if (!SBStrUtils.__Global.StringEquals(name, ValueUtilities.IntToString(25132), true) ? SBStrUtils.__Global.StringEquals(name, "C2TNB191V2", true) : true)
{
curve = 44;
}
else if (!SBStrUtils.__Global.StringEquals(name, ValueUtilities.IntToString(25133), true) ? SBStrUtils.__Global.StringEquals(name, "C2TNB191V3", true) : true)
{
curve = 45;
}
else if (!SBStrUtils.__Global.StringEquals(name, ValueUtilities.IntToString(25136), true) ? SBStrUtils.__Global.StringEquals(name, "C2PNB208W1", true) : true)
{
curve = 46;
}
else if (!SBStrUtils.__Global.StringEquals(name, ValueUtilities.IntToString(25137), true) ? SBStrUtils.__Global.StringEquals(name, "C2TNB239V1", true) : true)
{
curve = 47;
}
else if (!SBStrUtils.__Global.StringEquals(name, ValueUtilities.IntToString(25138), true) ? SBStrUtils.__Global.StringEquals(name, "C2TNB239V2", true) : true)
{
curve = 48;
}
else if (!SBStrUtils.__Global.StringEquals(name, ValueUtilities.IntToString(25139), true) ? SBStrUtils.__Global.StringEquals(name, "C2TNB239V3", true) : true)
{
curve = 49;
}
else if (!SBStrUtils.__Global.StringEquals(name, ValueUtilities.IntToString(25142), true) ? SBStrUtils.__Global.StringEquals(name, "C2PNB272W1", true) : true)
{
curve = 50;
}
else if (!SBStrUtils.__Global.StringEquals(name, ValueUtilities.IntToString(25143), true) ? SBStrUtils.__Global.StringEquals(name, "C2PNB304W1", true) : true)
{
curve = 51;
}
else if (!SBStrUtils.__Global.StringEquals(name, ValueUtilities.IntToString(25144), true) ? SBStrUtils.__Global.StringEquals(name, "C2TNB359V1", true) : true)
{
curve = 52;
}
else if (!SBStrUtils.__Global.StringEquals(name, ValueUtilities.IntToString(25145), true) ? SBStrUtils.__Global.StringEquals(name, "C2PNB368W1", true) : true)
{
curve = 53;
}
else if (!SBStrUtils.__Global.StringEquals(name, ValueUtilities.IntToString(25146), true) ? SBStrUtils.__Global.StringEquals(name, "C2TNB431R1", true) : true)
{
curve = 54;
}
else if (!SBStrUtils.__Global.StringEquals(name, ValueUtilities.IntToString(25097), true) ? SBStrUtils.__Global.StringEquals(name, "NIST_P192", true) : true)
{
curve = 1;
}
else if (!SBStrUtils.__Global.StringEquals(name, ValueUtilities.IntToString(25099), true) ? SBStrUtils.__Global.StringEquals(name, "NIST_P224", true) : true)
{
curve = 4;
}
else if (!SBStrUtils.__Global.StringEquals(name, ValueUtilities.IntToString(25101), true) ? SBStrUtils.__Global.StringEquals(name, "NIST_P256", true) : true)
{
curve = 7;
}
else if (!SBStrUtils.__Global.StringEquals(name, ValueUtilities.IntToString(25102), true) ? SBStrUtils.__Global.StringEquals(name, "NIST_P384", true) : true)
{
curve = 10;
}
else if (!SBStrUtils.__Global.StringEquals(name, ValueUtilities.IntToString(25103), true) ? SBStrUtils.__Global.StringEquals(name, "NIST_P521", true) : true)
{
curve = 13;
}
else if (!SBStrUtils.__Global.StringEquals(name, ValueUtilities.IntToString(25110), true) ? SBStrUtils.__Global.StringEquals(name, "NIST_B163", true) : true)
{
curve = 3;
}
else if (!SBStrUtils.__Global.StringEquals(name, ValueUtilities.IntToString(25114), true) ? SBStrUtils.__Global.StringEquals(name, "NIST_B233", true) : true)
{
curve = 6;
}
else if (!SBStrUtils.__Global.StringEquals(name, ValueUtilities.IntToString(25117), true) ? SBStrUtils.__Global.StringEquals(name, "NIST_B283", true) : true)
{
curve = 9;
}
else if (!SBStrUtils.__Global.StringEquals(name, ValueUtilities.IntToString(25119), true) ? SBStrUtils.__Global.StringEquals(name, "NIST_B409", true) : true)
{
curve = 12;
}
else if (!SBStrUtils.__Global.StringEquals(name, ValueUtilities.IntToString(25121), true) ? SBStrUtils.__Global.StringEquals(name, "NIST_B571", true) : true)
{
curve = 15;
}
else if (!SBStrUtils.__Global.StringEquals(name, ValueUtilities.IntToString(25108), true) ? SBStrUtils.__Global.StringEquals(name, "NIST_K163", true) : true)
{
curve = 2;
}
else if (!SBStrUtils.__Global.StringEquals(name, ValueUtilities.IntToString(25113), true) ? SBStrUtils.__Global.StringEquals(name, "NIST_K233", true) : true)
{
curve = 5;
}
else if (!SBStrUtils.__Global.StringEquals(name, ValueUtilities.IntToString(25116), true) ? SBStrUtils.__Global.StringEquals(name, "NIST_K283", true) : true)
{
curve = 8;
}
else if (!SBStrUtils.__Global.StringEquals(name, ValueUtilities.IntToString(25118), true) ? SBStrUtils.__Global.StringEquals(name, "NIST_K409", true) : true)
{
curve = 11;
}
else if (!SBStrUtils.__Global.StringEquals(name, ValueUtilities.IntToString(25120), true) ? SBStrUtils.__Global.StringEquals(name, "NIST_K571", true) : true)
{
curve = 14;
}
else if (!SBStrUtils.__Global.StringEquals(name, ValueUtilities.IntToString(25153), true) ? SBStrUtils.__Global.StringEquals(name, "BRAINPOOLP160R1", true) : true)
{
curve = 55;
}
else if (!SBStrUtils.__Global.StringEquals(name, ValueUtilities.IntToString(25154), true) ? SBStrUtils.__Global.StringEquals(name, "BRAINPOOLP160T1", true) : true)
{
curve = 56;
}
else if (!SBStrUtils.__Global.StringEquals(name, ValueUtilities.IntToString(25155), true) ? SBStrUtils.__Global.StringEquals(name, "BRAINPOOLP192R1", true) : true)
{
curve = 57;
}
else if (!SBStrUtils.__Global.StringEquals(name, ValueUtilities.IntToString(25156), true) ? SBStrUtils.__Global.StringEquals(name, "BRAINPOOLP192T1", true) : true)
{
curve = 58;
}
else if (!SBStrUtils.__Global.StringEquals(name, ValueUtilities.IntToString(25157), true) ? SBStrUtils.__Global.StringEquals(name, "BRAINPOOLP224R1", true) : true)
{
curve = 59;
}
else if (!SBStrUtils.__Global.StringEquals(name, ValueUtilities.IntToString(25158), true) ? SBStrUtils.__Global.StringEquals(name, "BRAINPOOLP224T1", true) : true)
{
curve = 60;
}
else if (!SBStrUtils.__Global.StringEquals(name, ValueUtilities.IntToString(25159), true) ? SBStrUtils.__Global.StringEquals(name, "BRAINPOOLP256R1", true) : true)
{
curve = 61;
}
else if (!SBStrUtils.__Global.StringEquals(name, ValueUtilities.IntToString(25160), true) ? SBStrUtils.__Global.StringEquals(name, "BRAINPOOLP256T1", true) : true)
{
curve = 62;
}
else if (!SBStrUtils.__Global.StringEquals(name, ValueUtilities.IntToString(25161), true) ? SBStrUtils.__Global.StringEquals(name, "BRAINPOOLP320R1", true) : true)
{
curve = 63;
}
else if (!SBStrUtils.__Global.StringEquals(name, ValueUtilities.IntToString(25162), true) ? SBStrUtils.__Global.StringEquals(name, "BRAINPOOLP320T1", true) : true)
{
curve = 64;
}
else if (!SBStrUtils.__Global.StringEquals(name, ValueUtilities.IntToString(25163), true) ? SBStrUtils.__Global.StringEquals(name, "BRAINPOOLP384R1", true) : true)
{
curve = 65;
}
else if (!SBStrUtils.__Global.StringEquals(name, ValueUtilities.IntToString(25164), true) ? SBStrUtils.__Global.StringEquals(name, "BRAINPOOLP384T1", true) : true)
{
curve = 66;
}
else if (!SBStrUtils.__Global.StringEquals(name, ValueUtilities.IntToString(25165), true) ? SBStrUtils.__Global.StringEquals(name, "BRAINPOOLP512R1", true) : true)
{
curve = 67;
}
else if (!SBStrUtils.__Global.StringEquals(name, ValueUtilities.IntToString(25166), true) ? SBStrUtils.__Global.StringEquals(name, "BRAINPOOLP512T1", true) : true)
{
curve = 68;
}
}
return curve;}

/// <summary>
/// Turns an operation number from 1 to 41 into a display name; anything else gives "Unknown".
/// Nothing in this class parses these names back.
/// </summary>
public static string GetOperationName(int operation)
{
string name;
switch(operation) {
case 1: name = "Create";
break;
case 2: name = "Create keypair";
break;
case 3: name = "Register";
break;
case 4: name = "Re-key";
break;
case 5: name = "Derive key";
break;
case 6: name = "Certify";
break;
case 7: name = "Re-certify";
break;
case 8: name = "Locate";
break;
case 9: name = "Check";
break;
case 10: name = "Get";
break;
case 11: name = "Get attributes";
break;
case 12: name = "Get attribute list";
break;
case 13: name = "Add attribute";
break;
case 14: name = "Modify attribute";
break;
case 15: name = "Delete attribute";
break;
case 16: name = "Obtain lease";
break;
case 17: name = "Get usage allocation";
break;
case 18: name = "Activate";
break;
case 19: name = "Revoke";
break;
case 20: name = "Destroy";
break;
case 21: name = "Archive";
break;
case 22: name = "Recover";
break;
case 23: name = "Validate";
break;
case 24: name = "Query";
break;
case 25: name = "Cancel";
break;
case 26: name = "Pool";
break;
case 27: name = "Notify";
break;
case 28: name = "Put";
break;
case 29: name = "Re-key keypair";
break;
case 30: name = "Discover versions";
break;
case 31: name = "Encrypt";
break;
case 32: name = "Decrypt";
break;
case 33: name = "Sign";
break;
case 34: name = "Signature verify";
break;
case 35: name = "Mac";
break;
case 36: name = "Mac verify";
break;
case 37: name = "RNG retrieve";
break;
case 38: name = "RNG seed";
break;
case 39: name = "Hash";
break;
case 40: name = "Create split key";
break;
case 41: name = "Join split key";
break;
default: name = "Unknown";
break;
}
return name;}

/// <summary>
/// Same pattern for four derivation methods, with "Unknown" for any other number.
/// </summary>
public static string GetKeyDerivationName(int method)
{
string name;
switch(method) {
case 1: name = "PBKDF2";
break;
case 2: name = "Hash";
break;
case 3: name = "HMAC";
break;
case 4: name = "Encrypt";
break;
default: name = "Unknown";
break;
}
return name;}

/// <summary>
/// Creates an attribute by name through TElKMIPAttributeFactory and fills it from a string.
/// Enumerated kinds try name parsers before StrToInt, simple kinds take the string directly, and
/// every other kind is treated as an encoded node and decoded as XML, then JSON, then TTLV. On a
/// failure the attribute goes through DisposeAndNull, and the method returns whatever that leaves
/// in the reference. On success the caller receives the attribute, which this method does not
/// dispose.
/// </summary>
public static SBKMIPAttributes.TElKMIPAttribute GetAttribute(string AttributeName, string AttributeValue)
{
int code;
bool needsDecoding, decoded;
SBKMIPAttributes.TElKMIPAttributeFactory factory = new SBKMIPAttributes.TElKMIPAttributeFactory();
SBKMIPEncodingCommon.TElKMIPNode node;
SBKMIPMessageEncoding.TElKMIPEncoder encoder;
SBKMIPAttributes.TElKMIPAttribute attribute;
object disposable;
try
{
// Set to true only by the final else branch, so a value that threw while being assigned never
// reaches the decoding stage.
needsDecoding = false;
attribute = factory.CreateInstance(AttributeName);
try {
// The four enumerated kinds are tested before the generic string, integer, date and boolean kinds.
// With if/else the first matching test wins, so an attribute that is also one of the generic kinds
// still gets name parsing.
if (attribute is SBKMIPAttributes.TElKMIPStateAttribute)
{
// "Active" gives 2 directly. "2" is not a state name, so ParseKeyStateCode returns -1 and StrToInt
// turns the text into 2.
code = ParseKeyStateCode(AttributeValue);
if (code == -1)
{
code = SBStrUtils.__Global.StrToInt(AttributeValue);
}
(attribute as SBKMIPAttributes.TElKMIPStateAttribute).Value = code;
}
else if (attribute is SBKMIPAttributes.TElKMIPObjectTypeAttribute)
{
// Same fallback as for states: "PubKey" parses to 3 by name, while "3" goes through StrToInt.
code = ParseObjectTypeCode(AttributeValue);
if (code == -1)
{
code = SBStrUtils.__Global.StrToInt(AttributeValue);
}
(attribute as SBKMIPAttributes.TElKMIPObjectTypeAttribute).Value = code;
}
else if (attribute is SBKMIPAttributes.TElKMIPCryptographicAlgorithmAttribute)
{
// Makes three attempts: symmetric names first, then public-key names, then a plain number. "AES"
// stops at the first attempt with 3, and a name that only ParseWireCode knows reaches the second.
code = ParseAlgorithmCode(AttributeValue);
if (code == -1)
{
code = ParseWireCode(AttributeValue);
}
if (code == -1)
{
code = SBStrUtils.__Global.StrToInt(AttributeValue);
}
(attribute as SBKMIPAttributes.TElKMIPCryptographicAlgorithmAttribute).Value = code;
}
else if (attribute is SBKMIPAttributes.TElKMIPDigitalSignatureAlgorithmAttribute)
{
code = ParseSignatureAlgorithmCode(AttributeValue);
if (code == -1)
{
code = SBStrUtils.__Global.StrToInt(AttributeValue);
}
(attribute as SBKMIPAttributes.TElKMIPDigitalSignatureAlgorithmAttribute).Value = code;
}
else if (attribute is SBKMIPAttributes.TElKMIPStringAttribute)
{
(attribute as SBKMIPAttributes.TElKMIPStringAttribute).Value = AttributeValue;
}
else if (attribute is SBKMIPAttributes.TElKMIPIntegerAttribute)
{
(attribute as SBKMIPAttributes.TElKMIPIntegerAttribute).Value = SBStrUtils.__Global.StrToInt(AttributeValue);
}
else if (attribute is SBKMIPAttributes.TElKMIPDateTimeAttribute)
{
(attribute as SBKMIPAttributes.TElKMIPDateTimeAttribute).Value = ValueUtilities.ParseDateTime(AttributeValue);
}
else if (attribute is SBKMIPAttributes.TElKMIPBooleanAttribute)
{
// Only "true" or "1" set true. Every other string, including "false", sets false instead of
// failing.
if (!SBStrUtils.__Global.StringEquals(AttributeValue, "true", true) ? SBStrUtils.__Global.StringEquals(AttributeValue, new string('1', 1), true) : true)
{
(attribute as SBKMIPAttributes.TElKMIPBooleanAttribute).Value = true;
}
else
{
(attribute as SBKMIPAttributes.TElKMIPBooleanAttribute).Value = false;
}
}
else if (attribute is SBKMIPAttributes.TElKMIPCustomAttribute)
{
(attribute as SBKMIPAttributes.TElKMIPCustomAttribute).Value = AttributeValue;
}
else
{
// Kinds not handled above carry structured values, so the string is decoded as a node further
// down.
needsDecoding = true;
}
}
catch (Exception) {
// Any exception while assigning releases the attribute. needsDecoding is still false at that
// point, so the method goes straight on to returning it.
disposable = attribute;
ValueUtilities.DisposeAndNull(ref disposable);
attribute = (SBKMIPAttributes.TElKMIPAttribute)disposable;
}
if (needsDecoding)
{
// Records whether any encoder parsed the text. Each later attempt runs only while it is still
// false, so the first encoder that succeeds fills the node.
decoded = false;
node = new SBKMIPEncodingCommon.TElKMIPNode();
try {
// XML is tried first, which matches the format GetAttributeValue writes for these kinds.
encoder = new SBKMIPMessageXMLEncoding.TElKMIPXMLEncoder();
try {
try
{
// Exceptions are swallowed so that a failed XML parse moves on to JSON instead of leaving the
// method.
encoder.Decode(SBUtils.__Global.BytesOfString(AttributeValue), node);
decoded = true;
}
catch (Exception) {}
}
finally {
// Each encoder is released in its own finally before the next one is created, whether or not its
// decode succeeded.
disposable = encoder;
ValueUtilities.DisposeAndNull(ref disposable);
encoder = (SBKMIPMessageEncoding.TElKMIPEncoder)disposable;
}
if (!decoded)
{
encoder = new SBKMIPMessageJSONEncoding.TElKMIPJSONEncoder();
try
{
try
{
encoder.Decode(SBUtils.__Global.BytesOfString(AttributeValue), node);
decoded = true;
}
catch (Exception) {}
}
finally {
disposable = encoder;
ValueUtilities.DisposeAndNull(ref disposable);
encoder = (SBKMIPMessageEncoding.TElKMIPEncoder)disposable;
}
}
if (!decoded)
{
// TTLV is the last attempt; if it also fails, the attribute is released below.
encoder = new SBKMIPMessageEncoding.TElKMIPTTLVEncoder();
try
{
try
{
encoder.Decode(SBUtils.__Global.BytesOfString(AttributeValue), node);
decoded = true;
}
catch (Exception) {}
}
finally {
disposable = encoder;
ValueUtilities.DisposeAndNull(ref disposable);
encoder = (SBKMIPMessageEncoding.TElKMIPEncoder)disposable;
}
}
if (decoded)
{
try
{
// LoadFromNode can still throw for a node that decoded but doesn't suit this attribute kind, and
// that case releases the attribute too.
attribute.LoadFromNode(node);
}
catch (Exception) {
disposable = attribute;
ValueUtilities.DisposeAndNull(ref disposable);
attribute = (SBKMIPAttributes.TElKMIPAttribute)disposable;
}
}
else
{
disposable = attribute;
ValueUtilities.DisposeAndNull(ref disposable);
attribute = (SBKMIPAttributes.TElKMIPAttribute)disposable;
}
}
finally {
// The node is released only after LoadFromNode has read from it, on every path through the
// decoding stage.
disposable = node;
ValueUtilities.DisposeAndNull(ref disposable);
node = (SBKMIPEncodingCommon.TElKMIPNode)disposable;
}
}
}
finally {
// The factory is released on every path, including when CreateInstance throws, in which case the
// exception reaches the caller.
disposable = factory;
ValueUtilities.DisposeAndNull(ref disposable);
factory = (SBKMIPAttributes.TElKMIPAttributeFactory)disposable;
}
return attribute;}

/// <summary>
/// Renders an attribute as text, mirroring GetAttribute. Simple kinds convert directly through
/// ValueUtilities. Every other kind is saved to a node and encoded as XML, the first format
/// GetAttribute tries when reading such a value back.
/// </summary>
public static string GetAttributeValue(SBKMIPAttributes.TElKMIPAttribute Attribute)
{
SBKMIPEncodingCommon.TElKMIPNode node;
SBKMIPMessageEncoding.TElKMIPEncoder encoder;
// Starts empty, though every branch below assigns it.
string value = "";
if (Attribute is SBKMIPAttributes.TElKMIPStringAttribute)
{
value = (Attribute as SBKMIPAttributes.TElKMIPStringAttribute).Value;
}
else if (Attribute is SBKMIPAttributes.TElKMIPIntegerAttribute)
{
value = ValueUtilities.IntToString((Attribute as SBKMIPAttributes.TElKMIPIntegerAttribute).Value);
}
else if (Attribute is SBKMIPAttributes.TElKMIPDateTimeAttribute)
{
value = ValueUtilities.FormatDateTime((Attribute as SBKMIPAttributes.TElKMIPDateTimeAttribute).Value);
}
else if (Attribute is SBKMIPAttributes.TElKMIPBooleanAttribute)
{
value = ValueUtilities.BoolToString((Attribute as SBKMIPAttributes.TElKMIPBooleanAttribute).Value);
}
else if (Attribute is SBKMIPAttributes.TElKMIPCustomAttribute)
{
value = (Attribute as SBKMIPAttributes.TElKMIPCustomAttribute).Value;
}
else
{
node = new SBKMIPEncodingCommon.TElKMIPNode();
encoder = new SBKMIPMessageXMLEncoding.TElKMIPXMLEncoder();
try {
// The node and encoder are both released in finally, even if saving or encoding throws.
Attribute.SaveToNode(node, false);
value = SBUtils.__Global.StringOfBytes(encoder.Encode(node));
}
finally {
object disposable = node;
ValueUtilities.DisposeAndNull(ref disposable);
node = (SBKMIPEncodingCommon.TElKMIPNode)disposable;
disposable = encoder;
ValueUtilities.DisposeAndNull(ref disposable);
encoder = (SBKMIPMessageEncoding.TElKMIPEncoder)disposable;
}
}
return value;}

/// <summary>
/// Maps 1–6 to the bits 1 through 32 and 7 to 256, skipping 64 and 128; other values give 0.
/// </summary>
public static int ToBitmask(int value)
{
int mask;
switch(value) {
case 1: mask = 1;
break;
case 2: mask = 2;
break;
case 3: mask = 4;
break;
case 4: mask = 8;
break;
case 5: mask = 16;
break;
case 6: mask = 32;
break;
case 7: mask = 256;
break;
default: mask = 0;
break;
}
return mask;}

/// <summary>
/// Applies a cipher-suite list such as "-all;+NAME_A,NAME_B" to the server. Commas become
/// semicolons, so either character separates items. Each item is enabled unless it starts with '-',
/// and a leading '+' or '-' is removed before matching. In the example every suite is first
/// disabled, then NAME_A and NAME_B are enabled.
/// </summary>
public static void ChangeCiphersuites(SBKMIPSimpleServer.TElKMIPSimpleServer Server, string Value)
{
int index;
// Priority for the next enabled named suite. It drops by one after each use, so "A;B" gives A
// 10000 and B 9999, and disabled suites don't use up a value.
int priority = 10000;
short suite;
string[] parts;
string item = SBStrUtils.__Global.StringReplace(Value, new string(',', 1), new string(';', 1));
parts = SBStrUtils.__Global.StringSplit(item, ';', true);
if (parts != null)
{
for (index = 0; index < parts.Length; index++) {
item = parts[index];
bool enable = true;
if (item[ValueUtilities.Zero()] == '-')
{
enable = false;
}
if ((item[ValueUtilities.Zero()] == '-') || (item[ValueUtilities.Zero()] == '+'))
{
item = SBStrUtils.__Global.StringRemove(item, 0, 1);
}
short last;
// The keyword "all" sets every suite index from 0 through 241. last is raised to 242 so that the
// do/while stops only after index 241 has been set.
if (item == "all")
{
last = (short)241;
suite = (short)0;
if (suite <= last)
{
last++;
do
{
Server[suite] = enable;
suite++;
} while (suite != last);
}
}
// Scans the name table over the same 0–241 range and sets only the first suite whose name matches.
// Because of the break, a name that appears twice in the table affects only its lowest index.
last = (short)241;
suite = (short)0;
if (suite <= last)
{
last++;
do
{
if (SBStrUtils.__Global.StringEquals(item, SBSSLConstants.__Global.SSLCipherSuiteNames[(int)suite], true))
{
Server[suite] = enable;
if (enable)
{
// Only enabled suites get a priority; a disabled one is not given a new priority here.
Server.set_SSLCipherSuitePriorities(suite, priority);
priority--;
}
break;
}
suite++;
} while (suite != last);
}
}
}}

/// <summary>
/// Uses the same list syntax and prefix rules as ChangeCiphersuites, for curves 1–30 and without
/// priorities. Curve numbers start at 1 while the name table starts at 0, so curve 1 is compared
/// with SSLEllipticCurvesNames[0].
/// </summary>
public static void ChangeECCurves(SBKMIPSimpleServer.TElKMIPSimpleServer Server, string Value)
{
int index, curve;
string[] parts;
string item = SBStrUtils.__Global.StringReplace(Value, new string(',', 1), new string(';', 1));
parts = SBStrUtils.__Global.StringSplit(item, ';', true);
if (parts != null)
{
for (index = 0; index < parts.Length; index++) {
item = parts[index];
bool enable = true;
if (item[ValueUtilities.Zero()] == '-')
{
enable = false;
}
if ((item[ValueUtilities.Zero()] == '-') || (item[ValueUtilities.Zero()] == '+'))
{
item = SBStrUtils.__Global.StringRemove(item, 0, 1);
}
int last;
if (item == "all")
{
// Raising last to 31 makes the loop set curves 1 through 30 inclusive.
last = 30;
curve = 1;
if (curve <= last)
{
last++;
do
{
Server.set_ECCurves(curve, enable);
curve++;
} while (curve != last);
}
}
last = 30;
curve = 1;
if (curve <= last)
{
last++;
do
{
if (SBStrUtils.__Global.StringEquals(item, SBSSLConstants.__Global.SSLEllipticCurvesNames[curve - 1], true))
{
Server.set_ECCurves(curve, enable);
break;
}
curve++;
} while (curve != last);
}
}
}}

/// <summary>
/// Copies socket settings, then TLS settings, onto the server. ConfigureTLS runs before
/// ChangeCiphersuites and ChangeECCurves, so their per-item changes are made after whatever base
/// configuration that call sets.
/// </summary>
public static void ApplySettings(SBKMIPSimpleServer.TElKMIPSimpleServer Server, SocketSettingsStore SocketSettings, TlsSettingsData TLSSettings)
{
Server.Timeout = SocketSettings.Timeout;
Server.UseIPv6 = SocketSettings.UseIPv6;
Server.IncomingSpeedLimit = SocketSettings.IncomingSpeedLimit;
Server.OutgoingSpeedLimit = SocketSettings.OutgoingSpeedLimit;
// A null or empty local address leaves Server.Host unchanged. The null check keeps Length from
// being read on null.
string localAddress = SocketSettings.LocalAddress;
int length;
if (localAddress != null)
{
length = localAddress.Length;
}
else
{
length = 0;
}
if (length > 0)
{
Server.Host = SocketSettings.LocalAddress;
}
Server.ConfigureTLS(TLSSettings.GetBaseConfigurationValue());
ChangeCiphersuites(Server, TLSSettings.CipherSuites);
ChangeECCurves(Server, TLSSettings.ECCurves);
// The remaining TLS properties come straight from the settings object's getters.
Server.SSLVersions = TLSSettings.GetVersionFlags();
Server.SSLOptions = TLSSettings.GetSslOptionFlags();
Server.RenegotiationAttackPreventionMode = TLSSettings.GetRenegotiationAttackPreventionModeValue();
Server.UseTLS = TLSSettings.IsModernTlsMode();
// Client authentication: 0 turns it off, 1 requests a certificate, and any other value requires
// one, so 2 and -1 both mean require.
if (TLSSettings.GetClientAuth() == 0)
{
Server.SSLClientAuthentication = false;
}
else
{
Server.SSLClientAuthentication = true;
if (TLSSettings.GetClientAuth() == 1)
{
Server.SSLAuthenticationLevel = SBSSLServer.TSBAuthenticationLevel.alRequestCert;
}
else
{
Server.SSLAuthenticationLevel = SBSSLServer.TSBAuthenticationLevel.alRequireCert;
}
}
}

}
}
