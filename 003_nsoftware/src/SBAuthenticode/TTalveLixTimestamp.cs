/*
 * Holds the outcome of checking one timestamp on a signature owned by a TTalveLixSignature.
 * LoadLegacy reads a CMS countersignature, and LoadTrusted parses a CMS timestamp token built over
 * the signature's encrypted digest. Both loaders copy the recorded digest, algorithm, OID, time
 * and signer. They then hash their input with that algorithm and compare the result; a mismatch
 * gives acvCorrupted and skips the signature check. LoadTrusted also adds the token's certificates
 * to a caller's storage and looks up the signing certificate by issuer and serial number.
 */
namespace SBAuthenticode {
using System;
using SBCustomCertStorage;
using SBPKCS7Utils;
using SBPKCS12;
using SBX509;
using SBUtils;
using SBStrUtils;
using SBConstants;
using SBRDN;
using SBCMS;
using SBASN1;
using SBBufferUtils;
using SBAuthenticode;
using SBPKICommon;

using SBBaseClasses;
public class TTalveLixTimestamp  : TSBDisposableBase  {
  
	
	protected internal byte[] FActualDigest;
	
	protected internal object FData;
	
	protected internal TTalveLixSignature FOwner;
	
	protected internal byte[] FSignatureDigest;
	
	protected internal int FSignatureDigestAlgorithm;
	
	protected internal byte[] FSignatureDigestOID;
	
	protected internal TElPKCS7Issuer FSigner;
	
	protected internal TElX509Certificate FSigningCertificate;
	
	protected internal DateTime FSigningTime;
	
	protected internal TSBAuthenticodeTimestampType FType;
	
	protected internal TSBAuthenticodeValidity FValidity;
	

	/// <summary>
	/// Takes the first certificate whose issuer RDN and serial number both match the signer. It
	/// returns at once if a certificate is already set or there is no signer, so calling it again
	/// does nothing.
	/// </summary>
	protected internal void FindSigningCertificate(TElCustomCertStorage Certificates) {
		if(FSigningCertificate != null || FSigner == null) {
			return;
		}
		int i;
		TElX509Certificate CertFromStorage;
		for(i = 0; i <= Certificates.Count - 1; i++) {
			CertFromStorage = Certificates[i];
			if(SBRDN.__Global.CompareRDN(CertFromStorage.IssuerRDN, FSigner.Issuer) && SBBufferUtils.__Global.CompareContent((byte[])CertFromStorage.SerialNumber, (byte[])FSigner.SerialNumber)) {
				FSigningCertificate = CertFromStorage;
				return;
			}
		}
	}

	/// <summary>
	/// ASignatureDigest is the data the countersignature covers. It is hashed with the
	/// countersignature's own digest algorithm and compared with its message digest.
	/// FSigningCertificate is not set by this path.
	/// </summary>
	protected internal void LoadLegacy(TElCMSSignature ACountersignature, byte[] ASignatureDigest) {
		FSignatureDigest = SBBufferUtils.__Global.CloneArray(ACountersignature.MessageDigest);
		FSignatureDigestAlgorithm = ACountersignature.DigestAlgorithm;
		FSignatureDigestOID = SBConstants.__Global.GetOIDByHashAlgorithm(FSignatureDigestAlgorithm);
		FSigningTime = ACountersignature.SigningTime;
		FSigner = new TElPKCS7Issuer();
		FSigner.Assign(ACountersignature.Signer);
		FActualDigest = SBAuthenticode.__Global.HashBuffer(FSignatureDigestAlgorithm, ASignatureDigest);
		// On a mismatch the signer fields stay filled, but Validate is never called.
		if(!SBBufferUtils.__Global.CompareContent(FActualDigest, FSignatureDigest)) {
			FValidity = TSBAuthenticodeValidity.acvCorrupted;
			return;
		}
		// Plain CMS validation is tried first. Exceptions the default handler does not rethrow
		// count as csvGeneralFailure. Any non-valid result triggers a second, unguarded try in
		// Authenticode mode, which leaves AuthenticodeMode true on the countersignature.
		ACountersignature.AuthenticodeMode = false;
		TSBCMSSignatureValidity v;
		try {
			v = ACountersignature.Validate();
		} catch(Exception E) {
			if(SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID)) {
				throw ;
			}
			v = TSBCMSSignatureValidity.csvGeneralFailure;
		}
		if(v != TSBCMSSignatureValidity.csvValid) {
			ACountersignature.AuthenticodeMode = true;
			v = ACountersignature.Validate();
		}
		// Any other result, including csvGeneralFailure, is reported as acvCorrupted.
		switch(v) {
			case TSBCMSSignatureValidity.csvValid:
				FValidity = TSBAuthenticodeValidity.acvValid;
				break;
			case TSBCMSSignatureValidity.csvInvalid:
				FValidity = TSBAuthenticodeValidity.acvInvalid;
				break;
			case TSBCMSSignatureValidity.csvSignerNotFound:
				FValidity = TSBAuthenticodeValidity.acvNoSigner;
				break;
			default:
				FValidity = TSBAuthenticodeValidity.acvCorrupted;
				break;
		}
	}

	protected internal void LoadTrusted(TElCMSSignature Signature, byte[] Data,
		TElCustomCertStorage LocalCertificates) {
		TElCMSTimestamp TimestampHandler = null;
		int i, CIdx;
		TElX509Certificate Cert;
		object tempObject;
		// If construction throws, the handler is freed and the exception is rethrown, so no fields
		// are set.
		try {
			TimestampHandler = new TElCMSTimestamp((object)Signature,  Data);
		} catch(Exception) {
			tempObject = TimestampHandler;
			SBUtils.__Global.FreeAndNil(ref tempObject);
			TimestampHandler = (TElCMSTimestamp)tempObject;
			throw ;
		}
		try {
			FSignatureDigest = SBBufferUtils.__Global.CloneArray(TimestampHandler.Info.HashedData);
			FSignatureDigestAlgorithm = TimestampHandler.Info.HashAlgorithm;
			FSignatureDigestOID = SBConstants.__Global.GetOIDByHashAlgorithm(FSignatureDigestAlgorithm);
			FSigningTime = TimestampHandler.Info.Time;
			// A token with no signatures leaves FSigner null, so neither certificate search below
			// can match.
			if(TimestampHandler.SignatureCount != 0) {
				FSigner = new TElPKCS7Issuer();
				FSigner.Assign(TimestampHandler[0].Signer);
			}
			// The token's hashed data must equal the hash of the signature's encrypted digest,
			// which ties the timestamp to this signature.
			FActualDigest = SBAuthenticode.__Global.HashBuffer(FSignatureDigestAlgorithm, Signature.EncryptedDigest);
			if(!SBBufferUtils.__Global.CompareContent(FActualDigest, FSignatureDigest)) {
				FValidity = TSBAuthenticodeValidity.acvCorrupted;
				return;
			}
			if(TimestampHandler.Validate()) {
				FValidity = TSBAuthenticodeValidity.acvValid;
			} else {
				FValidity = TSBAuthenticodeValidity.acvInvalid;
			}
			if(LocalCertificates != null) {
				for(i = 0; i <= TimestampHandler.Certificates.Count - 1; i++) {
					Cert = TimestampHandler.Certificates[i];
					if(!LocalCertificates.Contains(Cert)) {
						// CIdx is the count before Add, the index the added entry is read back
						// from. Tag and FSigningCertificate therefore refer to the storage's
						// entry, not to the token's object.
						CIdx = LocalCertificates.Count;
						LocalCertificates.Add(Cert, false);
						Cert = LocalCertificates[CIdx];
						Cert.Tag = (object)13398;
						if(FSigningCertificate == null && FSigner != null && SBRDN.__Global.CompareRDN(Cert.IssuerRDN, FSigner.Issuer) && 
							SBBufferUtils.__Global.CompareContent((byte[])Cert.SerialNumber, (byte[])FSigner.SerialNumber)) {
							FSigningCertificate = Cert;
						}
					}
				}
				// This second search covers a signer certificate that was already in the storage
				// and so was skipped by the loop.
				FindSigningCertificate(LocalCertificates);
			}
		} finally {
			tempObject = TimestampHandler;
			SBUtils.__Global.FreeAndNil(ref tempObject);
			TimestampHandler = (TElCMSTimestamp)tempObject;
		}
	}

	/// <summary>
	/// Fields start as empty arrays, no signer and acvUnknown until one of the Load methods fills
	/// them.
	/// </summary>
	public TTalveLixTimestamp(TTalveLixSignature AOwner, TSBAuthenticodeTimestampType AType) {
		FOwner = AOwner;
		FActualDigest = SBUtils.__Global.EmptyArray();
		FSignatureDigest = SBUtils.__Global.EmptyArray();
		FSignatureDigestAlgorithm = 0;
		FSignatureDigestOID = SBUtils.__Global.EmptyArray();
		FSigner = null;
		FSigningCertificate = null;
		FSigningTime = SBDateUtils.__Global.EmptyDateTime();
		FType = AType;
		FValidity = TSBAuthenticodeValidity.acvUnknown;
	}

	/// <summary>
	/// Only the arrays and the signer copy are released here.
	/// </summary>
	public override void Destroy() {
		SBUtils.__Global.ReleaseArray(ref FActualDigest);
		SBUtils.__Global.ReleaseArray(ref FSignatureDigest);
		SBUtils.__Global.ReleaseArray(ref FSignatureDigestOID);
		object tempObject = FSigner;
		SBUtils.__Global.FreeAndNil(ref tempObject);
		FSigner = (TElPKCS7Issuer)tempObject;
		base.Destroy();
	}

	/// <summary>
	/// Does nothing when there is no owner.
	/// </summary>
	public void Remove() {
		if(FOwner != null) {
			FOwner.RemoveTimestamp();
		}
	}

	/// <summary>
	/// Hash computed here from the covered data; SignatureDigest is the value recorded in the
	/// timestamp, and the two match whenever Validity is not acvCorrupted after loading.
	/// </summary>
	public byte[] ActualDigest { get {
			return FActualDigest;
		}
	}
	public TElPKCS7Issuer Signer { get {
			return FSigner;
		}
	}
	public byte[] SignatureDigest { get {
			return FSignatureDigest;
		}
	}
	public int SignatureDigestAlgorithm { get {
			return FSignatureDigestAlgorithm;
		}
	}
	public byte[] SignatureDigestOID { get {
			return FSignatureDigestOID;
		}
	}
	public TElX509Certificate SigningCertificate { get {
			return FSigningCertificate;
		}
	}
	public DateTime SigningTime { get {
			return FSigningTime;
		}
	}
	public TSBAuthenticodeTimestampType TimestampType { get {
			return FType;
		}
	}
	public TSBAuthenticodeValidity Validity { get {
			return FValidity;
		}
	}
}

}
