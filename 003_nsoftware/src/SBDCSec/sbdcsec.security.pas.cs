/*
 * Holds the settings used to sign requests: whether requests are authenticated, an optional
 * caller-supplied signature handler, a hash algorithm ID, a certificate store and whether
 * certificates are included. The constructor creates an internal PKCS#1 handler that this object
 * owns and frees in Destroy. GetAppropriateSignatureHandler picks the caller's handler when one is
 * set and otherwise falls back to that internal one.
 */
using SBCustomCertStorage;
using SBUtils;

namespace SBDCSec
{
	public class TElDCSecurityParameters : SBBaseClasses.TSBDisposableBase
	{
		protected internal bool FUseAuthenticatedRequests;

		protected internal TElDCClientRequestSignatureHandler FSignatureHandler;

		protected internal TElDCClientPKCS1RequestSignatureHandler FInternalSignatureHandler;

		protected internal int FHashAlgorithm;

		protected internal TElMemoryCertStorage FCertStorage;

		protected internal bool FIncludeCertificates;

		public TElDCSecurityParameters() : base()
		{
			// Owned by this object and freed in Destroy; a handler assigned through
			// SignatureHandler is never freed here.
			FInternalSignatureHandler = new TElDCClientPKCS1RequestSignatureHandler();
			FUseAuthenticatedRequests = false;
			FHashAlgorithm = 28932;
			FIncludeCertificates = true;
		}

		public override void Destroy()
		{
			object tempObject = FInternalSignatureHandler;
			// FreeAndNil takes an object by ref, so the field goes through a temporary and ends up
			// null.
			SBUtils.__Global.FreeAndNil(ref tempObject);
			FInternalSignatureHandler = (TElDCClientPKCS1RequestSignatureHandler)tempObject;
			base.Destroy();
		}

		/// <summary>
		/// A caller-assigned handler takes precedence, and with none set the internal PKCS#1
		/// handler is returned, which is null only after Destroy.
		/// </summary>
		public TElDCClientRequestSignatureHandler GetAppropriateSignatureHandler()
		{
			TElDCClientRequestSignatureHandler Result = default;
			if (FSignatureHandler != null)
			{
				Result = FSignatureHandler;
			}
			else
			{
				Result = FInternalSignatureHandler;
			}
			return Result;
		}

		public bool UseAuthenticatedRequests
		{
			get { return FUseAuthenticatedRequests; }
			set { FUseAuthenticatedRequests = value; }
		}

		public TElDCClientRequestSignatureHandler SignatureHandler
		{
			get { return FSignatureHandler; }
			set { FSignatureHandler = value; }
		}

		public int HashAlgorithm
		{
			get { return FHashAlgorithm; }
			set { FHashAlgorithm = value; }
		}

		public TElMemoryCertStorage CertStorage
		{
			get { return FCertStorage; }
			set { FCertStorage = value; }
		}

		public bool IncludeCertificates
		{
			get { return FIncludeCertificates; }
			set { FIncludeCertificates = value; }
		}
	}
}
