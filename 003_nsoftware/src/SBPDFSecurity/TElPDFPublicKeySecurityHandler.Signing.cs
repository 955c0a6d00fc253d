// The signing half of the public-key security handler, absent from the repo: written from its callers (the
// document's signing steps, Core/PdfSigner.cs, Core/PdfSignatureComponent.cs). A signature is a detached CMS SignedData
// (SBCMS' TElSignedCMSMessage) over the signed byte ranges, which the document hands in through HashBlock; it is read
// back from the /Contents string and checked over the same ranges. Remote (DC) signing: a pre-signed CMS goes into
// /Contents with the DC state, and the server's answer completes it there.
using System.IO;
using SBCMS;
using SBCustomCertStorage;
using SBX509;

namespace SBPDFSecurity
{
	public partial class TElPDFPublicKeySecurityHandler
	{
		protected internal TElSignedCMSMessage FCMS = new TElSignedCMSMessage();
		protected internal MemoryStream FSignedData;
		// The CMS as read from /Contents.
		protected internal byte[] FCMSData = new byte[0];
		protected internal TElMemoryCertStorage FCertificates = new TElMemoryCertStorage();
		protected internal Pdf.TElPDFPublicKeyRevocationInfo FRevocationInfo = new Pdf.TElPDFPublicKeyRevocationInfo();

		public TSBPDFPublicKeySignatureType SignatureType = TSBPDFPublicKeySignatureType.pstPKCS7SHA1;
		public int HashAlgorithm = SBConstants.__Global.SB_ALGORITHM_DGST_SHA256;
		/// <summary>The signing certificate (first) and its chain.</summary>
		public TElCustomCertStorage CertStorage;

		public TElSignedCMSMessage CMS { get { return FCMS; } }
		public byte[] SignatureContents { get { return FCMSData; } }
		public TElMemoryCertStorage Certificates { get { return FCertificates; } }
		public Pdf.TElPDFPublicKeyRevocationInfo RevocationInfo { get { return FRevocationInfo; } }
		public int CertIDCount { get { return FCMS.SignatureCount; } }
		public SBPKCS7Utils.TElPKCS7Issuer get_CertIDs(int Index) { return FCMS[Index].Signer; }

		public override bool IsSignatureFormatSupported(string SubFilter)
		{
			return SubFilter == "adbe.pkcs7.detached" || SubFilter == "ETSI.CAdES.detached";
		}

		public TElX509Certificate GetSignerCertificate()
		{
			return FCMS.SignatureCount > 0 ? FCMS[0].FindSigningCertificate() : null;
		}

		public override void HashBlock(byte[] Buffer, int Offset, int Count)
		{
			if (FSignedData == null) FSignedData = new MemoryStream();
			FSignedData.Write(Buffer, Offset, Count);
		}

		protected internal virtual string SignatureSubFilter { get { return "adbe.pkcs7.detached"; } }

		public override void SaveBaseSignatureProps(SBPDFCore.TElPDFDictionary Dictionary)
		{
			SetName(Dictionary, "Filter", FilterName);
			SetName(Dictionary, "SubFilter", SignatureSubFilter);
		}

		/// <summary>Room for the CMS: the certificates it carries, the signed attributes and a signature value of up to
		/// 4096 bits, rounded up.</summary>
		public override int GetEstimatedSignatureSize(bool AsyncMode)
		{
			int size = 2048;
			for (int i = 0; CertStorage != null && i < CertStorage.Count; i++)
				size += CertStorage[i].CertificateSize + 64;
			return size;
		}

		/// <summary>Called with the new CMS signature before it is signed (the PAdES handler adds its attributes).</summary>
		protected internal virtual void BeforeSign(TElCMSSignature Signature) { }

		public override byte[] CalculateSignature()
		{
			if (CertStorage == null || CertStorage.Count == 0 || !CertStorage[0].PrivateKeyExists)
				throw new EElPDFPublicKeySecurityHandlerError();
			NewSignature().Sign(CertStorage[0], CertStorage);
			return SaveSignature();
		}

		// A new detached CMS over the blocks hashed since the last call, with its signature set up.
		protected internal TElCMSSignature NewSignature()
		{
			byte[] data = FSignedData != null ? FSignedData.ToArray() : new byte[0];
			FSignedData = null;
			FCMS = new TElSignedCMSMessage();
			FCMS.CreateNew(data, 0, data.Length);
			FCMS.Detached = true;
			TElCMSSignature sig = FCMS[FCMS.AddSignature()];
			sig.DigestAlgorithm = HashAlgorithm;
			sig.SigningTime = SBDateUtils.__Global.DateTimeUtcNow();
			BeforeSign(sig);
			return sig;
		}

		/// <summary>The signed CMS as it goes into /Contents (the PAdES handler adds its timestamp first).</summary>
		protected internal virtual byte[] SaveSignature()
		{
			MemoryStream ms = new MemoryStream();
			FCMS.Save(ms);
			return ms.ToArray();
		}

		/// <summary>The CMS of CalculateSignature, its signature value asked of a DC server (the first-commit
		/// TElCMSSignature.InitiateAsyncSign, which marks it with the request's async ID): no private key is needed.</summary>
		public override byte[] InitiateAsyncSign(SBDC.TSBDCAsyncSignMethod Method, SBDCSec.TElDCParameters Pars, byte[] AdditionalData, ref SBDC.TElDCAsyncState State)
		{
			TElX509Certificate cert = CertStorage != null && CertStorage.Count > 0 ? CertStorage[0] : null;
			NewSignature().InitiateAsyncSign(cert, CertStorage, Pars, (Messaging.TSBDCAsyncSignMethod)(int)Method, AdditionalData, ref State);
			MemoryStream ms = new MemoryStream();
			FCMS.Save(ms);
			return ms.ToArray();
		}

		public override byte[] ExtractAsyncData(SBDC.TElDCAsyncState AsyncState)
		{
			return TElCMSSignature.ExtractAdditionalDataFromAsyncState(AsyncState);
		}

		/// <summary>Puts the DC server's answer into the pre-signed CMS read from /Contents (Data, zero-padded); the
		/// result is padded as well, so it fills the placeholder it replaces.</summary>
		public override byte[] CompleteAsyncSign(byte[] Data, SBDC.TElDCAsyncState AsyncState)
		{
			FCMS = new TElSignedCMSMessage();
			FCMS.Open(new MemoryStream(Data, 0, DerLength(Data)), null);
			if (FCMS.SignatureCount == 0)
				throw new Pdf.EElPDFSecurityHandlerError(721211, Pdf.__Global.SPDFBadAsyncState);
			FCMS[0].CompleteAsyncSign(AsyncState);
			byte[] value = SaveSignature();
			if (value.Length < Data.Length)
				System.Array.Resize(ref value, Data.Length);
			return value;
		}

		/// <summary>Reads the CMS from /Contents: the DER value without the zero padding after it.</summary>
		public override void LoadBaseSignatureProps(SBPDFCore.TElPDFDictionary Dictionary, short SignatureType)
		{
			FSubFilter = SBPDFCore.__Global.GetNameObjectFromDictionary(Dictionary, "SubFilter", "", false);
			byte[] contents = SBPDFCore.__Global.GetStringObjectFromDictionary(Dictionary, "Contents", true);
			FCMSData = new byte[DerLength(contents)];
			System.Array.Copy(contents, FCMSData, FCMSData.Length);
			FCMS = new TElSignedCMSMessage();
			FCMS.Open(new MemoryStream(FCMSData), null);
			FCertificates.Clear();
			FCMS.Certificates.ExportTo(FCertificates);
		}

		static int DerLength(byte[] Der)
		{
			if (Der.Length < 2) return Der.Length;
			int len = Der[1], hdr = 2;
			if ((len & 0x80) != 0)
			{
				int n = len & 0x7f;
				if (n == 0) return Der.Length;
				len = 0;
				for (int i = 0; i < n && 2 + i < Der.Length; i++) len = (len << 8) | Der[2 + i];
				hdr += n;
			}
			return System.Math.Min(Der.Length, hdr + len);
		}

		/// <summary>Checks the CMS signature value (and its message digest) over the ranges hashed through HashBlock.</summary>
		public override bool ValidateSignature(Pdf.TElPDFSignature Signature)
		{
			byte[] data = FSignedData != null ? FSignedData.ToArray() : new byte[0];
			FSignedData = null;
			if (FCMSData.Length == 0) return false;
			TElSignedCMSMessage msg = new TElSignedCMSMessage();
			msg.Open(new MemoryStream(FCMSData), new MemoryStream(data), 0, data.Length);
			return msg.SignatureCount > 0 && msg[0].Validate() == SBPKICommon.TSBCMSSignatureValidity.csvValid;
		}
	}
}
