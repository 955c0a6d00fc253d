/*
 * Adds Create Split Key and Join Split Key results to the server's pending response message, and
 * exposes the connection ID, the read-only flag, the response message and indexed request items.
 * Both builder methods follow the same path. They first trace their arguments when a dumper is
 * active, then append a batch item to FResponseMessage and fill its common and operation-specific
 * fields. Last, they call IsSet on the item; if it reports incomplete, the item is removed and an
 * EElKMIPError is thrown. FResponseMessage is the shared state: the builders append to it and
 * ResponseMessage hands out the same object.
 */
using System.Runtime.CompilerServices;
using SBBaseClasses;
using SBDumper;
using SBKMIPAttributes;
using SBKMIPConstants;
using SBKMIPMessage;
using SBKMIPOperations;

namespace SBKMIPServer
{
	public abstract partial class TElKMIPBaseServer : TSBComponentBase
	{
        /// <summary>
        /// <para>Appends a Create Split Key response operation to the response message.</para>
        /// </summary>
        /// <param name="ResultStatus">The server's evaluation of the result of the operation.</param>
        /// <param name="UniqueIdentifiers">The unique identifiers of the newly created Split Keys.</param>
        /// <param name="TemplateAttribute">Additional template attributes for the Split Keys.</param>
        /// <param name="UniqueID">A client-API level ID. This is an extension to the TTLV protocol.</param>
        /// <param name="MessageExtension">A message extension structure.</param>
        /// <param name="AsynchronousCorrelationValue">Provided if the corresponding request was asynchronous and if it carried a value.</param>
        public void CreateSplitKey(int ResultStatus, string[] UniqueIdentifiers, TElKMIPTemplateAttribute TemplateAttribute = null, byte[] UniqueID = null, TElKMIPMessageExtension MessageExtension = null, byte[] AsynchronousCorrelationValue = null)
		{
			// Tracing runs only when a dumper exists and its level is not ddlNone. Nothing after
			// this block depends on it, so the response is built the same way with or without
			// logging.
			if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone))
			{
				SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "CreateSplitKey", "Creating response message with information about the new split key");
				SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "CreateSplitKey", "ResultStatus: " + SBStrUtils.__Global.IntToStr(ResultStatus));
				// The null-conditional makes a null array compare as false, so both a null and an
				// empty array take the "empty" branch below.
				if (UniqueIdentifiers?.Length > 0)
				{
					string UniqueIdentifiersStr = "UniqueIdentifiers: ";
					if (UniqueIdentifiers != null)
					{
						int t1 = 0;
						// Joins every identifier except the last with ", ", and the line after the
						// loop appends the last one with no separator; for ["a","b","c"] the text
						// becomes "UniqueIdentifiers: a, b, c".
						for (; t1 < UniqueIdentifiers.Length - 1; t1++)
						{
							UniqueIdentifiersStr = UniqueIdentifiersStr + UniqueIdentifiers[t1] + ", ";
						}
					}
					// Indexing Length - 1 is in range here because the branch is only reached when
					// Length is greater than zero.
					UniqueIdentifiersStr = UniqueIdentifiersStr + UniqueIdentifiers[(UniqueIdentifiers?.Length ?? 0) - 1];
					SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "CreateSplitKey", UniqueIdentifiersStr);
				}
				else
				{
					SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "CreateSplitKey", "UniqueIdentifiers: empty");
				}
				if ((TemplateAttribute != null) && (TemplateAttribute.Count > 0))
				{
					SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "CreateSplitKey", "Template Attributes:");
					int t2;
					int stop1 = TemplateAttribute.Count;
					t2 = 0;
					// The guarded do-while walks indexes 0 to Count - 1, so an empty template
					// would log no attributes.
					if (t2 < stop1)
					do
					{
						SBKMIPAttributes.__Global.DumperKMIPAttribute(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "CreateSplitKey", TemplateAttribute[t2]);
						t2++;
					} while (t2 != stop1);
				}
				SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "CreateSplitKey", "UniqueID:");
				// A null UniqueID is passed with length 0, so only the label above appears in the
				// trace.
				SBDumper.__Global.Dumper().WriteBinary(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "CreateSplitKey", UniqueID, 0, UniqueID?.Length ?? 0);
				SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "CreateSplitKey", "Asynchronous Correlation Value:");
				SBDumper.__Global.Dumper().WriteBinary(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "CreateSplitKey", AsynchronousCorrelationValue, 0, AsynchronousCorrelationValue?.Length ?? 0);
			}
			// AddBatchItem returns the index of the new item, and all later steps address the item
			// through that index. The casts below rely on the item created for the code 40 being a
			// TElKMIPCreateSplitKeyResponse.
			var t3 = FResponseMessage.AddBatchItem(40, ResultStatus);
			// UniqueID is assigned even when it is null.
			FResponseMessage[t3].UniqueID = UniqueID;
			// Identifiers are added one by one in array order; a null array adds none.
			if (UniqueIdentifiers != null)
			{
				int t4 = 0;
				for (; t4 < UniqueIdentifiers.Length; t4++)
		(FResponseMessage[t3] as TElKMIPCreateSplitKeyResponse).AddUniqueIdentifier(UniqueIdentifiers[t4]);
			}
			// Assign fills the response's existing TemplateAttribute object rather than replacing
			// its reference with the caller's object.
			if (TemplateAttribute != null)
			{
				(FResponseMessage[t3] as TElKMIPCreateSplitKeyResponse).TemplateAttribute.Assign(TemplateAttribute);
			}
			// The extension is only set when one is given, so a null argument leaves the item's
			// own value as it was.
			if (MessageExtension != null)
			{
				FResponseMessage[t3].MessageExtension = MessageExtension;
			}
			// Unlike the extension, the correlation value is assigned unconditionally, null
			// included.
			FResponseMessage[t3].AsynchronousCorrelationValue = AsynchronousCorrelationValue;
			// IsSet judges whether the item carries its required data. The item is removed before
			// throwing, so a failed call leaves no half-built entry in FResponseMessage for the
			// caller to send.
			if (!FResponseMessage[t3].IsSet())
			{
				FResponseMessage.RemoveBatchItem(t3);

                throw new EElKMIPError("Required parameters are not specified");
			}
		}

        /// <summary>
        /// <para>Appends a Join Split Key response operation to the response message.</para>
        /// </summary>
        /// <param name="ResultStatus">The server's evaluation of the result of the operation.</param>
        /// <param name="UniqueIdentifier">The unique identifiers of the resulting unified key.</param>
        /// <param name="TemplateAttribute">Additional template attributes for the Split Key.</param>
        /// <param name="UniqueID">A client-API level ID. This is an extension to the TTLV protocol.</param>
        /// <param name="MessageExtension">A message extension structure.</param>
        /// <param name="AsynchronousCorrelationValue">Provided if the corresponding request was asynchronous and if it carried a value.</param>
        public void JoinSplitKey(int ResultStatus, string UniqueIdentifier, TElKMIPTemplateAttribute TemplateAttribute = null, byte[] UniqueID = null, TElKMIPMessageExtension MessageExtension = null, byte[] AsynchronousCorrelationValue = null)
        {
            // Same tracing guard as in CreateSplitKey; logging has no effect on the response built
            // below.
            if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone))
            {
                SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "JoinSplitKey", "Creating response message with result of combine a list of Split Keys into a single Managed Cryptographic Object");
                SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "JoinSplitKey", "ResultStatus: " + SBStrUtils.__Global.IntToStr(ResultStatus));
                // A null UniqueIdentifier is concatenated as an empty string, so the trace still
                // prints the label.
                SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "JoinSplitKey", "UniqueIdentifier: " + UniqueIdentifier);
                if ((TemplateAttribute != null) && (TemplateAttribute.Count > 0))
                {
                    SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "JoinSplitKey", "Template Attributes:");
                    int t1;
                    int stop1 = TemplateAttribute.Count;
                    t1 = 0;
                    // The guarded do-while walks indexes 0 to Count - 1 over the template
                    // attributes.
                    if (t1 < stop1)
                    do
                    {
                        SBKMIPAttributes.__Global.DumperKMIPAttribute(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "JoinSplitKey", TemplateAttribute[t1]);
                        t1++;
                    } while (t1 != stop1);
                }
                SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "JoinSplitKey", "UniqueID:");
                SBDumper.__Global.Dumper().WriteBinary(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "JoinSplitKey", UniqueID, 0, UniqueID?.Length ?? 0);
                SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "JoinSplitKey", "Asynchronous Correlation Value:");
                SBDumper.__Global.Dumper().WriteBinary(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "JoinSplitKey", AsynchronousCorrelationValue, 0, AsynchronousCorrelationValue?.Length ?? 0);
            }
            // The casts below rely on the item created for the code 41 being a
            // TElKMIPJoinSplitKeyResponse. The single UniqueIdentifier is stored as given, even
            // when null.
            var t2 = FResponseMessage.AddBatchItem(41, ResultStatus);
            FResponseMessage[t2].UniqueID = UniqueID;
            (FResponseMessage[t2] as TElKMIPJoinSplitKeyResponse).UniqueIdentifier = UniqueIdentifier;
            // As in CreateSplitKey, the template is merged into the item's own attribute object
            // through Assign.
            if (TemplateAttribute != null)
            {
                (FResponseMessage[t2] as TElKMIPJoinSplitKeyResponse).TemplateAttribute.Assign(TemplateAttribute);
            }
            // Only a non-null extension overwrites the item's field.
            if (MessageExtension != null)
            {
                FResponseMessage[t2].MessageExtension = MessageExtension;
            }
            FResponseMessage[t2].AsynchronousCorrelationValue = AsynchronousCorrelationValue;
            // On an incomplete item the entry is removed first and then the error is thrown,
            // keeping the response message free of partial results.
            if (!FResponseMessage[t2].IsSet())
            {
                FResponseMessage.RemoveBatchItem(t2);

                throw new EElKMIPError("Required parameters are not specified");
            }
        }
		/// <summary>
		/// Plain wrapper over FConnectionId; the setter stores any value without validation.
		/// </summary>
		public long ConnectionId
		{
			get
			{
				return FConnectionId;
			}
            set
            {
                FConnectionId = value;
            }
        }
        /// <summary>
        /// Stores and returns FReadOnly with no checks in either direction.
        /// </summary>
        public bool ReadOnly
        {
            get
            {
                return FReadOnly;
            }
            set
            {
                FReadOnly = value;
            }
        }
        /// <summary>
        /// Returns the field itself, so callers get the same message object that CreateSplitKey and
        /// JoinSplitKey append batch items to.
        /// </summary>
        public TElKMIPResponseMessage ResponseMessage
        {
            get
            {
                return FResponseMessage;
            }
        }
        /// <summary>
        /// IndexerName exposes this indexer under the name Requests to other .NET languages; the
        /// getter delegates to GetRequests with the given index.
        /// </summary>
        [IndexerName("Requests")]
		public TElKMIPRequestBatchItem this[int Index]
		{
			get
			{
				return GetRequests(Index);
			}
		}
	}
}
