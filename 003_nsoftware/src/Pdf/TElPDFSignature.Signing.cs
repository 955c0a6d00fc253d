// SBPDF's signature members the signer/verifier engines (Core/PdfSigner.cs, PdfSignatureComponent.cs, PdfSignatureSettings.cs,
// PdfVerifier.cs) name, absent from the repo: written from their callers. Validate hands the signed byte ranges of the
// document to the handler (through HashBlock, as the document does when signing) and lets it check the signature value;
// Update adds the signature's validation data to the document's DSS (LTV).
using System;
using SBPDFCore;

namespace Pdf
{
	public partial class TElPDFSignature
	{
		public string FullSignatureName { get { return FFullSignatureName; } set { FFullSignatureName = value ?? ""; } }
		public string MappingName { get { return FMappingName; } set { FMappingName = value ?? ""; } }
		public string AlternateName { get { return FAlternateName; } set { FAlternateName = value ?? ""; } }
		public bool EmptyField { get { return FEmptyField; } set { FEmptyField = value; } }
		public short MDPHashAlgorithm { get { return FMDPHashAlgorithm; } set { FMDPHashAlgorithm = value; } }
		public int ExtraSpace { get { return FExtraSpace; } set { FExtraSpace = value; } }
		public bool UseHexEncoding { get { return FUseHexEncoding; } set { FUseHexEncoding = value; } }

		/// <summary>The end of the last signed range: the length of the revision the signature covers.</summary>
		public long CoverageEndsAt
		{
			get
			{
				if (FByteRanges.Count == 0) throw new EElPDFSignatureError(721186, "Invalid signature information");
				long[] r = (long[])FByteRanges[FByteRanges.Count - 1];
				return r[0] + r[1];
			}
		}

		/// <summary>Checks the signature value over the signed byte ranges (the handler's check).</summary>
		public bool Validate(bool ValidateChain)
		{
			if (Handler == null || FOwner == null || FByteRanges.Count == 0) return false;
			foreach (long[] r in FByteRanges)
			{
				if (r[0] < 0 || r[1] < 0 || r[0] + r[1] > FOwner.FStream.Length)
					throw new EElPDFSignatureError(721187, Pdf.__Global.SPDFInvalidSignatureByteRange);
				FOwner.HashStreamRange(Handler, (int)r[0], (int)r[1]);
			}
			return Handler.ValidateSignature(this);
		}

		/// <summary>True when the ranges start at the file's beginning and leave out exactly the /Contents string between
		/// them, so every byte of the revision but the signature value is signed.</summary>
		public bool IsDocumentSigned()
		{
			if (FByteRanges.Count != 2 || FContentsObj == null) return false;
			long[] a = (long[])FByteRanges[0], b = (long[])FByteRanges[1];
			if (a[0] != 0 || b[0] < a[1] || b[0] + b[1] > FOwner.FStream.Length) return false;
			// The gap holds the hex string <...>: two hex digits a byte plus the brackets.
			byte[] gap = new byte[b[0] - a[1]];
			FOwner.FStream.Position = a[1];
			if (SBStreams.__Global.StreamReadAvailable(FOwner.FStream, gap, 0, gap.Length) != gap.Length) return false;
			return gap.Length >= 2 && gap[0] == (byte)'<' && gap[gap.Length - 1] == (byte)'>';
		}

		/// <summary>Writes the revision the signature covers (the file up to the end of its last range) to Stream.</summary>
		public void GetSignedVersion(System.IO.Stream Stream)
		{
			long end = CoverageEndsAt;
			SBStreams.__Global.CopyStream(FOwner.FStream, Stream, 0, end, true);
		}

		// The LTV update: the PAdES handler validates the signing chain and the validation data it used goes into the
		// document's /DSS. Timestamping a loaded signature would rewrite its /Contents in place: not written.
		public void Update()
		{
			PAdES.TElPDFAdvancedPublicKeySecurityHandler h = Handler as PAdES.TElPDFAdvancedPublicKeySecurityHandler;
			if (h == null || FOwner == null || !FCalculated)
				throw new EElPDFSignatureError(721162, "Updating signatures is not supported");
			h.CollectValidationData(FOwner);
		}

		public void Timestamp()
		{
			throw new EElPDFSignatureError(721162, "Timestamping signatures is not supported");
		}
	}

	public partial class TElPDFSignatureInfo
	{
		public string FullFieldName { get { return FFullFieldName; } }
	}
}
