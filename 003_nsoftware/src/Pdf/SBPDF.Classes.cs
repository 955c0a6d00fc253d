// SBPDF's data classes that exist in no file of the repo: written from their callers (the document in Pdf/*, the PDF
// engines in Core): the signature and its widget, signature-field info, page info, reference entries (DocMDP and
// FieldMDP transforms), requirements, legal attestation, revocation info and the font-descriptor base; only the members
// they use.
using System;
using SBPDFCore;

namespace Pdf
{
	/// <summary>A signature (/Sig value) of the document: the values read from or written to its dictionary.</summary>
	public partial class TElPDFSignature : SBBaseClasses.TSBDisposableBase
	{
		protected internal TElPDFDocument FOwner;
		protected internal TElPDFSignatureWidgetProps FWidgetProps = new TElPDFSignatureWidgetProps();
		protected internal bool FCalculated, FEmptyField, FExplicitElementSignature, FPreserveFieldInfo, FInvisible, FUseHexEncoding;
		protected internal TElPDFObject FObject;
		protected internal string FSignatureName = "", FFullSignatureName = "", FMappingName = "", FAlternateName = "";
		protected internal string FAuthorName = "", FContactInfo = "", FLocation = "", FReason = "";
		protected internal byte[] FExplicitElement = new byte[0];
		protected internal DateTime FSigningTime;
		protected internal short FSignatureType;
		protected internal short FMDPHashAlgorithm;
		protected internal int FExtraSpace;
		protected internal TElPDFArray FByteRangeObj;
		protected internal TElPDFString FContentsObj;
		protected internal SBLists.ArrayList FSigRefEntries = new SBLists.ArrayList();
		protected internal SBLists.ArrayList FByteRanges = new SBLists.ArrayList();

		public TElPDFSignature(TElPDFDocument Owner)
		{
			FOwner = Owner;
		}

		public TElPDFSignatureWidgetProps WidgetProps { get { return FWidgetProps; } }
		public TElPDFBuildProperties BuildProperties = new TElPDFBuildProperties();
		public TElPDFSecurityHandler Handler;
		public byte LockAction = 255;
		public SBStringList.TElStringList LockFields = new SBStringList.TElStringList();
		public short LockAllowedChanges;
		public short AllowedChanges;
		public byte[] CustomData = new byte[0];
		public TPDFStringEncoding CustomDataEncoding = TPDFStringEncoding.seBinary;
		public int Page;
		public int Options;

		public string SignatureName { get { return FSignatureName; } set { FSignatureName = value ?? ""; } }
		public short SignatureType { get { return FSignatureType; } set { FSignatureType = value; } }
		public bool Invisible { get { return FInvisible; } set { FInvisible = value; } }
		public DateTime SigningTime { get { return FSigningTime; } set { FSigningTime = value; } }
		public string AuthorName { get { return FAuthorName; } set { FAuthorName = value ?? ""; } }
		public string ContactInfo { get { return FContactInfo; } set { FContactInfo = value ?? ""; } }
		public string Location { get { return FLocation; } set { FLocation = value ?? ""; } }
		public string Reason { get { return FReason; } set { FReason = value ?? ""; } }

		public int SigRefEntryCount { get { return FSigRefEntries.Count; } }

		public TElPDFSigRefEntry get_SigRefEntries(int Index) { return (TElPDFSigRefEntry)FSigRefEntries[Index]; }

		public TElPDFSigRefEntry AddEntry()
		{
			TElPDFSigRefEntry e = new TElPDFSigRefEntry();
			FSigRefEntries.Add(e);
			return e;
		}

		/// <summary>A signed range of the document (offset, length) as the /ByteRange array lists them.</summary>
		public void AddByteRange(int Offset, int Length)
		{
			FByteRanges.Add(new long[] { Offset, Length });
		}

		public void ClearByteRanges() { FByteRanges.Clear(); }

		public override void Destroy()
		{
			FWidgetProps.Dispose();
			BuildProperties.Dispose();
			base.Destroy();
		}
	}

	/// <summary>A /Reference entry of a signature: the DocMDP (1), UR (2) or FieldMDP (3) transform and its parameters.</summary>
	public class TElPDFSigRefEntry : SBBaseClasses.TSBDisposableBase
	{
		protected internal int FTransformMethod;
		protected internal short FDigestMethod;
		protected internal int FP = 2;
		protected internal byte FAction = 255;
		protected internal SBStringList.TElStringList FFields = new SBStringList.TElStringList();
		protected internal byte[] FData = new byte[0];

		public int TransformMethod { get { return FTransformMethod; } }
		public short DigestMethod { get { return FDigestMethod; } }
		public byte FieldMDPAction { get { return FAction; } }
		public SBStringList.TElStringList FieldMDPFields { get { return FFields; } }

		static readonly string[] Methods = { "", "DocMDP", "UR", "FieldMDP", "Identity" };
		static readonly string[] Actions = { "", "All", "Include", "Exclude" };

		public void LoadFromDictionary(TElPDFDictionary Dict)
		{
			FTransformMethod = Array.IndexOf(Methods, SBPDFCore.__Global.GetNameObjectFromDictionary(Dict, "TransformMethod", "", true));
			FDigestMethod = DigestCode(SBPDFCore.__Global.GetNameObjectFromDictionary(Dict, "DigestMethod", "MD5", false));
			TElPDFDictionary p = SBPDFCore.__Global.GetDictionaryObjectFromDictionary(Dict, "TransformParams", false);
			FP = SBPDFCore.__Global.GetIntObjectFromDictionary(p, "P", 2, false);
			int a = Array.IndexOf(Actions, SBPDFCore.__Global.GetNameObjectFromDictionary(p, "Action", "", false));
			FAction = a > 0 ? (byte)a : (byte)255;
			FFields.Clear();
			TElPDFArray f = SBPDFCore.__Global.GetArrayObjectFromDictionary(p, "Fields", false);
			for (int i = 0; f != null && i < f.Count; i++)
				if (f[i] is TElPDFString)
					FFields.Add(SBPDFCore.__Global.DecodeTextString((f[i] as TElPDFString).BinaryValue));
			TElPDFObject data = Dict.GetItemByName("Data");
			FData = data is TElPDFString ? (data as TElPDFString).BinaryValue : new byte[0];
		}

		public TElPDFDictionary CreateDict(TElPDFDocument Doc)
		{
			TElPDFDictionary d = new TElPDFDictionary(Doc.FPDFFile);
			SBPDFCore.__Global.AddNameObjectToDictionary(d, "Type", "SigRef");
			SBPDFCore.__Global.AddNameObjectToDictionary(d, "TransformMethod", Methods[FTransformMethod]);
			SBPDFCore.__Global.AddNameObjectToDictionary(d, "DigestMethod", DigestName(FDigestMethod));
			TElPDFDictionary p = new TElPDFDictionary(Doc.FPDFFile);
			SBPDFCore.__Global.AddNameObjectToDictionary(p, "Type", "TransformParams");
			if (FTransformMethod == 1)
				SBPDFCore.__Global.AddIntObjectToDictionary(p, "P", FP);
			if (FTransformMethod == 3 && FAction != 255)
			{
				SBPDFCore.__Global.AddNameObjectToDictionary(p, "Action", Actions[FAction]);
				if (FAction != 1)
				{
					TElPDFArray f = new TElPDFArray(Doc.FPDFFile);
					for (int i = 0; i < FFields.Count; i++)
						SBPDFCore.__Global.AddStringObjectToArray(f, SBPDFCore.__Global.EncodeTextString(FFields[i]), TPDFStringEncoding.seBinary);
					p.Add("Fields", f);
				}
			}
			SBPDFCore.__Global.AddNameObjectToDictionary(p, "V", "1.2");
			d.Add("TransformParams", p);
			if (FData.Length > 0)
				SBPDFCore.__Global.AddStringObjectToDictionary(d, "Data", FData, TPDFStringEncoding.seBinary);
			return d;
		}

		static short DigestCode(string Name)
		{
			switch (Name)
			{
				case "SHA1": return (short)SBConstants.__Global.SB_ALGORITHM_DGST_SHA1;
				case "SHA256": return (short)SBConstants.__Global.SB_ALGORITHM_DGST_SHA256;
				case "SHA384": return (short)SBConstants.__Global.SB_ALGORITHM_DGST_SHA384;
				case "SHA512": return (short)SBConstants.__Global.SB_ALGORITHM_DGST_SHA512;
				default: return (short)SBConstants.__Global.SB_ALGORITHM_DGST_MD5;
			}
		}

		static string DigestName(short Code)
		{
			if (Code == SBConstants.__Global.SB_ALGORITHM_DGST_SHA1) return "SHA1";
			if (Code == SBConstants.__Global.SB_ALGORITHM_DGST_SHA256) return "SHA256";
			if (Code == SBConstants.__Global.SB_ALGORITHM_DGST_SHA384) return "SHA384";
			if (Code == SBConstants.__Global.SB_ALGORITHM_DGST_SHA512) return "SHA512";
			return "MD5";
		}
	}

	/// <summary>An empty (not yet signed) signature field: its names, widget rectangle and seed-value requirements.</summary>
	public partial class TElPDFSignatureInfo : SBBaseClasses.TSBDisposableBase
	{
		protected internal string FFieldName = "", FFullFieldName = "", FMappingName = "", FAlternateName = "", FRequiredFilter = "", FTSPURL = "";
		protected internal TElPDFObject FAnnotObject;
		protected internal int FFieldFlags, FRequiredConstraints, FPage, FOffsetX, FOffsetY, FWidth, FHeight;
		protected internal SBStringList.TElStringList FRequiredSubfilters = new SBStringList.TElStringList();
		protected internal SBStringList.TElStringList FRequiredReasons = new SBStringList.TElStringList();
		protected internal SBStringList.TElStringList FLegalAttestations = new SBStringList.TElStringList();
		protected internal SBStringList.TElStringList FRequiredLockFields = new SBStringList.TElStringList();
		protected internal int[] FRequiredDigestAlgorithms = new int[0];
		protected internal bool FTimestampRequired, FAddRevInfo, FInvisible;
		protected internal byte FRequiredLockAction = 255;
		protected internal short FRequiredAllowedChanges;

		public int Page { get { return FPage; } }
		public int OffsetX { get { return FOffsetX; } }
		public int OffsetY { get { return FOffsetY; } }
		public int Width { get { return FWidth; } }
		public int Height { get { return FHeight; } }
		public byte RequiredLockAction { get { return FRequiredLockAction; } }
		public SBStringList.TElStringList RequiredLockFields { get { return FRequiredLockFields; } }
		public short RequiredAllowedChanges { get { return FRequiredAllowedChanges; } }
		public string FieldName { get { return FFieldName; } }
		public string MappingName { get { return FMappingName; } }
		public string AlternateName { get { return FAlternateName; } }
		public int FieldFlags { get { return FFieldFlags; } }
		public bool Invisible { get { return FInvisible; } }
		public bool AddRevInfo { get { return FAddRevInfo; } }
		public bool TimestampRequired { get { return FTimestampRequired; } }
		public string TSPURL { get { return FTSPURL; } }
		public int RequiredConstraints { get { return FRequiredConstraints; } }
		public string RequiredFilter { get { return FRequiredFilter; } }
		public SBStringList.TElStringList RequiredSubfilters { get { return FRequiredSubfilters; } }
		public SBStringList.TElStringList RequiredReasons { get { return FRequiredReasons; } }
		public SBStringList.TElStringList LegalAttestations { get { return FLegalAttestations; } }
		public int[] RequiredDigestAlgorithms { get { return FRequiredDigestAlgorithms; } }
	}

	/// <summary>A page of the document: its object, media and crop boxes, rotation and user unit.</summary>
	public class TElPDFPageInfo : SBBaseClasses.TSBDisposableBase
	{
		protected internal TElPDFDictionary FPageObj;
		protected internal double FMediaLLX, FMediaLLY, FMediaURX, FMediaURY, FCropLLX, FCropLLY, FCropURX, FCropURY, FUserUnit = 1.0;
		protected internal int FWidth, FHeight, FRotate;

		public TElPDFDictionary PageObject { get { return FPageObj; } }
		public int Width { get { return FWidth; } }
		public int Height { get { return FHeight; } }
		public int Rotate { get { return FRotate; } }
		public double CropURX { get { return FCropURX; } }
		public double CropURY { get { return FCropURY; } }
		public double CropLLX { get { return FCropLLX; } }
		public double CropLLY { get { return FCropLLY; } }
		public double MediaLLX { get { return FMediaLLX; } }
		public double MediaLLY { get { return FMediaLLY; } }
		public double MediaURX { get { return FMediaURX; } }
		public double MediaURY { get { return FMediaURY; } }
		public double UserUnit { get { return FUserUnit; } }

		public bool CropBoxEmpty()
		{
			return FCropLLX == 0 && FCropLLY == 0 && FCropURX == 0 && FCropURY == 0;
		}
	}

	/// <summary>A /Requirements entry: its type and handler dictionaries.</summary>
	public class TElPDFRequirement : SBBaseClasses.TSBDisposableBase
	{
		protected internal string FReqType = "";
		protected internal SBLists.ArrayList FReqHandlers = new SBLists.ArrayList();
	}

	/// <summary>The legal attestation dictionary (/Legal of a DocMDP signature); -1 leaves a count out.</summary>
	public class TElPDFLegalContentAttestation : SBBaseClasses.TSBDisposableBase
	{
		protected internal bool FInclude;
		protected internal int FJavascriptActions = -1, FLaunchActions = -1, FURIActions = -1, FMovieActions = -1, FSoundActions = -1,
			FHideAnnotationActions = -1, FGoToRemoteActions = -1, FAlternateImages = -1, FExternalStreams = -1, FTrueTypeFonts = -1,
			FExternalRefXObjects = -1, FExternalOPIDicts = -1, FNonEmbeddedFonts = -1, FDevDepGSOP = -1, FDevDepGSHT = -1,
			FDevDepGSTR = -1, FDevDepGSUCR = -1, FDevDepGSBG = -1, FDevDepGSFL = -1, FAnnotations = -1;
		protected internal bool FOptionalContent;
		protected internal string FAttestation = "";
	}

	/// <summary>The base of a font descriptor: written once into the document as a /FontDescriptor object.</summary>
	public class TElPDFFontDescriptor : SBBaseClasses.TSBDisposableBase
	{
		protected internal int FObjNum, FGenNum;

		protected internal virtual TElPDFDictionary CreateDict(TElPDFDocument Doc)
		{
			TElPDFDictionary d = new TElPDFDictionary(Doc.FPDFFile);
			SBPDFCore.__Global.AddNameObjectToDictionary(d, "Type", "FontDescriptor");
			return d;
		}

		public void AddToDocument(TElPDFDocument Doc)
		{
			Doc.CreateIndirectObject(CreateDict(Doc), ref FObjNum, ref FGenNum);
		}
	}
}
