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
	/// signed parts and the signature time are built now.) Minimal declarations of the other office signature handlers
	/// and their signed entries, holding the members the Office signer/verifier engines name. The first-commit binary
	/// XML and CryptoAPI handler files are not built (the binary document and compound-file signature streams are
	/// absent; the OpenDocument handler is TElOpenOfficeSignatureHandler.cs now). Settings are held; signing, validating and adding parts
	/// raise "unsupported". The document never lists such a handler (TElOfficeDocument.AddSignature raises first).
	/// </summary>
	public abstract class TElOfficeUnsupportedSignatureHandler : TElOfficeCustomSignatureHandler
	{
		protected internal TElMemoryCertStorage FCertificates = new TElMemoryCertStorage();
		protected internal TSBOfficeXMLPrepareSignatureEvent FOnPrepareSignature;

		public TElOfficeUnsupportedSignatureHandler(SBBaseClasses.TSBComponentBase Owner) : base(Owner) { }

		protected internal Exception Unsupported()
		{
			return new EElOfficeSecurityError(733202, "Unsupported signature handler: " + GetName());
		}

		protected internal override TElOfficeCustomSecurityHandler NewInstance() { throw Unsupported(); }

		public override void Reset() { }

		public override TElOfficeCustomSecurityHandler.MetaClass GetMetaClass() { throw Unsupported(); }

		public short DigestMethod { get; set; }
		public TElXAdESProcessor XAdESProcessor { get; set; }
		public bool OwnXAdESProcessor { get; set; }
		public TElCustomCertStorage CertStorage { get; set; }
		public TElMemoryCertStorage Certificates { get { return FCertificates; } }
		public TElX509Certificate SignerCertificate { get { return null; } }
		public SBXMLSig.TElXMLVerifier Verifier { get { return null; } }
		public SBOfficeXMLCore.TElOfficeXMLSignatureTime SignatureTime { get; } = new SBOfficeXMLCore.TElOfficeXMLSignatureTime();
		public string SignatureId { get; set; }

		public event TSBOfficeXMLPrepareSignatureEvent OnPrepareSignature { add { FOnPrepareSignature += value; } remove { FOnPrepareSignature -= value; } }

		public void Sign(TElX509Certificate Certificate) { throw Unsupported(); }
		public void Sign(TElCustomCertStorage CertStorage) { throw Unsupported(); }
		public void UpdateSignature() { throw Unsupported(); }
		public void AddDocument() { throw Unsupported(); }
		public bool IsDocumentSigned() { return false; }
	}

	public class TElOfficeBinaryXMLSignatureHandler : TElOfficeUnsupportedSignatureHandler
	{
		public TElOfficeBinaryXMLSignatureHandler(SBBaseClasses.TSBComponentBase Owner) : base(Owner) { }

		public override string GetName() { return "BinaryXML"; }

		public SBOfficeXMLCore.TElOfficeXMLSignatureInfoV1 SignatureInfoV1 { get; } = new SBOfficeXMLCore.TElOfficeXMLSignatureInfoV1();
		public int SignedEntryCount { get { return 0; } }
		public TElOfficeBinarySignedEntry this[int Index] { get { throw new EElOfficeSecurityError(733187, "Index out of bounds ({0})", Index); } }

		public TSBOfficeBinarySignatureValidationStatus Validate() { throw Unsupported(); }
		public TElDCAsyncState InitiateAsyncSign(TElDCParameters Pars, TElX509Certificate Certificate, bool IncludeKey, byte[] AdditionalData) { throw Unsupported(); }
		public TElDCAsyncState InitiateAsyncSign(TElDCParameters Pars, TElCustomCertStorage CertStorage, byte[] AdditionalData) { throw Unsupported(); }
	}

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

	public class TElOfficeBinarySignedEntry
	{
		public short DigestMethod;
		public string Path;
		public string ContentType;
		public TSBOfficeBinaryEntryValidationStatus ValidationStatus;
	}
}
