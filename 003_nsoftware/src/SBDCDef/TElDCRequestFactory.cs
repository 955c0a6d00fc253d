// Written from its callers (cf; replaces SBDCDef.Declarations.cs, whose parameter classes are now the first-commit
// TElDCX509SignParameters.cs/TElDCPKCS7SignParameters.cs): SBDCDef's DC request factory the signer units (SBCMS, the XML
// signer, JAdES, Office, Core.CryptoHelpers) call for remote signing. A request is a "standard" state holding one operation
// request (raw PKCS #1 or PKCS #7 signing of Hash by a DC server), the DC parameters as a parameters message, the caller's
// additional data as a data message named "AdditionalData" (a server passes data messages back unchanged), the subtype
// "pkcs1sig" or "pkcs7sig" SBCMS' CompleteAsyncSign requires (a server copies subtypes into its reply), and, when the
// security parameters ask for authenticated requests, a request signature over all messages: for each message in ID order
// its ID and its canonical form (SBDCCanonEnc) are hashed, as SBDCServer's TElDCSingleServerRequest checks it. The first
// argument ("MainOperation" from every caller) names the request message: as the request's operation ID it would be refused
// by a sign handler with no accepted IDs set, which is how Core.SigningService sets them up. The last (ref) argument is left
// as the caller set it.
using SBDC;

namespace SBDCDef
{
	public class TElDCRequestFactory
	{
		public SBDC.TElDCAsyncState CreatePKCS1SignRequest(string OperationID, byte[] Hash, int HashAlgorithm, TElDCX509SignParameters Pars, bool IncludeKeysRDN, byte[] AdditionalData, SBDCSec.TElDCParameters DCPars, ref string Error)
		{
			TElDCOperationRequestMessage Op = NewOperation(Messaging.TSBDCOperation.dcRawSign, OperationID, Hash, HashAlgorithm, DCPars);
			if (Pars != null)
				Pars.SaveToRDN(Op.Pars);
			if (!IncludeKeysRDN)
				Op.RequestedCertificates = Messaging.TSBDCRequestedCertificatesOption.rcoNone;
			return MakeState(Op, AdditionalData, DCPars, "pkcs1sig");
		}

		public SBDC.TElDCAsyncState CreatePKCS7SignRequest(string OperationID, byte[] Hash, int HashAlgorithm, TElDCPKCS7SignParameters Pars, byte[] AdditionalData, SBDCSec.TElDCParameters DCPars, ref string Error)
		{
			TElDCOperationRequestMessage Op = NewOperation(Messaging.TSBDCOperation.dcPKCS7Sign, OperationID, Hash, HashAlgorithm, DCPars);
			if (Pars != null)
				Pars.SaveToRDN(Op.Pars);
			return MakeState(Op, AdditionalData, DCPars, "pkcs7sig");
		}

		// The form EvsaVel's DC authenticator calls: no X.509 signing parameters.
		public SBDC.TElDCAsyncState CreatePKCS1SignRequest(string OperationID, byte[] Hash, int HashAlgorithm, bool IncludeKeysRDN, byte[] AdditionalData, SBDCSec.TElDCParameters DCPars, ref string Error)
		{
			return CreatePKCS1SignRequest(OperationID, Hash, HashAlgorithm, null, IncludeKeysRDN, AdditionalData, DCPars, ref Error);
		}

		// Written from its caller (EvsaVel's DC authenticator, cj): reads a server's reply to a PKCS #1 request: the signed
		// hash and its algorithm (from the original request the reply carries), the signature, the additional data passed
		// back, and the certificates of KeysRDN: the first signing-certificate entry to SigningCertificates, certificate
		// entries to Certificates (as SBCMS' raw-signature completion reads them). A reply without an operation response
		// raises EElDCProcessingError with the server's error message.
		public void ProcessPKCS1SignResponse(SBDC.TElDCAsyncState State, ref byte[] Hash, ref int HashAlgorithm, ref byte[] Signature, ref byte[] AdditionalData, SBLists.TElByteArrayList Certificates, SBLists.TElByteArrayList SigningCertificates)
		{
			TElDCOperationResponseMessage Resp = State.FindMessageByType(TElDCOperationResponseMessage.MetaClass.Instance) as TElDCOperationResponseMessage;
			TElDCOperationRequestMessage Req = Resp == null ? null : Resp.OriginalMessage as TElDCOperationRequestMessage;
			if (Req == null)
			{
				TElDCErrorMessage Err = State.FindMessageByType(TElDCErrorMessage.MetaClass.Instance) as TElDCErrorMessage;
				throw new EElDCProcessingError(Err != null ? Err.ErrorMessage : "No operation response in the state");
			}
			Hash = (byte[])Req.Source.Clone();
			HashAlgorithm = SBConstants.__Global.GetHashAlgorithmByOID(Req.HashAlgorithm);
			Signature = (byte[])Resp.OperationResult.Clone();
			AdditionalData = ExtractAdditionalData(State);
			for (int i = 0; i < Resp.KeysRDN.Count; i++)
			{
				if (SigningCertificates.Count == 0 && SBBufferUtils.__Global.CompareContent(Resp.KeysRDN.get_OIDs(i), SBDCPKIConstants.__Global.SB_OID_DC_SIGNING_CERTIFICATE))
					SigningCertificates.Add(Resp.KeysRDN[i]);
				else if (SBBufferUtils.__Global.CompareContent(Resp.KeysRDN.get_OIDs(i), SBDCPKIConstants.__Global.SB_OID_DC_CERTIFICATE))
					Certificates.Add(Resp.KeysRDN[i]);
			}
		}

		public byte[] ExtractAdditionalData(SBDC.TElDCAsyncState State)
		{
			for (int i = 0; i < State.Messages.Count; i++)
				if (State.Messages[i] is TElDCDataMessage && !(State.Messages[i] is TElDCMessageMDCMessage) && State.Messages[i].Name == "AdditionalData")
					return (byte[])((TElDCDataMessage)State.Messages[i]).Data.Clone();
			return new byte[0];
		}

		static TElDCOperationRequestMessage NewOperation(Messaging.TSBDCOperation Operation, string OperationID, byte[] Hash, int HashAlgorithm, SBDCSec.TElDCParameters DCPars)
		{
			TElDCOperationRequestMessage Op = new TElDCOperationRequestMessage();
			Op.Operation = Operation;
			Op.Name = OperationID ?? "";
			Op.Source = Hash == null ? new byte[0] : (byte[])Hash.Clone();
			Op.HashAlgorithm = SBConstants.__Global.GetOIDByHashAlgorithm(HashAlgorithm);
			if (DCPars != null)
			{
				Op.RequestedCertificates = DCPars.RequestedCertificates;
				Op.DocumentID = DCPars.DocumentID ?? "";
			}
			return Op;
		}

		static SBDC.TElDCAsyncState MakeState(TElDCOperationRequestMessage Op, byte[] AdditionalData, SBDCSec.TElDCParameters DCPars, string Subtype)
		{
			SBDC.TElDCAsyncState State = new SBDC.TElDCAsyncState();
			State.StateType = "standard";
			State.StateSubtypes.Add(Subtype);
			State.Messages.Add(Op, false);
			if (DCPars != null && DCPars.Parameters.Count > 0)
			{
				TElDCParametersMessage P = new TElDCParametersMessage();
				P.Pars.Assign(DCPars.Parameters);
				State.Messages.Add(P, false);
			}
			if (AdditionalData != null && AdditionalData.Length > 0)
			{
				TElDCDataMessage D = new TElDCDataMessage();
				D.Name = "AdditionalData";
				D.Data = (byte[])AdditionalData.Clone();
				State.Messages.Add(D, false);
			}
			if (DCPars != null && DCPars.SecurityParameters.UseAuthenticatedRequests)
				SignState(State, DCPars);
			return State;
		}

		static void SignState(SBDC.TElDCAsyncState State, SBDCSec.TElDCParameters DCPars)
		{
			int HashAlg = DCPars.SecurityParameters.HashAlgorithm;
			System.Collections.ArrayList Targets = new System.Collections.ArrayList();
			for (int i = 0; i < State.Messages.Count; i++)
				Targets.Add(State.Messages[i]);
			Targets.Sort(new SBDCServer.TElDCSigMessageSortComparer());
			SBHashFunction.TElHashFunction Hash = new SBHashFunction.TElHashFunction(HashAlg, (SBCryptoProv.TElCustomCryptoProvider)null);
			TElDCSignatureMessage Sig = new TElDCSignatureMessage();
			foreach (TElDCBaseMessage M in Targets)
			{
				System.IO.MemoryStream S = new System.IO.MemoryStream();
				M.SaveToStream(S, SBDCCanonEnc.__Global.DCCanonEncoding(), "");
				Hash.Update(SBStrUtils.__Global.StrToUTF8(M.ID));
				Hash.Update(S.ToArray());
				Sig.Targets.Add(M.ID);
			}
			SBDCSec.TElDCClientRequestSignatureHandler Handler = DCPars.SecurityParameters.GetAppropriateSignatureHandler();
			Sig.SignatureType = Handler.GetName();
			Sig.Signature = Handler.SignHash(Hash.Finish(), DCPars, Sig.SignatureParams);
			Sig.SignatureParams.Add("HashAlg=" + SBStrUtils.__Global.OIDToStr(SBConstants.__Global.GetOIDByHashAlgorithm(HashAlg)));
			State.Messages.Add(Sig, false);
		}

	}

	// SBCMS' async-data decoder raises it on malformed state parameters.
	public class EElDCProcessingError : SBBaseClasses.ESecureBlackboxError
	{
		public EElDCProcessingError(string AMessage) : base(AMessage) { }
	}

	public class __Global
	{
		static readonly TElDCRequestFactory Factory = new TElDCRequestFactory();
		public static TElDCRequestFactory DefaultDCRequestFactory()
		{
			return Factory;
		}
	}
}
