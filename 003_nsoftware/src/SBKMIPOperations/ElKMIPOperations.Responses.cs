/*
 * Builds and parses the payloads of five KMIP response batch items: Discover Versions, Cancel, MAC
 * Verify, Create Split Key and Join Split Key. Each class follows the same cycle. Clear resets its
 * fields, and IsSet decides whether the item is complete. SaveToNode writes the base fields and
 * then, unless FResultStatus is 1, a Response Payload child holding the class's own tagged fields.
 * LoadFromNode checks for a Batch Item tag, resets, lets BaseLoadFromNode read the common part,
 * walks the payload children by tag, and reports problems through ParsingError with LiberalMode
 * and the shared FLoadResult and FLoadErrorMessage fields.
 */
namespace SBKMIPOperations {
using System;
using System.Collections.Generic;
using SBUtils;
using SBConstants;
using SBStrUtils;
using SBBufferUtils;
using SBKMIPCommon;
using SBKMIPConstants;
using SBKMIPEncodingCommon;
using SBKMIPAttributes;
using SBStringList;
/// <summary>
/// Response carrying a list of protocol versions; an empty list still counts as a complete item,
/// because IsSet adds no condition to the base check.
/// </summary>
public class TElKMIPDiscoverVersionsResponse : TElKMIPResponseBatchItem {
	/// <summary>
	/// Owned list, created in the constructor and released in Destroy; the ProtocolVersions
	/// property hands out this same instance, so callers fill it in place.
	/// </summary>
	protected internal TElKMIPProtocolVersionList FProtocolVersions;
	/// <summary>
	/// Empties the version list instead of replacing it, so references obtained earlier through
	/// ProtocolVersions stay valid.
	/// </summary>
	protected internal override void Clear() {
		base.Clear();
		FProtocolVersions.Clear();
	}

	/// <summary>
	/// Each response class in this file passes its own fixed first argument to the base
	/// constructor; here it is 30.
	/// </summary>
	public TElKMIPDiscoverVersionsResponse(int ResultStatus, byte[] UniqueID = null)
		: base(30, ResultStatus, UniqueID) {
		FProtocolVersions = new TElKMIPProtocolVersionList();
	}

	public override void Destroy() {
		// FreeAndNil takes its argument by ref as object, so the field is passed through an object
		// local and the result is cast back into the field.
		object __tempObject0 = FProtocolVersions;
		SBUtils.__Global.FreeAndNil(ref __tempObject0);
		FProtocolVersions = (TElKMIPProtocolVersionList)__tempObject0;
		base.Destroy();
	}

	/// <summary>
	/// Kept only as an override point; the result is exactly the base check.
	/// </summary>
	public override bool IsSet() {
		bool result;
		result = base.IsSet();
		return result;
	}

	public override void SaveToNode(TElKMIPNode ANode) {
		int i;
		int tmpBatchItemNode;
		if (!(IsSet())) {
			throw new EElKMIPError("Invalid Batch Item");
		}
		base.SaveToNode(ANode);
		// A result status of 1 skips the payload entirely, so no version is written even if some
		// were added.
		if (FResultStatus != 1) {
			tmpBatchItemNode = ANode.AddChildNode(new TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_RESPONSE_PAYLOAD));
			{
				int stop = FProtocolVersions.Count - 1;
				for (i = 0; i <= stop; ++i) {
					// AddChildNode(null) appends an empty child and returns its index, which is
					// used to fetch that child so the version writes itself into it; this gives
					// one child per version, in list order.
					FProtocolVersions[i].SaveToNode(ANode[tmpBatchItemNode][ANode[tmpBatchItemNode].AddChildNode(null)]);
				}
			}
		}
	}

	public override void LoadFromNode(TElKMIPNode ANode, bool LiberalMode = true) {
		int i;
		int BatchItemIdx;
		// Only a node tagged Batch Item is accepted; any other tag is reported with code 5, and
		// the object is left unchanged because Clear is never reached.
		if (SBBufferUtils.__Global.CompareContent(ANode.TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_BATCH_ITEM)) {
			// Clear comes first so versions from an earlier load are not merged with the new ones.
			Clear();
			// BaseLoadFromNode reads the common fields and returns the index of the child whose
			// children are read as payload; a negative result skips the payload loop.
			BatchItemIdx = BaseLoadFromNode(ANode, true);
			if (BatchItemIdx > -1) {
				TElKMIPNode tmpBatchItemNode = ANode[BatchItemIdx];
				{
					int stop1 = tmpBatchItemNode.ChildNodesCount - 1;
					for (i = 0; i <= stop1; ++i) {
						if (SBBufferUtils.__Global.CompareContent(tmpBatchItemNode[i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_PROTOCOL_VERSION)) {
							try {
								// Add appends an empty entry and returns its index; if loading it
								// throws, that entry stays in the list and the failure is reported
								// with code 5.
								FProtocolVersions[FProtocolVersions.Add()].LoadFromNode(tmpBatchItemNode[i]);
							} catch (Exception E) {
								SBKMIPCommon.__Global.ParsingError(5, "Invalid Protocol Version", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
							}

						} else {
							// Any child other than Protocol Version is reported with code 2, and
							// the loop goes on with the next child.
							SBKMIPCommon.__Global.ParsingError(2, "Message contains unknown field(s)", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
						}

					}
				}

			}

			// Validation runs after the loop, so an incomplete item is reported once, after every
			// field was tried.
			if (!(IsSet())) {
				SBKMIPCommon.__Global.ParsingError(5, "Invalid Batch Item", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
			}

		} else {
			SBKMIPCommon.__Global.ParsingError(5, "Wrong Tag Name", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
		}

	}

	/// <summary>
	/// Only an instance of the same class is accepted; the versions are copied through the list's
	/// own Assign into the existing list.
	/// </summary>
	public override void Assign(TElKMIPResponseBatchItem Source) {
		if (!(Source is TElKMIPDiscoverVersionsResponse))
			throw new EElKMIPError("Invalid type cast");
		base.Assign(Source);
		FProtocolVersions.Assign(((Source as TElKMIPDiscoverVersionsResponse).ProtocolVersions));
	}

	public TElKMIPProtocolVersionList ProtocolVersions {
		get {
			return FProtocolVersions;
		}
	}

}

public partial class TElKMIPCancelResponse : TElKMIPResponseBatchItem {
	/// <summary>
	/// Stored as a private copy by the setter and by the four-argument constructor, so later
	/// changes to the caller's array do not reach this object.
	/// </summary>
	protected internal byte[] FAsyncCorrelationValue;
	/// <summary>
	/// Zero means unset; the setter accepts only 1 through 5 and throws EElKMIPError for anything
	/// else, for example 6.
	/// </summary>
	protected internal int FCancellationResult;
	protected internal void SetAsyncCorrelationValue(byte[] Value) {
		FAsyncCorrelationValue = SBBufferUtils.__Global.CloneArray(Value);
	}

	protected internal void SetCancellationResult(int Value) {
		switch (Value) {
			case 1:
			case 2:
			case 3:
			case 4:
			case 5:
				FCancellationResult = Value;
				break;
			default:
				throw new EElKMIPError("Unknown Cancellation Result");
		}
	}

	/// <summary>
	/// Returns to the same state the short constructor leaves, which IsSet treats as incomplete
	/// whenever a payload is required.
	/// </summary>
	protected internal override void Clear() {
		base.Clear();
		FAsyncCorrelationValue = SBUtils.__Global.EmptyArray();
		FCancellationResult = 0;
	}

	public TElKMIPCancelResponse(int ResultStatus, byte[] UniqueID = null)
		: base(25, ResultStatus, UniqueID) {
		FAsyncCorrelationValue = SBUtils.__Global.EmptyArray();
		FCancellationResult = 0;
	}

	/// <summary>
	/// Chains to the short constructor first and then overwrites its defaults; an out-of-range
	/// CancellationResult throws from SetCancellationResult.
	/// </summary>
	public TElKMIPCancelResponse(int ResultStatus, byte[] AsynchronousCorrelationValue, int CancellationResult, byte[] UniqueID = null)
		: this(ResultStatus, UniqueID) {
		FAsyncCorrelationValue = SBBufferUtils.__Global.CloneArray(AsynchronousCorrelationValue);
		SetCancellationResult(CancellationResult);
	}

	/// <summary>
	/// When FResultStatus is 1 the item is complete whatever the payload holds; otherwise it needs
	/// both a nonzero cancellation result and a non-empty correlation value, so result 2 with a
	/// 0-byte value gives false.
	/// </summary>
	public override bool IsSet() {
		bool result;
		if (base.IsSet()) {
			if (FResultStatus == 1) {
				result = true;
			} else {
				if (FCancellationResult > 0) {
					// A null array counts as length 0, so null and empty are treated alike.
					result = (((FAsyncCorrelationValue != null) ? (FAsyncCorrelationValue).Length : 0) > 0);
				} else {
					result = false;
				}
			}
		} else {
			result = false;
		}
		return result;
	}

	public override void SaveToNode(TElKMIPNode ANode) {
		int tmpBatchItemNode;
		if (!(IsSet())) {
			throw new EElKMIPError("Invalid Batch Item");
		}
		base.SaveToNode(ANode);
		if (FResultStatus != 1) {
			tmpBatchItemNode = ANode.AddChildNode(new TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_RESPONSE_PAYLOAD));
			{
				// Both fields are written unconditionally, because the IsSet check above has
				// already required them; the correlation value precedes the cancellation result.
				ANode[tmpBatchItemNode].AddChildNode(new TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_ASYNCHRONOUS_CORRELATION_VALUE
					, 8, FAsyncCorrelationValue));
				ANode[tmpBatchItemNode].AddChildNode(new TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_CANCELLATION_RESULT, 5
					, FCancellationResult, (byte[])null));
			}
		}
	}

	public override void LoadFromNode(TElKMIPNode ANode, bool LiberalMode = true) {
		// Flags record which single-valued fields were already seen, so a second occurrence can be
		// reported as a duplicate.
		bool WasAsyncCorrelationValue = false;
		bool WasCancellationResult = false;
		int i;
		int BatchItemIdx;
		if (SBBufferUtils.__Global.CompareContent(ANode.TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_BATCH_ITEM)) {
			Clear();
			BatchItemIdx = BaseLoadFromNode(ANode, true);
			if (BatchItemIdx > -1) {
				TElKMIPNode tmpBatchItemNode = ANode[BatchItemIdx];
				{
					int stop2 = tmpBatchItemNode.ChildNodesCount - 1;
					for (i = 0; i <= stop2; ++i) {
						if (SBBufferUtils.__Global.CompareContent(tmpBatchItemNode[i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_ASYNCHRONOUS_CORRELATION_VALUE)) {
							// A duplicate is reported with code 3, but the assignment below still
							// runs, so the last occurrence wins.
							if (WasAsyncCorrelationValue) {
								SBKMIPCommon.__Global.ParsingError(3, "Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
							} else {
								WasAsyncCorrelationValue = true;
							}

							FAsyncCorrelationValue = tmpBatchItemNode[i].ValueAsByteArray;
						} else if (SBBufferUtils.__Global.CompareContent(tmpBatchItemNode[i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_CANCELLATION_RESULT)) {
							if (WasCancellationResult) {
								SBKMIPCommon.__Global.ParsingError(3, "Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
							} else {
								WasCancellationResult = true;
							}

							// The value is stored before it is checked, so an out-of-range result
							// such as 9 stays in the field after being reported with code 4; being
							// above zero, it also passes the later IsSet test.
							FCancellationResult = tmpBatchItemNode[i].ValueAsInteger;
							switch (FCancellationResult) {
								case 1:
								case 2:
								case 3:
								case 4:
								case 5:
									break;
								default:
									SBKMIPCommon.__Global.ParsingError(4, "Unknown Cancellation Result", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
									break;
							}

						} else {
							SBKMIPCommon.__Global.ParsingError(2, "Message contains unknown field(s)", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
						}

					}
				}

			}

			if (!(IsSet())) {
				SBKMIPCommon.__Global.ParsingError(5, "Invalid Batch Item", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
			}

		} else {
			SBKMIPCommon.__Global.ParsingError(5, "Wrong Tag Name", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
		}

	}

	/// <summary>
	/// Status fields go through the base first; the cancellation result is then written straight
	/// into the field, bypassing the range check in SetCancellationResult.
	/// </summary>
	public override void Assign(TElKMIPResponseBatchItem Source) {
		if (!(Source is TElKMIPCancelResponse))
			throw new EElKMIPError("Invalid type cast");
		base.Assign(Source);
		SetAsynchronousCorrelationValue((Source as TElKMIPCancelResponse).AsynchronousCorrelationValue);
		FCancellationResult = (Source as TElKMIPCancelResponse).CancellationResult;
	}

	/// <summary>
	/// The setter clones the array, while the getter returns the stored array itself.
	/// </summary>
	public byte[] AsyncCorrelationValue {
		get {
			return FAsyncCorrelationValue;
		}
		set {
			SetAsyncCorrelationValue(value);
		}
	}

	public int CancellationResult {
		get {
			return FCancellationResult;
		}
		set {
			SetCancellationResult(value);
		}
	}

}

/// <summary>
/// Response holding an object identifier, a validity indicator and an optional correlation value.
/// </summary>
public class TElKMIPMACVerifyResponse : TElKMIPResponseBatchItem {
	protected internal string FUniqueIdentifier;
	protected internal int FValidityIndicator;
	protected internal byte[] FCorrelationValue;
	/// <summary>
	/// Only 1, 2 and 3 are accepted; 0, the cleared value, cannot be set through here.
	/// </summary>
	protected internal void SetValidityIndicator(int Value) {
		switch (Value) {
			case 1:
			case 2:
			case 3:
				FValidityIndicator = Value;
				break;
			default:
				throw new EElKMIPError("Unknown Validity Indicator");
		}
	}

	protected internal void SetCorrelationValue(byte[] Value) {
		FCorrelationValue = SBBufferUtils.__Global.CloneArray(Value);
	}

	protected internal override void Clear() {
		base.Clear();
		FUniqueIdentifier = "";
		FValidityIndicator = 0;
		FCorrelationValue = SBUtils.__Global.EmptyArray();
	}

	public TElKMIPMACVerifyResponse(int ResultStatus, byte[] UniqueID = null)
		: base(36, ResultStatus, UniqueID) {
		FUniqueIdentifier = "";
		FValidityIndicator = 0;
		FCorrelationValue = SBUtils.__Global.EmptyArray();
	}

	/// <summary>
	/// Chains to the short constructor; the identifier is stored as given, while the validity
	/// indicator is range-checked and throws on, for example, 4.
	/// </summary>
	public TElKMIPMACVerifyResponse(int ResultStatus, string UniqueIdentifier, int ValidityIndicator, byte[] UniqueID = null)
		: this(ResultStatus, UniqueID) {
		FUniqueIdentifier = UniqueIdentifier;
		SetValidityIndicator(ValidityIndicator);
	}

	public override bool IsSet() {
		bool result;
		// With FResultStatus other than 1, both a non-empty identifier and a positive indicator
		// are required and the correlation value never is; identifier "k1" with indicator 1 and an
		// empty correlation value is complete.
		result = (base.IsSet() && ((FResultStatus != 1) ? (FUniqueIdentifier != "") && (FValidityIndicator > 0) : true));
		return result;
	}

	public override void SaveToNode(TElKMIPNode ANode) {
		int tmpBatchItemNode;
		if (!(IsSet())) {
			throw new EElKMIPError("Invalid Batch Item");
		}
		base.SaveToNode(ANode);
		if (FResultStatus != 1) {
			tmpBatchItemNode = ANode.AddChildNode(new TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_RESPONSE_PAYLOAD));
			{
				ANode[tmpBatchItemNode].AddChildNode(new TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_UNIQUE_IDENTIFIER, 7
					, FUniqueIdentifier));
				ANode[tmpBatchItemNode].AddChildNode(new TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_VALIDITY_INDICATOR, 5
					, FValidityIndicator, (byte[])null));
				// The correlation value is optional and is written only when it holds at least one
				// byte; null and empty both omit it.
				if (((FCorrelationValue != null) ? (FCorrelationValue).Length : 0) > 0) {
					ANode[tmpBatchItemNode].AddChildNode(new TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_CORRELATION_VALUE
						, 8, FCorrelationValue));
				}

			}
		}
	}

	public override void LoadFromNode(TElKMIPNode ANode, bool LiberalMode = true) {
		bool WasUniqueIdentifier = false;
		bool WasValidityIndicator = false;
		bool WasCorrelationValue = false;
		int i;
		int BatchItemIdx;
		if (SBBufferUtils.__Global.CompareContent(ANode.TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_BATCH_ITEM)) {
			Clear();
			BatchItemIdx = BaseLoadFromNode(ANode, true);
			if (BatchItemIdx > -1) {
				TElKMIPNode tmpBatchItemNode = ANode[BatchItemIdx];
				{
					int stop3 = tmpBatchItemNode.ChildNodesCount - 1;
					for (i = 0; i <= stop3; ++i) {
						if (SBBufferUtils.__Global.CompareContent(tmpBatchItemNode[i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_UNIQUE_IDENTIFIER)) {
							if (WasUniqueIdentifier) {
								SBKMIPCommon.__Global.ParsingError(3, "Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
							} else {
								WasUniqueIdentifier = true;
							}

							// Duplicates are reported, yet each occurrence overwrites the field,
							// so the last identifier read is kept.
							FUniqueIdentifier = tmpBatchItemNode[i].ValueAsString;
						} else if (SBBufferUtils.__Global.CompareContent(tmpBatchItemNode[i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_VALIDITY_INDICATOR)) {
							if (WasValidityIndicator) {
								SBKMIPCommon.__Global.ParsingError(3, "Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
							} else {
								WasValidityIndicator = true;
							}

							// As with the cancellation result, the value is kept even when
							// reported as unknown with code 4, and any positive value satisfies
							// IsSet.
							FValidityIndicator = tmpBatchItemNode[i].ValueAsInteger;
							switch (FValidityIndicator) {
								case 1:
								case 2:
								case 3:
									break;
								default:
									SBKMIPCommon.__Global.ParsingError(4, "Unknown Validity Indicator", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
									break;
							}

						} else if (SBBufferUtils.__Global.CompareContent(tmpBatchItemNode[i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_CORRELATION_VALUE)) {
							if (WasCorrelationValue) {
								SBKMIPCommon.__Global.ParsingError(3, "Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
							} else {
								WasCorrelationValue = true;
							}

							FCorrelationValue = tmpBatchItemNode[i].ValueAsByteArray;
						} else {
							SBKMIPCommon.__Global.ParsingError(2, "Message contains unknown field(s)", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
						}

					}
				}

			}

			if (!(IsSet())) {
				SBKMIPCommon.__Global.ParsingError(5, "Invalid Batch Item", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
			}

		} else {
			SBKMIPCommon.__Global.ParsingError(5, "Wrong Tag Name", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
		}

	}

	public override void Assign(TElKMIPResponseBatchItem Source) {
		if (!(Source is TElKMIPMACVerifyResponse))
			throw new EElKMIPError("Invalid type cast");
		base.Assign(Source);
		// The correlation value is cloned through SetCorrelationValue, but the validity indicator
		// is copied without the range check.
		FUniqueIdentifier = (Source as TElKMIPMACVerifyResponse).UniqueIdentifier;
		SetCorrelationValue((Source as TElKMIPMACVerifyResponse).CorrelationValue);
		FValidityIndicator = (Source as TElKMIPMACVerifyResponse).ValidityIndicator;
	}

	public string UniqueIdentifier {
		get {
			return FUniqueIdentifier;
		}
		set {
			FUniqueIdentifier = value;
		}
	}

	public int ValidityIndicator {
		get {
			return FValidityIndicator;
		}
		set {
			SetValidityIndicator(value);
		}
	}

	public byte[] CorrelationValue {
		get {
			return FCorrelationValue;
		}
		set {
			SetCorrelationValue(value);
		}
	}

}

/// <summary>
/// Response holding a list of identifiers plus an optional template attribute.
/// </summary>
public class TElKMIPCreateSplitKeyResponse : TElKMIPResponseBatchItem {
	protected internal TElKMIPTemplateAttribute FTemplateAttribute;
	/// <summary>
	/// Owned list, filled through AddUniqueIdentifier and read through the indexer and
	/// UniqueIdentifiersCount.
	/// </summary>
	protected internal TElStringList FUniqueIdentifiers;
	protected internal string GetUniqueIdentifiers(int Index) {
		string result;
		// Only the upper bound is checked here: with two entries, index 2 throws EElKMIPError.
		if (Index < (FUniqueIdentifiers.Count)) {
			result = FUniqueIdentifiers[Index];
		} else {
			throw new EElKMIPError("List index out of bounds");
		}

		return result;
	}

	protected internal int GetUniqueIdentifiersCount() {
		int result;
		result = FUniqueIdentifiers.Count;
		return result;
	}

	/// <summary>
	/// Both owned objects are emptied in place, so a TemplateAttribute instance handed out earlier
	/// stays the one in use.
	/// </summary>
	protected internal override void Clear() {
		base.Clear();
		FUniqueIdentifiers.Clear();
		FTemplateAttribute.Clear();
	}

	public TElKMIPCreateSplitKeyResponse(int ResultStatus, byte[] UniqueID = null)
		: base(40, ResultStatus, UniqueID) {
		FUniqueIdentifiers = new TElStringList();
		FTemplateAttribute = new TElKMIPTemplateAttribute();
	}

	/// <summary>
	/// Releases the template attribute and then the identifier list, each through an object local,
	/// before the base cleanup.
	/// </summary>
	public override void Destroy() {
		object __tempObject6 = FTemplateAttribute;
		SBUtils.__Global.FreeAndNil(ref __tempObject6);
		FTemplateAttribute = (TElKMIPTemplateAttribute)__tempObject6;
		object __tempObject7 = FUniqueIdentifiers;
		SBUtils.__Global.FreeAndNil(ref __tempObject7);
		FUniqueIdentifiers = (TElStringList)__tempObject7;
		base.Destroy();
	}

	public override bool IsSet() {
		bool result;
		// With FResultStatus other than 1 at least one identifier is needed; with none, SaveToNode
		// throws "Invalid Batch Item".
		result = base.IsSet() && ((FResultStatus != 1) ? FUniqueIdentifiers.Count > 0 : true);
		return result;
	}

	public override void SaveToNode(TElKMIPNode ANode) {
		int i;
		int tmpBatchItemNode;
		if (!(IsSet())) {
			throw new EElKMIPError("Invalid Batch Item");
		}
		base.SaveToNode(ANode);
		if (FResultStatus != 1) {
			tmpBatchItemNode = ANode.AddChildNode(new TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_RESPONSE_PAYLOAD));
			{
				int stop = FUniqueIdentifiers.Count - 1;
				// Writes one Unique Identifier child per list entry, in list order and ahead of
				// any template attribute.
				for (i = 0; i <= stop; ++i) {
					ANode[tmpBatchItemNode].AddChildNode(new TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_UNIQUE_IDENTIFIER
						, 7, FUniqueIdentifiers[i]));
				}
			}

			// The template attribute is optional: it is written into a fresh empty child only when
			// its own IsSet passes, using the default template attribute type.
			if (FTemplateAttribute.IsSet()) {
				FTemplateAttribute.SaveToNode(ANode[tmpBatchItemNode][ANode[tmpBatchItemNode].AddChildNode(null)], TSBKMIPTemplateAttributeType.tatDefault);
			}

		}
	}

	public override void LoadFromNode(TElKMIPNode ANode, bool LiberalMode = true) {
		bool WasTemplateAttribute = false;
		int i;
		int BatchItemIdx;
		if (SBBufferUtils.__Global.CompareContent(ANode.TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_BATCH_ITEM)) {
			Clear();
			BatchItemIdx = BaseLoadFromNode(ANode, true);
			if (BatchItemIdx > -1) {
				TElKMIPNode tmpBatchItemNode = ANode[BatchItemIdx];
				{
					int stop4 = tmpBatchItemNode.ChildNodesCount - 1;
					for (i = 0; i <= stop4; ++i) {
						if (SBBufferUtils.__Global.CompareContent(tmpBatchItemNode[i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_UNIQUE_IDENTIFIER)) {
							// Identifiers may repeat, so each occurrence is appended and none is
							// reported as a duplicate.
							AddUniqueIdentifier(tmpBatchItemNode[i].ValueAsString);
						} else if (SBBufferUtils.__Global.CompareContent(tmpBatchItemNode[i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_TEMPLATE_ATTRIBUTE)) {
							if (WasTemplateAttribute) {
								SBKMIPCommon.__Global.ParsingError(3, "Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
							} else {
								WasTemplateAttribute = true;
							}

							// A second template attribute is reported as a duplicate, but it is
							// still loaded into the same object, over the first.
							try {
								// The nested attribute is loaded without LiberalMode; any
								// exception it throws becomes a code 5 report instead of leaving
								// this method.
								FTemplateAttribute.LoadFromNode(tmpBatchItemNode[i]);
							} catch (Exception E) {
								SBKMIPCommon.__Global.ParsingError(5, "Invalid Attribute", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
							}

						} else {
							SBKMIPCommon.__Global.ParsingError(2, "Message contains unknown field(s)", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
						}

					}
				}

			}

			if (!(IsSet())) {
				SBKMIPCommon.__Global.ParsingError(5, "Invalid Batch Item", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
			}

		} else {
			SBKMIPCommon.__Global.ParsingError(5, "Wrong Tag Name", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
		}

	}

	public override void Assign(TElKMIPResponseBatchItem Source) {
		if (!(Source is TElKMIPCreateSplitKeyResponse))
			throw new EElKMIPError("Invalid type cast");
		base.Assign(Source);
		// Reads the source's list field directly; both the list and the template attribute are
		// copied through their own Assign into this object's existing instances.
		FUniqueIdentifiers.Assign(((Source as TElKMIPCreateSplitKeyResponse).FUniqueIdentifiers));
		FTemplateAttribute.Assign(((Source as TElKMIPCreateSplitKeyResponse).TemplateAttribute));
	}

	public void RemoveUniqueIdentifier(int Index) {
		FUniqueIdentifiers.RemoveAt(Index);
	}

	/// <summary>
	/// Returns the index the list gives the new entry.
	/// </summary>
	public int AddUniqueIdentifier(string UniqueIdentifier) {
		int result;
		result = FUniqueIdentifiers.Add(UniqueIdentifier);
		return result;
	}

	public void ClearUniqueIdentifiers() {
		FUniqueIdentifiers.Clear();
	}

	/// <summary>
	/// Specifies the entry to retrieve.
	/// </summary>
	[System.Runtime.CompilerServices.IndexerName("UniqueIdentifiers")]
	public string this[int Index] {
		get {
			return GetUniqueIdentifiers(Index);
		}
	}

	/// <summary>
	/// The number of entries on this batch item.
	/// </summary>
	public int UniqueIdentifiersCount {
		get {
			return GetUniqueIdentifiersCount();
		}
	}

	public TElKMIPTemplateAttribute TemplateAttribute {
		get {
			return FTemplateAttribute;
		}
	}

}

/// <summary>
/// Response holding a single identifier plus an optional template attribute.
/// </summary>
public class TElKMIPJoinSplitKeyResponse : TElKMIPResponseBatchItem {
	protected internal string FUniqueIdentifier;
	protected internal TElKMIPTemplateAttribute FTemplateAttribute;
	protected internal override void Clear() {
		base.Clear();
		FUniqueIdentifier = "";
		FTemplateAttribute.Clear();
	}

	/// <summary>
	/// Here the identifier can be given in the short constructor; its default empty string leaves
	/// the item incomplete unless FResultStatus is 1.
	/// </summary>
	public TElKMIPJoinSplitKeyResponse(int ResultStatus, string UniqueIdentifier = "", byte[] UniqueID = null)
		: base(41, ResultStatus, UniqueID) {
		FUniqueIdentifier = UniqueIdentifier;
		FTemplateAttribute = new TElKMIPTemplateAttribute();
	}

	public override void Destroy() {
		object __tempObject8 = FTemplateAttribute;
		SBUtils.__Global.FreeAndNil(ref __tempObject8);
		FTemplateAttribute = (TElKMIPTemplateAttribute)__tempObject8;
		base.Destroy();
	}

	public override bool IsSet() {
		bool result;
		// For example, FResultStatus 0 with an empty identifier gives false, and SaveToNode would
		// then throw.
		result = base.IsSet() && ((FResultStatus != 1) ? (FUniqueIdentifier != "") : true);
		return result;
	}

	public override void SaveToNode(TElKMIPNode ANode) {
		int tmpBatchItemNode;
		if (!(IsSet())) {
			throw new EElKMIPError("Invalid Batch Item");
		}
		base.SaveToNode(ANode);
		if (FResultStatus != 1) {
			tmpBatchItemNode = ANode.AddChildNode(new TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_RESPONSE_PAYLOAD));
			{
				ANode[tmpBatchItemNode].AddChildNode(new TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_UNIQUE_IDENTIFIER, 7
					, FUniqueIdentifier));
				// Same optional handling as in the Create Split Key response: written into a new
				// child only when the attribute reports itself set.
				if (FTemplateAttribute.IsSet()) {
					FTemplateAttribute.SaveToNode(ANode[tmpBatchItemNode][ANode[tmpBatchItemNode].AddChildNode(null)], TSBKMIPTemplateAttributeType.tatDefault);
				}

			}
		}
	}

	public override void LoadFromNode(TElKMIPNode ANode, bool LiberalMode = true) {
		bool WasUniqueIdentifier = false;
		bool WasTemplateAttribute = false;
		int i;
		int BatchItemIdx;
		if (SBBufferUtils.__Global.CompareContent(ANode.TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_BATCH_ITEM)) {
			Clear();
			BatchItemIdx = BaseLoadFromNode(ANode, true);
			if (BatchItemIdx > -1) {
				TElKMIPNode tmpBatchItemNode = ANode[BatchItemIdx];
				{
					int stop5 = tmpBatchItemNode.ChildNodesCount - 1;
					for (i = 0; i <= stop5; ++i) {
						if (SBBufferUtils.__Global.CompareContent(tmpBatchItemNode[i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_UNIQUE_IDENTIFIER)) {
							if (WasUniqueIdentifier) {
								SBKMIPCommon.__Global.ParsingError(3, "Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
							} else {
								WasUniqueIdentifier = true;
							}

							// Each occurrence overwrites the field, so after a reported duplicate
							// the last identifier read is kept.
							FUniqueIdentifier = tmpBatchItemNode[i].ValueAsString;
						} else if (SBBufferUtils.__Global.CompareContent(tmpBatchItemNode[i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_TEMPLATE_ATTRIBUTE)) {
							if (WasTemplateAttribute) {
								SBKMIPCommon.__Global.ParsingError(3, "Message contains duplicate fields", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
							} else {
								WasTemplateAttribute = true;
							}

							try {
								FTemplateAttribute.LoadFromNode(tmpBatchItemNode[i]);
							} catch (Exception E) {
								SBKMIPCommon.__Global.ParsingError(5, "Invalid Attribute", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
							}

						} else {
							SBKMIPCommon.__Global.ParsingError(2, "Message contains unknown field(s)", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
						}

					}
				}

			}

			if (!(IsSet())) {
				SBKMIPCommon.__Global.ParsingError(5, "Invalid Batch Item", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
			}

		} else {
			SBKMIPCommon.__Global.ParsingError(5, "Wrong Tag Name", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
		}

	}

	public override void Assign(TElKMIPResponseBatchItem Source) {
		if (!(Source is TElKMIPJoinSplitKeyResponse))
			throw new EElKMIPError("Invalid type cast");
		base.Assign(Source);
		// The identifier string is copied directly, while the template attribute is copied through
		// Assign into the existing instance.
		FUniqueIdentifier = (Source as TElKMIPJoinSplitKeyResponse).UniqueIdentifier;
		FTemplateAttribute.Assign(((Source as TElKMIPJoinSplitKeyResponse).TemplateAttribute));
	}

	public string UniqueIdentifier {
		get {
			return FUniqueIdentifier;
		}
		set {
			FUniqueIdentifier = value;
		}
	}

	public TElKMIPTemplateAttribute TemplateAttribute {
		get {
			return FTemplateAttribute;
		}
	}

}
}
