/*
 * Handles the KMIP MAC, MAC Verify, RNG Retrieve and RNG Seed requests of the built-in server.
 * Both MAC handlers first validate the request in the same order: resolve the unique identifier or
 * placeholder, locate the object, reject archived objects, check the state, object type and a
 * usage-mask bit, then pick an HMAC algorithm from the request or from the object's stored
 * Cryptographic Parameters attribute. DoMAC also checks the object's dates. It supports multi-part
 * operation by keeping partly fed hash functions across requests, keyed by a correlation value, in
 * FSavingHashList or through the saving-hash event hooks. DoMACVerify works in a single pass only.
 * Each handler sets OperationStatus to 0 on success and reports either a result or a failure
 * through the base-class response methods, and the Before/After hooks can reject the request or
 * change its outcome.
 */
using System; using System.Runtime.InteropServices;


using SBUtils;


using SBX509;

using SBUniversalCertStorage;
using SBCryptoProv;
using SBASN1Tree;
using SBASN1;
using SBStrUtils;
using SBConstants;
using SBCustomCertStorage;
using SBX509;
using SBPublicKeyCrypto;
using SBRSA;
using SBDSA;
using SBSHA;
using SBHashFunction;
using SBRandom;

using SBRC2;


using SBDES;


using SBSHA;

using SBHashFunction;

using SBBufferUtils;
using SBDateUtils;

using SBSymmetricCrypto;


using SBX509Ext;


using SBRC4;

using SBKMIPCommon;



using SBKMIPAttributes;

using SBKMIPOperations;


using SBKMIPServer;

using SBDumper;

namespace SBKMIPBuiltInServer
{
public partial class TElKMIPBuiltInServer : TElKMIPBaseServer
{
/// <summary>
/// Computes an HMAC over Data with a stored symmetric key. Three request shapes pass validation:
/// single-shot (no correlation value, no Init), a first part (Init, no correlation value) and a
/// later part (correlation value, optionally Final). Example: Init with data A returns correlation
/// value C and no MAC. A call with C and data B only updates the hash. A call with C, Final and
/// data D returns the HMAC of A, B and D and drops C.
/// </summary>
protected internal override void DoMAC(TElKMIPMACRequest RequestOperation, ref int OperationStatus)
{
string UID = "";
short Storage = 0;
int Idx = 0;
int ST = 0;
int DT = 0;
bool Archived = false;
int usageMask = 0;
byte[] CorrelationValue = null;
SBKMIPAttributes.TElKMIPAttribute Attr;
int alg = 0;
byte[] outData = null;
DateTime DT1;
DateTime DT2;
SBHashFunction.TElHashFunction hashFunction = null;
object Obj = null;
// Logging runs only when a dumper exists and its level is not ddlNone; the payload bytes are
// written at trace level only.
if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone)
{
SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoMAC", "Execution of the request to perform message authentication code (MAC) operation on the provided data using a Managed Cryptographic Object as the key for the MAC operation");
SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoMAC", "UniqueIdentifier: " + RequestOperation.UniqueIdentifier);
SBKMIPAttributes.__Global.DumperKMIPCryptographicParameters(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoMAC", RequestOperation.CryptographicParameters);
SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlTrace, this.InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoMAC", "Data:");
SBDumper.__Global.Dumper().WriteBinary(TSBDumperDetailLevel.ddlTrace, this.InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoMAC", RequestOperation.Data, 0, RequestOperation.Data != null ? RequestOperation.Data.Length : 0);
SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoMAC", "Correlation Value:");
SBDumper.__Global.Dumper().WriteBinary(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoMAC", RequestOperation.CorrelationValue, 0, RequestOperation.CorrelationValue != null ? RequestOperation.CorrelationValue.Length : 0);
SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoMAC", "Init Indicator: " + SBUtils.__Global.SBBoolToStr(RequestOperation.InitIndicator));
SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoMAC", "Final Indicator: " + SBUtils.__Global.SBBoolToStr(RequestOperation.FinalIndicator));
}
// The check further down treats 32767 as "no usable algorithm". A later part never resolves an
// algorithm, so DoBeforeMAC receives this value for such calls.
alg = 32767;
OperationStatus = 0;
UID = RequestOperation.UniqueIdentifier;
// An empty identifier falls back to the placeholder only when FCanUseIDPlaceholder is set;
// otherwise the request fails as item not found.
if (UID == "" && FCanUseIDPlaceholder)
UID = FIDPlaceholder;
if (UID == "")
{
OperationStatus = FailureResponse(RequestOperation.Operation, (int)TSBKMIPResultReason.rrItemNotFound, "UniqueIdentifier is empty", RequestOperation.UniqueID, null);
return;
}
// FindObject returns -1 when no object matches and fills Storage and Archived through its ref
// parameters.
Idx = FindObject(UID, ref Storage, ref Archived);
if (Idx == -1)
{
OperationStatus = FailureResponse(RequestOperation.Operation, (int)TSBKMIPResultReason.rrItemNotFound, "Object not found", RequestOperation.UniqueID, null);
return;
}
if (Archived)
{
OperationStatus = FailureResponse(RequestOperation.Operation, (int)TSBKMIPResultReason.rrObjectArchived, "Object is archived", RequestOperation.UniqueID, null);
return;
}
try
{
ST = GetObjectState(Storage, Idx);
}
catch (Exception )
{
// A failure to read the state becomes 0, so an unreadable object goes through the same state check
// instead of aborting the handler.
ST = 0;
}
// Generating a MAC requires the Active state, which is stricter than the set of states DoMACVerify
// accepts.
if (ST != (int)TSBKMIPState.stActive)
{
OperationStatus = FailureResponse(RequestOperation.Operation, (int)TSBKMIPResultReason.rrPermissionDenied, "Object is not in Active state", RequestOperation.UniqueID, null);
return;
}
// An empty date skips the check. A Process Start Date later than now denies the request.
DT1 = GetDateTimeAttributeValue(Storage, Idx, "Process Start Date", 0);
if (!SBDateUtils.__Global.IsEmptyDateTime(DT1) && SBDateUtils.__Global.DateTimeAfter(DT1, SBDateUtils.__Global.DateTimeNow()))
{
OperationStatus = FailureResponse(RequestOperation.Operation, (int)TSBKMIPResultReason.rrPermissionDenied, "Object Process Start Date is less than current date", RequestOperation.UniqueID, null);
return;
}
// A Protect Stop Date that is already in the past denies the request. An empty date skips the
// check.
DT2 = GetDateTimeAttributeValue(Storage, Idx, "Protect Stop Date", 0);
if (!SBDateUtils.__Global.IsEmptyDateTime(DT2) && SBDateUtils.__Global.DateTimeAfter(SBDateUtils.__Global.DateTimeNow(), DT2))
{
OperationStatus = FailureResponse(RequestOperation.Operation, (int)TSBKMIPResultReason.rrPermissionDenied, "Object Process Stop Date is greater than current date", RequestOperation.UniqueID, null);
return;
}
try
{
DT = GetIntegerAttributeValue(Storage, Idx, "Object Type", 0);
}
catch (Exception )
{
// An unreadable Object Type becomes 0 and then fails the symmetric-key check below.
DT = 0;
}
if (DT != SBKMIPConstants.TSBKMIPObjectType.otSymmetricKey)
{
OperationStatus = FailureResponse(RequestOperation.Operation, (int)TSBKMIPResultReason.rrPermissionDenied, "Object specified is not able to be used for generate MAC", RequestOperation.UniqueID, null);
return;
}
try
{
usageMask = GetIntegerAttributeValue(Storage, Idx, "Cryptographic Usage Mask", 0);
}
catch (Exception )
{
usageMask = 0;
}
// Bit 128 of the Cryptographic Usage Mask must be set. A missing or unreadable mask counts as 0
// and is denied.
if ((usageMask & 128) == 0)
{
OperationStatus = FailureResponse(RequestOperation.Operation, (int)TSBKMIPResultReason.rrPermissionDenied, "Object specified is not able to be used for generate MAC", RequestOperation.UniqueID, null);
return;
}
// Rejects Init combined with a correlation value, because an operation in progress cannot restart,
// and Final without one, because nothing is pending to finish. Init and Final together without a
// correlation value are therefore rejected as well.
if ((RequestOperation.CorrelationValue != null ? RequestOperation.CorrelationValue.Length : 0) > 0 && RequestOperation.InitIndicator || (RequestOperation.CorrelationValue != null ? RequestOperation.CorrelationValue.Length : 0) == 0 && RequestOperation.FinalIndicator)
{
OperationStatus = FailureResponse(RequestOperation.Operation, (int)TSBKMIPResultReason.rrInvalidMessage, "Incorrect parameters", RequestOperation.UniqueID, null);
return;
}
CorrelationValue = RequestOperation.CorrelationValue;
// For a later part the pending hash function comes from the hook when one is assigned, otherwise
// from FSavingHashList. The algorithm and key fixed at Init are reused, and any
// CryptographicParameters in this request are ignored.
if ((CorrelationValue != null ? CorrelationValue.Length : 0) > 0)
{
if (FOnGetSavingHashHashFunc != null)
FOnGetSavingHashHashFunc(CorrelationValue, ref hashFunction);
else
hashFunction = FSavingHashList.GetHashFuncByCorrelationValue(CorrelationValue);
if (hashFunction == null)
{
OperationStatus = FailureResponse(RequestOperation.Operation, (int)TSBKMIPResultReason.rrItemNotFound, "No outstanding operation with the specified Correlation Value exists", RequestOperation.UniqueID, null);
return;
}
}
else
{
// Only an Init request gets a fresh correlation value. Without Init the value stays empty, and
// that empty value marks the single-shot path below.
if (RequestOperation.InitIndicator)
CorrelationValue = GenerateCorrelationValue();
// Parameters in the request take precedence over the object's stored Cryptographic Parameters
// attribute.
if (RequestOperation.CryptographicParameters != null)
{
alg = SBKMIPCommon.__Global.HMACAlgorithmFromKMIP(RequestOperation.CryptographicParameters.CryptographicAlgorithm);
}
else
{
Attr = GetKMIPAttribute(Storage, Idx, "Cryptographic Parameters", 0);
if (Attr != null)
{
alg = SBKMIPCommon.__Global.HMACAlgorithmFromKMIP((Attr as TElKMIPCryptographicParametersAttribute).CryptographicAlgorithm);
// The fetched attribute is freed here as soon as its algorithm has been read.
Obj = Attr;
SBUtils.__Global.FreeAndNil(ref Obj);
Attr = null;
}
else
{
OperationStatus = FailureResponse(RequestOperation.Operation, (int)TSBKMIPResultReason.rrInvalidField, "Cryptographic parameters not set", RequestOperation.UniqueID, null);
return;
}
}
if (alg != 32767)
{
// Indexes FStorage with Idx; the entry must be symmetric key material for its raw key bytes to be
// used.
if (!(FStorage[Idx] is SBSymmetricCrypto.TElSymmetricKeyMaterial))
{
OperationStatus = FailureResponse(RequestOperation.Operation, (int)TSBKMIPResultReason.rrCryptographicFailure, "Object type does not match type of cryptographic object provided", RequestOperation.UniqueID, null);
return;
}
// The key bytes are cloned into new HMAC key material, so the hash function does not hold the
// stored object's array.
hashFunction = new TElHashFunction(alg, new TElHMACKeyMaterial((TElCustomCryptoProvider)null)
{Key = SBBufferUtils.__Global.CloneArray((FStorage[Idx] as TElSymmetricKeyMaterial).Key)}
);
}
else
{
OperationStatus = FailureResponse(RequestOperation.Operation, (int)TSBKMIPResultReason.rrInvalidField, "Illegal HMAC algorithm", RequestOperation.UniqueID, null);
return;
}
}
bool Rejected = false;
// DoBeforeMAC can reject the request or replace CorrelationValue through its ref parameter. Any
// replacement is used for registration, cleanup and the response.
DoBeforeMAC(UID, (int)alg, ref CorrelationValue, ref Rejected);
if (Rejected)
{
OperationStatus = FailureResponse(RequestOperation.Operation, (int)TSBKMIPResultReason.rrPermissionDenied, "Rejected by user", RequestOperation.UniqueID, null);
return;
}
string ErrorString = "";
try
{
try
{
// The hash function is registered before any data is fed, so the stored instance accumulates this
// first part as well.
if (RequestOperation.InitIndicator)
{
if (FOnNewSavingHash != null)
FOnNewSavingHash(CorrelationValue, hashFunction);
else
FSavingHashList.Add(CorrelationValue, hashFunction);
}
if (RequestOperation.Data != null && RequestOperation.Data.Length > 0)
{
// A single-shot request finishes immediately. A multi-part request only feeds its data and keeps
// the hash open for later parts.
if ((CorrelationValue != null ? CorrelationValue.Length : 0) == 0)
{
hashFunction.Update(RequestOperation.Data, 0, RequestOperation.Data != null ? RequestOperation.Data.Length : 0);
outData = hashFunction.Finish();
}
else
{
hashFunction.Update(RequestOperation.Data, 0, RequestOperation.Data != null ? RequestOperation.Data.Length : 0);
}
}
else
{
// With no data, the output is empty unless a Final part replaces it with the Finish result below.
outData = SBUtils.__Global.EmptyArray();
}
if (RequestOperation.FinalIndicator)
{
// Finish covers every part fed since Init. The correlation entry is then removed from the hook or
// the list, so the same value cannot be continued.
outData = hashFunction.Finish();
if (FOnRemoveSavingHash != null)
FOnRemoveSavingHash(CorrelationValue);
else
FSavingHashList.RemoveByCorrelationValue(CorrelationValue);
}
}
catch (Exception E)
{
// A cryptographic exception is not reported here. It is turned into rrCryptographicFailure, and
// its message is kept so DoAfterMAC still runs and can see or change the status.
OperationStatus = (int)TSBKMIPResultReason.rrCryptographicFailure;
ErrorString = E.Message;
}
}
finally
{
// Only a hash function that is not kept under a correlation value is freed. A stored one has to
// outlive this request for later parts to use it.
if ((CorrelationValue != null ? CorrelationValue.Length : 0) == 0)
{
Obj = hashFunction;
SBUtils.__Global.FreeAndNil(ref Obj);
hashFunction = null;
}
}
// DoAfterMAC can alter the correlation value, the output and the status before the response is
// built.
DoAfterMAC(UID, ref CorrelationValue, ref outData, ref OperationStatus);
if (OperationStatus == 0)
{
// Single-shot and Final requests return the MAC data with an empty correlation value. Other parts
// return empty data and the correlation value the client must send next.
if ((CorrelationValue != null ? CorrelationValue.Length : 0) == 0 || RequestOperation.FinalIndicator)
MAC(0, UID, outData, SBUtils.__Global.EmptyArray(), RequestOperation.UniqueID, null, null);
else
MAC(0, UID, SBUtils.__Global.EmptyArray(), CorrelationValue, RequestOperation.UniqueID, null, null);
}
else
{
// A failure that carries an exception message uses FailureResponse; a status set only by
// DoAfterMAC uses BaseFailureResponse.
if (!String.IsNullOrEmpty(ErrorString))
{
FailureResponse(RequestOperation.Operation, OperationStatus, ErrorString, RequestOperation.UniqueID, null);
}
else
BaseFailureResponse(RequestOperation.Operation, OperationStatus, RequestOperation.UniqueID);
}
}




/// <summary>
/// Verifies a MAC by recomputing the HMAC over Data in one pass and comparing it with MacData. A
/// mismatch is reported as a successful operation whose validity indicator is Invalid, not as a
/// failure. The correlation value is only passed through the hooks.
/// </summary>
protected internal override void DoMACVerify(TElKMIPMACVerifyRequest RequestOperation, ref int OperationStatus)
{
string UID = "";
short Storage = 0;
int Idx = 0;
int ST = 0;
int DT = 0;
bool Archived = false;
int usageMask = 0;
SBKMIPAttributes.TElKMIPAttribute Attr;
int alg = 0;
byte[] CorrelationValue = null;
byte[] outData = null;
string ErrorString = "";
object Obj = null;
if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone)
{
SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoMACVerify", "Execution of the request to perform message authentication code (MAC) verify operation on the provided data using a Managed Cryptographic Object as the key for the MAC verify operation");
SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoMACVerify", "UniqueIdentifier: " + RequestOperation.UniqueIdentifier);
SBKMIPAttributes.__Global.DumperKMIPCryptographicParameters(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoMACVerify", RequestOperation.CryptographicParameters);
SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlTrace, this.InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoMACVerify", "Data:");
SBDumper.__Global.Dumper().WriteBinary(TSBDumperDetailLevel.ddlTrace, this.InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoMACVerify", RequestOperation.Data, 0, RequestOperation.Data != null ? RequestOperation.Data.Length : 0);
SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoMACVerify", "MAC Data:");
SBDumper.__Global.Dumper().WriteBinary(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoMACVerify", RequestOperation.MacData, 0, RequestOperation.MacData != null ? RequestOperation.MacData.Length : 0);
SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoMACVerify", "Correlation Value:");
SBDumper.__Global.Dumper().WriteBinary(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoMACVerify", RequestOperation.CorrelationValue, 0, RequestOperation.CorrelationValue != null ? RequestOperation.CorrelationValue.Length : 0);
SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoMACVerify", "Init Indicator: " + SBUtils.__Global.SBBoolToStr(RequestOperation.InitIndicator));
SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoMACVerify", "Final Indicator: " + SBUtils.__Global.SBBoolToStr(RequestOperation.FinalIndicator));
}
OperationStatus = 0;
UID = RequestOperation.UniqueIdentifier;
if (UID == "" && FCanUseIDPlaceholder)
UID = FIDPlaceholder;
if (UID == "")
{
OperationStatus = FailureResponse(RequestOperation.Operation, (int)TSBKMIPResultReason.rrItemNotFound, "UniqueIdentifier is empty", RequestOperation.UniqueID, null);
return;
}
Idx = FindObject(UID, ref Storage, ref Archived);
if (Idx == -1)
{
OperationStatus = FailureResponse(RequestOperation.Operation, (int)TSBKMIPResultReason.rrItemNotFound, "Object not found", RequestOperation.UniqueID, null);
return;
}
if (Archived)
{
OperationStatus = FailureResponse(RequestOperation.Operation, (int)TSBKMIPResultReason.rrObjectArchived, "Object is archived", RequestOperation.UniqueID, null);
return;
}
try
{
ST = GetObjectState(Storage, Idx);
}
catch (Exception )
{
ST = 0;
}
// Verification accepts Active, Deactivated and Compromised objects. Any other state, including the
// 0 fallback after a read error, is denied.
bool StateSuitable = false;
switch (ST)
{
case (int)TSBKMIPState.stActive:
case (int)TSBKMIPState.stDeactivated:
case (int)TSBKMIPState.stCompromised:
StateSuitable = true;
break;
default:
StateSuitable = false;
break;
}
if (!StateSuitable)
{
OperationStatus = FailureResponse(RequestOperation.Operation, (int)TSBKMIPResultReason.rrPermissionDenied, "Object state is not suitable for performing the operation", RequestOperation.UniqueID, null);
return;
}
try
{
DT = GetIntegerAttributeValue(Storage, Idx, "Object Type", 0);
}
catch (Exception )
{
DT = 0;
}
if (DT != SBKMIPConstants.TSBKMIPObjectType.otSymmetricKey)
{
OperationStatus = FailureResponse(RequestOperation.Operation, (int)TSBKMIPResultReason.rrPermissionDenied, "Object specified is not able to be used for generate MAC", RequestOperation.UniqueID, null);
return;
}
try
{
usageMask = GetIntegerAttributeValue(Storage, Idx, "Cryptographic Usage Mask", 0);
}
catch (Exception )
{
usageMask = 0;
}
// Bit 256 of the Cryptographic Usage Mask must be set for verification. A missing or unreadable
// mask counts as 0.
if ((usageMask & 256) == 0)
{
OperationStatus = FailureResponse(RequestOperation.Operation, (int)TSBKMIPResultReason.rrPermissionDenied, "Object specified is not able to be used for generate MAC", RequestOperation.UniqueID, null);
return;
}
// Multi-part verification is refused at Init. The FinalIndicator is not examined, so later parts
// are treated like single-shot calls.
if (RequestOperation.InitIndicator)
{
OperationStatus = FailureResponse(RequestOperation.Operation, (int)TSBKMIPResultReason.rrFeatureNotSupported, "Multi-part signature verify not supported", RequestOperation.UniqueID, null);
return;
}
if (RequestOperation.CryptographicParameters != null)
{
alg = SBKMIPCommon.__Global.HMACAlgorithmFromKMIP(RequestOperation.CryptographicParameters.CryptographicAlgorithm);
}
else
{
Attr = GetKMIPAttribute(Storage, Idx, "Cryptographic Parameters", 0);
if (Attr != null)
{
alg = SBKMIPCommon.__Global.HMACAlgorithmFromKMIP((Attr as TElKMIPCryptographicParametersAttribute).CryptographicAlgorithm);
Obj = Attr;
SBUtils.__Global.FreeAndNil(ref Obj);
Attr = null;
}
else
{
OperationStatus = FailureResponse(RequestOperation.Operation, (int)TSBKMIPResultReason.rrInvalidField, "Cryptographic parameters not set", RequestOperation.UniqueID, null);
return;
}
}
// An unresolved algorithm (32767) skips all remaining work and fails at the end as an illegal
// algorithm.
if (alg != 32767)
{
if (!(FStorage[Idx] is SBSymmetricCrypto.TElSymmetricKeyMaterial))
{
OperationStatus = FailureResponse(RequestOperation.Operation, (int)TSBKMIPResultReason.rrCryptographicFailure, "Object type does not match type of cryptographic object provided", RequestOperation.UniqueID, null);
return;
}
bool Rejected = false;
CorrelationValue = RequestOperation.CorrelationValue;
// DoBeforeVerifyMAC can reject the request or replace the correlation value that is later handed
// to DoAfterVerifyMAC.
DoBeforeVerifyMAC(UID, (int)alg, ref CorrelationValue, ref Rejected);
if (Rejected)
{
OperationStatus = FailureResponse(RequestOperation.Operation, (int)TSBKMIPResultReason.rrPermissionDenied, "Rejected by user", RequestOperation.UniqueID, null);
return;
}
ErrorString = "";
bool verifyResult = false;
try
{
// The temporary HMAC key is freed in the finally block even if HashMAC throws, so cloned key bytes
// are not left in an unreleased object.
TElHMACKeyMaterial key = new TElHMACKeyMaterial((TElCustomCryptoProvider)null);
try
{
key.Key = SBBufferUtils.__Global.CloneArray((FStorage[Idx] as TElSymmetricKeyMaterial).Key);
outData = HashMAC((int)alg, key, RequestOperation.Data, 0, RequestOperation.Data != null ? RequestOperation.Data.Length : 0);
}
finally
{
Obj = key;
SBUtils.__Global.FreeAndNil(ref Obj);
key = null;
}
// Byte-wise comparison of the computed and the supplied MAC. If they differ only verifyResult is
// false, and the status stays 0.
verifyResult = SBBufferUtils.__Global.CompareContent(outData, RequestOperation.MacData);
}
catch (Exception E)
{
// A crypto exception skips the comparison, so verifyResult stays false and the status carries
// rrCryptographicFailure with the message kept.
OperationStatus = (int)TSBKMIPResultReason.rrCryptographicFailure;
ErrorString = E.Message;
}
// DoAfterVerifyMAC can overturn both the comparison result and the status before the response is
// chosen.
DoAfterVerifyMAC(UID, ref CorrelationValue, ref verifyResult, ref OperationStatus);
if (OperationStatus == 0)
{
if (verifyResult)
MACVerify(0, UID, (int)TSBKMIPValidityIndicator.viValid, SBUtils.__Global.EmptyArray(), RequestOperation.UniqueID, null, null);
else
MACVerify(0, UID, (int)TSBKMIPValidityIndicator.viInvalid, SBUtils.__Global.EmptyArray(), RequestOperation.UniqueID, null, null);
}
else
{
if (!String.IsNullOrEmpty(ErrorString))
{
FailureResponse(RequestOperation.Operation, OperationStatus, ErrorString, RequestOperation.UniqueID, null);
}
else
BaseFailureResponse(RequestOperation.Operation, OperationStatus, RequestOperation.UniqueID);
}
}
else
{
OperationStatus = FailureResponse(RequestOperation.Operation, (int)TSBKMIPResultReason.rrInvalidField, "Illegal algorithm for symmetric key", RequestOperation.UniqueID, null);
return;
}
}




/// <summary>
/// Allocates DataLength bytes and fills them from the library random generator in one call. A
/// length of 0 returns an empty array. Any exception from the allocation or the generator becomes
/// rrCryptographicFailure with its message.
/// </summary>
protected internal override void DoRNGRetrieve(TElKMIPRNGRetrieveRequest RequestOperation, ref int OperationStatus)
{
byte[] outData = null;
if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone)
{
SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoRNGRetrieve", "Execution of the request to return output from a Random Number Generator (RNG)");
SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoRNGRetrieve", "Data Length: " + SBStrUtils.__Global.IntToStr(RequestOperation.DataLength));
}
OperationStatus = 0;
try
{
SBUtils.__Global.SetLength(ref outData, RequestOperation.DataLength);
SBRandom.__Global.SBRndGenerate(outData, 0, outData != null ? outData.Length : 0);
}
catch (Exception E)
{
OperationStatus = FailureResponse(RequestOperation.Operation, (int)TSBKMIPResultReason.rrCryptographicFailure, E.Message, RequestOperation.UniqueID, null);
return;
}
RNGRetrieve(0, outData, RequestOperation.UniqueID, null, null);
}




/// <summary>
/// Passes the supplied bytes to the library random generator as seed material, using an empty array
/// when Data is null. The response reports how many bytes were supplied, 0 for null data.
/// </summary>
protected internal override void DoRNGSeed(TElKMIPRNGSeedRequest RequestOperation, ref int OperationStatus)
{
if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone)
{
SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoRNGSeed", "Execution of the request to seed a Random Number Generator");
SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlTrace, this.InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoRNGSeed", "Data:");
SBDumper.__Global.Dumper().WriteBinary(TSBDumperDetailLevel.ddlTrace, this.InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoRNGSeed", RequestOperation.Data, 0, RequestOperation.Data != null ? RequestOperation.Data.Length : 0);
}
OperationStatus = 0;
int DataLength;
try
{
// DataLength is set inside the try. Because the catch returns, the RNGSeed call below only runs
// after it has been assigned.
DataLength = RequestOperation.Data != null ? RequestOperation.Data.Length : 0;
SBRandom.__Global.SBRndSeed(RequestOperation.Data ?? SBUtils.__Global.EmptyArray());
}
catch (Exception E)
{
OperationStatus = FailureResponse(RequestOperation.Operation, (int)TSBKMIPResultReason.rrCryptographicFailure, E.Message, RequestOperation.UniqueID, null);
return;
}
RNGSeed(0, DataLength, RequestOperation.UniqueID, null, null);
}



}
}
