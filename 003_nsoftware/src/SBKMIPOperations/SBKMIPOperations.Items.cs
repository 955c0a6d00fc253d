using System;
using System.Collections.Generic;
using SBKMIPAttributes;
using SBKMIPCommon;
using SBKMIPConstants;
using SBKMIPEncodingCommon;
using static SBBufferUtils.__Global;
using static SBKMIPEncodingCommon.__Global;

// Written from their callers (the batch item factory, the client TElKMIPClient, the server base's Process and completion
// methods, the simple and built-in servers' handlers): the 31 request/response items of the KMIP specification absent
// from the first commit, in the style of the first-commit Create/Certify items and the written Register/Get items
// (SBKMIPOperations.ObjectItems.cs): optional fields written only when set, parse problems reported through ParsingError,
// failed replies without payload, Assign copying every field (the server keeps copies of the request items).
namespace SBKMIPOperations
{
	/// <summary>Request items whose payload holds no Unique Identifier: the payload loop, fields through the two virtuals.</summary>
	public class TElKMIPPayloadRequest : TElKMIPRequestBatchItem
	{
		public TElKMIPPayloadRequest(int Operation, byte[] UniqueID) : base(Operation, UniqueID) { }

		protected internal virtual void SavePayload(TElKMIPNode APayload) { }

		protected internal virtual bool LoadPayloadField(TElKMIPNode AField, bool LiberalMode) { return false; }

		public override void SaveToNode(TElKMIPNode ANode)
		{
			if (!IsSet())
				throw new EElKMIPError("Invalid Batch Item");
			base.SaveToNode(ANode);
			SavePayload(ANode[ANode.AddChildNode(new TElKMIPNode(SB_KMIP_TAG_REQUEST_PAYLOAD))]);
		}

		public override void LoadFromNode(TElKMIPNode ANode, bool LiberalMode = true)
		{
			if (!CompareContent(ANode.TagName, SB_KMIP_TAG_BATCH_ITEM))
			{
				SBKMIPCommon.__Global.ParsingError(TSBKMIPLoadErrors.laeParsingError, "Wrong Tag Name", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
				return;
			}
			Clear();
			int P = BaseLoadFromNode(ANode, LiberalMode);
			if (P > -1)
				for (int i = 0; i < ANode[P].ChildNodesCount; i++)
					if (!LoadPayloadField(ANode[P][i], LiberalMode))
						SBKMIPCommon.__Global.ParsingError(TSBKMIPLoadErrors.laeUnknownField, "Message contains unknown field(s)", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
			if (!IsSet())
				SBKMIPCommon.__Global.ParsingError(TSBKMIPLoadErrors.laeParsingError, "Invalid Batch Item", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
		}

		public override void Assign(TElKMIPRequestBatchItem Source)
		{
			if (Source == null || Source.GetType() != GetType())
				throw new EElKMIPError("Invalid type cast");
			base.Assign(Source);
		}

		/// <summary>Loads a template-attribute field, reporting a broken one as "Invalid Attribute".</summary>
		protected internal void LoadTemplate(TElKMIPTemplateAttribute Template, TElKMIPNode AField, bool LiberalMode)
		{
			try { Template.LoadFromNode(AField); }
			catch (Exception) { SBKMIPCommon.__Global.ParsingError(TSBKMIPLoadErrors.laeParsingError, "Invalid Attribute", LiberalMode, ref FLoadResult, ref FLoadErrorMessage); }
		}
	}

	public class TElKMIPArchiveRequest : TElKMIPUniqueIdentifierRequest
	{
		public TElKMIPArchiveRequest(string UniqueIdentifier = "", byte[] UniqueID = null) : base(TSBKMIPOperation.koArchive, UniqueIdentifier, UniqueID) { }
	}

	public class TElKMIPRecoverRequest : TElKMIPUniqueIdentifierRequest
	{
		public TElKMIPRecoverRequest(string UniqueIdentifier = "", byte[] UniqueID = null) : base(TSBKMIPOperation.koRecover, UniqueIdentifier, UniqueID) { }
	}

	public class TElKMIPGetAttributeListRequest : TElKMIPUniqueIdentifierRequest
	{
		public TElKMIPGetAttributeListRequest(string UniqueIdentifier = "", byte[] UniqueID = null) : base(TSBKMIPOperation.koGetAttributeList, UniqueIdentifier, UniqueID) { }
	}

	public class TElKMIPObtainLeaseRequest : TElKMIPUniqueIdentifierRequest
	{
		public TElKMIPObtainLeaseRequest(string UniqueIdentifier = "", byte[] UniqueID = null) : base(TSBKMIPOperation.koObtainLease, UniqueIdentifier, UniqueID) { }
	}

	/// <summary>Get Usage Allocation: Unique Identifier and the Usage Limits Count asked for.</summary>
	public class TElKMIPGetUsageAllocationRequest : TElKMIPUniqueIdentifierRequest
	{
		protected internal long FUsageLimitsCount;

		public TElKMIPGetUsageAllocationRequest(long UsageLimitsCount = 0, string UniqueIdentifier = "", byte[] UniqueID = null) : base(TSBKMIPOperation.koGetUsageAllocation, UniqueIdentifier, UniqueID)
		{
			FUsageLimitsCount = UsageLimitsCount;
		}

		protected internal override void Clear()
		{
			base.Clear();
			FUsageLimitsCount = 0;
		}

		protected internal override void SavePayload(TElKMIPNode APayload)
		{
			base.SavePayload(APayload);
			APayload.AddChildNode(new TElKMIPNode(SB_KMIP_TAG_USAGE_LIMITS_COUNT, SB_KMIP_TYPE_LONG_INTEGER, FUsageLimitsCount));
		}

		protected internal override bool LoadPayloadField(TElKMIPNode AField)
		{
			if (!CompareContent(AField.TagName, SB_KMIP_TAG_USAGE_LIMITS_COUNT))
				return base.LoadPayloadField(AField);
			FUsageLimitsCount = AField.ValueAsInt64;
			return true;
		}

		public override void Assign(TElKMIPRequestBatchItem Source)
		{
			base.Assign(Source);
			FUsageLimitsCount = ((TElKMIPGetUsageAllocationRequest)Source).FUsageLimitsCount;
		}

		public long UsageLimitsCount { get { return FUsageLimitsCount; } set { FUsageLimitsCount = value; } }
	}

	/// <summary>Check: Unique Identifier and the usage limits count, usage mask and lease time to check (each when positive).</summary>
	public class TElKMIPCheckRequest : TElKMIPUniqueIdentifierRequest
	{
		protected internal long FUsageLimitsCount;
		protected internal int FCryptographicUsageMask;
		protected internal int FLeaseTime;

		public TElKMIPCheckRequest(string UniqueIdentifier = "", byte[] UniqueID = null) : base(TSBKMIPOperation.koCheck, UniqueIdentifier, UniqueID) { }

		protected internal override void Clear()
		{
			base.Clear();
			FUsageLimitsCount = 0;
			FCryptographicUsageMask = 0;
			FLeaseTime = 0;
		}

		protected internal override void SavePayload(TElKMIPNode APayload)
		{
			base.SavePayload(APayload);
			if (FUsageLimitsCount > 0)
				APayload.AddChildNode(new TElKMIPNode(SB_KMIP_TAG_USAGE_LIMITS_COUNT, SB_KMIP_TYPE_LONG_INTEGER, FUsageLimitsCount));
			if (FCryptographicUsageMask > 0)
				APayload.AddChildNode(new TElKMIPNode(SB_KMIP_TAG_CRYPTOGRAPHIC_USAGE_MASK, SB_KMIP_TYPE_INTEGER, FCryptographicUsageMask));
			if (FLeaseTime > 0)
				APayload.AddChildNode(new TElKMIPNode(SB_KMIP_TAG_LEASE_TIME, SB_KMIP_TYPE_INTERVAL, FLeaseTime));
		}

		protected internal override bool LoadPayloadField(TElKMIPNode AField)
		{
			if (CompareContent(AField.TagName, SB_KMIP_TAG_USAGE_LIMITS_COUNT))
				FUsageLimitsCount = AField.ValueAsInt64;
			else if (CompareContent(AField.TagName, SB_KMIP_TAG_CRYPTOGRAPHIC_USAGE_MASK))
				FCryptographicUsageMask = AField.ValueAsInteger;
			else if (CompareContent(AField.TagName, SB_KMIP_TAG_LEASE_TIME))
				FLeaseTime = AField.ValueAsInteger;
			else
				return base.LoadPayloadField(AField);
			return true;
		}

		public override void Assign(TElKMIPRequestBatchItem Source)
		{
			base.Assign(Source);
			TElKMIPCheckRequest S = (TElKMIPCheckRequest)Source;
			FUsageLimitsCount = S.FUsageLimitsCount;
			FCryptographicUsageMask = S.FCryptographicUsageMask;
			FLeaseTime = S.FLeaseTime;
		}

		public long UsageLimitsCount { get { return FUsageLimitsCount; } set { FUsageLimitsCount = value; } }
		public int CryptographicUsageMask { get { return FCryptographicUsageMask; } set { FCryptographicUsageMask = value; } }
		public int LeaseTime { get { return FLeaseTime; } set { FLeaseTime = value; } }
	}

	/// <summary>Re-key: Unique Identifier, an Offset (when positive) and the Template-Attribute for the new key.</summary>
	public class TElKMIPRekeyRequest : TElKMIPUniqueIdentifierRequest
	{
		protected internal int FOffset;
		protected internal TElKMIPTemplateAttribute FTemplateAttribute = new TElKMIPTemplateAttribute();

		public TElKMIPRekeyRequest(string UniqueIdentifier = "", byte[] UniqueID = null) : base(TSBKMIPOperation.koReKey, UniqueIdentifier, UniqueID) { }

		protected internal override void Clear()
		{
			base.Clear();
			FOffset = 0;
			if (FTemplateAttribute != null)
				FTemplateAttribute.Clear();
		}

		protected internal override void SavePayload(TElKMIPNode APayload)
		{
			base.SavePayload(APayload);
			if (FOffset > 0)
				APayload.AddChildNode(new TElKMIPNode(SB_KMIP_TAG_OFFSET, SB_KMIP_TYPE_INTERVAL, FOffset));
			if (FTemplateAttribute.IsSet())
				FTemplateAttribute.SaveToNode(APayload[APayload.AddChildNode(null)], TSBKMIPTemplateAttributeType.tatDefault);
		}

		protected internal override bool LoadPayloadField(TElKMIPNode AField)
		{
			if (CompareContent(AField.TagName, SB_KMIP_TAG_OFFSET))
				FOffset = AField.ValueAsInteger;
			else if (CompareContent(AField.TagName, SB_KMIP_TAG_TEMPLATE_ATTRIBUTE))
				FTemplateAttribute.LoadFromNode(AField);
			else
				return base.LoadPayloadField(AField);
			return true;
		}

		public override void Assign(TElKMIPRequestBatchItem Source)
		{
			base.Assign(Source);
			FOffset = ((TElKMIPRekeyRequest)Source).FOffset;
			FTemplateAttribute.Assign(((TElKMIPRekeyRequest)Source).FTemplateAttribute);
		}

		public int Offset { get { return FOffset; } set { FOffset = value; } }
		public TElKMIPTemplateAttribute TemplateAttribute { get { return FTemplateAttribute; } }
	}

	/// <summary>Certify: the Unique Identifier of the public key, the Certificate Request (type and bytes) and a Template-Attribute.</summary>
	public class TElKMIPCertifyRequest : TElKMIPUniqueIdentifierRequest
	{
		protected internal int FCertificateRequestType;
		protected internal byte[] FCertificateRequest;
		protected internal TElKMIPTemplateAttribute FTemplateAttribute = new TElKMIPTemplateAttribute();

		public TElKMIPCertifyRequest(string UniqueIdentifier = "", byte[] UniqueID = null) : this(TSBKMIPOperation.koCertify, UniqueIdentifier, UniqueID) { }

		protected internal TElKMIPCertifyRequest(int Operation, string UniqueIdentifier, byte[] UniqueID) : base(Operation, UniqueIdentifier, UniqueID) { }

		protected internal override void Clear()
		{
			base.Clear();
			FCertificateRequestType = 0;
			FCertificateRequest = null;
			if (FTemplateAttribute != null)
				FTemplateAttribute.Clear();
		}

		protected internal override void SavePayload(TElKMIPNode APayload)
		{
			base.SavePayload(APayload);
			if (FCertificateRequest != null && FCertificateRequest.Length > 0)
			{
				APayload.AddChildNode(new TElKMIPNode(SB_KMIP_TAG_CERTIFICATE_REQUEST_TYPE, SB_KMIP_TYPE_ENUMERATION, FCertificateRequestType, null));
				APayload.AddChildNode(new TElKMIPNode(SB_KMIP_TAG_CERTIFICATE_REQUEST, SB_KMIP_TYPE_BYTE_STRING, FCertificateRequest));
			}
			if (FTemplateAttribute.IsSet())
				FTemplateAttribute.SaveToNode(APayload[APayload.AddChildNode(null)], TSBKMIPTemplateAttributeType.tatDefault);
		}

		protected internal override bool LoadPayloadField(TElKMIPNode AField)
		{
			if (CompareContent(AField.TagName, SB_KMIP_TAG_CERTIFICATE_REQUEST_TYPE))
				FCertificateRequestType = AField.ValueAsInteger;
			else if (CompareContent(AField.TagName, SB_KMIP_TAG_CERTIFICATE_REQUEST))
				FCertificateRequest = AField.ValueAsByteArray;
			else if (CompareContent(AField.TagName, SB_KMIP_TAG_TEMPLATE_ATTRIBUTE))
				FTemplateAttribute.LoadFromNode(AField);
			else
				return base.LoadPayloadField(AField);
			return true;
		}

		public override void Assign(TElKMIPRequestBatchItem Source)
		{
			base.Assign(Source);
			TElKMIPCertifyRequest S = (TElKMIPCertifyRequest)Source;
			FCertificateRequestType = S.FCertificateRequestType;
			FCertificateRequest = CloneArray(S.FCertificateRequest);
			FTemplateAttribute.Assign(S.FTemplateAttribute);
		}

		public int CertificateRequestType { get { return FCertificateRequestType; } set { FCertificateRequestType = value; } }
		public byte[] CertificateRequest { get { return FCertificateRequest; } set { FCertificateRequest = CloneArray(value); } }
		public TElKMIPTemplateAttribute TemplateAttribute { get { return FTemplateAttribute; } }
	}

	/// <summary>Re-certify: as Certify, with an Offset (when positive).</summary>
	public class TElKMIPReCertifyRequest : TElKMIPCertifyRequest
	{
		protected internal int FOffset;

		public TElKMIPReCertifyRequest(string UniqueIdentifier = "", byte[] UniqueID = null) : base(TSBKMIPOperation.koReCertify, UniqueIdentifier, UniqueID) { }

		protected internal override void Clear()
		{
			base.Clear();
			FOffset = 0;
		}

		protected internal override void SavePayload(TElKMIPNode APayload)
		{
			base.SavePayload(APayload);
			if (FOffset > 0)
				APayload.AddChildNode(new TElKMIPNode(SB_KMIP_TAG_OFFSET, SB_KMIP_TYPE_INTERVAL, FOffset));
		}

		protected internal override bool LoadPayloadField(TElKMIPNode AField)
		{
			if (!CompareContent(AField.TagName, SB_KMIP_TAG_OFFSET))
				return base.LoadPayloadField(AField);
			FOffset = AField.ValueAsInteger;
			return true;
		}

		public override void Assign(TElKMIPRequestBatchItem Source)
		{
			base.Assign(Source);
			FOffset = ((TElKMIPReCertifyRequest)Source).FOffset;
		}

		public int Offset { get { return FOffset; } set { FOffset = value; } }
	}

	/// <summary>Revoke: Unique Identifier, the Revocation Reason (none until set or read) and the Compromise Occurrence Date (when set).</summary>
	public class TElKMIPRevokeRequest : TElKMIPUniqueIdentifierRequest
	{
		protected internal TElKMIPRevocationReasonAttribute FRevocationReason;
		protected internal DateTime FCompromiseOccurrenceDate;
		protected internal bool FIsSetCompromiseOccurrenceDate;

		public TElKMIPRevokeRequest(byte[] UniqueID = null) : base(TSBKMIPOperation.koRevoke, "", UniqueID) { }

		protected internal override void Clear()
		{
			base.Clear();
			FRevocationReason = null;
			FIsSetCompromiseOccurrenceDate = false;
		}

		public override bool IsSet()
		{
			return base.IsSet() && FRevocationReason != null && FRevocationReason.ReasonCode > 0;
		}

		protected internal override void SavePayload(TElKMIPNode APayload)
		{
			base.SavePayload(APayload);
			FRevocationReason.SaveValue(APayload[APayload.AddChildNode(new TElKMIPNode(SB_KMIP_TAG_REVOCATION_REASON))]);
			if (FIsSetCompromiseOccurrenceDate)
				APayload.AddChildNode(new TElKMIPNode(SB_KMIP_TAG_COMPROMISE_OCCURRENCE_DATE, FCompromiseOccurrenceDate));
		}

		protected internal override bool LoadPayloadField(TElKMIPNode AField)
		{
			if (CompareContent(AField.TagName, SB_KMIP_TAG_REVOCATION_REASON))
			{
				FRevocationReason = new TElKMIPRevocationReasonAttribute();
				for (int i = 0; i < AField.ChildNodesCount; i++)
					FRevocationReason.LoadField(AField[i]);
			}
			else if (CompareContent(AField.TagName, SB_KMIP_TAG_COMPROMISE_OCCURRENCE_DATE))
				CompromiseOccurrenceDate = AField.ValueAsDateTime;
			else
				return base.LoadPayloadField(AField);
			return true;
		}

		public override void Assign(TElKMIPRequestBatchItem Source)
		{
			base.Assign(Source);
			TElKMIPRevokeRequest S = (TElKMIPRevokeRequest)Source;
			FRevocationReason = null;
			if (S.FRevocationReason != null)
				FRevocationReason = new TElKMIPRevocationReasonAttribute(S.FRevocationReason.ReasonCode, S.FRevocationReason.Message);
			FCompromiseOccurrenceDate = S.FCompromiseOccurrenceDate;
			FIsSetCompromiseOccurrenceDate = S.FIsSetCompromiseOccurrenceDate;
		}

		public TElKMIPRevocationReasonAttribute RevocationReason { get { return FRevocationReason; } set { FRevocationReason = value; } }
		public DateTime CompromiseOccurrenceDate
		{
			get { return FCompromiseOccurrenceDate; }
			set { FCompromiseOccurrenceDate = value; FIsSetCompromiseOccurrenceDate = true; }
		}
		public bool IsSetCompromiseOccurrenceDate { get { return FIsSetCompromiseOccurrenceDate; } }
	}

	/// <summary>Create Key Pair: the Common, Private Key and Public Key Template-Attributes.</summary>
	public class TElKMIPCreateKeyPairRequest : TElKMIPPayloadRequest
	{
		protected internal TElKMIPTemplateAttribute FCommonTemplateAttribute = new TElKMIPTemplateAttribute();
		protected internal TElKMIPTemplateAttribute FPrivateKeyTemplateAttribute = new TElKMIPTemplateAttribute();
		protected internal TElKMIPTemplateAttribute FPublicKeyTemplateAttribute = new TElKMIPTemplateAttribute();

		public TElKMIPCreateKeyPairRequest(byte[] UniqueID = null) : base(TSBKMIPOperation.koCreateKeyPair, UniqueID) { }

		protected internal override void Clear()
		{
			base.Clear();
			if (FCommonTemplateAttribute == null)
				return;
			FCommonTemplateAttribute.Clear();
			FPrivateKeyTemplateAttribute.Clear();
			FPublicKeyTemplateAttribute.Clear();
		}

		protected internal override void SavePayload(TElKMIPNode APayload)
		{
			if (FCommonTemplateAttribute.IsSet())
				FCommonTemplateAttribute.SaveToNode(APayload[APayload.AddChildNode(null)], TSBKMIPTemplateAttributeType.tatCommon);
			if (FPrivateKeyTemplateAttribute.IsSet())
				FPrivateKeyTemplateAttribute.SaveToNode(APayload[APayload.AddChildNode(null)], TSBKMIPTemplateAttributeType.tatPrivate);
			if (FPublicKeyTemplateAttribute.IsSet())
				FPublicKeyTemplateAttribute.SaveToNode(APayload[APayload.AddChildNode(null)], TSBKMIPTemplateAttributeType.tatPublic);
		}

		protected internal override bool LoadPayloadField(TElKMIPNode AField, bool LiberalMode)
		{
			if (CompareContent(AField.TagName, SB_KMIP_TAG_COMMON_TEMPLATE_ATTRIBUTE))
				LoadTemplate(FCommonTemplateAttribute, AField, LiberalMode);
			else if (CompareContent(AField.TagName, SB_KMIP_TAG_PRIVATE_KEY_TEMPLATE_ATTRIBUTE))
				LoadTemplate(FPrivateKeyTemplateAttribute, AField, LiberalMode);
			else if (CompareContent(AField.TagName, SB_KMIP_TAG_PUBLIC_KEY_TEMPLATE_ATTRIBUTE))
				LoadTemplate(FPublicKeyTemplateAttribute, AField, LiberalMode);
			else
				return false;
			return true;
		}

		public override void Assign(TElKMIPRequestBatchItem Source)
		{
			base.Assign(Source);
			TElKMIPCreateKeyPairRequest S = (TElKMIPCreateKeyPairRequest)Source;
			FCommonTemplateAttribute.Assign(S.FCommonTemplateAttribute);
			FPrivateKeyTemplateAttribute.Assign(S.FPrivateKeyTemplateAttribute);
			FPublicKeyTemplateAttribute.Assign(S.FPublicKeyTemplateAttribute);
		}

		public TElKMIPTemplateAttribute CommonTemplateAttribute { get { return FCommonTemplateAttribute; } }
		public TElKMIPTemplateAttribute PrivateKeyTemplateAttribute { get { return FPrivateKeyTemplateAttribute; } }
		public TElKMIPTemplateAttribute PublicKeyTemplateAttribute { get { return FPublicKeyTemplateAttribute; } }
	}

	/// <summary>Validate: the Certificates of the chain, Unique Identifiers of stored ones and the Validity Date (when set).</summary>
	public class TElKMIPValidateRequest : TElKMIPPayloadRequest
	{
		protected internal List<TElKMIPCertificateObject> FCertificates = new List<TElKMIPCertificateObject>();
		protected internal List<string> FUniqueIdentifiers = new List<string>();
		protected internal DateTime FValidityDate;
		protected internal bool FIsSetValidityDate;

		public TElKMIPValidateRequest(byte[] UniqueID = null) : base(TSBKMIPOperation.koValidate, UniqueID) { }

		protected internal override void Clear()
		{
			base.Clear();
			if (FCertificates == null)
				return;
			FCertificates.Clear();
			FUniqueIdentifiers.Clear();
			FIsSetValidityDate = false;
		}

		public int AddUniqueIdentifier(string UniqueIdentifier)
		{
			FUniqueIdentifiers.Add(UniqueIdentifier);
			return FUniqueIdentifiers.Count - 1;
		}

		protected internal override void SavePayload(TElKMIPNode APayload)
		{
			foreach (TElKMIPCertificateObject Cert in FCertificates)
				Cert.SaveToNode(APayload[APayload.AddChildNode(null)]);
			foreach (string Id in FUniqueIdentifiers)
				APayload.AddChildNode(new TElKMIPNode(SB_KMIP_TAG_UNIQUE_IDENTIFIER, SB_KMIP_TYPE_TEXT_STRING, Id));
			if (FIsSetValidityDate)
				APayload.AddChildNode(new TElKMIPNode(SB_KMIP_TAG_VALIDITY_DATE, FValidityDate));
		}

		protected internal override bool LoadPayloadField(TElKMIPNode AField, bool LiberalMode)
		{
			if (CompareContent(AField.TagName, SB_KMIP_TAG_CERTIFICATE))
			{
				TElKMIPCertificateObject Cert = new TElKMIPCertificateObject();
				try
				{
					Cert.LoadFromNode(AField);
					FCertificates.Add(Cert);
				}
				catch (Exception)
				{
					SBKMIPCommon.__Global.ParsingError(TSBKMIPLoadErrors.laeParsingError, "Invalid Certificate", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
				}
			}
			else if (CompareContent(AField.TagName, SB_KMIP_TAG_UNIQUE_IDENTIFIER))
				FUniqueIdentifiers.Add(AField.ValueAsString);
			else if (CompareContent(AField.TagName, SB_KMIP_TAG_VALIDITY_DATE))
				ValidityDate = AField.ValueAsDateTime;
			else
				return false;
			return true;
		}

		public override void Assign(TElKMIPRequestBatchItem Source)
		{
			base.Assign(Source);
			TElKMIPValidateRequest S = (TElKMIPValidateRequest)Source;
			FCertificates.Clear();
			foreach (TElKMIPCertificateObject Cert in S.FCertificates)
				FCertificates.Add((TElKMIPCertificateObject)TElKMIPRegisterRequest.CopyObject(Cert));
			FUniqueIdentifiers.Clear();
			FUniqueIdentifiers.AddRange(S.FUniqueIdentifiers);
			FValidityDate = S.FValidityDate;
			FIsSetValidityDate = S.FIsSetValidityDate;
		}

		public List<TElKMIPCertificateObject> Certificates { get { return FCertificates; } }
		public string this[int Index] { get { return FUniqueIdentifiers[Index]; } }
		public int UniqueIdentifiersCount { get { return FUniqueIdentifiers.Count; } }
		public DateTime ValidityDate
		{
			get { return FValidityDate; }
			set { FValidityDate = value; FIsSetValidityDate = true; }
		}
		public bool IsSetValidityDate { get { return FIsSetValidityDate; } }
	}

	/// <summary>Discover Versions: the Protocol Versions the client supports, in its order of preference.</summary>
	public class TElKMIPDiscoverVersionsRequest : TElKMIPPayloadRequest
	{
		protected internal TElKMIPProtocolVersionList FProtocolVersions = new TElKMIPProtocolVersionList();

		public TElKMIPDiscoverVersionsRequest(byte[] UniqueID = null) : base(TSBKMIPOperation.koDiscoverVersions, UniqueID) { }

		protected internal override void Clear()
		{
			base.Clear();
			if (FProtocolVersions != null)
				FProtocolVersions.Clear();
		}

		protected internal override void SavePayload(TElKMIPNode APayload)
		{
			for (int i = 0; i < FProtocolVersions.Count; i++)
				FProtocolVersions[i].SaveToNode(APayload[APayload.AddChildNode(null)]);
		}

		protected internal override bool LoadPayloadField(TElKMIPNode AField, bool LiberalMode)
		{
			if (!CompareContent(AField.TagName, SB_KMIP_TAG_PROTOCOL_VERSION))
				return false;
			try { FProtocolVersions[FProtocolVersions.Add()].LoadFromNode(AField); }
			catch (Exception) { SBKMIPCommon.__Global.ParsingError(TSBKMIPLoadErrors.laeParsingError, "Invalid Protocol Version", LiberalMode, ref FLoadResult, ref FLoadErrorMessage); }
			return true;
		}

		public override void Assign(TElKMIPRequestBatchItem Source)
		{
			base.Assign(Source);
			FProtocolVersions.Assign(((TElKMIPDiscoverVersionsRequest)Source).FProtocolVersions);
		}

		public TElKMIPProtocolVersionList ProtocolVersions { get { return FProtocolVersions; } }
	}

	/// <summary>Cancel: the Asynchronous Correlation Value of the operation to cancel.</summary>
	public class TElKMIPCancelRequest : TElKMIPPayloadRequest
	{
		protected internal byte[] FAsyncCorrelationValue;

		public TElKMIPCancelRequest(byte[] AsynchronousCorrelationValue = null, byte[] UniqueID = null) : base(TSBKMIPOperation.koCancel, UniqueID)
		{
			FAsyncCorrelationValue = CloneArray(AsynchronousCorrelationValue);
		}

		protected internal override void Clear()
		{
			base.Clear();
			FAsyncCorrelationValue = null;
		}

		public override bool IsSet()
		{
			return base.IsSet() && FAsyncCorrelationValue != null && FAsyncCorrelationValue.Length > 0;
		}

		protected internal override void SavePayload(TElKMIPNode APayload)
		{
			APayload.AddChildNode(new TElKMIPNode(SB_KMIP_TAG_ASYNCHRONOUS_CORRELATION_VALUE, SB_KMIP_TYPE_BYTE_STRING, FAsyncCorrelationValue));
		}

		protected internal override bool LoadPayloadField(TElKMIPNode AField, bool LiberalMode)
		{
			if (!CompareContent(AField.TagName, SB_KMIP_TAG_ASYNCHRONOUS_CORRELATION_VALUE))
				return false;
			FAsyncCorrelationValue = AField.ValueAsByteArray;
			return true;
		}

		public override void Assign(TElKMIPRequestBatchItem Source)
		{
			base.Assign(Source);
			FAsyncCorrelationValue = CloneArray(((TElKMIPCancelRequest)Source).FAsyncCorrelationValue);
		}

		public byte[] AsyncCorrelationValue { get { return FAsyncCorrelationValue; } set { FAsyncCorrelationValue = CloneArray(value); } }
	}

	/// <summary>Query: the Query Functions asked for (the indexer gives the i-th).</summary>
	public class TElKMIPQueryRequest : TElKMIPPayloadRequest
	{
		protected internal List<int> FQueryFunctions = new List<int>();

		public TElKMIPQueryRequest(byte[] UniqueID = null) : base(TSBKMIPOperation.koQuery, UniqueID) { }

		protected internal override void Clear()
		{
			base.Clear();
			if (FQueryFunctions != null)
				FQueryFunctions.Clear();
		}

		protected internal override void SavePayload(TElKMIPNode APayload)
		{
			foreach (int F in FQueryFunctions)
				APayload.AddChildNode(new TElKMIPNode(SB_KMIP_TAG_QUERY_FUNCTION, SB_KMIP_TYPE_ENUMERATION, F, null));
		}

		protected internal override bool LoadPayloadField(TElKMIPNode AField, bool LiberalMode)
		{
			if (!CompareContent(AField.TagName, SB_KMIP_TAG_QUERY_FUNCTION))
				return false;
			FQueryFunctions.Add(AField.ValueAsInteger);
			return true;
		}

		public override void Assign(TElKMIPRequestBatchItem Source)
		{
			base.Assign(Source);
			FQueryFunctions.Clear();
			FQueryFunctions.AddRange(((TElKMIPQueryRequest)Source).FQueryFunctions);
		}

		public int this[int Index] { get { return FQueryFunctions[Index]; } }
		public int QueryFunctionCount { get { return FQueryFunctions.Count; } }
	}

	/// <summary>Create Split Key: object type, the key to split (optional), parts, threshold, method, prime field size, Template-Attribute.</summary>
	public class TElKMIPCreateSplitKeyRequest : TElKMIPPayloadRequest
	{
		protected internal int FObjectType;
		protected internal string FUniqueIdentifier = "";
		protected internal int FSplitKeyParts;
		protected internal int FSplitKeyThreshold;
		protected internal int FSplitKeyMethod;
		protected internal byte[] FPrimeFieldSize;
		protected internal TElKMIPTemplateAttribute FTemplateAttribute = new TElKMIPTemplateAttribute();

		public TElKMIPCreateSplitKeyRequest(byte[] UniqueID = null) : base(TSBKMIPOperation.koCreateSplitKey, UniqueID) { }

		protected internal override void Clear()
		{
			base.Clear();
			FObjectType = 0;
			FUniqueIdentifier = "";
			FSplitKeyParts = 0;
			FSplitKeyThreshold = 0;
			FSplitKeyMethod = 0;
			FPrimeFieldSize = null;
			if (FTemplateAttribute != null)
				FTemplateAttribute.Clear();
		}

		public override bool IsSet()
		{
			return base.IsSet() && FObjectType > 0 && FSplitKeyParts > 0 && FSplitKeyThreshold > 0 && FSplitKeyMethod > 0;
		}

		protected internal override void SavePayload(TElKMIPNode APayload)
		{
			APayload.AddChildNode(new TElKMIPNode(SB_KMIP_TAG_OBJECT_TYPE, SB_KMIP_TYPE_ENUMERATION, FObjectType, null));
			if (FUniqueIdentifier != "")
				APayload.AddChildNode(new TElKMIPNode(SB_KMIP_TAG_UNIQUE_IDENTIFIER, SB_KMIP_TYPE_TEXT_STRING, FUniqueIdentifier));
			APayload.AddChildNode(new TElKMIPNode(SB_KMIP_TAG_SPLIT_KEY_PARTS, SB_KMIP_TYPE_INTEGER, FSplitKeyParts));
			APayload.AddChildNode(new TElKMIPNode(SB_KMIP_TAG_SPLIT_KEY_THRESHOLD, SB_KMIP_TYPE_INTEGER, FSplitKeyThreshold));
			APayload.AddChildNode(new TElKMIPNode(SB_KMIP_TAG_SPLIT_KEY_METHOD, SB_KMIP_TYPE_ENUMERATION, FSplitKeyMethod, null));
			if (FPrimeFieldSize != null && FPrimeFieldSize.Length > 0)
				APayload.AddChildNode(new TElKMIPNode(SB_KMIP_TAG_PRIME_FIELD_SIZE, SB_KMIP_TYPE_BIG_INTEGER, FPrimeFieldSize));
			if (FTemplateAttribute.IsSet())
				FTemplateAttribute.SaveToNode(APayload[APayload.AddChildNode(null)], TSBKMIPTemplateAttributeType.tatDefault);
		}

		protected internal override bool LoadPayloadField(TElKMIPNode AField, bool LiberalMode)
		{
			if (CompareContent(AField.TagName, SB_KMIP_TAG_OBJECT_TYPE))
				FObjectType = AField.ValueAsInteger;
			else if (CompareContent(AField.TagName, SB_KMIP_TAG_UNIQUE_IDENTIFIER))
				FUniqueIdentifier = AField.ValueAsString;
			else if (CompareContent(AField.TagName, SB_KMIP_TAG_SPLIT_KEY_PARTS))
				FSplitKeyParts = AField.ValueAsInteger;
			else if (CompareContent(AField.TagName, SB_KMIP_TAG_SPLIT_KEY_THRESHOLD))
				FSplitKeyThreshold = AField.ValueAsInteger;
			else if (CompareContent(AField.TagName, SB_KMIP_TAG_SPLIT_KEY_METHOD))
				FSplitKeyMethod = AField.ValueAsInteger;
			else if (CompareContent(AField.TagName, SB_KMIP_TAG_PRIME_FIELD_SIZE))
				FPrimeFieldSize = AField.ValueAsByteArray;
			else if (CompareContent(AField.TagName, SB_KMIP_TAG_TEMPLATE_ATTRIBUTE))
				LoadTemplate(FTemplateAttribute, AField, LiberalMode);
			else
				return false;
			return true;
		}

		public override void Assign(TElKMIPRequestBatchItem Source)
		{
			base.Assign(Source);
			TElKMIPCreateSplitKeyRequest S = (TElKMIPCreateSplitKeyRequest)Source;
			FObjectType = S.FObjectType;
			FUniqueIdentifier = S.FUniqueIdentifier;
			FSplitKeyParts = S.FSplitKeyParts;
			FSplitKeyThreshold = S.FSplitKeyThreshold;
			FSplitKeyMethod = S.FSplitKeyMethod;
			FPrimeFieldSize = CloneArray(S.FPrimeFieldSize);
			FTemplateAttribute.Assign(S.FTemplateAttribute);
		}

		public int ObjectType { get { return FObjectType; } set { FObjectType = value; } }
		public string UniqueIdentifier { get { return FUniqueIdentifier; } set { FUniqueIdentifier = value; } }
		public int SplitKeyParts { get { return FSplitKeyParts; } set { FSplitKeyParts = value; } }
		public int SplitKeyThreshold { get { return FSplitKeyThreshold; } set { FSplitKeyThreshold = value; } }
		public int SplitKeyMethod { get { return FSplitKeyMethod; } set { FSplitKeyMethod = value; } }
		public byte[] PrimeFieldSize { get { return FPrimeFieldSize; } set { FPrimeFieldSize = CloneArray(value); } }
		public TElKMIPTemplateAttribute TemplateAttribute { get { return FTemplateAttribute; } }
	}

	/// <summary>Join Split Key: object type, the Unique Identifiers of the parts, the Secret Data Type (when positive) and a Template-Attribute.</summary>
	public class TElKMIPJoinSplitKeyRequest : TElKMIPPayloadRequest
	{
		protected internal int FObjectType;
		protected internal List<string> FUniqueIdentifiers = new List<string>();
		protected internal int FSecretDataType;
		protected internal TElKMIPTemplateAttribute FTemplateAttribute = new TElKMIPTemplateAttribute();

		public TElKMIPJoinSplitKeyRequest(byte[] UniqueID = null) : base(TSBKMIPOperation.koJoinSplitKey, UniqueID) { }

		protected internal override void Clear()
		{
			base.Clear();
			FObjectType = 0;
			FSecretDataType = 0;
			if (FUniqueIdentifiers == null)
				return;
			FUniqueIdentifiers.Clear();
			FTemplateAttribute.Clear();
		}

		public override bool IsSet()
		{
			return base.IsSet() && FObjectType > 0 && FUniqueIdentifiers.Count > 0;
		}

		public int AddUniqueIdentifier(string UniqueIdentifier)
		{
			FUniqueIdentifiers.Add(UniqueIdentifier);
			return FUniqueIdentifiers.Count - 1;
		}

		protected internal override void SavePayload(TElKMIPNode APayload)
		{
			APayload.AddChildNode(new TElKMIPNode(SB_KMIP_TAG_OBJECT_TYPE, SB_KMIP_TYPE_ENUMERATION, FObjectType, null));
			foreach (string Id in FUniqueIdentifiers)
				APayload.AddChildNode(new TElKMIPNode(SB_KMIP_TAG_UNIQUE_IDENTIFIER, SB_KMIP_TYPE_TEXT_STRING, Id));
			if (FSecretDataType > 0)
				APayload.AddChildNode(new TElKMIPNode(SB_KMIP_TAG_SECRET_DATA_TYPE, SB_KMIP_TYPE_ENUMERATION, FSecretDataType, null));
			if (FTemplateAttribute.IsSet())
				FTemplateAttribute.SaveToNode(APayload[APayload.AddChildNode(null)], TSBKMIPTemplateAttributeType.tatDefault);
		}

		protected internal override bool LoadPayloadField(TElKMIPNode AField, bool LiberalMode)
		{
			if (CompareContent(AField.TagName, SB_KMIP_TAG_OBJECT_TYPE))
				FObjectType = AField.ValueAsInteger;
			else if (CompareContent(AField.TagName, SB_KMIP_TAG_UNIQUE_IDENTIFIER))
				FUniqueIdentifiers.Add(AField.ValueAsString);
			else if (CompareContent(AField.TagName, SB_KMIP_TAG_SECRET_DATA_TYPE))
				FSecretDataType = AField.ValueAsInteger;
			else if (CompareContent(AField.TagName, SB_KMIP_TAG_TEMPLATE_ATTRIBUTE))
				LoadTemplate(FTemplateAttribute, AField, LiberalMode);
			else
				return false;
			return true;
		}

		public override void Assign(TElKMIPRequestBatchItem Source)
		{
			base.Assign(Source);
			TElKMIPJoinSplitKeyRequest S = (TElKMIPJoinSplitKeyRequest)Source;
			FObjectType = S.FObjectType;
			FUniqueIdentifiers.Clear();
			FUniqueIdentifiers.AddRange(S.FUniqueIdentifiers);
			FSecretDataType = S.FSecretDataType;
			FTemplateAttribute.Assign(S.FTemplateAttribute);
		}

		public int ObjectType { get { return FObjectType; } set { FObjectType = value; } }
		public string this[int Index] { get { return FUniqueIdentifiers[Index]; } }
		public int UniqueIdentifiersCount { get { return FUniqueIdentifiers.Count; } }
		public int SecretDataType { get { return FSecretDataType; } set { FSecretDataType = value; } }
		public TElKMIPTemplateAttribute TemplateAttribute { get { return FTemplateAttribute; } }
	}

	/// <summary>
	/// Response items: a failed reply carries no payload; otherwise the payload fields through the two virtuals and
	/// IsSet asks for what the operation's reply needs (HasRequiredFields).
	/// </summary>
	public class TElKMIPPayloadResponse : TElKMIPResponseBatchItem
	{
		public TElKMIPPayloadResponse(int Operation, int ResultStatus, byte[] UniqueID) : base(Operation, ResultStatus, UniqueID) { }

		protected internal virtual bool HasRequiredFields() { return true; }

		protected internal virtual void SavePayload(TElKMIPNode APayload) { }

		protected internal virtual bool LoadPayloadField(TElKMIPNode AField, bool LiberalMode) { return false; }

		public override bool IsSet()
		{
			return base.IsSet() && (FResultStatus == TSBKMIPResultStatus.rsOperationFailed || HasRequiredFields());
		}

		public override void SaveToNode(TElKMIPNode ANode)
		{
			if (!IsSet())
				throw new EElKMIPError("Invalid Batch Item");
			base.SaveToNode(ANode);
			if (FResultStatus != TSBKMIPResultStatus.rsOperationFailed)
				SavePayload(ANode[ANode.AddChildNode(new TElKMIPNode(SB_KMIP_TAG_RESPONSE_PAYLOAD))]);
		}

		public override void LoadFromNode(TElKMIPNode ANode, bool LiberalMode = true)
		{
			if (!CompareContent(ANode.TagName, SB_KMIP_TAG_BATCH_ITEM))
			{
				SBKMIPCommon.__Global.ParsingError(TSBKMIPLoadErrors.laeParsingError, "Wrong Tag Name", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
				return;
			}
			Clear();
			int P = BaseLoadFromNode(ANode, LiberalMode);
			if (P > -1)
				for (int i = 0; i < ANode[P].ChildNodesCount; i++)
					if (!LoadPayloadField(ANode[P][i], LiberalMode))
						SBKMIPCommon.__Global.ParsingError(TSBKMIPLoadErrors.laeUnknownField, "Message contains unknown field(s)", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
			if (!IsSet())
				SBKMIPCommon.__Global.ParsingError(TSBKMIPLoadErrors.laeParsingError, "Invalid Batch Item", LiberalMode, ref FLoadResult, ref FLoadErrorMessage);
		}

		public override void Assign(TElKMIPResponseBatchItem Source)
		{
			if (Source == null || Source.GetType() != GetType())
				throw new EElKMIPError("Invalid type cast");
			base.Assign(Source);
		}

		protected internal void LoadTemplate(TElKMIPTemplateAttribute Template, TElKMIPNode AField, bool LiberalMode)
		{
			try { Template.LoadFromNode(AField); }
			catch (Exception) { SBKMIPCommon.__Global.ParsingError(TSBKMIPLoadErrors.laeParsingError, "Invalid Attribute", LiberalMode, ref FLoadResult, ref FLoadErrorMessage); }
		}
	}

	/// <summary>Replies naming one object (required on success) with the Template-Attribute the server set (when any).</summary>
	public class TElKMIPIdentifierResponse : TElKMIPPayloadResponse
	{
		protected internal string FUniqueIdentifier;
		protected internal TElKMIPTemplateAttribute FTemplateAttribute = new TElKMIPTemplateAttribute();

		public TElKMIPIdentifierResponse(int Operation, int ResultStatus, string UniqueIdentifier, byte[] UniqueID) : base(Operation, ResultStatus, UniqueID)
		{
			FUniqueIdentifier = UniqueIdentifier ?? "";
		}

		protected internal override void Clear()
		{
			base.Clear();
			FUniqueIdentifier = "";
			if (FTemplateAttribute != null)
				FTemplateAttribute.Clear();
		}

		protected internal override bool HasRequiredFields() { return FUniqueIdentifier != ""; }

		protected internal override void SavePayload(TElKMIPNode APayload)
		{
			APayload.AddChildNode(new TElKMIPNode(SB_KMIP_TAG_UNIQUE_IDENTIFIER, SB_KMIP_TYPE_TEXT_STRING, FUniqueIdentifier));
			if (FTemplateAttribute.IsSet())
				FTemplateAttribute.SaveToNode(APayload[APayload.AddChildNode(null)], TSBKMIPTemplateAttributeType.tatDefault);
		}

		protected internal override bool LoadPayloadField(TElKMIPNode AField, bool LiberalMode)
		{
			if (CompareContent(AField.TagName, SB_KMIP_TAG_UNIQUE_IDENTIFIER))
				FUniqueIdentifier = AField.ValueAsString;
			else if (CompareContent(AField.TagName, SB_KMIP_TAG_TEMPLATE_ATTRIBUTE))
				LoadTemplate(FTemplateAttribute, AField, LiberalMode);
			else
				return false;
			return true;
		}

		public override void Assign(TElKMIPResponseBatchItem Source)
		{
			base.Assign(Source);
			FUniqueIdentifier = ((TElKMIPIdentifierResponse)Source).FUniqueIdentifier;
			FTemplateAttribute.Assign(((TElKMIPIdentifierResponse)Source).FTemplateAttribute);
		}

		public string UniqueIdentifier { get { return FUniqueIdentifier; } set { FUniqueIdentifier = value; } }
		public TElKMIPTemplateAttribute TemplateAttribute { get { return FTemplateAttribute; } }
	}

	public class TElKMIPArchiveResponse : TElKMIPIdentifierResponse
	{
		public TElKMIPArchiveResponse(int ResultStatus, string UniqueIdentifier = "", byte[] UniqueID = null) : base(TSBKMIPOperation.koArchive, ResultStatus, UniqueIdentifier, UniqueID) { }
	}

	public class TElKMIPRecoverResponse : TElKMIPIdentifierResponse
	{
		public TElKMIPRecoverResponse(int ResultStatus, string UniqueIdentifier = "", byte[] UniqueID = null) : base(TSBKMIPOperation.koRecover, ResultStatus, UniqueIdentifier, UniqueID) { }
	}

	public class TElKMIPRevokeResponse : TElKMIPIdentifierResponse
	{
		public TElKMIPRevokeResponse(int ResultStatus, string UniqueIdentifier = "", byte[] UniqueID = null) : base(TSBKMIPOperation.koRevoke, ResultStatus, UniqueIdentifier, UniqueID) { }
	}

	public class TElKMIPGetUsageAllocationResponse : TElKMIPIdentifierResponse
	{
		public TElKMIPGetUsageAllocationResponse(int ResultStatus, string UniqueIdentifier = "", byte[] UniqueID = null) : base(TSBKMIPOperation.koGetUsageAllocation, ResultStatus, UniqueIdentifier, UniqueID) { }
	}

	public class TElKMIPRekeyResponse : TElKMIPIdentifierResponse
	{
		public TElKMIPRekeyResponse(int ResultStatus, string UniqueIdentifier = "", byte[] UniqueID = null) : base(TSBKMIPOperation.koReKey, ResultStatus, UniqueIdentifier, UniqueID) { }
	}

	public class TElKMIPReCertifyResponse : TElKMIPIdentifierResponse
	{
		public TElKMIPReCertifyResponse(int ResultStatus, string UniqueIdentifier = "", byte[] UniqueID = null) : base(TSBKMIPOperation.koReCertify, ResultStatus, UniqueIdentifier, UniqueID) { }
	}

	public class TElKMIPDeriveKeyResponse : TElKMIPIdentifierResponse
	{
		public TElKMIPDeriveKeyResponse(int ResultStatus, string UniqueIdentifier = "", byte[] UniqueID = null) : base(TSBKMIPOperation.koDeriveKey, ResultStatus, UniqueIdentifier, UniqueID) { }
	}

	/// <summary>Check reply: the object and, when the check failed on them, the usage limits count, usage mask and lease time.</summary>
	public class TElKMIPCheckResponse : TElKMIPIdentifierResponse
	{
		protected internal long FUsageLimitsCount;
		protected internal int FCryptographicUsageMask;
		protected internal int FLeaseTime;

		public TElKMIPCheckResponse(int ResultStatus, string UniqueIdentifier = "", byte[] UniqueID = null) : base(TSBKMIPOperation.koCheck, ResultStatus, UniqueIdentifier, UniqueID) { }

		protected internal override void Clear()
		{
			base.Clear();
			FUsageLimitsCount = 0;
			FCryptographicUsageMask = 0;
			FLeaseTime = 0;
		}

		protected internal override void SavePayload(TElKMIPNode APayload)
		{
			base.SavePayload(APayload);
			if (FUsageLimitsCount > 0)
				APayload.AddChildNode(new TElKMIPNode(SB_KMIP_TAG_USAGE_LIMITS_COUNT, SB_KMIP_TYPE_LONG_INTEGER, FUsageLimitsCount));
			if (FCryptographicUsageMask > 0)
				APayload.AddChildNode(new TElKMIPNode(SB_KMIP_TAG_CRYPTOGRAPHIC_USAGE_MASK, SB_KMIP_TYPE_INTEGER, FCryptographicUsageMask));
			if (FLeaseTime > 0)
				APayload.AddChildNode(new TElKMIPNode(SB_KMIP_TAG_LEASE_TIME, SB_KMIP_TYPE_INTERVAL, FLeaseTime));
		}

		protected internal override bool LoadPayloadField(TElKMIPNode AField, bool LiberalMode)
		{
			if (CompareContent(AField.TagName, SB_KMIP_TAG_USAGE_LIMITS_COUNT))
				FUsageLimitsCount = AField.ValueAsInt64;
			else if (CompareContent(AField.TagName, SB_KMIP_TAG_CRYPTOGRAPHIC_USAGE_MASK))
				FCryptographicUsageMask = AField.ValueAsInteger;
			else if (CompareContent(AField.TagName, SB_KMIP_TAG_LEASE_TIME))
				FLeaseTime = AField.ValueAsInteger;
			else
				return base.LoadPayloadField(AField, LiberalMode);
			return true;
		}

		public override void Assign(TElKMIPResponseBatchItem Source)
		{
			base.Assign(Source);
			TElKMIPCheckResponse S = (TElKMIPCheckResponse)Source;
			FUsageLimitsCount = S.FUsageLimitsCount;
			FCryptographicUsageMask = S.FCryptographicUsageMask;
			FLeaseTime = S.FLeaseTime;
		}

		public long UsageLimitsCount { get { return FUsageLimitsCount; } set { FUsageLimitsCount = value; } }
		public int CryptographicUsageMask { get { return FCryptographicUsageMask; } set { FCryptographicUsageMask = value; } }
		public int LeaseTime { get { return FLeaseTime; } set { FLeaseTime = value; } }
	}

	/// <summary>Obtain Lease reply: the object, the Lease Time granted and the Last Change Date.</summary>
	public class TElKMIPObtainLeaseResponse : TElKMIPIdentifierResponse
	{
		protected internal int FLeaseTime;
		protected internal DateTime FLastChangeDate;

		public TElKMIPObtainLeaseResponse(int ResultStatus, byte[] UniqueID = null) : base(TSBKMIPOperation.koObtainLease, ResultStatus, "", UniqueID) { }

		protected internal override void Clear()
		{
			base.Clear();
			FLeaseTime = 0;
			FLastChangeDate = DateTime.MinValue;
		}

		protected internal override void SavePayload(TElKMIPNode APayload)
		{
			base.SavePayload(APayload);
			APayload.AddChildNode(new TElKMIPNode(SB_KMIP_TAG_LEASE_TIME, SB_KMIP_TYPE_INTERVAL, FLeaseTime));
			APayload.AddChildNode(new TElKMIPNode(SB_KMIP_TAG_LAST_CHANGE_DATE, FLastChangeDate));
		}

		protected internal override bool LoadPayloadField(TElKMIPNode AField, bool LiberalMode)
		{
			if (CompareContent(AField.TagName, SB_KMIP_TAG_LEASE_TIME))
				FLeaseTime = AField.ValueAsInteger;
			else if (CompareContent(AField.TagName, SB_KMIP_TAG_LAST_CHANGE_DATE))
				FLastChangeDate = AField.ValueAsDateTime;
			else
				return base.LoadPayloadField(AField, LiberalMode);
			return true;
		}

		public override void Assign(TElKMIPResponseBatchItem Source)
		{
			base.Assign(Source);
			FLeaseTime = ((TElKMIPObtainLeaseResponse)Source).FLeaseTime;
			FLastChangeDate = ((TElKMIPObtainLeaseResponse)Source).FLastChangeDate;
		}

		public int LeaseTime { get { return FLeaseTime; } set { FLeaseTime = value; } }
		public DateTime LastChangeDate { get { return FLastChangeDate; } set { FLastChangeDate = value; } }
	}

	/// <summary>Encrypt/Decrypt replies: the key used, the Data, the IV/Counter/Nonce (encrypt only) and the Correlation Value (when given).</summary>
	public class TElKMIPCipherResponse : TElKMIPIdentifierResponse
	{
		protected internal byte[] FData;
		protected internal byte[] FIVCounterNonce;
		protected internal byte[] FCorrelationValue;

		public TElKMIPCipherResponse(int Operation, int ResultStatus, string UniqueIdentifier, byte[] UniqueID) : base(Operation, ResultStatus, UniqueIdentifier, UniqueID) { }

		protected internal override void Clear()
		{
			base.Clear();
			FData = null;
			FIVCounterNonce = null;
			FCorrelationValue = null;
		}

		protected internal override void SavePayload(TElKMIPNode APayload)
		{
			base.SavePayload(APayload);
			if (FData != null && FData.Length > 0)
				APayload.AddChildNode(new TElKMIPNode(SB_KMIP_TAG_DATA, SB_KMIP_TYPE_BYTE_STRING, FData));
			if (FIVCounterNonce != null && FIVCounterNonce.Length > 0)
				APayload.AddChildNode(new TElKMIPNode(SB_KMIP_TAG_IVCOUNTERNONCE, SB_KMIP_TYPE_BYTE_STRING, FIVCounterNonce));
			if (FCorrelationValue != null && FCorrelationValue.Length > 0)
				APayload.AddChildNode(new TElKMIPNode(SB_KMIP_TAG_CORRELATION_VALUE, SB_KMIP_TYPE_BYTE_STRING, FCorrelationValue));
		}

		protected internal override bool LoadPayloadField(TElKMIPNode AField, bool LiberalMode)
		{
			if (CompareContent(AField.TagName, SB_KMIP_TAG_DATA))
				FData = AField.ValueAsByteArray;
			else if (CompareContent(AField.TagName, SB_KMIP_TAG_IVCOUNTERNONCE))
				FIVCounterNonce = AField.ValueAsByteArray;
			else if (CompareContent(AField.TagName, SB_KMIP_TAG_CORRELATION_VALUE))
				FCorrelationValue = AField.ValueAsByteArray;
			else
				return base.LoadPayloadField(AField, LiberalMode);
			return true;
		}

		public override void Assign(TElKMIPResponseBatchItem Source)
		{
			base.Assign(Source);
			TElKMIPCipherResponse S = (TElKMIPCipherResponse)Source;
			FData = CloneArray(S.FData);
			FIVCounterNonce = CloneArray(S.FIVCounterNonce);
			FCorrelationValue = CloneArray(S.FCorrelationValue);
		}

		public byte[] Data { get { return FData; } set { FData = CloneArray(value); } }
		public byte[] CorrelationValue { get { return FCorrelationValue; } set { FCorrelationValue = CloneArray(value); } }
	}

	public class TElKMIPEncryptResponse : TElKMIPCipherResponse
	{
		public TElKMIPEncryptResponse(int ResultStatus, string UniqueIdentifier = "", byte[] UniqueID = null) : base(TSBKMIPOperation.koEncrypt, ResultStatus, UniqueIdentifier, UniqueID) { }

		public byte[] IVCounterNonce { get { return FIVCounterNonce; } set { FIVCounterNonce = CloneArray(value); } }
	}

	public class TElKMIPDecryptResponse : TElKMIPCipherResponse
	{
		public TElKMIPDecryptResponse(int ResultStatus, string UniqueIdentifier = "", byte[] UniqueID = null) : base(TSBKMIPOperation.koDecrypt, ResultStatus, UniqueIdentifier, UniqueID) { }
	}

	/// <summary>Validate reply: the Validity Indicator (1 valid, 2 invalid, 3 unknown).</summary>
	public class TElKMIPValidateResponse : TElKMIPPayloadResponse
	{
		protected internal int FValidityIndicator;

		public TElKMIPValidateResponse(int ResultStatus, byte[] UniqueID = null) : base(TSBKMIPOperation.koValidate, ResultStatus, UniqueID) { }

		protected internal override void Clear()
		{
			base.Clear();
			FValidityIndicator = 0;
		}

		protected internal override bool HasRequiredFields() { return FValidityIndicator > 0; }

		protected internal override void SavePayload(TElKMIPNode APayload)
		{
			APayload.AddChildNode(new TElKMIPNode(SB_KMIP_TAG_VALIDITY_INDICATOR, SB_KMIP_TYPE_ENUMERATION, FValidityIndicator, null));
		}

		protected internal override bool LoadPayloadField(TElKMIPNode AField, bool LiberalMode)
		{
			if (!CompareContent(AField.TagName, SB_KMIP_TAG_VALIDITY_INDICATOR))
				return false;
			FValidityIndicator = AField.ValueAsInteger;
			return true;
		}

		public override void Assign(TElKMIPResponseBatchItem Source)
		{
			base.Assign(Source);
			FValidityIndicator = ((TElKMIPValidateResponse)Source).FValidityIndicator;
		}

		public int ValidityIndicator { get { return FValidityIndicator; } set { FValidityIndicator = value; } }
	}

	/// <summary>Re-key Key Pair reply: as the Create Key Pair reply (both new identifiers and the attributes set for each key).</summary>
	public class TElKMIPRekeyKeyPairResponse : TElKMIPPayloadResponse
	{
		protected internal string FPrivateKeyUniqueIdentifier;
		protected internal string FPublicKeyUniqueIdentifier;
		protected internal TElKMIPTemplateAttribute FPrivateKeyTemplateAttribute = new TElKMIPTemplateAttribute();
		protected internal TElKMIPTemplateAttribute FPublicKeyTemplateAttribute = new TElKMIPTemplateAttribute();

		public TElKMIPRekeyKeyPairResponse(int ResultStatus, string PrivateKeyUniqueIdentifier = "", string PublicKeyUniqueIdentifier = "", byte[] UniqueID = null) : base(TSBKMIPOperation.koReKeyKeyPair, ResultStatus, UniqueID)
		{
			FPrivateKeyUniqueIdentifier = PrivateKeyUniqueIdentifier ?? "";
			FPublicKeyUniqueIdentifier = PublicKeyUniqueIdentifier ?? "";
		}

		protected internal override void Clear()
		{
			base.Clear();
			FPrivateKeyUniqueIdentifier = "";
			FPublicKeyUniqueIdentifier = "";
			if (FPrivateKeyTemplateAttribute == null)
				return;
			FPrivateKeyTemplateAttribute.Clear();
			FPublicKeyTemplateAttribute.Clear();
		}

		protected internal override bool HasRequiredFields() { return FPrivateKeyUniqueIdentifier != "" && FPublicKeyUniqueIdentifier != ""; }

		protected internal override void SavePayload(TElKMIPNode APayload)
		{
			APayload.AddChildNode(new TElKMIPNode(SB_KMIP_TAG_PRIVATE_KEY_UNIQUE_IDENTIFIER, SB_KMIP_TYPE_TEXT_STRING, FPrivateKeyUniqueIdentifier));
			APayload.AddChildNode(new TElKMIPNode(SB_KMIP_TAG_PUBLIC_KEY_UNIQUE_IDENTIFIER, SB_KMIP_TYPE_TEXT_STRING, FPublicKeyUniqueIdentifier));
			if (FPrivateKeyTemplateAttribute.IsSet())
				FPrivateKeyTemplateAttribute.SaveToNode(APayload[APayload.AddChildNode(null)], TSBKMIPTemplateAttributeType.tatPrivate);
			if (FPublicKeyTemplateAttribute.IsSet())
				FPublicKeyTemplateAttribute.SaveToNode(APayload[APayload.AddChildNode(null)], TSBKMIPTemplateAttributeType.tatPublic);
		}

		protected internal override bool LoadPayloadField(TElKMIPNode AField, bool LiberalMode)
		{
			if (CompareContent(AField.TagName, SB_KMIP_TAG_PRIVATE_KEY_UNIQUE_IDENTIFIER))
				FPrivateKeyUniqueIdentifier = AField.ValueAsString;
			else if (CompareContent(AField.TagName, SB_KMIP_TAG_PUBLIC_KEY_UNIQUE_IDENTIFIER))
				FPublicKeyUniqueIdentifier = AField.ValueAsString;
			else if (CompareContent(AField.TagName, SB_KMIP_TAG_PRIVATE_KEY_TEMPLATE_ATTRIBUTE))
				LoadTemplate(FPrivateKeyTemplateAttribute, AField, LiberalMode);
			else if (CompareContent(AField.TagName, SB_KMIP_TAG_PUBLIC_KEY_TEMPLATE_ATTRIBUTE))
				LoadTemplate(FPublicKeyTemplateAttribute, AField, LiberalMode);
			else
				return false;
			return true;
		}

		public override void Assign(TElKMIPResponseBatchItem Source)
		{
			base.Assign(Source);
			TElKMIPRekeyKeyPairResponse S = (TElKMIPRekeyKeyPairResponse)Source;
			FPrivateKeyUniqueIdentifier = S.FPrivateKeyUniqueIdentifier;
			FPublicKeyUniqueIdentifier = S.FPublicKeyUniqueIdentifier;
			FPrivateKeyTemplateAttribute.Assign(S.FPrivateKeyTemplateAttribute);
			FPublicKeyTemplateAttribute.Assign(S.FPublicKeyTemplateAttribute);
		}

		public string PrivateKeyUniqueIdentifier { get { return FPrivateKeyUniqueIdentifier; } set { FPrivateKeyUniqueIdentifier = value; } }
		public string PublicKeyUniqueIdentifier { get { return FPublicKeyUniqueIdentifier; } set { FPublicKeyUniqueIdentifier = value; } }
		public TElKMIPTemplateAttribute PrivateKeyTemplateAttribute { get { return FPrivateKeyTemplateAttribute; } }
		public TElKMIPTemplateAttribute PublicKeyTemplateAttribute { get { return FPublicKeyTemplateAttribute; } }
	}

	/// <summary>
	/// Query reply: the Operations and Object Types the server supports (the indexer gives the i-th operation), its
	/// Vendor Identification, Application Namespaces and Attestation Types. The server-, profile-, validation-,
	/// capability-, RNG- and extension-information structures are not carried (their list classes are absent).
	/// </summary>
	public partial class TElKMIPQueryResponse : TElKMIPPayloadResponse
	{
		protected internal List<int> FOperations = new List<int>();
		protected internal List<int> FObjectTypes = new List<int>();
		protected internal string FVendorIdentification = "";
		protected internal List<string> FApplicationNamespaces = new List<string>();
		protected internal List<int> FAttestationTypes = new List<int>();

		public TElKMIPQueryResponse(int ResultStatus, byte[] UniqueID = null) : base(TSBKMIPOperation.koQuery, ResultStatus, UniqueID) { }

		protected internal override void Clear()
		{
			base.Clear();
			FVendorIdentification = "";
			if (FOperations == null)
				return;
			FOperations.Clear();
			FObjectTypes.Clear();
			FApplicationNamespaces.Clear();
			FAttestationTypes.Clear();
		}

		public int AddOperation(int Operation) { FOperations.Add(Operation); return FOperations.Count - 1; }
		public int AddObjectType(int ObjectType) { FObjectTypes.Add(ObjectType); return FObjectTypes.Count - 1; }
		public int AddAttestationType(int AttestationType) { FAttestationTypes.Add(AttestationType); return FAttestationTypes.Count - 1; }

		protected internal override void SavePayload(TElKMIPNode APayload)
		{
			foreach (int Op in FOperations)
				APayload.AddChildNode(new TElKMIPNode(SB_KMIP_TAG_OPERATION, SB_KMIP_TYPE_ENUMERATION, Op, null));
			foreach (int T in FObjectTypes)
				APayload.AddChildNode(new TElKMIPNode(SB_KMIP_TAG_OBJECT_TYPE, SB_KMIP_TYPE_ENUMERATION, T, null));
			if (FVendorIdentification != "")
				APayload.AddChildNode(new TElKMIPNode(SB_KMIP_TAG_VENDOR_IDENTIFICATION, SB_KMIP_TYPE_TEXT_STRING, FVendorIdentification));
			foreach (string Ns in FApplicationNamespaces)
				APayload.AddChildNode(new TElKMIPNode(SB_KMIP_TAG_APPLICATION_NAMESPACE, SB_KMIP_TYPE_TEXT_STRING, Ns));
			foreach (int A in FAttestationTypes)
				APayload.AddChildNode(new TElKMIPNode(SB_KMIP_TAG_ATTESTATION_TYPE, SB_KMIP_TYPE_ENUMERATION, A, null));
		}

		protected internal override bool LoadPayloadField(TElKMIPNode AField, bool LiberalMode)
		{
			if (CompareContent(AField.TagName, SB_KMIP_TAG_OPERATION))
				FOperations.Add(AField.ValueAsInteger);
			else if (CompareContent(AField.TagName, SB_KMIP_TAG_OBJECT_TYPE))
				FObjectTypes.Add(AField.ValueAsInteger);
			else if (CompareContent(AField.TagName, SB_KMIP_TAG_VENDOR_IDENTIFICATION))
				FVendorIdentification = AField.ValueAsString;
			else if (CompareContent(AField.TagName, SB_KMIP_TAG_APPLICATION_NAMESPACE))
				FApplicationNamespaces.Add(AField.ValueAsString);
			else if (CompareContent(AField.TagName, SB_KMIP_TAG_ATTESTATION_TYPE))
				FAttestationTypes.Add(AField.ValueAsInteger);
			else
				return false;
			return true;
		}

		public override void Assign(TElKMIPResponseBatchItem Source)
		{
			base.Assign(Source);
			TElKMIPQueryResponse S = (TElKMIPQueryResponse)Source;
			FOperations.Clear(); FOperations.AddRange(S.FOperations);
			FObjectTypes.Clear(); FObjectTypes.AddRange(S.FObjectTypes);
			FVendorIdentification = S.FVendorIdentification;
			FApplicationNamespaces.Clear(); FApplicationNamespaces.AddRange(S.FApplicationNamespaces);
			FAttestationTypes.Clear(); FAttestationTypes.AddRange(S.FAttestationTypes);
		}

		public int this[int Index] { get { return FOperations[Index]; } }
		public int OperationCount { get { return FOperations.Count; } }
		public int get_ObjectTypes(int Index) { return FObjectTypes[Index]; }
		public int ObjectTypeCount { get { return FObjectTypes.Count; } }
		public string VendorIdentification { get { return FVendorIdentification; } set { FVendorIdentification = value; } }
		public List<string> ApplicationNamespaces { get { return FApplicationNamespaces; } }
	}
}
