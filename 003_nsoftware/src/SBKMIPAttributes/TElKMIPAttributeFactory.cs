using System;
using SBKMIPConstants;
using SBKMIPEncodingCommon;
using static SBBufferUtils.__Global;
using static SBKMIPEncodingCommon.__Global;

// Written from its callers (TElKMIPAttributesList.Add/Assign, TElKMIPTemplateAttribute, TElKMIPBasePlaintextKeyValue,
// IsMultipleAttribute), absent from the first commit: makes the attribute object for an attribute name (the KMIP
// specification's names; "x-"/"y-" names are custom attributes), for an Attribute structure, or of an attribute's own kind.
namespace SBKMIPAttributes
{
	public class TElKMIPAttributeFactory : SBBaseClasses.TSBDisposableBase
	{
		public TElKMIPAttributeFactory() : base()
		{
		}

		public TElKMIPAttribute CreateInstance(string Name)
		{
			switch (Name)
			{
				case "Unique Identifier": return new TElKMIPUniqueIdentifierAttribute();
				case "Name": return new TElKMIPNameAttribute();
				case "Object Type": return new TElKMIPObjectTypeAttribute();
				case "Cryptographic Algorithm": return new TElKMIPCryptographicAlgorithmAttribute();
				case "Cryptographic Length": return new TElKMIPCryptographicLengthAttribute();
				case "Cryptographic Parameters": return new TElKMIPCryptographicParametersAttribute();
				case "Cryptographic Domain Parameters": return new TElKMIPCryptographicDomainParametersAttribute();
				case "Certificate Type": return new TElKMIPCertificateTypeAttribute();
				case "Certificate Length": return new TElKMIPCertificateLengthAttribute();
				case "X.509 Certificate Identifier": return new TElKMIPX509CertificateIdentifierAttribute();
				case "X.509 Certificate Subject": return new TElKMIPX509CertificateSubjectAttribute();
				case "X.509 Certificate Issuer": return new TElKMIPX509CertificateIssuerAttribute();
				case "Digital Signature Algorithm": return new TElKMIPDigitalSignatureAlgorithmAttribute();
				case "Digest": return new TElKMIPDigestAttribute();
				case "Cryptographic Usage Mask": return new TElKMIPCryptographicUsageMaskAttribute();
				case "Lease Time": return new TElKMIPLeaseTimeAttribute();
				case "Usage Limits": return new TElKMIPUsageLimitsAttribute();
				case "State": return new TElKMIPStateAttribute();
				case "Initial Date": return new TElKMIPInitialDateAttribute();
				case "Activation Date": return new TElKMIPActivationDateAttribute();
				case "Process Start Date": return new TElKMIPProcessStartDateAttribute();
				case "Protect Stop Date": return new TElKMIPProtectStopDateAttribute();
				case "Deactivation Date": return new TElKMIPDeactivationDateAttribute();
				case "Destroy Date": return new TElKMIPDestroyDateAttribute();
				case "Compromise Occurrence Date": return new TElKMIPCompromiseOccurrenceDateAttribute();
				case "Compromise Date": return new TElKMIPCompromiseDateAttribute();
				case "Revocation Reason": return new TElKMIPRevocationReasonAttribute();
				case "Archive Date": return new TElKMIPArchiveDateAttribute();
				case "Object Group": return new TElKMIPObjectGroupAttribute();
				case "Fresh": return new TElKMIPFreshAttribute();
				case "Link": return new TElKMIPLinkAttribute();
				case "Application Specific Information": return new TElKMIPApplicationSpecificInformationAttribute();
				case "Contact Information": return new TElKMIPContactInformationAttribute();
				case "Last Change Date": return new TElKMIPLastChangeDateAttribute();
				case "Alternative Name": return new TElKMIPAlternativeNameAttribute();
				case "Key Value Present": return new TElKMIPKeyValuePresentAttribute();
				case "Key Value Location": return new TElKMIPKeyValueLocationAttribute();
				case "Original Creation Date": return new TElKMIPOriginalCreationDateAttribute();
				case "Random Number Generator": return new TElKMIPRNGParametersAttribute();
			}
			if (Name != null && (Name.StartsWith("x-") || Name.StartsWith("y-")))
				return new TElKMIPCustomAttribute(Name);
			throw new EElKMIPError("Unknown Attribute: " + Name);
		}

		/// <summary>The attribute object for an Attribute structure (by its Attribute Name); the values are not loaded.</summary>
		public TElKMIPAttribute CreateInstance(TElKMIPNode ANode)
		{
			for (int i = 0; i < ANode.ChildNodesCount; i++)
				if (CompareContent(ANode[i].TagName, SB_KMIP_TAG_ATTRIBUTE_NAME))
					return CreateInstance(ANode[i].ValueAsString);
			throw new EElKMIPError("Invalid Attribute");
		}

		/// <summary>An empty attribute of Source's kind.</summary>
		public TElKMIPAttribute CreateInstance(TElKMIPAttribute Source)
		{
			if (Source is TElKMIPCustomAttribute)
				return new TElKMIPCustomAttribute(Source.Name);
			return CreateInstance(Source.Name);
		}
	}
}
