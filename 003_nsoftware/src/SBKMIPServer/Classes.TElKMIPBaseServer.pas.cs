/*
 * Builds server-side KMIP response batch items for the Discover Versions, Cancel, Encrypt, Decrypt
 * and Sign operations. Each public method first writes its arguments to the global dumper when one
 * is active. It then appends a batch item to the FResponseMessage field through AddBatchItem,
 * fills the common fields and the operation-specific fields through a cast to the matching
 * response class, and checks completeness with IsSet. An incomplete item is removed before
 * EElKMIPError is thrown, so a failed call leaves the response message without that entry. The
 * methods share no state beyond FResponseMessage, so successive calls add items in call order and
 * each call touches only the index it got back.
 */
using SBBaseClasses;
using SBDumper;
using SBUtils;
using SBKMIPMessage;
using SBKMIPCommon;
using SBKMIPOperations;
using SBStrUtils;
using SBKMIPConstants;
using Global = SBDumper.__Global;
using StrUtils = SBStrUtils.__Global;

#pragma warning disable CS0067

namespace SBKMIPServer
{
	/// <summary>
	/// Base class for all KMIP-related server-side logic implementation.
	/// </summary>
	public abstract partial class TElKMIPBaseServer : TSBComponentBase
	{
        /// <summary>
        /// Fills the response message with data for Discover Versions operation
        /// </summary>
        /// <param name="ResultStatus">Operation result</param>
        /// <param name="ProtocolVersions">List of supported protocol versions</param>
        /// <param name="UniqueID">Unique ID, if available</param>
        /// <param name="MessageExtension">Message extension, if any</param>
        /// <param name="AsynchronousCorrelationValue">Asynchronous correlation value, if any</param>
		public void DiscoverVersions(int ResultStatus, TElKMIPProtocolVersionList ProtocolVersions = null, byte[] UniqueID = null, TElKMIPMessageExtension MessageExtension = null, byte[] AsynchronousCorrelationValue = null)
		{
			// Index of the new batch item inside FResponseMessage; every later access in this
			// method goes through it, so it is only meaningful once AddBatchItem below has
			// returned.
			int RespIndex;

			// Logging runs only when a global dumper exists and its level is not ddlNone; this
			// block only reads the arguments, so skipping it never changes the response item that
			// is built afterwards.
			if (Global.Dumper() != null && Global.Dumper().Level != TSBDumperDetailLevel.ddlNone)
			{
				Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "DiscoverVersions", "Creating response message with result for Discover Versions request");
				Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "DiscoverVersions", "ResultStatus: " + StrUtils.IntToStr(ResultStatus));

				// A null list and an empty list take the same branch and both log the NULL text,
				// so the log does not distinguish them.
				if (ProtocolVersions != null && ProtocolVersions.Count > 0)
				{
					Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "DiscoverVersions", "Protocol Versions:");
					
					// Each entry yields two lines, Major then Minor; for example a list holding
					// versions 1.2 and 1.4 logs Major: 1, Minor: 2, Major: 1, Minor: 4.
					for (var i = 0; i < ProtocolVersions.Count; i++)
					{
						Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "DiscoverVersions", "Major: " + StrUtils.IntToStr(ProtocolVersions[i].Major));
						Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "DiscoverVersions", "Minor: " + StrUtils.IntToStr(ProtocolVersions[i].Minor));
					}
				}
				else
				{
					Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "DiscoverVersions", "Protocol Versions: NULL");
				}

				Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "DiscoverVersions", "UniqueID:");
				// The length falls back to 0 when the array is null so that no null reference is
				// dereferenced here; the byte values go out at ddlTrace, a different level from
				// the ddlDebug label above.
				Global.Dumper().WriteBinary(TSBDumperDetailLevel.ddlTrace, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "DiscoverVersions", UniqueID, 0, UniqueID != null ? UniqueID.Length : 0);

				Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "DiscoverVersions", "Asynchronous Correlation Value:");
				Global.Dumper().WriteBinary(TSBDumperDetailLevel.ddlTrace, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "DiscoverVersions", AsynchronousCorrelationValue, 0, AsynchronousCorrelationValue != null ? AsynchronousCorrelationValue.Length : 0);
			}

			// AddBatchItem appends an item for the given operation code and result status and
			// returns its index; the cast below relies on the item created for 30 being a
			// TElKMIPDiscoverVersionsResponse, otherwise the as cast yields null and the following
			// member access throws NullReferenceException.
			RespIndex = FResponseMessage.AddBatchItem(30, ResultStatus);
			// UniqueID is stored as given, null included, so omitting it leaves the item with a
			// null UniqueID.
			FResponseMessage[RespIndex].UniqueID = UniqueID;
			(FResponseMessage[RespIndex] as TElKMIPDiscoverVersionsResponse).ProtocolVersions.Assign(ProtocolVersions);

			// Only a non-null extension is assigned, so passing null keeps whatever extension the
			// new item was created with.
			if (MessageExtension != null)
			{
				FResponseMessage[RespIndex].MessageExtension = MessageExtension;
			}

			// Unlike the extension, the correlation value is written unconditionally, so a null
			// argument is stored as null.
			FResponseMessage[RespIndex].AsynchronousCorrelationValue = AsynchronousCorrelationValue;

			// This check must come after every field has been written; run earlier, it would judge
			// an item that is still being filled and reject valid calls.
			if (FResponseMessage[RespIndex].IsSet() == false)
			{
				// The item is removed before throwing so the response message keeps no half-built
				// entry, and indices returned by later AddBatchItem calls are not shifted by a
				// leftover.
				FResponseMessage.RemoveBatchItem(RespIndex);
				throw new EElKMIPError("Required parameters are not specified");
			}
		}


		/// <summary>
		/// Fills the response message with data for Cancel operation
		/// </summary>
        /// <param name="ResultStatus">Operation result</param>
        /// <param name="AsynchronousCorrelationValue">Asynchronous correlation value from reuqest</param>
        /// <param name="CancellationResult">Cancellation result</param>
        /// <param name="UniqueID">Unique ID, if available</param>
        /// <param name="MessageExtension">Message extension, if any</param>
		public void Cancel(int ResultStatus, byte[] AsynchronousCorrelationValue, int CancellationResult, byte[] UniqueID = null, TElKMIPMessageExtension MessageExtension = null)
		{
			int RespIndex;

			// Same dumper gate as in DiscoverVersions: logging only, with no effect on the item
			// built below.
			if (Global.Dumper() != null && Global.Dumper().Level != TSBDumperDetailLevel.ddlNone)
			{
				Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "Cancel", "Creating response message with result for Cancel request");
				Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "Cancel", "ResultStatus: " + StrUtils.IntToStr(ResultStatus));
				// CancellationResult is logged as its decimal value; this method does not check
				// its range before storing it.
				Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "Cancel", "Cancellation Result: " + StrUtils.IntToStr(CancellationResult));

				Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "Cancel", "UniqueID:");
				// A null UniqueID is passed with length 0, so the conditional never dereferences
				// the null array.
				Global.Dumper().WriteBinary(TSBDumperDetailLevel.ddlTrace, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "Cancel", UniqueID, 0, UniqueID != null ? UniqueID.Length : 0);

				Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "Cancel", "Asynchronous Correlation Value:");
				Global.Dumper().WriteBinary(TSBDumperDetailLevel.ddlTrace, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "Cancel", AsynchronousCorrelationValue, 0, AsynchronousCorrelationValue != null ? AsynchronousCorrelationValue.Length : 0);
			}

			// Code 25 must make AddBatchItem create a TElKMIPCancelResponse, because the two casts
			// below treat the item at RespIndex as one; a different type would make the cast yield
			// null and the next assignment throw.
			RespIndex = FResponseMessage.AddBatchItem(25, ResultStatus);
			// Set before the extension and correlation fields so that all writes land on the same
			// item before IsSet runs.
			FResponseMessage[RespIndex].UniqueID = UniqueID;
			(FResponseMessage[RespIndex] as TElKMIPCancelResponse).AsynchronousCorrelationValue = AsynchronousCorrelationValue;
			(FResponseMessage[RespIndex] as TElKMIPCancelResponse).CancellationResult = CancellationResult;

			// A null extension is skipped, leaving the new item's default in place.
			if (MessageExtension != null)
			{
				FResponseMessage[RespIndex].MessageExtension = MessageExtension;
			}

			// The same value was already written through the Cancel-specific cast above; this line
			// writes it again through the base item type, so the item carries the caller's value
			// either way.
			FResponseMessage[RespIndex].AsynchronousCorrelationValue = AsynchronousCorrelationValue;

			// Completeness is checked only after all fields, including CancellationResult, have
			// been written.
			if (FResponseMessage[RespIndex].IsSet() == false)
			{
				// Removing the item first keeps FResponseMessage unchanged by a call that ends in
				// EElKMIPError.
				FResponseMessage.RemoveBatchItem(RespIndex);
				throw new EElKMIPError("Required parameters are not specified");
			}
		}

		/// <summary>
		/// Fills the response message with data for Encrypt operation
		/// </summary>
        /// <param name="ResultStatus">Operation result</param>
        /// <param name="UniqueIdentifier">Unique identifier of a key used at encryption</param>
        /// <param name="Data">Encrypted data, if any</param>
        /// <param name="IVCounterNonce">Initial Vector, Nonce or Counter, if any</param>
        /// <param name="CorrelationValue">Correlation value from request</param>
		/// <param name="UniqueID">Unique ID, if available</param>
		/// <param name="MessageExtension">Message extension, if any</param>
		/// <param name="AsynchronousCorrelationValue">Asynchronous correlation value, if any</param>
		public void Encrypt(int ResultStatus, string UniqueIdentifier, byte[] Data = null, byte[] IVCounterNonce = null, byte[] CorrelationValue = null, byte[] UniqueID = null, TElKMIPMessageExtension MessageExtension = null, byte[] AsynchronousCorrelationValue = null)
		{
			int RespIndex;

			// Logging is skipped entirely without a dumper or at ddlNone, so none of the values
			// below are formatted in that case.
			if (Global.Dumper() != null && Global.Dumper().Level != TSBDumperDetailLevel.ddlNone)
			{
				Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "Encrypt", "Creating response message with result of encryption operation");
				Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "Encrypt", "ResultStatus: " + StrUtils.IntToStr(ResultStatus));
				// A null UniqueIdentifier concatenates as empty text, so this line is still
				// written.
				Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "Encrypt", "UniqueIdentifier: " + UniqueIdentifier);

				// The label goes out at ddlTrace and the payload bytes at ddlExtraTrace, a
				// different level from the IV and correlation bytes, so the data content can be
				// logged separately from the other binary fields.
				Global.Dumper().WriteString(TSBDumperDetailLevel.ddlTrace, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "Encrypt", "Data:");
				Global.Dumper().WriteBinary(TSBDumperDetailLevel.ddlExtraTrace, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "Encrypt", Data, 0, Data != null ? Data.Length : 0);

				Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "Encrypt", "IV/Counter/Nonce:");
				// IVCounterNonce may be null; its length then falls back to 0 for the dump.
				Global.Dumper().WriteBinary(TSBDumperDetailLevel.ddlTrace, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "Encrypt", IVCounterNonce, 0, IVCounterNonce != null ? IVCounterNonce.Length : 0);

				Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "Encrypt", "CorrelationValue:");
				Global.Dumper().WriteBinary(TSBDumperDetailLevel.ddlTrace, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "Encrypt", CorrelationValue, 0, CorrelationValue != null ? CorrelationValue.Length : 0);

				Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "Encrypt", "UniqueID:");
				Global.Dumper().WriteBinary(TSBDumperDetailLevel.ddlTrace, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "Encrypt", UniqueID, 0, UniqueID != null ? UniqueID.Length : 0);

				Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "Encrypt", "Asynchronous Correlation Value:");
				Global.Dumper().WriteBinary(TSBDumperDetailLevel.ddlTrace, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "Encrypt", AsynchronousCorrelationValue, 0, AsynchronousCorrelationValue != null ? AsynchronousCorrelationValue.Length : 0);
			}

			// Code 31 must yield a TElKMIPEncryptResponse for the four casts below; each cast
			// re-reads the item at RespIndex, so all four assignments act on the same object.
			RespIndex = FResponseMessage.AddBatchItem(31, ResultStatus);
			FResponseMessage[RespIndex].UniqueID = UniqueID;
			(FResponseMessage[RespIndex] as TElKMIPEncryptResponse).UniqueIdentifier = UniqueIdentifier;
			(FResponseMessage[RespIndex] as TElKMIPEncryptResponse).Data = Data;
			(FResponseMessage[RespIndex] as TElKMIPEncryptResponse).IVCounterNonce = IVCounterNonce;
			(FResponseMessage[RespIndex] as TElKMIPEncryptResponse).CorrelationValue = CorrelationValue;

			// Passing null keeps the item's existing extension rather than clearing it.
			if (MessageExtension != null)
			{
				FResponseMessage[RespIndex].MessageExtension = MessageExtension;
			}

			// Written even when null, unlike MessageExtension.
			FResponseMessage[RespIndex].AsynchronousCorrelationValue = AsynchronousCorrelationValue;

			// Runs after UniqueIdentifier, Data, IVCounterNonce and CorrelationValue are all set,
			// so IsSet sees the finished item.
			if (FResponseMessage[RespIndex].IsSet() == false)
			{
				// The item is taken out again before the exception, so a rejected Encrypt result
				// leaves no entry in the response.
				FResponseMessage.RemoveBatchItem(RespIndex);
				throw new EElKMIPError("Required parameters are not specified");
			}
		}

		/// <summary>
		/// Fills the response message with data for Decrypt operation
		/// </summary>
        /// <param name="ResultStatus">Operation result</param>
        /// <param name="UniqueIdentifier">Unique identifier of a key used for decryption</param>
        /// <param name="Data">Decrypted data, if any</param>
        /// <param name="CorrelationValue">Correlation value from request</param>
		/// <param name="UniqueID">Unique ID, if available</param>
		/// <param name="MessageExtension">Message extension, if any</param>
		/// <param name="AsynchronousCorrelationValue">Asynchronous correlation value, if any</param>
		public void Decrypt(int ResultStatus, string UniqueIdentifier, byte[] Data = null, byte[] CorrelationValue = null, byte[] UniqueID = null, TElKMIPMessageExtension MessageExtension = null, byte[] AsynchronousCorrelationValue = null)
		{
			int RespIndex;

			// Same gate as the other methods; logging never alters the item.
			if (Global.Dumper() != null && Global.Dumper().Level != TSBDumperDetailLevel.ddlNone)
			{
				Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "Decrypt", "Creating response message with result of decryption operation");
				Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "Decrypt", "ResultStatus: " + StrUtils.IntToStr(ResultStatus));
				// A null UniqueIdentifier logs as an empty value after the label.
				Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "Decrypt", "UniqueIdentifier: " + UniqueIdentifier);

				// The decrypted bytes are dumped at ddlExtraTrace, unlike the ddlTrace used for
				// the correlation and ID bytes, so they can be logged separately from those
				// fields.
				Global.Dumper().WriteString(TSBDumperDetailLevel.ddlTrace, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "Decrypt", "Data:");
				Global.Dumper().WriteBinary(TSBDumperDetailLevel.ddlExtraTrace, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "Decrypt", Data, 0, Data != null ? Data.Length : 0);

				Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "Decrypt", "CorrelationValue:");
				Global.Dumper().WriteBinary(TSBDumperDetailLevel.ddlTrace, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "Decrypt", CorrelationValue, 0, CorrelationValue != null ? CorrelationValue.Length : 0);

				Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "Decrypt", "UniqueID:");
				Global.Dumper().WriteBinary(TSBDumperDetailLevel.ddlTrace, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "Decrypt", UniqueID, 0, UniqueID != null ? UniqueID.Length : 0);

				Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "Decrypt", "Asynchronous Correlation Value:");
				Global.Dumper().WriteBinary(TSBDumperDetailLevel.ddlTrace, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "Decrypt", AsynchronousCorrelationValue, 0, AsynchronousCorrelationValue != null ? AsynchronousCorrelationValue.Length : 0);
			}

			// Code 32 must produce a TElKMIPDecryptResponse, since the three casts below depend on
			// it; there is no IV field here, unlike Encrypt.
			RespIndex = FResponseMessage.AddBatchItem(32, ResultStatus);
			// Null is stored as null; there is no default substitution for UniqueID.
			FResponseMessage[RespIndex].UniqueID = UniqueID;
			(FResponseMessage[RespIndex] as TElKMIPDecryptResponse).UniqueIdentifier = UniqueIdentifier;
			(FResponseMessage[RespIndex] as TElKMIPDecryptResponse).Data = Data;
			(FResponseMessage[RespIndex] as TElKMIPDecryptResponse).CorrelationValue = CorrelationValue;

			// A null extension is ignored, so the item keeps the extension it was created with.
			if (MessageExtension != null)
			{
				FResponseMessage[RespIndex].MessageExtension = MessageExtension;
			}

			// Assigned unconditionally, so null clears this field on the item.
			FResponseMessage[RespIndex].AsynchronousCorrelationValue = AsynchronousCorrelationValue;

			// The check follows all assignments; moving it earlier would reject items that are
			// still being filled.
			if (FResponseMessage[RespIndex].IsSet() == false)
			{
				// Removing before throwing keeps the batch free of the incomplete Decrypt item.
				FResponseMessage.RemoveBatchItem(RespIndex);
				throw new EElKMIPError("Required parameters are not specified");
			}
		}

		/// <summary>
		/// Fills the response message with data for Sign operation
		/// </summary>
        /// <param name="ResultStatus">Operation result</param>
        /// <param name="UniqueIdentifier">Unique identifier of a key used for signing</param>
        /// <param name="SignatureData">Signature data, if any</param>
        /// <param name="CorrelationValue">Correlation value from request</param>
		/// <param name="UniqueID">Unique ID, if available</param>
		/// <param name="MessageExtension">Message extension, if any</param>
		/// <param name="AsynchronousCorrelationValue">Asynchronous correlation value, if any</param>
		public void Sign(int ResultStatus, string UniqueIdentifier, byte[] SignatureData = null, byte[] CorrelationValue = null, byte[] UniqueID = null, TElKMIPMessageExtension MessageExtension = null, byte[] AsynchronousCorrelationValue = null)
		{
			int RespIndex;

			// Logging is bypassed unless a dumper is present and its level is not ddlNone.
			if (Global.Dumper() != null && Global.Dumper().Level != TSBDumperDetailLevel.ddlNone)
			{
				Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "Sign", "Creating response message with result of signing operation");
				Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "Sign", "ResultStatus: " + StrUtils.IntToStr(ResultStatus));
				Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "Sign", "UniqueIdentifier: " + UniqueIdentifier);

				// Signature bytes are dumped at ddlExtraTrace while their label uses ddlTrace,
				// matching how Encrypt and Decrypt treat their Data payloads.
				Global.Dumper().WriteString(TSBDumperDetailLevel.ddlTrace, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "Sign", "Signature Data:");
				Global.Dumper().WriteBinary(TSBDumperDetailLevel.ddlExtraTrace, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "Sign", SignatureData, 0, SignatureData != null ? SignatureData.Length : 0);

				Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "Sign", "CorrelationValue:");
				Global.Dumper().WriteBinary(TSBDumperDetailLevel.ddlTrace, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "Sign", CorrelationValue, 0, CorrelationValue != null ? CorrelationValue.Length : 0);

				Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "Sign", "UniqueID:");
				Global.Dumper().WriteBinary(TSBDumperDetailLevel.ddlTrace, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "Sign", UniqueID, 0, UniqueID != null ? UniqueID.Length : 0);

				Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "Sign", "Asynchronous Correlation Value:");
				Global.Dumper().WriteBinary(TSBDumperDetailLevel.ddlTrace, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "Sign", AsynchronousCorrelationValue, 0, AsynchronousCorrelationValue != null ? AsynchronousCorrelationValue.Length : 0);
			}

			// Code 33 must make AddBatchItem create a TElKMIPSignResponse, because the three casts
			// below read the item at RespIndex as one.
			RespIndex = FResponseMessage.AddBatchItem(33, ResultStatus);
			// Assigned first, with null stored as null, before the Sign-specific fields.
			FResponseMessage[RespIndex].UniqueID = UniqueID;
			(FResponseMessage[RespIndex] as TElKMIPSignResponse).UniqueIdentifier = UniqueIdentifier;
			(FResponseMessage[RespIndex] as TElKMIPSignResponse).SignatureData = SignatureData;
			(FResponseMessage[RespIndex] as TElKMIPSignResponse).CorrelationValue = CorrelationValue;

			// Only a non-null extension replaces the item's own.
			if (MessageExtension != null)
			{
				FResponseMessage[RespIndex].MessageExtension = MessageExtension;
			}

			// Stored whether or not it is null.
			FResponseMessage[RespIndex].AsynchronousCorrelationValue = AsynchronousCorrelationValue;

			// IsSet is consulted only once every Sign field has been written.
			if (FResponseMessage[RespIndex].IsSet() == false)
			{
				// The incomplete item is removed before the exception so the response message
				// holds no partial Sign entry.
				FResponseMessage.RemoveBatchItem(RespIndex);
				throw new EElKMIPError("Required parameters are not specified");
			}
		}
	}
}
