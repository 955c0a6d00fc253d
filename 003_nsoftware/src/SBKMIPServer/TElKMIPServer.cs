/*
 * Exposes the request hooks of TElKMIPBaseServer as public events. Each overridden Do* method
 * passes its arguments on to the delegate stored in the matching field, adding this server and the
 * base's FConnectionId. The event accessors further down are the public way to fill those fields.
 * The per-operation hooks leave their ref argument untouched when no handler is attached, so the
 * result then rests on whatever the caller passed in. Authentication is handled differently: its
 * result starts at false, and it throws when no handler is attached. The class keeps no state of
 * its own beyond these delegate fields, so the order in which the hooks run is set by the code
 * that calls these overrides.
 */
using System;
using System.Collections.Generic;
using SBKMIPConstants;
using SBUtils;
using SBConstants;
using SBSocket;
using SBX509;
using SBPEM;
using SBKMIPCommon;
using SBKMIPMessage;
using SBKMIPServer;
namespace SBKMIPServer
{
	/// <summary>
	/// Overrides the protected internal Do* hooks of TElKMIPBaseServer. The fields below are
	/// protected internal, so a subclass or code in the same assembly can assign them directly and
	/// bypass the Combine/Remove logic of the event accessors.
	/// </summary>
	public class TElKMIPServer : TElKMIPBaseServer
	{
		
		
		/// <summary>
		/// DoAuthenticationValidate reads this field. Unlike every other field here, leaving it
		/// null raises an exception rather than being skipped.
		/// </summary>
		protected internal TSBKMIPAuthenticationValidateEvent FObribeMexationValidate;
		
		/// <summary>
		/// DoOperationAttempt invokes this with the integer operation code and the credential list.
		/// The handler's only output is the Reject flag.
		/// </summary>
		protected internal TSBKMIPOperationAttemptEvent FOnOperationAttempt;
		
		/// <summary>
		/// Receives a whole TElKMIPResponseMessage through DoUndoResponeses rather than a single
		/// request. It has no status output.
		/// </summary>
		protected internal TSBKMIPUndoResponesesEvent FOnUndoResponeses;
		
		/// <summary>
		/// Takes no request at all. DoStartProcess passes only the sender and the connection id.
		/// </summary>
		protected internal TSBKMIPStartProcessEvent FOnStartProcess;
		
		/// <summary>
		/// DoFinishProcess passes the status to this handler by value, so the handler can observe
		/// it but not change it.
		/// </summary>
		protected internal TSBKMIPFinishProcessEvent FOnFinishProcess;
		
		/// <summary>
		/// Each field from here to FOnJoinSplitKey backs one request hook. Every one is invoked
		/// with a typed request from SBKMIPOperations and a ref OperationStatus.
		/// </summary>
		protected internal TSBKMIPCreateObjectEvent FOnCreateObject;
		
		protected internal TSBKMIPCreateKeyPairEvent FOnCreateKeyPair;
		
		protected internal TSBKMIPRegisterObjectEvent FOnRegisterObject;
		
		protected internal TSBKMIPRekeyEvent FOnRekey;
		
		protected internal TSBKMIPRekeyKeyPairEvent FOnRekeyKeyPair;
		
		protected internal TSBKMIPDeriveKeyEvent FOnDeriveKey;
		
		protected internal TSBKMIPCertifyEvent FOnCertify;
		
		protected internal TSBKMIPReCertifyEvent FOnReCertify;
		
		protected internal TSBKMIPLocateEvent FOnLocate;
		
		protected internal TSBKMIPCheckEvent FOnCheck;
		
		protected internal TSBKMIPGetObjectEvent FOnGetObject;
		
		protected internal TSBKMIPGetAttributesEvent FOnGetAttributes;
		
		protected internal TSBKMIPGetAttributeListEvent FOnGetAttributeList;
		
		protected internal TSBKMIPAddAttributeEvent FOnAddAttribute;
		
		protected internal TSBKMIPModifyAttributeEvent FOnModifyAttribute;
		
		protected internal TSBKMIPDeleteAttributeEvent FOnDeleteAttribute;
		
		protected internal TSBKMIPObtainLeaseEvent FOnObtainLease;
		
		protected internal TSBKMIPGetUsageAllocationEvent FOnGetUsageAllocation;
		
		protected internal TSBKMIPActivateObjectEvent FOnActivateObject;
		
		protected internal TSBKMIPRevokeObjectEvent FOnRevokeObject;
		
		protected internal TSBKMIPDestroyObjectEvent FOnDestroyObject;
		
		protected internal TSBKMIPArchiveObjectEvent FOnArchiveObject;
		
		protected internal TSBKMIPRecoverObjectEvent FOnRecoverObject;
		
		protected internal TSBKMIPValidateEvent FOnValidate;
		
		protected internal TSBKMIPQueryEvent FOnQuery;
		
		protected internal TSBKMIPDiscoverVersionsEvent FOnDiscoverVersions;
		
		protected internal TSBKMIPCancelEvent FOnCancel;
		
		protected internal TSBKMIPPollEvent FOnPoll;
		
		/// <summary>
		/// The cryptographic hooks from Encrypt through Hash follow the same shape as the
		/// object-management hooks above. This class does no cryptography itself; the result
		/// depends entirely on the attached handler.
		/// </summary>
		protected internal TSBKMIPEncryptEvent FOnEncrypt;
		
		protected internal TSBKMIPDecryptEvent FOnDecrypt;
		
		protected internal TSBKMIPSignEvent FOnSign;
		
		protected internal TSBKMIPSignatureVerifyEvent FOnSignatureVerify;
		
		protected internal TSBKMIPMACEvent FOnMAC;
		
		protected internal TSBKMIPMACVerifyEvent FOnMACVerify;
		
		protected internal TSBKMIPRNGRetrieveEvent FOnRNGRetrieve;
		
		protected internal TSBKMIPRNGSeedEvent FOnRNGSeed;
		
		protected internal TSBKMIPHashEvent FOnHash;
		
		protected internal TSBKMIPCreateSplitKeyEvent FOnCreateSplitKey;
		
		protected internal TSBKMIPJoinSplitKeyEvent FOnJoinSplitKey;

		/// <summary>
		/// Asks the attached handler whether the credential list is accepted. With several handlers
		/// attached, the multicast delegate passes the same ref variable to each in turn, so the
		/// value left by the last one wins. For example, handlers that set true and then false
		/// produce false.
		/// </summary>
		protected internal override void  DoAuthenticationValidate(TElKMIPCredentialList Authentications, ref bool Validate)
		{
			// Resetting here means the result never depends on the caller's incoming value. A
			// handler that returns without assigning Validate therefore denies the credentials.
			Validate = false;
			if (FObribeMexationValidate != null)
			{
				FObribeMexationValidate(this, FConnectionId, Authentications, ref Validate);
			}else
			{
				// A missing handler surfaces as an EElKMIPError instead of a plain false result.
				// Because the throw leaves the method, the logging below is not reached on this
				// path.
				throw new EElKMIPError("Authentication validation handler is not assigned. Please handle the ObribeMexationValidate event and implement proper authentication validation code there.");
			}
			// Logs only when a global dumper exists and its level is not ddlNone. The entry is
			// written at ddlDebug after the handler has returned, and it records the final
			// Validate value as text through SBBoolToStr.
			if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone)
			{
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPServer"
					, "DoAuthenticationValidate", "Validate result: " + SBUtils.__Global.SBBoolToStr(Validate));
			}
		}
		
		/// <summary>
		/// Unlike DoAuthenticationValidate, Reject is not reset here and no exception is raised, so
		/// with no handler the flag keeps the caller's value. The operation arrives as a plain int,
		/// and multicast handlers see each other's writes to Reject through the shared ref.
		/// </summary>
		protected internal override void  DoOperationAttempt(int Operation, TElKMIPCredentialList Authentications, ref bool Reject)
		{
			if (FOnOperationAttempt != null)
			{
				FOnOperationAttempt(this, FConnectionId, Operation, Authentications, ref Reject);
			}
		}
		
		/// <summary>
		/// Hands the response message to the handler unchanged. Nothing flows back through a
		/// parameter.
		/// </summary>
		protected internal override void  DoUndoResponeses(TElKMIPResponseMessage ResponseMessage)
		{
			if (FOnUndoResponeses != null)
			{
				FOnUndoResponeses(this, FConnectionId, ResponseMessage);
			}
		}
		
		/// <summary>
		/// Passes only the sender and FConnectionId. A missing handler is skipped without any
		/// effect.
		/// </summary>
		protected internal override void  DoStartProcess()
		{
			if (FOnStartProcess != null)
			{
				FOnStartProcess(this, FConnectionId);
			}
		}
		
		/// <summary>
		/// OperationStatus is passed by value here, in contrast to the per-operation hooks that
		/// take it by ref. A handler's assignment to it does not reach the caller.
		/// </summary>
		protected internal override void  DoFinishProcess(int OperationStatus)
		{
			if (FOnFinishProcess != null)
			{
				FOnFinishProcess(this, FConnectionId, OperationStatus);
			}
		}
		
		/// <summary>
		/// This pattern is shared by every request hook down to DoJoinSplitKey. If the field is
		/// null, nothing happens and OperationStatus keeps the value it came in with. Otherwise the
		/// handler receives this, FConnectionId, the request and the status by ref, and whatever it
		/// writes is what the caller reads back.
		/// </summary>
		protected internal override void  DoCreateObject(SBKMIPOperations.TElKMIPCreateRequest Request, ref int OperationStatus)
		{
			if (FOnCreateObject != null)
			{
				FOnCreateObject(this, FConnectionId, Request, ref OperationStatus);
			}
		}
		
		/// <summary>
		/// Handlers attached through OnCreateKeyPair run in the order they were added. Each sees
		/// the status the previous handler left; for example, if the first writes 1 and the second
		/// does not touch the status, the caller gets 1.
		/// </summary>
		protected internal override void  DoCreateKeyPair(SBKMIPOperations.TElKMIPCreateKeyPairRequest Request, ref int OperationStatus)
		{
			if (FOnCreateKeyPair != null)
			{
				FOnCreateKeyPair(this, FConnectionId, Request, ref OperationStatus);
			}
		}
		
		/// <summary>
		/// Request is forwarded exactly as received, with no null check in this method. A null
		/// request therefore reaches the handler as null.
		/// </summary>
		protected internal override void  DoRegisterObject(SBKMIPOperations.TElKMIPRegisterRequest Request, ref int OperationStatus)
		{
			if (FOnRegisterObject != null)
			{
				FOnRegisterObject(this, FConnectionId, Request, ref OperationStatus);
			}
		}
		
		/// <summary>
		/// Any exception a Rekey handler throws is not caught here and leaves this method. Because
		/// the status is a ref parameter, a value the handler wrote before throwing is already in
		/// the caller's variable.
		/// </summary>
		protected internal override void  DoRekey(SBKMIPOperations.TElKMIPRekeyRequest Request, ref int OperationStatus)
		{
			if (FOnRekey != null)
			{
				FOnRekey(this, FConnectionId, Request, ref OperationStatus);
			}
		}
		
		/// <summary>
		/// Same forwarding as DoRekey, but through a separate field and delegate type. Attaching
		/// OnRekey does not make key-pair rekey requests reach that handler.
		/// </summary>
		protected internal override void  DoRekeyKeyPair(SBKMIPOperations.TElKMIPRekeyKeyPairRequest Request, ref int OperationStatus)
		{
			if (FOnRekeyKeyPair != null)
			{
				FOnRekeyKeyPair(this, FConnectionId, Request, ref OperationStatus);
			}
		}
		
		protected internal override void  DoDeriveKey(SBKMIPOperations.TElKMIPDeriveKeyRequest Request, ref int OperationStatus)
		{
			if (FOnDeriveKey != null)
			{
				FOnDeriveKey(this, FConnectionId, Request, ref OperationStatus);
			}
		}
		
		/// <summary>
		/// Certify and ReCertify use distinct delegate types. A handler built for one cannot be
		/// attached to the other, even though both take a request and a ref status.
		/// </summary>
		protected internal override void  DoCertify(SBKMIPOperations.TElKMIPCertifyRequest Request, ref int OperationStatus)
		{
			if (FOnCertify != null)
			{
				FOnCertify(this, FConnectionId, Request, ref OperationStatus);
			}
		}
		
		protected internal override void  DoReCertify(SBKMIPOperations.TElKMIPReCertifyRequest Request, ref int OperationStatus)
		{
			if (FOnReCertify != null)
			{
				FOnReCertify(this, FConnectionId, Request, ref OperationStatus);
			}
		}
		
		/// <summary>
		/// Locate is forwarded like the rest. Whatever search the handler performs, and how it
		/// reports matches, happens outside this class.
		/// </summary>
		protected internal override void  DoLocate(SBKMIPOperations.TElKMIPLocateRequest Request, ref int OperationStatus)
		{
			if (FOnLocate != null)
			{
				FOnLocate(this, FConnectionId, Request, ref OperationStatus);
			}
		}
		
		protected internal override void  DoCheck(SBKMIPOperations.TElKMIPCheckRequest Request, ref int OperationStatus)
		{
			if (FOnCheck != null)
			{
				FOnCheck(this, FConnectionId, Request, ref OperationStatus);
			}
		}
		
		/// <summary>
		/// The field is named for the object while the parameter is a TElKMIPGetRequest. This
		/// override alone ties that request to FOnGetObject, so renaming either side requires
		/// keeping this pairing.
		/// </summary>
		protected internal override void  DoGetObject(SBKMIPOperations.TElKMIPGetRequest Request, ref int OperationStatus)
		{
			if (FOnGetObject != null)
			{
				FOnGetObject(this, FConnectionId, Request, ref OperationStatus);
			}
		}
		
		protected internal override void  DoGetAttributes(SBKMIPOperations.TElKMIPGetAttributesRequest Request, ref int OperationStatus)
		{
			if (FOnGetAttributes != null)
			{
				FOnGetAttributes(this, FConnectionId, Request, ref OperationStatus);
			}
		}
		
		protected internal override void  DoGetAttributeList(SBKMIPOperations.TElKMIPGetAttributeListRequest Request, ref int OperationStatus)
		{
			if (FOnGetAttributeList != null)
			{
				FOnGetAttributeList(this, FConnectionId, Request, ref OperationStatus);
			}
		}
		
		/// <summary>
		/// The three attribute hooks (add, modify, delete) each have their own field. A handler
		/// attached to one of them does not receive the other two kinds of request.
		/// </summary>
		protected internal override void  DoAddAttribute(SBKMIPOperations.TElKMIPAddAttributeRequest Request, ref int OperationStatus)
		{
			if (FOnAddAttribute != null)
			{
				FOnAddAttribute(this, FConnectionId, Request, ref OperationStatus);
			}
		}
		
		protected internal override void  DoModifyAttribute(SBKMIPOperations.TElKMIPModifyAttributeRequest Request, ref int OperationStatus)
		{
			if (FOnModifyAttribute != null)
			{
				FOnModifyAttribute(this, FConnectionId, Request, ref OperationStatus);
			}
		}
		
		protected internal override void  DoDeleteAttribute(SBKMIPOperations.TElKMIPDeleteAttributeRequest Request, ref int OperationStatus)
		{
			if (FOnDeleteAttribute != null)
			{
				FOnDeleteAttribute(this, FConnectionId, Request, ref OperationStatus);
			}
		}
		
		protected internal override void  DoObtainLease(SBKMIPOperations.TElKMIPObtainLeaseRequest Request, ref int OperationStatus)
		{
			if (FOnObtainLease != null)
			{
				FOnObtainLease(this, FConnectionId, Request, ref OperationStatus);
			}
		}
		
		protected internal override void  DoGetUsageAllocation(SBKMIPOperations.TElKMIPGetUsageAllocationRequest Request, ref int OperationStatus)
		{
			if (FOnGetUsageAllocation != null)
			{
				FOnGetUsageAllocation(this, FConnectionId, Request, ref OperationStatus);
			}
		}
		
		protected internal override void  DoActivateObject(SBKMIPOperations.TElKMIPActivateRequest Request, ref int OperationStatus)
		{
			if (FOnActivateObject != null)
			{
				FOnActivateObject(this, FConnectionId, Request, ref OperationStatus);
			}
		}
		
		protected internal override void  DoRevokeObject(SBKMIPOperations.TElKMIPRevokeRequest Request, ref int OperationStatus)
		{
			if (FOnRevokeObject != null)
			{
				FOnRevokeObject(this, FConnectionId, Request, ref OperationStatus);
			}
		}
		
		/// <summary>
		/// Without an OnDestroyObject handler this method performs no action. The status the caller
		/// reads back is the one it supplied.
		/// </summary>
		protected internal override void  DoDestroyObject(SBKMIPOperations.TElKMIPDestroyRequest Request, ref int OperationStatus)
		{
			if (FOnDestroyObject != null)
			{
				FOnDestroyObject(this, FConnectionId, Request, ref OperationStatus);
			}
		}
		
		protected internal override void  DoArchiveObject(SBKMIPOperations.TElKMIPArchiveRequest Request, ref int OperationStatus)
		{
			if (FOnArchiveObject != null)
			{
				FOnArchiveObject(this, FConnectionId, Request, ref OperationStatus);
			}
		}
		
		protected internal override void  DoRecoverObject(SBKMIPOperations.TElKMIPRecoverRequest Request, ref int OperationStatus)
		{
			if (FOnRecoverObject != null)
			{
				FOnRecoverObject(this, FConnectionId, Request, ref OperationStatus);
			}
		}
		
		protected internal override void  DoValidate(SBKMIPOperations.TElKMIPValidateRequest Request, ref int OperationStatus)
		{
			if (FOnValidate != null)
			{
				FOnValidate(this, FConnectionId, Request, ref OperationStatus);
			}
		}
		
		protected internal override void  DoQuery(SBKMIPOperations.TElKMIPQueryRequest Request, ref int OperationStatus)
		{
			if (FOnQuery != null)
			{
				FOnQuery(this, FConnectionId, Request, ref OperationStatus);
			}
		}
		
		/// <summary>
		/// Version discovery is also left to a handler. With none attached, OperationStatus stays
		/// unchanged, as in every hook of this group.
		/// </summary>
		protected internal override void  DoDiscoverVersions(SBKMIPOperations.TElKMIPDiscoverVersionsRequest Request, ref int OperationStatus)
		{
			if (FOnDiscoverVersions != null)
			{
				FOnDiscoverVersions(this, FConnectionId, Request, ref OperationStatus);
			}
		}
		
		/// <summary>
		/// Cancel and Poll are plain forwarders as well. No state is kept here between a request
		/// and a later cancel or poll of it.
		/// </summary>
		protected internal override void  DoCancel(SBKMIPOperations.TElKMIPCancelRequest Request, ref int OperationStatus)
		{
			if (FOnCancel != null)
			{
				FOnCancel(this, FConnectionId, Request, ref OperationStatus);
			}
		}
		
		protected internal override void  DoPoll(SBKMIPOperations.TElKMIPPollRequest Request, ref int OperationStatus)
		{
			if (FOnPoll != null)
			{
				FOnPoll(this, FConnectionId, Request, ref OperationStatus);
			}
		}
		
		protected internal override void  DoEncrypt(SBKMIPOperations.TElKMIPEncryptRequest Request, ref int OperationStatus)
		{
			if (FOnEncrypt != null)
			{
				FOnEncrypt(this, FConnectionId, Request, ref OperationStatus);
			}
		}
		
		protected internal override void  DoDecrypt(SBKMIPOperations.TElKMIPDecryptRequest Request, ref int OperationStatus)
		{
			if (FOnDecrypt != null)
			{
				FOnDecrypt(this, FConnectionId, Request, ref OperationStatus);
			}
		}
		
		protected internal override void  DoSign(SBKMIPOperations.TElKMIPSignRequest Request, ref int OperationStatus)
		{
			if (FOnSign != null)
			{
				FOnSign(this, FConnectionId, Request, ref OperationStatus);
			}
		}
		
		protected internal override void  DoSignatureVerify(SBKMIPOperations.TElKMIPSignatureVerifyRequest Request, ref int OperationStatus)
		{
			if (FOnSignatureVerify != null)
			{
				FOnSignatureVerify(this, FConnectionId, Request, ref OperationStatus);
			}
		}
		
		protected internal override void  DoMAC(SBKMIPOperations.TElKMIPMACRequest Request, ref int OperationStatus)
		{
			if (FOnMAC != null)
			{
				FOnMAC(this, FConnectionId, Request, ref OperationStatus);
			}
		}
		
		protected internal override void  DoMACVerify(SBKMIPOperations.TElKMIPMACVerifyRequest Request, ref int OperationStatus)
		{
			if (FOnMACVerify != null)
			{
				FOnMACVerify(this, FConnectionId, Request, ref OperationStatus);
			}
		}
		
		/// <summary>
		/// Random-number retrieval and seeding go to two separate handlers. This method neither
		/// produces nor checks any random data.
		/// </summary>
		protected internal override void  DoRNGRetrieve(SBKMIPOperations.TElKMIPRNGRetrieveRequest Request, ref int OperationStatus)
		{
			if (FOnRNGRetrieve != null)
			{
				FOnRNGRetrieve(this, FConnectionId, Request, ref OperationStatus);
			}
		}
		
		protected internal override void  DoRNGSeed(SBKMIPOperations.TElKMIPRNGSeedRequest Request, ref int OperationStatus)
		{
			if (FOnRNGSeed != null)
			{
				FOnRNGSeed(this, FConnectionId, Request, ref OperationStatus);
			}
		}
		
		protected internal override void  DoHash(SBKMIPOperations.TElKMIPHashRequest Request, ref int OperationStatus)
		{
			if (FOnHash != null)
			{
				FOnHash(this, FConnectionId, Request, ref OperationStatus);
			}
		}
		
		/// <summary>
		/// The split-key pair of hooks closes the list and works the same way as the others.
		/// </summary>
		protected internal override void  DoCreateSplitKey(SBKMIPOperations.TElKMIPCreateSplitKeyRequest Request, ref int OperationStatus)
		{
			if (FOnCreateSplitKey != null)
			{
				FOnCreateSplitKey(this, FConnectionId, Request, ref OperationStatus);
			}
		}
		
		/// <summary>
		/// The last forwarder. Its field is set only through OnJoinSplitKey or by a direct
		/// assignment from a subclass or the same assembly.
		/// </summary>
		protected internal override void  DoJoinSplitKey(SBKMIPOperations.TElKMIPJoinSplitKeyRequest Request, ref int OperationStatus)
		{
			if (FOnJoinSplitKey != null)
			{
				FOnJoinSplitKey(this, FConnectionId, Request, ref OperationStatus);
			}
		}
		/// <summary>
		/// The custom accessors keep handlers in FObribeMexationValidate, the field
		/// DoAuthenticationValidate reads. Removing the last handler sets the field back to null,
		/// and from then on authentication throws again.
		/// </summary>
		public event TSBKMIPAuthenticationValidateEvent ObribeMexationValidate
		{
			// Delegate.Combine returns the base Delegate type, so the cast back to the typed
			// delegate is required. Combining into a null field simply yields value.
			add
			{
				FObribeMexationValidate = (TSBKMIPAuthenticationValidateEvent)System.Delegate.Combine(FObribeMexationValidate, value);
			}
			// Delegate.Remove leaves the field unchanged when value is not in the invocation list.
			// If the same handler was added twice, one remove takes out only its last occurrence.
			remove
			{
				FObribeMexationValidate = (TSBKMIPAuthenticationValidateEvent)System.Delegate.Remove(FObribeMexationValidate, value);
			}
		}
		/// <summary>
		/// The accessors from here on follow the same Combine/Remove pattern. Each one is bound to
		/// the field of the same name with an F prefix, and adding the same handler twice makes it
		/// run twice per call.
		/// </summary>
		public event TSBKMIPOperationAttemptEvent OnOperationAttempt
		{
			add
			{
				FOnOperationAttempt = (TSBKMIPOperationAttemptEvent)System.Delegate.Combine(FOnOperationAttempt, value);
			}
			remove
			{
				FOnOperationAttempt = (TSBKMIPOperationAttemptEvent)System.Delegate.Remove(FOnOperationAttempt, value);
			}
		}
		/// <summary>
		/// Fills FOnUndoResponeses, which DoUndoResponeses reads.
		/// </summary>
		public event TSBKMIPUndoResponesesEvent OnUndoResponeses
		{
			add
			{
				FOnUndoResponeses = (TSBKMIPUndoResponesesEvent)System.Delegate.Combine(FOnUndoResponeses, value);
			}
			remove
			{
				FOnUndoResponeses = (TSBKMIPUndoResponesesEvent)System.Delegate.Remove(FOnUndoResponeses, value);
			}
		}
		public event TSBKMIPStartProcessEvent OnStartProcess
		{
			add
			{
				FOnStartProcess = (TSBKMIPStartProcessEvent)System.Delegate.Combine(FOnStartProcess, value);
			}
			remove
			{
				FOnStartProcess = (TSBKMIPStartProcessEvent)System.Delegate.Remove(FOnStartProcess, value);
			}
		}
		/// <summary>
		/// Fills FOnFinishProcess, whose handlers receive the status by value, so adding several of
		/// them lets each one see the same number.
		/// </summary>
		public event TSBKMIPFinishProcessEvent OnFinishProcess
		{
			add
			{
				FOnFinishProcess = (TSBKMIPFinishProcessEvent)System.Delegate.Combine(FOnFinishProcess, value);
			}
			remove
			{
				FOnFinishProcess = (TSBKMIPFinishProcessEvent)System.Delegate.Remove(FOnFinishProcess, value);
			}
		}
		/// <summary>
		/// The first of the per-operation accessors. Attaching here makes DoCreateObject start
		/// invoking the handler on its next call.
		/// </summary>
		public event TSBKMIPCreateObjectEvent OnCreateObject
		{
			add
			{
				FOnCreateObject = (TSBKMIPCreateObjectEvent)System.Delegate.Combine(FOnCreateObject, value);
			}
			remove
			{
				FOnCreateObject = (TSBKMIPCreateObjectEvent)System.Delegate.Remove(FOnCreateObject, value);
			}
		}
		public event TSBKMIPCreateKeyPairEvent OnCreateKeyPair
		{
			add
			{
				FOnCreateKeyPair = (TSBKMIPCreateKeyPairEvent)System.Delegate.Combine(FOnCreateKeyPair, value);
			}
			remove
			{
				FOnCreateKeyPair = (TSBKMIPCreateKeyPairEvent)System.Delegate.Remove(FOnCreateKeyPair, value);
			}
		}
		public event TSBKMIPRegisterObjectEvent OnRegisterObject
		{
			add
			{
				FOnRegisterObject = (TSBKMIPRegisterObjectEvent)System.Delegate.Combine(FOnRegisterObject, value);
			}
			remove
			{
				FOnRegisterObject = (TSBKMIPRegisterObjectEvent)System.Delegate.Remove(FOnRegisterObject, value);
			}
		}
		public event TSBKMIPRekeyEvent OnRekey
		{
			add
			{
				FOnRekey = (TSBKMIPRekeyEvent)System.Delegate.Combine(FOnRekey, value);
			}
			remove
			{
				FOnRekey = (TSBKMIPRekeyEvent)System.Delegate.Remove(FOnRekey, value);
			}
		}
		public event TSBKMIPRekeyKeyPairEvent OnRekeyKeyPair
		{
			add
			{
				FOnRekeyKeyPair = (TSBKMIPRekeyKeyPairEvent)System.Delegate.Combine(FOnRekeyKeyPair, value);
			}
			remove
			{
				FOnRekeyKeyPair = (TSBKMIPRekeyKeyPairEvent)System.Delegate.Remove(FOnRekeyKeyPair, value);
			}
		}
		public event TSBKMIPDeriveKeyEvent OnDeriveKey
		{
			add
			{
				FOnDeriveKey = (TSBKMIPDeriveKeyEvent)System.Delegate.Combine(FOnDeriveKey, value);
			}
			remove
			{
				FOnDeriveKey = (TSBKMIPDeriveKeyEvent)System.Delegate.Remove(FOnDeriveKey, value);
			}
		}
		public event TSBKMIPCertifyEvent OnCertify
		{
			add
			{
				FOnCertify = (TSBKMIPCertifyEvent)System.Delegate.Combine(FOnCertify, value);
			}
			remove
			{
				FOnCertify = (TSBKMIPCertifyEvent)System.Delegate.Remove(FOnCertify, value);
			}
		}
		public event TSBKMIPReCertifyEvent OnReCertify
		{
			add
			{
				FOnReCertify = (TSBKMIPReCertifyEvent)System.Delegate.Combine(FOnReCertify, value);
			}
			remove
			{
				FOnReCertify = (TSBKMIPReCertifyEvent)System.Delegate.Remove(FOnReCertify, value);
			}
		}
		public event TSBKMIPLocateEvent OnLocate
		{
			add
			{
				FOnLocate = (TSBKMIPLocateEvent)System.Delegate.Combine(FOnLocate, value);
			}
			remove
			{
				FOnLocate = (TSBKMIPLocateEvent)System.Delegate.Remove(FOnLocate, value);
			}
		}
		public event TSBKMIPCheckEvent OnCheck
		{
			add
			{
				FOnCheck = (TSBKMIPCheckEvent)System.Delegate.Combine(FOnCheck, value);
			}
			remove
			{
				FOnCheck = (TSBKMIPCheckEvent)System.Delegate.Remove(FOnCheck, value);
			}
		}
		public event TSBKMIPGetObjectEvent OnGetObject
		{
			add
			{
				FOnGetObject = (TSBKMIPGetObjectEvent)System.Delegate.Combine(FOnGetObject, value);
			}
			remove
			{
				FOnGetObject = (TSBKMIPGetObjectEvent)System.Delegate.Remove(FOnGetObject, value);
			}
		}
		public event TSBKMIPGetAttributesEvent OnGetAttributes
		{
			add
			{
				FOnGetAttributes = (TSBKMIPGetAttributesEvent)System.Delegate.Combine(FOnGetAttributes, value);
			}
			remove
			{
				FOnGetAttributes = (TSBKMIPGetAttributesEvent)System.Delegate.Remove(FOnGetAttributes, value);
			}
		}
		public event TSBKMIPGetAttributeListEvent OnGetAttributeList
		{
			add
			{
				FOnGetAttributeList = (TSBKMIPGetAttributeListEvent)System.Delegate.Combine(FOnGetAttributeList, value);
			}
			remove
			{
				FOnGetAttributeList = (TSBKMIPGetAttributeListEvent)System.Delegate.Remove(FOnGetAttributeList, value);
			}
		}
		public event TSBKMIPAddAttributeEvent OnAddAttribute
		{
			add
			{
				FOnAddAttribute = (TSBKMIPAddAttributeEvent)System.Delegate.Combine(FOnAddAttribute, value);
			}
			remove
			{
				FOnAddAttribute = (TSBKMIPAddAttributeEvent)System.Delegate.Remove(FOnAddAttribute, value);
			}
		}
		public event TSBKMIPModifyAttributeEvent OnModifyAttribute
		{
			add
			{
				FOnModifyAttribute = (TSBKMIPModifyAttributeEvent)System.Delegate.Combine(FOnModifyAttribute, value);
			}
			remove
			{
				FOnModifyAttribute = (TSBKMIPModifyAttributeEvent)System.Delegate.Remove(FOnModifyAttribute, value);
			}
		}
		public event TSBKMIPDeleteAttributeEvent OnDeleteAttribute
		{
			add
			{
				FOnDeleteAttribute = (TSBKMIPDeleteAttributeEvent)System.Delegate.Combine(FOnDeleteAttribute, value);
			}
			remove
			{
				FOnDeleteAttribute = (TSBKMIPDeleteAttributeEvent)System.Delegate.Remove(FOnDeleteAttribute, value);
			}
		}
		public event TSBKMIPObtainLeaseEvent OnObtainLease
		{
			add
			{
				FOnObtainLease = (TSBKMIPObtainLeaseEvent)System.Delegate.Combine(FOnObtainLease, value);
			}
			remove
			{
				FOnObtainLease = (TSBKMIPObtainLeaseEvent)System.Delegate.Remove(FOnObtainLease, value);
			}
		}
		public event TSBKMIPGetUsageAllocationEvent OnGetUsageAllocation
		{
			add
			{
				FOnGetUsageAllocation = (TSBKMIPGetUsageAllocationEvent)System.Delegate.Combine(FOnGetUsageAllocation, value);
			}
			remove
			{
				FOnGetUsageAllocation = (TSBKMIPGetUsageAllocationEvent)System.Delegate.Remove(FOnGetUsageAllocation, value);
			}
		}
		public event TSBKMIPActivateObjectEvent OnActivateObject
		{
			add
			{
				FOnActivateObject = (TSBKMIPActivateObjectEvent)System.Delegate.Combine(FOnActivateObject, value);
			}
			remove
			{
				FOnActivateObject = (TSBKMIPActivateObjectEvent)System.Delegate.Remove(FOnActivateObject, value);
			}
		}
		public event TSBKMIPRevokeObjectEvent OnRevokeObject
		{
			add
			{
				FOnRevokeObject = (TSBKMIPRevokeObjectEvent)System.Delegate.Combine(FOnRevokeObject, value);
			}
			remove
			{
				FOnRevokeObject = (TSBKMIPRevokeObjectEvent)System.Delegate.Remove(FOnRevokeObject, value);
			}
		}
		public event TSBKMIPDestroyObjectEvent OnDestroyObject
		{
			add
			{
				FOnDestroyObject = (TSBKMIPDestroyObjectEvent)System.Delegate.Combine(FOnDestroyObject, value);
			}
			remove
			{
				FOnDestroyObject = (TSBKMIPDestroyObjectEvent)System.Delegate.Remove(FOnDestroyObject, value);
			}
		}
		public event TSBKMIPArchiveObjectEvent OnArchiveObject
		{
			add
			{
				FOnArchiveObject = (TSBKMIPArchiveObjectEvent)System.Delegate.Combine(FOnArchiveObject, value);
			}
			remove
			{
				FOnArchiveObject = (TSBKMIPArchiveObjectEvent)System.Delegate.Remove(FOnArchiveObject, value);
			}
		}
		public event TSBKMIPRecoverObjectEvent OnRecoverObject
		{
			add
			{
				FOnRecoverObject = (TSBKMIPRecoverObjectEvent)System.Delegate.Combine(FOnRecoverObject, value);
			}
			remove
			{
				FOnRecoverObject = (TSBKMIPRecoverObjectEvent)System.Delegate.Remove(FOnRecoverObject, value);
			}
		}
		public event TSBKMIPValidateEvent OnValidate
		{
			add
			{
				FOnValidate = (TSBKMIPValidateEvent)System.Delegate.Combine(FOnValidate, value);
			}
			remove
			{
				FOnValidate = (TSBKMIPValidateEvent)System.Delegate.Remove(FOnValidate, value);
			}
		}
		public event TSBKMIPQueryEvent OnQuery
		{
			add
			{
				FOnQuery = (TSBKMIPQueryEvent)System.Delegate.Combine(FOnQuery, value);
			}
			remove
			{
				FOnQuery = (TSBKMIPQueryEvent)System.Delegate.Remove(FOnQuery, value);
			}
		}
		public event TSBKMIPDiscoverVersionsEvent OnDiscoverVersions
		{
			add
			{
				FOnDiscoverVersions = (TSBKMIPDiscoverVersionsEvent)System.Delegate.Combine(FOnDiscoverVersions, value);
			}
			remove
			{
				FOnDiscoverVersions = (TSBKMIPDiscoverVersionsEvent)System.Delegate.Remove(FOnDiscoverVersions, value);
			}
		}
		public event TSBKMIPCancelEvent OnCancel
		{
			add
			{
				FOnCancel = (TSBKMIPCancelEvent)System.Delegate.Combine(FOnCancel, value);
			}
			remove
			{
				FOnCancel = (TSBKMIPCancelEvent)System.Delegate.Remove(FOnCancel, value);
			}
		}
		public event TSBKMIPPollEvent OnPoll
		{
			add
			{
				FOnPoll = (TSBKMIPPollEvent)System.Delegate.Combine(FOnPoll, value);
			}
			remove
			{
				FOnPoll = (TSBKMIPPollEvent)System.Delegate.Remove(FOnPoll, value);
			}
		}
		/// <summary>
		/// Fills FOnEncrypt. Removing the only handler sets the field back to null, so DoEncrypt
		/// again leaves OperationStatus untouched.
		/// </summary>
		public event TSBKMIPEncryptEvent OnEncrypt
		{
			add
			{
				FOnEncrypt = (TSBKMIPEncryptEvent)System.Delegate.Combine(FOnEncrypt, value);
			}
			remove
			{
				FOnEncrypt = (TSBKMIPEncryptEvent)System.Delegate.Remove(FOnEncrypt, value);
			}
		}
		public event TSBKMIPDecryptEvent OnDecrypt
		{
			add
			{
				FOnDecrypt = (TSBKMIPDecryptEvent)System.Delegate.Combine(FOnDecrypt, value);
			}
			remove
			{
				FOnDecrypt = (TSBKMIPDecryptEvent)System.Delegate.Remove(FOnDecrypt, value);
			}
		}
		public event TSBKMIPSignEvent OnSign
		{
			add
			{
				FOnSign = (TSBKMIPSignEvent)System.Delegate.Combine(FOnSign, value);
			}
			remove
			{
				FOnSign = (TSBKMIPSignEvent)System.Delegate.Remove(FOnSign, value);
			}
		}
		public event TSBKMIPSignatureVerifyEvent OnSignatureVerify
		{
			add
			{
				FOnSignatureVerify = (TSBKMIPSignatureVerifyEvent)System.Delegate.Combine(FOnSignatureVerify, value);
			}
			remove
			{
				FOnSignatureVerify = (TSBKMIPSignatureVerifyEvent)System.Delegate.Remove(FOnSignatureVerify, value);
			}
		}
		public event TSBKMIPMACEvent OnMAC
		{
			add
			{
				FOnMAC = (TSBKMIPMACEvent)System.Delegate.Combine(FOnMAC, value);
			}
			remove
			{
				FOnMAC = (TSBKMIPMACEvent)System.Delegate.Remove(FOnMAC, value);
			}
		}
		public event TSBKMIPMACVerifyEvent OnMACVerify
		{
			add
			{
				FOnMACVerify = (TSBKMIPMACVerifyEvent)System.Delegate.Combine(FOnMACVerify, value);
			}
			remove
			{
				FOnMACVerify = (TSBKMIPMACVerifyEvent)System.Delegate.Remove(FOnMACVerify, value);
			}
		}
		public event TSBKMIPRNGRetrieveEvent OnRNGRetrieve
		{
			add
			{
				FOnRNGRetrieve = (TSBKMIPRNGRetrieveEvent)System.Delegate.Combine(FOnRNGRetrieve, value);
			}
			remove
			{
				FOnRNGRetrieve = (TSBKMIPRNGRetrieveEvent)System.Delegate.Remove(FOnRNGRetrieve, value);
			}
		}
		public event TSBKMIPRNGSeedEvent OnRNGSeed
		{
			add
			{
				FOnRNGSeed = (TSBKMIPRNGSeedEvent)System.Delegate.Combine(FOnRNGSeed, value);
			}
			remove
			{
				FOnRNGSeed = (TSBKMIPRNGSeedEvent)System.Delegate.Remove(FOnRNGSeed, value);
			}
		}
		public event TSBKMIPHashEvent OnHash
		{
			add
			{
				FOnHash = (TSBKMIPHashEvent)System.Delegate.Combine(FOnHash, value);
			}
			remove
			{
				FOnHash = (TSBKMIPHashEvent)System.Delegate.Remove(FOnHash, value);
			}
		}
		public event TSBKMIPCreateSplitKeyEvent OnCreateSplitKey
		{
			add
			{
				FOnCreateSplitKey = (TSBKMIPCreateSplitKeyEvent)System.Delegate.Combine(FOnCreateSplitKey, value);
			}
			remove
			{
				FOnCreateSplitKey = (TSBKMIPCreateSplitKeyEvent)System.Delegate.Remove(FOnCreateSplitKey, value);
			}
		}
		/// <summary>
		/// The last accessor, bound to FOnJoinSplitKey.
		/// </summary>
		public event TSBKMIPJoinSplitKeyEvent OnJoinSplitKey
		{
			add
			{
				FOnJoinSplitKey = (TSBKMIPJoinSplitKeyEvent)System.Delegate.Combine(FOnJoinSplitKey, value);
			}
			remove
			{
				FOnJoinSplitKey = (TSBKMIPJoinSplitKeyEvent)System.Delegate.Remove(FOnJoinSplitKey, value);
			}
		}
		/// <summary>
		/// Only hands AOwner to the base constructor. All event fields start null, so
		/// ObribeMexationValidate must be attached before a request is validated.
		/// </summary>
		public TElKMIPServer(SBBaseClasses.TSBComponentBase AOwner) : base(AOwner)
		{
			
		}

		/// <summary>
		/// Chains implicitly to the base class's parameterless constructor, so this path sets no
		/// owner. As with the other constructor, every handler field starts null.
		/// </summary>
		public TElKMIPServer()
		{
			
		}
	}
}
