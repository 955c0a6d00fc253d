using System;
using System.IO;
using System.Text;
using SBMIME;

// Written from its callers (Message.SMimeCAdES.cs, which derives from it; Core.MailWriter2's and Core.MailLoader's S/MIME steps;
// SBSMIMECore.pas.cs): the S/MIME part handler, absent from the first commit. Put on the main part, it writes the part as an
// S/MIME entity (RFC 8551): the part's Content-* fields and body become the inner entity, signed as multipart/signed with an
// application/pkcs7-signature part (EncoderSignOnlyClearFormat) or as application/pkcs7-mime signed-data, and/or enveloped as
// application/pkcs7-mime enveloped-data; the other header fields stay outside. Decoding is the CAdES handler's (OnParse); this
// class keeps its results.
namespace SBSMIMECore
{
	public class TElMessagePartHandlerSMime : TElMessagePartHandler
	{
		public new class MetaClass : TElMessagePartHandler.MetaClass
		{
			public static readonly new MetaClass Instance = new MetaClass();

			protected internal MetaClass()
			{
			}

			public override Type ActualType() { return typeof(TElMessagePartHandlerSMime); }

			public override object @new(object aParams) { return new TElMessagePartHandlerSMime(aParams); }

			public override string GetDescription() { return "SMIME"; }
		}

		public bool EncoderSigned, EncoderSignOnlyClearFormat, EncoderSignBeforeCrypt = true, EncoderSignRootHeader, EncoderIgnoreCertAddress;
		public bool EncoderIncludeCertificate = true, EncoderIncludeIssuerCertificates, EncoderCrypted, EncoderAlignEncryptedKey;
		public bool DecoderIncludeIssuerCertificates;
		public string EncoderMicalg = "sha256";
		public DateTime EncoderSignTime;
		public int EncoderCryptBitsInKey = 128, EncoderCryptAlgorithm = 28675;
		public SBCustomCertStorage.TElCustomCertStorage EncoderSignCertStorage, EncoderCryptCertStorage;
		public SBCryptoProv.TElCustomCryptoProviderManager CryptoProviderManager { get { return FCryptoProviderManager; } set { FCryptoProviderManager = value; } }

		protected internal SBCryptoProv.TElCustomCryptoProviderManager FCryptoProviderManager;
		protected internal int FSigningCertIndex = -1;
		protected internal SBCustomCertStorage.TElCustomCertStorage fCertificatesStorage, fDecoderSignCertStorage, fDecoderCryptCertStorage;
		protected internal TElSMimeBoolState fDecoderSignIsCorrectly;
		protected internal bool fDecoderSigned, fDecoderCrypted;
		protected internal short fErrors;
		protected internal int FDecoderHashAlgorithm, FDecoderCryptAlgorithm;
		protected internal DateTime FDecoderSignTime;
		protected internal SBLists.TSBObjectList FDecoderCertIDs;
		protected internal TElMessagePart fDecoderDecodedPart, fDecodedPart;
		protected internal SBMIMEStream.TAnsiStringMIMEStream fDecryptedStream;

		public TElMessagePartHandlerSMime(object aParams)
		{
		}

		public override TElMessagePartHandler.MetaClass GetMetaClass() { return MetaClass.Instance; }

		public int SigningCertIndex { get { return FSigningCertIndex; } set { FSigningCertIndex = value; } }
		public SBCustomCertStorage.TElCustomCertStorage CertificatesStorage { get { return fCertificatesStorage; } set { fCertificatesStorage = value; } }
		public SBCustomCertStorage.TElCustomCertStorage DecoderSignCertStorage { get { return fDecoderSignCertStorage; } }
		public SBCustomCertStorage.TElCustomCertStorage DecoderCryptCertStorage { get { return fDecoderCryptCertStorage; } }
		public bool IsError { get { return fIsError; } }
		public int ResultCode { get { return fErrorCode; } }
		public int Errors { get { return fErrors; } }
		public int DecoderCryptAlgorithm { get { return FDecoderCryptAlgorithm; } }
		public int DecoderHashAlgorithm { get { return FDecoderHashAlgorithm; } }
		public bool DecoderSignIsCorrectly { get { return fDecoderSignIsCorrectly == TElSMimeBoolState.smbsTrue; } }
		public DateTime DecoderSignTime { get { return FDecoderSignTime; } }
		public SBLists.TSBObjectList DecoderCertIDs { get { return FDecoderCertIDs; } }
		public TElMessagePart DecoderDecodedPart { get { return fDecoderDecodedPart; } set { fDecoderDecodedPart = value; } }
		public TElMessagePart DecodedPart { get { return fDecodedPart; } }

		public bool DecoderIsSigned() { return fDecoderSigned; }

		public bool DecoderIsCrypted() { return fDecoderCrypted; }

		public bool DecoderIsSignedOnly() { return fDecoderSigned && !fDecoderCrypted; }

		/// <summary>Decodes the part again (after CertificatesStorage is set); 0, 1 (signature errors) or 9 (failed).</summary>
		public int Decode(bool bForce)
		{
			return RunDecode(null, "", "", "", 0, false, false, true);
		}

		protected internal override bool CanHandle(TElMessagePart Part)
		{
			return IsSignedOnlyClearFormat(Part) || IsApplicationPkcsData(Part);
		}

		public bool IsSignedOnlyClearFormat(TElMessagePart Part)
		{
			return Part.IsMultipart() && SBStrUtils.__Global.StringEquals(Part.ContentSubtype, "signed", true);
		}

		public bool IsApplicationPkcsData(TElMessagePart Part)
		{
			return Part.IsApplication() && (SBStrUtils.__Global.StringEquals(Part.ContentSubtype, "pkcs7-mime", true) || SBStrUtils.__Global.StringEquals(Part.ContentSubtype, "x-pkcs7-mime", true));
		}

		/// <summary>An application/pkcs7-mime part whose smime-type is SMimeType ("" when it names none).</summary>
		public bool IsApplicationPkcsDataSMimeType(TElMessagePart Part, string SMimeType)
		{
			return IsApplicationPkcsData(Part) && SBStrUtils.__Global.StringEquals(Part.HeaderContentTypeField.GetParamValue("smime-type") ?? "", SMimeType, true);
		}

		public bool IsApplicationPkcsDataSMimeTypeSigned(TElMessagePart Part)
		{
			return IsApplicationPkcsDataSMimeType(Part, "signed-data");
		}

		/// <summary>The recipients the decryptor looked for, as the decoder's certificate IDs.</summary>
		protected internal void CopyCertIDs(SBMessages.TElMessageDecryptor Dec)
		{
			FDecoderCertIDs = new SBLists.TSBObjectList();
			for (int i = 0; i < Dec.CertIDCount; i++)
			{
				SBPKCS7Utils.TElPKCS7Issuer id = new SBPKCS7Utils.TElPKCS7Issuer();
				id.Assign(Dec.GetCertIDs(i));
				FDecoderCertIDs.Add(id);
			}
		}

		/// <summary>Writes the CMS signature of Source to Dest: detached for ClearFormat, else with the content.</summary>
		protected internal virtual void Sign(Stream Source, Stream Dest, SBCustomCertStorage.TElCustomCertStorage CertStorage, int DigestAlgorithm, bool Embedded, bool ClearFormat)
		{
			if (CertStorage == null) throw new ElSMimeException(81921, "No signing certificate storage");
			SBMessages.TElMessageSigner signer = new SBMessages.TElMessageSigner(null);
			signer.CertStorage = CertStorage;
			signer.HashAlgorithm = DigestAlgorithm;
			signer.SigningTime = SBDateUtils.__Global.IsEmptyDateTime(EncoderSignTime) ? DateTime.UtcNow : EncoderSignTime;
			MemoryStream input = new MemoryStream();
			Source.CopyTo(input);
			byte[] output = null;
			int size = 0;
			int r = signer.Sign(input.ToArray(), ref output, ref size, !ClearFormat);
			if (r == 8196)
			{
				output = new byte[size];
				r = signer.Sign(input.ToArray(), ref output, ref size, !ClearFormat);
			}
			if (r != 0) throw new ElSMimeException(r, "Signing failed with error code {0}", r);
			Dest.Write(output, 0, size);
		}

		protected internal override int OnAssemble(TElMessagePart Part, Stream Destination, string Charset, TElHeaderEncoding HeaderEncoding, string BodyEncoding, string AttachEncoding)
		{
			fElMessagePart = Part;
			MemoryStream plain = new MemoryStream();
			int result = base.OnAssemble(Part, plain, Charset, HeaderEncoding, BodyEncoding, AttachEncoding);
			MemoryStream outer = new MemoryStream(), inner = new MemoryStream();
			SplitHeader(plain.ToArray(), outer, inner);
			byte[] entity = inner.ToArray();
			if (EncoderSigned && (EncoderSignBeforeCrypt || !EncoderCrypted)) entity = SignEntity(entity);
			if (EncoderCrypted)
			{
				if (EncoderCryptCertStorage == null || EncoderCryptCertStorage.Count == 0) throw new ElSMimeException(81923, "No encryption certificate storage");
				SBMessages.TElMessageEncryptor encryptor = new SBMessages.TElMessageEncryptor(null);
				encryptor.CertStorage = EncoderCryptCertStorage;
				encryptor.Algorithm = EncoderCryptAlgorithm;
				encryptor.BitsInKey = EncoderCryptBitsInKey;
				byte[] output = null;
				int size = 0;
				int r = encryptor.Encrypt(entity, ref output, ref size);
				if (r == 8196)
				{
					output = new byte[size];
					r = encryptor.Encrypt(entity, ref output, ref size);
				}
				if (r != 0) throw new ElSMimeException(r, "Encryption failed with error code {0}", r);
				Array.Resize(ref output, size);
				entity = Pkcs7MimeEntity("enveloped-data", output);
			}
			if (EncoderSigned && !EncoderSignBeforeCrypt && EncoderCrypted) entity = SignEntity(entity);
			outer.Write(entity, 0, entity.Length);
			outer.WriteTo(Destination);
			return result;
		}

		/// <summary>The header's Content-* fields (with their folded lines) and the body go to Inner, the other fields to Outer.</summary>
		static void SplitHeader(byte[] Entity, MemoryStream Outer, MemoryStream Inner)
		{
			int end = SBStrUtils.__Global.PosExSafe(Encoding.ASCII.GetBytes("\r\n\r\n"), Entity, 0, -1);
			if (end < 0) end = Entity.Length - 2;
			bool content = false;
			int pos = 0;
			while (pos < end + 2)
			{
				int eol = SBStrUtils.__Global.PosExSafe(SBConstants.__Global.CRLFByteArray, Entity, pos, -1) + 2;
				if (Entity[pos] != ' ' && Entity[pos] != '\t')
					content = eol - pos > 8 && SBStrUtils.__Global.StringEquals(Encoding.ASCII.GetString(Entity, pos, 8), "Content-", true);
				(content ? Inner : Outer).Write(Entity, pos, eol - pos);
				pos = eol;
			}
			Inner.Write(Entity, end + 2, Entity.Length - end - 2);
		}

		byte[] SignEntity(byte[] Entity)
		{
			MemoryStream signature = new MemoryStream();
			int hash = Core.CryptoHelpers.GetHashAlgorithmId((EncoderMicalg ?? "").Replace("-", ""));
			Sign(new MemoryStream(Entity), signature, EncoderSignCertStorage, hash, !EncoderSignOnlyClearFormat, EncoderSignOnlyClearFormat);
			if (!EncoderSignOnlyClearFormat) return Pkcs7MimeEntity("signed-data", signature.ToArray());
			string b = TElMessagePart.MetaClass.Instance.GenerateBoundary();
			MemoryStream m = new MemoryStream();
			byte[] head = Encoding.ASCII.GetBytes("Content-Type: multipart/signed; protocol=\"application/pkcs7-signature\"; micalg=" + (EncoderMicalg ?? "").ToLowerInvariant() + "; boundary=\"" + b + "\"\r\n\r\n--" + b + "\r\n");
			m.Write(head, 0, head.Length);
			m.Write(Entity, 0, Entity.Length);
			byte[] tail = Encoding.ASCII.GetBytes("\r\n--" + b + "\r\nContent-Type: application/pkcs7-signature; name=\"smime.p7s\"\r\nContent-Transfer-Encoding: base64\r\n" +
				"Content-Disposition: attachment; filename=\"smime.p7s\"\r\n\r\n" + Base64Lines(signature.ToArray()) + "\r\n--" + b + "--\r\n");
			m.Write(tail, 0, tail.Length);
			return m.ToArray();
		}

		static byte[] Pkcs7MimeEntity(string SMimeType, byte[] Der)
		{
			return Encoding.ASCII.GetBytes("Content-Type: application/pkcs7-mime; smime-type=" + SMimeType + "; name=\"smime.p7m\"\r\nContent-Transfer-Encoding: base64\r\n" +
				"Content-Disposition: attachment; filename=\"smime.p7m\"\r\n\r\n" + Base64Lines(Der));
		}

		static string Base64Lines(byte[] Data)
		{
			string s = Convert.ToBase64String(Data);
			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < s.Length; i += 76) sb.Append(s, i, Math.Min(76, s.Length - i)).Append("\r\n");
			return sb.ToString();
		}
	}
}
