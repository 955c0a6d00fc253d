using SBKMIPConstants;
using SBKMIPEncodingCommon;
using static SBBufferUtils.__Global;
using static SBKMIPEncodingCommon.__Global;

// Written from their callers (TElKMIPAttributesList's typed Add methods, DumperKMIPAttribute, the attribute factory),
// absent from the first commit: the structured attributes of the KMIP specification, in the form of TElKMIPLinkAttribute
// (Attribute Name, optional Attribute Index, and an Attribute Value structure holding the fields), and
// TElKMIPCryptographicParametersAttribute over the first-commit TElKMIPCryptographicParameters.
namespace SBKMIPAttributes
{
	/// <summary>An attribute whose value is a structure of fields (written by the subclasses).</summary>
	public abstract class TElKMIPStructureAttribute : TElKMIPAttribute
	{
		protected internal abstract bool HasValue();
		protected internal abstract void SaveValue(TElKMIPNode AValueNode);
		protected internal abstract void LoadField(TElKMIPNode AField);

		public override bool IsSet()
		{
			return base.IsSet() && HasValue();
		}

		public override void SaveToNode(TElKMIPNode ANode, bool SaveIndex = true)
		{
			if (!IsSet())
				throw new EElKMIPError("Invalid Attribute");
			base.SaveToNode(ANode, SaveIndex);
			SaveValue(ANode[ANode.AddChildNode(new TElKMIPNode(SB_KMIP_TAG_ATTRIBUTE_VALUE))]);
		}

		public override void LoadFromNode(TElKMIPNode ANode)
		{
			if (!CompareContent(ANode.TagName, SB_KMIP_TAG_ATTRIBUTE))
				throw new EElKMIPError("Wrong Tag Name");
			Clear();
			int NodeIdx = LoadFromBaseNode(ANode);
			if (NodeIdx < 0)
				throw new EElKMIPError("Invalid Attribute");
			for (int j = 0; j < ANode[NodeIdx].ChildNodesCount; j++)
				LoadField(ANode[NodeIdx][j]);
			if (!IsSet())
				throw new EElKMIPError("Invalid Attribute");
		}
	}

	public class TElKMIPCryptographicDomainParametersAttribute : TElKMIPStructureAttribute
	{
		protected internal int FQLength;
		protected internal int FRecommendedCurve;

		protected internal override void Clear()
		{
			base.Clear();
			FQLength = 0;
			FRecommendedCurve = 0;
		}

		public TElKMIPCryptographicDomainParametersAttribute() : base()
		{
			Clear();
			FName = "Cryptographic Domain Parameters";
		}

		protected internal override bool HasValue()
		{
			return FQLength > 0;
		}

		protected internal override void SaveValue(TElKMIPNode AValueNode)
		{
			AValueNode.AddChildNode(new TElKMIPNode(SB_KMIP_TAG_QLENGTH, SB_KMIP_TYPE_INTEGER, FQLength));
			if (FRecommendedCurve > 0)
				AValueNode.AddChildNode(new TElKMIPNode(SB_KMIP_TAG_RECOMMENDED_CURVE, SB_KMIP_TYPE_ENUMERATION, FRecommendedCurve));
		}

		protected internal override void LoadField(TElKMIPNode AField)
		{
			if (CompareContent(AField.TagName, SB_KMIP_TAG_QLENGTH))
				FQLength = AField.ValueAsInteger;
			else if (CompareContent(AField.TagName, SB_KMIP_TAG_RECOMMENDED_CURVE))
				FRecommendedCurve = AField.ValueAsInteger;
		}

		public override void Assign(TElKMIPAttribute Source)
		{
			if (!(Source is TElKMIPCryptographicDomainParametersAttribute))
				throw new EElKMIPError("Invalid type cast");
			base.Assign(Source);
			TElKMIPCryptographicDomainParametersAttribute S = (TElKMIPCryptographicDomainParametersAttribute)Source;
			FQLength = S.FQLength;
			FRecommendedCurve = S.FRecommendedCurve;
		}

		public int QLength { get { return FQLength; } set { FQLength = value; } }
		public int RecommendedCurve { get { return FRecommendedCurve; } set { FRecommendedCurve = value; } }
	}

	public class TElKMIPX509CertificateIdentifierAttribute : TElKMIPStructureAttribute
	{
		protected internal byte[] FIssuerDistinguishedName;
		protected internal byte[] FCertificateSerialNumber;

		protected internal override void Clear()
		{
			base.Clear();
			FIssuerDistinguishedName = SBUtils.__Global.EmptyArray();
			FCertificateSerialNumber = SBUtils.__Global.EmptyArray();
		}

		public TElKMIPX509CertificateIdentifierAttribute() : base()
		{
			Clear();
			FName = "X.509 Certificate Identifier";
		}

		public TElKMIPX509CertificateIdentifierAttribute(byte[] IssuerDistinguishedName, byte[] CertificateSerialNumber) : this()
		{
			FIssuerDistinguishedName = CloneArray(IssuerDistinguishedName);
			FCertificateSerialNumber = CloneArray(CertificateSerialNumber);
		}

		protected internal override bool HasValue()
		{
			return FIssuerDistinguishedName != null && FIssuerDistinguishedName.Length > 0;
		}

		protected internal override void SaveValue(TElKMIPNode AValueNode)
		{
			AValueNode.AddChildNode(new TElKMIPNode(SB_KMIP_TAG_ISSUER_DISTINGUISHED_NAME, SB_KMIP_TYPE_BYTE_STRING, FIssuerDistinguishedName));
			if (FCertificateSerialNumber != null && FCertificateSerialNumber.Length > 0)
				AValueNode.AddChildNode(new TElKMIPNode(SB_KMIP_TAG_CERTIFICATE_SERIAL_NUMBER, SB_KMIP_TYPE_BYTE_STRING, FCertificateSerialNumber));
		}

		protected internal override void LoadField(TElKMIPNode AField)
		{
			if (CompareContent(AField.TagName, SB_KMIP_TAG_ISSUER_DISTINGUISHED_NAME))
				FIssuerDistinguishedName = CloneArray(AField.ValueAsByteArray);
			else if (CompareContent(AField.TagName, SB_KMIP_TAG_CERTIFICATE_SERIAL_NUMBER))
				FCertificateSerialNumber = CloneArray(AField.ValueAsByteArray);
		}

		public override void Assign(TElKMIPAttribute Source)
		{
			if (!(Source is TElKMIPX509CertificateIdentifierAttribute))
				throw new EElKMIPError("Invalid type cast");
			base.Assign(Source);
			TElKMIPX509CertificateIdentifierAttribute S = (TElKMIPX509CertificateIdentifierAttribute)Source;
			FIssuerDistinguishedName = CloneArray(S.FIssuerDistinguishedName);
			FCertificateSerialNumber = CloneArray(S.FCertificateSerialNumber);
		}

		public byte[] IssuerDistinguishedName { get { return FIssuerDistinguishedName; } set { FIssuerDistinguishedName = CloneArray(value); } }
		public byte[] CertificateSerialNumber { get { return FCertificateSerialNumber; } set { FCertificateSerialNumber = CloneArray(value); } }
	}

	public class TElKMIPUsageLimitsAttribute : TElKMIPStructureAttribute
	{
		protected internal long FULTotal;
		protected internal long FULCount;
		protected internal int FULUnit;

		protected internal override void Clear()
		{
			base.Clear();
			FULTotal = 0;
			FULCount = 0;
			FULUnit = 0;
		}

		public TElKMIPUsageLimitsAttribute() : base()
		{
			Clear();
			FName = "Usage Limits";
		}

		public TElKMIPUsageLimitsAttribute(long ULTotal, long ULCount, int ULUnit) : this()
		{
			FULTotal = ULTotal;
			FULCount = ULCount;
			FULUnit = ULUnit;
		}

		protected internal override bool HasValue()
		{
			return FULTotal > 0;
		}

		protected internal override void SaveValue(TElKMIPNode AValueNode)
		{
			AValueNode.AddChildNode(new TElKMIPNode(SB_KMIP_TAG_USAGE_LIMITS_TOTAL, SB_KMIP_TYPE_LONG_INTEGER, FULTotal));
			if (FULCount > 0)
				AValueNode.AddChildNode(new TElKMIPNode(SB_KMIP_TAG_USAGE_LIMITS_COUNT, SB_KMIP_TYPE_LONG_INTEGER, FULCount));
			if (FULUnit > 0)
				AValueNode.AddChildNode(new TElKMIPNode(SB_KMIP_TAG_USAGE_LIMITS_UNIT, SB_KMIP_TYPE_ENUMERATION, FULUnit));
		}

		protected internal override void LoadField(TElKMIPNode AField)
		{
			if (CompareContent(AField.TagName, SB_KMIP_TAG_USAGE_LIMITS_TOTAL))
				FULTotal = AField.ValueAsInt64;
			else if (CompareContent(AField.TagName, SB_KMIP_TAG_USAGE_LIMITS_COUNT))
				FULCount = AField.ValueAsInt64;
			else if (CompareContent(AField.TagName, SB_KMIP_TAG_USAGE_LIMITS_UNIT))
				FULUnit = AField.ValueAsInteger;
		}

		public override void Assign(TElKMIPAttribute Source)
		{
			if (!(Source is TElKMIPUsageLimitsAttribute))
				throw new EElKMIPError("Invalid type cast");
			base.Assign(Source);
			TElKMIPUsageLimitsAttribute S = (TElKMIPUsageLimitsAttribute)Source;
			FULTotal = S.FULTotal;
			FULCount = S.FULCount;
			FULUnit = S.FULUnit;
		}

		public long ULTotal { get { return FULTotal; } set { FULTotal = value; } }
		public long ULCount { get { return FULCount; } set { FULCount = value; } }
		public int ULUnit { get { return FULUnit; } set { FULUnit = value; } }
	}

	public class TElKMIPRevocationReasonAttribute : TElKMIPStructureAttribute
	{
		protected internal int FReasonCode;
		protected internal string FMessage;

		protected internal override void Clear()
		{
			base.Clear();
			FReasonCode = 0;
			FMessage = "";
		}

		public TElKMIPRevocationReasonAttribute() : base()
		{
			Clear();
			FName = "Revocation Reason";
		}

		public TElKMIPRevocationReasonAttribute(int ReasonCode, string Message) : this()
		{
			FReasonCode = ReasonCode;
			FMessage = Message;
		}

		protected internal override bool HasValue()
		{
			return FReasonCode > 0;
		}

		protected internal override void SaveValue(TElKMIPNode AValueNode)
		{
			AValueNode.AddChildNode(new TElKMIPNode(SB_KMIP_TAG_REVOCATION_REASON_CODE, SB_KMIP_TYPE_ENUMERATION, FReasonCode));
			if (!string.IsNullOrEmpty(FMessage))
				AValueNode.AddChildNode(new TElKMIPNode(SB_KMIP_TAG_REVOCATION_MESSAGE, SB_KMIP_TYPE_TEXT_STRING, FMessage));
		}

		protected internal override void LoadField(TElKMIPNode AField)
		{
			if (CompareContent(AField.TagName, SB_KMIP_TAG_REVOCATION_REASON_CODE))
				FReasonCode = AField.ValueAsInteger;
			else if (CompareContent(AField.TagName, SB_KMIP_TAG_REVOCATION_MESSAGE))
				FMessage = AField.ValueAsString;
		}

		public override void Assign(TElKMIPAttribute Source)
		{
			if (!(Source is TElKMIPRevocationReasonAttribute))
				throw new EElKMIPError("Invalid type cast");
			base.Assign(Source);
			TElKMIPRevocationReasonAttribute S = (TElKMIPRevocationReasonAttribute)Source;
			FReasonCode = S.FReasonCode;
			FMessage = S.FMessage;
		}

		public int ReasonCode { get { return FReasonCode; } set { FReasonCode = value; } }
		public string Message { get { return FMessage; } set { FMessage = value; } }
	}

	public class TElKMIPApplicationSpecificInformationAttribute : TElKMIPStructureAttribute
	{
		protected internal string FApplicationNamespace;
		protected internal string FApplicationData;

		protected internal override void Clear()
		{
			base.Clear();
			FApplicationNamespace = "";
			FApplicationData = "";
		}

		public TElKMIPApplicationSpecificInformationAttribute() : base()
		{
			Clear();
			FName = "Application Specific Information";
			FMultiple = true;
		}

		public TElKMIPApplicationSpecificInformationAttribute(string ApplicationNamespace, string ApplicationData, int Index = 0) : this()
		{
			FApplicationNamespace = ApplicationNamespace;
			FApplicationData = ApplicationData;
			FIndex = Index;
		}

		protected internal override bool HasValue()
		{
			return !string.IsNullOrEmpty(FApplicationNamespace);
		}

		protected internal override void SaveValue(TElKMIPNode AValueNode)
		{
			AValueNode.AddChildNode(new TElKMIPNode(SB_KMIP_TAG_APPLICATION_NAMESPACE, SB_KMIP_TYPE_TEXT_STRING, FApplicationNamespace));
			if (!string.IsNullOrEmpty(FApplicationData))
				AValueNode.AddChildNode(new TElKMIPNode(SB_KMIP_TAG_APPLICATION_DATA, SB_KMIP_TYPE_TEXT_STRING, FApplicationData));
		}

		protected internal override void LoadField(TElKMIPNode AField)
		{
			if (CompareContent(AField.TagName, SB_KMIP_TAG_APPLICATION_NAMESPACE))
				FApplicationNamespace = AField.ValueAsString;
			else if (CompareContent(AField.TagName, SB_KMIP_TAG_APPLICATION_DATA))
				FApplicationData = AField.ValueAsString;
		}

		public override void Assign(TElKMIPAttribute Source)
		{
			if (!(Source is TElKMIPApplicationSpecificInformationAttribute))
				throw new EElKMIPError("Invalid type cast");
			base.Assign(Source);
			TElKMIPApplicationSpecificInformationAttribute S = (TElKMIPApplicationSpecificInformationAttribute)Source;
			FApplicationNamespace = S.FApplicationNamespace;
			FApplicationData = S.FApplicationData;
		}

		public string ApplicationNamespace { get { return FApplicationNamespace; } set { FApplicationNamespace = value; } }
		public string ApplicationData { get { return FApplicationData; } set { FApplicationData = value; } }
	}

	public class TElKMIPAlternativeNameAttribute : TElKMIPStructureAttribute
	{
		protected internal string FNameValue;
		protected internal int FNameType;

		protected internal override void Clear()
		{
			base.Clear();
			FNameValue = "";
			FNameType = 0;
		}

		public TElKMIPAlternativeNameAttribute() : base()
		{
			Clear();
			FName = "Alternative Name";
			FMultiple = true;
		}

		public TElKMIPAlternativeNameAttribute(string NameValue, int NameType, int Index = 0) : this()
		{
			FNameValue = NameValue;
			FNameType = NameType;
			FIndex = Index;
		}

		protected internal override bool HasValue()
		{
			return !string.IsNullOrEmpty(FNameValue);
		}

		protected internal override void SaveValue(TElKMIPNode AValueNode)
		{
			AValueNode.AddChildNode(new TElKMIPNode(SB_KMIP_TAG_ALTERNATIVE_NAME_VALUE, SB_KMIP_TYPE_TEXT_STRING, FNameValue));
			if (FNameType > 0)
				AValueNode.AddChildNode(new TElKMIPNode(SB_KMIP_TAG_ALTERNATIVE_NAME_TYPE, SB_KMIP_TYPE_ENUMERATION, FNameType));
		}

		protected internal override void LoadField(TElKMIPNode AField)
		{
			if (CompareContent(AField.TagName, SB_KMIP_TAG_ALTERNATIVE_NAME_VALUE))
				FNameValue = AField.ValueAsString;
			else if (CompareContent(AField.TagName, SB_KMIP_TAG_ALTERNATIVE_NAME_TYPE))
				FNameType = AField.ValueAsInteger;
		}

		public override void Assign(TElKMIPAttribute Source)
		{
			if (!(Source is TElKMIPAlternativeNameAttribute))
				throw new EElKMIPError("Invalid type cast");
			base.Assign(Source);
			TElKMIPAlternativeNameAttribute S = (TElKMIPAlternativeNameAttribute)Source;
			FNameValue = S.FNameValue;
			FNameType = S.FNameType;
		}

		public string NameValue { get { return FNameValue; } set { FNameValue = value; } }
		public int NameType { get { return FNameType; } set { FNameType = value; } }
	}

	public class TElKMIPKeyValueLocationAttribute : TElKMIPStructureAttribute
	{
		protected internal string FLocationValue;
		protected internal int FLocationType;

		protected internal override void Clear()
		{
			base.Clear();
			FLocationValue = "";
			FLocationType = 0;
		}

		public TElKMIPKeyValueLocationAttribute() : base()
		{
			Clear();
			FName = "Key Value Location";
			FMultiple = true;
		}

		public TElKMIPKeyValueLocationAttribute(string LocationValue, int LocationType, int Index = 0) : this()
		{
			FLocationValue = LocationValue;
			FLocationType = LocationType;
			FIndex = Index;
		}

		protected internal override bool HasValue()
		{
			return !string.IsNullOrEmpty(FLocationValue);
		}

		protected internal override void SaveValue(TElKMIPNode AValueNode)
		{
			AValueNode.AddChildNode(new TElKMIPNode(SB_KMIP_TAG_KEY_VALUE_LOCATION_VALUE, SB_KMIP_TYPE_TEXT_STRING, FLocationValue));
			if (FLocationType > 0)
				AValueNode.AddChildNode(new TElKMIPNode(SB_KMIP_TAG_KEY_VALUE_LOCATION_TYPE, SB_KMIP_TYPE_ENUMERATION, FLocationType));
		}

		protected internal override void LoadField(TElKMIPNode AField)
		{
			if (CompareContent(AField.TagName, SB_KMIP_TAG_KEY_VALUE_LOCATION_VALUE))
				FLocationValue = AField.ValueAsString;
			else if (CompareContent(AField.TagName, SB_KMIP_TAG_KEY_VALUE_LOCATION_TYPE))
				FLocationType = AField.ValueAsInteger;
		}

		public override void Assign(TElKMIPAttribute Source)
		{
			if (!(Source is TElKMIPKeyValueLocationAttribute))
				throw new EElKMIPError("Invalid type cast");
			base.Assign(Source);
			TElKMIPKeyValueLocationAttribute S = (TElKMIPKeyValueLocationAttribute)Source;
			FLocationValue = S.FLocationValue;
			FLocationType = S.FLocationType;
		}

		public string LocationValue { get { return FLocationValue; } set { FLocationValue = value; } }
		public int LocationType { get { return FLocationType; } set { FLocationType = value; } }
	}

	public class TElKMIPRNGParametersAttribute : TElKMIPStructureAttribute
	{
		protected internal int FRNGAlgorithm;
		protected internal int FCryptographicAlgorithm;
		protected internal int FCryptographicLength;
		protected internal int FHashAlgorithm;
		protected internal int FDRBGAlgorithm;
		protected internal int FRecommendedCurve;
		protected internal int FFIPS186Variation;
		protected internal bool FPredictionResistance;

		protected internal override void Clear()
		{
			base.Clear();
			FRNGAlgorithm = 0;
			FCryptographicAlgorithm = 0;
			FCryptographicLength = 0;
			FHashAlgorithm = 0;
			FDRBGAlgorithm = 0;
			FRecommendedCurve = 0;
			FFIPS186Variation = 0;
			FPredictionResistance = false;
		}

		public TElKMIPRNGParametersAttribute() : base()
		{
			Clear();
			FName = "Random Number Generator";
		}

		public TElKMIPRNGParametersAttribute(int RNGAlgorithm) : this()
		{
			FRNGAlgorithm = RNGAlgorithm;
		}

		protected internal override bool HasValue()
		{
			return FRNGAlgorithm > 0;
		}

		protected internal override void SaveValue(TElKMIPNode AValueNode)
		{
			AValueNode.AddChildNode(new TElKMIPNode(SB_KMIP_TAG_RNG_ALGORITHM, SB_KMIP_TYPE_ENUMERATION, FRNGAlgorithm));
			if (FCryptographicAlgorithm > 0)
				AValueNode.AddChildNode(new TElKMIPNode(SB_KMIP_TAG_CRYPTOGRAPHIC_ALGORITHM, SB_KMIP_TYPE_ENUMERATION, FCryptographicAlgorithm));
			if (FCryptographicLength > 0)
				AValueNode.AddChildNode(new TElKMIPNode(SB_KMIP_TAG_CRYPTOGRAPHIC_LENGTH, SB_KMIP_TYPE_INTEGER, FCryptographicLength));
			if (FHashAlgorithm > 0)
				AValueNode.AddChildNode(new TElKMIPNode(SB_KMIP_TAG_HASH_ALGORITHM, SB_KMIP_TYPE_ENUMERATION, FHashAlgorithm));
			if (FDRBGAlgorithm > 0)
				AValueNode.AddChildNode(new TElKMIPNode(SB_KMIP_TAG_DRBG_ALGORITHM, SB_KMIP_TYPE_ENUMERATION, FDRBGAlgorithm));
			if (FRecommendedCurve > 0)
				AValueNode.AddChildNode(new TElKMIPNode(SB_KMIP_TAG_RECOMMENDED_CURVE, SB_KMIP_TYPE_ENUMERATION, FRecommendedCurve));
			if (FFIPS186Variation > 0)
				AValueNode.AddChildNode(new TElKMIPNode(SB_KMIP_TAG_FIPS186_VARIATION, SB_KMIP_TYPE_ENUMERATION, FFIPS186Variation));
			if (FPredictionResistance)
				AValueNode.AddChildNode(new TElKMIPNode(SB_KMIP_TAG_PREDICTION_RESISTANCE, FPredictionResistance));
		}

		protected internal override void LoadField(TElKMIPNode AField)
		{
			if (CompareContent(AField.TagName, SB_KMIP_TAG_RNG_ALGORITHM))
				FRNGAlgorithm = AField.ValueAsInteger;
			else if (CompareContent(AField.TagName, SB_KMIP_TAG_CRYPTOGRAPHIC_ALGORITHM))
				FCryptographicAlgorithm = AField.ValueAsInteger;
			else if (CompareContent(AField.TagName, SB_KMIP_TAG_CRYPTOGRAPHIC_LENGTH))
				FCryptographicLength = AField.ValueAsInteger;
			else if (CompareContent(AField.TagName, SB_KMIP_TAG_HASH_ALGORITHM))
				FHashAlgorithm = AField.ValueAsInteger;
			else if (CompareContent(AField.TagName, SB_KMIP_TAG_DRBG_ALGORITHM))
				FDRBGAlgorithm = AField.ValueAsInteger;
			else if (CompareContent(AField.TagName, SB_KMIP_TAG_RECOMMENDED_CURVE))
				FRecommendedCurve = AField.ValueAsInteger;
			else if (CompareContent(AField.TagName, SB_KMIP_TAG_FIPS186_VARIATION))
				FFIPS186Variation = AField.ValueAsInteger;
			else if (CompareContent(AField.TagName, SB_KMIP_TAG_PREDICTION_RESISTANCE))
				FPredictionResistance = AField.ValueAsBoolean;
		}

		public override void Assign(TElKMIPAttribute Source)
		{
			if (!(Source is TElKMIPRNGParametersAttribute))
				throw new EElKMIPError("Invalid type cast");
			base.Assign(Source);
			TElKMIPRNGParametersAttribute S = (TElKMIPRNGParametersAttribute)Source;
			FRNGAlgorithm = S.FRNGAlgorithm;
			FCryptographicAlgorithm = S.FCryptographicAlgorithm;
			FCryptographicLength = S.FCryptographicLength;
			FHashAlgorithm = S.FHashAlgorithm;
			FDRBGAlgorithm = S.FDRBGAlgorithm;
			FRecommendedCurve = S.FRecommendedCurve;
			FFIPS186Variation = S.FFIPS186Variation;
			FPredictionResistance = S.FPredictionResistance;
		}

		public int RNGAlgorithm { get { return FRNGAlgorithm; } set { FRNGAlgorithm = value; } }
		public int CryptographicAlgorithm { get { return FCryptographicAlgorithm; } set { FCryptographicAlgorithm = value; } }
		public int CryptographicLength { get { return FCryptographicLength; } set { FCryptographicLength = value; } }
		public int HashAlgorithm { get { return FHashAlgorithm; } set { FHashAlgorithm = value; } }
		public int DRBGAlgorithm { get { return FDRBGAlgorithm; } set { FDRBGAlgorithm = value; } }
		public int RecommendedCurve { get { return FRecommendedCurve; } set { FRecommendedCurve = value; } }
		public int FIPS186Variation { get { return FFIPS186Variation; } set { FFIPS186Variation = value; } }
		public bool PredictionResistance { get { return FPredictionResistance; } set { FPredictionResistance = value; } }
	}

	/// <summary>The Cryptographic Parameters attribute: a TElKMIPCryptographicParameters written as the attribute's value.</summary>
	public class TElKMIPCryptographicParametersAttribute : TElKMIPAttribute
	{
		protected internal SBKMIPAttributes.TElKMIPCryptographicParameters FParameters;

		public TElKMIPCryptographicParametersAttribute() : base()
		{
			FParameters = new TElKMIPCryptographicParameters();
			FName = "Cryptographic Parameters";
			FMultiple = true;
		}

		public override void Destroy()
		{
			object o = FParameters;
			SBUtils.__Global.FreeAndNil(ref o);
			FParameters = (TElKMIPCryptographicParameters)o;
			base.Destroy();
		}

		protected internal override void Clear()
		{
			base.Clear();
			FParameters.Clear();
		}

		public override bool IsSet()
		{
			return base.IsSet() && FParameters.IsSet();
		}

		public override void SaveToNode(TElKMIPNode ANode, bool SaveIndex = true)
		{
			if (!IsSet())
				throw new EElKMIPError("Invalid Attribute");
			base.SaveToNode(ANode, SaveIndex);
			FParameters.SaveToNode(ANode[ANode.AddChildNode(null)], true);
		}

		public override void LoadFromNode(TElKMIPNode ANode)
		{
			if (!CompareContent(ANode.TagName, SB_KMIP_TAG_ATTRIBUTE))
				throw new EElKMIPError("Wrong Tag Name");
			Clear();
			int NodeIdx = LoadFromBaseNode(ANode);
			if (NodeIdx < 0)
				throw new EElKMIPError("Invalid Attribute");
			FParameters.LoadFromNode(ANode[NodeIdx], true);
		}

		public override void Assign(TElKMIPAttribute Source)
		{
			if (!(Source is TElKMIPCryptographicParametersAttribute))
				throw new EElKMIPError("Invalid type cast");
			base.Assign(Source);
			FParameters.Assign(((TElKMIPCryptographicParametersAttribute)Source).FParameters);
		}

		public TElKMIPCryptographicParameters Parameters { get { return FParameters; } }
		public int BlockCipherMode { get { return FParameters.BlockCipherMode; } set { FParameters.BlockCipherMode = value; } }
		public int PaddingMethod { get { return FParameters.PaddingMethod; } set { FParameters.PaddingMethod = value; } }
		public int HashAlgorithm { get { return FParameters.HashAlgorithm; } set { FParameters.HashAlgorithm = value; } }
		public int KeyRoleType { get { return FParameters.KeyRoleType; } set { FParameters.KeyRoleType = value; } }
		public int DigitalSignatureAlgorithm { get { return FParameters.DigitalSignatureAlgorithm; } set { FParameters.DigitalSignatureAlgorithm = value; } }
		public int CryptographicAlgorithm { get { return FParameters.CryptographicAlgorithm; } set { FParameters.CryptographicAlgorithm = value; } }
		public bool RandomIV { get { return FParameters.RandomIV; } set { FParameters.RandomIV = value; } }
		public int IVLength { get { return FParameters.IVLength; } set { FParameters.IVLength = value; } }
		public int TagLength { get { return FParameters.TagLength; } set { FParameters.TagLength = value; } }
		public int FixedFieldLength { get { return FParameters.FixedFieldLength; } set { FParameters.FixedFieldLength = value; } }
		public int InvocationFieldLength { get { return FParameters.InvocationFieldLength; } set { FParameters.InvocationFieldLength = value; } }
		public int CounterLength { get { return FParameters.CounterLength; } set { FParameters.CounterLength = value; } }
		public int InitialCounterValue { get { return FParameters.InitialCounterValue; } set { FParameters.InitialCounterValue = value; } }
	}
}
