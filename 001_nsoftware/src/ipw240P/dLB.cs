/*
 * Elliptic-curve signing, verification and key agreement, all built on one shared dLH object held
 * in keyParameters. Signing and verifying branch on keyParameters.gj(). One path runs ECDSA with
 * MJe big-number arithmetic and dzd point multiplication. The other runs Ed25519 or Ed448, hashing
 * with SHA-512 or an MMH instance and doing point work through dzM. Key derivation goes through
 * DeriveKey or DeriveKeyConcat, which both get a raw shared secret from the static k and then
 * apply TlsPrf, a counter-based concatenation KDF or dgc.q. Key material must be loaded with c, or
 * generated by J, before signing or deriving, and i decides how ECDSA signatures are encoded.
 */
using System;
using System.Security.Cryptography;

namespace ipw240P {
	/// <summary>
	/// Every public operation reads the single keyParameters field, so a call to c, or a
	/// regeneration inside J, changes what later signatures, verifications and derivations use.
	/// </summary>
	internal sealed class dLB : AsymmetricAlgorithm {
		/// <summary>
		/// Starts empty. o writes its U, J replaces the whole object with dLH.Lf(U) when m() is
		/// false, and c copies new values into the existing object.
		/// </summary>
		private dLH keyParameters = new dLH();

		// Miscellaneous fields
		private int signatureFormat = 0;
		/// <summary>
		/// Passed to n() both in c and in ValidateKey; no member of this class assigns it, so both
		/// calls receive false.
		/// </summary>
		private bool fullValidation = false;
		/// <summary>
		/// When true, the hash is reduced modulo the order instead of having its excess bits
		/// dropped. SignEcdsa does this only together with signatureFormat 1, and VerifyEcdsa only
		/// for signatures that dgc.z does not recognise.
		/// </summary>
		private bool reduceHash = false;
		private int useKeyDerivationFunction = 0;
		private int keyExchangeParams = 0;
		private int fieldSize = 256;
		private int randomBits = 0;
		private PaddingMode padding = PaddingMode.PKCS7;
		private int mode = 0;
		private bool exportRsaStyle = false;
		private bool exportMsStyle = true;
		private bool zeroPrefix = false;
		private bool inhibitOid = false;

		/// <summary>
		/// Shared zero-length array: w and V pass it as the EdDSA context, and ConcatKdf uses it in
		/// place of a null otherInfo.
		/// </summary>
		private static byte[] emptyByteArray = new byte[0];

		// Constructor
		public dLB() {}

		/// <summary>
		/// Read only by SignEcdsa. A value of 0 emits r and s padded and concatenated, any other
		/// value hands them to dgc.LR, and 1 also enables hash reduction when reduceHash is true.
		/// No range check is made.
		/// </summary>
		public void i(int format) { // SetSignatureFormat
			signatureFormat = format;
		}

		/// <summary>
		/// Writes U on the current keyParameters object. J passes that same U to dLH.Lf when it has
		/// to create parameters, so o must run before that J call to affect generation.
		/// </summary>
		public void o(int size) { //set_FieldSize
			keyParameters.U = size;
		}

		public override void FromXmlString(string xmlString) {}

		public override string ToXmlString(bool includePrivateParameters) {return "";}

		/// <summary>
		/// Returns the live field rather than a copy, so changes a caller makes to the result alter
		/// the key used by every later operation; J instead hands out a separate object.
		/// </summary>
		public dLH h() //get_Parameters
		{
			return keyParameters;
		}

		/// <summary>
		/// Generates parameters lazily: when keyParameters.m() is false, the field is replaced by
		/// dLH.Lf with the stored U. Only then is a fresh dLH filled from it by b, with the flag
		/// deciding whether private parts are copied.
		/// </summary>
		public dLH J(bool includePrivateParameters) //RetrieveKeyParameters
		{
			if (!keyParameters.m()) {
				keyParameters = dLH.Lf(keyParameters.U);
			}
			dLH result = new dLH();
			result.b(keyParameters, includePrivateParameters);
			return result;
		}

		/// <summary>
		/// The incoming object is checked with n(fullValidation) first, so a rejected import throws
		/// and leaves the current key untouched. On success, b copies into the existing object
		/// including private parts, and references obtained earlier from h see the new values.
		/// </summary>
		public void c(dLH parameters) {//ImportKeyParameters
			if (!parameters.n(fullValidation))
				throw new CryptographicException("Specified ECC parameters are invalid.");
			keyParameters.b(parameters, true);
		}

		public byte[] w(byte[] hash) {//SignHash
			if (keyParameters.gj()) { // IsEd
				byte[] edSignature;
				edSignature = V(hash, true, emptyByteArray);
				return edSignature;
			}
			else {
				if (hash == null)
					throw new ArgumentNullException("rgbHash");
				if (keyParameters.I == null || keyParameters.l == null)
					throw new CryptographicException("Specified ECC parameters are invalid.");
				if (keyParameters.uqe == null)
					throw new CryptographicException("Cannot sign without a private key.");
				byte[] signature;
				signature = SignEcdsa(hash);
				return signature;
			}
		}

		/// <summary>
		/// Mirrors w. The gj() branch verifies through NB as a prehashed message with an empty
		/// context. The ECDSA branch throws on a null hash, null signature or missing coordinates,
		/// and otherwise returns the result of VerifyEcdsa.
		/// </summary>
		public bool V(byte[] hash, byte[] signature) {//VerifyHash 
			if (keyParameters.gj()) { // IsEd
				bool edValid;
				edValid = NB(hash, signature, true, emptyByteArray);
				return edValid;
			}
			else {
				if (hash == null)
					throw new ArgumentNullException("rgbHash");
				if (signature == null)
					throw new ArgumentNullException("rgbSignature");
				if (keyParameters.I == null || keyParameters.l == null)
					throw new CryptographicException("Specified ECC parameters are invalid.");
				bool valid;
				valid = VerifyEcdsa(hash, signature);
				return valid;
			}
		}

		public byte[] V(dLH publicKey, int kdfType, byte[] label, byte[] seed, byte[] extra) {//DeriveKeyMaterial
			return DeriveKey(publicKey, kdfType, label, seed, extra);
		}

		/// <summary>
		/// A null or empty hash name defaults to SHA256; any other name is resolved later by dgc.k
		/// inside DeriveKeyConcat.
		/// </summary>
		public byte[] b(dLH publicKey, string hashName, byte[] algorithmId, byte[] partyUInfo, byte[] partyVInfo, byte[] suppPubInfo, byte[] suppPrivInfo) { //ECDeriveBytesHelper
			if (hashName == null || hashName.Length == 0)
				hashName = "SHA256";
			return DeriveKeyConcat(publicKey, hashName, algorithmId, partyUInfo, partyVInfo, suppPubInfo, suppPrivInfo);
		}

		public override string SignatureAlgorithm {
			get {
				return "ECDsa";
			}
		}

		public override string KeyExchangeAlgorithm {
			get {
				return null;
			}
		}

		// Finalize destructor
		~dLB() {}

		protected override void Dispose(bool disposing) {
		}

		// Helpers
		private void ValidateKey() {
			// Runs before every ECDSA signature, ECDSA verification and key derivation in this
			// class. The curve object from s() must exist and pass CM(), then the whole key must
			// pass n(fullValidation); each failure throws with its own message.
			if (keyParameters.s() == null || !keyParameters.s().CM()) // Curve && Curve.IsValid()
				throw new CryptographicException("Invalid curve parameters");

			if (!keyParameters.n(fullValidation)) {// IsValid()
				throw new CryptographicException("The key is invalid");
			}
		}

		/// <summary>
		/// Prefix hashed before the context length and context in the Ed25519 context sign and
		/// verify paths. It and hex_URI_ph differ only in their last byte, which keeps hashes from
		/// the two modes apart.
		/// </summary>
		private static byte[] hex_URI = {0x53,0x69,0x67,0x45,0x64,0x32,0x35,0x35,0x31,0x39,0x20,0x6e,0x6f,0x20,0x45,0x64,0x32,0x35,0x35,0x31,0x39,0x20,0x63,0x6f,0x6c,0x6c,
0x69,0x73,0x69,0x6f,0x6e,0x73,0x00}; // "SigEd25519 no Ed25519 collisions" 0
		private static byte[] hex_URI_ph = {0x53,0x69,0x67,0x45,0x64,0x32,0x35,0x35,0x31,0x39,0x20,0x6e,0x6f,0x20,0x45,0x64,0x32,0x35,0x35,0x31,0x39,0x20,0x63,0x6f,0x6c,0x6c,
0x69,0x73,0x69,0x6f,0x6e,0x73,0x01}; // "SigEd25519 no Ed25519 collisions" 1
		/// <summary>
		/// Ed448 counterparts: hex_URI_448 is used by Ed448Sign and Ed448Verify, hex_URI_448_ph by
		/// the prehash variants, and again they differ only in the last byte.
		/// </summary>
		private static byte[] hex_URI_448 = {0x53,0x69,0x67,0x45,0x64,0x34,0x34,0x38,0x00}; //"SigEd448" 0
		private static byte[] hex_URI_448_ph = {0x53,0x69,0x67,0x45,0x64,0x34,0x34,0x38,0x01}; //"SigEd448" 1
		private static byte[] hex_exportKey = {0x74,0x3A,0x13,0x1F,0x3B,0x7B,0x02,0x60}; //"derivepk"
		private static byte[] hex_sign = {0x73,0x69,0x67,0x6e,0x6f,0x6e,0x63,0x65}; //"signonce"

		/// <summary>
		/// Produces an ECDSA signature over the given hash with the private scalar uqe. It checks
		/// the material and the key, converts the curve constants and fits the hash to the order
		/// size. It then draws nonces until r is nonzero, derives s, and encodes r and s according
		/// to signatureFormat.
		/// </summary>
		private byte[] SignEcdsa(byte[] hash) { // Sign
			dzJ curve = keyParameters.s(); // Curve
			byte[] orderBytes = curve.Q;
			byte[] primeBytes = curve.j;
			byte[] privateKeyBytes = keyParameters.uqe; // D
			byte[] aBytes = curve.N;
			byte[] bBytes = curve.y;
			byte[] gxBytes = curve.p;
			byte[] gyBytes = curve.E;
			int fieldType = curve.uri; // FieldType
			int curveType = curve.urj; // CurveType
			// Every curve constant and the private scalar must be present and non-empty. The
			// public coordinates are not read here, since w has already required them.
			if (orderBytes == null || orderBytes.Length == 0 || primeBytes == null || primeBytes.Length == 0 || privateKeyBytes == null || privateKeyBytes.Length == 0 || aBytes == null || aBytes.Length == 0 || bBytes == null || bBytes.Length == 0 || gxBytes == null || gxBytes.Length == 0 || gyBytes == null || gyBytes.Length == 0)
				throw new CryptographicException("Bad key material.");

			ValidateKey();

			MJe hashValue = new MJe();
			MJe baseX = new MJe();
			MJe baseY = new MJe();
			MJe curveA = new MJe();
			MJe curveB = new MJe();
			MJe order = new MJe();
			MJe prime = new MJe();
			MJe privateKey = new MJe();
			MJe sigR = new MJe();
			MJe sigS = new MJe();
			MJe pointX = new MJe();
			MJe pointY = new MJe();
			MJe nonce = new MJe();
			MJe nonceInverse = new MJe();
			MJe temp = new MJe();
			// Prime and order are read straight from bytes with MJe.g, while the base point and
			// coefficients a and b go through dzJ.b together with the prime; VerifyEcdsa uses the
			// same split.
			MJe.g(primeBytes, 0, primeBytes.Length, prime);
			MJe.g(orderBytes, 0, orderBytes.Length, order);
			dzJ.b(gxBytes, prime, ref baseX);
			dzJ.b(gyBytes, prime, ref baseY);
			dzJ.b(aBytes, prime, ref curveA);
			dzJ.b(bBytes, prime, ref curveB);
			// Example: a 256-bit order gives (256 + 7) >> 3 = 32 bytes, and a 521-bit order gives
			// 66. This length sizes the nonce and pads r and s.
			int orderLength = (MJe.A(order) + 7) >> 3; // byte length of the curve order
			MJe.g(hash, 0, hash.Length, hashValue);
			MJe.g(privateKeyBytes, 0, privateKeyBytes.Length, privateKey);

			// Reduction applies only when signatureFormat is 1 and reduceHash is true; a hash not
			// below the order is then replaced by its remainder. Every other combination takes the
			// truncation branch.
			if (signatureFormat == 1 && reduceHash) {
				if (MJe.o(hashValue, order)) {  // if h>=q, so not already reduced mod q.
					MJe.q(hashValue, order, ref temp);
					MJe.z(ref hashValue, temp);
				}
			}
			else {
				// "If the output of the hash function is larger than the bit length of q (i.e. bits(q)), truncate the hash to bits(q) rightmost bits." for ECDSA
				int excessBits = (hash.Length << 3) - MJe.A(order);
				// Example: a 64-byte hash with a 256-bit order gives excessBits = 512 - 256 = 256,
				// which is handed to MJe.V. A 32-byte hash with the same order gives 0, and the
				// value is used as is.
				if (excessBits > 0) {
					MJe.V(hashValue, excessBits);
				}
			}

			// Each pass fills nonce with (orderLength + 3) >> 2 words, e.g. 8 for a 32-byte order
			// or 17 for 66 bytes, then takes it modulo the order. A zero remainder is not copied
			// in; nonce is rebuilt by MJe.V from it and 1 instead. The loop repeats only if r, x
			// mod order, comes out zero.
			do {
				MJe.g(nonce, orderLength + 3 >> 2);
				MJe.q(nonce, order, ref temp);
				if (MJe.w(temp))
					MJe.V(temp, 1u, nonce);
				else
					MJe.z(ref nonce, temp);

				// point multiplication of the base point by the nonce
				if (curveType == 24577) {
					// curveType 24577 multiplies through dzd.V using only coefficient a, and 24578
					// through dzd.E using a and b. Any other value throws on the first pass.
					dzd.V(baseX, baseY, prime, curveA, nonce, fieldType, ref pointX, ref pointY);
				}
				else if (curveType == 24578) {
					dzd.E(baseX, baseY, curveA, curveB, prime, nonce, fieldType, ref pointX, ref pointY);
				}
				else {
					throw new CryptographicException("Unsupported field");
				}
				//r = x % n
				MJe.q(pointX, order, ref sigR);
			} while (MJe.w(sigR));

			// These five calls form s = (privateKey * r + hash) * nonce^-1 mod order, with the
			// nonce inverse taken from MJe.Y. pointX and pointY are reused as scratch, since the
			// point itself is no longer needed.
			MJe.Y(nonce, order, ref temp, ref nonceInverse);
			MJe.o(privateKey, sigR, ref pointY);
			MJe.s(pointY, hashValue, pointX);
			MJe.o(pointX, nonceInverse, ref pointY);
			MJe.q(pointY, order, ref sigS);

			// dzd.t pads each value to orderLength bytes, so format 0 yields a fixed-size r
			// followed by s, e.g. 64 bytes for a 256-bit order.
			byte[] rBytes = dzd.t(sigR, orderLength);
			byte[] sBytes = dzd.t(sigS, orderLength);
			byte[] signature;
			if (signatureFormat == 0) {
				signature = new byte[rBytes.Length + sBytes.Length];
				Array.Copy(rBytes, 0, signature, 0, rBytes.Length);
				Array.Copy(sBytes, 0, signature, rBytes.Length, sBytes.Length);
			}
			else {
				// Any nonzero format passes r and s to dgc.LR for encoding; VerifyEcdsa first
				// tries dgc.z to read such a value back.
				signature = dgc.LR(rBytes, sBytes);
			}
			return signature;
		}

		private bool VerifyEcdsa(byte[] hash, byte[] signature) { // Verify
			dzJ curve = keyParameters.s(); //Curve
			ValidateKey();

			dgd parts = new dgd();
			bool isEncoded = dgc.z(signature, parts);
			if (!isEncoded) {
				// When dgc.z does not recognise the bytes, they are taken as raw r then s. 64
				// bytes split 32/32, while an odd 65 bytes split into 32 and 33, so the second
				// part gets the extra byte.
				int half = signature.Length >> 1; //divide by 2
				int rest = signature.Length - half;
				// rest is zero only for an empty signature, which is rejected without an
				// exception.
				if (rest <= 0)
					return false;

				parts.f = new byte[half];
				parts.g = new byte[rest];
				Array.Copy(signature, 0, parts.f, 0, half);
				Array.Copy(signature, half, parts.g, 0, rest);
			}

			// Unlike signing, the public coordinates are required here, and the private scalar is
			// not read.
			byte[] orderBytes = curve.Q;
			byte[] primeBytes = curve.j;
			byte[] aBytes = curve.N;
			byte[] bBytes = curve.y;
			byte[] gxBytes = curve.p;
			byte[] gyBytes = curve.E;
			byte[] qxBytes = keyParameters.I; // Q_X
			byte[] qyBytes = keyParameters.l; // Q_Y
			int fieldType = curve.uri; // FieldType
			int curveType = curve.urj; // CurveType
			if (orderBytes == null || orderBytes.Length == 0 || primeBytes == null || primeBytes.Length == 0 || aBytes == null || aBytes.Length == 0 || bBytes == null || bBytes.Length == 0 || gxBytes == null || gxBytes.Length == 0 || gyBytes == null || gyBytes.Length == 0 || qxBytes == null || qxBytes.Length == 0 || qyBytes == null || qyBytes.Length == 0)
				throw new CryptographicException("Bad key material.");

			MJe hashValue = new MJe();
			MJe baseX = new MJe();
			MJe baseY = new MJe();
			MJe curveA = new MJe();
			MJe curveB = new MJe();
			MJe order = new MJe();
			MJe prime = new MJe();
			MJe publicX = new MJe();
			MJe publicY = new MJe();
			MJe sigR = new MJe();
			MJe sigS = new MJe();
			MJe sInverse = new MJe();
			MJe point1X = new MJe();
			MJe point1Y = new MJe();
			MJe point2X = new MJe();
			MJe point2Y = new MJe();
			MJe u1 = new MJe();
			MJe u2 = new MJe();
			MJe temp = new MJe();

			MJe.g(primeBytes, 0, primeBytes.Length, prime);
			MJe.g(orderBytes, 0, orderBytes.Length, order);
			dzJ.b(gxBytes, prime, ref baseX);
			dzJ.b(gyBytes, prime, ref baseY);
			dzJ.b(aBytes, prime, ref curveA);
			dzJ.b(bBytes, prime, ref curveB);
			int fieldLength = MJe.A(prime) + 7 >> 3;
			// A coordinate longer than the prime's byte length, e.g. 33 bytes against a 256-bit
			// prime of 32 bytes, rejects the signature with false before any conversion.
			if (qxBytes.Length > fieldLength || qyBytes.Length > fieldLength)
				return false;
			dzJ.b(qxBytes, prime, ref publicX);
			dzJ.b(qyBytes, prime, ref publicY);
			MJe.g(hash, 0, hash.Length, hashValue);
			MJe.g(parts.f, 0, parts.f.Length, sigR); // r
			MJe.g(parts.g, 0, parts.g.Length, sigS); // s
			// Reduction modulo the order is used only for raw signatures with reduceHash set. Any
			// signature that dgc.z parsed takes the truncation branch, whatever signatureFormat
			// holds.
			if (!isEncoded && reduceHash) {
				if (MJe.o(hashValue, order)) {  // if h>=q, so not already reduced mod q.
					MJe.q(hashValue, order, ref temp);
					MJe.z(ref hashValue, temp);
				}
			}
			else { 
				// "If the output of the hash function is larger than the bit length of q (i.e. bits(q)), truncate the hash to bits(q) rightmost bits." for ECDSA
				int excessBits = (hash.Length << 3) - MJe.A(order);
				if (excessBits > 0) {
					MJe.V(hashValue, excessBits);
				}
			}
			// Accepts only r and s in the range 1 to order - 1; a zero or out-of-range value
			// returns false before any inversion.
			if (MJe.o(sigR, order) || MJe.o(sigS, order) || MJe.w(sigR) || MJe.w(sigS)){// r >= q || s >= q || r.IsZero || s.IsZero
				return false;
			}

			// u1 = hash * s^-1 mod order and u2 = r * s^-1 mod order, with temp reused between the
			// steps.
			MJe.Y(sigS, order, ref temp, ref sInverse);
			MJe.o(sInverse, hashValue, ref temp);
			MJe.q(temp, order, ref u1);
			MJe.o(sInverse, sigR, ref temp);
			MJe.q(temp, order, ref u2);

			//ReturnValue = u1*G + u2*Q
			if (curveType == 24577) { // CurveType
				// The two products are added into baseX and baseY, overwriting the base point,
				// which is not needed afterwards. The other curve type follows the same pattern
				// with dzd.E and dzd.p.
				dzd.V(baseX, baseY, prime, curveA, u1, fieldType, ref point1X, ref point1Y);
				dzd.V(publicX, publicY, prime, curveA, u2, fieldType, ref point2X, ref point2Y);
				dzd.B(point1X, point1Y, point2X, point2Y, prime, curveA, fieldType, ref baseX, ref baseY);
			}
			else if (curveType == 24578) { // CurveType
				dzd.E(baseX, baseY, curveA, curveB, prime, u1, fieldType, ref point1X, ref point1Y);
				dzd.E(publicX, publicY, curveA, curveB, prime, u2, fieldType, ref point2X, ref point2Y);
				dzd.p(point1X, point1Y, point2X, point2Y, curveA, prime, fieldType, ref baseX, ref baseY);
			}
			else {
				throw new CryptographicException("Unsupported field");
			}

			// A sum whose x value has U equal to 0 fails; otherwise its x modulo the order is
			// compared with r by MJe.A.
			if (baseX.U == 0) // IsInfinity
				return false;
			MJe.q(baseX, order, ref temp);
			return MJe.A(temp, sigR);
		}

		/// <summary>
		/// Computes a raw agreement, then applies a KDF chosen by kdfType. Type 12 feeds the secret
		/// into TlsPrf for 48 bytes using label and seed, 99 returns the secret unchanged, and any
		/// other value goes with label, seed and extra to dgc.q. The argument checks for type 12
		/// run before the key is validated.
		/// </summary>
		private byte[] DeriveKey(dLH publicKey, int kdfType, byte[] label, byte[] seed, byte[] extra) { // ESDH
			if (kdfType == 12) { // tlsMasterKey
				if (label == null ||  label.Length == 0 || seed == null  || seed.Length == 0 ) {
					throw new CryptographicException("TLSSeed and TLSLabel must be set.");
				}
				// Example: a 32-byte seed is rejected here; only exactly 64 bytes pass.
				if (seed.Length != 64) {
					throw new CryptographicException("TLSSeed must be 64 bytes long.");
				}
				if (label == null || label.Length==0) {
					throw new CryptographicException("TLSLabel must be specified.");
				}
			}
			ValidateKey();
			// The peer key is passed to keyParameters.i before k runs, and k reads the private
			// bytes from keyParameters.X(); the cofactor flag is false.
			keyParameters.i(publicKey);
			byte[] sharedSecret;
			sharedSecret = k(keyParameters.X(), publicKey, false);

			byte[] derived;
			if (kdfType == 12) {
				derived = TlsPrf(sharedSecret, label, seed, 48);
			}
			else if (kdfType == 99) {
				derived = sharedSecret;
			}
			else {
				derived = dgc.q(kdfType, label, sharedSecret, seed, extra);
			}
			return derived;
		}

		/// <summary>
		/// Agreement with a concatenation KDF. AlgorithmID, PartyUInfo and PartyVInfo must be
		/// non-empty, while the two supplementary values are passed unchecked to dLH.s, which
		/// builds otherInfo. ValidateKey and i run before these checks, so a bad key throws first.
		/// </summary>
		private byte[] DeriveKeyConcat(dLH publicKey, string hashName, byte[] algorithmId, byte[] partyUInfo, byte[] partyVInfo, byte[] suppPubInfo, byte[] suppPrivInfo) { // DH
			ValidateKey();
			keyParameters.i(publicKey);
			if (algorithmId == null || algorithmId.Length == 0) {
				throw new CryptographicException("AlgorithmID must be specified.");
			}
			if (partyUInfo == null || partyUInfo.Length == 0) {
				throw new CryptographicException("PartyUInfo must be specified.");
			}
			if (partyVInfo == null || partyVInfo.Length == 0) {
				throw new CryptographicException("PartyVInfo  must be specified.");
			}

			byte[] sharedSecret;
			sharedSecret = k(keyParameters.X(), publicKey, false);
			byte[] otherInfo;
			otherInfo = dLH.s(algorithmId, partyUInfo, partyVInfo, suppPubInfo, suppPrivInfo);
			HashAlgorithm hashAlgorithm;
			hashAlgorithm = dgc.k(hashName); //resolves hashalg
			int keyLength;
			// The output length equals the digest size of the chosen hash, e.g. 256 / 8 = 32 bytes
			// for SHA256, so ConcatKdf runs exactly one block for this caller.
			keyLength = dgc.R(hashAlgorithm) / 8; // HashSize/8;
			byte[] derived;
			derived = ConcatKdf(sharedSecret, hashAlgorithm, keyLength, otherInfo);
			return derived;
		}

		// Helper, implements the concatenation key derivation function for EC DH
		private static byte[] ConcatKdf(byte[] sharedSecret, HashAlgorithm hashAlgorithm, int keyLength, byte[] otherInfo) {
			// Each block is the hash of a 4-byte counter from euT.t, the shared secret and
			// otherInfo, with the counter starting at 1; block i lands at offset (i - 1) *
			// hashLength. Example: keyLength 64 with a 32-byte hash gives blockCount 2, filling
			// bytes 0-31 and then 32-63.
			int hashLength = dgc.R(hashAlgorithm) / 8;
			int blockCount = keyLength / hashLength;
			if (blockCount < 1)
				blockCount = 1;
			byte[] result = new byte[keyLength];
			if (otherInfo == null)
				otherInfo = emptyByteArray;
			for (int counter = 1; counter <= blockCount; counter++) {
				byte[] counterBytes = euT.t(counter, 4);
				// The hash object is shared across blocks, so Initialize must reset it before each
				// counter or earlier input would be mixed into later blocks.
				hashAlgorithm.Initialize();
				hashAlgorithm.TransformBlock(counterBytes, 0, counterBytes.Length, counterBytes, 0);
				hashAlgorithm.TransformBlock(sharedSecret, 0, sharedSecret.Length, sharedSecret, 0);
				hashAlgorithm.TransformFinalBlock(otherInfo, 0, otherInfo.Length);
				byte[] digest = dgc.J(hashAlgorithm);
				Array.Copy(digest, 0, result, (counter - 1) * hashLength, hashLength);
			}
			return result;
		}

		/// <summary>
		/// The label is placed in front of the seed before MMP.V is called, e.g. a 13-byte label
		/// and a 64-byte seed give 77 bytes. A null or empty label leaves the seed alone, and
		/// length sets the output size, 48 when called from DeriveKey.
		/// </summary>
		private static byte[] TlsPrf(byte[] secret, byte[] label, byte[] seed, int length) { // TLS_PRF(secret, label, seed, length)
			byte[] labelAndSeed = seed;
			if (label != null && label.Length != 0) {
				labelAndSeed = new byte[seed.Length + label.Length];
				Array.Copy(label, 0, labelAndSeed, 0, label.Length);
				Array.Copy(seed, 0, labelAndSeed, label.Length, seed.Length);
			}
			return MMP.V(secret, labelAndSeed, length); 
		}

		/// <summary>
		/// Static and independent of instance state. When publicKey.gf() is true, dzM.k writes a
		/// 32-byte secret using publicKey.uqg; when gg() is true, dzM.CL writes 56 bytes. Any other
		/// key goes through e, and only its first element, the x bytes, is returned.
		/// </summary>
		public static byte[] k(byte[] privateKey, dLH publicKey, bool useCofactor) { // GetSharedSecret
			if (publicKey.gf()) { // IsEdX25519
				byte[] x25519Secret = new byte[32];
				dzM.k(privateKey, publicKey.uqg, x25519Secret);
				return x25519Secret;
			}
			else if (publicKey.gg()) { // IsEdX448
				byte[] x448Secret = new byte[56];
				dzM.CL(privateKey, publicKey.uqg, x448Secret);
				return x448Secret;
			}
			return e(privateKey, publicKey, useCofactor)[0];
		}

		/// <summary>
		/// Multiplies the public point (I, l) by the private scalar on the public key's curve and
		/// returns the x bytes, then the y bytes, each sized to the curve's byte length. Unlike the
		/// ECDSA methods, the coordinates and coefficients are read with MJe.g, not dzJ.b.
		/// </summary>
		public static byte[][] e(byte[] privateKey, dLH publicKey, bool useCofactor) { // CalculateKeyAgreement
			dzJ curve = publicKey.s(); // .Curve
			byte[] xBytes = publicKey.I; // X
			byte[] yBytes = publicKey.l; // Y
			byte[] scalarBytes = privateKey;
			byte[] orderBytes = curve.Q;
			byte[] primeBytes = curve.j;
			byte[] aBytes = curve.N;
			byte[] bBytes = curve.y;
			int fieldType = curve.uri; // FieldType
			int curveType = curve.urj; // CurveType
			MJe pointX = new MJe();
			MJe pointY = new MJe();
			MJe curveA = new MJe();
			MJe curveB = new MJe();
			MJe order = new MJe();
			MJe prime = new MJe();
			MJe scalar = new MJe();
			MJe resultX = new MJe();
			MJe resultY = new MJe();

			MJe.g(xBytes, 0, xBytes.Length, pointX);
			MJe.g(yBytes, 0, yBytes.Length, pointY);
			MJe.g(orderBytes, 0, orderBytes.Length, order);
			MJe.g(scalarBytes, 0, scalarBytes.Length, scalar);
			MJe.g(primeBytes, 0, primeBytes.Length, prime);
			MJe.g(aBytes, 0, aBytes.Length, curveA);
			MJe.g(bBytes, 0, bBytes.Length, curveB);

			// enabling cofactor multiply
			if (useCofactor && curve.urd > 1) {
				// With the flag set and urd above 1, the scalar becomes urd times its value by
				// repeated addition. For urd = 4 the loop runs for 2, 3 and 4, adding the original
				// three times to reach 4 * scalar.
				MJe original = new MJe();
				MJe.z(ref original, scalar);
				for (int index = 2; index <= curve.urd; index++) {
					MJe.s(scalar, original, scalar);
				}
			}

			// Same curveType dispatch as the ECDSA methods; unknown types throw.
			if (curveType == 24577) { // CurveType
				dzd.V(pointX, pointY, prime, curveA, scalar, fieldType, ref resultX, ref resultY);
			}
			else if (curveType == 24578) { // CurveType
				dzd.E(pointX, pointY, curveA, curveB, prime, scalar, fieldType, ref resultX, ref resultY);
			}
			else {
				throw new CryptographicException("Unsupported field");
			}
			// The x result is first written as U * 4 bytes, e.g. 36 when U is 9. With a 256-bit
			// field of 32 bytes, the last 32 are kept, while a value no longer than the field is
			// rewritten by dzd.t padded to the field length. y is always padded to the field
			// length.
			int length = resultX.U * 4; // Length*4
			byte[] xResult = dzd.t(resultX, length);
			int fieldLength = curve.CU();
			fieldLength = (fieldLength + 7) >> 3; // (GetBitLength()+7)>>3;
			byte[][] result = new byte[2][];
			if (xResult.Length > fieldLength) {
				result[0] = new byte[fieldLength];
				Array.Copy(xResult, xResult.Length-fieldLength, result[0], 0, fieldLength);
			}
			else {
				result[0] = dzd.t(resultX, fieldLength);
			}
			result[1] = dzd.t(resultY, fieldLength);
			return result;
		}

		/// <summary>
		/// EdDSA signing with the public bytes uqg and the private bytes uqh, which must both exist
		/// and have equal length. gU() selects a 64-byte result and gI() a 114-byte one; any other
		/// key throws. For gU, preHashed picks the prehash form; otherwise a null or empty context
		/// picks plain signing and a non-empty one the context form. For gI, only preHashed
		/// decides, and the context is hashed in both forms.
		/// </summary>
		public byte[] V(byte[] data, bool preHashed, byte[] context) { // SignEdDsa
			if (keyParameters.uqh == null || keyParameters.uqg == null || keyParameters.uqh.Length != keyParameters.uqg.Length)
				throw new CryptographicException("Bad key material.");

			byte[] signature;
			if (keyParameters.gU()) { // IsEd25519
				signature = new byte[64];
				if (preHashed) {
					Ed25519PhSign(data, 0, data.Length, true, context, keyParameters.uqg, keyParameters.uqh, signature);
				}
				else if (context == null || context.Length == 0) {
					Ed25519Sign(data, 0, data.Length, keyParameters.uqg, keyParameters.uqh, signature);
				}
				else {
					Ed25519CtxSign(data, 0, data.Length, context, keyParameters.uqg, keyParameters.uqh, signature);
				}
			}
			else if (keyParameters.gI()) { // IsEd448
				signature = new byte[114];
				if (preHashed) {
					Ed448PhSign(data, 0, data.Length, true, context, keyParameters.uqg, keyParameters.uqh, signature);
				}
				else {
					Ed448Sign(data, 0, data.Length, context, keyParameters.uqg, keyParameters.uqh, signature);
				}
			}
			else {
				throw new CryptographicException("Bad key material.");
			}
			return signature;
		}

		/// <summary>
		/// Returns false, without throwing, when uqg is missing or its length differs from
		/// keyParameters.t(). It also returns false when the signature size is wrong for the curve,
		/// 64 or 114 bytes, or the key is neither gU nor gI. The choice between prehash, plain and
		/// context forms matches V.
		/// </summary>
		public bool NB(byte[] data, byte[] signature, bool preHashed, byte[] context) { // VerifyEdDsa
			if (keyParameters.uqg == null || keyParameters.uqg.Length != keyParameters.t())
				return false;

			if (keyParameters.gU()) { // IsEd25519
				if (signature.Length != 64)
					return false;
				else if (preHashed) {
					return Ed25519PhVerify(data, 0, data.Length, true, context, keyParameters.uqg, signature);
				}
				else if (context == null || context.Length == 0) {
					return Ed25519Verify(data, 0, data.Length, keyParameters.uqg, signature);
				}
				else {
					return Ed25519CtxVerify(data, 0, data.Length, context, keyParameters.uqg, signature);
				}
			}
			else if (keyParameters.gI()) { // IsEd448
				if (signature.Length != 114) { // 57x2
					return false;
				}
				else if (preHashed)
					return Ed448PhVerify(data, 0, data.Length, true, context, keyParameters.uqg, signature);
				else // context param
					return Ed448Verify(data, 0, data.Length, context, keyParameters.uqg, signature);
			}
			else
				return false;
		}

// Ed25519/448 core operations (static methods)
		private static void Ed25519Sign(byte[] message, int offset, int count, byte[] publicKey, byte[] secretKey, byte[] signature) { // Ed25519Sign
			// Ed25519 signing: the SHA-512 of the 32-byte secret is clamped, and its second half
			// plus the message produce the nonce. The nonce point R fills signature bytes 0-31,
			// SHA-512 of R, the public key and the message gives the challenge, and dzM.g writes S
			// at offset 32.
			if (secretKey.Length != 32 || publicKey.Length != 32)
				throw new CryptographicException("Bad key parameter length");
			if (signature.Length < 64)
				throw new CryptographicException("Bad signature parameter length");

			dLy rPoint = new dLy();
			byte[] expandedKey;
			byte[] nonce;
			byte[] challenge;
			HashAlgorithm sha512 = dgc.k("SHA512");
			expandedKey = sha512.ComputeHash(secretKey, 0, secretKey.Length);
			// Clamping: & 0xF8 clears the three low bits of byte 0, and & 0x3F | 0x40 clears the
			// top two bits of byte 31 and sets the next one. For example, 0xFF becomes 0xF8 in
			// byte 0 and 0x7F in byte 31.
			expandedKey[0] = (byte)(expandedKey[0] & 0xF8);
			expandedKey[31] = (byte)(expandedKey[31] & 0x3F | 0x40);
			sha512.Initialize();
			// Only bytes 32-63 of the expanded hash feed the nonce; bytes 0-31, the clamped part,
			// are used only in the final dzM.g call.
			sha512.TransformBlock(expandedKey, 32, 32, expandedKey, 32);
			sha512.TransformFinalBlock(message, offset, count);
			nonce = dgc.J(sha512);
			dzM.WM(nonce);
			dzM.Ls(ref rPoint, nonce);
			// R must be written into the signature before the challenge hash, because that hash
			// reads signature bytes 0-31.
			dzM.LL(signature, rPoint);
			sha512.Initialize();
			sha512.TransformBlock(signature, 0, 32, signature, 0);
			sha512.TransformBlock(publicKey, 0, 32, publicKey, 0);
			sha512.TransformFinalBlock(message, offset, count);
			challenge = dgc.J(sha512);
			dzM.WM(challenge);
			dzM.g(signature, 32, challenge, expandedKey, nonce);
		}

		private static void Ed25519CtxSign(byte[] message, int offset, int count, byte[] context, byte[] publicKey, byte[] secretKey, byte[] signature) { // Ed25519ctxSign
			if (secretKey.Length != 32 || publicKey.Length != 32)
				throw new CryptographicException("Bad key parameter length");
			// Here the context must be 1 to 255 bytes, since V sends an empty context to the plain
			// form; the prehash variant allows 0.
			if (context.Length == 0 || context.Length > 255)
				throw new CryptographicException("Bad context parameter length");
			if (signature.Length < 64)
				throw new CryptographicException("Bad signature parameter length");

			dLy rPoint = new dLy();
			byte[] expandedKey;
			byte[] nonce;
			byte[] challenge;
			byte[] contextLength;
			HashAlgorithm sha512 = dgc.k("SHA512");
			expandedKey = sha512.ComputeHash(secretKey);
			expandedKey[0] = (byte)(expandedKey[0] & 0xF8);
			expandedKey[31] = (byte)(expandedKey[31] & 0x3F | 0x40);
			sha512.Initialize();
			sha512.TransformBlock(hex_URI, 0, hex_URI.Length, hex_URI, 0);
			// Both hashes start with the same prefix, context length and context, so the length
			// bytes from euT.Ck are computed once and reused.
			contextLength = euT.Ck(context.Length);
			sha512.TransformBlock(contextLength, 0, contextLength.Length, contextLength, 0);
			sha512.TransformBlock(context, 0, context.Length, context, 0);
			sha512.TransformBlock(expandedKey, 32, 32, expandedKey, 32);
			sha512.TransformFinalBlock(message, offset, count);
			nonce = dgc.J(sha512);
			dzM.WM(nonce);
			dzM.Ls(ref rPoint, nonce);
			dzM.LL(signature, rPoint);
			sha512.Initialize();
			sha512.TransformBlock(hex_URI, 0, hex_URI.Length, hex_URI, 0);
			sha512.TransformBlock(contextLength, 0, contextLength.Length, contextLength, 0);
			sha512.TransformBlock(context, 0, context.Length, context, 0);
			sha512.TransformBlock(signature, 0, 32, signature, 0);
			sha512.TransformBlock(publicKey, 0, 32, publicKey, 0);
			sha512.TransformFinalBlock(message, offset, count);
			challenge = dgc.J(sha512);
			dzM.WM(challenge);
			dzM.g(signature, 32, challenge, expandedKey, nonce);
		}

		/// <summary>
		/// Same steps as the context form, but the value hashed after the key half and in the
		/// challenge is a 64-byte prehash, and the prefix is hex_URI_ph.
		/// </summary>
		private static void Ed25519PhSign(byte[] message, int offset, int count, bool preHashed, byte[] context, byte[] publicKey, byte[] secretKey, byte[] signature) { // Ed25519phSign
			if (secretKey.Length != 32 || publicKey.Length != 32)
				throw new CryptographicException("Bad key parameter length");
			if (context.Length > 255)
				throw new CryptographicException("Bad context parameter length");
			if (signature.Length < 64)
				throw new CryptographicException("Bad signature parameter length");

			dLy rPoint = new dLy();
			byte[] expandedKey;
			byte[] nonce;
			byte[] challenge;
			byte[] contextLength;
			byte[] prehash;
			HashAlgorithm sha512 = dgc.k("SHA512");
			// A prehashed input must be exactly 64 bytes, the SHA-512 size, and is copied out.
			// Otherwise SHA-512 of the message is computed, and the hash object is reset before
			// the secret is hashed.
			if (preHashed) {
				if (count != 64)
					throw new CryptographicException("Bad message hash length");
				prehash = new byte[count];
				Array.Copy(message, offset, prehash, 0, count);
			}
			else {
				prehash = sha512.ComputeHash(message, offset, count);
				sha512.Initialize();
			}
			expandedKey = sha512.ComputeHash(secretKey, 0, secretKey.Length);
			expandedKey[0] = (byte)(expandedKey[0] & 0xF8);
			expandedKey[31] = (byte)(expandedKey[31] & 0x3F | 0x40);
			sha512.Initialize();
			sha512.TransformBlock(hex_URI_ph, 0, hex_URI_ph.Length, hex_URI_ph, 0);
			contextLength = euT.Ck(context.Length);
			sha512.TransformBlock(contextLength, 0, contextLength.Length, contextLength, 0);
			sha512.TransformBlock(context, 0, context.Length, context, 0);
			sha512.TransformBlock(expandedKey, 32, 32, expandedKey, 32);
			sha512.TransformFinalBlock(prehash, 0, prehash.Length);
			nonce = dgc.J(sha512);
			dzM.WM(nonce);
			dzM.Ls(ref rPoint, nonce);
			dzM.LL(signature, rPoint);
			sha512.Initialize();
			sha512.TransformBlock(hex_URI_ph, 0, hex_URI_ph.Length, hex_URI_ph, 0);
			sha512.TransformBlock(contextLength, 0, contextLength.Length, contextLength, 0);
			sha512.TransformBlock(context, 0, context.Length, context, 0);
			sha512.TransformBlock(signature, 0, 32, signature, 0);
			sha512.TransformBlock(publicKey, 0, 32, publicKey, 0);
			sha512.TransformFinalBlock(prehash, 0, prehash.Length);
			challenge = dgc.J(sha512);
			dzM.WM(challenge);
			dzM.g(signature, 32, challenge, expandedKey, nonce);
		}

		/// <summary>
		/// Checks an Ed25519 signature: dzM.A rebuilds a point from the challenge, the public point
		/// and S, and its encoding must match signature bytes 0-31. Wrong key or signature lengths
		/// throw rather than return false.
		/// </summary>
		private static bool Ed25519Verify(byte[] message, int offset, int count, byte[] publicKey, byte[] signature) { // Ed25519Verify
			if (publicKey.Length != 32)
				throw new CryptographicException("Bad public key parameter length");
			if (signature.Length != 64)
				throw new CryptographicException("Bad signature parameter length");

			dLy publicPoint = new dLy();
			dLr rCheck = new dLr();
			byte[] sBytes;
			byte[] rEncoded, challenge;
			HashAlgorithm sha512 = dgc.k("SHA512");
			// A signature whose last byte has any of its top three bits set (mask 224) fails, e.g.
			// 0x20 does, and so does a public key that dzM.Lx cannot decode.
			if ((signature[63] & 224) != 0 || !dzM.Lx(ref publicPoint, publicKey)) {
				return false;
			}
			else {
				sBytes = new byte[32];
				Array.Copy(signature, 32, sBytes, 0, 32);
				sha512.TransformBlock(signature, 0, 32, signature, 0);
				sha512.TransformBlock(publicKey, 0, 32, publicKey, 0);
				sha512.TransformFinalBlock(message, offset, count);
				challenge = dgc.J(sha512);
				dzM.WM(challenge);
				dzM.A(ref rCheck, challenge, publicPoint, sBytes);
				rEncoded = new byte[32];
				dzM.LR(rEncoded, rCheck);
				for (int index = 0; index < 32; index++) {
					if (rEncoded[index] != signature[index])
						return false;
				}
				return true;
			}
		}

		/// <summary>
		/// Same check as Ed25519Verify, with the hex_URI prefix, context length and context hashed
		/// first; the context must again be 1 to 255 bytes.
		/// </summary>
		private static bool Ed25519CtxVerify(byte[] message, int offset, int count, byte[] context, byte[] publicKey, byte[] signature) { // Ed25519ctxVerify
			if (publicKey.Length != 32)
				throw new CryptographicException("Bad public key parameter length");
			if (signature.Length != 64)
				throw new CryptographicException("Bad signature parameter length");
			if (context.Length == 0 || context.Length > 255)
				throw new CryptographicException("Bad context parameter length");

			dLy publicPoint = new dLy();
			dLr rCheck = new dLr();
			byte[] sBytes, rEncoded, challenge;
			HashAlgorithm sha512 = dgc.k("SHA512");
			if ((signature[63] & 224) != 0 || !dzM.Lx(ref publicPoint, publicKey)) {
				return false;
			}
			else {
				sBytes = new byte[32];
				Array.Copy(signature, 32, sBytes, 0, 32);
				byte[] contextLength = euT.Ck(context.Length);

				sha512.TransformBlock(hex_URI, 0, hex_URI.Length, hex_URI, 0);
				sha512.TransformBlock(contextLength, 0, contextLength.Length, contextLength, 0);
				sha512.TransformBlock(context, 0, context.Length, context, 0);
				sha512.TransformBlock(signature, 0, 32, signature, 0);
				sha512.TransformBlock(publicKey, 0, 32, publicKey, 0);
				sha512.TransformFinalBlock(message, offset, count);
				challenge = dgc.J(sha512);
				dzM.WM(challenge);
				dzM.A(ref rCheck, challenge, publicPoint, sBytes);
				rEncoded = new byte[32];
				dzM.LR(rEncoded, rCheck);
				for (int index = 0; index < 32; index++) {
					if (rEncoded[index] != signature[index])
						return false;
				}
				return true;
			}
		}

		/// <summary>
		/// Prehash counterpart of Ed25519CtxVerify: it accepts an empty context and hashes a
		/// 64-byte prehash in place of the message.
		/// </summary>
		private static bool Ed25519PhVerify(byte[] message, int offset, int count, bool preHashed, byte[] context, byte[] publicKey, byte[] signature) { // Ed25519phVerify
			if (publicKey.Length != 32)
				throw new CryptographicException("Bad public key parameter length");
			if (signature.Length != 64)
				throw new CryptographicException("Bad signature parameter length");
			if (context.Length > 255)
				throw new CryptographicException("Bad context parameter length");

			dLy publicPoint = new dLy();
			dLr rCheck = new dLr();
			byte[] challenge;
			byte[] sBytes, contextLength;
			byte[] prehash;

			// The signature and key checks run before the prehash length test, so a malformed
			// signature returns false even when a prehashed input has the wrong length.
			if ((signature[63] & 224) != 0 || !dzM.Lx(ref publicPoint, publicKey))
				return false;

			HashAlgorithm sha512 = dgc.k("SHA512");
			if (preHashed) {
				if (count != 64)
					throw new CryptographicException("Bad message hash length");
				prehash = new byte[count];
				Array.Copy(message, offset, prehash, 0, count);
			}
			else {
				prehash = sha512.ComputeHash(message, offset, count);
				sha512.Initialize();
			}
			sBytes = new byte[32];
			Array.Copy(signature, 32, sBytes, 0, 32);

			contextLength = euT.Ck(context.Length);
			sha512.TransformBlock(hex_URI_ph, 0, hex_URI_ph.Length, hex_URI_ph, 0);

			sha512.TransformBlock(contextLength, 0, contextLength.Length, contextLength, 0);
			sha512.TransformBlock(context, 0, context.Length, context, 0);
			sha512.TransformBlock(signature, 0, 32, signature, 0);
			sha512.TransformBlock(publicKey, 0, 32, publicKey, 0);
			sha512.TransformFinalBlock(prehash, 0, prehash.Length);
			challenge = dgc.J(sha512);
			dzM.WM(challenge);
			dzM.A(ref rCheck, challenge, publicPoint, sBytes);
			byte[] rEncoded = new byte[32];
			dzM.LR(rEncoded, rCheck);
			for (int index = 0; index < 32; ++index) { // compare encoded points
				if (rEncoded[index] != signature[index])
					return false;
			}
			return true;
		}

		/// <summary>
		/// Ed448 signing through MMH: the 57-byte secret is expanded and clamped into secretScalar.
		/// The nonce comes from the prefix, context length, context, bytes 57-113 of the expansion
		/// and the message, and R fills bytes 0-56. The challenge hashes R, the public key and the
		/// message, and dzM.G combines nonce, challenge and secret into S.
		/// </summary>
		private static void Ed448Sign(byte[] message, int offset, int count, byte[] context, byte[] publicKey, byte[] secretKey, byte[] signature) { // Ed448Sign
			if (secretKey.Length != 57 || publicKey.Length != 57)
				throw new CryptographicException("Bad key parameter length");
			// The context may be empty here, unlike in Ed25519CtxSign, and it is hashed with its
			// length in either case.
			if (context.Length > 255)
				throw new CryptographicException("Bad context parameter length");
			if (signature.Length != 114)
				throw new CryptographicException("Bad signature parameter length");

			uint[] secretScalar, challengeScalar, nonceScalar;
			dLS rPoint = new dLS();
			byte[] expandedKey, nonceHash, challengeHash, sBytes, contextLength;
			MMH shake = new MMH();
			// k(912) is set again after each Initialize; 912 / 8 = 114, and the expansion is read
			// up to byte 113, so the output covers both 57-byte halves.
			shake.k(912);
			expandedKey = shake.ComputeHash(secretKey, 0, 57);
			// & 0xFC clears the two low bits of byte 0, and | 0x80 sets the top bit of byte 55;
			// byte 56 is left as hashed before dzM.Wi fills the 14-element array.
			expandedKey[0] = (byte)(expandedKey[0] & 0xFC);
			expandedKey[55] = (byte)(expandedKey[55] | 0x80);
			secretScalar = new uint[14];
			dzM.Wi(ref secretScalar, expandedKey);

			shake.Initialize();
			shake.k(912);
			shake.TransformBlock(hex_URI_448, 0, hex_URI_448.Length, hex_URI_448, 0);
			contextLength = euT.Ck(context.Length);
			shake.TransformBlock(contextLength, 0, contextLength.Length, contextLength, 0);

			shake.TransformBlock(context, 0, context.Length, context, 0);
			shake.TransformBlock(expandedKey, 57, 57, expandedKey, 57);
			shake.TransformFinalBlock(message, offset, count);
			nonceHash = dgc.J(shake);
			nonceScalar = new uint[14]; // 448 bits
			dzM.CE(ref nonceScalar, nonceHash, nonceHash.Length);
			dzM.WE(rPoint, nonceScalar);

			dzM.WL(signature, rPoint);

			shake.Initialize();
			shake.k(912);
			shake.TransformBlock(hex_URI_448, 0, hex_URI_448.Length, hex_URI_448, 0);
			shake.TransformBlock(contextLength, 0, contextLength.Length, contextLength, 0);
			shake.TransformBlock(context, 0, context.Length, context, 0);
			shake.TransformBlock(signature, 0, 57, signature, 0);
			shake.TransformBlock(publicKey, 0, 57, publicKey, 0);
			shake.TransformFinalBlock(message, offset, count);
			challengeHash = dgc.J(shake);
			challengeScalar = new uint[14];
			dzM.CE(ref challengeScalar, challengeHash, challengeHash.Length);
			// dzM.G writes its result back into nonceScalar, so the nonce is consumed by this step
			// and nonceScalar holds S afterwards.
			dzM.G(ref nonceScalar, 14, challengeScalar, 14, secretScalar, 14, -1);
			sBytes = new byte[56];
			dzM.Cf(ref sBytes, nonceScalar, 56);
			Array.Copy(sBytes, 0, signature, 57, 56);
			// S occupies 56 bytes at offset 57 and byte 113 is set to 0, filling 57 + 56 + 1 = 114
			// bytes; Ed448Verify rejects any other value in that last byte.
			signature[113] = 0;
		}

		/// <summary>
		/// Prehash form of Ed448Sign with the hex_URI_448_ph prefix. A supplied prehash must be 64
		/// bytes; otherwise MMH with k(512), 512 / 8 = 64 bytes, hashes the message first.
		/// </summary>
		private static void Ed448PhSign(byte[] message, int offset, int count, bool preHashed, byte[] context, byte[] publicKey, byte[] secretKey, byte[] signature) { // Ed448phSign
			if (secretKey.Length != 57 || publicKey.Length != 57)
				throw new CryptographicException("Bad key parameter length");
			if (context.Length > 255)
				throw new CryptographicException("Bad context parameter length");
			if (signature.Length != 114)
				throw new CryptographicException("Bad signature parameter length");

			uint[] secretScalar, challengeScalar, nonceScalar;
			dLS rPoint = new dLS();
			byte[] expandedKey, nonceHash, challengeHash, sBytes, contextLength, prehash;
			MMH shake = new MMH();
			if (preHashed) {
				if (count != 64)
					throw new CryptographicException("Bad message hash length");
				prehash = new byte[count];
				Array.Copy(message, offset, prehash, 0, count);
			}
			else {
				shake.k(512);
				prehash = shake.ComputeHash(message, offset, count);
			}
			shake.Initialize();
			shake.k(912);
			expandedKey = shake.ComputeHash(secretKey, 0, 57);
			expandedKey[0] = (byte)(expandedKey[0] & 0xFC);
			expandedKey[55] = (byte)(expandedKey[55] | 0x80);
			secretScalar = new uint[14];
			dzM.Wi(ref secretScalar, expandedKey);

			shake.Initialize();
			shake.k(912);
			shake.TransformBlock(hex_URI_448_ph, 0, hex_URI_448_ph.Length, hex_URI_448_ph, 0);
			contextLength = euT.Ck(context.Length);
			shake.TransformBlock(contextLength, 0, contextLength.Length, contextLength, 0);

			shake.TransformBlock(context, 0, context.Length, context, 0);
			shake.TransformBlock(expandedKey, 57, 57, expandedKey, 57);
			shake.TransformFinalBlock(prehash, 0, prehash.Length);
			nonceHash = dgc.J(shake);
			nonceScalar = new uint[14];
			dzM.CE(ref nonceScalar, nonceHash, nonceHash.Length);
			dzM.WE(rPoint, nonceScalar);
			dzM.WL(signature, rPoint);

			shake.Initialize();
			shake.k(912);
			shake.TransformBlock(hex_URI_448_ph, 0, hex_URI_448_ph.Length, hex_URI_448_ph, 0);
			shake.TransformBlock(contextLength, 0, contextLength.Length, contextLength, 0);
			shake.TransformBlock(context, 0, context.Length, context, 0);
			shake.TransformBlock(signature, 0, 57, signature, 0);
			shake.TransformBlock(publicKey, 0, 57, publicKey, 0);
			shake.TransformFinalBlock(prehash, 0, prehash.Length);
			challengeHash = dgc.J(shake);
			challengeScalar = new uint[14];
			dzM.CE(ref challengeScalar, challengeHash, challengeHash.Length);
			dzM.G(ref nonceScalar, 14, challengeScalar, 14, secretScalar, 14, -1);

			sBytes = new byte[56];
			dzM.Cf(ref sBytes, nonceScalar, 56);
			Array.Copy(sBytes, 0, signature, 57, 56);
			signature[113] = 0;
		}

		/// <summary>
		/// Verifies an Ed448 signature: byte 113 must be 0, and both the public key and R must
		/// decode through dzM.WW. S is read from bytes 57-113, and a 0 from dzM.Wi rejects it. The
		/// remaining calls build sTerm from S and publicTerm from the public point, the challenge
		/// and R, and the result is whether dzM.WU finds them equal.
		/// </summary>
		private static bool Ed448Verify(byte[] message, int offset, int count, byte[] context, byte[] publicKey, byte[] signature) { // Ed448Verify
			if (publicKey.Length != 57)
				throw new CryptographicException("Bad public key parameter length");
			if (signature.Length != 114)
				throw new CryptographicException("Bad signature parameter length");
			if (context.Length > 255)
				throw new CryptographicException("Bad context parameter length");

			dLI publicTerm = new dLI();
			dLI rTerm = new dLI();
			dLI sTerm = new dLI();
			dLg rPrecomputed = new dLg();
			dLS publicPoint = new dLS();
			dLS rPoint = new dLS();
			if (signature[113] != 0 || !dzM.WW(ref publicPoint, publicKey) || !dzM.WW(ref rPoint, signature)) {
				return false;
			}
			else {
				uint[] rScalar, challenge, sScalar;
				byte[] sBytes = new byte[57];
				sScalar = new uint[14];
				Array.Copy(signature, 57, sBytes, 0, 57);
				if (dzM.Wi(ref sScalar, sBytes) == 0) {
					return false;
				}
				else {
					byte[] challengeHash, contextLength;
					MMH shake = new MMH();
					shake.k(912);
					shake.TransformBlock(hex_URI_448, 0, hex_URI_448.Length, hex_URI_448, 0);
					contextLength = euT.Ck(context.Length);
					shake.TransformBlock(contextLength, 0, contextLength.Length, contextLength, 0);

					shake.TransformBlock(context, 0, context.Length, context, 0);
					shake.TransformBlock(signature, 0, 57, signature, 0);
					shake.TransformBlock(publicKey, 0, 57, publicKey, 0);
					shake.TransformFinalBlock(message, offset, count);
					challengeHash = dgc.J(shake);
					challenge = new uint[14];
					dzM.CE(ref challenge, challengeHash, challengeHash.Length);
					rScalar = new uint[14];
					dzM.Wi(ref rScalar, signature);
					dzM.CS(ref sTerm, sScalar, 448);
					dzM.WD(ref publicTerm, publicPoint);
					dzM.Wy(ref publicTerm, challenge);
					dzM.WD(ref rTerm, rPoint);
					dzM.Wx(ref rPrecomputed, rTerm);
					dzM.WG(ref publicTerm, rPrecomputed);
					dzM.WW(sTerm);
					dzM.WW(publicTerm);
					return dzM.WU(publicTerm, sTerm);
				}
			}
		}

		/// <summary>
		/// Prehash form of Ed448Verify. The prehash is taken or computed only after the point and S
		/// checks pass, so a malformed signature returns false even with a wrong prehash length,
		/// which otherwise throws.
		/// </summary>
		private static bool Ed448PhVerify(byte[] message, int offset, int count, bool preHashed, byte[] context, byte[] publicKey, byte[] signature) { // Ed448phVerify
			if (publicKey.Length != 57)
				throw new CryptographicException("Bad public key parameter length");
			if (signature.Length != 114)
				throw new CryptographicException("Bad signature parameter length");
			if (context.Length > 255)
				throw new CryptographicException("Bad context parameter length");

			dLI publicTerm = new dLI();
			dLI rTerm = new dLI();
			dLI sTerm = new dLI();
			dLg rPrecomputed = new dLg();
			dLS publicPoint = new dLS();
			dLS rPoint = new dLS();
			if (signature[113] != 0 || !dzM.WW(ref publicPoint, publicKey) || !dzM.WW(ref rPoint, signature))
				return false;
			else {
				uint[] rScalar, challenge, sScalar;
				byte[] sBytes = new byte[57];
				sScalar = new uint[14];
				Array.Copy(signature, 57, sBytes, 0, 57);
				if (dzM.Wi(ref sScalar, sBytes) == 0)
					return false;
				else {
					byte[] challengeHash, contextLength, prehash;
					MMH shake = new MMH();
					if (preHashed) {
						if (count != 64)
							throw new CryptographicException("Bad message hash length");
						prehash = new byte[count];
						Array.Copy(message, offset, prehash, 0, count);
					}
					else {
						shake.k(512);
						prehash = shake.ComputeHash(message, offset, count);
					}
					shake.Initialize();
					shake.k(912);
					shake.TransformBlock(hex_URI_448_ph, 0, hex_URI_448_ph.Length, hex_URI_448_ph, 0);
					contextLength = euT.Ck(context.Length);
					shake.TransformBlock(contextLength, 0, contextLength.Length, contextLength, 0);

					shake.TransformBlock(context, 0, context.Length, context, 0);
					shake.TransformBlock(signature, 0, 57, signature, 0);
					shake.TransformBlock(publicKey, 0, 57, publicKey, 0);
					shake.TransformFinalBlock(prehash, 0, prehash.Length);
					challengeHash = dgc.J(shake);
					challenge = new uint[14];
					rScalar = new uint[14];
					dzM.CE(ref challenge, challengeHash, challengeHash.Length);
					dzM.Wi(ref rScalar, signature);
					dzM.CS(ref sTerm, sScalar, 448);
					dzM.WD(ref publicTerm, publicPoint);
					dzM.Wy(ref publicTerm, challenge);
					dzM.WD(ref rTerm, rPoint);
					dzM.Wx(ref rPrecomputed, rTerm);
					dzM.WG(ref publicTerm, rPrecomputed);
					dzM.WW(sTerm);
					dzM.WW(publicTerm);
					return dzM.WU(publicTerm, sTerm);
				}
			}
		}
	}
}
