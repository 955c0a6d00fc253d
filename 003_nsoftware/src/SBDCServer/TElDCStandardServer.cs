/*
 * Answers distributed-cryptography requests on the server side: a request stream holding one async
 * state or a collection of them is parsed, each state's messages are handled, and replies are
 * written back in matching shape. BeginProcess reads the root node, accepts only the two
 * async-state root names, and builds a TElDCServerRequest from it. EndProcess runs
 * InternalProcessState over every contained state and saves the result to the output stream.
 * Process calls the two in sequence and frees the request, while callers that split the steps must
 * free the request themselves. Operation requests are served by the registered operation handlers,
 * tried in the order they were added.
 */
using System;
using System.Collections;
using System.IO;

using SBDC;
using SBDCEnc;
using SBDumper;

namespace SBDCServer
{
	public class TElDCStandardServer : SBBaseClasses.TSBDisposableBase
	{
		protected internal SBLists.ArrayList FOperationHandlers;
		protected internal SBLists.ArrayList FRequestSignatureHandlers;
		protected internal TElDCAsyncState FState;
		protected internal TElDCServerSecurityParameters FSecurityParameters;

		protected internal TSBDCServerSignatureFoundEvent FOnSignatureFound;
		protected internal TSBDCServerSignatureHandlerNeededEvent FOnSignatureHandlerNeeded;
		protected internal TSBDCServerParametersReceivedEvent FOnParametersReceived;

		/// <summary>
		/// Builds one reply state from one incoming state: UserData is carried over, StateType is
		/// set to "standard", subtypes are copied, and each message maps to zero or one output
		/// message in input order. For example, input [operation request, parameters, data] yields
		/// [handler reply, data copy], because the parameters message is dropped.
		/// </summary>
		protected internal void InternalProcessState(TElDCAsyncState StateIn, TElDCAsyncState StateOut)
		{
			int i;

			if ((TElDumper.Dumper() != null) && (TElDumper.Dumper().Level != TSBDumperDetailLevel.ddlNone))
			{
				if (StateIn != null)
				{
					TElDumper.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DC", "SBDCServer", "TElDCStandardServer", "InternalProcessState", "StateIn StateType: " + StateIn.StateType);
					TElDumper.Dumper().WriteBinary(TSBDumperDetailLevel.ddlTrace, InternalObjectID, "DC", "SBDCServer", "TElDCStandardServer", "InternalProcessState", "StateIn UserData:", StateIn.UserData, 0, StateIn.UserData == null ? 0 : StateIn.UserData.Length);
					TElDumper.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DC", "SBDCServer", "TElDCStandardServer", "InternalProcessState", "StateIn Generator: " + StateIn.Generator);
					TElDumper.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DC", "SBDCServer", "TElDCStandardServer", "InternalProcessState", "StateIn Messages Count: " + SBStrUtils.__Global.IntToStr(
						StateIn.Messages.Count));
				}
			}

			bool BMessageProcessed = false;
			StateOut.UserData = SBBufferUtils.__Global.CloneArray(StateIn.UserData);

			for (i = 0; i <= StateIn.Messages.Count - 1; i++)
			{
				if (StateIn.Messages[i] is TElDCOperationRequestMessage)
				{
					BMessageProcessed = false;
					// The first handler whose IsOperationSupported accepts the operation and its
					// ID wins; later handlers are not asked, so registration order decides which
					// handler serves overlapping operations.
					for (int j = 0; j <= OperationHandlerCount - 1; j++)
					{
						if (this[j].IsOperationSupported(((TElDCOperationRequestMessage)(StateIn.Messages[i])).Operation, ((TElDCOperationRequestMessage)(StateIn.Messages[i])).OperationID))
						{
							TElDCBaseMessage M = this[j].Process(((TElDCOperationRequestMessage)(StateIn.Messages[i])));
							// A handler returning null still produces one reply, a base message
							// built from the request, so every handled operation request gets
							// exactly one answer.
							if (M == null)
								M = new TElDCBaseMessage(StateIn.Messages[i]);
							StateOut.Messages.Add(M, false);
							BMessageProcessed = true;
							break;
						}
					}
					// No handler matched, which includes an empty handler list: the reply is an
					// error message with code 0 rather than an exception, so the remaining
					// messages in the state are still processed.
					if (!BMessageProcessed)
					{
						TElDCErrorMessage M = new TElDCErrorMessage(StateIn.Messages[i]);
						((TElDCErrorMessage)(M)).Code = 0;
						((TElDCErrorMessage)(M)).ErrorMessage = "Unsupported request type";
						StateOut.Messages.Add(M, false);
					}
				}
				else if (StateIn.Messages[i] is TElDCMessageMDCMessage)
				{
					TElDCMessageMDCMessage FNewMsg = new TElDCMessageMDCMessage();
					FNewMsg.Assign(StateIn.Messages[i]);
					StateOut.Messages.Add(FNewMsg, false);
				}
				else if (StateIn.Messages[i] is TElDCDataMessage)
				{
					TElDCDataMessage FNewMsg = new TElDCDataMessage();
					FNewMsg.Assign(StateIn.Messages[i]);
					StateOut.Messages.Add(FNewMsg, false);
				}
				else if (StateIn.Messages[i] is TElDCParametersMessage)
				{
					// do nothing - this message will be completely ignored
					;
				}
				else if (StateIn.Messages[i].GetType() == typeof(TElDCBaseMessage))
				{
					TElDCBaseMessage FNewMsg = new TElDCBaseMessage();
					FNewMsg.Assign(StateIn.Messages[i]);
					StateOut.Messages.Add(FNewMsg, false);
				}
				else
				{
					TElDCErrorMessage M = new TElDCErrorMessage(StateIn.Messages[i]);
					((TElDCErrorMessage)(M)).Code = 0;
					((TElDCErrorMessage)(M)).ErrorMessage = "Unexpected message";
					StateOut.Messages.Add(M, false);
				}
			}
			StateOut.StateType = "standard";

            StateOut.StateSubtypes.Assign(StateIn.StateSubtypes);


			if ((TElDumper.Dumper() != null) && (TElDumper.Dumper().Level != TSBDumperDetailLevel.ddlNone))
			{
				if (StateOut != null)
				{
					TElDumper.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DC", "SBDCServer", "TElDCStandardServer", "InternalProcessState", "StateOut StateType: " + StateOut.StateType);
					TElDumper.Dumper().WriteBinary(TSBDumperDetailLevel.ddlTrace, InternalObjectID, "DC", "SBDCServer", "TElDCStandardServer", "InternalProcessState", "StateOut UserData:", StateOut.UserData, 0, StateOut.UserData == null ? 0 : StateOut.UserData.Length);
					TElDumper.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DC", "SBDCServer", "TElDCStandardServer", "InternalProcessState", "StateOut Generator: " + StateOut.Generator);
					TElDumper.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "DC", "SBDCServer", "TElDCStandardServer", "InternalProcessState", "StateOut Messages Count: " + SBStrUtils.__Global.IntToStr(
						StateOut.Messages.Count));
				}
			}
		}

		protected internal TElDCOperationHandler GetOperationHandler(int Index)
		{
			TElDCOperationHandler result = (TElDCOperationHandler)(FOperationHandlers[Index]);
			return result;
		}

		protected internal int GetOperationHandlerCount()
		{
			int result = FOperationHandlers.Count;
			return result;
		}

		protected internal TElDCServerRequestSignatureHandler GetRequestSignatureHandler(int Index)
		{
			TElDCServerRequestSignatureHandler result = (TElDCServerRequestSignatureHandler)(FRequestSignatureHandlers[Index]);
			return result;
		}

		protected internal int GetRequestSignatureHandlerCount()
		{
			int result = FRequestSignatureHandlers.Count;
			return result;
		}

		// --- //
		public TElDCStandardServer() : base()
		{
			FOperationHandlers = new SBLists.ArrayList();
			FState = new TElDCAsyncState();
			FSecurityParameters = new TElDCServerSecurityParameters();
			FRequestSignatureHandlers = new SBLists.ArrayList();
		}

		public override void Destroy()
		{
			SBUtils.__Global.FreeAndNil(ref FOperationHandlers);
			SBUtils.__Global.FreeAndNil(ref FState);
			SBUtils.__Global.FreeAndNil(ref FSecurityParameters);
			SBUtils.__Global.FreeAndNil(ref FRequestSignatureHandlers);

			base.Destroy();
		}

		/// <summary>
		/// Runs BeginProcess and EndProcess back to back; the request is freed even when EndProcess
		/// throws. Null encodings are passed on to the node load and save calls.
		/// </summary>
		public void Process(Stream InStream, Stream OutStream, TElDCEncoding InEncoding, TElDCEncoding OutEncoding)
		{
			SBUtils.__Global.CheckLicenseKey();
			if (SBUtils.__Global.SwSLicenseKeySet() && !SBUtils.__Global.SwSPackageIncluded(26))
			{
				throw new SBBaseClasses.EElLicenseError("Your SecureBlackbox license key doesn't enable the requested functionality. Please check if you have a license for the components that you are trying to use.");
			}

            TElDCServerRequest Request = BeginProcess(InStream, InEncoding);
			try
			{
                EndProcess(Request, OutStream, OutEncoding);
            }
			finally
			{
				SBUtils.__Global.FreeAndNil(ref Request);
			}
		}

		public void Process(Stream InStream, Stream OutStream)
		{
            Process(InStream, OutStream, null, null);
		}

		/// <summary>
		/// The license check raises EElLicenseError before any input is read when a key is set
		/// without the required package.
		/// </summary>
		public TElDCServerRequest BeginProcess(Stream InStream, TElDCEncoding InEncoding)
		{
			SBUtils.__Global.CheckLicenseKey();
			if (SBUtils.__Global.SwSLicenseKeySet() && !SBUtils.__Global.SwSPackageIncluded(26))
			{
				throw new SBBaseClasses.EElLicenseError("Your SecureBlackbox license key doesn't enable the requested functionality. Please check if you have a license for the components that you are trying to use.");
			}

			SBRandom.__Global.SBRndSeed(SBUtils.__Global.EmptyArray());
			TElDCNode Node = new TElDCNode();
			try
			{
				// If loading fails the node is freed and the parser's own exception is rethrown to
				// the caller.
				Node.LoadFromStream(InStream, 0, InEncoding);
			}
			catch (Exception)
			{
				SBUtils.__Global.FreeAndNil(ref Node);
				throw;
			}

			TElDCServerRequest Request;
			// Root names are lowercased before comparison, so "SecureBlackboxAsyncState" and
			// "secureblackboxasyncstate" both pass; any other root node is freed and rejected with
			// "Unsupported state type".
			if ((SBStrUtils.__Global.CompareStr(SBStrUtils.__Global.LowerCase(Node.Name), "secureblackboxasyncstatecollection") == 0) ||
				(SBStrUtils.__Global.CompareStr(SBStrUtils.__Global.LowerCase(Node.Name), "secureblackboxasyncstate") == 0))
			{
				Request = new TElDCServerRequest(this, Node);
				try
				{
					// If the request's own processing throws, the request is freed and the
					// exception rethrown, so BeginProcess either returns a request ready for
					// EndProcess or nothing.
					Request.BeginProcess();
				}
				catch
				{
					SBUtils.__Global.FreeAndNil(ref Request);
					throw;
				}
			}
			else
			{
				SBUtils.__Global.FreeAndNil(ref Node);
				throw new EElDCServerError("Unsupported state type");
			}

			// OnParametersReceived fires only when a subscriber exists and the request carries at
			// least one parameter.
			if (Request != null && FOnParametersReceived != null && Request.Parameters.Count > 0)
				FOnParametersReceived(this, Request.Parameters);

			return Request;
		}

		public TElDCServerRequest BeginProcess(Stream InStream)
		{
			TElDCServerRequest result = BeginProcess(InStream, null);
			return result;
		}

		/// <summary>
		/// Chooses the output shape from RequestCount: exactly one state is written as a single
		/// node named "SecureBlackboxAsyncState", any other count, zero included, as a collection.
		/// With RequestCount 3, three reply states are built in request order and saved together.
		/// </summary>
		public void EndProcess(TElDCServerRequest Request, Stream OutStream, TElDCEncoding OutEncoding)
		{
			TElDCNode Node = new TElDCNode();
			try
			{
				if (Request.RequestCount == 1)
				{
					TElDCAsyncState State = new TElDCAsyncState();
					try
					{
						InternalProcessState(Request[0].FInStateTrusted, State);
						State.SaveToNode(Node);
						// The name is set after SaveToNode, so it overrides whatever name
						// SaveToNode gave the node.
						Node.Name = "SecureBlackboxAsyncState";
						Node.SaveToStream(OutStream, OutEncoding);
					}
					finally
					{
						SBUtils.__Global.FreeAndNil(ref State);
					}

				}
				else
				{
					TElDCAsyncStateCollection States = new TElDCAsyncStateCollection(true);
					try
					{
						for (int i = 0; i <= Request.RequestCount - 1; i++)
						{
							TElDCAsyncState State = new TElDCAsyncState();
							try
							{
								InternalProcessState(Request[i].FInStateTrusted, State);
							}
							catch
							{
								// A state that fails processing is freed here because it is not
								// yet in the collection; the exception then ends the whole
								// response and nothing is written to OutStream.
								SBUtils.__Global.FreeAndNil(ref State);
								throw;
							}

							States.Add(State, false);
						}

						States.SaveToNode(Node);
					}
					finally
					{
						SBUtils.__Global.FreeAndNil(ref States);
					}

					// Node was filled by SaveToNode before the collection was freed, so only Node
					// is needed to write the output.
					Node.SaveToStream(OutStream, OutEncoding);
				}
			}
			finally
			{
				SBUtils.__Global.FreeAndNil(ref Node);
			}
		}

		public void EndProcess(TElDCServerRequest Request, Stream OutStream)
		{
            EndProcess(Request, OutStream, null);
        }

		// --- //

		public int AddOperationHandler(TElDCOperationHandler Handler)
		{
			int result = FOperationHandlers.Add(Handler);
			return result;
		}

		public void RemoveOperationHandler(int Index)
		{
			FOperationHandlers.RemoveAt(Index);
		}

		public void ClearOperationHandlers()
		{
			FOperationHandlers.Clear();
		}

		/// <summary>
		/// Request signature handlers are kept in their own list, apart from operation handlers,
		/// and InternalProcessState never consults them.
		/// </summary>
		public int AddRequestSignatureHandler(TElDCServerRequestSignatureHandler Handler)
		{
			int result = FRequestSignatureHandlers.Add(Handler);
			return result;
		}

		public void RemoveRequestSignatureHandler(int Index)
		{
			FRequestSignatureHandlers.RemoveAt(Index);
		}

		public void ClearRequestSignatureHandlers()
		{
			FRequestSignatureHandlers.Clear();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public TElDCServerRequestSignatureHandler get_RequestSignatureHandlers(int Index)
		{
			TElDCServerRequestSignatureHandler result = GetRequestSignatureHandler(Index);
			return result;
		}

		// --- //
		[System.Runtime.CompilerServices.IndexerName("OperationHandlers")]
		public TElDCOperationHandler this[int Index]
		{
			get
			{
				return GetOperationHandler(Index);
			}
		}

		public int OperationHandlerCount
		{
			get
			{
				return GetOperationHandlerCount();
			}
		}

		public int RequestSignatureHandlerCount
		{
			get
			{
				return GetRequestSignatureHandlerCount();
			}
		}

		public TElDCServerSecurityParameters SecurityParameters
		{
			get
			{
				return FSecurityParameters;
			}
		}

		// --- //
		public event TSBDCServerSignatureFoundEvent OnSignatureFound
		{
			add
			{
				FOnSignatureFound = (TSBDCServerSignatureFoundEvent)(System.Delegate.Combine(FOnSignatureFound, value));
			}
			remove
			{
				FOnSignatureFound = (TSBDCServerSignatureFoundEvent)(System.Delegate.Remove(FOnSignatureFound, value));
			}
		}

		public event TSBDCServerSignatureHandlerNeededEvent OnSignatureHandlerNeeded
		{
			add
			{
				FOnSignatureHandlerNeeded = (TSBDCServerSignatureHandlerNeededEvent)(System.Delegate.Combine(FOnSignatureHandlerNeeded, value));
			}
			remove
			{
				FOnSignatureHandlerNeeded = (TSBDCServerSignatureHandlerNeededEvent)(System.Delegate.Remove(FOnSignatureHandlerNeeded, value));
			}
		}

		public event TSBDCServerParametersReceivedEvent OnParametersReceived
		{
			add
			{
				FOnParametersReceived = (TSBDCServerParametersReceivedEvent)(System.Delegate.Combine(FOnParametersReceived, value));
			}
			remove
			{
				FOnParametersReceived = (TSBDCServerParametersReceivedEvent)(System.Delegate.Remove(FOnParametersReceived, value));
			}
		}
	}
}
