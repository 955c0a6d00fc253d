// Minimal declarations (issue 21): the parts of the XAdES model the XML signature engines name (Core.XAdESSignatureHandler,
// XmlSignatureHelper, XadesSignatureConfig, TElXMLSigner) that neither the first-commit SBXMLAdES files nor the written model
// (SBXMLAdES.Model.cs, SBXMLAdES.Properties.cs) hold: commitment type indications, counter signatures, qualifying-properties references,
// policy notices and CRL/OCSP references. Values are held; operations raise "unsupported". The form numbering and comparisons
// (written from the processor's and verifier's use of them) are real.
// (Replaces SBXMLAdES.Declarations.cs, whose other classes are now the first-commit or written ones.)
using System;
using System.Collections;

namespace SBXMLAdES
{
	public partial class __Global
	{
		internal static void NotSupported()
		{
			throw new SBXMLDefs.EElXMLError(SBXMLDefs.__Global.SB_XML_ERROR_NOT_IMPLEMENTED, "XAdES is not supported");
		}

		// The forms (the XAdESForm numbering the processor uses): 1 basic, 2 BES, 3 EPES, 4 T, 5 C, 6 X, 7 X-L, 8 A;
		// 9..16 their extended counterparts (V2 signed properties), 14 and 15 both extended X-L.
		public static bool IsExtendedXAdESForm(short Form)
		{
			return Form >= 9 && Form <= 16;
		}

		public static bool XAdESFormGreaterThan(short Form1, short Form2)
		{
			return XAdESFormToStandardForm(Form1) > XAdESFormToStandardForm(Form2);
		}

		public static bool XAdESFormGreaterOrEqual(short Form1, short Form2)
		{
			return XAdESFormToStandardForm(Form1) >= XAdESFormToStandardForm(Form2);
		}

		public static short XAdESFormToStandardForm(short Form)
		{
			if (!IsExtendedXAdESForm(Form))
				return Form;
			return Form >= 14 ? (short)(Form - 8 + (Form == 14 ? 1 : 0)) : (short)(Form - 7);
		}

		public static short XAdESFormToExtendedForm(short Form)
		{
			if (Form < 2 || Form > 8)
				return Form;
			return Form >= 7 ? (short)(Form + 8) : (short)(Form + 7);
		}

		// The timestamp list of a version's timestamp class (1: hash-data infos, 2: includes, 3/4: generic).
		public static TElXMLCustomTimestampList NewTimestampList(short Version)
		{
			if (Version == 1)
				return new TElXMLTimestampList();
			if (Version == 2)
				return new TElXMLTimestampList_v1_2_2();
			return new TElXMLGenericTimestampList();
		}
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



	public class TElXMLDataObjectFormatList : TElXMLAdESElementList<TElXMLDataObjectFormat>
	{
	}

	public class TElXMLObjectReference
	{
		public string Text { get; set; }
	}

	public class TElXMLCommitmentTypeIndication : TElXMLAdESElement
	{
		public override bool IsEmpty()
		{
			return true;
		}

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
		public override bool IsEmpty()
		{
			return true;
		}

		public TElXMLQualifyingPropertiesReference(short AVersion) : base(AVersion)
		{
		}

		public string ID { get; set; }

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



















	public class TElXMLCounterSignature : TElXMLAdESElement
	{
		public override bool IsEmpty()
		{
			return true;
		}

		public TElXMLCounterSignature(short AVersion) : base(AVersion)
		{
		}

		public SBXMLSig.TElXMLSignature Signature { get; set; }
	}

	public class TElXMLCounterSignatureList : TElXMLAdESElementList<TElXMLCounterSignature>
	{
	}











	public class TElXMLCRLRef : SBBaseClasses.TSBDisposableBase
	{
		public TElXMLCRLIdentifier CRLIdentifier { get; } = new TElXMLCRLIdentifier(3);

		public bool IsMatch(SBCRL.TElAbstractCRL CRL)
		{
			__Global.NotSupported();
			return false;
		}
	}

	public class TElXMLOCSPRef : SBBaseClasses.TSBDisposableBase
	{
		public TElXMLOCSPIdentifier OCSPIdentifier { get; } = new TElXMLOCSPIdentifier(3);

		public bool IsMatch(SBOCSPClient.TElOCSPResponse Response)
		{
			__Global.NotSupported();
			return false;
		}
	}
}
