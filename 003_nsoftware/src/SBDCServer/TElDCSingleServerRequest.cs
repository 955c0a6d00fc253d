/*
 * Builds the server-side view of one incoming request from either a node tree or an existing async
 * state, then filters that state down to messages that passed signature checks. Both BeginProcess
 * overloads set FInState and its ownership flag and then call PreprocessState, which asks the
 * owner's OnSignatureFound event which signature messages to accept and hands each accepted one to
 * ValidateSignature. ValidateSignature finds a handler, hashes the canonical encoding of the
 * messages the signature targets and appends them to FInStateTrusted once the handler accepts.
 * Afterwards, parameters and operation-request settings are read only from FInStateTrusted into
 * FParameters, FSigningCertInfo and FRequestedCertificates, which the read-only properties expose.
 */
using System;
using SBCryptoProv;
using SBDCEnc;
using SBDC; using TSBDCOperation = Messaging.TSBDCOperation; using TSBDCRequestedCertificatesOption = Messaging.TSBDCRequestedCertificatesOption;
using SBDCServer;
using SBDumper;
using SBStrUtils;
using SBRDN;
using SBUtils;
using SBConstants;
using SBX509;
using SBHashFunction;
using SBBufferUtils;
using System.IO;
using SBStreams;
using SBCustomCertStorage;
using SBDCCanonEnc;
using SBLists;
using SBBaseClasses;
using static SBDumper.__Global;
using static SBStrUtils.__Global;
using static SBUtils.__Global;
using static SBBufferUtils.__Global;
using static SBConstants.__Global;
using static SBBaseClasses.__Global;
using static SBDCCanonEnc.__Global;
using static SBStreams.__Global;

namespace SBDCServer
{
	/// <summary>
	/// One instance handles one request: call a BeginProcess overload once, then read Parameters,
	/// RequestedCertificates and SigningCertInfo. The owner passed to the constructor supplies
	/// signature handlers, events and security parameters, and it must be non-null before
	/// processing.
	/// </summary>
	public class TElDCSingleServerRequest : TSBDisposableBase
	{
		// current input state
		protected internal TElDCAsyncState FInState;
		// currently active parameters
		protected internal TElRelativeDistinguishedName FParameters;
		// owns input state flag
		protected internal bool FOwnsState;
		// trusted state
		protected internal TElDCAsyncState FInStateTrusted;
		// requested certificate parameters
		protected internal TSBDCRequestedCertificatesOption FRequestedCertificates;
		// signing certificate parameters
		protected internal TElRelativeDistinguishedName FSigningCertInfo;
		// owner
		protected internal TElDCStandardServer FOwner;
		
		//methods - protected
		protected internal void BeginProcess(TElDCNode Root)
		{
			if ((Dumper() != null) && (Dumper().Level != TSBDumperDetailLevel.ddlNone))
			{
				if (Root != null)
				{
					Dumper().WriteString(
						TSBDumperDetailLevel.ddlDebug, 
						InternalObjectID, 
						"DC", 
						"SBDCServer", 
						"TElDCSingleServerRequest", 
						"BeginProcess", 
						"Root Name: " + (Root.Name));
					Dumper().WriteString(
						TSBDumperDetailLevel.ddlDebug, 
						InternalObjectID, 
						"DC", 
						"SBDCServer", 
						"TElDCSingleServerRequest", 
						"BeginProcess", 
						"Root Value: " + (Root.Value));
					Dumper().WriteString(
						TSBDumperDetailLevel.ddlDebug, 
						InternalObjectID, 
						"DC", 
						"SBDCServer", 
						"TElDCSingleServerRequest", 
						"BeginProcess", 
						"Root NodeCount: " + (string)IntToStr(Root.NodeCount));
				}
			}
			// The state is created here and owned by this object, so Destroy frees it; if loading
			// fails it is freed at once and the exception is rethrown, leaving FInState null.
			FInState = new TElDCAsyncState();
			try
			{
				FInState.LoadFromNode(Root);
				FOwnsState = true;
			}
			catch(System.Exception)
			{
				object tempObject;
				tempObject = FInState;
				FreeAndNil(ref tempObject);
				FInState = (TElDCAsyncState) tempObject;
				throw;
			}
			// Runs only after a successful load, so PreprocessState always sees a non-null
			// FInState on this path.
			PreprocessState();
		}
		
		protected internal void BeginProcess(TElDCAsyncState State, bool CloneState)
		{
			if ((Dumper() != null) && (Dumper().Level != TSBDumperDetailLevel.ddlNone))
			{
				if (State != null)
				{
					Dumper().WriteString(
						TSBDumperDetailLevel.ddlDebug, 
						InternalObjectID, 
						"DC", 
						"SBDCServer", 
						"TElDCSingleServerRequest", 
						"BeginProcess", 
						"State StateType: " + (State.StateType));
					Dumper().WriteString(
						TSBDumperDetailLevel.ddlTrace, 
						InternalObjectID, 
						"DC", 
						"SBDCServer", 
						"TElDCSingleServerRequest", 
						"BeginProcess", 
						"State UserData:");
					Dumper().WriteBinary(
						TSBDumperDetailLevel.ddlTrace, 
						InternalObjectID, 
						"DC", 
						"SBDCServer", 
						"TElDCSingleServerRequest", 
						"BeginProcess", 
						State.UserData, 
						0, 
						(State.UserData != null) ? ((System.Array)State.UserData).Length : 0);
					Dumper().WriteString(
						TSBDumperDetailLevel.ddlDebug, 
						InternalObjectID, 
						"DC", 
						"SBDCServer", 
						"TElDCSingleServerRequest", 
						"BeginProcess", 
						"State Generator: " + (State.Generator));
				}
				Dumper().WriteString(
					TSBDumperDetailLevel.ddlDebug, 
					InternalObjectID, 
					"DC", 
					"SBDCServer", 
					"TElDCSingleServerRequest", 
					"BeginProcess", 
					"CloneState: " + (string)SBBoolToStr(CloneState));
			}
			// With CloneState the request owns a private copy; otherwise it borrows the caller's
			// state, which must then stay alive as long as this request, because Destroy will not
			// free it.
			if (CloneState)
			{
				FInState = new TElDCAsyncState();
				try
				{
					FInState = State.Clone();
					FOwnsState = true;
				}
				catch(System.Exception)
				{
					object tempObject;
					tempObject = FInState;
					FreeAndNil(ref tempObject);
					FInState = (TElDCAsyncState) tempObject;
					throw;
				}
			}
			else
			{
				FInState = State;
				FOwnsState = false;
			}
			PreprocessState();
		}
		
		protected internal void PreprocessState()
		{
			int Index;
			ArrayList TrustedMessages = new ArrayList();
			try
			{
				// Verify all signatures
				if ((Dumper() != null) && (Dumper().Level != TSBDumperDetailLevel.ddlNone))
				{
					if (FInState != null)
					{
						Dumper().WriteString(
							TSBDumperDetailLevel.ddlDebug, 
							InternalObjectID, 
							"DC", 
							"SBDCServer", 
							"TElDCSingleServerRequest", 
							"BeginProcess", 
							"FInState Messages Count: " + (string)IntToStr(FInState.Messages.Count));
					}
				}
				// Every signature message is offered to the owner's OnSignatureFound event, and
				// Accepted starts as true, so with no handler attached every signature message is
				// kept for validation.
				for (Index = 0; Index <= FInState.Messages.Count - 1; Index++)
				{
					// verify signatures if any
					if (FInState.Messages[Index] is TElDCSignatureMessage)
					{
						// have a signature message here
						bool Accepted = true;
						if (FOwner.FOnSignatureFound != null)
						{
							FOwner.FOnSignatureFound(this, (FInState.Messages[Index] as TElDCSignatureMessage).SignatureType, (FInState.Messages[Index] as TElDCSignatureMessage).SignatureParams, ref Accepted);
						}
						if (Accepted)
						{
							TrustedMessages.Add(FInState.Messages[Index]);
						}
					}
				}
				// FInStateTrusted is assigned from the incoming state here, and messages are then
				// appended to it below, either by ValidateSignature or by the unsigned branch.
				FInStateTrusted.Assign(FInState, false);
				// Validate signatures
				if (TrustedMessages.Count > 0)
				{
					// Exceptions from every signature except the last are swallowed, so the
					// outcome depends on the last accepted signature. For example, with two
					// signatures where the first fails and the second validates, processing
					// continues and only the second one's targets are added.
					for (Index = 0; Index <= TrustedMessages.Count - 1; Index++)
					{
						try
						{
							ValidateSignature(TrustedMessages[Index] as TElDCSignatureMessage, FInStateTrusted);
						}
						catch(System.Exception)
						{
							if (Index == TrustedMessages.Count - 1)
							{
								throw;
							}
						}
					}
				}
				else
				{
					// This branch also runs when signature messages exist but the event rejected
					// all of them. For example, with [signature, parameters, request] and nothing
					// accepted, the request is refused when RequireSignature is set; otherwise all
					// three messages are copied over.
					if (FOwner.SecurityParameters.RequireSignature)
					{
						throw new EElDCServerError("Unsigned request received");
					}
					for (Index = 0; Index <= FInState.Messages.Count - 1; Index++)
					{
						FInStateTrusted.Messages.Add(FInState.Messages[Index], true);
					}
				}
				// extract client parameters
				for (Index = 0; Index <= FInStateTrusted.Messages.Count - 1; Index++)
				{
					// Only messages in FInStateTrusted are read, so parameters or requests not
					// covered by a validated signature are ignored when a signature was accepted.
					// Each parameters message is copied into FParameters, and for several
					// operation requests the last one decides.
					if (FInStateTrusted.Messages[Index] is TElDCParametersMessage)
					{
						(FInStateTrusted.Messages[Index] as TElDCParametersMessage).Pars.CopyTo(FParameters);
					}
					else if (FInStateTrusted.Messages[Index] is TElDCOperationRequestMessage)
					{
						ExtractKnownRequestParameters(FInStateTrusted.Messages[Index] as TElDCOperationRequestMessage);
					}
				}
			}
			finally
			{
				// TrustedMessages only references messages still held by FInState, so freeing the
				// list here does not touch the messages themselves.
				object tempObject;
				tempObject = TrustedMessages;
				FreeAndNil(ref tempObject);
				TrustedMessages = (ArrayList) tempObject;
			}
		}
		
		protected internal void ValidateSignature(TElDCSignatureMessage SigMsg, TElDCAsyncState TrustedState)
		{
			// Sentinel that stays in AlgID when no usable HashAlg parameter is found; it triggers
			// the unsupported-hash error below.
			const int UnknownAlgorithm = 32767;
			int i;
			int j;
			ArrayList FilteredMessages;
			TElHashFunction Hash;
			int AlgID;
			MemoryStream MsgStream;
			byte[] Buffer, Hashed;
			TElDCServerRequestSignatureHandler Handler = null;
			bool Found;
			TElDCSigMessageSortComparer Comparer;
			if ((Dumper() != null) && (Dumper().Level != TSBDumperDetailLevel.ddlNone))
			{
				if (SigMsg != null)
				{
					Dumper().WriteString(
						TSBDumperDetailLevel.ddlDebug, 
						InternalObjectID, 
						"DC", 
						"SBDCServer", 
						"TElDCSingleServerRequest", 
						"ValidateSignature", 
						"SigMsg SignatureType: " + (SigMsg.SignatureType));
					Dumper().WriteString(
						TSBDumperDetailLevel.ddlDebug, 
						InternalObjectID, 
						"DC", 
						"SBDCServer", 
						"TElDCSingleServerRequest", 
						"ValidateSignature", 
						"SigMsg Signature: " + (BinaryToString(SigMsg.Signature)));
					Dumper().WriteString(
						TSBDumperDetailLevel.ddlDebug, 
						InternalObjectID, 
						"DC", 
						"SBDCServer", 
						"TElDCSingleServerRequest", 
						"ValidateSignature", 
						"SigMsg SignatureParams: " + (string)IntToStr(SigMsg.SignatureParams.Count));
					for (i = 0; i <= SigMsg.SignatureParams.Count - 1; i++)
					{
						Dumper().WriteString(
							TSBDumperDetailLevel.ddlDebug, 
							InternalObjectID, 
							"DC", 
							"SBDCServer", 
							"TElDCSingleServerRequest", 
							"ValidateSignature", 
							SigMsg.SignatureParams[i]);
					}
					Dumper().WriteString(
						TSBDumperDetailLevel.ddlDebug, 
						InternalObjectID, 
						"DC", 
						"SBDCServer", 
						"TElDCSingleServerRequest", 
						"ValidateSignature", 
						"SigMsg Targets: " + (string)IntToStr(SigMsg.Targets.Count));
					for (i = 0; i <= SigMsg.Targets.Count - 1; i++)
					{
						Dumper().WriteString(
							TSBDumperDetailLevel.ddlDebug, 
							InternalObjectID, 
							"DC", 
							"SBDCServer", 
							"TElDCSingleServerRequest", 
							"ValidateSignature", 
							SigMsg.Targets[i]);
					}
				}
			}
			FilteredMessages = new ArrayList();
			try
			{
				// first of all - find a handler for the specified format
				Handler = null;
				// Registered handlers are tried in order and the first whose name equals
				// SignatureType wins; the OnSignatureHandlerNeeded event is asked only when none
				// matches.
				for (i = 0; i <= FOwner.RequestSignatureHandlerCount - 1; i++)
				{
					if (StringEquals(FOwner.get_RequestSignatureHandlers(i).GetName(), SigMsg.SignatureType))
					{
						Handler = FOwner.get_RequestSignatureHandlers(i);
						break;
					}
				}
				if ((Handler == null) && (FOwner.FOnSignatureHandlerNeeded != null))
				{
					FOwner.FOnSignatureHandlerNeeded(FOwner, SigMsg.SignatureType, SigMsg.SignatureParams, ref Handler);
				}
				if (Handler == null)
				{
					throw new EElDCServerError(String.Format("Unsupported signature format ({0})", SigMsg.SignatureType));
				}
				// retrieve respective messages
				for (i = 0; i <= SigMsg.Targets.Count - 1; i++)
				{
					Found = false;
					// Every message whose ID equals the target is added, so two messages sharing
					// an ID are both hashed. A target listed twice adds the same message twice,
					// and any target with no matching message rejects the whole signature.
					for (j = 0; j <= FInState.Messages.Count - 1; j++)
					{
						if (StringEquals(FInState.Messages[j].ID, SigMsg.Targets[i]))
						{
							FilteredMessages.Add(FInState.Messages[j]);
							Found = true;
						}
					}
					if (!Found)
					{
						throw new EElDCServerError("Bad signature target");
					}
				}
				// sort out the respective messages
				AlgID = UnknownAlgorithm;
				// Only the first HashAlg parameter is used. If its OID cannot be parsed and
				// DefaultExceptionHandler does not rethrow, AlgID stays at the sentinel and the
				// request fails as an unsupported hash.
				for (i = 0; i <= SigMsg.SignatureParams.Count - 1; i++)
				{
					if (StringEquals(SigMsg.SignatureParams.Name(i), "HashAlg"))
					{
						try
						{
							AlgID = GetAlgorithmByOID(StrToOID(SigMsg.SignatureParams.Value(i)), false);
						}
						catch(System.Exception E)
						{
							if (DefaultExceptionHandler(E, InternalObjectID)) throw;
						}
						break;
					}
				}
				if (AlgID == UnknownAlgorithm)
				{
					throw new EElDCServerError("Unsupported hash algorithm");
				}
				Comparer = new TElDCSigMessageSortComparer();
				try
				{
					// Sorting makes the hash input independent of the order of the targets in the
					// signature; the signer has to use the same order.
					FilteredMessages.Sort(Comparer);
				}
				finally
				{
					object tempObject2;
					tempObject2 = Comparer;
					FreeAndNil(ref tempObject2);
					Comparer = (TElDCSigMessageSortComparer) tempObject2;
				}
				// calculate the hash
				Hash = new TElHashFunction(AlgID, (TElCustomCryptoProvider)null);
				try
				{
					MsgStream = new MemoryStream();
					try
					{
						for (i = 0; i <= FilteredMessages.Count - 1; i++)
						{
							// The stream is reused for each message, so it is truncated first;
							// otherwise one message's bytes would leak into the next message's
							// digest input.
							MsgStream.SetLength(0);
							(FilteredMessages[i] as TElDCBaseMessage).SaveToStream(MsgStream, DCCanonEncoding(), "");
							// For each message, the UTF-8 bytes of its ID are fed in first and
							// then its canonical encoding. With sorted targets a and b the digest
							// covers ID(a), enc(a), ID(b), enc(b).
							Buffer = StrToUTF8((FilteredMessages[i] as TElDCBaseMessage).ID);
							Hash.Update(Buffer);
							// The buffer is resized to the stream's size and the stream rewound,
							// so the read below copies exactly the serialized bytes of this
							// message.
							SetLength(ref Buffer, (int)StreamSize(MsgStream));
							MsgStream.Position = 0;
							MsgStream.Read(Buffer,0, (Buffer != null) ? ((System.Array)Buffer).Length : 0);
							Hash.Update(Buffer);
						}
					}
					finally
					{
						object tempObject3;
						tempObject3 = MsgStream;
						FreeAndNil(ref tempObject3);
						MsgStream = (MemoryStream) tempObject3;
					}
					// Finish runs after the stream is freed but before the hash object is freed in
					// the outer finally.
					Hashed = Hash.Finish();
				}
				finally
				{
					object tempObject4;
					tempObject4 = Hash;
					FreeAndNil(ref tempObject4);
					Hash = (TElHashFunction) tempObject4;
				}
				// verify the signature
				Handler.ValidateSignature(SigMsg.Signature, Hashed, AlgID, SigMsg.SignatureParams);
				// place the messages into the trusted state list
				for (i = 0; i <= FilteredMessages.Count - 1; i++)
				{
					// Reached only when the handler's check returned without throwing, so a failed
					// signature never adds its targets to the state.
					TrustedState.Messages.Add(FilteredMessages[i] as TElDCBaseMessage, true);
				}
			}
			finally
			{
				object tempObject5;
				tempObject5 = FilteredMessages;
				FreeAndNil(ref tempObject5);
				FilteredMessages = (ArrayList) tempObject5;
			}
			if ((Dumper() != null) && (Dumper().Level != TSBDumperDetailLevel.ddlNone))
			{
				if (TrustedState != null)
				{
					Dumper().WriteString(
						TSBDumperDetailLevel.ddlDebug, 
						InternalObjectID, 
						"DC", 
						"SBDCServer", 
						"TElDCSingleServerRequest", 
						"BeginProcess", 
						"TrustedState StateType: " + (TrustedState.StateType));
					Dumper().WriteString(
						TSBDumperDetailLevel.ddlTrace, 
						InternalObjectID, 
						"DC", 
						"SBDCServer", 
						"TElDCSingleServerRequest", 
						"BeginProcess", 
						"TrustedState UserData:");
					Dumper().WriteBinary(
						TSBDumperDetailLevel.ddlTrace, 
						InternalObjectID, 
						"DC", 
						"SBDCServer", 
						"TElDCSingleServerRequest", 
						"BeginProcess", 
						TrustedState.UserData, 
						0, 
						(TrustedState.UserData != null) ? ((System.Array)TrustedState.UserData).Length : 0);
					Dumper().WriteString(
						TSBDumperDetailLevel.ddlDebug, 
						InternalObjectID, 
						"DC", 
						"SBDCServer", 
						"TElDCSingleServerRequest", 
						"BeginProcess", 
						"TrustedState Generator: " + (TrustedState.Generator));
				}
			}
		}
		
		protected internal void ExtractKnownRequestParameters(TElDCOperationRequestMessage Msg)
		{
			if ((Dumper() != null) && (Dumper().Level != TSBDumperDetailLevel.ddlNone))
			{
				if (Msg != null)
				{
					Dumper().WriteString(
						TSBDumperDetailLevel.ddlDebug, 
						InternalObjectID, 
						"DC", 
						"SBDCServer", 
						"TElDCSingleServerRequest", 
						"ExtractKnownRequestParameters", 
						"Msg Operation: " + (string)IntToStr((int)Msg.Operation));
					Dumper().WriteString(
						TSBDumperDetailLevel.ddlDebug, 
						InternalObjectID, 
						"DC", 
						"SBDCServer", 
						"TElDCSingleServerRequest", 
						"ExtractKnownRequestParameters", 
						"Msg OperationID: " + (Msg.OperationID));
					Dumper().WriteString(
						TSBDumperDetailLevel.ddlTrace, 
						InternalObjectID, 
						"DC", 
						"SBDCServer", 
						"TElDCSingleServerRequest", 
						"ExtractKnownRequestParameters", 
						"Msg Source:");
					Dumper().WriteBinary(
						TSBDumperDetailLevel.ddlTrace, 
						InternalObjectID, 
						"DC", 
						"SBDCServer", 
						"TElDCSingleServerRequest", 
						"ExtractKnownRequestParameters", 
						Msg.Source, 
						0, 
						(Msg.Source != null) ? ((System.Array)Msg.Source).Length : 0);
					Dumper().WriteString(
						TSBDumperDetailLevel.ddlDebug, 
						InternalObjectID, 
						"DC", 
						"SBDCServer", 
						"TElDCSingleServerRequest", 
						"ExtractKnownRequestParameters", 
						"Msg HashAlgorithm:");
					Dumper().WriteBinary(
						TSBDumperDetailLevel.ddlDebug, 
						InternalObjectID, 
						"DC", 
						"SBDCServer", 
						"TElDCSingleServerRequest", 
						"ExtractKnownRequestParameters", 
						Msg.HashAlgorithm, 
						0, 
						(Msg.HashAlgorithm != null) ? ((System.Array)Msg.HashAlgorithm).Length : 0);
					Dumper().WriteString(
						TSBDumperDetailLevel.ddlDebug, 
						InternalObjectID, 
						"DC", 
						"SBDCServer", 
						"TElDCSingleServerRequest", 
						"ExtractKnownRequestParameters", 
						"Msg TransactionID: " + (Msg.TransactionID));
				}
			}
			// SigningCertInfo is copied into this object's own list, while RequestedCertificates
			// overwrites the default set in the constructor.
			FSigningCertInfo.Assign(Msg.SigningCertInfo);
			FRequestedCertificates = Msg.RequestedCertificates;
		}
		
		//methods - public
		/// <summary>
		/// Creates an instance of TElDCSingleServerRequest.
		/// </summary>
		public TElDCSingleServerRequest(TElDCStandardServer Owner) : base()
		{
			FParameters = new TElRelativeDistinguishedName();
			FInState = null;
			FOwnsState = false;
			FOwner = Owner;
			FInStateTrusted = new TElDCAsyncState();
			// Stays at rcoSigningOnly unless an operation request message is among the messages
			// that were kept.
			FRequestedCertificates = TSBDCRequestedCertificatesOption.rcoSigningOnly;
			FSigningCertInfo = new TElRelativeDistinguishedName();
		}

        public override void Destroy()
		{
			object tempObject;
			// A borrowed state (BeginProcess with CloneState false) is left to its owner; only
			// loaded or cloned states are freed here.
			if (FInState != null && FOwnsState)
			{
				tempObject = FInState;
				FreeAndNil(ref tempObject);
				FInState = (TElDCAsyncState) tempObject;
			}
			tempObject = FParameters;
			FreeAndNil(ref tempObject);
			FParameters = (TElRelativeDistinguishedName) tempObject;
			tempObject = FInStateTrusted;
			FreeAndNil(ref tempObject);
			FInStateTrusted = (TElDCAsyncState) tempObject;
			tempObject = FSigningCertInfo;
			FreeAndNil(ref tempObject);
			FSigningCertInfo = (TElRelativeDistinguishedName) tempObject;
			base.Destroy();
		}

        /// <summary>
        /// The request parameters. Read-only.
        /// </summary>
        /// 
        /// <remarks>
        /// The list contains the request parameters, sent by client to the server. The 
        /// parameters are message-dependent, or not message-specific at all. 
        /// </remarks>
        public TElRelativeDistinguishedName Parameters
		{
			get
			{
				// Returns the internal list itself rather than a copy, so it becomes invalid once
				// Destroy frees it.
				return FParameters;
			}
		}
		
		/// <summary>
		/// Certificates requested by the client. Read-only.
		/// </summary>
		/// <remarks>
		/// The property defines what certificates are requested by the client. 
		/// </remarks>
		public TSBDCRequestedCertificatesOption RequestedCertificates
		{
			get
			{
				// Holds the last operation request's value after processing, or the constructor's
				// default before processing or when no request was kept.
				return FRequestedCertificates;
			}
		}

		/// <summary>
		/// Signing certificate parameters. Read-only.
		/// </summary>
		/// <remarks>
		/// The list of attributes used to specify parameters for the client-side certificate, 
		/// used to sign the requests.
		/// </remarks>
		public TElRelativeDistinguishedName SigningCertInfo
		{
			get
			{
				// Like Parameters, this is the live internal list that Destroy frees, and it is
				// filled from the last kept operation request.
				return FSigningCertInfo;
			}
		}
	}
}
