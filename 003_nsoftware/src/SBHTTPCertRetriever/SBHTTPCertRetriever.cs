using System;
using SBX509Ext;
using SBCertRetriever;
using SBCRLStorage;


#pragma warning disable 219, 612, 618
#region HTTPCertRetriever 

namespace SBHTTPCertRetriever
{
	/// <summary>
	/// Creates HTTP/HTTPS certificate retrievers bound to the calling validator.
	/// </summary>
	public class TElHTTPCertificateRetrieverFactory : TElCustomCertificateRetrieverFactory
	{
		
		public override bool SupportsLocation(TSBGeneralName NameType, string URI)
		{
			// The scheme check ignores case and does not look at NameType, so any name type with
			// an http or https address is accepted.
			bool Result = SBStrUtils.__Global.StringStartsWith(URI, "http://", true) || SBStrUtils.__Global.StringStartsWith(URI, "https://", true);
			return Result;
		}
		
		public override TElCustomCertificateRetriever GetClientInstance(Object Validator)
		{
			TElCustomCertificateRetriever Result = new TElHTTPIntCertificateRetriever();
			(Result as TElHTTPIntCertificateRetriever).FValidator = Validator as SBCertValidator.TElX509CertificateValidator;
			return Result;
		}
	}

	[SBTypes.PopulateAsyncMethods(false)]
	internal class TElHTTPIntCertificateRetriever : TElHTTPCertificateRetriever
	{
		protected internal void HTTPClientCertificateValidate(object Sender, SBX509.TElX509Certificate Certificate, ref SBX509.TSBCertificateValidity Validity,
			ref int Reason)
		{
			// Starts at cvInvalid with reason 0, so with no validator every server certificate is
			// rejected.
			Validity = SBX509.TSBCertificateValidity.cvInvalid;
			Reason = 0;
			if (FValidator != null)
			{
				// Only the certificate with no chain, or the first one in its chain, goes through
				// full validation. Any later certificate in the chain gets cvOk here, so the
				// result hangs on the first one being validated with its chain.
				if ((Certificate.Chain == null) || Certificate.Chain[0].Equals(Certificate))
				{
					// Status answers the HTTPS client has already gathered are handed to the
					// validator first, so ValidateForSSL can use them rather than make its own
					// online status request.
					if (FHTTPClient.KnownOCSPs != null)
					{
						int stop_4 = FHTTPClient.KnownOCSPs.Count - 1;
						for (int i = 0; i <= stop_4; i++)
						{
							FValidator.AddKnownOCSPResponses(FHTTPClient.KnownOCSPs[i]);
						}
					}

					// The empty strings are passed as the two name arguments, so no host name is
					// matched here. The check is made as server-role validation at the current UTC
					// time.
					FValidator.ValidateForSSL(Certificate, String.Empty, String.Empty, SBTypes.TSBHostRole.hrServer, null, true, 
						SBDateUtils.__Global.DateTimeUtcNow(), true, 
						ref Validity, ref Reason);
				}
				else
					Validity = SBX509.TSBCertificateValidity.cvOk;
			}
		}

		protected internal SBCertValidator.TElX509CertificateValidator FValidator;

		protected internal void HTTPClientCertValidatorPrepared(object Sender, ref SBCertValidator.TElX509CertificateValidator CertValidator, SBX509.TElX509Certificate Cert)
		{
			// Reuses the caller's validation stack, so a fetch that runs during a validation
			// shares its state with that validation instead of starting a fresh one. With no
			// validator, the prepared validator is left as it is.
			if (FValidator != null)
				CertValidator.CurrentValidationStack = FValidator.CurrentValidationStack;
		}

		public TElHTTPIntCertificateRetriever(SBBaseClasses.TSBComponentBase AOwner) : base()
		{
			// The retriever owns this client and frees it in Destroy.
			FHTTPClient = new SBHTTPSClient.TElHTTPSClient(null);
			// Five seconds (5000 ms), so a slow certificate or status server only holds up the
			// check for a short time.
			FHTTPClient.SocketTimeout = 5000;
			// Automatic checking is turned off so that every server certificate goes through
			// HTTPClientCertificateValidate and the caller's validator.
			FHTTPClient.AutoValidateCertificates = false;
			FHTTPClient.OnCertificateValidate += new SBX509.TSBCertificateValidateEvent(HTTPClientCertificateValidate);
			FHTTPClient.OnCertValidatorPrepared += new SBSSLClient.TSBSSLCertValidatorPreparedEvent(HTTPClientCertValidatorPrepared);
		}
		
		public TElHTTPIntCertificateRetriever() : this(null)
		{
		}
		
		public override void Destroy()
		{
			// FreeAndNil works on an object reference, so the field goes through a temporary and
			// is written back afterwards, ending up null.
			Object __tempObject2 = FHTTPClient;
			SBUtils.__Global.FreeAndNil(ref __tempObject2);
			FHTTPClient = (SBHTTPSClient.TElHTTPSClient)(__tempObject2);
			// Only the reference is dropped; the validator belongs to the caller and is not freed.
			FValidator = null;
			base.Destroy();
		}
	}

	public class Unit : __Global
	{
		public Unit() : base()
		{
		}
	}

}

#endregion

#region HTTPSClient 

namespace SBHTTPSCommon
{
	public abstract class TElHTTPEncodingProcessor : SBBaseClasses.TSBDisposableBase
	{
		protected internal long FBytesEncoded;
		protected internal bool FIsEncoder;

		public long BytesEncoded
		{ 
			get 
			{
				return FBytesEncoded; 
			} 
		} 

		public abstract void Initialize(bool AsEncoder);
		
		public abstract byte[] DecodeData(byte[] Buffer, int Position, int Size, ref int Processed, ref bool EndReached);
		
		public abstract byte[] EncodeData(byte[] Buffer, int Position, int Size);
		
		protected internal TElHTTPEncodingProcessor() : base()
		{
		}
	}

}

#if SBHTTPSCLIENT_REPEATED // EElHTTPSConnectionShutdownError is built from SBHTTPSClient.cs (written with the forms its callers use: the error bases it needs are absent)
namespace SBHTTPSClient
{
	public class EElHTTPSConnectionShutdownError : EElHTTPSClientError
	{
		public EElHTTPSConnectionShutdownError(string AMessage) : base(AMessage)
		{
		}
		
		public EElHTTPSConnectionShutdownError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage)
		{
		}
		
		public EElHTTPSConnectionShutdownError(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage)
		{
		}
		
		public EElHTTPSConnectionShutdownError(int AErrorCode, string AMessage, Exception InnerException) : base(AErrorCode, AMessage, InnerException)
		{
		}
		
		public EElHTTPSConnectionShutdownError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage)
		{
		}
		
		public EElHTTPSConnectionShutdownError(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1)
		{
		}
		
		public EElHTTPSConnectionShutdownError(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1)
		{
		}
		
		public EElHTTPSConnectionShutdownError(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElHTTPSConnectionShutdownError(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElHTTPSConnectionShutdownError(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElHTTPSConnectionShutdownError(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElHTTPSConnectionShutdownError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}
		
		public EElHTTPSConnectionShutdownError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3)
		{
		}
		
		public EElHTTPSConnectionShutdownError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4)
		{
		}
		
		public EElHTTPSConnectionShutdownError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}
		
		public EElHTTPSConnectionShutdownError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1)
		{
		}
		
		public EElHTTPSConnectionShutdownError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElHTTPSConnectionShutdownError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
		
		public EElHTTPSConnectionShutdownError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2)
		{
		}
	}

	public class Unit : __Global
	{
		public Unit() : base()
		{
		}
	}
}
#endif
#endregion

#region HTTPCRL

namespace SBHTTPCRL
{
	public class TElHTTPCRLRetrieverFactory : TElCustomCRLRetrieverFactory
	{
		public override bool Supports(TSBGeneralName NameType, string Location)
		{
			// Unlike the certificate and status factories, this one also requires a URI general
			// name.
			bool Result = NameType == TSBGeneralName.gnUniformResourceIdentifier && (SBStrUtils.__Global.StringStartsWith(Location, "http://", true) || SBStrUtils.__Global.StringStartsWith(Location, "https://", true));
			return Result;
		}
		
		public override SBCertRetriever.TElCustomCRLRetriever GetRetrieverInstance(Object Validator)
		{
			SBCertRetriever.TElCustomCRLRetriever Result = new TElHTTPCRLRetriever();
			(Result as TElHTTPCRLRetriever).FValidator = Validator as SBCertValidator.TElX509CertificateValidator;
			return Result;
		}
	}

	public class Unit : __Global
	{
		public Unit() : base()
		{
		}
	}

}
#endregion

#region HTTPOCSPClient 
namespace SBOCSPClient
{
	public abstract class TElCustomOCSPClientFactory
	{
		public abstract bool SupportsLocation(string URI);
		public abstract TElOCSPClient GetClientInstance(Object Validator);
		protected internal TElCustomOCSPClientFactory()
		{
		}
	}
}

namespace SBHTTPOCSPClient
{
	public class TElHTTPOCSPClientFactory : SBOCSPClient.TElCustomOCSPClientFactory
	{
		
		public override bool SupportsLocation(String URI)
		{
			bool Result = SBStrUtils.__Global.StringStartsWith(URI, "http://", true) || SBStrUtils.__Global.StringStartsWith(URI, "https://", true);
			return Result;
		}
		
		public override SBOCSPClient.TElOCSPClient GetClientInstance(Object Validator)
		{
			SBOCSPClient.TElOCSPClient Result = new TElHTTPOCSPIntClient();
			(Result as TElHTTPOCSPIntClient).FValidator = Validator as SBCertValidator.TElX509CertificateValidator;
			return Result;
		}
	}

	[SBTypes.PopulateAsyncMethods(false)]
	internal class TElHTTPOCSPIntClient : TElHTTPOCSPClient
	{
		protected internal void HTTPClientCertificateValidate(object Sender, SBX509.TElX509Certificate Certificate, ref SBX509.TSBCertificateValidity Validity,
			ref int Reason)
		{
			Validity = SBX509.TSBCertificateValidity.cvInvalid;
			Reason = 0;
			if (FValidator != null)
			{
				// Same rule as the certificate retriever: only the certificate with no chain, or
				// the first one in its chain, is fully validated, and later ones get cvOk.
				if ((Certificate.Chain == null) || Certificate.Chain[0].Equals(Certificate))
				{
					// Status answers already known to the HTTPS client are passed to the validator
					// before it validates.
					if (FHTTPClient.KnownOCSPs != null)
					{
						int stop_4 = FHTTPClient.KnownOCSPs.Count - 1;
						for (int i = 0; i <= stop_4; i++)
						{
							FValidator.AddKnownOCSPResponses(FHTTPClient.KnownOCSPs[i]);
						}
					}

					FValidator.ValidateForSSL(Certificate, String.Empty, String.Empty, SBTypes.TSBHostRole.hrServer, null, true, 
						SBDateUtils.__Global.DateTimeUtcNow(), true, 
						ref Validity, ref Reason);
				}
				else
					Validity = SBX509.TSBCertificateValidity.cvOk;
			}
		}

		protected internal SBCertValidator.TElX509CertificateValidator FValidator;

		protected internal void HTTPClientCertValidatorPrepared(object Sender, ref SBCertValidator.TElX509CertificateValidator CertValidator, SBX509.TElX509Certificate Cert)
		{
			if (FValidator != null)
				CertValidator.CurrentValidationStack = FValidator.CurrentValidationStack;
		}

		public TElHTTPOCSPIntClient() : base()
		{
			FHTTPClient = new SBHTTPSClient.TElHTTPSClient(null);
			// Five-second socket timeout on the status request.
			FHTTPClient.SocketTimeout = 5000;
			FHTTPClient.AutoValidateCertificates = false;
			FHTTPClient.OnCertificateValidate += new SBX509.TSBCertificateValidateEvent(HTTPClientCertificateValidate);
			FHTTPClient.OnCertValidatorPrepared += new SBSSLClient.TSBSSLCertValidatorPreparedEvent(HTTPClientCertValidatorPrepared);
		}

		public override void Destroy()
		{
			// Frees the client this object owns. FValidator is not cleared here, unlike in the
			// certificate retriever.
			Object __tempObject2 = FHTTPClient;
			SBUtils.__Global.FreeAndNil(ref __tempObject2);
			FHTTPClient = (SBHTTPSClient.TElHTTPSClient)(__tempObject2);
			base.Destroy();
		}
	}

	public class Unit : __Global
	{
		public Unit() : base()
		{
		}
	}

}
#endregion
