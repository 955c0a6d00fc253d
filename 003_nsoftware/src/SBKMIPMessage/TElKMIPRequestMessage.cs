/*
 * Represents a KMIP request made of a header and a list of batch items. The header carries the
 * protocol version, optional flags, attestation types, credentials and batch options, and each
 * batch item is created for its operation code through a factory. SaveToNode writes a
 * request-message structure whose first child is the header and whose later children are the batch
 * items. It appends Batch Count to the header only after the written items are counted.
 * LoadFromNode reverses this: it clears state, collects header fields with per-field duplicate
 * checks, and builds batch items. It then checks the number of items against Batch Count. Problems
 * are passed to ParsingError together with LiberalMode, and a few strict-mode cases throw
 * EElKMIPError directly.
 */
using SBKMIPConstants;

using SBUtils;

using SBKMIPCommon;

using SBKMIPEncodingCommon;

using SBKMIPOperations;

using System;


using SBLists;

using SBSocket;




using SBConstants;

using SBStrUtils;


using SBASN1;

using SBBufferUtils;

using SBASN1Tree;


using SBX509;

using SBDumper;

using SBDateUtils;

using SBSharedResource;


using SBPKCS7;


using SBRDN;










using SBSSLConstants;


using SBSymmetricCrypto;

using SBRSA;




using SBCustomCertStorage;







using SBSSLServer;

using SBSSLCommon;



using SBCryptoProv;







using SBWebSocketServer;

using SBWebSocketCommon;


using SBAES;











using SBPGPUtils;

using SBEncoding;







using SBPublicKeyCrypto;


using SBRC2;














using SBOCSPClient;




using SBKMIPUtils;



using SBTSPClient;



using SBMIME;

using SBPGPConstants;



using SBSSLClient;


using static SBUtils.__Global;

using static SBBufferUtils.__Global;

using static SBDumper.__Global;

using static SBKMIPConstants.__Global;

using static SBKMIPCommon.__Global;

using static SBKMIPEncodingCommon.__Global;

namespace SBKMIPMessage {
	public class TElKMIPRequestMessage : TElKMIPMessage {
		/// <summary>
		/// Written out only while FIsSetMaximumResponseSize is true; SetMaximumResponseSize raises
		/// that flag, and Clear lowers it without resetting this number.
		/// </summary>
		protected internal int FMaximumResponseSize;
		protected internal bool FAsynchronousIndicator;
		protected internal bool FAttestationCapableIndicator;
		/// <summary>
		/// Clear sets this to STOP, and SaveToNode omits the field while it holds STOP.
		/// </summary>
		protected internal int FBatchErrorContinuationOption;
		protected internal bool FBatchOrderOption;
		/// <summary>
		/// Created in the constructor before Clear runs, because Clear calls its Clear; freed in
		/// Destroy.
		/// </summary>
		protected internal TElKMIPCredentialList FAuthentications;
		protected internal bool FIsSetMaximumResponseSize;
		
		protected internal void SetMaximumResponseSize(int Value) {
			FIsSetMaximumResponseSize = true;
			FMaximumResponseSize = Value;
		}
		
		/// <summary>
		/// Code that changes the time stamp goes through here so that the inherited flag gating the
		/// Time Stamp field is raised.
		/// </summary>
		protected internal void SetTimeStamp(DateTime Value) {
			FIsSetTimeStamp = true;
			FTimeStamp = Value;
		}
		
		/// <summary>
		/// Accepts only values from CONTINUE through UNDO and throws otherwise; LoadFromNode
		/// assigns the field directly, bypassing this check, and reports out-of-range values
		/// through ParsingError instead.
		/// </summary>
		protected internal void SetBatchErrorContinuationOption(int Value) {
			if (Value is int _temp && _temp >= SB_KMIP_BATCH_ERROR_CONTINUATION_OPTION_CONTINUE && _temp <= SB_KMIP_BATCH_ERROR_CONTINUATION_OPTION_UNDO)  {
				FBatchErrorContinuationOption = Value;
			}
			else  {
				throw new EElKMIPError("Unknown Batch Error Continuation Option");
			}
		}
		
		/// <summary>
		/// Returns null for indices at or past the end.
		/// </summary>
		protected internal TElKMIPRequestBatchItem GetBatchItems(int Index) {
			TElKMIPRequestBatchItem Result;
			if (Index < FBatchItems.Count)  {
				Result = FBatchItems[Index] as TElKMIPRequestBatchItem;
			}
			else  {
				Result = null;
			}
			return Result;
		}
		
		/// <summary>
		/// FAuthentications must exist before Clear, which is virtual and calls
		/// FAuthentications.Clear.
		/// </summary>
		public TElKMIPRequestMessage() 
			: base() {
			FAuthentications = new TElKMIPCredentialList();
			Clear();
		}
		
		public TElKMIPRequestMessage(int ProtocolVersionMajor, int ProtocolVersionMinor) 
			: this() {
			FProtocolVersion.Major = ProtocolVersionMajor;
			FProtocolVersion.Minor = ProtocolVersionMinor;
		}
		
		public override void Destroy() {
			object AuthenticationsObj = FAuthentications;
			FreeAndNil(ref AuthenticationsObj);
			FAuthentications = AuthenticationsObj as TElKMIPCredentialList;
			base.Destroy();
		}
		
		public override void Clear() {
			base.Clear();
			FAuthentications.Clear();
			FAsynchronousIndicator = false;
			FAttestationCapableIndicator = false;
			FBatchErrorContinuationOption = SB_KMIP_BATCH_ERROR_CONTINUATION_OPTION_STOP;
			FBatchOrderOption = false;
			FIsSetMaximumResponseSize = false;
		}
		
		/// <summary>
		/// Throws before touching ANode when IsSet is false; otherwise ANode is retagged as a
		/// Request Message structure, and children are appended to whatever it already holds.
		/// </summary>
		public override void SaveToNode(TElKMIPNode ANode) {
			if (!IsSet())  {
				throw new EElKMIPError("Invalid Message");
			}
			ANode.TagName = SB_KMIP_TAG_REQUEST_MESSAGE;
			ANode.TagType = SB_KMIP_TYPE_STRUCTURE;
			int I;
			// The header is added first so that it precedes every batch item; its index is kept
			// for appending further header fields.
			int RequestHeaderIndex = ANode.AddChildNode(new TElKMIPNode(SB_KMIP_TAG_REQUEST_HEADER));
			// AddChildNode() with no argument appends an empty node and returns its index, which
			// the inner indexer uses to hand that node to FProtocolVersion to fill.
			FProtocolVersion.SaveToNode(ANode[RequestHeaderIndex][ANode[RequestHeaderIndex].AddChildNode()]);
			if (FIsSetMaximumResponseSize)  {
				ANode[RequestHeaderIndex].AddChildNode(new TElKMIPNode(SB_KMIP_TAG_MAXIMUM_RESPONSE_SIZE, SB_KMIP_TYPE_INTEGER, FMaximumResponseSize));
			}
			// Booleans are written only when true, so a false flag and an absent flag encode the
			// same way.
			if (FAsynchronousIndicator)  {
				ANode[RequestHeaderIndex].AddChildNode(new TElKMIPNode(SB_KMIP_TAG_ASYNCHRONOUS_INDICATOR, FAsynchronousIndicator));
			}
			if (FAttestationCapableIndicator)  {
				ANode[RequestHeaderIndex].AddChildNode(new TElKMIPNode(SB_KMIP_TAG_ATTESTATION_CAPABLE_INDICATOR, FAttestationCapableIndicator));
			}
			int _for_range_;
			// Each attestation type becomes its own enumeration node in the header, in list order.
			for (I = 0, _for_range_ = FAttestationTypes.Count - 1; I <= _for_range_; ++I)  {
				ANode[RequestHeaderIndex].AddChildNode(new TElKMIPNode(SB_KMIP_TAG_ATTESTATION_TYPE, SB_KMIP_TYPE_ENUMERATION, GetAttestationTypes(I)));
			}
			int AuthenticationIndex;
			// The Authentication structure is created whenever the list is non-empty, but only
			// credentials whose IsSet is true go into it, so it can end up with no children.
			if (FAuthentications.Count > 0)  {
				AuthenticationIndex = ANode[RequestHeaderIndex].AddChildNode(new TElKMIPNode(SB_KMIP_TAG_AUTHENTICATION));
				for (I = 0, _for_range_ = FAuthentications.Count - 1; I <= _for_range_; ++I)  {
					if (FAuthentications[I].IsSet())  {
						FAuthentications[I].SaveToNode(ANode[RequestHeaderIndex][AuthenticationIndex][ANode[RequestHeaderIndex][AuthenticationIndex].AddChildNode()]);
					}
				}
			}
			if (FBatchErrorContinuationOption != SB_KMIP_BATCH_ERROR_CONTINUATION_OPTION_STOP)  {
				ANode[RequestHeaderIndex].AddChildNode(new TElKMIPNode(SB_KMIP_TAG_BATCH_ERROR_CONTINUATION_OPTION, SB_KMIP_TYPE_ENUMERATION, FBatchErrorContinuationOption));
			}
			if (FBatchOrderOption)  {
				ANode[RequestHeaderIndex].AddChildNode(new TElKMIPNode(SB_KMIP_TAG_BATCH_ORDER_OPTION, FBatchOrderOption));
			}
			if (FIsSetTimeStamp)  {
				ANode[RequestHeaderIndex].AddChildNode(new TElKMIPNode(SB_KMIP_TAG_TIME_STAMP, FTimeStamp));
			}
			// Counts only the items actually written: with three items of which the second is not
			// set, two item nodes follow the header and Batch Count is 2.
			int RequestItemId = 0;
			for (I = 0, _for_range_ = FBatchItems.Count - 1; I <= _for_range_; ++I)  {
				if (GetBatchItems(I).IsSet())  {
					RequestItemId++;
					GetBatchItems(I).SaveToNode(ANode[ANode.AddChildNode()]);
				}
			}
			// When this throws, the header and its fields are already in ANode.
			if (RequestItemId == 0)  {
				throw new EElKMIPError("Message must contain batch items");
			}
			// Added last because the count is known only after the loop; in the tree it still sits
			// inside the header, after the other header fields.
			ANode[RequestHeaderIndex].AddChildNode(new TElKMIPNode(SB_KMIP_TAG_BATCH_COUNT, SB_KMIP_TYPE_INTEGER, RequestItemId));
		}
		
		/// <summary>
		/// Each top-level child must be either a Request Header or a Batch Item; anything else is
		/// reported as an unknown field. When ParsingError returns after a duplicate header field
		/// is reported, the later value replaces the earlier one.
		/// </summary>
		public override void LoadFromNode(TElKMIPNode ANode, bool LiberalMode = true) {
			int I;
			int J;
			int K;
			int L;
			int M;
			int Operation;
			bool OperationExist;
			int RequestItem;
			bool ProtocolVersionSet;
			bool MaximumResponseSizeSet;
			bool AsynchrynousIndicatorSet;
			bool AttestationCapableIndicatorSet;
			bool AttestationTypeSet;
			bool AuthenticationSet;
			bool BatchErrorContinuationOptionSet;
			bool BatchOrderOptionSet;
			bool TimeStampSet;
			bool BatchCountSet;
			bool HeaderSet;
			TElKMIPNode Header;
			TElKMIPNode Node = null;
			TElKMIPNode Credential = null;
			// A wrong root tag is reported before Clear, so in that case the message keeps its
			// earlier contents.
			if (!CompareContent(ANode.TagName, SB_KMIP_TAG_REQUEST_MESSAGE))  {
				ParsingError(5, "Wrong Tag Name", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
				return;
			}
			Clear();
			BatchCountSet = false;
			RequestItem = 0;
			L = 0;
			HeaderSet = false;
			ProtocolVersionSet = false;
			MaximumResponseSizeSet = false;
			AsynchrynousIndicatorSet = false;
			AttestationCapableIndicatorSet = false;
			AttestationTypeSet = false;
			AuthenticationSet = false;
			BatchErrorContinuationOptionSet = false;
			BatchOrderOptionSet = false;
			TimeStampSet = false;
			int _for_range_;
			for (I = 0, _for_range_ = ANode.ChildNodesCount - 1; I <= _for_range_; ++I)  {
				if (CompareContent(ANode[I].TagName, SB_KMIP_TAG_REQUEST_HEADER))  {
					// A second header is reported but still read, and both headers share the same
					// Set flags, so a field repeated across headers counts as a duplicate.
					if (HeaderSet)  {
						ParsingError(3, "Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
					}
					else  {
						HeaderSet = true;
					}
					Header = ANode[I];
					int _for_range__1;
					for (J = 0, _for_range__1 = Header.ChildNodesCount - 1; J <= _for_range__1; ++J)  {
						Node = Header[J];
						if (CompareContent(Node.TagName, SB_KMIP_TAG_PROTOCOL_VERSION))  {
							if (ProtocolVersionSet)  {
								ParsingError(3, "Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
							}
							else  {
								ProtocolVersionSet = true;
							}
							// Errors while loading the version are logged along with the offending
							// node when a dumper is active, then reported with code 5.
							try {
								FProtocolVersion.LoadFromNode(Node);
							}
							catch (Exception E) {
								if ((Dumper() != null) && (Dumper().Level != TSBDumperDetailLevel.ddlNone))  {
									Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlError, Header.InternalObjectID, "KMIPCommon", "SBKMIPMessage", "TElKMIPRequestMessage", "LoadFromNode", "Error on load ProtocolVersion: " + E.Message);
									Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlError, Header.InternalObjectID, "KMIPCommon", "SBKMIPMessage", "TElKMIPRequestMessage", "LoadFromNode", "Node with an error:");
									DumperKMIPNode(SBDumper.TSBDumperDetailLevel.ddlError, Header.InternalObjectID, "KMIPCommon", "SBKMIPMessage", "TElKMIPRequestMessage", "LoadFromNode", Node);
								}
								ParsingError(5, "Invalid Protocol Version", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
							}
						}
						else if (CompareContent(Node.TagName, SB_KMIP_TAG_MAXIMUM_RESPONSE_SIZE))  {
							if (MaximumResponseSizeSet)  {
								ParsingError(3, "Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
							}
							else  {
								MaximumResponseSizeSet = true;
							}
							// SetMaximumResponseSize raises FIsSetMaximumResponseSize, so
							// SaveToNode writes a loaded value out again.
							SetMaximumResponseSize(Node.ValueAsInteger);
						}
						else if (CompareContent(Node.TagName, SB_KMIP_TAG_ASYNCHRONOUS_INDICATOR))  {
							if (AsynchrynousIndicatorSet)  {
								ParsingError(3, "Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
							}
							else  {
								AsynchrynousIndicatorSet = true;
							}
							FAsynchronousIndicator = Node.ValueAsBoolean;
						}
						else if (CompareContent(Node.TagName, SB_KMIP_TAG_ATTESTATION_CAPABLE_INDICATOR))  {
							if (AttestationCapableIndicatorSet)  {
								ParsingError(3, "Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
							}
							else  {
								AttestationCapableIndicatorSet = true;
							}
							FAttestationCapableIndicator = Node.ValueAsBoolean;
						}
						else if (CompareContent(Node.TagName, SB_KMIP_TAG_ATTESTATION_TYPE))  {
							if (AttestationTypeSet)  {
								ParsingError(3, "Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
							}
							else  {
								AttestationTypeSet = true;
							}
							// The type is stored before its range is checked, so an unknown value
							// stays in the list after being reported with code 4.
							Operation = Node.ValueAsInteger;
							AddAttestationType(Operation);
							if (!(Operation is int _temp_1 && _temp_1 >= SB_KMIP_ATTESTATION_TYPE_TPM_QUOTE && _temp_1 <= 3))  {
								ParsingError(4, "Unknown Attestation Type", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
							}
						}
						else if (CompareContent(Node.TagName, SB_KMIP_TAG_AUTHENTICATION))  {
							if (AuthenticationSet)  {
								ParsingError(3, "Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
							}
							else  {
								AuthenticationSet = true;
							}
							try {
								int _for_range__2;
								// Each Credential child gets a new list entry created from its
								// Credential Type value, and the whole Credential node is loaded
								// into that entry. Children without a Credential Type, or with
								// other tags, are passed over. An exception stops the loop, leaves
								// credentials already added in place, and is reported with code 5.
								for (K = 0, _for_range__2 = Node.ChildNodesCount - 1; K <= _for_range__2; ++K)  {
									Credential = Node[K];
									if (CompareContent(Credential.TagName, SB_KMIP_TAG_CREDENTIAL))  {
										int _for_range__3;
										for (M = 0, _for_range__3 = Credential.ChildNodesCount - 1; M <= _for_range__3; ++M)  {
											if (CompareContent(Credential[M].TagName, SB_KMIP_TAG_CREDENTIAL_TYPE))  {
												FAuthentications[FAuthentications.Add(Credential[M].ValueAsInteger)].LoadFromNode(Credential);
												break;
											}
										}
									}
								}
							}
							catch (Exception E) {
								if ((Dumper() != null) && (Dumper().Level != TSBDumperDetailLevel.ddlNone))  {
									Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlError, Header.InternalObjectID, "KMIPCommon", "SBKMIPMessage", "TElKMIPRequestMessage", "LoadFromNode", "Error on load Credential: " + E.Message);
									Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlError, Header.InternalObjectID, "KMIPCommon", "SBKMIPMessage", "TElKMIPRequestMessage", "LoadFromNode", "Node with an error:");
									DumperKMIPNode(SBDumper.TSBDumperDetailLevel.ddlError, Header.InternalObjectID, "KMIPCommon", "SBKMIPMessage", "TElKMIPRequestMessage", "LoadFromNode", Credential);
								}
								ParsingError(5, "Invalid Credential", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
							}
						}
						else if (CompareContent(Node.TagName, SB_KMIP_TAG_BATCH_ERROR_CONTINUATION_OPTION))  {
							if (BatchErrorContinuationOptionSet)  {
								ParsingError(3, "Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
							}
							else  {
								BatchErrorContinuationOptionSet = true;
							}
							// Assigned directly rather than through
							// SetBatchErrorContinuationOption, so an out-of-range value is kept
							// and reported instead of thrown.
							FBatchErrorContinuationOption = Node.ValueAsInteger;
							if (!(FBatchErrorContinuationOption is int _temp_2 && _temp_2 >= SB_KMIP_BATCH_ERROR_CONTINUATION_OPTION_CONTINUE && _temp_2 <= SB_KMIP_BATCH_ERROR_CONTINUATION_OPTION_UNDO))  {
								ParsingError(4, "Unknown Batch Error Continuation Option", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
							}
						}
						else if (CompareContent(Node.TagName, SB_KMIP_TAG_BATCH_ORDER_OPTION))  {
							if (BatchOrderOptionSet)  {
								ParsingError(3, "Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
							}
							else  {
								BatchOrderOptionSet = true;
							}
							FBatchOrderOption = Node.ValueAsBoolean;
						}
						else if (CompareContent(Node.TagName, SB_KMIP_TAG_TIME_STAMP))  {
							if (TimeStampSet)  {
								ParsingError(3, "Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
							}
							else  {
								TimeStampSet = true;
							}
							// SetTimeStamp raises the time-stamp flag that SaveToNode checks.
							SetTimeStamp(Node.ValueAsDateTime);
						}
						else if (CompareContent(Node.TagName, SB_KMIP_TAG_BATCH_COUNT))  {
							if (BatchCountSet)  {
								ParsingError(3, "Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
							}
							else  {
								BatchCountSet = true;
							}
							// Kept in L for the final comparison with the number of Batch Item
							// children.
							L = Node.ValueAsInteger;
						}
						else  {
							ParsingError(2, "Message contains unknown field(s)", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
						}
					}
				}
				else if (CompareContent(ANode[I].TagName, SB_KMIP_TAG_BATCH_ITEM))  {
					// Counted before its operation is checked, so every Batch Item node counts
					// toward the match with Batch Count.
					RequestItem++;
					OperationExist = false;
					Operation = -1;
					int _for_range__4;
					for (J = 0, _for_range__4 = ANode[I].ChildNodesCount - 1; J <= _for_range__4; ++J)  {
						// Only the first Operation child is used.
						if (CompareContent(ANode[I][J].TagName, SB_KMIP_TAG_OPERATION))  {
							Operation = ANode[I][J].ValueAsInteger;
							// Codes outside CREATE through 41 throw only in strict mode.
							if (!((Operation is int _temp_3 && _temp_3 >= SB_KMIP_OPERATION_CREATE && _temp_3 <= 41)) && !LiberalMode)  {
								throw new EElKMIPError("Unknown Operation");
							}
							OperationExist = true;
							break;
						}
					}
					// In liberal mode an item without an Operation is still added, with code -1.
					// Only items whose code is in the known range are loaded from their node, so
					// unknown or missing operations leave an item with nothing loaded.
					if (OperationExist || LiberalMode)  {
						J = AddBatchItem(Operation);
						if (Operation is int _temp_4 && _temp_4 >= SB_KMIP_OPERATION_CREATE && _temp_4 <= 41)  {
							GetBatchItems(J).LoadFromNode(ANode[I], LiberalMode);
						}
					}
					else  {
						throw new EElKMIPError("Invalid Message");
					}
				}
				else  {
					ParsingError(2, "Message contains unknown field(s)", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
				}
			}
			// Fails when the message is incomplete, when the number of Batch Items differs from
			// Batch Count, or when Batch Count is zero or absent, since L starts at 0. Two items
			// with Batch Count 2 pass; two items with Batch Count 3 do not.
			if (!IsSet() || (RequestItem != L) || (L == 0))  {
				ParsingError(5, "Invalid Message", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
			}
		}
		
		/// <summary>
		/// Replaces this message's contents with Source's. Each batch item is recreated from its
		/// operation code and then given Source's contents through its own Assign, and the
		/// credential list goes through TElKMIPCredentialList.Assign.
		/// </summary>
		public void Assign(TElKMIPRequestMessage Source) {
			Clear();
			FProtocolVersion.Assign(Source.ProtocolVersion);
			FTimeStamp = Source.TimeStamp;
			FIsSetTimeStamp = Source.IsSetTimeStamp;
			int I;
			int _for_range_;
			for (I = 0, _for_range_ = Source.AttestationTypeCount - 1; I <= _for_range_; ++I)  {
				AddAttestationType(Source.GetAttestationTypes(I));
			}
			TElKMIPBatchItemFactory Factory = new TElKMIPBatchItemFactory();
			try {
				int BatchItem;
				int _for_range__1;
				for (I = 0, _for_range__1 = Source.BatchCount - 1; I <= _for_range__1; ++I)  {
					BatchItem = AddBatchItem(Source[I].Operation);
					GetBatchItems(BatchItem).Assign(Source[I]);
				}
			}
			finally {
				object FactoryObj = Factory;
				FreeAndNil(ref FactoryObj);
				Factory = FactoryObj as TElKMIPBatchItemFactory;
			}
			FMaximumResponseSize = Source.MaximumResponseSize;
			FIsSetMaximumResponseSize = Source.IsSetMaximumResponseSize;
			FAsynchronousIndicator = Source.AsynchronousIndicator;
			FAttestationCapableIndicator = Source.AttestationCapableIndicator;
			FBatchErrorContinuationOption = Source.BatchErrorContinuationOption;
			FBatchOrderOption = Source.BatchOrderOption;
			FAuthentications.Assign(Source.Authentications);
		}
		
		/// <summary>
		/// Creates the request item for Operation through a factory that lives only for this call,
		/// and returns the new index; the factory is freed after Add runs.
		/// </summary>
		public int AddBatchItem(int Operation) {
			TElKMIPBatchItemFactory Factory = new TElKMIPBatchItemFactory();
			try {
				return FBatchItems.Add(Factory.CreateRequestInstance(Operation, true));
			}
			finally {
				object FactoryObj = Factory;
				FreeAndNil(ref FactoryObj);
				Factory = FactoryObj as TElKMIPBatchItemFactory;
			}
		}
		
		/// <summary>
		/// Frees the item first; later items shift down one index.
		/// </summary>
		public void RemoveBatchItem(int Index) {
			(FBatchItems[Index] as TElKMIPRequestBatchItem).Free();
			FBatchItems.RemoveAt(Index);
		}
		
		/// <summary>
		/// Setting this also marks the size as set, so SaveToNode writes it.
		/// </summary>
		public int MaximumResponseSize {
			get {
				return FMaximumResponseSize;
			}
			
			set {
				TElKMIPRequestMessage _ = this;
				_.SetMaximumResponseSize(value);
			}
		}
		
		public bool AsynchronousIndicator {
			get {
				return FAsynchronousIndicator;
			}
			
			set {
				FAsynchronousIndicator = value;
			}
		}
		
		public bool AttestationCapableIndicator {
			get {
				return FAttestationCapableIndicator;
			}
			
			set {
				FAttestationCapableIndicator = value;
			}
		}
		
		/// <summary>
		/// The setter checks the range and throws for unknown options.
		/// </summary>
		public int BatchErrorContinuationOption {
			get {
				return FBatchErrorContinuationOption;
			}
			
			set {
				TElKMIPRequestMessage _ = this;
				_.SetBatchErrorContinuationOption(value);
			}
		}
		
		public bool BatchOrderOption {
			get {
				return FBatchOrderOption;
			}
			
			set {
				FBatchOrderOption = value;
			}
		}
		
		public DateTime TimeStamp {
			get {
				return FTimeStamp;
			}
			
			set {
				TElKMIPRequestMessage _ = this;
				_.SetTimeStamp(value);
			}
		}
		
		[System.Runtime.CompilerServices.IndexerName("BatchItems")]
		public TElKMIPRequestBatchItem this[int Index] {
			get {
				TElKMIPRequestMessage _ = this;
				return _.GetBatchItems(Index);
			}
		}
		
		public TElKMIPCredentialList Authentications {
			get {
				return FAuthentications;
			}
		}
		
		public bool IsSetMaximumResponseSize {
			get {
				return FIsSetMaximumResponseSize;
			}
		}
	}
}
