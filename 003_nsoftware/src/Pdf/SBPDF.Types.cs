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
		// The distributed-signing state's private attribute OIDs: their values are not in the repo, so they stay empty.
		public static readonly byte[] SB_OID_DC_PDF_USER_DATA = new byte[0];
		public static readonly byte[] SB_OID_DC_PDF_SIGNATURE_OFFSET = new byte[0];
		public static readonly byte[] SB_OID_DC_PDF_SIGNATURE_LENGTH = new byte[0];
	}
}
