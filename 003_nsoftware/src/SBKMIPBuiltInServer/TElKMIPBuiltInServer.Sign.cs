/*
 * Handles a KMIP Sign request against a stored key, either in one shot or as a multi-part
 * operation tied together by a correlation value. DoSign first validates the referenced object: it
 * must exist, not be archived, be in the active state, fall within its date window and carry the
 * signing usage bit. It then either restores the crypto engine and running hash saved by an
 * earlier request, or builds a new engine from the algorithms in the object's and the request's
 * cryptographic parameters. DoBeforeSign can veto the operation or change the correlation value
 * before key material is attached. Single-shot data is signed directly, while multi-part data
 * feeds a saved hash that the final request signs, and DoAfterSign can adjust the outcome before
 * the response is sent.
 */
namespace SBKMIPBuiltInServer
{
    using SBKMIPServer;

    using System;
    #region Import Assemblies

    using SBDumper;
    using SBPublicKeyCrypto;
    using SBUniversalCertStorage;
    using SBUtils;

    #endregion
    
    public partial class TElKMIPBuiltInServer : TElKMIPBaseServer
    {
        /// <summary>
        /// The outcome is reported twice: OperationStatus (by ref) holds the status, and the
        /// response itself goes out through Sign, FailureResponse or BaseFailureResponse. Each
        /// validation failure sets OperationStatus from FailureResponse's return value and leaves
        /// at once.
        /// </summary>
        protected internal override void DoSign(SBKMIPOperations.TElKMIPSignRequest RequestOperation, ref int OperationStatus)
        {
            TElKMIPBuiltInServer server = this;
            int objectIndex, objectState, objectType, usageMask, signatureSize;
            // Only the new-operation branch resolves these two algorithms, so on a continuation
            // request they stay 0, and DoBeforeSign receives 0 for both.
            int publicKeyAlgorithm = 0;
            int objectPublicKeyAlgorithm;
            int hashAlgorithm = 0;
            int objectHashAlgorithm;
            string uniqueIdentifier, errorMessage;
            bool isArchived = false;

            bool rejected;
            short objectKind = (short)0;

            byte[] correlationValue, dataToSign;
            byte[] signature = null;

            System.DateTime processStartDate, protectStopDate;

            SBKMIPAttributes.TElKMIPAttribute parametersAttribute;

            // Either built here for a new operation or restored from saved state for a
            // continuation. The finally block frees it only when no correlation value ties it to a
            // later request.
            SBCustomCrypto.TElCustomCrypto crypto = null;
            SBHashFunction.TElHashFunction hashFunction = null;
            // The diagnostic dump runs only when a dumper exists and its level is not ddlNone; the
            // raw data is written only at trace level.
            if (SBDumper.__Global.Dumper() != null && (SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone))
            {
                SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, server.InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoSign", "Execution of the request to perform a signature operation on the provided data using a Managed Cryptographic Object as " +
                        "the key for the signature operation");
                SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, server.InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoSign", "UniqueIdentifier: " + (RequestOperation.UniqueIdentifier));
                SBKMIPAttributes.__Global.DumperKMIPCryptographicParameters(SBDumper.TSBDumperDetailLevel.ddlDebug, server.InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoSign", RequestOperation.CryptographicParameters);
                SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, server.InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoSign", "Data:");
                SBDumper.__Global.Dumper().WriteBinary(SBDumper.TSBDumperDetailLevel.ddlTrace, server.InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoSign", RequestOperation.Data, 0, (RequestOperation.Data != null ? ((System.Array)RequestOperation.Data).Length : 0));
                SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, server.InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoSign", "Correlation Value:");
                SBDumper.__Global.Dumper().WriteBinary(SBDumper.TSBDumperDetailLevel.ddlDebug, server.InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoSign", RequestOperation.CorrelationValue, 0, (RequestOperation.CorrelationValue != null ? ((System.Array)RequestOperation.CorrelationValue).Length : 0));
                SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, server.InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoSign", "Init Indicator: " + (SBUtils.__Global.SBBoolToStr(RequestOperation.InitIndicator)));
                SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, server.InternalObjectID, "KMIPServer", "SBKMIPBuiltInServer", "TElKMIPBuiltInServer", "DoSign", "Final Indicator: " + (SBUtils.__Global.SBBoolToStr(RequestOperation.FinalIndicator)));
            }
            // Later steps test for 0 to decide whether to keep going, so the status must start
            // cleared.
            OperationStatus = 0;
            errorMessage = "";


            uniqueIdentifier = RequestOperation.UniqueIdentifier;
            // An empty identifier falls back to the ID placeholder when the server allows it; if
            // it is still empty, the request is refused.
            if ((uniqueIdentifier == "") && (FCanUseIDPlaceholder))
                uniqueIdentifier = FIDPlaceholder;

            if (uniqueIdentifier == "")
            {
                OperationStatus = server.FailureResponse(RequestOperation.Operation, 1, "UniqueIdentifier is empty", RequestOperation.UniqueID, null);
                return;
            }
            // FindObject returns the storage index and reports the object's kind and archived flag
            // through the refs; -1 means no match.
            objectIndex = server.FindObject(uniqueIdentifier, ref objectKind, ref isArchived);
            if (objectIndex == -1)
            {
                OperationStatus = server.FailureResponse(RequestOperation.Operation, 1, "Object not found", RequestOperation.UniqueID, null);
                return;
            }
            if (isArchived)
            {
                OperationStatus = server.FailureResponse(RequestOperation.Operation, 13, "Object is archived", RequestOperation.UniqueID, null);
                return;
            }
            try
            {
                objectState = server.GetObjectState(objectKind, objectIndex);
            }
            catch (System.Exception)
            {
                // A failed state lookup counts as state 0, so it fails the active-state check
                // below instead of raising an error.
                objectState = 0;
            } // try ... catch
            if (objectState != 2)
            {
                OperationStatus = server.FailureResponse(RequestOperation.Operation, 12, "Object is not in Active state", RequestOperation.UniqueID, null);
                return;
            }
            processStartDate = server.GetDateTimeAttributeValue(objectKind, objectIndex, "Process Start Date", 0);
            // An empty date skips this check. Otherwise a start date later than now refuses the
            // request; for example, a start date of tomorrow fails today.
            if ((!SBDateUtils.__Global.IsEmptyDateTime(processStartDate)) && (SBDateUtils.__Global.DateTimeAfter(processStartDate, SBDateUtils.__Global.DateTimeNow())))
            {
                OperationStatus = server.FailureResponse(RequestOperation.Operation, 12, "Object Process Start Date is less than current date", RequestOperation.UniqueID, null);
                return;
            }
            protectStopDate = server.GetDateTimeAttributeValue(objectKind, objectIndex, "Protect Stop Date", 0);
            // Mirror of the start check: a non-empty stop date already in the past refuses the
            // request.
            if ((!SBDateUtils.__Global.IsEmptyDateTime(protectStopDate)) && (SBDateUtils.__Global.DateTimeAfter(SBDateUtils.__Global.DateTimeNow(), protectStopDate)))
            {
                OperationStatus = server.FailureResponse(RequestOperation.Operation, 12, "Object Process Stop Date is greater than current date", RequestOperation.UniqueID, null);
                return;
            }
            try
            {
                usageMask = server.GetIntegerAttributeValue(objectKind, objectIndex, "Cryptographic Usage Mask", 0);
            }
            catch (System.Exception)
            {
                usageMask = 0;
            } // try ... catch
            // Only the lowest bit of the usage mask is tested. A missing attribute or a failed
            // read gives 0 and is refused.
            if ((usageMask & 1) == 0)
            {
                OperationStatus = server.FailureResponse(RequestOperation.Operation, 12, "Object specified is not able to be used for signing", RequestOperation.UniqueID, null);
                return;
            }
            try
            {
                objectType = server.GetIntegerAttributeValue(objectKind, objectIndex, "Object Type", 0);
            }
            catch (System.Exception)
            {
                // A failed read gives 0, which lands in the default branch of the key-material
                // switch and reports the object as unusable for signing.
                objectType = 0;
            } // try ... catch
            // A correlation value means the request continues an earlier operation, so it cannot
            // also carry Init. A Final request must carry the correlation value from that earlier
            // operation. A request with Init and Final but no correlation value is therefore
            // refused here.
            if ((((RequestOperation.CorrelationValue != null ? ((System.Array)RequestOperation.CorrelationValue).Length : 0) > 0) && (RequestOperation.InitIndicator)) || (((RequestOperation.CorrelationValue != null ? ((System.Array)RequestOperation.CorrelationValue).Length : 0) == 0) && (RequestOperation.FinalIndicator)))
            {
                OperationStatus = server.FailureResponse(RequestOperation.Operation, 4, "Incorrect parameters", RequestOperation.UniqueID, null);
                return;
            }

            correlationValue = RequestOperation.CorrelationValue;
            if ((correlationValue != null ? ((System.Array)correlationValue).Length : 0) > 0)
            {
                // Saved state comes from the callbacks only when both are assigned; otherwise both
                // objects come from the built-in FSavingSignList.
                if (FOnGetSavingSignCrypto != null && FOnGetSavingSignHashFunc != null)
                {
                    FOnGetSavingSignCrypto.Invoke(correlationValue, ref crypto);
                    FOnGetSavingSignHashFunc.Invoke(correlationValue, ref hashFunction);
                }
                else
                {
                    crypto = FSavingSignList.GetCryptoByCorrelationValue(correlationValue);
                    hashFunction = FSavingSignList.GetHashFuncByCorrelationValue(correlationValue);
                }
                
                // Both the engine and the hash function must be found, or the correlation value is
                // treated as unknown.
                if ((crypto == null) || (hashFunction == null))
                {
                    OperationStatus = server.FailureResponse(RequestOperation.Operation, 1, "No outstanding operation with the specified Correlation Value exists", RequestOperation.UniqueID, null);
                    return;
                }
            }
            else
            {
                // Only Init starts a multi-part operation. A request with neither flag and no
                // correlation value keeps an empty correlation value and is signed in one shot.
                if (RequestOperation.InitIndicator)
                    correlationValue = server.GenerateCorrelationValue();

                // Int16.MaxValue marks an algorithm as not yet specified, both for the object's
                // stored parameters and for the request's.
                objectPublicKeyAlgorithm = System.Int16.MaxValue;
                objectHashAlgorithm = System.Int16.MaxValue;
                publicKeyAlgorithm = System.Int16.MaxValue;
                hashAlgorithm = System.Int16.MaxValue;
                object objToFree;
                // The attribute read here is freed in the finally block once its algorithms have
                // been extracted.
                parametersAttribute = server.GetKMIPAttribute(objectKind, objectIndex, "Cryptographic Parameters", 0);
                if (parametersAttribute != null)
                {
                    try
                    {
                        // A combined digital signature algorithm takes precedence and supplies
                        // both the public key and the hash algorithm; otherwise they come from the
                        // separate fields.
                        if (((SBKMIPAttributes.TElKMIPCryptographicParametersAttribute)((object)parametersAttribute)).DigitalSignatureAlgorithm > 0)
                        {
                            SBKMIPCommon.__Global.PublicAndHashAlgorithmFromKMIP(((SBKMIPAttributes.TElKMIPCryptographicParametersAttribute)((object)parametersAttribute)).DigitalSignatureAlgorithm, ref objectPublicKeyAlgorithm, ref objectHashAlgorithm);
                        }
                        else
                        {
                            objectPublicKeyAlgorithm = SBKMIPCommon.__Global.PublicKeyAlgorithmFromKMIP(((SBKMIPAttributes.TElKMIPCryptographicParametersAttribute)((object)parametersAttribute)).CryptographicAlgorithm);
                            objectHashAlgorithm = SBKMIPCommon.__Global.HashAlgorithmFromKMIP(((SBKMIPAttributes.TElKMIPCryptographicParametersAttribute)((object)parametersAttribute)).HashAlgorithm);
                        }
                    }
                    finally
                    {
                            objToFree = parametersAttribute;
                            SBUtils.__Global.FreeAndNil(ref objToFree);
                            parametersAttribute = ((SBKMIPAttributes.TElKMIPAttribute)(objToFree));
                    } // try ... finally
                }
                else if (RequestOperation.CryptographicParameters == null)
                {
                    OperationStatus = server.FailureResponse(RequestOperation.Operation, 7, "Cryptographic parameters not set", RequestOperation.UniqueID, null);
                    return;
                }
                // Request parameters may override the object's, but only where they resolve to a
                // value; the object still wins for any field the request leaves unset. An object
                // without stored parameters needs request parameters, or it was refused just
                // above.
                if (RequestOperation.CryptographicParameters != null)
                {
                    if (RequestOperation.CryptographicParameters.DigitalSignatureAlgorithm > 0)
                    {
                        SBKMIPCommon.__Global.PublicAndHashAlgorithmFromKMIP(RequestOperation.CryptographicParameters.DigitalSignatureAlgorithm, ref publicKeyAlgorithm, ref hashAlgorithm);
                    }
                    else
                    {
                        publicKeyAlgorithm = SBKMIPCommon.__Global.PublicKeyAlgorithmFromKMIP(RequestOperation.CryptographicParameters.CryptographicAlgorithm);
                        hashAlgorithm = SBKMIPCommon.__Global.HashAlgorithmFromKMIP(RequestOperation.CryptographicParameters.HashAlgorithm);
                    }
                    // A conflict arises only when both sides name a public key algorithm and the
                    // two differ. For example, if the object resolves to A and the request to B,
                    // the request is refused; if the request leaves it unset, the object's A is
                    // used.
                    if (((publicKeyAlgorithm != System.Int16.MaxValue) && (!(objectPublicKeyAlgorithm == System.Int16.MaxValue))) && (!(objectPublicKeyAlgorithm == publicKeyAlgorithm)))
                    {
                        OperationStatus = server.FailureResponse(RequestOperation.Operation, 7, "Illegal crypto algorithm", RequestOperation.UniqueID, null);
                        return;
                    }
                    if (publicKeyAlgorithm == System.Int16.MaxValue)
                        publicKeyAlgorithm = objectPublicKeyAlgorithm;
                    if (hashAlgorithm == System.Int16.MaxValue)
                        hashAlgorithm = objectHashAlgorithm;
                }
                else
                {
                    publicKeyAlgorithm = objectPublicKeyAlgorithm;
                    hashAlgorithm = objectHashAlgorithm;
                }    
                // Three engine classes cover the accepted values, and the last two values share
                // the ECDSA engine. Any other value, including a still-unset one, is refused.
                if (publicKeyAlgorithm == 29697)
                {
                    crypto = new TElRSAPublicKeyCrypto();
                }
                else if (publicKeyAlgorithm == 29698)
                {
                    crypto = new TElDSAPublicKeyCrypto();
                }
                else if (publicKeyAlgorithm == 29701 || publicKeyAlgorithm == 29702)
                {
                    crypto = new TElECDSAPublicKeyCrypto();
                }
                else
                {
                    OperationStatus = server.FailureResponse(RequestOperation.Operation, 7, "Illegal crypto algorithm", RequestOperation.UniqueID, null);
                    return;
                }
                // An unresolved hash leaves the engine's own default in place.
                if (hashAlgorithm != System.Int16.MaxValue)
                {
                    ((TElPublicKeyCrypto)((object)crypto)).HashAlgorithm = hashAlgorithm;
                }
            }
            rejected = false;
            // The hook sees the resolved algorithms and may replace the correlation value or set
            // rejected to cancel the request.
            server.DoBeforeSign(uniqueIdentifier, publicKeyAlgorithm, hashAlgorithm, ref correlationValue, ref rejected);
            if (rejected)
            {
                OperationStatus = server.FailureResponse(RequestOperation.Operation, 12, "Rejected by user", RequestOperation.UniqueID, null);
                return;
            }
            try
            {
                // Key material is attached on every request, continuations included, from the
                // storage slot found earlier. Problems are reported through OperationStatus and
                // errorMessage, which the response step after the finally block handles.
                switch (objectType)
                {
                    case 1:
                        ((TElPublicKeyCrypto)((object)crypto)).KeyMaterial = FStorage[objectIndex].KeyMaterial;
                        break;
                    case 4:
                        // Only a storage entry that really is public key material is accepted for
                        // this object type.
                        if ((object)FStorage[objectIndex] is SBPublicKeyCrypto.TElPublicKeyMaterial)
                        {
                            ((TElPublicKeyCrypto)((object)crypto)).KeyMaterial = (object)FStorage[objectIndex] as SBPublicKeyCrypto.TElPublicKeyMaterial;
                        }
                        else
                        {
                            OperationStatus = 10;
                            errorMessage = "Object type does not match type of cryptographic object provided";
                        }
                        break;
                    default:
                        OperationStatus = 12;
                        errorMessage = "Object specified is not able to be used for signing";
                        break;
                }
                // Any status set by the switch skips all signing, though the finally block still
                // runs.
                if (OperationStatus == 0)
                {
                    if (RequestOperation.InitIndicator)
                    {
                        // For DSA keys, the running hash follows the key material's own hash
                        // algorithm, not the engine's, so the digest matches what the key expects.
                        if (((TElPublicKeyCrypto)((object)crypto)).KeyMaterial is TElDSAKeyMaterial)
                        {
                            hashFunction = new SBHashFunction.TElHashFunction(((TElDSAKeyMaterial)((TElPublicKeyCrypto)((object)crypto)).KeyMaterial).HashAlgorithm, null);
                        }
                        else
                        {
                            hashFunction = new SBHashFunction.TElHashFunction(((TElPublicKeyCrypto)((object)crypto)).HashAlgorithm, null);
                        }
                        // A new operation is stored either through the callback, when assigned, or
                        // in the built-in list, keyed by the correlation value generated above.
                        if (FOnNewSavingSign != null)
                        {
                            FOnNewSavingSign.Invoke(correlationValue, crypto, hashFunction);
                        }
                        else
                            FSavingSignList.Add(correlationValue, crypto, hashFunction);
                    }
                    // With an empty correlation value the data is signed at once. Otherwise it
                    // only updates the running hash, and the signature is produced when Final
                    // arrives.
                    if ((RequestOperation.Data != null ? ((System.Array)RequestOperation.Data).Length : 0) > 0)
                    {
                        if ((correlationValue != null ? ((System.Array)correlationValue).Length : 0) == 0)
                        {
                            dataToSign = RequestOperation.Data;
                            // SignDetached is called twice. The first call, with a size of 0,
                            // reports the size needed; the buffer is sized to match; the second
                            // call fills it, and the array is then trimmed to the length actually
                            // written.
                            signatureSize = 0;
                            ((TElPublicKeyCrypto)((object)crypto)).SignDetached(dataToSign, 0, (dataToSign != null ? ((System.Array)dataToSign).Length : 0), ref signature, 0, ref signatureSize);
                            SBUtils.__Global.SetLength(ref signature, signatureSize);
                            ((TElPublicKeyCrypto)((object)crypto)).SignDetached(dataToSign, 0, (dataToSign != null ? ((System.Array)dataToSign).Length : 0), ref signature, 0, ref signatureSize);
                            if (signatureSize > 0)
                                SBUtils.__Global.SetLength(ref signature, signatureSize);
                            else
                                SBUtils.__Global.SetLength(ref signature, 0);
                        }
                        else
                            hashFunction.Update(RequestOperation.Data, 0, (RequestOperation.Data != null ? ((System.Array)RequestOperation.Data).Length : 0));
                    }
                    else
                        signature = SBUtils.__Global.EmptyArray();
                    // Final signs the accumulated digest instead of raw data, which is why
                    // InputIsHash is set before the same two-call sizing as above.
                    if (RequestOperation.FinalIndicator)
                    {
                        dataToSign = hashFunction.Finish();
                        ((TElPublicKeyCrypto)((object)crypto)).InputIsHash = true;
                        signatureSize = 0;
                        ((TElPublicKeyCrypto)((object)crypto)).SignDetached(dataToSign, 0, (dataToSign != null ? ((System.Array)dataToSign).Length : 0), ref signature, 0, ref signatureSize);
                        SBUtils.__Global.SetLength(ref signature, signatureSize);
                        ((TElPublicKeyCrypto)((object)crypto)).SignDetached(dataToSign, 0, (dataToSign != null ? ((System.Array)dataToSign).Length : 0), ref signature, 0, ref signatureSize);
                        if (signatureSize > 0)
                            SBUtils.__Global.SetLength(ref signature, signatureSize);
                        else
                            SBUtils.__Global.SetLength(ref signature, 0);
                        // Once the final signature is made, the saved state for this correlation
                        // value is dropped through the callback or the built-in list.
                        if (FOnRemoveSavingSign != null)
                        {
                            FOnRemoveSavingSign.Invoke(correlationValue);
                        }
                        else
                            FSavingSignList.RemoveByCorrelationValue(correlationValue);
                    }
                }
            }
            catch (System.Exception ex)
            {
                // Any exception raised while attaching the key, hashing or signing becomes status
                // 10 carrying the exception's message.
                OperationStatus = 10;
                errorMessage = ex.Message;
            }
            finally
            {
                // Engines tied to a correlation value stay alive in saved state for later
                // requests; only a single-shot engine is freed here.
                if ((correlationValue != null ? ((System.Array)correlationValue).Length : 0) == 0)
                {
                    object objToFree;
                    objToFree = crypto;
                    SBUtils.__Global.FreeAndNil(ref objToFree);
                    crypto = (SBCustomCrypto.TElCustomCrypto)(objToFree);
                }
            } // try ... finally
            // The hook may change the correlation value, the signature or the status before the
            // response is built.
            server.DoAfterSign(uniqueIdentifier, ref correlationValue, ref signature, ref OperationStatus);
            if (OperationStatus == 0)
            {
                // A single-shot or final request returns the signature. An intermediate request
                // returns only the correlation value, which the client sends back on its next
                // request.
                if ((correlationValue != null ? ((System.Array)correlationValue).Length : 0) == 0 || RequestOperation.FinalIndicator)
                {
                    server.Sign(0, uniqueIdentifier, signature, SBUtils.__Global.EmptyArray(), RequestOperation.UniqueID, null, null);
                }
                else
                {
                    server.Sign(0, uniqueIdentifier, SBUtils.__Global.EmptyArray(), correlationValue, RequestOperation.UniqueID, null, null);
                }
            }
            else
            if (!SBStrUtils.__Global.StringIsEmpty(errorMessage))
            {
                // A failure with a message, from the switch or from an exception, goes out with
                // that message.
                server.FailureResponse(RequestOperation.Operation, OperationStatus, errorMessage, RequestOperation.UniqueID, null);
            }
            else
            {
                // A failure without a message, such as a status set only by DoAfterSign, uses the
                // base failure response.
                server.BaseFailureResponse(RequestOperation.Operation, OperationStatus, RequestOperation.UniqueID);
            }
        }
    }
}
