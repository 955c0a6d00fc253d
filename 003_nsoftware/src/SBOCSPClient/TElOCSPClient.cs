// Absent from the first commit, written from its callers (the OCSPManager engine Core/OCSPManager2.cs, which builds
// a request with TElFileOCSPClient and answers it with TElOCSPServer): the OCSP request builder (RFC 6960 OCSPRequest,
// unsigned, one Request per certificate of CertStorage, the nonce as a request extension). Sending the request
// (PerformRequest of the HTTP client) is not written: the HTTP client unit is not in the build.
using SBX509;
using SBCustomCertStorage;

namespace SBOCSPClient
{
	public class TElOCSPClient : SBOCSPCommon.TElOCSPClass
	{
		public TElCustomCertStorage CertStorage;
		public TElCustomCertStorage IssuerCertStorage;
		public byte[] Nonce;
		public int HashAlgorithm = SBConstants.__Global.SB_ALGORITHM_DGST_SHA1;
		/// <summary>True: issuers are taken from IssuerCertStorage only; false: from CertStorage too.</summary>
		public bool ExplicitIssuerCert;
		public TElOCSPResponse Response = new TElOCSPResponse();
		// (br) The certificate validator attaches its certificate lookup here for the clients the manager hands out.
		public event SBCMSUtils.TSBCMSCertificateNeededEvent OnCertificateNeededEx;

		public TElOCSPClient(SBBaseClasses.TSBComponentBase AOwner) : base(AOwner)
		{
		}

		// Written from its caller (TElHTTPOCSPClient()).
		public TElOCSPClient() : this((SBBaseClasses.TSBComponentBase)null)
		{
		}

		TElX509Certificate FindIssuer(TElX509Certificate Cert)
		{
			TElCustomCertStorage[] stores = ExplicitIssuerCert ? new TElCustomCertStorage[] { IssuerCertStorage } : new TElCustomCertStorage[] { IssuerCertStorage, CertStorage };
			foreach (TElCustomCertStorage s in stores)
				if (s != null)
					for (int i = 0; i < s.Count; i++)
						if (SBRDN.__Global.CompareRDN(s[i].SubjectRDN, Cert.IssuerRDN))
							return s[i];
			return null;
		}

		/// <summary>Writes the DER OCSPRequest into Request; 0 or an SB_OCSP_ERROR_* code.</summary>
		public int CreateRequest(ref byte[] Request)
		{
			if (CertStorage == null || CertStorage.Count == 0)
				return SBOCSPCommon.__Global.SB_OCSP_ERROR_NO_CERTIFICATES;
			byte[][] requests = new byte[CertStorage.Count][];
			for (int i = 0; i < CertStorage.Count; i++)
			{
				TElX509Certificate cert = CertStorage[i];
				TElX509Certificate issuer = FindIssuer(cert);
				if (issuer == null)
					return SBOCSPCommon.__Global.SB_OCSP_ERROR_NO_ISSUER_CERTIFICATES;
				byte[] nameHash = null, keyHash = null;
				__Global.GetOCSPCertID(cert, issuer, HashAlgorithm, ref nameHash, ref keyHash);
				byte[] certId = SBASN1.__Global.WriteArraySequence(new byte[][] {
					__Global.WriteHashAlgorithm(SBConstants.__Global.GetOIDByHashAlgorithm(HashAlgorithm)),
					SBASN1.__Global.WriteOctetString(nameHash), SBASN1.__Global.WriteOctetString(keyHash),
					SBASN1.__Global.WriteInteger(cert.SerialNumber, 2) });
				requests[i] = SBASN1.__Global.WriteArraySequence(new byte[][] { certId });
			}
			byte[] list = SBASN1.__Global.WriteArraySequence(requests);
			byte[] tbs;
			if (Nonce != null && Nonce.Length > 0)
			{
				byte[] ext = __Global.WriteExtension(SBOCSPCommon.__Global.SB_OCSP_OID_NONCE, Nonce, SBASN1.__Global.SB_ASN1_OCTETSTRING);
				tbs = SBASN1.__Global.WriteArraySequence(new byte[][] { list, SBASN1.__Global.WritePrimitive(0xA2, SBASN1.__Global.WriteArraySequence(new byte[][] { ext })) });
			}
			else
				tbs = SBASN1.__Global.WriteArraySequence(new byte[][] { list });
			Request = SBASN1.__Global.WriteArraySequence(new byte[][] { tbs });
			return 0;
		}

		// Written from its subclass (SBHTTPOCSPClient's TElHTTPOCSPClient overrides both): this client has no
		// transport, so it supports no location and a request gets no reply.
		public virtual bool SupportsLocation(string URI)
		{
			return false;
		}

		public virtual int PerformRequest(ref short ServerResult, ref byte[] Reply)
		{
			return SBOCSPCommon.__Global.SB_OCSP_ERROR_NO_REPLY;
		}

		// Written from its caller (TElHTTPOCSPClient.PerformRequest): where requests go, and the reply loaded into
		// Response with ServerResult set to its responseStatus; an unreadable reply gives its EElOCSPError code.
		protected internal string FURL = "";

		public string URL
		{
			get { return FURL; }
			set { FURL = value; }
		}

		protected internal int ProcessReply(byte[] Reply, ref short ServerResult)
		{
			try
			{
				Response.Load(Reply, 0, Reply.Length);
			}
			catch (SBOCSPCommon.EElOCSPError E)
			{
				return E.ErrorCode;
			}
			ServerResult = (short)Response.ResponseStatus;
			return 0;
		}

		// Written from its caller (002's CertValidation): the status the last reply gives CertStorage's Index-th certificate.
		public short get_CertStatus(int Index)
		{
			int i = Response.FindResponse(CertStorage[Index], FindIssuer(CertStorage[Index]));
			return i < 0 ? SBOCSPCommon.__Global.csUnknown : Response[i].CertStatus;
		}

		public override void Destroy()
		{
			object r = Response;
			SBUtils.__Global.FreeAndNil(ref r);
			Response = null;
			base.Destroy();
		}
	}

	/// <summary>The OCSP client the engine builds requests with (no transport of its own is called).</summary>
	public class TElFileOCSPClient : TElOCSPClient
	{
		public TElFileOCSPClient(SBBaseClasses.TSBComponentBase AOwner) : base(AOwner)
		{
		}
	}

	/// <summary>The unit's shared client manager (InitializeOCSPClientManager registers one). (br) The certificate validator asks it
	/// for a client serving a location; the OCSP transports register their clients or factories here (the HTTP one a factory).</summary>
	public class TElOCSPClientManager
	{
		readonly SBLists.ArrayList FClients = new SBLists.ArrayList();

		public void RegisterClient(TElOCSPClient Client)
		{
			lock (FClients)
				if (FClients.IndexOf(Client) < 0)
					FClients.Add(Client);
		}

		public TElOCSPClient FindOCSPClientByLocation(string Location, SBBaseClasses.TSBComponentBase Validator)
		{
			lock (FClients)
				for (int i = 0; i < FClients.Count; i++)
					if ((FClients[i] as TElOCSPClient).SupportsLocation(Location))
						return FClients[i] as TElOCSPClient;
			// (ci) Then the registered factories (SBHTTPOCSPClient's): a new client bound to the validator.
			lock (FFactories)
				for (int i = 0; i < FFactories.Count; i++)
					if ((FFactories[i] as TElCustomOCSPClientFactory).SupportsLocation(Location))
						return (FFactories[i] as TElCustomOCSPClientFactory).GetClientInstance(Validator);
			return null;
		}

		// (ci) The client units' registration (RegisterHTTPOCSPClientFactory): each factory once.
		readonly SBLists.ArrayList FFactories = new SBLists.ArrayList();

		public void RegisterOCSPClientFactory(TElCustomOCSPClientFactory Factory)
		{
			lock (FFactories)
				if (FFactories.IndexOf(Factory) < 0)
					FFactories.Add(Factory);
		}
	}
}
