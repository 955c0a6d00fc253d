// Minimal declarations (issue 21): the XAdES model the XML signature engines name (Core.XAdESSignatureHandler, XmlSignatureHelper,
// XadesSignatureConfig, TElXMLSigner). The first-commit SBXMLAdES files stay out (most of the model they extend is absent:
// TElXMLAnyType, TElXMLCertID, EElXMLAdESError, the unit's __Global, ...). Values are held; nothing is read from or written to XML:
// loading, saving and matching raise "unsupported".
using System;
using System.Collections;

namespace SBXMLAdES
{
	public class __Global
	{
		internal static void NotSupported()
		{
			throw new SBXMLDefs.EElXMLError(SBXMLDefs.__Global.SB_XML_ERROR_NOT_IMPLEMENTED, "XAdES is not supported");
		}

		public static bool IsExtendedXAdESForm(short Form)
		{
			NotSupported();
			return false;
		}

		public static bool XAdESFormGreaterThan(short Form1, short Form2)
		{
			NotSupported();
			return false;
		}

		public static bool XAdESFormGreaterOrEqual(short Form1, short Form2)
		{
			NotSupported();
			return false;
		}

		public static short XAdESFormToStandardForm(short Form)
		{
			NotSupported();
			return 0;
		}
	}

	public abstract class TElXMLAdESElement : SBXMLCore.TElXMLCustomElement
	{
		protected internal short FVersion;

		public TElXMLAdESElement(short AVersion)
		{
			FVersion = AVersion;
		}

		public virtual bool IsEmpty()
		{
			return true;
		}

		public virtual void Assign(TElXMLAdESElement Source)
		{
		}

		public TElXMLAdESElement Clone()
		{
			__Global.NotSupported();
			return null;
		}

		public TElXMLAdESElement Clone(short AVersion)
		{
			__Global.NotSupported();
			return null;
		}

		public override void LoadFromXML(SBXMLCore.TElXMLDOMElement Element)
		{
			__Global.NotSupported();
		}

		public override SBXMLCore.TElXMLDOMElement SaveToXML(SBXMLCore.TElXMLDOMDocument Document, SBXMLCore.TElXMLCustomFormatter Formatter)
		{
			__Global.NotSupported();
			return null;
		}

		public short XAdESVersion
		{
			get { return FVersion; }
		}

		public string ID { get; set; }
	}

	/// <summary>A list of model elements (held only).</summary>
	public class TElXMLAdESElementList<T> : SBBaseClasses.TSBDisposableBase where T : class
	{
		protected internal ArrayList FList = new ArrayList();

		public int Count
		{
			get { return FList.Count; }
		}

		public T this[int Index]
		{
			get { return (T)FList[Index]; }
		}

		public int Add(T Item)
		{
			return FList.Add(Item);
		}

		public void Delete(int Index)
		{
			FList.RemoveAt(Index);
		}

		public void Clear()
		{
			FList.Clear();
		}

		public void Assign(TElXMLAdESElementList<T> Source)
		{
			FList.Clear();
			FList.AddRange(Source.FList);
		}
	}

	public class TElXMLAnyType : TElXMLAdESElement
	{
		public TElXMLAnyType(short AVersion) : base(AVersion)
		{
		}

		public SBXMLCore.TElXMLDOMNode Value { get; set; }
	}

	public class TElXMLAnyTypeList : TElXMLAdESElementList<TElXMLAnyType>
	{
	}

	public class TElXMLClaimedRole : TElXMLAnyType
	{
		public TElXMLClaimedRole(short AVersion) : base(AVersion)
		{
		}
	}

	public class TElXMLClaimedRolesList : TElXMLAnyTypeList
	{
		public void AddText(short AVersion, SBXMLCore.TElXMLDOMDocument Document, string Text)
		{
			__Global.NotSupported();
		}
	}

	public class TElXMLCommitmentTypeQualifier : TElXMLAnyType
	{
		public TElXMLCommitmentTypeQualifier(short AVersion) : base(AVersion)
		{
		}
	}

	public class TElXMLDocumentationReferences
	{
		public string Text { get; set; }
		public int Count { get { return string.IsNullOrEmpty(Text) ? 0 : 1; } }
	}

	public class TElXMLObjectIdentifier
	{
		public bool IsEmpty()
		{
			return string.IsNullOrEmpty(Identifier);
		}

		public void Clear()
		{
			Identifier = "";
			IdentifierQualifier = 0;
			Description = "";
			DocumentationReferences.Text = "";
		}

		public SBXMLCore.TElXMLDOMElement SaveToXML(SBXMLCore.TElXMLDOMDocument Document)
		{
			__Global.NotSupported();
			return null;
		}

		public string Identifier { get; set; }
		public short IdentifierQualifier { get; set; }
		public string Description { get; set; }
		public TElXMLDocumentationReferences DocumentationReferences { get; } = new TElXMLDocumentationReferences();
	}

	public class TElXMLDataObjectFormat : TElXMLAdESElement
	{
		public TElXMLDataObjectFormat(short AVersion) : base(AVersion)
		{
		}

		public string ObjectReference { get; set; }
		public string Description { get; set; }
		public string MimeType { get; set; }
		public string Encoding { get; set; }
		public TElXMLObjectIdentifier ObjectIdentifier { get; } = new TElXMLObjectIdentifier();
	}

	public class TElXMLDataObjectFormatList : TElXMLAdESElementList<TElXMLDataObjectFormat>
	{
	}

	public class TElXMLObjectReference
	{
		public string Text { get; set; }
	}

	public class TElXMLCommitmentTypeIndication : TElXMLAdESElement
	{
		public TElXMLCommitmentTypeIndication(short AVersion) : base(AVersion)
		{
		}

		public bool AllSignedDataObjects { get; set; }
		public TElXMLObjectReference ObjectReference { get; } = new TElXMLObjectReference();
		public TElXMLObjectIdentifier CommitmentTypeId { get; } = new TElXMLObjectIdentifier();
		public TElXMLAnyTypeList CommitmentTypeQualifiers { get; } = new TElXMLAnyTypeList();
	}

	public class TElXMLCommitmentTypeIndicationList : TElXMLAdESElementList<TElXMLCommitmentTypeIndication>
	{
	}

	public class TElXMLQualifyingPropertiesReference : TElXMLAdESElement
	{
		public TElXMLQualifyingPropertiesReference(short AVersion) : base(AVersion)
		{
		}

		public string URI { get; set; }
		public string XAdESPrefix { get; set; }
	}

	public class TElXMLQualifyingPropertiesReferenceList : TElXMLAdESElementList<TElXMLQualifyingPropertiesReference>
	{
	}

	public class TElXMLNoticeRef
	{
		public string Organization { get; set; }
		public int[] NoticeNumbers { get; set; }
	}

	public class TElXMLSigPolicyUserNotice
	{
		public string ExplicitText { get; set; }
		public TElXMLNoticeRef NoticeRef { get; } = new TElXMLNoticeRef();
	}

	public class TElXMLSPURI
	{
		public string URI { get; set; }
	}

	public class TElXMLSigPolicyQualifier : TElXMLAnyType
	{
		public TElXMLSigPolicyQualifier(short AVersion) : base(AVersion)
		{
		}

		public int QualifierType { get; set; }
		public TElXMLSPURI SigPolicyURI { get; } = new TElXMLSPURI();
		public TElXMLSigPolicyUserNotice SigPolicyUserNotice { get; } = new TElXMLSigPolicyUserNotice();
	}

	public class TElXMLDigestAlgAndValue
	{
		public string DigestMethod { get; set; }
		public byte[] DigestValue { get; set; }
	}

	public class TElXMLSignaturePolicyId
	{
		public TElXMLObjectIdentifier SigPolicyId { get; } = new TElXMLObjectIdentifier();
		public TElXMLDigestAlgAndValue SigPolicyHash { get; } = new TElXMLDigestAlgAndValue();
		public TElXMLAnyTypeList SigPolicyQualifiers { get; } = new TElXMLAnyTypeList();
	}

	public class TElXMLSignatureProductionPlace
	{
		public void LoadFromDNString(string S)
		{
			__Global.NotSupported();
		}

		public string SaveToDNString()
		{
			__Global.NotSupported();
			return "";
		}
	}

	public class TElXMLSignatureProductionPlaceV2 : TElXMLSignatureProductionPlace
	{
	}

	public class TElXMLSignerRole
	{
		public TElXMLClaimedRolesList ClaimedRoles { get; } = new TElXMLClaimedRolesList();
	}

	public class TElXMLSignerRoleV2 : TElXMLSignerRole
	{
	}

	public class TElXMLSignedSignatureProperties : TElXMLAdESElement
	{
		public TElXMLSignedSignatureProperties(short AVersion) : base(AVersion)
		{
		}

		public string SignedTime { get; set; }
	}

	public class TElXMLSignedDataObjectProperties : TElXMLAdESElement
	{
		public TElXMLSignedDataObjectProperties(short AVersion) : base(AVersion)
		{
		}

		public TElXMLDataObjectFormatList DataObjectFormats { get; } = new TElXMLDataObjectFormatList();
		public TElXMLCommitmentTypeIndicationList CommitmentTypeIndications { get; } = new TElXMLCommitmentTypeIndicationList();
	}

	public class TElXMLSignedProperties : TElXMLAdESElement
	{
		public TElXMLSignedProperties(short AVersion) : base(AVersion)
		{
			SignedSignatureProperties = new TElXMLSignedSignatureProperties(AVersion);
			SignedDataObjectProperties = new TElXMLSignedDataObjectProperties(AVersion);
		}

		public TElXMLSignedSignatureProperties SignedSignatureProperties { get; }
		public TElXMLSignedDataObjectProperties SignedDataObjectProperties { get; }
	}

	public class TElXMLCounterSignature : TElXMLAdESElement
	{
		public TElXMLCounterSignature(short AVersion) : base(AVersion)
		{
		}

		public SBXMLSig.TElXMLSignature Signature { get; set; }
	}

	public class TElXMLCounterSignatureList : TElXMLAdESElementList<TElXMLCounterSignature>
	{
	}

	public class TElXMLUnsignedSignatureProperties : TElXMLAdESElement
	{
		public TElXMLUnsignedSignatureProperties(short AVersion) : base(AVersion)
		{
		}

		public TElXMLCounterSignatureList CounterSignatures { get; } = new TElXMLCounterSignatureList();
	}

	public class TElXMLUnsignedProperties : TElXMLAdESElement
	{
		public TElXMLUnsignedProperties(short AVersion) : base(AVersion)
		{
			UnsignedSignatureProperties = new TElXMLUnsignedSignatureProperties(AVersion);
		}

		public TElXMLUnsignedSignatureProperties UnsignedSignatureProperties { get; }
	}

	public class TElXMLQualifyingProperties : TElXMLAdESElement
	{
		public TElXMLQualifyingProperties(short AVersion) : base(AVersion)
		{
			SignedProperties = new TElXMLSignedProperties(AVersion);
			UnsignedProperties = new TElXMLUnsignedProperties(AVersion);
		}

		public string Target { get; set; }
		public string XAdESPrefix { get; set; }
		public string XAdESv141Prefix { get; set; }
		public TElXMLSignedProperties SignedProperties { get; }
		public TElXMLUnsignedProperties UnsignedProperties { get; }
	}

	public class TElXMLCertID : SBBaseClasses.TSBDisposableBase
	{
		public bool IsMatch(SBX509.TElX509Certificate Certificate)
		{
			__Global.NotSupported();
			return false;
		}
	}

	public class TElXMLCertIDV2 : TElXMLCertID
	{
	}

	public class TElXMLCRLRef : SBBaseClasses.TSBDisposableBase
	{
		public bool IsMatch(SBCRL.TElAbstractCRL CRL)
		{
			__Global.NotSupported();
			return false;
		}
	}

	public class TElXMLOCSPRef : SBBaseClasses.TSBDisposableBase
	{
		public bool IsMatch(SBOCSPClient.TElOCSPResponse Response)
		{
			__Global.NotSupported();
			return false;
		}
	}
}
