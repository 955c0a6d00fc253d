/*
 * Checks the signature a client sent in an SSH2 user-authentication request against the public key
 * blob it supplied, and returns true only if the signature verifies. Registered auth handlers are
 * tried first. If none of them claims the key, the key type read from the blob picks a built-in
 * branch: plain DSS, RSA and RSA-SHA2, X.509 RSA/DSS, ECDSA (with certificate and security-key
 * forms), EdDSA, ML-DSA, or an X.509 variant keyed to the peer certificate in FPeerCert. Each
 * branch parses the key and the signature, builds the signed data with ComputeSignatureHash or
 * ComputeSessionHash, and verifies with a public key crypto object. Failures inside are routed
 * through DefaultExceptionHandler, which decides whether to rethrow or to return false.
 */
using System;

using ElDSAAux = SBDSA;

using SBSSHCommon;
using SBSSHKeyStorage;
using SBX509;


namespace SBSSHServer
{
public partial class TElSSHServer : TElSSHClass
{

	/// <summary>
	/// Boxes the typed reference into an object variable so it can be passed to FreeAndNil, which
	/// takes an object by ref. It then casts the result back so the caller's variable ends up
	/// holding whatever FreeAndNil left in it.
	/// </summary>
	private static void FreeAndNilObject<T>(ref T Obj) where T : class
	{
		object Tmp = Obj;
		SBUtils.__Global.FreeAndNil(ref Tmp);
		Obj = (T)Tmp;
	}

	/// <summary>
	/// PublicKeyAuth and the client user and host names are only copied into the AuthContext here.
	/// Everything after this works through that context (V), which is passed by ref to the hash
	/// helpers and to dng/dnh.
	/// </summary>
	protected internal bool SSH2ValidateUserauthSignature(byte[] Username, byte[] ServiceName, byte[] AlgName, byte[] KeyBlob, byte[] Signature,
		byte[] ClientUsername, byte[] ClientHostname, bool PublicKeyAuth = true)
	{
		// Numeric algorithm identifiers handed to the crypto and hash classes below. The HashSHA*
		// values are used both as a HashAlgorithm setting and as the first argument to
		// TElHashFunction.Hash.
		const int HashSHA1 = 28929;
		const int HashSHA256 = 28932;
		const int HashSHA384 = 28933;
		const int HashSHA512 = 28934;
		const int RawDataAlgorithm = 29182;
		const int AlgorithmRSA = 0;
		const int AlgorithmDSA = 5;
		const int AlgorithmRSASHA256 = 8;
		const int AlgorithmECDSASHA256 = 18;
		const int AlgorithmECDSASHA384 = 19;
		const int AlgorithmECDSASHA512 = 20;
		const int CertAlgorithmRSA = 0;
		const int CertAlgorithmDSA = 4;

		// The context bundles all request fields so that ComputeSignatureHash, ComputeSessionHash,
		// dng and dnh receive one object instead of many parameters.
		AuthContext V = new AuthContext();
		V.Owner = this;
		V.Username = Username;
		V.ServiceName = ServiceName;
		V.PublicKeyAuth = PublicKeyAuth;
		V.AlgName = AlgName;
		V.KeyBlob = KeyBlob;
		V.ClientHostname = ClientHostname;
		V.ClientUsername = ClientUsername;


		// These buffers are shared across the branches and reused for different meanings per key
		// type. For example, DSSp and DSSq hold the RSA exponent and modulus in the RSA branch,
		// and DSSq holds the EC point or EdDSA/ML-DSA public share elsewhere.
		byte[] DataToSign = null,
			RawSignature = null,
			DSSp = null,
			DSSq = null,
			DSSg = null,
			DSSy = null,
			DSSr = null,
			DSSs = null,
			Temp = null,
			Temp2 = null,
			Application = null,
			Modulus = null;

		int pos = 0;

		int Len = 0;
		TElX509Certificate Cert = null;
		int len, i, Flags = 0, Counter = 0, PostfixPos = 0;
		bool V1 = false, DL = false;
		byte[] ID = null; 
		int curve_type = 0; 
		SBPublicKeyCrypto.TElPublicKeyMaterial KeyMaterial = null;
		SBPublicKeyCrypto.TElPublicKeyCrypto PubKeyCrypto = null;
		TElSSHAuthHandler AuthHandler = null;
		bool SigVerifyResult = false;
		bool B;
		int HashAlg = 0;
		// SigLen is computed once and used as the read limit for every parse of Signature. A null
		// Signature gives 0.
		int SigLen = Signature != null ? Signature.Length : 0;

		// Writes a trace entry only when a dumper exists and its level is not ddlNone.
		if (((SBDumper.__Global.Dumper() != null) && !(SBDumper.__Global.Dumper().Level == SBDumper.TSBDumperDetailLevel.ddlNone)))
			SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, this.InternalObjectID, "SSH", "SBSSHServer", "TElSSHServer", "SSH2ValidateUserauthSignature", "");


		pos = 0;
		// pos is a cursor into KeyBlob, and len bounds every read from it.
		len = V.KeyBlob != null ? V.KeyBlob.Length : 0;
		try
		{
		try
		{
		// The first length-prefixed string of the key blob is the key type. It drives the branch
		// selection below and is reused as scratch for later reads.
		ID = SBSSHUtils.__Global.ReadBuffer(V.KeyBlob, pos, len);
		// With an rsa-sha2-256 or rsa-sha2-512 algorithm name, the blob may still carry the plain
		// RSA type, so Temp2 becomes an accepted alternative. For any other algorithm name Temp2
		// is empty, so only an exact match against AlgName passes the check below.
		if (SBBufferUtils.__Global.CompareContent(V.AlgName, SBSSHConstants.__Global.SSH_RSA_SHA256_ID) || SBBufferUtils.__Global.CompareContent(V.AlgName, SBSSHConstants.__Global.SSH_RSA_SHA512_ID))
			Temp2 = (byte[])( SBSSHConstants.__Global.SSH_RSA_ID);
		else
			Temp2 = SBUtils.__Global.EmptyArray(); 
		if (!SBBufferUtils.__Global.CompareContent(ID, V.AlgName) && !SBBufferUtils.__Global.CompareContent(ID, Temp2))
			dng(ref V);
		
		// Skips the 4-byte length prefix and the type string. For a 7-byte type name, pos becomes
		// 11, the start of the first key field.
		pos += 4 + (ID != null ? ID.Length : 0);
		i = 0;
		B = false;
		// Asks handlers 0, 1, 2 and so on in turn until one returns true or GetAuthHandler returns
		// null. If handlers 0 and 1 return false and handler 2 is null, B ends false and a
		// built-in branch handles the key. The signature hash is recomputed for each handler
		// called.
		do {
			AuthHandler = this.GetAuthHandler(i);
			i++;
			if (AuthHandler != null)
				B = AuthHandler.ServerValidateClientSignature(ID, V.KeyBlob, Signature, 
					ComputeSignatureHash(ref V,false), ref SigVerifyResult);
		} while (!(AuthHandler != null ? B : true));
		
		// Once a handler claims the key, its own verdict in SigVerifyResult decides the outcome,
		// and dnh is called on a negative verdict.
		if (B)
		{
			if (!SigVerifyResult)
				dnh(ref V);
		}
		else if (SBBufferUtils.__Global.CompareContent(ID, (byte[])( SBSSHConstants.__Global.SSH_DSS_ID)))   
		{
			// Each ReadSSH2MPInt reports its header size in Len, so the cursor moves past both the
			// value and its header. The four reads take p, q, g and y in that order.
			DSSp = SBSSHUtils.__Global.ReadSSH2MPInt(V.KeyBlob, pos, len, ref Len);
			pos += (DSSp != null ? DSSp.Length : 0) + Len;
			DSSq = SBSSHUtils.__Global.ReadSSH2MPInt(V.KeyBlob, pos, len, ref Len);
			pos += (DSSq != null ? DSSq.Length : 0) + Len;
			DSSg = SBSSHUtils.__Global.ReadSSH2MPInt(V.KeyBlob, pos, len, ref Len);
			pos += (DSSg != null ? DSSg.Length : 0) + Len;
			DSSy = SBSSHUtils.__Global.ReadSSH2MPInt(V.KeyBlob, pos, len, ref Len);

			// The signature must name the DSS algorithm. The blob at fixed offset 11 must then be
			// exactly 40 bytes, which are split into r (the first 20 bytes) and s (the last 20).
			ID = SBSSHUtils.__Global.ReadBuffer(Signature, 0, SigLen);
			if (!SBBufferUtils.__Global.CompareContent(ID, (byte[])( SBSSHConstants.__Global.SSH_DSS_ID)))
				dnh(ref V);
			
			ID = SBSSHUtils.__Global.ReadBuffer(Signature, 11, SigLen);
			if ((ID != null ? ID.Length : 0) != 40)
				dnh(ref V);
			
			SBUtils.__Global.SetLength(ref DSSr, 20);
			SBUtils.__Global.SetLength(ref DSSs, 20);
			SBBufferUtils.__Global.SBMove(ID, 0, DSSr, 0, 20);
			SBBufferUtils.__Global.SBMove(ID, 20, DSSs, 0, 20);
			DataToSign = ComputeSignatureHash(ref V,false);

			PubKeyCrypto = new SBPublicKeyCrypto.TElDSAPublicKeyCrypto(AlgorithmDSA,this.FCryptoProviderManager,null); 
			KeyMaterial = new SBPublicKeyCrypto.TElDSAKeyMaterial(this.FCryptoProviderManager,null); 
			try {
			(KeyMaterial as SBPublicKeyCrypto.TElDSAKeyMaterial).P = DSSp; 
			(KeyMaterial as SBPublicKeyCrypto.TElDSAKeyMaterial).Q = DSSq; 
			(KeyMaterial as SBPublicKeyCrypto.TElDSAKeyMaterial).G = DSSg; 
			(KeyMaterial as SBPublicKeyCrypto.TElDSAKeyMaterial).Y = DSSy; 

			// Two-pass encoding: the first call, made with i set to 0 and no buffer, leaves the
			// required size in i. The array is sized to that, the second call fills it, and the
			// final SetLength trims it to the length written.
			i = 0;
			ElDSAAux.__Global.EncodeDSASignature(DSSr, DSSs, ref RawSignature, ref i);
			SBUtils.__Global.SetLength(ref RawSignature, i);
			ElDSAAux.__Global.EncodeDSASignature(DSSr, DSSs, ref RawSignature, ref i);
			SBUtils.__Global.SetLength(ref RawSignature, i);

			// InputIsHash is set because DataToSign already comes from ComputeSignatureHash.
			PubKeyCrypto.InputIsHash = true;
			PubKeyCrypto.KeyMaterial = KeyMaterial;
			SigVerifyResult = PubKeyCrypto.VerifyDetached(DataToSign, 0,DataToSign != null ? DataToSign.Length : 0, RawSignature, 0,RawSignature != null ? RawSignature.Length : 0) == SBPublicKeyCrypto.TSBPublicKeyVerificationResult.pkvrSuccess;
			}
			finally
			{
			FreeAndNilObject(ref PubKeyCrypto);
			FreeAndNilObject(ref KeyMaterial);
			}
		}
		else if (SBBufferUtils.__Global.CompareContent(ID, (byte[])( SBSSHConstants.__Global.SSH_RSA_ID)) || SBBufferUtils.__Global.CompareContent(ID, (byte[])( SBSSHConstants.__Global.SSH_RSA_SHA256_ID))
			|| SBBufferUtils.__Global.CompareContent(ID, (byte[])( SBSSHConstants.__Global.SSH_RSA_SHA512_ID))
			|| SBBufferUtils.__Global.CompareContent(ID, SBSSHConstants.__Global.SSH_RSA_CERT_ID) || SBBufferUtils.__Global.CompareContent(ID, SBSSHConstants.__Global.SSH_RSA_CERT01_ID))  
		{
			// For the RSA certificate key types, the exponent and modulus come from TElSSHKey
			// parsing the whole blob. If LoadPublicKeyFromWire returns false, DSSp and DSSq stay
			// null.
			DL = SBBufferUtils.__Global.CompareContent(ID, SBSSHConstants.__Global.SSH_RSA_CERT_ID) || SBBufferUtils.__Global.CompareContent(ID, SBSSHConstants.__Global.SSH_RSA_CERT01_ID);
			if (DL)
			{
				TElSSHKey SSHKey = new TElSSHKey();
				try
				{
					if (SSHKey.LoadPublicKeyFromWire(V.KeyBlob, V.KeyBlob != null ? V.KeyBlob.Length : 0))
					{
						DSSp = SSHKey.RSAPublicExponent;
						DSSq = SSHKey.RSAPublicModulus;
					}
				}
				finally
				{
				FreeAndNilObject(ref SSHKey);
				}

			}
			else
			{
				// For plain RSA keys, the blob carries the exponent first and then the modulus as
				// MPInts.
				DSSp = SBSSHUtils.__Global.ReadSSH2MPInt(V.KeyBlob, pos, len, ref Len);
				pos += (DSSp != null ? DSSp.Length : 0) + Len;
				DSSq = SBSSHUtils.__Global.ReadSSH2MPInt(V.KeyBlob, pos, len, ref Len);

			}
			// The hash is chosen by the algorithm name inside the signature, not by the key type:
			// the RSA name maps to SHA-1, the SHA-256 names to SHA-256, and the SHA-512 names to
			// SHA-512. Any other name goes to dnh.
			ID = SBSSHUtils.__Global.ReadBuffer(Signature, 0, SigLen);
			if (SBBufferUtils.__Global.CompareContent(ID, (byte[])( SBSSHConstants.__Global.SSH_RSA_ID)))
				HashAlg = HashSHA1;
			else if (SBBufferUtils.__Global.CompareContent(ID, (byte[])( SBSSHConstants.__Global.SSH_RSA_SHA256_ID)) || SBBufferUtils.__Global.CompareContent(ID, SBSSHConstants.__Global.SSH_RSA_SHA256_CERT_ID) || SBBufferUtils.__Global.CompareContent(ID, SBSSHConstants.__Global.SSH_RSA_SHA256_CERT01_ID))
				HashAlg = HashSHA256;
			else if (SBBufferUtils.__Global.CompareContent(ID, (byte[])( SBSSHConstants.__Global.SSH_RSA_SHA512_ID)) || SBBufferUtils.__Global.CompareContent(ID, SBSSHConstants.__Global.SSH_RSA_SHA512_CERT_ID) || SBBufferUtils.__Global.CompareContent(ID, SBSSHConstants.__Global.SSH_RSA_SHA512_CERT01_ID))
				HashAlg = HashSHA512;
			else
				dnh(ref V);
			// The signature blob follows the name and its 4-byte length. A blob longer than the
			// modulus plus one byte goes to dnh before any crypto is run.
			Len = (ID != null ? ID.Length : 0) + 4;
			ID = SBSSHUtils.__Global.ReadBuffer(Signature, Len, SigLen);
			if ((ID != null ? ID.Length : 0) > ((DSSq != null ? DSSq.Length : 0) + 1))
				dnh(ref V);  
			DataToSign = ComputeSignatureHash(ref V,HashAlg,true);

			PubKeyCrypto = new SBPublicKeyCrypto.TElRSAPublicKeyCrypto(AlgorithmRSA,this.FCryptoProviderManager,null); 
			KeyMaterial = new SBPublicKeyCrypto.TElRSAKeyMaterial(this.FCryptoProviderManager,null); 
			try {
			(KeyMaterial as SBPublicKeyCrypto.TElRSAKeyMaterial).LoadPublic(DSSq, 0, DSSq != null ? DSSq.Length : 0, DSSp, 0, DSSp != null ? DSSp.Length : 0);

			PubKeyCrypto.InputIsHash = true;
			PubKeyCrypto.KeyMaterial = KeyMaterial;
			PubKeyCrypto.HashAlgorithm = (HashAlg);
			(PubKeyCrypto as SBPublicKeyCrypto.TElRSAPublicKeyCrypto).UseAlgorithmPrefix = false;
			SigVerifyResult = PubKeyCrypto.VerifyDetached(DataToSign, 0, DataToSign != null ? DataToSign.Length : 0, ID, 0, ID != null ? ID.Length : 0) == SBPublicKeyCrypto.TSBPublicKeyVerificationResult.pkvrSuccess;
			}
			finally
			{
			FreeAndNilObject(ref PubKeyCrypto);
			FreeAndNilObject(ref KeyMaterial);
			}

		}
		else if (SBBufferUtils.__Global.CompareContent(ID, SBSSHConstants.__Global.SSH_CONST_BUF_X509V3_SIGN_RSA))
		{
			Cert = new TElX509Certificate((SBBaseClasses.TSBComponentBase)null);
			try {
			// The certificate is read from the rest of the key blob after the type string. Its
			// public key algorithm must be RSA.
			Cert.LoadFromBuffer(V.KeyBlob, pos, len - pos);
			if (Cert.PublicKeyAlgorithm != CertAlgorithmRSA)
				dnh(ref V);
			
			ID = SBSSHUtils.__Global.ReadBuffer(Signature, 0, SigLen);
			if (!SBBufferUtils.__Global.CompareContent(ID, SBSSHConstants.__Global.SSH_CONST_BUF_X509V3_SIGN_RSA))
				dnh(ref V);
			
			// The signature's name must repeat the X.509 RSA type. Its blob starts at fixed offset
			// 19 and may not be longer than the certificate's modulus.
			ID = SBSSHUtils.__Global.ReadBuffer(Signature, 19, SigLen);
			Modulus = (Cert.KeyMaterial as SBPublicKeyCrypto.TElRSAKeyMaterial).PublicModulus;
			if ((ID != null ? ID.Length : 0) > (Modulus != null ? Modulus.Length : 0)) 
				dnh(ref V);
			DataToSign = ComputeSignatureHash(ref V,true);

			PubKeyCrypto = new SBPublicKeyCrypto.TElRSAPublicKeyCrypto(AlgorithmRSA,this.FCryptoProviderManager,null); 
			try {
			PubKeyCrypto.InputIsHash = true;
			(PubKeyCrypto as SBPublicKeyCrypto.TElRSAPublicKeyCrypto).UseAlgorithmPrefix = false;
			// Verification uses the certificate's key material directly, so only the crypto object
			// is freed here and the certificate is freed in the outer finally.
			PubKeyCrypto.KeyMaterial = Cert.KeyMaterial; 
			SigVerifyResult = PubKeyCrypto.VerifyDetached(DataToSign, 0,DataToSign != null ? DataToSign.Length : 0, ID, 0, ID != null ? ID.Length : 0) == SBPublicKeyCrypto.TSBPublicKeyVerificationResult.pkvrSuccess;
			}
			finally
			{
			FreeAndNilObject(ref PubKeyCrypto);
			}
			}
			finally
			{
			FreeAndNilObject(ref Cert);
			}

		}
		else if (SBBufferUtils.__Global.CompareContent(ID, SBSSHConstants.__Global.SSH_CONST_BUF_X509V3_SIGN_DSS))
		{
			Cert = new TElX509Certificate((SBBaseClasses.TSBComponentBase)null);
			try {
			// Same layout as the X.509 RSA branch, but the certificate must hold a DSA key. The
			// 40-byte blob at offset 19 is split into r and s as in the plain DSS branch.
			Cert.LoadFromBuffer(V.KeyBlob, pos, len - pos);
			if (Cert.PublicKeyAlgorithm != CertAlgorithmDSA)
				dnh(ref V);
			
			ID = SBSSHUtils.__Global.ReadBuffer(Signature, 0, SigLen);
			if (!SBBufferUtils.__Global.CompareContent(ID, SBSSHConstants.__Global.SSH_CONST_BUF_X509V3_SIGN_DSS))
				dnh(ref V);
			
			ID = SBSSHUtils.__Global.ReadBuffer(Signature, 19, SigLen);
			if ((ID != null ? ID.Length : 0) != 40)
				dnh(ref V);
			
			SBUtils.__Global.SetLength(ref DSSr, 20);
			SBUtils.__Global.SetLength(ref DSSs, 20);
			SBBufferUtils.__Global.SBMove(ID, 0, DSSr, 0, 20);
			SBBufferUtils.__Global.SBMove(ID, 20, DSSs, 0, 20);
			DataToSign = ComputeSignatureHash(ref V,false);

			PubKeyCrypto = new SBPublicKeyCrypto.TElDSAPublicKeyCrypto(AlgorithmDSA,this.FCryptoProviderManager,null); 
			try {
			i = 0;
			ElDSAAux.__Global.EncodeDSASignature(DSSr, DSSs, ref RawSignature, ref i);
			SBUtils.__Global.SetLength(ref RawSignature, i);
			ElDSAAux.__Global.EncodeDSASignature(DSSr, DSSs, ref RawSignature, ref i);
			SBUtils.__Global.SetLength(ref RawSignature, i);

			PubKeyCrypto.InputIsHash = true;
			PubKeyCrypto.KeyMaterial = Cert.KeyMaterial;  
			SigVerifyResult = PubKeyCrypto.VerifyDetached(DataToSign, 0, DataToSign != null ? DataToSign.Length : 0, RawSignature, 0, RawSignature != null ? RawSignature.Length : 0) == SBPublicKeyCrypto.TSBPublicKeyVerificationResult.pkvrSuccess;
			}
			finally
			{
			FreeAndNilObject(ref PubKeyCrypto);
			}
			}
			finally
			{
			FreeAndNilObject(ref Cert);
			}
		}
		else if (SBBufferUtils.__Global.CompareMem(ID, 0, SBSSHConstants.__Global.SSH_ECDSA_ID, 0, SBSSHConstants.__Global.SSH_ECDSA_ID != null ? SBSSHConstants.__Global.SSH_ECDSA_ID.Length : 0) || SBBufferUtils.__Global.CompareContent(ID, SBSSHConstants.__Global.SSH_SK_ECDSA_SHA2_NISTP256_ID))     
		{
			// A certificate-form ECDSA key type contains SSH_CERT_POSTFIX. DL marks that form, and
			// V1 marks the security-key NIST P-256 type.
			PostfixPos = SBStrUtils.__Global.MemPos((byte[])( SBSSHConstants.__Global.SSH_CERT_POSTFIX), 0, SBUtils.__Global.ConstLength(SBSSHConstants.__Global.SSH_CERT_POSTFIX), ID, 0, ID != null ? ID.Length : 0);
			DL = PostfixPos > 0;
			V1 = SBBufferUtils.__Global.CompareContent(ID, SBSSHConstants.__Global.SSH_SK_ECDSA_SHA2_NISTP256_ID);
			if (DL)
			{
				// For certificates, the curve name is taken from the type string itself: the part
				// before the postfix, with the ECDSA prefix cut off. If LoadPublicKeyFromWire
				// fails, Temp keeps the cloned key blob.
				Temp = SBBufferUtils.__Global.CloneArray(V.KeyBlob);
				TElSSHKey SSHKey = new TElSSHKey();
				try
				{
					if (SSHKey.LoadPublicKeyFromWire(Temp, Temp != null ? Temp.Length : 0))
					{
						// The public point is rebuilt in uncompressed form as the byte 4 followed
						// by X and Y.
						DSSq = SBBufferUtils.__Global.SBConcatArrays((byte)4, SSHKey.ECCQX, SSHKey.ECCQY);
						Temp = SBBufferUtils.__Global.CloneArray(ID, 0, PostfixPos);
						Temp = SBBufferUtils.__Global.CloneArray(Temp, SBSSHConstants.__Global.SSH_ECDSA_ID != null ? SBSSHConstants.__Global.SSH_ECDSA_ID.Length : 0);
					}
				}
				finally
				{
				FreeAndNilObject(ref SSHKey);
				}
			}
			else
			{
				// For plain keys, the first MPInt is the curve identifier and the second is the
				// public point.
				Temp = SBSSHUtils.__Global.ReadSSH2MPInt(V.KeyBlob, pos, len, ref Len);
				pos += (Temp != null ? Temp.Length : 0) + Len;
				DSSq = SBSSHUtils.__Global.ReadSSH2MPInt(V.KeyBlob, pos, len, ref Len);
			}

			// Matches Temp against entries 0 to 13 of SSH2CurveIdentifierStrings. curve_type stays
			// -1 when none match, and dng is called.
			curve_type = -1; 
			for (i = 0; i <= 13; i++)
			{
				if (SBBufferUtils.__Global.CompareContent(Temp, SBUtils.__Global.BytesOfString( SBSSHConstants.__Global.SSH2CurveIdentifierStrings[i])))
				{
					curve_type = i;
					break;
				}
			}
			if (curve_type == -1)
				dng(ref V);
			
			ID = SBSSHUtils.__Global.ReadBuffer(Signature, 0, SigLen); 
			if (!V1)
			{
				if (!SBBufferUtils.__Global.CompareMem(ID, 0, SBSSHConstants.__Global.SSH_ECDSA_ID, 0, SBSSHConstants.__Global.SSH_ECDSA_ID != null ? SBSSHConstants.__Global.SSH_ECDSA_ID.Length : 0))
					dnh(ref V);
				
				// The fixed offset of the r/s blob depends on whether the signature starts with
				// SSHKEY_PREFIX_ECDSA_CURVE25519: 25 if so, 23 otherwise.
				if (SBBufferUtils.__Global.ArrayStartsWith((byte[])( SBSSHConstants.__Global.SSHKEY_PREFIX_ECDSA_CURVE25519), Signature)) 
					Len = 25;
				else
					Len = 23;
			}
			else
			{
				// Security-key signatures must name exactly the SK type. The key blob's next field
				// after the point is read as Application, and the signature blob then starts at
				// the name length plus 4.
				if (!SBBufferUtils.__Global.CompareContent(ID, SBSSHConstants.__Global.SSH_SK_ECDSA_SHA2_NISTP256_ID))
					dnh(ref V);
				pos += (DSSq != null ? DSSq.Length : 0) + Len;
				Application = SBSSHUtils.__Global.ReadSSH2MPInt(V.KeyBlob, pos, len, ref Len);
				Len = (ID != null ? ID.Length : 0) + 4;
			}
			ID = SBSSHUtils.__Global.ReadBuffer(Signature, Len, SigLen); 
			// The blob holds r and s as length-prefixed buffers, so s starts at the length of r
			// plus 4.
			DSSr = SBSSHUtils.__Global.ReadBuffer(ID, 0, ID != null ? ID.Length : 0);
			DSSs = SBSSHUtils.__Global.ReadBuffer(ID, (DSSr != null ? DSSr.Length : 0) + 4, ID != null ? ID.Length : 0);
			if (V1)
			{
				// After the signature blob, a security-key signature may carry a flags byte and a
				// 4-byte counter. Both are read only if at least 5 bytes remain; otherwise both
				// are zero.
				Len += (ID != null ? ID.Length : 0) + 4;
				if ((SigLen - Len) >= 5)
				{
					Flags = Signature[Len];
					Len++;
					Counter = (int)SBSSHUtils.__Global.ReadLength(Signature, Len, SigLen);
				}
				else
				{
					Flags = 0;
					Counter = 0;
				}
			}
			// Curve indexes 1 and 8 select the SHA-384 variant, and 2, 9, 10 and 11 select
			// SHA-512. Every other index, including 0, uses SHA-256. For example, curve_type 8
			// gives the ECDSA-SHA384 crypto object with HashSHA384.
			switch (curve_type)
			{
				case 1:
				case 8:
					PubKeyCrypto = new SBPublicKeyCrypto.TElECDSAPublicKeyCrypto(AlgorithmECDSASHA384,this.FCryptoProviderManager,null); 
					HashAlg = HashSHA384;
					break;
				case 2:
				case 9:
				case 10:
				case 11:
					PubKeyCrypto = new SBPublicKeyCrypto.TElECDSAPublicKeyCrypto(AlgorithmECDSASHA512,this.FCryptoProviderManager,null); 
					HashAlg = HashSHA512;
					break;
				default:
					PubKeyCrypto = new SBPublicKeyCrypto.TElECDSAPublicKeyCrypto(AlgorithmECDSASHA256,this.FCryptoProviderManager,null); 
					HashAlg = HashSHA256;
					break;
			}
			DataToSign = ComputeSessionHash(ref V,HashAlg);
			// For security keys, the signed data is hash(Application) followed by the flags byte,
			// the big-endian counter, and the session hash. That data is not a bare digest, so
			// InputIsHash is false.
			if (V1)
			{
				Temp2 = SBHashFunction.TElHashFunction.Hash(HashAlg, Application, 0, Application != null ? Application.Length : 0);
				Temp2 = SBBufferUtils.__Global.SBConcatArrays(Temp2, (byte)Flags);
				Temp2 = SBBufferUtils.__Global.SBConcatArrays(Temp2, SBBufferUtils.__Global.GetByteArrayFromDWordBE((uint)Counter));
				Temp2 = SBBufferUtils.__Global.SBConcatArrays(Temp2, DataToSign);
				DataToSign = Temp2;

				PubKeyCrypto.InputIsHash = false;
			}
			else
				PubKeyCrypto.InputIsHash = true;

			// An exception while looking up or assigning the curve from
			// SSH2EllipticCurvesConversionTable is logged at debug level and passed to dnh instead
			// of propagating.
			KeyMaterial = new SBPublicKeyCrypto.TElECKeyMaterial(this.FCryptoProviderManager, null); 
			try {
			try
			{
				(KeyMaterial as SBPublicKeyCrypto.TElECKeyMaterial).Curve = SBSSHConstants.__Global.SSH2EllipticCurvesConversionTable[curve_type];
			}
			catch (Exception E)
			{
				if (((SBDumper.__Global.Dumper() != null) && !(SBDumper.__Global.Dumper().Level == SBDumper.TSBDumperDetailLevel.ddlNone)))
					SBDumper.__Global.Dumper().WriteException(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "SSHServer", "SBSSHServer", "TElSSHServer", "SSH2ValidateUserauthSignature", E);


				dnh(ref V);
			}

			(KeyMaterial as SBPublicKeyCrypto.TElECKeyMaterial).Q = DSSq; 
			// Same two-pass DER encoding of r and s as in the DSS branch.
			i = 0;
			ElDSAAux.__Global.EncodeDSASignature(DSSr, DSSs, ref RawSignature, ref i);
			SBUtils.__Global.SetLength(ref RawSignature, i);
			ElDSAAux.__Global.EncodeDSASignature(DSSr, DSSs, ref RawSignature, ref i);
			SBUtils.__Global.SetLength(ref RawSignature, i);

			PubKeyCrypto.KeyMaterial = KeyMaterial;
			SigVerifyResult = PubKeyCrypto.VerifyDetached(DataToSign, 0,DataToSign != null ? DataToSign.Length : 0, RawSignature, 0,RawSignature != null ? RawSignature.Length : 0) == SBPublicKeyCrypto.TSBPublicKeyVerificationResult.pkvrSuccess;
			}
			finally
			{
			FreeAndNilObject(ref PubKeyCrypto);
			FreeAndNilObject(ref KeyMaterial);
			}

		}
		else if (SBBufferUtils.__Global.CompareContent(ID, SBSSHConstants.__Global.SSH_ED25519_ID) || SBBufferUtils.__Global.CompareContent(ID, SBSSHConstants.__Global.SSH_ED448_ID) || SBBufferUtils.__Global.CompareContent(ID, SBSSHConstants.__Global.SSH_SK_SSH_ED25519_ID) || SBBufferUtils.__Global.CompareContent(ID, SBSSHConstants.__Global.SSH_ED25519_CERT_ID) || SBBufferUtils.__Global.CompareContent(ID, SBSSHConstants.__Global.SSH_ED25519_CERT01_ID) || SBBufferUtils.__Global.CompareContent(ID, SBSSHConstants.__Global.SSH_ED448_CERT_ID))
		{
			// curve_type is reused here: 12 selects the Ed25519 variant and 13 selects Ed448. Only
			// the SK Ed25519 type sets V1.
			if (SBBufferUtils.__Global.CompareContent(ID, SBSSHConstants.__Global.SSH_SK_SSH_ED25519_ID))
			{
				V1 = true;
				DL = false;
				curve_type = 12;
			}
			else
			{
				V1 = false;
				DL = SBBufferUtils.__Global.CompareContent(ID, SBSSHConstants.__Global.SSH_ED25519_CERT_ID) || SBBufferUtils.__Global.CompareContent(ID, SBSSHConstants.__Global.SSH_ED25519_CERT01_ID) || SBBufferUtils.__Global.CompareContent(ID, SBSSHConstants.__Global.SSH_ED448_CERT_ID);
				if (SBBufferUtils.__Global.CompareContent(ID, SBSSHConstants.__Global.SSH_ED25519_ID) || SBBufferUtils.__Global.CompareContent(ID, SBSSHConstants.__Global.SSH_ED25519_CERT_ID) || SBBufferUtils.__Global.CompareContent(ID, SBSSHConstants.__Global.SSH_ED25519_CERT01_ID))
					curve_type = 12;
				else
					curve_type = 13;
			}

			// For certificate types, the public share comes from TElSSHKey.EdPublic. Otherwise it
			// is the first field after the key type in the blob.
			if (DL)
			{
				TElSSHKey SSHKey = new TElSSHKey();
				try
				{
					if (SSHKey.LoadPublicKeyFromWire(V.KeyBlob, V.KeyBlob != null ? V.KeyBlob.Length : 0))
						DSSq = SSHKey.EdPublic;
				}
				finally
				{
				FreeAndNilObject(ref SSHKey);
				}

			}
			else
				DSSq = SBSSHUtils.__Global.ReadSSH2MPInt(V.KeyBlob, pos, len, ref Len);

			Temp = SBSSHUtils.__Global.ReadBuffer(Signature, 0, SigLen);
			if (!V1)
			{
				// Non-SK signatures must have a name that agrees with the key type over the
				// shorter of the two lengths. The raw signature sits at fixed offset 15 for
				// Ed25519 and 13 for Ed448.
				if (!SBBufferUtils.__Global.CompareMem(ID, 0, Temp, 0, (int)SBUtils.__Global.Min((long)(ID != null ? ID.Length : 0), (long)(Temp != null ? Temp.Length : 0))))
					dnh(ref V);
				
				if (curve_type == 12)
					Len = 15; 
				else
					Len = 13;

			}
			else
			{
				if (!SBBufferUtils.__Global.CompareContent(ID, Temp))
					dnh(ref V);
				// As in the SK ECDSA branch, Application follows the public key in the blob, and
				// the signature blob follows the name.
				pos += (DSSq != null ? DSSq.Length : 0) + Len;
				Application = SBSSHUtils.__Global.ReadSSH2MPInt(V.KeyBlob, pos, len, ref Len);
				Len = (ID != null ? ID.Length : 0) + 4;
			}

			ID = SBSSHUtils.__Global.ReadBuffer(Signature, Len, SigLen);

			if (V1)
			{
				Len += (ID != null ? ID.Length : 0) + 4;
				if ((SigLen - Len) >= 5)
				{
					Flags = Signature[Len];
					Len++;
					Counter = (int)SBSSHUtils.__Global.ReadLength(Signature, Len, SigLen);
				}
				else
				{
					Flags = 0;
					Counter = 0;
				}
			}
			// EdDSA is given the session data with RawDataAlgorithm instead of a hash identifier.
			DataToSign = ComputeSessionHash(ref V,RawDataAlgorithm);

			// For the SK form, the signed data is SHA-256(Application), then flags, then the
			// big-endian counter, then SHA-256 of the session data.
			if (V1)
			{
				Temp = SBHashFunction.TElHashFunction.Hash(HashSHA256, Application, 0, Application != null ? Application.Length : 0);
				Temp = SBBufferUtils.__Global.SBConcatArrays(Temp, (byte)Flags);
				Temp = SBBufferUtils.__Global.SBConcatArrays(Temp, SBBufferUtils.__Global.GetByteArrayFromDWordBE((uint)Counter));
				DataToSign = SBBufferUtils.__Global.SBConcatArrays(Temp, SBHashFunction.TElHashFunction.Hash(HashSHA256, DataToSign, 0, DataToSign != null ? DataToSign.Length : 0));
			}

			PubKeyCrypto = new SBPublicKeyCrypto.TElEdDSAPublicKeyCrypto(this.FCryptoProviderManager, null); 
			try {
			KeyMaterial = new SBPublicKeyCrypto.TElEdDSAKeyMaterial(this.FCryptoProviderManager, null); 
			try {
			if (curve_type == 12)
				(KeyMaterial as SBPublicKeyCrypto.TElEdDSAKeyMaterial).Variant = SBAlgorithmIdentifier.TSBEdDSAAlgorithmVariant.edvEd25519;
			else
				(KeyMaterial as SBPublicKeyCrypto.TElEdDSAKeyMaterial).Variant = SBAlgorithmIdentifier.TSBEdDSAAlgorithmVariant.edvEd448;
			(KeyMaterial as SBPublicKeyCrypto.TElEdDSAKeyMaterial).PublicShare = DSSq; 
			PubKeyCrypto.KeyMaterial = KeyMaterial;
			SigVerifyResult = PubKeyCrypto.VerifyDetached(DataToSign, 0,DataToSign != null ? DataToSign.Length : 0, ID, 0,ID != null ? ID.Length : 0) == SBPublicKeyCrypto.TSBPublicKeyVerificationResult.pkvrSuccess;
			}
			finally
			{
			FreeAndNilObject(ref KeyMaterial);
			}
			}
			finally
			{
			FreeAndNilObject(ref PubKeyCrypto);
			}

		}
		else if (SBBufferUtils.__Global.CompareMem(ID, 0, (byte[])SBSSHConstants.__Global.SSH_MLDSA_44_ID, 0, SBUtils.__Global.ConstLength(SBSSHConstants.__Global.SSH_MLDSA_44_ID)) || SBBufferUtils.__Global.CompareMem(ID, 0, (byte[])SBSSHConstants.__Global.SSH_MLDSA_65_ID, 0, SBUtils.__Global.ConstLength(SBSSHConstants.__Global.SSH_MLDSA_65_ID)) || SBBufferUtils.__Global.CompareMem(ID, 0, (byte[])SBSSHConstants.__Global.SSH_MLDSA_87_ID, 0, SBUtils.__Global.ConstLength(SBSSHConstants.__Global.SSH_MLDSA_87_ID)))
		{
			// The ML-DSA branch matches the key type by prefix against the three parameter-set
			// identifiers. The public share is the first blob field after the type.
			DSSq = SBSSHUtils.__Global.ReadSSH2MPInt(V.KeyBlob, pos, len, ref Len);

			Temp = SBSSHUtils.__Global.ReadBuffer(Signature, 0, SigLen);
			// The signature name must agree with the key type over the shorter length. The
			// signature bytes are read at fixed offset 16.
			if (!SBBufferUtils.__Global.CompareMem(ID, 0, Temp, 0, (int)SBUtils.__Global.Min((long)(ID != null ? ID.Length : 0), (long)(Temp != null ? Temp.Length : 0))))
				dnh(ref V);
			Len = 16; 
			Temp = SBSSHUtils.__Global.ReadBuffer(Signature, Len, SigLen);

			DataToSign = ComputeSessionHash(ref V,RawDataAlgorithm);

			PubKeyCrypto = new SBPublicKeyCrypto.TElMLDSAPublicKeyCrypto(this.FCryptoProviderManager, null); 
			try {
			KeyMaterial = new SBPublicKeyCrypto.TElMLDSAKeyMaterial(this.FCryptoProviderManager, null); 
			try {
			(KeyMaterial as SBPublicKeyCrypto.TElMLDSAKeyMaterial).PublicShare = DSSq; 
			PubKeyCrypto.KeyMaterial = KeyMaterial;
			SigVerifyResult = PubKeyCrypto.VerifyDetached(DataToSign, 0,DataToSign != null ? DataToSign.Length : 0, Temp, 0,Temp != null ? Temp.Length : 0) == SBPublicKeyCrypto.TSBPublicKeyVerificationResult.pkvrSuccess;
			}
			finally
			{
			FreeAndNilObject(ref KeyMaterial);
			}
			}
			finally
			{
			FreeAndNilObject(ref PubKeyCrypto);
			}

		}
		else if (SBBufferUtils.__Global.CompareMem(ID, 0, SBSSHConstants.__Global.SSH_X509V3_ECDSA_SHA2_ID, 0, SBSSHConstants.__Global.SSH_X509V3_ECDSA_SHA2_ID != null ? SBSSHConstants.__Global.SSH_X509V3_ECDSA_SHA2_ID.Length : 0))
		{
			// The curve name is the remainder of the key type after the X.509 ECDSA prefix, and it
			// is looked up in the same 14-entry table as the ECDSA branch.
			Temp = SBStrUtils.__Global.SBCopy(ID, SBSSHConstants.__Global.SSH_X509V3_ECDSA_SHA2_ID != null ? SBSSHConstants.__Global.SSH_X509V3_ECDSA_SHA2_ID.Length : 0,
				(ID != null ? ID.Length : 0) - (SBSSHConstants.__Global.SSH_X509V3_ECDSA_SHA2_ID != null ? SBSSHConstants.__Global.SSH_X509V3_ECDSA_SHA2_ID.Length : 0));
			curve_type = -1;
			for (i = 0; i <= 13; i++)
			{
				if (SBBufferUtils.__Global.CompareContent(Temp, SBUtils.__Global.BytesOfString( SBSSHConstants.__Global.SSH2CurveIdentifierStrings[i])))
				{
					curve_type = i;
					break;
				}
			}
			if (curve_type == -1)
				dng(ref V);
			// This branch and the X.509 branches below take the key from FPeerCert, not from the
			// blob, so a missing peer certificate goes to dnh first.
			if (FPeerCert == null)
				dnh(ref V);
			if (!ECDSACheckAlgorithm(FPeerCert.PublicKeyAlgorithm))
				dnh(ref V);  
			ID = SBSSHUtils.__Global.ReadBuffer(Signature, 0, SigLen);
			if (!SBBufferUtils.__Global.CompareMem(ID, 0, SBSSHConstants.__Global.SSH_ECDSA_ID, 0, SBSSHConstants.__Global.SSH_ECDSA_ID != null ? SBSSHConstants.__Global.SSH_ECDSA_ID.Length : 0))
				dnh(ref V);
			if (SBBufferUtils.__Global.ArrayStartsWith((byte[])( SBSSHConstants.__Global.SSHKEY_PREFIX_ECDSA_CURVE25519), Signature)) 
				Len = 25;
			else
				Len = 23;
			ID = SBSSHUtils.__Global.ReadBuffer(Signature, Len, SigLen);
			DSSr = SBSSHUtils.__Global.ReadBuffer(ID, 0, ID != null ? ID.Length : 0);
			DSSs = SBSSHUtils.__Global.ReadBuffer(ID, (DSSr != null ? DSSr.Length : 0) + 4, ID != null ? ID.Length : 0);

			// The curve-to-hash mapping matches the plain ECDSA branch, but here the session hash
			// is computed inside each case.
			switch (curve_type)
			{
				case 1:
				case 8:
					PubKeyCrypto = new SBPublicKeyCrypto.TElECDSAPublicKeyCrypto(AlgorithmECDSASHA384,this.FCryptoProviderManager,null); 
					DataToSign = ComputeSessionHash(ref V,HashSHA384);
					break;
				case 2:
				case 9:
				case 10:
				case 11:
					PubKeyCrypto = new SBPublicKeyCrypto.TElECDSAPublicKeyCrypto(AlgorithmECDSASHA512,this.FCryptoProviderManager,null); 
					DataToSign = ComputeSessionHash(ref V,HashSHA512);
					break;
				default:
					PubKeyCrypto = new SBPublicKeyCrypto.TElECDSAPublicKeyCrypto(AlgorithmECDSASHA256,this.FCryptoProviderManager,null); 
					DataToSign = ComputeSessionHash(ref V,HashSHA256);
					break;
			}
			try {
			i = 0;
			ElDSAAux.__Global.EncodeDSASignature(DSSr, DSSs, ref RawSignature, ref i);
			SBUtils.__Global.SetLength(ref RawSignature, i);
			ElDSAAux.__Global.EncodeDSASignature(DSSr, DSSs, ref RawSignature, ref i);
			SBUtils.__Global.SetLength(ref RawSignature, i);

			PubKeyCrypto.InputIsHash = true;
			PubKeyCrypto.KeyMaterial = FPeerCert.KeyMaterial; 
			SigVerifyResult = PubKeyCrypto.VerifyDetached(DataToSign, 0,DataToSign != null ? DataToSign.Length : 0, RawSignature, 0,RawSignature != null ? RawSignature.Length : 0) == SBPublicKeyCrypto.TSBPublicKeyVerificationResult.pkvrSuccess;
			}
			finally
			{
			FreeAndNilObject(ref PubKeyCrypto);
			}
		}
		else if (SBBufferUtils.__Global.CompareMem(ID, 0, SBSSHConstants.__Global.SSH_X509V3_SSH_RSA_ID, 0, SBSSHConstants.__Global.SSH_X509V3_SSH_RSA_ID != null ? SBSSHConstants.__Global.SSH_X509V3_SSH_RSA_ID.Length : 0))
		{
			// The signature must name plain RSA, and its blob, read after the name and its 4-byte
			// length, may not be longer than the certificate's modulus.
			if (FPeerCert == null)
				dnh(ref V);
			if (FPeerCert.PublicKeyAlgorithm != CertAlgorithmRSA)
				dnh(ref V);  
			ID = SBSSHUtils.__Global.ReadBuffer(Signature, 0, SigLen);
			if (!SBBufferUtils.__Global.CompareContent(ID, (byte[])( SBSSHConstants.__Global.SSH_RSA_ID)))
				dnh(ref V);
			ID = SBSSHUtils.__Global.ReadBuffer(Signature, (ID != null ? ID.Length : 0) + 4, SigLen);
			Modulus = (FPeerCert.KeyMaterial as SBPublicKeyCrypto.TElRSAKeyMaterial).PublicModulus;
			if ((ID != null ? ID.Length : 0) > (Modulus != null ? Modulus.Length : 0))
				dnh(ref V);
			DataToSign = ComputeSignatureHash(ref V,true);
			PubKeyCrypto = new SBPublicKeyCrypto.TElRSAPublicKeyCrypto(AlgorithmRSA,this.FCryptoProviderManager,null); 
			try {
			PubKeyCrypto.InputIsHash = true;
			(PubKeyCrypto as SBPublicKeyCrypto.TElRSAPublicKeyCrypto).UseAlgorithmPrefix = false;
			PubKeyCrypto.KeyMaterial = FPeerCert.KeyMaterial;
			SigVerifyResult = PubKeyCrypto.VerifyDetached(DataToSign, 0,DataToSign != null ? DataToSign.Length : 0, ID, 0,ID != null ? ID.Length : 0) == SBPublicKeyCrypto.TSBPublicKeyVerificationResult.pkvrSuccess;
			}
			finally
			{
			FreeAndNilObject(ref PubKeyCrypto);
			}

		}
		else if (SBBufferUtils.__Global.CompareMem(ID, 0, SBSSHConstants.__Global.SSH_X509V3_SSH_DSS_ID, 0, SBSSHConstants.__Global.SSH_X509V3_SSH_DSS_ID != null ? SBSSHConstants.__Global.SSH_X509V3_SSH_DSS_ID.Length : 0))
		{		
			// The checks mirror the X.509 RSA variant, but the signature length is bounded by the
			// DSA P parameter of the peer certificate. The first 40 bytes of the blob then supply
			// r and s.
			if (FPeerCert == null)
				dnh(ref V);
			if (FPeerCert.PublicKeyAlgorithm != CertAlgorithmDSA)
				dnh(ref V);  
			ID = SBSSHUtils.__Global.ReadBuffer(Signature, 0, SigLen);
			if (!SBBufferUtils.__Global.CompareContent(ID, (byte[])( SBSSHConstants.__Global.SSH_DSS_ID)))
				dnh(ref V);
			ID = SBSSHUtils.__Global.ReadBuffer(Signature, (ID != null ? ID.Length : 0) + 4, SigLen);
			Modulus = (FPeerCert.KeyMaterial as SBPublicKeyCrypto.TElDSAKeyMaterial).P;
			if ((ID != null ? ID.Length : 0) > (Modulus != null ? Modulus.Length : 0))
				dnh(ref V);
			DataToSign = ComputeSignatureHash(ref V,true);
			SBUtils.__Global.SetLength(ref DSSr, 20);
			SBUtils.__Global.SetLength(ref DSSs, 20);
			SBBufferUtils.__Global.SBMove(ID, 0, DSSr, 0, 20);
			SBBufferUtils.__Global.SBMove(ID, 20, DSSs, 0, 20);
			DataToSign = ComputeSignatureHash(ref V,false);
			PubKeyCrypto = new SBPublicKeyCrypto.TElDSAPublicKeyCrypto(AlgorithmDSA,this.FCryptoProviderManager,null); 
			try {
			i = 0;
			ElDSAAux.__Global.EncodeDSASignature(DSSr, DSSs, ref RawSignature, ref i);
			SBUtils.__Global.SetLength(ref RawSignature, i);
			ElDSAAux.__Global.EncodeDSASignature(DSSr, DSSs, ref RawSignature, ref i);
			SBUtils.__Global.SetLength(ref RawSignature, i);

			PubKeyCrypto.InputIsHash = true;
			PubKeyCrypto.KeyMaterial = FPeerCert.KeyMaterial;  
			SigVerifyResult = PubKeyCrypto.VerifyDetached(DataToSign, 0,DataToSign != null ? DataToSign.Length : 0, RawSignature, 0,RawSignature != null ? RawSignature.Length : 0) == SBPublicKeyCrypto.TSBPublicKeyVerificationResult.pkvrSuccess;
			}
			finally
			{
			FreeAndNilObject(ref PubKeyCrypto);
			}
		}
		else if (SBBufferUtils.__Global.CompareMem(ID, 0, SBSSHConstants.__Global.SSH_X509V3_RSA2048_SHA2_ID, 0, SBSSHConstants.__Global.SSH_X509V3_RSA2048_SHA2_ID != null ? SBSSHConstants.__Global.SSH_X509V3_RSA2048_SHA2_ID.Length : 0))
		{
			// The certificate must hold an RSA key with a modulus of at least 256 bytes, and the
			// signature must name SSH_RSA2048_ID.
			if (FPeerCert == null)
				dnh(ref V);
			if (FPeerCert.PublicKeyAlgorithm != CertAlgorithmRSA)
				dnh(ref V);
			Modulus = (FPeerCert.KeyMaterial as SBPublicKeyCrypto.TElRSAKeyMaterial).PublicModulus;
			if ((Modulus != null ? Modulus.Length : 0) < 256)
				dnh(ref V);  
			ID = SBSSHUtils.__Global.ReadBuffer(Signature, 0, SigLen);
			if (!SBBufferUtils.__Global.CompareContent(ID, (byte[])( SBSSHConstants.__Global.SSH_RSA2048_ID)))
				dnh(ref V);
			ID = SBSSHUtils.__Global.ReadBuffer(Signature, (ID != null ? ID.Length : 0) + 4, SigLen);
			Modulus = (FPeerCert.KeyMaterial as SBPublicKeyCrypto.TElRSAKeyMaterial).PublicModulus;
			if ((ID != null ? ID.Length : 0) < (Modulus != null ? Modulus.Length : 0))
				dnh(ref V);
			// The SHA-256 signature hash is verified through the RSASHA256 crypto object, with the
			// algorithm prefix turned off.
			DataToSign = ComputeSignatureHash(ref V,HashSHA256,false);
			PubKeyCrypto = new SBPublicKeyCrypto.TElRSAPublicKeyCrypto(AlgorithmRSASHA256,this.FCryptoProviderManager,null); 
			try {
			PubKeyCrypto.InputIsHash = true;
			(PubKeyCrypto as SBPublicKeyCrypto.TElRSAPublicKeyCrypto).UseAlgorithmPrefix = false;
			PubKeyCrypto.KeyMaterial = FPeerCert.KeyMaterial;
			SigVerifyResult = PubKeyCrypto.VerifyDetached(DataToSign, 0,DataToSign != null ? DataToSign.Length : 0, ID, 0,ID != null ? ID.Length : 0) == SBPublicKeyCrypto.TSBPublicKeyVerificationResult.pkvrSuccess;
			}
			finally
			{
			FreeAndNilObject(ref PubKeyCrypto);
			}
		}
		else
		{
			// A key type that matches no branch and was not claimed by a handler ends here.
			throw new SBSSHCommon.EElSSHError( "Unsupported public key algorithm");
		}
		}
		finally
		{
		  // Releases the working buffers and the context's Src buffer whether verification
		  // succeeded, failed or threw. Temp2, Application and Modulus are not among them.
		  SBUtils.__Global.ReleaseArray(ref ID);
		  SBUtils.__Global.ReleaseArray(ref V.Src);
		  SBUtils.__Global.ReleaseArray(ref DSSp);
		  SBUtils.__Global.ReleaseArray(ref DSSq);
		  SBUtils.__Global.ReleaseArray(ref DSSg);
		  SBUtils.__Global.ReleaseArray(ref DSSy);
		  SBUtils.__Global.ReleaseArray(ref DSSr);
		  SBUtils.__Global.ReleaseArray(ref DSSs);
		  SBUtils.__Global.ReleaseArray(ref DataToSign);
		  SBUtils.__Global.ReleaseArray(ref RawSignature);
		  SBUtils.__Global.ReleaseArray(ref Temp);
		}
		}
		catch (Exception E)
		{
		// DefaultExceptionHandler decides per exception: true rethrows it to the caller, false
		// turns it into a false result.
		if (SBBaseClasses.__Global.DefaultExceptionHandler(E, this.InternalObjectID))
			throw;

		SigVerifyResult = false;
		}
		  // On any path that did not throw, the result is the last value stored in
		  // SigVerifyResult, which starts as false.
		  return SigVerifyResult;
	}
}

}
