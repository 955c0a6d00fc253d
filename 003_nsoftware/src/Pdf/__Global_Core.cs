using System;
using SBUtils;
using SBConstants;
using System.IO;
using System.Collections;
using SBCustomCertStorage;
using SBX509;


using SBStringList;
using SBLists;
using SBTypes;
using SBASN1;
using SBASN1Tree;




using SBStrUtils;


using SBSSLCommon;
using SBSymmetricCrypto;
using SBHTTPSCommon;
using SBPublicKeyCrypto;
using SBEncoding;


using SBMath;
using SBPDFCore;
using SBDSA;

using SBRSA;



using SBSHA;

using SBHashFunction;














using SBCryptoProv;



using SBPKCS12;



using SBWinCertStorage;
using SBECDSA;




using SBSocket;















using SBHTTPSClient;






























using SBOpenTypeFont;

using SBPDFUtils;
using SBRDN;












using SBAlgorithmIdentifier;























using SBRC4;







using SBCMS;


using SBBaseClasses;

namespace Pdf
{
	public partial class __Global
	{
		
		internal static readonly string[] GlyphNamesStr;
		
		internal static readonly ushort[] GlyphNamesIdx;
		
		internal static TElPDFSecurityHandler.MetaClass FindSecurityHandlerClass(string Name, bool EncryptionHandler, bool SignatureHandler)
		{
			TElPDFSecurityHandler.MetaClass Result = null;
			// A read lock is held for the whole scan, and Done is called in finally, so the lock
			// is released even if a handler call throws.
			KnownSecurityHandlersSynchronizer.WaitToRead();
			try
			{
				int i = 0;
				int stopVar_i = KnownSecurityHandlers.Count - 1;
				if (i <= stopVar_i)
				{
					// Handlers are checked in registration order and the first one whose name
					// matches and which has a requested role wins. The result is null when none
					// match, including when the list is empty.
					for (; i != (stopVar_i + 1); i++)
					{
						// The name must match, and the handler must also serve at least one of the
						// requested roles. With both flags false, nothing ever matches.
						if ((SBStrUtils.__Global.CompareStr((KnownSecurityHandlers[i] as TElPDFSecurityHandler).GetName(), Name) == 0) && (((KnownSecurityHandlers[i] as TElPDFSecurityHandler).IsSignatureHandler() && SignatureHandler) || ((KnownSecurityHandlers[i] as TElPDFSecurityHandler).IsEncryptionHandler() && EncryptionHandler)))
						{
							Result = (KnownSecurityHandlers[i] as TElPDFSecurityHandler).GetMetaClass();
							break;
						}
					}
				}
				
			}
			finally
			{
				KnownSecurityHandlersSynchronizer.Done();
			}
			
			return Result;
		}
		
		internal static TElPDFSecurityHandler.MetaClass FindSecurityHandlerClassBySubFilter(string SubFilter, bool EncryptionHandler, bool SignatureHandler)
		{
			TElPDFSecurityHandler.MetaClass Result = null;
			KnownSecurityHandlersSynchronizer.WaitToRead();
			try
			{
				int i = 0;
				int stopVar_i = KnownSecurityHandlers.Count - 1;
				if (i <= stopVar_i)
				{
					// Unlike the name lookup, this asks each handler whether it supports the
					// SubFilter format. The first handler that supports it, in registration order,
					// wins.
					for (; i != (stopVar_i + 1); i++)
					{
						if ((SignatureHandler && (KnownSecurityHandlers[i] as TElPDFSecurityHandler).IsSignatureFormatSupported(SubFilter)) || (EncryptionHandler && (KnownSecurityHandlers[i] as TElPDFSecurityHandler).IsEncryptionFormatSupported(SubFilter)))
						{
							Result = (KnownSecurityHandlers[i] as TElPDFSecurityHandler).GetMetaClass();
							break;
						}
					}
				}
				
			}
			finally
			{
				KnownSecurityHandlersSynchronizer.Done();
			}
			
			return Result;
		}
		
		internal static TElPDFSecurityHandler GetEncryptionSecurityHandler(string Name, string SubFilterName = "")
		{
			// Lookup by name comes first. The SubFilter is only a fallback when no handler is
			// registered under Name.
			TElPDFSecurityHandler.MetaClass mc = FindSecurityHandlerClass(Name, true, false);
			TElPDFSecurityHandler Result;
			if (mc != null)
			{
				Result = mc.@new() as TElPDFSecurityHandler;
			}
			else
			{
				// A null or empty SubFilterName skips the fallback, so mc stays null and the error
				// below is raised.
				if (((object) SubFilterName != null) && (SubFilterName.Length > 0))
				{
					mc = FindSecurityHandlerClassBySubFilter(SubFilterName, true, false);
				}
				if (mc != null)
				{
					Result = mc.@new() as TElPDFSecurityHandler;
				}
				else
				{
					// No matching handler was found by either route, so the caller always gets an
					// exception here and never a null handler.
					throw new SBPDFCore.EElPDFError(721154, SPDFSecurityHandlerNotFound);
				}
			}
			
			return Result;
		}
		
		internal static TElPDFSecurityHandler GetSignatureSecurityHandler(string Name, string SubFilterName = "")
		{
			// This mirrors GetEncryptionSecurityHandler but asks for the signature role. Name is
			// tried before SubFilter.
			TElPDFSecurityHandler.MetaClass mc = FindSecurityHandlerClass(Name, false, true);
			TElPDFSecurityHandler Result;
			if (mc != null)
			{
				Result = mc.@new() as TElPDFSecurityHandler;
			}
			else
			{
				if (((object) SubFilterName != null) && (SubFilterName.Length > 0))
				{
					mc = FindSecurityHandlerClassBySubFilter(SubFilterName, false, true);
				}
				if (mc != null)
				{
					Result = mc.@new() as TElPDFSecurityHandler;
				}
				else
				{
					throw new SBPDFCore.EElPDFError(721154, SPDFSecurityHandlerNotFound);
				}
			}
			
			return Result;
		}
		
		internal static void AddFieldMDPActionToDictionary(SBPDFCore.TElPDFDictionary Dict, short Action)
		{
			// 1 maps to All, 2 to Include and 3 to Exclude. Any other value leaves the dictionary
			// without an Action entry.
			if (Action == 2)
			{
				SBPDFCore.__Global.AddNameObjectToDictionary(Dict, "Action", "Include");
			}
			else
			{
				if (Action == 3)
				{
					SBPDFCore.__Global.AddNameObjectToDictionary(Dict, "Action", "Exclude");
				}
				else
				{
					if (Action == 1)
					{
						SBPDFCore.__Global.AddNameObjectToDictionary(Dict, "Action", "All");
					}
				}
			}
			
		}
		
		internal static void AddFieldMDPFieldsToDictionary(TElPDFDocument Doc, SBPDFCore.TElPDFDictionary Dict, SBStringList.TElStringList Fields)
		{
			// An empty list writes no Fields key at all, rather than an empty array.
			if (Fields.Count == 0)
			{
				return;
			}
			SBPDFCore.TElPDFArray Arr = new SBPDFCore.TElPDFArray(Doc.PDFFile);
			
			int i = 0;
			int stopVar_i = Fields.Count - 1;
			if (i <= stopVar_i)
			{
				for (; i != (stopVar_i + 1); i++)
				{
					// Each field name is text-encoded and stored as a binary string, so names
					// outside plain ASCII keep their encoding.
					SBPDFCore.__Global.AddStringObjectToArray(Arr, SBPDFCore.__Global.EncodeTextString(Fields[i]), SBPDFCore.TPDFStringEncoding.seBinary);
				}
			}
			
			Dict.Add("Fields", Arr);
		}
		
		internal static void AddFieldMDPFieldsToDictionary(TElPDFDocument Doc, SBPDFCore.TElPDFDictionary Dict, string Field)
		{
			// The single-name overload always writes a one-element Fields array, even when Field
			// is empty.
			SBPDFCore.TElPDFArray Arr = new SBPDFCore.TElPDFArray(Doc.PDFFile);
			
			SBPDFCore.__Global.AddStringObjectToArray(Arr, SBPDFCore.__Global.EncodeTextString(Field), SBPDFCore.TPDFStringEncoding.seBinary);
			Dict.Add("Fields", Arr);
		}
		
		internal static string FormatTransformationMatrix(double SizeX, double SizeY, double X, double Y)
		{
			// This builds a scale-and-translate matrix with no rotation or skew. For example,
			// SizeX 2, SizeY 3, X 10, Y 20 gives the pattern "2 0 0 3 10 20", with each number in
			// the form FormatPDFDouble produces.
			string Result = string.Format("{0} 0 0 {1} {2} {3}", SBPDFCore.__Global.FormatPDFDouble(SizeX), SBPDFCore.__Global.FormatPDFDouble(SizeY), SBPDFCore.__Global.FormatPDFDouble(X), SBPDFCore.__Global.FormatPDFDouble(Y));
			return Result;
		}
		
		/// <summary>
		/// WidthsData layout: element 0 is the default width. Runs follow as [first, last,
		/// width(first) .. width(last)]. Runs must be in ascending order, because the scan stops at
		/// the first run that starts above UCS.
		/// </summary>
		internal static ushort GetFontGlyphWidth(ushort[] WidthsData, uint UCS)
		{
			ushort Result = (ushort) 0;
			// A null or empty table yields width 0, not a default.
			if ((WidthsData == null ? 0 : WidthsData.Length) == 0)
			{
				return Result;
			}
			int I = 1;
			while (I + 1 < (WidthsData == null ? 0 : WidthsData.Length))
			{
				if (UCS < WidthsData[I])
				{
					break;
				}
				if (UCS <= WidthsData[I + 1])
				{
					int R = I + (int) (UCS - WidthsData[I]) + 2;
					// If a run is truncated and R falls past the end of the table, the default
					// width is used instead of reading out of range.
					if (R < (WidthsData == null ? 0 : WidthsData.Length))
					{
						Result = WidthsData[R];
						return Result;
					}
					break;
				}
				I += WidthsData[I + 1] - WidthsData[I] + 3;
			}
			
			// A code point that falls outside every run, or comes before the first run, gets the
			// default width from element 0.
			Result = WidthsData[0];
			return Result;
		}
		
		/// <summary>
		/// GlyphNamesIdx holds triples of (first code, count, offset), sorted by first code. A code
		/// inside a triple's range maps to GlyphNamesStr[UCS - offset]. Codes not covered return an
		/// empty string.
		/// </summary>
		internal static string GetGlyphNameByUCS(int UCS)
		{
			string Result = "";
			int I = 0;
			
			// Any trailing entries that do not form a full triple are ignored by the integer
			// division.
			int stopVar_I = ((GlyphNamesIdx == null ? 0 : GlyphNamesIdx.Length) / 3) - 1;
			if (I <= stopVar_I)
			{
				for (; I != (stopVar_I + 1); I++)
				{
					if (GlyphNamesIdx[I * 3] > UCS)
					{
						break;
					}
					if (UCS < (GlyphNamesIdx[(I * 3)] + GlyphNamesIdx[(I * 3) + 1]))
					{
						// For example, a triple (65, 26, 60) covers codes 65 to 90, so code 66
						// maps to index 6.
						int IDX = UCS - GlyphNamesIdx[(I * 3) + 2];
						
						Result = GlyphNamesStr[IDX];
						break;
					}
				}
			}
			
			return Result;
		}
		
		internal static void InternalInitialize()
		{
			RegisterErrors();
		}
		
		internal static void InternalFinalize()
		{
		}
	}
	
}
namespace SBOpenTypeFont
{
	
	
	public class TElOTFFileInfo : SBBaseClasses.TSBDisposableBase
	{
		
		internal object FInternalObject;

        /// <summary>
        /// All three name getters return an empty string until LoadFromFile has created the
        /// internal object.
        /// </summary>
        internal string GetPostscriptName()
		{
            string Result;
            if (FInternalObject is TElOTFFileInfoInternal)
            {
                Result = (FInternalObject as TElOTFFileInfoInternal).PostscriptName;
            }
            else
            {
                Result = "";
            }
            return Result;
		}
		
		internal string GetFamilyName()
		{
            string Result;
            if (FInternalObject is TElOTFFileInfoInternal)
            {
                Result = (FInternalObject as TElOTFFileInfoInternal).FamilyName;
            }
            else
            {
                Result = "";
            }
            return Result;
		}
		
		internal string GetFullFontName()
		{
            string Result;
            if (FInternalObject is TElOTFFileInfoInternal)
            {
                Result = (FInternalObject as TElOTFFileInfoInternal).FullFontName;
            }
            else
            {
                Result = "";
            }
            return Result;
		}
		
		internal System.IO.Stream FFontStream;
		
		public TElOTFFileInfo()
		{
			FInternalObject = null;
			FFontStream = null;
		}
		
		public override void Destroy()
		{
			object TempObject;
			// The internal object is released before the stream, and both fields are left null.
			TempObject = FInternalObject;
			SBUtils.__Global.FreeAndNil(ref TempObject);
            FInternalObject = (object)TempObject;
			TempObject = FFontStream;
			SBUtils.__Global.FreeAndNil(ref TempObject);
            FFontStream = (System.IO.Stream)TempObject;
			base.Destroy();
		}
		
		public void LoadFromFile(string AFilename, bool KeepOpen)
		{
			object TempObject;
			// Any earlier font and stream are released first, so reloading the same instance does
			// not leak the previous file handle.
			TempObject = FInternalObject;
			SBUtils.__Global.FreeAndNil(ref TempObject);
            FInternalObject = (object)TempObject;
			TempObject = FFontStream;
			SBUtils.__Global.FreeAndNil(ref TempObject);
            FFontStream = (System.IO.Stream)TempObject;
			FInternalObject = new SBOpenTypeFont.TElOTFFileInfoInternal();
			// The file is opened read-only with FileShare.Read, so other readers can open it, but
			// writers are blocked while the stream is open.
			FFontStream = new System.IO.FileStream(AFilename, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.Read);
			try
			{
				if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone))
				{
					SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, "", "PDF", "SBOpenTypeFont", "TElOTFFileInfo", "LoadFromFile", "Loading font: " + AFilename);
				}
				(FInternalObject as TElOTFFileInfoInternal).LoadFromStream(FFontStream, AFilename);
				if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone))
				{
					SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, "", "PDF", "SBOpenTypeFont", "TElOTFFileInfo", "LoadFromFile", "Font loaded, FullFontName: " + FullFontName + ", PostscriptName: " + PostscriptName + ", FamilyName: " + FamilyName);
				}
				
			}
			finally
			{
				// The stream is closed whether loading succeeds or throws, unless KeepOpen is set.
				// With KeepOpen, it stays in FFontStream until the next load or Destroy.
				if (!KeepOpen)
				{
					TempObject = FFontStream;
					SBUtils.__Global.FreeAndNil(ref TempObject);
                    FFontStream = (System.IO.Stream)TempObject;
				}
				
			}
			
		}
		
		public string PostscriptName
		{
			get
			{
				return GetPostscriptName();
			}
		}
		
		public string FamilyName
		{
			get
			{
				return GetFamilyName();
			}
		}
		
		public string FullFontName
		{
			get
			{
				return GetFullFontName();
			}
		}
	}
	
}
// SBCMS's commitment-type attribute (the PAdES signer's): kept out until SBCMS's TElCMSProperty and __Global are built.
#if SB_PDF_CMS_COMMITMENT
namespace SBCMS
{
	
	
	/// <summary>
	/// This attribute can hold several values: GetValues and SetValues work on lists of encoded
	/// values. Each value is a SEQUENCE whose first element is a commitment type OID.
	/// </summary>
	public class TElCMSCommitmentTypeIndication : TElCMSProperty
	{
		
		protected internal bool FProofOfOrigin;
		
		protected internal bool FProofOfReceipt;
		
		protected internal bool FProofOfDelivery;
		
		protected internal bool FProofOfSender;
		
		protected internal bool FProofOfApproval;
		
		protected internal bool FProofOfCreation;
		
		protected internal SBLists.TElByteArrayList FCustomIdentifiers;
		
		protected internal override byte[] GetObjectID()
		{
			byte[] Result = SBConstants.__Global.SB_OID_COMMITMENT_TYPE;
			return Result;
		}
		
		protected internal override byte[] GetValue()
		{
			// A single-value accessor cannot represent several commitment types, so these
			// overrides refuse the call outright.
			throw new SBCMS.EElCMSError("This method is not implemented. Use GetValues instead.");
		}
		
		protected internal override void SetValue(byte[] Value)
		{
			throw new SBCMS.EElCMSError("This method is not implemented. Use SetValues instead.");
		}
		
		/// <summary>
		/// Values are appended and the list is not cleared first. The known types are always
		/// emitted in a fixed order, followed by the custom identifiers in list order.
		/// </summary>
		protected internal void GetValues(SBLists.TElByteArrayList Values)
		{
			if (FProofOfOrigin)
			{
				Values.Add(TElCMSCommitmentTypeIndication.WrapObjectID(SBCMS.__Global.SB_OID_CTI_PROOF_OF_ORIGIN));
			}
			
			if (FProofOfReceipt)
			{
				Values.Add(TElCMSCommitmentTypeIndication.WrapObjectID(SBCMS.__Global.SB_OID_CTI_PROOF_OF_RECEIPT));
			}
			
			if (FProofOfDelivery)
			{
				Values.Add(TElCMSCommitmentTypeIndication.WrapObjectID(SBCMS.__Global.SB_OID_CTI_PROOF_OF_DELIVERY));
			}
			
			if (FProofOfSender)
			{
				Values.Add(TElCMSCommitmentTypeIndication.WrapObjectID(SBCMS.__Global.SB_OID_CTI_PROOF_OF_SENDER));
			}
			
			if (FProofOfApproval)
			{
				Values.Add(TElCMSCommitmentTypeIndication.WrapObjectID(SBCMS.__Global.SB_OID_CTI_PROOF_OF_APPROVAL));
			}
			
			if (FProofOfCreation)
			{
				Values.Add(TElCMSCommitmentTypeIndication.WrapObjectID(SBCMS.__Global.SB_OID_CTI_PROOF_OF_CREATION));
			}
			
			int i = 0;
			int stopVar_i = FCustomIdentifiers.Count - 1;
			if (i <= stopVar_i)
			{
				for (; i != (stopVar_i + 1); i++)
				{
					Values.Add(TElCMSCommitmentTypeIndication.WrapObjectID(FCustomIdentifiers[i]));
				}
			}
		}
		
		protected internal void SetValues(SBLists.TElByteArrayList Values)
		{
			// Clear runs first, so the loaded values replace any earlier state instead of merging
			// with it.
			Clear();
			int i = 0;
			int stopVar_i = Values.Count - 1;
			if (i <= stopVar_i)
			{
				for (; i != (stopVar_i + 1); i++)
				{
					byte[] I = TElCMSCommitmentTypeIndication.UnwrapObjectID(Values[i]);
					
					// Entries that cannot be parsed as SEQUENCE { OID ... } come back empty and
					// are silently skipped.
					if ((I == null ? 0 : I.Length) == 0)
					{
						continue;
					}
					
					if (SBBufferUtils.__Global.CompareContent(I, SBCMS.__Global.SB_OID_CTI_PROOF_OF_ORIGIN))
					{
						FProofOfOrigin = true;
					}
					else
					{
						if (SBBufferUtils.__Global.CompareContent(I, SBCMS.__Global.SB_OID_CTI_PROOF_OF_RECEIPT))
						{
							FProofOfReceipt = true;
						}
						else
						{
							if (SBBufferUtils.__Global.CompareContent(I, SBCMS.__Global.SB_OID_CTI_PROOF_OF_DELIVERY))
							{
								FProofOfDelivery = true;
							}
							else
							{
								if (SBBufferUtils.__Global.CompareContent(I, SBCMS.__Global.SB_OID_CTI_PROOF_OF_SENDER))
								{
									FProofOfSender = true;
								}
								else
								{
									if (SBBufferUtils.__Global.CompareContent(I, SBCMS.__Global.SB_OID_CTI_PROOF_OF_APPROVAL))
									{
										FProofOfApproval = true;
									}
									else
									{
										if (SBBufferUtils.__Global.CompareContent(I, SBCMS.__Global.SB_OID_CTI_PROOF_OF_CREATION))
										{
											FProofOfCreation = true;
										}
										else
										{
											FCustomIdentifiers.Add(SBBufferUtils.__Global.CloneArray(I));
										}
									}
								}
							}
						}
					}
					
					SBUtils.__Global.ReleaseArray(ref I);
				}
			}
		}
		
		protected internal void SetProofOfOrigin(bool Value)
		{
			FProofOfOrigin = Value;
			// Every setter marks the encoded value as stale, so the next encoding reflects the
			// change.
			FRecalculateValue = true;
		}
		
		protected internal void SetProofOfReceipt(bool Value)
		{
			FProofOfReceipt = Value;
			FRecalculateValue = true;
		}
		
		protected internal void SetProofOfDelivery(bool Value)
		{
			FProofOfDelivery = Value;
			FRecalculateValue = true;
		}
		
		protected internal void SetProofOfSender(bool Value)
		{
			FProofOfSender = Value;
			FRecalculateValue = true;
		}
		
		protected internal void SetProofOfApproval(bool Value)
		{
			FProofOfApproval = Value;
			FRecalculateValue = true;
		}
		
		protected internal void SetProofOfCreation(bool Value)
		{
			FProofOfCreation = Value;
			FRecalculateValue = true;
		}
		
		public TElCMSCommitmentTypeIndication() : base()
		{
			FCustomIdentifiers = new SBLists.TElByteArrayList();
		}
		
		public override void Destroy()
		{
			object TempObject;
			TempObject = FCustomIdentifiers;
			SBUtils.__Global.FreeAndNil(ref TempObject);
            FCustomIdentifiers = (SBLists.TElByteArrayList)TempObject;
			base.Destroy();
		}
		
		public void Clear()
		{
			FCustomIdentifiers.Clear();
			FProofOfOrigin = false;
			FProofOfReceipt = false;
			FProofOfDelivery = false;
			FProofOfSender = false;
			FProofOfApproval = false;
			FProofOfCreation = false;
			FRecalculateValue = true;
		}
		
		public bool ProofOfOrigin
		{
			get
			{
				return FProofOfOrigin;
			}
			set
			{
				SetProofOfOrigin(value);
			}
		}
		
		public bool ProofOfReceipt
		{
			get
			{
				return FProofOfReceipt;
			}
			set
			{
				SetProofOfReceipt(value);
			}
		}
		
		public bool ProofOfDelivery
		{
			get
			{
				return FProofOfDelivery;
			}
			set
			{
				SetProofOfDelivery(value);
			}
		}
		
		public bool ProofOfSender
		{
			get
			{
				return FProofOfSender;
			}
			set
			{
				SetProofOfSender(value);
			}
		}
		
		public bool ProofOfApproval
		{
			get
			{
				return FProofOfApproval;
			}
			set
			{
				SetProofOfApproval(value);
			}
		}
		
		public bool ProofOfCreation
		{
			get
			{
				return FProofOfCreation;
			}
			set
			{
				SetProofOfCreation(value);
			}
		}
		
		public SBLists.TElByteArrayList CustomIdentifiers
		{
			get
			{
				return FCustomIdentifiers;
			}
		}
		
		/// <summary>
		/// This produces the DER bytes for SEQUENCE { OBJECT IDENTIFIER OID }, with no qualifiers.
		/// </summary>
		internal static byte[] WrapObjectID(byte[] OID)
		{
			byte[] result = default(byte[]);
			SBASN1Tree.TElASN1ConstrainedTag Tag = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
			try
			{
				Tag.TagId = SBASN1.__Global.SB_ASN1_SEQUENCE;
				SBASN1Tree.TElASN1SimpleTag Field = (SBASN1Tree.TElASN1SimpleTag)Tag.GetField(Tag.AddField(false));
				Field.TagId = SBASN1.__Global.SB_ASN1_OBJECT;
				Field.Content = OID;
				int L = 0;
				// The first call is made with an empty buffer, so L receives the size needed. The
				// buffer is then sized and the second call writes into it.
				Tag.SaveToBuffer(ref result, ref L);
				SBUtils.__Global.SetLength(ref result, L);
				Tag.SaveToBuffer(ref result, ref L);
				SBUtils.__Global.SetLength(ref result, L);
			}
			finally
			{
				object TempObject;
				TempObject = Tag;
				SBUtils.__Global.FreeAndNil(ref TempObject);
                Tag = (SBASN1Tree.TElASN1ConstrainedTag)TempObject;
			}
			
			return result;
		}
		
		/// <summary>
		/// Value is parsed as a container that must hold exactly one SEQUENCE whose first element
		/// is an OID. Anything else, including bytes that fail to parse, returns an empty array.
		/// </summary>
		internal static byte[] UnwrapObjectID(byte[] Value)
		{
			byte[] result;
			byte[] SomeData = SBUtils.__Global.EmptyArray();
			SBASN1Tree.TElASN1ConstrainedTag OuterSequence = SBASN1Tree.TElASN1ConstrainedTag.CreateInstance();
			try
			{
				if (!OuterSequence.LoadFromBuffer(Value))
				{
					return SomeData;
				}
				
				if ((OuterSequence.Count != 1) || !OuterSequence.GetField(0).CheckType(SBASN1.__Global.SB_ASN1_SEQUENCE, true))
				{
					return SomeData;
				}
				
				SBASN1Tree.TElASN1ConstrainedTag InnerSequence = (SBASN1Tree.TElASN1ConstrainedTag)OuterSequence.GetField(0);
				// Elements after the OID, such as qualifiers, are ignored. A SEQUENCE without any
				// elements also yields an empty array.
				if ((InnerSequence.Count > 0) && InnerSequence.GetField(0).CheckType(SBASN1.__Global.SB_ASN1_OBJECT, false))
				{
					result = ((SBASN1Tree.TElASN1SimpleTag)InnerSequence.GetField(0)).Content;
					return result;
				}
			}
			finally
			{
				object TempObject;
				TempObject = OuterSequence;
				SBUtils.__Global.FreeAndNil(ref TempObject);
                OuterSequence = (SBASN1Tree.TElASN1ConstrainedTag)TempObject;
			}
			
			return SomeData;
		}
	}
	
}
#endif
