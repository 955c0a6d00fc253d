/*
 * Builds the batch items of a KMIP response message for key-related operations: each public method
 * appends one item to the shared FResponseMessage, fills it from its arguments, and then checks it
 * with IsSet. When that check fails the item is removed again and an EElKMIPError is thrown, so
 * the message does not keep the incomplete item. DeriveKey, Certify, ReCertify and Locate also
 * record an identifier in FIDPlaceholder depending on the result status, while Check and GetObject
 * leave that field alone. Before building, each method writes its arguments to the global dumper
 * at debug level, but only when a dumper exists and its level is not ddlNone. FResponseMessage has
 * to be assigned before any of these methods is called.
 */
using System;
using SBKMIPConstants;
using SBKMIPAttributes;
using SBKMIPCommon;
using SBKMIPMessage;
using SBKMIPOperations;

namespace SBKMIPServer
{
	public abstract partial class TElKMIPBaseServer : SBBaseClasses.TSBComponentBase
	{
		/// <summary>
		/// Identifier left by the last DeriveKey, Certify, ReCertify or Locate call that set it;
		/// within this file Locate is the only writer that also resets it to an empty string.
		/// </summary>
		protected internal string FIDPlaceholder;
		/// <summary>
		/// Response being assembled; every method here appends one batch item to it and reaches
		/// that item again only through the index AddBatchItem returns.
		/// </summary>
		protected internal TElKMIPResponseMessage FResponseMessage;

		/// <summary>
		/// Appends a derive-key result item. UniqueIdentifier and UniqueID always go into the item,
		/// TemplateAttribute and MessageExtension only when non-null, and
		/// AsynchronousCorrelationValue even when null. Throws EElKMIPError when the finished item
		/// does not pass IsSet.
		/// </summary>
		public void DeriveKey(int ResultStatus, string UniqueIdentifier, TElKMIPTemplateAttribute TemplateAttribute = null, byte[] UniqueID = null, TElKMIPMessageExtension MessageExtension = null, byte[] AsynchronousCorrelationValue = null)
		{
			int i;
			int CurResponseIndx;
			// Logging is skipped entirely when no dumper is installed or its level is ddlNone;
			// every line inside is written at ddlDebug.
			if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone))
			{
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "DeriveKey", "Creating response message with information about derive a Symmetric Key or Secret Data object from keys or Secret Data objects");
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "DeriveKey", "ResultStatus: " + SBStrUtils.__Global.IntToStr(ResultStatus));
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "DeriveKey", "UniqueIdentifier: " + UniqueIdentifier);
				// A null or empty template logs nothing here, not even the heading line.
				if ((TemplateAttribute != null) && (TemplateAttribute.Count > 0))
				{
					SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "DeriveKey", "Template Attributes:");
					// Walks indexes 0 to Count - 1 and hands each attribute to the shared
					// attribute dumper.
					for (i = 0; i <= ((int) (TemplateAttribute.Count - 1)); i++)
					{
						SBKMIPAttributes.__Global.DumperKMIPAttribute(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "DeriveKey", TemplateAttribute[i]);
					}
				}

				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "DeriveKey", "UniqueID:");
				// A null UniqueID is written as a zero-length binary block instead of being
				// dereferenced; the correlation value below is handled the same way.
				SBDumper.__Global.Dumper().WriteBinary(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "DeriveKey", UniqueID, 0, UniqueID != null ? UniqueID.Length : 0);
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "DeriveKey", "Asynchronous Correlation Value:");
				SBDumper.__Global.Dumper().WriteBinary(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "DeriveKey", AsynchronousCorrelationValue, 0, AsynchronousCorrelationValue != null ? AsynchronousCorrelationValue.Length : 0);
			}
	
			// The item is created with operation code 5 and the caller's status; the casts that
			// follow rely on this item being a TElKMIPDeriveKeyResponse. The returned index is
			// used for every later access to the item.
			CurResponseIndx = FResponseMessage.AddBatchItem(5, ResultStatus);
			// UniqueID is assigned unconditionally, so a null argument leaves the item with a null
			// UniqueID.
			FResponseMessage[CurResponseIndx].UniqueID = UniqueID;
			(FResponseMessage[CurResponseIndx] as TElKMIPDeriveKeyResponse).UniqueIdentifier = UniqueIdentifier;
			// The template is assigned into the item's own TemplateAttribute object rather than
			// replacing that reference.
			if (TemplateAttribute != null)
				(FResponseMessage[CurResponseIndx] as TElKMIPDeriveKeyResponse).TemplateAttribute.Assign(TemplateAttribute);
			// With a null extension the item keeps whatever MessageExtension it was created with.
			if (MessageExtension != null)
				FResponseMessage[CurResponseIndx].MessageExtension = MessageExtension;
			// Unlike the extension, the correlation value is overwritten unconditionally, so a
			// null argument clears it.
			FResponseMessage[CurResponseIndx].AsynchronousCorrelationValue = AsynchronousCorrelationValue;
			// IsSet decides whether the item holds the fields it needs; removing the item before
			// throwing keeps the response message free of it after the error.
			if (!FResponseMessage[CurResponseIndx].IsSet())
			{
				FResponseMessage.RemoveBatchItem(CurResponseIndx);
				throw new EElKMIPError("Required parameters are not specified");
			}

			// Only status 0 records the identifier; any other status leaves FIDPlaceholder at the
			// value an earlier call left there.
			if (ResultStatus == 0)
			{
				FIDPlaceholder = UniqueIdentifier;
			}
		}

		/// <summary>
		/// Appends a certify result item following the same sequence as DeriveKey: log, add the
		/// item, fill it, validate with IsSet, then record the identifier for status 0.
		/// </summary>
		public void Certify(int ResultStatus, string UniqueIdentifier, TElKMIPTemplateAttribute TemplateAttribute = null, byte[] UniqueID = null, TElKMIPMessageExtension MessageExtension = null, byte[] AsynchronousCorrelationValue = null)
		{
			int i;
			int CurResponseIndx;
			// Same guard as in DeriveKey: no output unless a dumper exists and its level is not
			// ddlNone.
			if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone))
			{
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "Certify", "Creating response message with information about generate a Certificate object for a public key");
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "Certify", "ResultStatus: " + SBStrUtils.__Global.IntToStr(ResultStatus));
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "Certify", "UniqueIdentifier: " + UniqueIdentifier);
				if ((TemplateAttribute != null) && (TemplateAttribute.Count > 0))
				{
					SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "Certify", "Template Attributes:");
					for (i = 0; i <= ((int) (TemplateAttribute.Count - 1)); i++)
					{
						SBKMIPAttributes.__Global.DumperKMIPAttribute(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "Certify", TemplateAttribute[i]);
					}
				}

				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "Certify", "UniqueID:");
				SBDumper.__Global.Dumper().WriteBinary(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "Certify", UniqueID, 0, UniqueID != null ? UniqueID.Length : 0);
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "Certify", "Asynchronous Correlation Value:");
				SBDumper.__Global.Dumper().WriteBinary(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "Certify", AsynchronousCorrelationValue, 0, AsynchronousCorrelationValue != null ? AsynchronousCorrelationValue.Length : 0);
			}
	
			// Operation code 6 must produce a TElKMIPCertifyResponse for the cast below to reach
			// the certify-specific fields.
			CurResponseIndx = FResponseMessage.AddBatchItem(6, ResultStatus);
			FResponseMessage[CurResponseIndx].UniqueID = UniqueID;
			(FResponseMessage[CurResponseIndx] as TElKMIPCertifyResponse).UniqueIdentifier = UniqueIdentifier;
			// The template goes into the item's existing TemplateAttribute through Assign; a null
			// template leaves it as created.
			if (TemplateAttribute != null)
				(FResponseMessage[CurResponseIndx] as TElKMIPCertifyResponse).TemplateAttribute.Assign(TemplateAttribute);
			if (MessageExtension != null)
				FResponseMessage[CurResponseIndx].MessageExtension = MessageExtension;
			FResponseMessage[CurResponseIndx].AsynchronousCorrelationValue = AsynchronousCorrelationValue;
			// An incomplete item is taken out again before the error is raised, so a caller that
			// catches the error can keep using the message.
			if (!FResponseMessage[CurResponseIndx].IsSet())
			{
				FResponseMessage.RemoveBatchItem(CurResponseIndx);
				throw new EElKMIPError("Required parameters are not specified");
			}

			// As in DeriveKey, a nonzero status keeps the previous FIDPlaceholder rather than
			// clearing it.
			if (ResultStatus == 0)
			{
				FIDPlaceholder = UniqueIdentifier;
			}
		}

		/// <summary>
		/// Appends a re-certify result item with the same steps and the same rules for null
		/// arguments as Certify.
		/// </summary>
		public void ReCertify(int ResultStatus, string UniqueIdentifier, TElKMIPTemplateAttribute TemplateAttribute = null, byte[] UniqueID = null, TElKMIPMessageExtension MessageExtension = null, byte[] AsynchronousCorrelationValue = null)
		{
			int i;
			int CurResponseIndx;
			if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone))
			{
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "ReCertify", "Creating response message with information about renew an existing certificate for the same key pair");
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "ReCertify", "ResultStatus: " + SBStrUtils.__Global.IntToStr(ResultStatus));
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "ReCertify", "UniqueIdentifier: " + UniqueIdentifier);
				if ((TemplateAttribute != null) && (TemplateAttribute.Count > 0))
				{
					SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "ReCertify", "Template Attributes:");
					for (i = 0; i <= ((int) (TemplateAttribute.Count - 1)); i++)
					{
						SBKMIPAttributes.__Global.DumperKMIPAttribute(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "ReCertify", TemplateAttribute[i]);
					}
				}
				
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "ReCertify", "UniqueID:");
				SBDumper.__Global.Dumper().WriteBinary(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "ReCertify", UniqueID, 0, UniqueID != null ? UniqueID.Length : 0);
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "ReCertify", "Asynchronous Correlation Value:");
				SBDumper.__Global.Dumper().WriteBinary(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "ReCertify", AsynchronousCorrelationValue, 0, AsynchronousCorrelationValue != null ? AsynchronousCorrelationValue.Length : 0);
			}
	
			// Operation code 7 must produce a TElKMIPReCertifyResponse, the type cast to on the
			// next line.
			CurResponseIndx = FResponseMessage.AddBatchItem(7, ResultStatus);
			FResponseMessage[CurResponseIndx].UniqueID = UniqueID;
			(FResponseMessage[CurResponseIndx] as TElKMIPReCertifyResponse).UniqueIdentifier = UniqueIdentifier;
			if (TemplateAttribute != null)
				(FResponseMessage[CurResponseIndx] as TElKMIPReCertifyResponse).TemplateAttribute.Assign(TemplateAttribute);
			if (MessageExtension != null)
				FResponseMessage[CurResponseIndx].MessageExtension = MessageExtension;
			FResponseMessage[CurResponseIndx].AsynchronousCorrelationValue = AsynchronousCorrelationValue;
			// Validation happens only after all fields are filled, so IsSet sees the final state
			// of the item.
			if (!FResponseMessage[CurResponseIndx].IsSet())
			{
				FResponseMessage.RemoveBatchItem(CurResponseIndx);
				throw new EElKMIPError("Required parameters are not specified");
			}

			// Status 0 stores the identifier; other statuses leave the earlier value in place.
			if (ResultStatus == 0)
			{
				FIDPlaceholder = UniqueIdentifier;
			}
		}

		/// <summary>
		/// Appends a locate result item listing the found identifiers and the LocatedItems count,
		/// which is 0 unless given. A null list adds no identifiers; IsSet then decides whether the
		/// item is complete.
		/// </summary>
		public void Locate(int ResultStatus, SBStringList.TElStringList UniqueIdentifiers, int LocatedItems = 0, byte[] UniqueID = null, TElKMIPMessageExtension MessageExtension = null, byte[] AsynchronousCorrelationValue = null)
		{
			int i, CurResponseIndx;
			string UniqueIdentifiersDump;

			if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone))
			{
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "Locate", "Creating response message with information about found objects");
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "Locate", "ResultStatus: " + SBStrUtils.__Global.IntToStr(ResultStatus));
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "Locate", "LocatedItems: " + SBStrUtils.__Global.IntToStr(LocatedItems));
				
				if ((UniqueIdentifiers != null) && (UniqueIdentifiers.Count > 0))
				{
					UniqueIdentifiersDump = "UniqueIdentifiers: ";
					// Joins the identifiers with ", ": each element except the last gets a
					// separator, then the last is added bare. For a, b, c the loop runs for i = 0
					// and 1 and yields "UniqueIdentifiers: a, b, c"; for one element the loop does
					// not run, since 0 <= -1 is false.
					for (i = 0; i <= ((int) (UniqueIdentifiers.Count - 2)); i++)
					{
						UniqueIdentifiersDump += UniqueIdentifiers[i] + ", ";
					}

					UniqueIdentifiersDump += UniqueIdentifiers[UniqueIdentifiers.Count - 1];

					SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "Locate", UniqueIdentifiersDump);
				}
				else
				{
					// A null list and an empty list are logged alike.
					SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "Locate", "UniqueIdentifiers: empty");
				}
				
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "Locate", "UniqueID:");
				SBDumper.__Global.Dumper().WriteBinary(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "Locate", UniqueID, 0, UniqueID != null ? UniqueID.Length : 0);
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "Locate", "Asynchronous Correlation Value:");
				SBDumper.__Global.Dumper().WriteBinary(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "Locate", AsynchronousCorrelationValue, 0, AsynchronousCorrelationValue != null ? AsynchronousCorrelationValue.Length : 0);
			}

			// Operation code 8 must produce a TElKMIPLocateResponse, which the casts below depend
			// on.
			CurResponseIndx = FResponseMessage.AddBatchItem(8, ResultStatus);
			FResponseMessage[CurResponseIndx].UniqueID = UniqueID;
			(FResponseMessage[CurResponseIndx] as TElKMIPLocateResponse).LocatedItems = LocatedItems;
			// Identifiers are added one by one in list order; a null list is skipped and an empty
			// list adds nothing.
			if (UniqueIdentifiers != null)
			{
				for (i = 0; i <= ((int) (UniqueIdentifiers.Count - 1)); i++)
				{
					(FResponseMessage[CurResponseIndx] as TElKMIPLocateResponse).AddUniqueIdentifier(UniqueIdentifiers[i]);
				}
			}
			if (MessageExtension != null)
				FResponseMessage[CurResponseIndx].MessageExtension = MessageExtension;
			FResponseMessage[CurResponseIndx].AsynchronousCorrelationValue = AsynchronousCorrelationValue;
			if (!FResponseMessage[CurResponseIndx].IsSet())
			{
				FResponseMessage.RemoveBatchItem(CurResponseIndx);
				throw new EElKMIPError("Required parameters are not specified");
			}

			// FIDPlaceholder is set only for a single match: status 0 with exactly one identifier.
			// Zero or several identifiers, a null list or any other status clear it to an empty
			// string; for example two identifiers with status 0 give "". Unlike DeriveKey, Certify
			// and ReCertify, Locate never leaves an older value in place.
			if ((ResultStatus == 0) && (UniqueIdentifiers != null) && (UniqueIdentifiers.Count == 1))
			{
				FIDPlaceholder = UniqueIdentifiers[0];
			}
			else
			{
				FIDPlaceholder = "";
			}
		}

		/// <summary>
		/// Appends a check result item carrying the identifier, usage mask, usage limits count and
		/// lease time. It does not change FIDPlaceholder.
		/// </summary>
		public void Check(int ResultStatus, string UniqueIdentifier, int CryptographicUsageMask, long UsageLimitsCount, int LeaseTime, 
            byte[] UniqueID = null, TElKMIPMessageExtension MessageExtension = null, byte[] AsynchronousCorrelationValue = null)
		{
			int CurResponseIndx;
			// Logs every scalar argument; UsageLimitsCount is a long and goes through the IntToStr
			// overload that takes it.
			if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone))
			{
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "Check", "Creating response message with information about check for the use of a Managed Object");
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "Check", "ResultStatus: " + SBStrUtils.__Global.IntToStr(ResultStatus));
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "Check", "UniqueIdentifier: " + UniqueIdentifier);
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "Check", "CryptographicUsageMask: " + SBStrUtils.__Global.IntToStr(CryptographicUsageMask));
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "Check", "UsageLimitsCount: " + SBStrUtils.__Global.IntToStr(UsageLimitsCount));
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "Check", "LeaseTime: " + SBStrUtils.__Global.IntToStr(LeaseTime));
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "Check", "UniqueID:");
				SBDumper.__Global.Dumper().WriteBinary(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "Check", UniqueID, 0, UniqueID != null ? UniqueID.Length : 0);
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "Check", "Asynchronous Correlation Value:");
				SBDumper.__Global.Dumper().WriteBinary(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "Check", AsynchronousCorrelationValue, 0, AsynchronousCorrelationValue != null ? AsynchronousCorrelationValue.Length : 0);
			}

			// Operation code 9 must produce a TElKMIPCheckResponse for the casts that fill the
			// check fields.
			CurResponseIndx = FResponseMessage.AddBatchItem(9, ResultStatus);
			FResponseMessage[CurResponseIndx].UniqueID = UniqueID;
			// For status 1 the ResultReason is fixed at 12 here; for any other status it stays as
			// the new item has it.
			if (ResultStatus == 1)
				FResponseMessage[CurResponseIndx].ResultReason = 12;
			(FResponseMessage[CurResponseIndx] as TElKMIPCheckResponse).UniqueIdentifier = UniqueIdentifier;
			(FResponseMessage[CurResponseIndx] as TElKMIPCheckResponse).CryptographicUsageMask = CryptographicUsageMask;
			(FResponseMessage[CurResponseIndx] as TElKMIPCheckResponse).UsageLimitsCount = UsageLimitsCount;
			(FResponseMessage[CurResponseIndx] as TElKMIPCheckResponse).LeaseTime = LeaseTime;
			if (MessageExtension != null)
				FResponseMessage[CurResponseIndx].MessageExtension = MessageExtension;
			FResponseMessage[CurResponseIndx].AsynchronousCorrelationValue = AsynchronousCorrelationValue;
			// The item is validated only after all four check fields and the correlation value are
			// set.
			if (!FResponseMessage[CurResponseIndx].IsSet())
			{
				FResponseMessage.RemoveBatchItem(CurResponseIndx);
				throw new EElKMIPError("Required parameters are not specified");
			}
		}

		/// <summary>
		/// Overload for a check result without usage details: it forwards 0 for the usage mask,
		/// usage limits count and lease time, so the item carries those zero values.
		/// </summary>
		public void Check(int ResultStatus, string UniqueIdentifier, byte[] UniqueID = null, TElKMIPMessageExtension MessageExtension = null, byte[] AsynchronousCorrelationValue = null)
        {
            Check(ResultStatus, UniqueIdentifier, 0, 0, 0, UniqueID, MessageExtension, AsynchronousCorrelationValue);
        }

		/// <summary>
		/// Appends a get result item carrying the object type, the identifier and an object built
		/// from ReturnedObject. It does not change FIDPlaceholder.
		/// </summary>
		public void GetObject(int ResultStatus, int ObjectType, string UniqueIdentifier, TElKMIPObject ReturnedObject, byte[] UniqueID = null, TElKMIPMessageExtension MessageExtension = null, byte[] AsynchronousCorrelationValue = null)
		{
			TElKMIPObjectFactory ObjectFactory;
			object ObjectFactoryRef;
			int CurResponseIndx;

			if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone))
			{
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "GetObject", "Creating response message with information about the returned object");
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "GetObject", "ResultStatus: " + SBStrUtils.__Global.IntToStr(ResultStatus));
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "GetObject", "ObjectType: " + SBStrUtils.__Global.IntToStr(ObjectType));
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "GetObject", "UniqueIdentifier: " + UniqueIdentifier);
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "GetObject", "Returned Object:");
				// The returned object is logged through the common object dumper, which formats it
				// by its own rules.
				SBKMIPCommon.__Global.DumperKMIPObject(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "GetObject", ReturnedObject);
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "GetObject", "UniqueID:");
				SBDumper.__Global.Dumper().WriteBinary(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "GetObject", UniqueID, 0, UniqueID != null ? UniqueID.Length : 0);
				SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "GetObject", "Asynchronous Correlation Value:");
				SBDumper.__Global.Dumper().WriteBinary(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "KMIPServer", "SBKMIPServer", "TElKMIPBaseServer", "GetObject", AsynchronousCorrelationValue, 0, AsynchronousCorrelationValue != null ? AsynchronousCorrelationValue.Length : 0);
			}

			// Operation code 10 must produce a TElKMIPGetResponse, the type cast to below.
			CurResponseIndx = FResponseMessage.AddBatchItem(10, ResultStatus);
			FResponseMessage[CurResponseIndx].UniqueID = UniqueID;
			(FResponseMessage[CurResponseIndx] as TElKMIPGetResponse).ObjectType = ObjectType;
			(FResponseMessage[CurResponseIndx] as TElKMIPGetResponse).UniqueIdentifier = UniqueIdentifier;

			// The factory exists only to create an instance of the same kind as ReturnedObject;
			// Assign then fills that instance from ReturnedObject, so the response holds the
			// factory's instance, not the caller's reference.
			ObjectFactory = new TElKMIPObjectFactory();
			try
			{
				(FResponseMessage[CurResponseIndx] as TElKMIPGetResponse).ReturnedObject = ObjectFactory.CreateInstance(ReturnedObject);
				(FResponseMessage[CurResponseIndx] as TElKMIPGetResponse).ReturnedObject.Assign(ReturnedObject);
			}
			finally
			{
				// FreeAndNil takes its argument by ref as object, and C# requires a ref argument
				// to match the parameter type exactly, hence the detour through ObjectFactoryRef.
				// The finally block frees the factory even when CreateInstance or Assign throws.
				ObjectFactoryRef = ObjectFactory;
				SBUtils.__Global.FreeAndNil(ref ObjectFactoryRef);
				ObjectFactory = (TElKMIPObjectFactory)ObjectFactoryRef;
			}
			if (MessageExtension != null)
				FResponseMessage[CurResponseIndx].MessageExtension = MessageExtension;
			FResponseMessage[CurResponseIndx].AsynchronousCorrelationValue = AsynchronousCorrelationValue;
			// The completeness check runs after the object has been attached, so a missing object
			// is reported through the same error path.
			if (!FResponseMessage[CurResponseIndx].IsSet())
			{
				FResponseMessage.RemoveBatchItem(CurResponseIndx);
				throw new EElKMIPError("Required parameters are not specified");
			}
		}
    }
}
