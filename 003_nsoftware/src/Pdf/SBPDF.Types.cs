// SBPDF's classes that exist in no file of the repo (the document in Pdf/* names them): written from their callers,
// with only the members they use.
using System;
using SBPDFCore;

namespace Pdf
{
	public class EElPDFDocumentError : EElPDFError
	{
		public EElPDFDocumentError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage) { }
		public EElPDFDocumentError(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1) { }
	}

	public class EElPDFSilentError : EElPDFError
	{
		public EElPDFSilentError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage) { }
	}

	public enum TSBPDFImageType { pitJPEG, pitJPEG2000, pitCustom, pitMask, pitMaskInverted, pitMaskIndexed }

	public enum TSBPDFColorSpaceType { pcstNone, pcstGray, pcstRGB, pcstCMYK }

	public enum TSBPDFWidgetPositionAnchor { ppaDefault, ppaBottomLeft, ppaBottomRight, ppaTopLeft, ppaTopRight, ppaCenter }

	public enum TSBPDFWidgetBackgroundStyle { pbsDefault, pbsNoBackground, pbsCustom }

	public enum TSBPDFWidgetBackgroundPosition { pbpCenter, pbpCustom }

	public delegate void TSBPDFBeforeSignDocumentEvent(object Sender, TElPDFSignature Signature);

	public delegate void TSBPDFPrepareSignatureWidgetEvent(object Sender, TElPDFSignature Signature, ref bool IsLastSignatureWidget);

	/// <summary>What Close does with a decrypted document: save it decrypted (reassembled; the unit's dmFull, 0) or encrypt
	/// it again (the unit's dmSign, 2, which keeps the Encrypt entry; the signer and verifier engines set 2).</summary>
	public enum TPDFDecryptionMode { dmReassemble = 0, dmReencrypt = 2 }

	/// <summary>The signature type that certifies the document (the MDP signature, stMDP in the unit's constants).</summary>
	public enum TPDFSignatureType { stReviewSignature = 2 }

	/// <summary>Assembly option bits beside the unit's aoAcrobatFriendlyAcroForm (1) and aoAdjustTimesToUTC (2) constants.</summary>
	public enum TPDFAssemblyOptions { aoExpandHybridReferences = 4, aoUseHybridReferences = 8 }

	/// <summary>Gives the unit's functions (SBPDF's __Global) the class name callers reach them through.</summary>
	public class Unit : __Global
	{
	}

	/// <summary>Orders signatures as they were applied: by the end of the last range each one signs.</summary>
	internal class TSignatureSortFunc : System.Collections.IComparer
	{
		static long End(TElPDFSignature S)
		{
			if (S == null || S.FByteRanges.Count == 0) return 0;
			long[] r = (long[])S.FByteRanges[S.FByteRanges.Count - 1];
			return r[0] + r[1];
		}

		public int Compare(object A, object B)
		{
			return End(A as TElPDFSignature).CompareTo(End(B as TElPDFSignature));
		}
	}

	public partial class __Global
	{
		// The distributed-signing state's private attribute OIDs: their values are not in the repo. Only this unit writes
		// (TElPDFDocument.InsertActualSignatureInformation) and reads (CompleteAsyncOperation,
		// ExtractAdditionalDataFromAsyncState) these entries, which it tells apart by OID alone, so each has its own
		// UUID-derived OID (X.667 arc 2.25, no registration needed) rather than an empty one.
		public static readonly byte[] SB_OID_DC_PDF_USER_DATA = new byte[] { 0x69, 0x81, 0xB9, 0xEE, 0x8C, 0xF4, 0x9F, 0xAB, 0x8A, 0xBF, 0xB1, 0x92, 0xDE, 0xF2, 0xF3, 0xE0, 0x9A, 0xA1, 0xC1, 0x6D };
		public static readonly byte[] SB_OID_DC_PDF_SIGNATURE_OFFSET = new byte[] { 0x69, 0x81, 0xF7, 0xB8, 0xF2, 0xC2, 0x8B, 0xF8, 0xB2, 0xAC, 0xD9, 0xBF, 0xBA, 0x97, 0x91, 0xFF, 0xCA, 0x9D, 0x82, 0x62 };
		public static readonly byte[] SB_OID_DC_PDF_SIGNATURE_LENGTH = new byte[] { 0x69, 0x81, 0x90, 0xF9, 0xFA, 0xC4, 0xF4, 0xCA, 0xE2, 0xB2, 0xF1, 0x89, 0x88, 0xD8, 0x97, 0xB4, 0x9A, 0xBC, 0xF2, 0x78 };
	}
}
