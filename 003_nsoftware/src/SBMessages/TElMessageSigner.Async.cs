// Written from its caller (cp): remote (DC) signing, which Core.SignerComponent's SignAsyncBegin/SignAsyncEnd run
// (CompleteAsyncSign gets the state AsyncStateReplyHelper.FindStateByDocumentID picked from the DC server's reply).
// InitiateAsyncSign builds the SignedData Sign writes, without the signature value, and makes a DC raw-sign (PKCS #1)
// request over the hash of its DER signed attributes (SBDCDef's request factory: the caller's parameters, request signature
// and additional data); the unsigned message travels in the state's UserData, which a DC server passes back unchanged.
// CompleteAsyncSign checks that the reply answers that request (the hash the server signed is the signed attributes' hash)
// and that the input is the content the attributes name, puts the returned signature value in (with the server's signing
// certificate when the message names none) and writes the message. A PKCS #7 request (the server makes the whole message)
// returns 8200 (unsupported); codes as the unit's constants: 8224 bad async state, 8225 server error, 8236 no presigned
// data, 8205 other content, 8194 no signing certificate.
using System.IO;
using SBDC;
using SBPKCS7;

namespace SBMessages
{
	public partial class TElMessageSigner
	{
		public int InitiateAsyncSign(Stream InStream, Stream OutStream, bool IncludeContent, SBDCSec.TElDCParameters Pars, byte[] AdditionalData, ref Messaging.TElDCAsyncState State, long InCount = 0)
		{
			byte[] Data = ReadInput(InStream, InCount);
			if (FSignatureType != TSBMessageSignatureType.mstPublicKey || FUsePSS || FInputIsHash || SignatureOID(FHashAlgorithm) == null
				|| Pars.AsyncSignMethod != Messaging.TSBDCAsyncSignMethod.asmPKCS1
				|| (Pars.PublicKeyAlgorithm != 32767 && SBConstants.__Global.NormalizeAlgorithmConstant(Pars.PublicKeyAlgorithm) != 29697))
				return 8200;
			// The signer's certificate (no private key needed: the DC server holds it), when the caller gives one.
			SBX509.TElX509Certificate cert = FCertStorage != null && FCertStorage.Count > 0 ? FCertStorage[0] : null;
			if (cert != null && !(cert.KeyMaterial is SBPublicKeyCrypto.TElRSAKeyMaterial))
				return 8200;

			TElPKCS7Signer signer;
			TElPKCS7Message msg = BuildMessage(Data, IncludeContent, cert, out signer);
			SBDCDef.TElDCX509SignParameters SignPars = new SBDCDef.TElDCX509SignParameters();
			try
			{
				byte[] signed = signer.AuthenticatedAttributesPlain;
				SignPars.SignatureAlgorithm = 29697;
				string error = null;
				SBDC.TElDCAsyncState Request = SBDCDef.__Global.DefaultDCRequestFactory().CreatePKCS1SignRequest("MainOperation",
					SBHashFunction.TElHashFunction.Hash(FHashAlgorithm, signed, 0, signed.Length), FHashAlgorithm, SignPars, true, AdditionalData, Pars, ref error);
				Request.UserData = SaveMessage(msg);
				State = new Messaging.TElDCAsyncState();
				State.Assign(Request, true);
				Request.Free();
				return 0;
			}
			finally
			{
				SignPars.Free();
				msg.Free();
			}
		}

		public int CompleteAsyncSign(Stream InStream, Stream OutStream, Messaging.TElDCAsyncState State, long InCount = 0)
		{
			byte[] Data = ReadInput(InStream, InCount);
			if (State == null || SBStrUtils.__Global.LowerCase(State.StateType) != "standard" || !State.SubtypePresent("pkcs1sig"))
				return 8224;
			TElDCOperationResponseMessage Resp = null;
			for (int i = 0; i < State.Messages.Count && Resp == null; i++)
			{
				if (State.Messages[i] is TElDCErrorMessage)
					return 8225;
				Resp = State.Messages[i] as TElDCOperationResponseMessage;
			}
			TElDCOperationRequestMessage Req = Resp == null ? null : Resp.OriginalMessage as TElDCOperationRequestMessage;
			if (Req == null || Req.Operation != Messaging.TSBDCOperation.dcRawSign || Resp.OperationResult == null || Resp.OperationResult.Length == 0)
				return 8224;
			if (State.UserData == null || State.UserData.Length == 0)
				return 8236;

			TElPKCS7Message msg = new TElPKCS7Message();
			try
			{
				if (msg.LoadFromBuffer(State.UserData) != 0 || msg.ContentType != TSBPKCS7ContentType.ctSignedData || msg.SignedData.SignerCount != 1)
					return 8236;
				TElPKCS7SignedData sd = msg.SignedData;
				TElPKCS7Signer signer = sd.get_Signers(0);
				int HashAlg = SBConstants.__Global.GetHashAlgorithmByOID(signer.DigestAlgorithm);
				byte[] signed = signer.AuthenticatedAttributesPlain;
				if (!SBBufferUtils.__Global.CompareContent(Req.Source, SBHashFunction.TElHashFunction.Hash(HashAlg, signed, 0, signed.Length)))
					return 8224;
				byte[] digest = null;
				for (int i = 0; i < signer.AuthenticatedAttributes.Count; i++)
					if (SBBufferUtils.__Global.CompareContent(signer.AuthenticatedAttributes.GetAttribute(i), OID_MESSAGE_DIGEST))
						digest = SBASN1Tree.__Global.UnformatAttributeValue(signer.AuthenticatedAttributes.GetValues(i)[0], out int end);
				if (!SBBufferUtils.__Global.CompareContent(digest, SBHashFunction.TElHashFunction.Hash(HashAlg, Data, 0, Data.Length)))
					return 8205;
				if (sd.Certificates.Count == 0)
				{
					// The server sends its signing certificate first, then the rest of the chain.
					if (Resp.KeysRDN.Count == 0)
						return 8194;
					for (int i = 0; i < Resp.KeysRDN.Count; i++)
					{
						SBX509.TElX509Certificate c = new SBX509.TElX509Certificate(null);
						c.LoadFromBuffer(Resp.KeysRDN[i]);
						if (i == 0)
							SetSigningCertificate(sd, signer, c);
						else
							sd.Certificates.Add(c, false);
					}
				}
				signer.EncryptedDigest = Resp.OperationResult;
				byte[] buf = SaveMessage(msg);
				OutStream.Write(buf, 0, buf.Length);
				return 0;
			}
			finally
			{
				msg.Free();
			}
		}

		// The additional data the caller gave InitiateAsyncSign (the XML, Office, JAdES and ASiC engines ask it of their states too).
		public static byte[] ExtractAdditionalDataFromAsyncState(SBDC.TElDCAsyncState State)
		{
			return SBDCDef.__Global.DefaultDCRequestFactory().ExtractAdditionalData(State);
		}

		static byte[] SaveMessage(TElPKCS7Message msg)
		{
			byte[] buf = null;
			int size = 0;
			msg.SaveToBuffer(ref buf, ref size);
			buf = new byte[size];
			msg.SaveToBuffer(ref buf, ref size);
			SBUtils.__Global.SetLength(ref buf, size);
			return buf;
		}
	}
}
