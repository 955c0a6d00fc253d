/*
 * Turns one decoded KMIP request message into a response message. Process checks the message
 * header, asks a subclass hook to approve the credentials, then walks the batch items in order: it
 * checks each one, lets a hook veto it, and dispatches it by runtime type to a per-operation Do
 * method. Every failure is written as a failed batch item into the shared FResponseMessage through
 * FailureResponse. The result reason that FailureResponse returns also serves as the nonzero
 * status that drives batch error continuation. The response protocol version must be set before
 * Process runs, and each call resets FResponseMessage and the request list, then returns a
 * separate object built with Assign.
 */
using System;
using System.Text;

#pragma warning disable CS1591, CS0108, CS1574, CS1587
namespace SBKMIPServer
{
	public abstract partial class TElKMIPBaseServer : SBBaseClasses.TSBComponentBase
	{
		/// <summary>
		/// Handles one whole request message. The sequence is: logging, the initialization check,
		/// resetting per-call state, DoStartProcess, header validation, authentication, the
		/// per-item loop, DoFinishProcess, and finally a copy of the response. It does not throw
		/// for bad input, because it reports problems as failed batch items. It does throw when the
		/// server is not initialized, and it can throw from any hook or from FailureResponse itself
		/// when that is called outside the item loop's try block.
		/// </summary>
		public virtual SBKMIPMessage.TElKMIPResponseMessage Process(SBKMIPMessage.TElKMIPRequestMessage Request)
		{
			// Each dump block runs only when a global dumper exists and its level is not ddlNone.
			// It is also repeated at every dump site, so a caller that never reads the dump pays
			// only for this check.
			if ((SBDumper.__Global.Dumper() != null) && !(SBDumper.__Global.Dumper().Level == SBDumper.TSBDumperDetailLevel.ddlNone))
			{
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "Process", "Process request from client");
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "Process", "TimeStamp: " + SBDateUtils.__Global.DateTimeToString(Request.TimeStamp));
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "Process", "Load Result: " + SBStrUtils.__Global.IntToStr(Request.LoadResult));
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "Process", "Load Error Message: " + Request.LoadErrorMessage);
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "Process", "Maximum Response Size: " + SBStrUtils.__Global.IntToStr(Request.MaximumResponseSize));
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "Process", "Asynchronous Indicator: " + SBUtils.__Global.SBBoolToStr(Request.AsynchronousIndicator));
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "Process", "Attestation Capable Indicator: " + SBUtils.__Global.SBBoolToStr(Request.AttestationCapableIndicator));
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "Process", "Batch Error Continuation Option: " + SBStrUtils.__Global.IntToStr(Request.BatchErrorContinuationOption));
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "Process", "Batch Order Option: " + SBUtils.__Global.SBBoolToStr(Request.BatchOrderOption));
				// Credentials go through a shared helper rather than WriteString, because
				// Authentications is a collection and not a single value.
				SBKMIPCommon.__Global.DumperKMIPCredentials(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "Process", Request.Authentications);
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "Process", "Batch Count: " + SBStrUtils.__Global.IntToStr(Request.BatchCount));
            }
			// The response protocol version acts as the sign that the server has been initialized.
			// It is later compared against the request's version, so processing cannot start
			// without it.
			if (!FResponseMessage.ProtocolVersion.IsSet())
			{
				throw new SBKMIPConstants.EElKMIPError("Server must be initialized");
            }
			int I;
			int J;
			SBKMIPOperations.TElKMIPBatchItemFactory batchItemFactory;
			int OperationStatus;
			OperationStatus = 0;
			// The ID placeholder state is per message, so it is cleared here before any batch item
			// can set or read it.
			FIDPlaceholder = "";
			// Placeholder use is allowed only when BatchErrorContinuationOption equals 2 and
			// BatchOrderOption is true. For example, option 2 with ordering false leaves
			// FCanUseIDPlaceholder false for the whole message.
			FCanUseIDPlaceholder = (Request.BatchErrorContinuationOption == 2) && Request.BatchOrderOption;
			// FResponseMessage is reused across calls. Batch items from the previous message must
			// be removed before new failures or results are appended to it.
			FResponseMessage.ClearBatchItems();
			FResponseMessage.TimeStamp = SBDateUtils.__Global.DateTimeNow();
			// FRequests holds the server's own copies of this message's batch items. They are
			// cleared here so that index positions start again at zero.
			ClearRequests();
			// The request's protocol version is kept in a field so that CheckRequestOperation can
			// compare minor versions for each item later.
			FRequestProtocolVersion.Assign(Request.ProtocolVersion);
			if ((SBDumper.__Global.Dumper() != null) && !(SBDumper.__Global.Dumper().Level == SBDumper.TSBDumperDetailLevel.ddlNone))
			{
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "Process", "Calling DoStartProcess");
			}
			// DoStartProcess is called after the reset and before any validation. A subclass
			// therefore sees an empty response for every message, including one that is later
			// rejected outright.
			DoStartProcess();
			bool AllowUserRequest;
			bool RejectUserOperation;
			// The batch is processed only if the message parsed, has no duplicate fields, and
			// shares the major version with the server. An inline attribute-size overflow rejects
			// the whole message only when the minor versions also match; if the minor versions
			// differ, that load result is tolerated here and again in CheckRequestOperation.
			if (
				(Request.LoadResult != (int)SBKMIPMessage.TElKMIPLoadValue.mlrInvalidMessage) && (Request.LoadResult != (int)SBKMIPMessage.TElKMIPLoadValue.mlrDuplicateField) &&
				(FRequestProtocolVersion.Major == FResponseMessage.ProtocolVersion.Major) &&
				((Request.LoadResult != (int)SBKMIPMessage.TElKMIPLoadValue.mlrAttributeInlineSizeTooLarge) || (FRequestProtocolVersion.Minor != FResponseMessage.ProtocolVersion.Minor))
			)
			{
				if ((SBDumper.__Global.Dumper() != null) && !(SBDumper.__Global.Dumper().Level == SBDumper.TSBDumperDetailLevel.ddlNone))
				{
					SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "Process", "Calling DoAuthenticationValidate");
				}
                // The flag starts false, so a DoAuthenticationValidate that never sets it denies
                // the request.
                AllowUserRequest = false;
				// Authentication is checked once for the whole message, not for each batch item. A
				// denial produces a single failed item with operation kpoUnknown.
				DoAuthenticationValidate(Request.Authentications, ref AllowUserRequest);
				if (AllowUserRequest)
				{
					// The factory only builds empty request objects keyed by operation code. It is
					// released in the finally block whatever happens in the loop.
					batchItemFactory = new SBKMIPOperations.TElKMIPBatchItemFactory();
					try
					{
						J = Request.BatchCount - 1;
						I = 0;
						if (I <= J)
						{
							J++;
                            do
                            {
                                // Add returns the new entry's index, and GetRequests then fetches
                                // that entry so the incoming item can be copied into it. A copy is
                                // kept for every item, including ones that later fail their
                                // checks.
                                GetRequests(FRequests.Add(batchItemFactory.CreateRequestInstance(Request[I].Operation, true))).Assign(Request[I]);
                                // Parse and read-only problems are caught here, before any hook
                                // runs. A nonzero value means FailureResponse has already appended
                                // a failed item for this batch entry.
                                OperationStatus = CheckRequestOperation(Request[I]);
                                // Items that failed CheckRequestOperation skip both the veto hook
                                // and the dispatch. They go straight to the error-continuation
                                // test below.
                                if (OperationStatus == 0)
                                {
                                    if ((SBDumper.__Global.Dumper() != null) && !(SBDumper.__Global.Dumper().Level == SBDumper.TSBDumperDetailLevel.ddlNone))
                                    {
                                        SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "Process", "Calling DoRequest");
                                    }
                                    // The flag starts false, so a DoOperationAttempt that leaves
                                    // it untouched allows the operation.
                                    RejectUserOperation = false;
                                    // DoOperationAttempt gets the operation code and the
                                    // message-level credentials. This lets a subclass refuse
                                    // individual operations even after the message as a whole was
                                    // authenticated.
                                    DoOperationAttempt(Request[I].Operation, Request.Authentications, ref RejectUserOperation);
                                    if (!RejectUserOperation)
                                    {
                                        // Dispatch uses the item's runtime type and the first
                                        // matching "is" test wins. Each handler receives the
                                        // incoming Request[I], not the copy stored in FRequests,
                                        // and reports failure by setting OperationStatus to a
                                        // nonzero value.
                                        if (Request[I] is SBKMIPOperations.TElKMIPCreateRequest)
                                        {
                                            DoCreateObject((SBKMIPOperations.TElKMIPCreateRequest)Request[I], ref OperationStatus);
                                        }
                                        else if (Request[I] is SBKMIPOperations.TElKMIPCreateKeyPairRequest)
                                        {
                                            DoCreateKeyPair((SBKMIPOperations.TElKMIPCreateKeyPairRequest)Request[I], ref OperationStatus);
                                        }
                                        else if (Request[I] is SBKMIPOperations.TElKMIPRegisterRequest)
                                        {
                                            DoRegisterObject((SBKMIPOperations.TElKMIPRegisterRequest)Request[I], ref OperationStatus);
                                        }
                                        else if (Request[I] is SBKMIPOperations.TElKMIPRekeyRequest)
                                        {
                                            DoRekey((SBKMIPOperations.TElKMIPRekeyRequest)Request[I], ref OperationStatus);
                                        }
                                        else if (Request[I] is SBKMIPOperations.TElKMIPRekeyKeyPairRequest)
                                        {
                                            DoRekeyKeyPair((SBKMIPOperations.TElKMIPRekeyKeyPairRequest)Request[I], ref OperationStatus);
                                        }
                                        else if (Request[I] is SBKMIPOperations.TElKMIPDeriveKeyRequest)
                                        {
                                            DoDeriveKey((SBKMIPOperations.TElKMIPDeriveKeyRequest)Request[I], ref OperationStatus);
                                        }
                                        else if (Request[I] is SBKMIPOperations.TElKMIPCertifyRequest)
                                        {
                                            DoCertify((SBKMIPOperations.TElKMIPCertifyRequest)Request[I], ref OperationStatus);
                                        }
                                        else if (Request[I] is SBKMIPOperations.TElKMIPReCertifyRequest)
                                        {
                                            DoReCertify((SBKMIPOperations.TElKMIPReCertifyRequest)Request[I], ref OperationStatus);
                                        }
                                        else if (Request[I] is SBKMIPOperations.TElKMIPLocateRequest)
                                        {
                                            DoLocate((SBKMIPOperations.TElKMIPLocateRequest)Request[I], ref OperationStatus);
                                        }
                                        else if (Request[I] is SBKMIPOperations.TElKMIPCheckRequest)
                                        {
                                            DoCheck((SBKMIPOperations.TElKMIPCheckRequest)Request[I], ref OperationStatus);
                                        }
                                        else if (Request[I] is SBKMIPOperations.TElKMIPGetRequest)
                                        {
                                            DoGetObject((SBKMIPOperations.TElKMIPGetRequest)Request[I], ref OperationStatus);
                                        }
                                        else if (Request[I] is SBKMIPOperations.TElKMIPGetAttributesRequest)
                                        {
                                            DoGetAttributes((SBKMIPOperations.TElKMIPGetAttributesRequest)Request[I], ref OperationStatus);
                                        }
                                        else if (Request[I] is SBKMIPOperations.TElKMIPGetAttributeListRequest)
                                        {
                                            DoGetAttributeList((SBKMIPOperations.TElKMIPGetAttributeListRequest)Request[I], ref OperationStatus);
                                        }
                                        else if (Request[I] is SBKMIPOperations.TElKMIPAddAttributeRequest)
                                        {
                                            DoAddAttribute((SBKMIPOperations.TElKMIPAddAttributeRequest)Request[I], ref OperationStatus);
                                        }
                                        else if (Request[I] is SBKMIPOperations.TElKMIPModifyAttributeRequest)
                                        {
                                            DoModifyAttribute((SBKMIPOperations.TElKMIPModifyAttributeRequest)Request[I], ref OperationStatus);
                                        }
                                        else if (Request[I] is SBKMIPOperations.TElKMIPDeleteAttributeRequest)
                                        {
                                            DoDeleteAttribute((SBKMIPOperations.TElKMIPDeleteAttributeRequest)Request[I], ref OperationStatus);
                                        }
                                        else if (Request[I] is SBKMIPOperations.TElKMIPObtainLeaseRequest)
                                        {
                                            DoObtainLease((SBKMIPOperations.TElKMIPObtainLeaseRequest)Request[I], ref OperationStatus);
                                        }
                                        else if (Request[I] is SBKMIPOperations.TElKMIPGetUsageAllocationRequest)
                                        {
                                            DoGetUsageAllocation((SBKMIPOperations.TElKMIPGetUsageAllocationRequest)Request[I], ref OperationStatus);
                                        }
                                        else if (Request[I] is SBKMIPOperations.TElKMIPActivateRequest)
                                        {
                                            DoActivateObject((SBKMIPOperations.TElKMIPActivateRequest)Request[I], ref OperationStatus);
                                        }
                                        else if (Request[I] is SBKMIPOperations.TElKMIPRevokeRequest)
                                        {
                                            DoRevokeObject((SBKMIPOperations.TElKMIPRevokeRequest)Request[I], ref OperationStatus);
                                        }
                                        else if (Request[I] is SBKMIPOperations.TElKMIPDestroyRequest)
                                        {
                                            DoDestroyObject((SBKMIPOperations.TElKMIPDestroyRequest)Request[I], ref OperationStatus);
                                        }
                                        else if (Request[I] is SBKMIPOperations.TElKMIPArchiveRequest)
                                        {
                                            DoArchiveObject((SBKMIPOperations.TElKMIPArchiveRequest)Request[I], ref OperationStatus);
                                        }
                                        else if (Request[I] is SBKMIPOperations.TElKMIPRecoverRequest)
                                        {
                                            DoRecoverObject((SBKMIPOperations.TElKMIPRecoverRequest)Request[I], ref OperationStatus);
                                        }
                                        else if (Request[I] is SBKMIPOperations.TElKMIPValidateRequest)
                                        {
                                            DoValidate((SBKMIPOperations.TElKMIPValidateRequest)Request[I], ref OperationStatus);
                                        }
                                        else if (Request[I] is SBKMIPOperations.TElKMIPQueryRequest)
                                        {
                                            DoQuery((SBKMIPOperations.TElKMIPQueryRequest)Request[I], ref OperationStatus);
                                        }
                                        else if (Request[I] is SBKMIPOperations.TElKMIPDiscoverVersionsRequest)
                                        {
                                            DoDiscoverVersions((SBKMIPOperations.TElKMIPDiscoverVersionsRequest)Request[I], ref OperationStatus);
                                        }
                                        else if (Request[I] is SBKMIPOperations.TElKMIPCancelRequest)
                                        {
                                            DoCancel((SBKMIPOperations.TElKMIPCancelRequest)Request[I], ref OperationStatus);
                                        }
                                        else if (Request[I] is SBKMIPOperations.TElKMIPPollRequest)
                                        {
                                            DoPoll((SBKMIPOperations.TElKMIPPollRequest)Request[I], ref OperationStatus);
                                        }
                                        else if (Request[I] is SBKMIPOperations.TElKMIPEncryptRequest)
                                        {
                                            DoEncrypt((SBKMIPOperations.TElKMIPEncryptRequest)Request[I], ref OperationStatus);
                                        }
                                        else if (Request[I] is SBKMIPOperations.TElKMIPDecryptRequest)
                                        {
                                            DoDecrypt((SBKMIPOperations.TElKMIPDecryptRequest)Request[I], ref OperationStatus);
                                        }
                                        else if (Request[I] is SBKMIPOperations.TElKMIPSignRequest)
                                        {
                                            DoSign((SBKMIPOperations.TElKMIPSignRequest)Request[I], ref OperationStatus);
                                        }
                                        else if (Request[I] is SBKMIPOperations.TElKMIPSignatureVerifyRequest)
                                        {
                                            DoSignatureVerify((SBKMIPOperations.TElKMIPSignatureVerifyRequest)Request[I], ref OperationStatus);
                                        }
                                        else if (Request[I] is SBKMIPOperations.TElKMIPMACRequest)
                                        {
                                            DoMAC((SBKMIPOperations.TElKMIPMACRequest)Request[I], ref OperationStatus);
                                        }
                                        else if (Request[I] is SBKMIPOperations.TElKMIPMACVerifyRequest)
                                        {
                                            DoMACVerify((SBKMIPOperations.TElKMIPMACVerifyRequest)Request[I], ref OperationStatus);
                                        }
                                        else if (Request[I] is SBKMIPOperations.TElKMIPRNGRetrieveRequest)
                                        {
                                            DoRNGRetrieve((SBKMIPOperations.TElKMIPRNGRetrieveRequest)Request[I], ref OperationStatus);
                                        }
                                        else if (Request[I] is SBKMIPOperations.TElKMIPRNGSeedRequest)
                                        {
                                            DoRNGSeed((SBKMIPOperations.TElKMIPRNGSeedRequest)Request[I], ref OperationStatus);
                                        }
                                        else if (Request[I] is SBKMIPOperations.TElKMIPHashRequest)
                                        {
                                            DoHash((SBKMIPOperations.TElKMIPHashRequest)Request[I], ref OperationStatus);
                                        }
                                        else if (Request[I] is SBKMIPOperations.TElKMIPCreateSplitKeyRequest)
                                        {
                                            DoCreateSplitKey((SBKMIPOperations.TElKMIPCreateSplitKeyRequest)Request[I], ref OperationStatus);
                                        }
                                        else if (Request[I] is SBKMIPOperations.TElKMIPJoinSplitKeyRequest)
                                        {
                                            DoJoinSplitKey((SBKMIPOperations.TElKMIPJoinSplitKeyRequest)Request[I], ref OperationStatus);
                                        }
                                        else
                                        {
                                            // A request type that matches none of the tests is
                                            // answered with mrrOperationNotSupported and the
                                            // item's UniqueID. It then counts as a failure for
                                            // error continuation.
                                            OperationStatus = FailureResponse(Request[I].Operation, (int)SBKMIPMessage.TElKMIPResultReason.mrrOperationNotSupported, "Unknown Operation", Request[I].UniqueID);
                                        }
                                    }
                                    else
                                    {
                                        // A veto from DoOperationAttempt is reported with
                                        // mrrPermissonDenied and the text "Rejected by user",
                                        // keyed by the item's UniqueID.
                                        OperationStatus = FailureResponse(Request[I].Operation, (int)SBKMIPMessage.TElKMIPResultReason.mrrPermissonDenied, "Rejected by user", Request[I].UniqueID);
                                    }
                                }
                                // Under mecContinue a failure is ignored and the next item runs.
                                // Under mecUndo, or any other value, the first failing item ends
                                // the loop. Items after it get no response entry at all.
                                if ((OperationStatus != 0) && (Request.BatchErrorContinuationOption != (int)SBKMIPMessage.TElKMIPErrorContinuation.mecContinue))
                                {
                                    // Only mecUndo asks the subclass to roll back through
                                    // DoUndoResponeses. It receives FResponseMessage, which holds
                                    // every item written so far, including the failure just added.
                                    if (Request.BatchErrorContinuationOption == (int)SBKMIPMessage.TElKMIPErrorContinuation.mecUndo)
                                    {
                                        DoUndoResponeses(FResponseMessage);
                                    }
                                    // Breaking here leaves OperationStatus nonzero, so
                                    // DoFinishProcess learns that the batch stopped on a failure.
                                    break;
                                }
                                // The status is reset after every item that does not stop the
                                // loop. Under mecContinue, a batch whose items all fail still ends
                                // with OperationStatus 0, and only the per-item entries show the
                                // failures.
                                OperationStatus = 0;
                                I++;
                            } while (I != J);
                        }
					}
                    catch (System.Exception E)
					{
						// Any exception from the factory, a hook or a handler ends the whole loop.
						// Items already answered keep their entries.
						if ((SBDumper.__Global.Dumper() != null) && !(SBDumper.__Global.Dumper().Level == SBDumper.TSBDumperDetailLevel.ddlNone))
						{
							SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlError, this.InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "Process", E.Message);
						}
						// The exception becomes one more failed item with operation kpoUnknown,
						// mrrInvalidMessage, the exception text and no UniqueID, so the client
						// receives a response instead of a dropped connection.
						OperationStatus = FailureResponse((int)SBKMIPConstants.TElKMIPProtocolOperation.kpoUnknown, (int)SBKMIPMessage.TElKMIPResultReason.mrrInvalidMessage, E.Message, null);
                    }
					finally
					{
						// FreeAndNil takes a ref object, so the factory goes through a local
						// object variable. Only that local is set to null, and batchItemFactory is
						// not read after this point.
						object FactoryObject = batchItemFactory;
						SBUtils.__Global.FreeAndNil(ref FactoryObject);
					}
                }
				else
				{
					// A failed authentication check produces a single item with
					// mrrPermissionDenied. No batch item is looked at, so none of them gets its
					// own entry.
					OperationStatus = FailureResponse((int)SBKMIPConstants.TElKMIPProtocolOperation.kpoUnknown, (int)SBKMIPMessage.TElKMIPResultReason.mrrPermissionDenied, "Error checking authentication", null);
                }
            }
			else if (Request.LoadResult == (int)SBKMIPMessage.TElKMIPLoadValue.mlrInvalidMessage)
			{
                // The rejections from here on use kpoUnknown and a null UniqueID, because the
                // message was not trusted enough to read its items. The else-if order decides the
                // reason: a parse failure wins over everything else.
                OperationStatus = FailureResponse((int)SBKMIPConstants.TElKMIPProtocolOperation.kpoUnknown, (int)SBKMIPMessage.TElKMIPResultReason.mrrInvalidMessage, "Message cannot be parsed", null);
            }
			else if (Request.LoadResult == (int)SBKMIPMessage.TElKMIPLoadValue.mlrDuplicateField)
			{
                // A duplicated field is reported as mrrInvalidMessage with its own text, so the
                // client can tell it apart from an unparseable message.
                OperationStatus = FailureResponse((int)SBKMIPConstants.TElKMIPProtocolOperation.kpoUnknown, (int)SBKMIPMessage.TElKMIPResultReason.mrrInvalidMessage, "The same field is contained in a header/batch item/payload more than once", null);
            }
			else if (Request.LoadResult == (int)SBKMIPMessage.TElKMIPLoadValue.mlrAttributeInlineSizeTooLarge)
			{
                // This branch fires only when the minor versions match, or when the major versions
                // also differ. In the second case the client gets mrrInvalidField with the
                // parser's message, not the version-mismatch text.
                OperationStatus = FailureResponse((int)SBKMIPConstants.TElKMIPProtocolOperation.kpoUnknown, (int)SBKMIPMessage.TElKMIPResultReason.mrrInvalidField, Request.LoadErrorMessage, null);
            }
			else
			{
                // Only a major version mismatch with no load error of its own reaches this branch.
                OperationStatus = FailureResponse((int)SBKMIPConstants.TElKMIPProtocolOperation.kpoUnknown, (int)SBKMIPMessage.TElKMIPResultReason.mrrInvalidMessage, "Protocol major version mismatch", null);
            }
			if ((SBDumper.__Global.Dumper() != null) && !(SBDumper.__Global.Dumper().Level == SBDumper.TSBDumperDetailLevel.ddlNone))
			{
                SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "Process", "Calling DoFinishProcess with OperationStatus = " + SBStrUtils.__Global.IntToStr(OperationStatus));
			}
            // DoFinishProcess is reached on every path that does not throw, including the early
            // rejections. It receives 0 when the batch completed, or the reason code of the
            // failure that stopped it.
            DoFinishProcess(OperationStatus);
			if ((SBDumper.__Global.Dumper() != null) && !(SBDumper.__Global.Dumper().Level == SBDumper.TSBDumperDetailLevel.ddlNone))
			{
                SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "Process", "Response message:");
                SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "Process", "TimeStamp: " + SBDateUtils.__Global.DateTimeToString(FResponseMessage.TimeStamp));
                SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "Process", "Nonce ID:");
                // Nonce fields may be null, so the dumped length falls back to 0 instead of
                // reading Length on a null array.
                SBDumper.__Global.Dumper().WriteBinary(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "Process", FResponseMessage.Nonce.ID, 0, (FResponseMessage.Nonce.ID != null) ? (((System.Array)FResponseMessage.Nonce.ID).Length) : (0))
                ;
                SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "Process", "Nonce Value:");
                SBDumper.__Global.Dumper().WriteBinary(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "Process", FResponseMessage.Nonce.Value, 0, (FResponseMessage.Nonce.Value != null) ? (((System.Array)FResponseMessage.Nonce.Value).Length) : (0))
                ;
                SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "Process", "Batch Count: " + SBStrUtils.__Global.IntToStr(Request.BatchCount));
			}
			// A new response object is returned rather than FResponseMessage itself. The next
			// Process call clears FResponseMessage's batch items, which the caller's result would
			// otherwise lose.
			SBKMIPMessage.TElKMIPResponseMessage result = new SBKMIPMessage.TElKMIPResponseMessage();
			result.Assign(FResponseMessage);
			return result;
        }
		/// <summary>
		/// Returns 0 when the item may proceed. Otherwise it appends a failed item and returns that
		/// item's result reason, which the caller treats as a nonzero failure status. The checks
		/// run in this order: parse failure, duplicate field, inline size, read-only.
		/// </summary>
		public int CheckRequestOperation(SBKMIPOperations.TElKMIPRequestBatchItem RequestOperation)
		{
			int result;
			// These load results are stored per batch item, so one malformed item is rejected on
			// its own while its neighbors can still run.
			if (RequestOperation.LoadResult == (int)SBKMIPMessage.TElKMIPLoadValue.mlrInvalidMessage)
			{
				result = FailureResponse(RequestOperation.Operation, (int)SBKMIPMessage.TElKMIPResultReason.mrrInvalidMessage, "Message cannot be parsed", RequestOperation.UniqueID, null);
            }
			else if (RequestOperation.LoadResult == (int)SBKMIPMessage.TElKMIPLoadValue.mlrDuplicateField)
			{
				result = FailureResponse(RequestOperation.Operation, (int)SBKMIPMessage.TElKMIPResultReason.mrrInvalidMessage, "The same field is contained in a header/batch item/payload more than once", RequestOperation.UniqueID, null);
            }
			else if ((RequestOperation.LoadResult == (int)SBKMIPMessage.TElKMIPLoadValue.mlrAttributeInlineSizeTooLarge) && (FRequestProtocolVersion.Minor == FResponseMessage.ProtocolVersion.Minor))
			{
				result = FailureResponse(RequestOperation.Operation, (int)SBKMIPMessage.TElKMIPResultReason.mrrInvalidField, RequestOperation.LoadErrorMessage, RequestOperation.UniqueID, null);
            }
			else
				if (FReadOnly && ((RequestOperation.Operation == (int)SBKMIPConstants.TElKMIPProtocolOperation.kpoCreate) || (RequestOperation.Operation == (int)SBKMIPConstants.TElKMIPProtocolOperation.kpoCreateKeyPair) || (RequestOperation.Operation == (int)SBKMIPConstants.TElKMIPProtocolOperation.kpoRegister) || (RequestOperation.Operation == (int)SBKMIPConstants.TElKMIPProtocolOperation.kpoRekey) || (RequestOperation.Operation == (int)SBKMIPConstants.TElKMIPProtocolOperation.kpoRekeyKeyPair) || (RequestOperation.Operation == (int)SBKMIPConstants.TElKMIPProtocolOperation.kpoDerive) || (RequestOperation.Operation == (int)SBKMIPConstants.TElKMIPProtocolOperation.kpoCertify) || (RequestOperation.Operation == (int)SBKMIPConstants.TElKMIPProtocolOperation.kpoReCertify) || (RequestOperation.Operation == (int)SBKMIPConstants.TElKMIPProtocolOperation.kpoAddAttribute) || (RequestOperation.Operation == (int)SBKMIPConstants.TElKMIPProtocolOperation.kpoModifyAttribute) || (RequestOperation.Operation == (int)SBKMIPConstants.TElKMIPProtocolOperation.kpoDeleteAttribute) || (RequestOperation.Operation == (int)SBKMIPConstants.TElKMIPProtocolOperation.kpoActivate) || (RequestOperation.Operation == (int)SBKMIPConstants.TElKMIPProtocolOperation.kpoRevoke) || (RequestOperation.Operation == (int)SBKMIPConstants.TElKMIPProtocolOperation.kpoDestroy) || (RequestOperation.Operation == (int)SBKMIPConstants.TElKMIPProtocolOperation.kpoArchive) || (RequestOperation.Operation == (int)SBKMIPConstants.TElKMIPProtocolOperation.kpoRecover) || (RequestOperation.Operation == (int)SBKMIPConstants.TElKMIPProtocolOperation.kpoCreateSplitKey) || (RequestOperation.Operation == (int)SBKMIPConstants.TElKMIPProtocolOperation.kpoJoinSplitKey)))
			{
                // When FReadOnly is set, any of the 18 listed operations that would create,
                // change, derive, certify or change the state of stored objects is refused with
                // mrrPermissonDenied. Read operations such as Get, Locate or Encrypt pass through.
                result = FailureResponse(RequestOperation.Operation, (int)SBKMIPMessage.TElKMIPResultReason.mrrPermissonDenied, "Storage is read-only", RequestOperation.UniqueID);
            }
			else
			{
                // A zero result is what lets Process go on to DoOperationAttempt and the dispatch.
                result = 0;
            }
            return result;
        }

		/// <summary>
		/// The attestation types live on FResponseMessage, and Process clears only its batch items.
		/// Types added here therefore stay in every later response until ClearAttestationTypes is
		/// called.
		/// </summary>
		public void AddAttestationType(int AttestationType)
		{
			FResponseMessage.AddAttestationType(AttestationType);
        }
		
		/// <summary>
		/// This removes every attestation type from the shared response template, affecting all
		/// later Process results.
		/// </summary>
		public void ClearAttestationTypes()
		{
            FResponseMessage.ClearAttestationTypes();
        }

		/// <summary>
		/// Searches the items written so far to this message's response, for example by a handler
		/// that wants to add to an earlier answer. It returns the first item whose UniqueID matches
		/// byte for byte, or null when none matches or the response is empty.
		/// </summary>
		public SBKMIPOperations.TElKMIPResponseBatchItem GetResponseByUniqueID(byte[] UniqueID)
		{
			int I;
			SBKMIPOperations.TElKMIPResponseBatchItem result;
			result = null;
			int J;
			// This uses the same exclusive-bound counting as Process. With a BatchCount of 0, J is
			// -1 and the loop body never runs, so the result stays null.
			J = FResponseMessage.BatchCount - 1;
			I = 0;
			if (I <= J)
			{
				J++;
				do
				{
					// CompareMem compares the byte contents, so two different arrays holding the
					// same ID match.
					if (SBBufferUtils.__Global.CompareMem(FResponseMessage[I].UniqueID, UniqueID))
					{
						result = FResponseMessage[I];
						break;
					}
					I++;
				} while (!(I == J));
			}
			// Only the first match is returned. Later items with the same UniqueID are never
			// reached.
			return result;
		}

		/// <summary>
		/// Appends one failed batch item to FResponseMessage and returns ResultReason unchanged, so
		/// callers can assign the result straight to a status variable. The message, UniqueID and
		/// extension are optional, and a null extension leaves the item's existing extension as it
		/// is.
		/// </summary>
		public int FailureResponse(int Operation, int ResultReason, string ResultMessage = "", byte[] UniqueID = null, SBKMIPOperations.TElKMIPMessageExtension MessageExtension = null)
		{
			if ((SBDumper.__Global.Dumper() != null) && !(SBDumper.__Global.Dumper().Level == SBDumper.TSBDumperDetailLevel.ddlNone))
			{
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "FailureResponse", "Creating response message with error information");
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "FailureResponse", "Operation: " + SBStrUtils.__Global.IntToStr(Operation));
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "FailureResponse", "ResultMessage: " + ResultMessage);
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "FailureResponse", "UniqueID:");
                SBDumper.__Global.Dumper().WriteBinary(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "FailureResponse", UniqueID, 0, (UniqueID != null) ? (((System.Array)UniqueID).Length) : (0))
                ;
			}
			// AddBatchItem returns the new item's position. Every field is then set through that
			// index, so the item is appended, never inserted.
			int Position = FResponseMessage.AddBatchItem(Operation, SBKMIPConstants.TSBKMIPResultStatus.rsOperationFailed);
			FResponseMessage[Position].ResultReason = ResultReason;
			FResponseMessage[Position].ResultMessage = ResultMessage;
			FResponseMessage[Position].UniqueID = UniqueID;
			// The extension is assigned only when one was given, because the item was just created
			// and has nothing to overwrite.
			if (MessageExtension != null)
			{
				FResponseMessage[Position].MessageExtension = MessageExtension;
            }
			// An item that does not pass IsSet is removed before throwing. This keeps an
			// incomplete entry out of the response that Process will copy and return.
			if (!FResponseMessage[Position].IsSet())
			{
				FResponseMessage.RemoveBatchItem(Position);
				throw new SBKMIPConstants.EElKMIPError("Required parameters are not specified");
            }
			// The return value is the reason, not a position or a boolean. For example, a call
			// with mrrItemNotFound returns that same code.
			return ResultReason;
		}

		/// <summary>
		/// A convenience wrapper that supplies fixed text for known result reasons and then calls
		/// FailureResponse. Its return value is the reason actually recorded.
		/// </summary>
		public int BaseFailureResponse(int Operation, int ResultReason, byte[] UniqueID = null)
		{
			int result;
			// mrrPermissionDenied and mrrPermissonDenied appear as separate cases, so they must be
			// distinct values. The first is reported as an authentication error and the second as
			// a permission error.
			switch (ResultReason)
			{
				case (int)SBKMIPMessage.TElKMIPResultReason.mrrItemNotFound:
                    {
                        result = FailureResponse(Operation, ResultReason, "Object not found", UniqueID);
						break;
                    }

				case (int)SBKMIPMessage.TElKMIPResultReason.mrrResponseTooLarge:
                    {
                        result = FailureResponse(Operation, ResultReason, "Response too large", UniqueID);
						break;
                    }

				case (int)SBKMIPMessage.TElKMIPResultReason.mrrPermissionDenied:
                    {
                        result = FailureResponse(Operation, ResultReason, "Error checking authentication", UniqueID);
						break;
                    }

				case (int)SBKMIPMessage.TElKMIPResultReason.mrrInvalidMessage:
                    {
                        result = FailureResponse(Operation, ResultReason, "Invalid message", UniqueID);
						break;
                    }

				case (int)SBKMIPMessage.TElKMIPResultReason.mrrOperationNotSupported:
                    {
                        result = FailureResponse(Operation, ResultReason, "Operation not supported", UniqueID);
						break;
                    }

				case (int)SBKMIPMessage.TElKMIPResultReason.mrrMissingData:
                    {
                        result = FailureResponse(Operation, ResultReason, "Missing data", UniqueID);
						break;
                    }

				case (int)SBKMIPMessage.TElKMIPResultReason.mrrInvalidField:
                    {
                        result = FailureResponse(Operation, ResultReason, "Invalid field", UniqueID);
						break;
                    }

				case (int)SBKMIPMessage.TElKMIPResultReason.mrrFeatureNotSupported:
                    {
                        result = FailureResponse(Operation, ResultReason, "Feature not suported", UniqueID);
						break;
                    }

				case (int)SBKMIPMessage.TElKMIPResultReason.mrrRejectedByUser:
                    {
                        result = FailureResponse(Operation, ResultReason, "Rejected by user", UniqueID);
						break;
                    }

				case (int)SBKMIPMessage.TElKMIPResultReason.mrrCryptographicFailure:
                    {
                        result = FailureResponse(Operation, ResultReason, "Cryptographic failure", UniqueID);
						break;
                    }

				case (int)SBKMIPMessage.TElKMIPResultReason.mrrIllegalOperation:
                    {
                        result = FailureResponse(Operation, ResultReason, "Illegal operation", UniqueID);
						break;
                    }

				case (int)SBKMIPMessage.TElKMIPResultReason.mrrPermissonDenied:
                    {
                        result = FailureResponse(Operation, ResultReason, "Permission denied", UniqueID);
						break;
                    }

				case (int)SBKMIPMessage.TElKMIPResultReason.mrrObjectIsArchived:
                    {
                        result = FailureResponse(Operation, ResultReason, "Object is archived", UniqueID);
						break;
                    }

				case (int)SBKMIPMessage.TElKMIPResultReason.mrrIndexOutOfBounds:
                    {
                        result = FailureResponse(Operation, ResultReason, "Index out of bounds", UniqueID);
						break;
                    }

				case (int)SBKMIPMessage.TElKMIPResultReason.mrrApplicationNamespaceNotSupported:
                    {
                        result = FailureResponse(Operation, ResultReason, "Application namespace not supported", UniqueID);
						break;
                    }

				case (int)SBKMIPMessage.TElKMIPResultReason.mrrKeyFormatTypeNotSupported:
                    {
                        result = FailureResponse(Operation, ResultReason, "Key format type not supported", UniqueID);
						break;
                    }

				case (int)SBKMIPMessage.TElKMIPResultReason.mrrKeyCompressionTypeNotSupported:
                    {
                        result = FailureResponse(Operation, ResultReason, "Key compression type not supported", UniqueID);
						break;
                    }

				case (int)SBKMIPMessage.TElKMIPResultReason.mrrEncodingOptionError:
                    {
                        result = FailureResponse(Operation, ResultReason, "Encoding option error", UniqueID);
						break;
                    }

				case (int)SBKMIPMessage.TElKMIPResultReason.mrrKeyValueNotPresent:
                    {
                        result = FailureResponse(Operation, ResultReason, "Key value not present", UniqueID);
						break;
                    }

				case (int)SBKMIPMessage.TElKMIPResultReason.mrrAttestationRequired:
                    {
                        result = FailureResponse(Operation, ResultReason, "Attestation Required", UniqueID);
						break;
                    }

				case (int)SBKMIPMessage.TElKMIPResultReason.mrrAttestationFailed:
                    {
                        result = FailureResponse(Operation, ResultReason, "Attestation Failed", UniqueID);
						break;
                    }

				default:
                    {
                        // A reason with no case of its own is not passed through. It is recorded
                        // as mrrGeneralFailure, and that code is returned, so the caller gets a
                        // different value from the one it passed in.
                        result = FailureResponse(Operation, (int)SBKMIPMessage.TElKMIPResultReason.mrrGeneralFailure, "Internal Error. Please contact SecureBlackbox support for details.", UniqueID);
						break;
                    }

            }
            return result;
        }
	}
}
#pragma warning restore CS1591, CS0108, CS1574, CS1587
