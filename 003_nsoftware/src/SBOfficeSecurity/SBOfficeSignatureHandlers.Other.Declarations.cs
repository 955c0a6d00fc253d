using System;
using SBCustomCertStorage;
using SBDC;
using SBDCSec;
using SBOffice;
using SBOfficeCommon;
using SBX509;
using SBXMLAdESIntf;

namespace SBOfficeSecurity
{
	/// <summary>
	/// (Replaces SBOfficeSignatureHandlers.Declarations.cs: the Open XML and XPS handlers, their first-commit base, the
	/// signed parts and the signature time are built now; the binary XML handler is TElOfficeBinaryXMLSignatureHandler.cs
	/// now, the OpenDocument handler TElOpenOfficeSignatureHandler.cs.) Minimal declaration of the binary CryptoAPI
	/// handler, holding the members the Office signer/verifier engines name: the first-commit file is not built (the
	/// CryptoAPI _signatures stream records are absent). Settings are held; signing and validating raise "unsupported".
	/// </summary>
	public class TElOfficeBinaryCryptoAPISignatureHandler : TElOfficeCustomSignatureHandler
	{
		public TElOfficeBinaryCryptoAPISignatureHandler(SBBaseClasses.TSBComponentBase Owner) : base(Owner) { }

		public override string GetName() { return "BinaryCryptoAPI"; }

		protected internal override TElOfficeCustomSecurityHandler NewInstance() { throw new EElOfficeSecurityError(733202, "Unsupported signature handler: " + GetName()); }

		public override void Reset() { }

		public override TElOfficeCustomSecurityHandler.MetaClass GetMetaClass() { throw new EElOfficeSecurityError(733202, "Unsupported signature handler: " + GetName()); }

		public DateTime SignTime { get; set; }
		public DateTime ExpireTime { get; set; }
		public TElX509Certificate Certificate { get; set; }
		public TElX509Certificate SignerCertificate { get { return null; } }
		public TElCustomCertStorage CertStorage { get; set; }
		public TElMemoryCertStorage IntermediateCertificatesStorage { get; } = new TElMemoryCertStorage();

		public void Sign() { throw new EElOfficeSecurityError(733202, "Unsupported signature handler: " + GetName()); }
		public TSBOfficeBinarySignatureValidationStatus Validate() { throw new EElOfficeSecurityError(733202, "Unsupported signature handler: " + GetName()); }
		public TElDCAsyncState InitiateAsyncSign(TElDCParameters Pars, byte[] AdditionalData) { throw new EElOfficeSecurityError(733202, "Unsupported signature handler: " + GetName()); }
	}
}
