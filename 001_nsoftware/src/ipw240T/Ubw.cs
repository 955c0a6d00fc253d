/*
 * Converts asymmetric keys between encoded forms and the in-memory UvY holder, and builds
 * certificate chains. Rl parses an openssh-key-v1 blob and decrypts its private block with AES
 * when the kdf is bcrypt. Wg and Ws pick a key type from a PEM label or a PKCS#8 algorithm OID,
 * then hand the DER bytes to Rp or Rd. Those two fill the UvY fields chosen by its G code: 1 is
 * RSA in o, 2 is DSA in d, 3 is EC in I, and 4 is the 1.3.101 OID family in e. N sends an export
 * request to an encoder by format name, WL generates new keys, and RN reads keys and certificates
 * out of XML. Rg extends a chain from a candidate list, and Wt and WD apply it to lists the caller
 * supplies.
 */
using System;
namespace ipw240T {
	internal sealed partial class Ubw {
		/// <summary>
		/// Mode passed to Ita.C when the OpenSSH cipher name contains "-ctr". It is built by
		/// casting the number rather than by naming a CipherMode member.
		/// </summary>
		private const System.Security.Cryptography.CipherMode CipherModeCtr = (System.Security.Cryptography.CipherMode)6;

		/// <summary>
		/// Reads the blob in field order: magic, cipher name, kdf name and options, two integers,
		/// the public key block, then the private block. When the kdf is bcrypt, the private block
		/// is decrypted first. Public block fields are read and discarded only to move the reader
		/// to the private block length. An algorithm name that matches no branch leaves
		/// __param_privateKey untouched. Failures other than XUZ are rethrown as XUZ code 271.
		/// </summary>
		public static void Rl(UvY __param_privateKey, byte[] __param_keyEnc, String __param_privateKeyPassword) {
			try
			{
				// These keep their initial values when the kdf is none. The 32-byte and 16-byte
				// buffers are later given to Ita.C as the AES key and IV arguments.
				byte[] cs = new byte [0];
				byte[] recoveryKey = new byte [32];
				byte[] recoveryIV = new byte [16];
				int rounds = 0;

				UvN sr = new UvN(__param_keyEnc);

				string magic = sr.r();

				if (!XUq.Am(magic, "openssh-key-v1"))
				{
					throw new XUZ("Error decoding MAGIC.");
				}
				
				// Lower-cased with the invariant culture so that the later ordinal checks for
				// "aes", "-cbc" and "-ctr" accept the name in any casing.
				string cipherName = sr.kE().ToLower(System.Globalization.CultureInfo.InvariantCulture);
				string kdfName = sr.kE();
				// With kdf none, only the options string is read, so cs stays empty and rounds
				// stays 0. Otherwise an int is read, then cs, then rounds.
				if (XUq.Am(kdfName, "none")) {
					sr.kE();
				}
				else
				{
					sr.z();
					cs = sr.DG();
					rounds = sr.z();
				}

				sr.z();   //reserved
				sr.z();   //keys count		

				// g runs before the public block is read. It receives the password, kdf name, cs,
				// rounds and both buffers, but the buffers are only used in the bcrypt branch
				// below.
				g(__param_privateKeyPassword, kdfName, cs, rounds, recoveryKey, recoveryIV);

				// public key data block
				string algName = sr.kE();
				// Each branch reads exactly the fields of that public key type, so the next int
				// read is the private block length. A name that matches no branch skips nothing.
				if (XUq.Am(algName, "ssh-rsa"))
				{
					sr.DG();
					sr.DG();
				}
				else if (XUq.Am(algName, "ssh-dss"))
				{
					sr.DG();
					sr.DG();
					sr.DG();
					sr.DG();
				}
				else if (algName.StartsWith("ecdsa-sha2-",System.StringComparison.Ordinal))
				{
					sr.kE();
					sr.DG();
				}
				else if (XUq.Am(algName, "ssh-ed25519") || XUq.Am(algName, "ssh-ed448"))
				{
					sr.DG();
				}

				// Private block length in bytes. Only the bcrypt branch uses it, reading that many
				// bytes from sr for decryption.
				int blockLength2 = sr.z();

				if (XUq.Am(kdfName, "bcrypt"))
				{
					Ita symmetric = new Ita();
					// Only aes-based names pass, and the mode comes from the suffix. For example,
					// "aes256-ctr" gives idx 6 and CipherModeCtr, while "aes256-gcm" matches
					// neither suffix and throws.
					if (!cipherName.StartsWith("aes",System.StringComparison.Ordinal))
					{
						throw new XUZ("Unsupported cipher name: " + cipherName);
					}

					System.Security.Cryptography.CipherMode cms;
					int idx = cipherName.IndexOf("-cbc",System.StringComparison.Ordinal);
					if (idx > 0)
					{
						cms = System.Security.Cryptography.CipherMode.CBC;
					} else {
						idx = cipherName.IndexOf("-ctr",System.StringComparison.Ordinal);
						if (idx > 0)
						{
							cms = CipherModeCtr;
						} else {
							throw new XUZ("Unsupported cipher name: " + cipherName);
						}
					}

					// Padding is None, so in CBC mode blockLength2 has to be a multiple of 16. A
					// CryptographicException raised here is wrapped below as code 271.
					symmetric.C("aes", recoveryKey, recoveryIV, true, cms, System.Security.Cryptography.PaddingMode.None);
					byte[] keyBlock = symmetric.S(sr.kp(blockLength2), 0, blockLength2, true);
					// The check integers and key fields below are read from sr after these two
					// calls hand it keyBlock.
					sr.Dj();
					sr.d(keyBlock, 0, keyBlock.Length);
				}

                //checkint1
                sr.z();

                //checkint2
                sr.z();

				// The check integers above are read and discarded. This algorithm name decides
				// which UvY field set is filled and which G code is stored.
				string pkalgName = sr.kE();
				
				//	RSA
				if (XUq.Am(pkalgName, "ssh-rsa")) {
					__param_privateKey.G = 1;
					// The fields arrive as n, e, d, InverseQ, P, Q. DP and DQ are not in this
					// layout and are left as they were in o.
					__param_privateKey.o.Modulus = sr.DG();
					__param_privateKey.o.Exponent = sr.DG();
					__param_privateKey.o.D = sr.DG();
					__param_privateKey.o.InverseQ = sr.DG();
					__param_privateKey.o.P = sr.DG();
					__param_privateKey.o.Q = sr.DG();
				}
				//	DSA
				else if (XUq.Am(pkalgName, "ssh-dss"))
				{
					__param_privateKey.G = 2;
					__param_privateKey.d.P = sr.DG();
					__param_privateKey.d.Q = sr.DG();
					__param_privateKey.d.G = sr.DG();
					__param_privateKey.d.Y = sr.DG();
					__param_privateKey.d.X = sr.DG();
				}
				//	ECDSA
				else if (pkalgName.StartsWith("ecdsa-sha2-",System.StringComparison.Ordinal))
				{
					__param_privateKey.G = 3;
					// I.a is assigned from the curve name before I.q() is used to convert the
					// private bytes, so this order of the three statements must be kept.
					__param_privateKey.I.a = Uva.U(sr.kE());
					__param_privateKey.I.g(sr.DG());
					__param_privateKey.I.tdg = ILt.F(sr.DG(), __param_privateKey.I.q());
				}
				//	Ed25519
				else if (XUq.Am(pkalgName, "ssh-ed25519"))
				{
					byte[] x2;
					byte[] temp;

					x2 = sr.DG();
					temp = sr.DG();
					string comment = sr.kE();

					// Only the first half of the second field is kept as the private part. A
					// 64-byte Ed25519 field gives a 32-byte prv, and a 114-byte Ed448 field gives
					// 57 bytes.
					byte[] prv=new byte[temp.Length/2];
					XXY.w(temp, 0, prv, 0, prv.Length);

					__param_privateKey.G = 4;
					// The values 3 for Ed25519 and 4 for Ed448 match the indices WL passes to
					// Ita.MS for the same algorithms.
					__param_privateKey.e.a = 3;
					__param_privateKey.e.tdi = prv;
					__param_privateKey.e.W = x2;

					// The comment is stored under "comment" in tpq, which is the same key N reads
					// back when exporting an OpenSSH private key.
					XXa.o(__param_privateKey.tpq,"comment",comment);

				}
				//	Ed448
				else if (XUq.Am(pkalgName, "ssh-ed448"))
				{
					byte[] x2;
					byte[] temp;

					x2 = sr.DG();
					temp = sr.DG();
					string comment=sr.kE();

					byte[] prv=new byte[temp.Length/2];
					XXY.w(temp, 0, prv, 0, prv.Length);

					__param_privateKey.G = 4;
					__param_privateKey.e.a = 4;
					__param_privateKey.e.tdi = prv;
					__param_privateKey.e.W = x2;

					XXa.o(__param_privateKey.tpq,"comment",comment);
				}
			}
            catch (XUZ x)
            {
				// XUZ errors raised inside, such as the magic or cipher checks, pass through
				// unchanged. Every other exception becomes XUZ 271 with the original message
				// appended.
				throw x;
			}
			catch (System.Security.Cryptography.CryptographicException x)
			{
				throw new XUZ(271, "Failed to decode OpenSSH private key: " + XUZ.w(x));
			}
			catch (System.Exception x)
			{
				throw new XUZ(271, "Failed to decode OpenSSH private key: " + XUZ.w(x));
			}
		}
		/// <summary>
		/// Chooses the key type from the PEM label text and passes the DER bytes to Rp. The
		/// specific labels are tested before the generic "PUBLIC KEY", which every one of them also
		/// contains. For the generic label, the type comes from the OID pb returns: both RSA OIDs
		/// map to 1 and the 1.3.101 OIDs map to 4. An empty result from pb ends in the unknown-OID
		/// XUZ 271.
		/// </summary>
		public static void Wg(UvY __param_pubKeyInfo, String __param_keyEnc) {
			byte[] derKey = null;
			bool isPKCS8 = false;

			if(__param_keyEnc.Contains("RSA PUBLIC")) {
				derKey = XUq.V(XUq.by(__param_keyEnc), "RSA PUBLIC KEY");
				__param_pubKeyInfo.G = 1;
			} else if(__param_keyEnc.Contains("DSA PUBLIC")) {
				derKey = XUq.V(XUq.by(__param_keyEnc), "DSA PUBLIC KEY");
				__param_pubKeyInfo.G = 2;
			} else if(__param_keyEnc.Contains("EC PUBLIC")) {
				derKey = XUq.V(XUq.by(__param_keyEnc), "EC PUBLIC KEY");
				__param_pubKeyInfo.G = 3;
			} else if(__param_keyEnc.Contains("PUBLIC KEY")) {
				isPKCS8 = true;
				derKey = XUq.V(XUq.by(__param_keyEnc), "PUBLIC KEY");
				String alg = pb(derKey);
				if(alg.Equals("1.2.840.113549.1.1.1")) {
					__param_pubKeyInfo.G = 1;
				} else if(alg.Equals("1.2.840.113549.1.1.10")) {
					__param_pubKeyInfo.G = 1;
				} else if(alg.Equals("1.2.840.10040.4.1")) {
					__param_pubKeyInfo.G = 2;
				} else if(alg.Equals("1.2.840.10045.2.1")) {
					__param_pubKeyInfo.G = 3;
				} else if(alg.Equals("1.3.101.112")) {
					__param_pubKeyInfo.G = 4;
				} else if(alg.Equals("1.3.101.113") || alg.Equals("1.3.101.110") || alg.Equals("1.3.101.111")) {
					__param_pubKeyInfo.G = 4;
				} else {
					String mesg = "Unknown algorithm OID: " + alg;
					throw new XUZ(271, mesg);
				}
			} else {
				throw new XUZ(271, "Unknown key format.");
			}
			// isPKCS8 is true only for the generic label. It tells Rp to expect the
			// SubjectPublicKeyInfo wrapping.
			Rp(__param_pubKeyInfo, derKey, isPKCS8);
		}
		/// <summary>
		/// Fills the public fields for the type already in G. In SubjectPublicKeyInfo, the
		/// algorithm identifier is element 0 and the key bits are element 1, so RSA and DSA parse
		/// element 1's contents again to reach the inner key. Every exception, including the XUZ
		/// for an unknown G, is caught and turned into XUZ 280 prefixed with "Error decoding key:
		/// ".
		/// </summary>
		private static void Rp(UvY __param_asymKey, byte[] __param_derKey, bool __param_isPKCS8) {
			String exception = "";
			try {
				// decode definition
				UYN root = new UYN(__param_derKey);
				root.yx();

				if(__param_asymKey.G == 1) {
					if(__param_isPKCS8) {
						String oid = pb(__param_derKey);
						if(!"1.2.840.113549.1.1.1".Equals(oid) && !"1.2.840.113549.1.1.10".Equals(oid))
							throw new Exception("Invalid PKCS8 RSA key data.");
						// skip private key algorithms
						root = new UYN(root.kw(1).yB());
						root.yx();
					}
					// Without PKCS#8, this reads the bare RSAPublicKey sequence directly: modulus
					// first, exponent second.
					__param_asymKey.o.Modulus = root.kw(0).yW();
					__param_asymKey.o.Exponent = root.kw(1).yW();
				} else if(__param_asymKey.G == 2) {
					if(__param_isPKCS8) {
						if(!"1.2.840.10040.4.1".Equals(pb(__param_derKey)))
							throw new Exception("Invalid PKCS8 DSA key data");
						// p, q and g are the three children of the algorithm parameters (element
						// 0, index 1). Y is the single integer inside the key bits.
						__param_asymKey.d.P = root.kw(0).kw(1).kw(0).yW();
						__param_asymKey.d.Q = root.kw(0).kw(1).kw(1).yW();
						__param_asymKey.d.G = root.kw(0).kw(1).kw(2).yW();
						// skip private key algorithms
						root = new UYN(root.kw(1).yB());
						root.yx();
						__param_asymKey.d.Y = root.yW();
					} else {
						__param_asymKey.d.P = root.kw(0).yW();
						__param_asymKey.d.Q = root.kw(1).yW();
						__param_asymKey.d.G = root.kw(2).yW();
						__param_asymKey.d.Y = root.kw(3).yW();
					}
				} else if(__param_asymKey.G == 3) {
					// This OID check runs whether or not isPKCS8 is set, so an "EC PUBLIC KEY"
					// input must also have the SubjectPublicKeyInfo layout to pass.
					if(!"1.2.840.10045.2.1".Equals(pb(__param_derKey)))
						throw new Exception("Invalid PKCS8 ECC key data");
					// oid or explicit parameters
					if(root.kw(0).kw(1).E() == 48) {
						// Tag 48 (SEQUENCE) means explicit curve parameters, which px parses into
						// a UID. Anything else is read as a named-curve OID.
						UID yj = px(root.kw(0).kw(1).yW());
						__param_asymKey.I.a = Uva.b(yj);
					} else {
						__param_asymKey.I.E(root.kw(0).kw(1).yg());
					}
					// The public point comes from the key bits at element 1.
					__param_asymKey.I.g(root.kw(1).yB());
				} else if(__param_asymKey.G == 4) {
					// The OID at element 0, child 0 is handed to e.E, and the raw key bits become
					// W.
					__param_asymKey.e.E(root.kw(0).kw(0).yg());
					__param_asymKey.e.W = root.kw(1).yB();
				} else {
					throw new XUZ(280, "Unknown key type.");
				}
			} catch(Exception ex) {
				exception = XUZ.w(ex);
			}
			// exception keeps its initial value unless the catch block ran. The XUq.WW test on it
			// decides whether XUZ 280 is thrown.
			if(!XUq.WW(exception)) throw new XUZ(280, "Error decoding key: " + exception);
		}

		/// <summary>
		/// Private-key counterpart of Wg, testing the labels in the same order. For the generic
		/// "PRIVATE KEY" label, the OID comes from pn, which reads the PrivateKeyInfo layout. The
		/// DER bytes and the PKCS#8 flag go to Rd.
		/// </summary>
		public static void Ws(UvY __param_privateKey, String __param_keyEnc) {
			byte[] derKey = null;
			bool isPKCS8 = false;
			
			if(__param_keyEnc.Contains("RSA PRIVATE")) {
				derKey = XUq.V(XUq.by(__param_keyEnc), "RSA PRIVATE KEY");
				__param_privateKey.G = 1;
			} else if(__param_keyEnc.Contains("DSA PRIVATE")) {
				derKey = XUq.V(XUq.by(__param_keyEnc), "DSA PRIVATE KEY");
				__param_privateKey.G = 2;
			} else if(__param_keyEnc.Contains("EC PRIVATE")) {
				derKey = XUq.V(XUq.by(__param_keyEnc), "EC PRIVATE KEY");
				__param_privateKey.G = 3;
			} else if(__param_keyEnc.Contains("PRIVATE KEY")) {
				isPKCS8 = true;
				derKey = XUq.V(XUq.by(__param_keyEnc), "PRIVATE KEY");
				String alg = pn(derKey);
				if(alg.Equals("1.2.840.113549.1.1.1")) {
					__param_privateKey.G = 1;
				} else if(alg.Equals("1.2.840.113549.1.1.10")) {
					__param_privateKey.G = 1;
				} else if(alg.Equals("1.2.840.10040.4.1")) {
					__param_privateKey.G = 2;
				} else if(alg.Equals("1.2.840.10045.2.1")) {
					__param_privateKey.G = 3;
				} else if(alg.Equals("1.3.101.112")) {
					__param_privateKey.G = 4;
				} else if(alg.Equals("1.3.101.113") || alg.Equals("1.3.101.110") || alg.Equals("1.3.101.111")) {
					__param_privateKey.G = 4;
				} else {
					String mesg = "Unknown algorithm OID: " + alg;
					throw new XUZ(271, mesg);
				}
			} else {
				throw new XUZ(271, "Unknown key format.");
			}
			Rd(__param_privateKey, derKey, isPKCS8);
		}
		/// <summary>
		/// For DER input with no PEM label, the caller supplies the type code. The PKCS#8 flag is
		/// true when pn finds an algorithm OID, since pn returns an empty string on any parse
		/// failure or layout mismatch.
		/// </summary>
		public static void RT(UvY __param_privateKey, int __param_keyAlg, byte[] __param_derKey) {
			__param_privateKey.G = __param_keyAlg;
			// will attempt pkcs8 check
			Rd(__param_privateKey, __param_derKey, pn(__param_derKey)!="");
		}
		/// <summary>
		/// Fills the private fields for the type in G. PrivateKeyInfo puts the version at element
		/// 0, the algorithm identifier at 1 and the private key octet string at 2, so the indices
		/// here are one higher than in Rp. As in Rp, any exception becomes XUZ 280.
		/// </summary>
		private static void Rd(UvY __param_asymKey, byte[] __param_derKey, bool __param_isPKCS8) {
			String exception = "";
			try {
				// decode definition
				UYN root = new UYN(__param_derKey);
				root.yx();

				if(__param_asymKey.G == 1) {
					if(__param_isPKCS8) {
						String oid = pn(__param_derKey);
						if(!"1.2.840.113549.1.1.1".Equals(oid) && !"1.2.840.113549.1.1.10".Equals(oid))
							throw new Exception("Invalid PKCS8 RSA key data");
						// skip private key algorithms
						root = new UYN(root.kw(2).yW());
						root.yx();
						// The inner RSAPrivateKey also starts with a version integer. That lets
						// indices 1 to 8 serve both the PKCS#8 and the bare layout: n, e, d, P, Q,
						// DP, DQ, InverseQ.
						__param_asymKey.o.Modulus = root.kw(1).yW();
						__param_asymKey.o.Exponent = root.kw(2).yW();
						__param_asymKey.o.D = root.kw(3).yW();
						__param_asymKey.o.P = root.kw(4).yW();
						__param_asymKey.o.Q = root.kw(5).yW();
						__param_asymKey.o.DP = root.kw(6).yW();
						__param_asymKey.o.DQ = root.kw(7).yW();
						__param_asymKey.o.InverseQ = root.kw(8).yW();
					} else {
						__param_asymKey.o.Modulus = root.kw(1).yW();
						__param_asymKey.o.Exponent = root.kw(2).yW();
						__param_asymKey.o.D = root.kw(3).yW();
						__param_asymKey.o.P = root.kw(4).yW();
						__param_asymKey.o.Q = root.kw(5).yW();
						__param_asymKey.o.DP = root.kw(6).yW();
						__param_asymKey.o.DQ = root.kw(7).yW();
						__param_asymKey.o.InverseQ = root.kw(8).yW();
					}
				} else if(__param_asymKey.G == 2) {
					if(__param_isPKCS8) {
						if(!"1.2.840.10040.4.1".Equals(pn(__param_derKey)))
							throw new Exception("Invalid PKCS8 DSA key data");
						// The domain parameters come from the algorithm identifier's parameters,
						// and X is then read from the octet string's contents. Y is not read on
						// this path.
						__param_asymKey.d.P = root.kw(1).kw(1).kw(0).yW();
						__param_asymKey.d.Q = root.kw(1).kw(1).kw(1).yW();
						__param_asymKey.d.G = root.kw(1).kw(1).kw(2).yW();
						// skip private key algorithms
						root = new UYN(root.kw(2).yW());
						root.yx();
						__param_asymKey.d.X = root.yW();
					} else {
						// Bare DSA private key: a version at index 0, followed by p, q, g, y and
						// x.
						__param_asymKey.d.P = root.kw(1).yW();
						__param_asymKey.d.Q = root.kw(2).yW();
						__param_asymKey.d.G = root.kw(3).yW();
						__param_asymKey.d.Y = root.kw(4).yW();
						__param_asymKey.d.X = root.kw(5).yW();
					}
				} else if(__param_asymKey.G == 3) {
					if(__param_isPKCS8) {
						if(!"1.2.840.10045.2.1".Equals(pn(__param_derKey)))
							throw new Exception("Invalid PKCS8 ECC key data");
						// oid or explicit parameters
						if(root.kw(1).kw(1).E() == 48) {
							// Same tag test as in Rp: 48 selects explicit parameters through px,
							// and anything else is a named-curve OID.
							UID yj = px(root.kw(1).kw(1).yW());
							__param_asymKey.I.a = Uva.b(yj);
						} else {
							__param_asymKey.I.E(root.kw(1).kw(1).yg());
						}
						// skip private key algorithms
						root = root.kw(2).C();
						// From here on, root is the inner ECPrivateKey taken from the octet
						// string, so the code below handles both PKCS#8 and bare input.
						root.yx();
					}
					// ECPrivateKey holds the version at 0 and the private key octet string at 1.
					// The optional [0] parameters and [1] public key follow.
					__param_asymKey.I.tdg = root.kw(1).yW();
					UYN kUYN = null;
					UYN pUYN = null;
					// With four elements, both optional fields are taken in order without a tag
					// check. With three, the tag decides: 0xA0 gives 0xA0 & 32 = 32 and 0xA0 & 15
					// = 0, so it is the [0] parameters, while 0xA1 gives low bits 1, so it is the
					// [1] public key. With two, neither is read, and under PKCS#8 the curve set
					// from the algorithm identifier remains.
					if(root.yu() == 4) {
						kUYN = root.kw(2).kw(0);
						pUYN = root.kw(3).kw(0);
					} else if(root.yu() == 3) {
						if((root.kw(2).E() & 32) == 32 && (root.kw(2).E() & 15) == 0) {
							kUYN = root.kw(2).kw(0);
						}
						if((root.kw(2).E() & 32) == 32 && (root.kw(2).E() & 15) == 1) {
							pUYN = root.kw(2).kw(0);
						}
					}
					if(kUYN != null) {
						// Inside [0], a SEQUENCE tag 0x30 has bit 16 set (0x30 & 16 = 16) and
						// means explicit parameters. An OID tag 0x06 does not, and is read as a
						// named curve.
						if((kUYN.E() & 16) == 16) {
							UID yj = px(kUYN.yW());
							__param_asymKey.I.a = Uva.b(yj);
						} else {
							__param_asymKey.I.E(kUYN.yg());
						}
					}
					if(pUYN != null) {
						__param_asymKey.I.g(pUYN.yB());
					}
				} else if(__param_asymKey.G == 4) {
					// The algorithm OID is at element 1, child 0. The private key octet string at
					// element 2 wraps another OCTET STRING holding the raw key bytes, which is why
					// its contents are parsed a second time.
					__param_asymKey.e.E(root.kw(1).kw(0).yg());
					UYN privKeySeq = new UYN(root.kw(2).yW());
					privKeySeq.yP();
					__param_asymKey.e.tdi = privKeySeq.yW();

					// The optional trailing fields start at index 3. Constructed tags such as 0xA0
					// are skipped by the & 32 test. 0x81 passes the & 129 test and sets W, while a
					// constructed 0xA1 is caught by the first test and skipped.
					int tmpoffset = 3;
					while (root.yu() > tmpoffset) {
						if ((root.kw(tmpoffset).E() & 32) == 32) {
							// Skip the Attributes
						} else if ((root.kw(tmpoffset).E() & 129) == 129) {
							__param_asymKey.e.W = root.kw(tmpoffset).yW();
						}
						tmpoffset++;
					}
					__param_asymKey.e.T();
				} else {
					throw new XUZ(280, "Unknown key type.");
				}
			} catch(Exception ex) {
				exception = XUZ.w(ex);
			}
			if(!XUq.WW(exception)) throw new XUZ(280, "Error decoding key: " + exception);
		}

		/// <summary>
		/// Exports the loaded certificate or key as bytes in the named format. Most formats build a
		/// string and convert it with XUq.by, PFX output goes through V, and PEM calls N again with
		/// a concrete format. A branch that neither returns nor throws falls through to the final
		/// XUZ 292. Examples are "Auto" with no matching content, or XML with no certificate DER
		/// for public export and no key.
		/// </summary>
		public static byte[] N(Ubc __param_cert, String __param_format, bool __param_privateKey, String __param_password, System.Collections.Hashtable __param_cryptattrs, String __param_stCryptoAlg, String __param_stCryptoProvider) {
			if(__param_cert.Dj())
				throw new XUZ(288, "A valid certificate must be loaded before exporting.");
			// cannot export PKCS11 certificate private keys
			if(__param_privateKey && __param_cert.Da())
				throw new XUZ(288, "Cannot export PKCS#11 certificate's private key");

			// comment - handle null
			String comment =XXa.J(__param_cryptattrs,"Comment") == null ? "" : (String)XXa.J(__param_cryptattrs,"Comment");

			// for Auto on imports with certificate and key return back the same items you passed in
			if(XUq.Am(__param_format, "Auto")) {
				// Auto tries these in order: container content together with a private key
				// request, then certificate DER armored as CERTIFICATE, then a bare key written as
				// PKCS#8 private or public text.
				if(__param_cert.DG() && __param_privateKey)
					return V(__param_cert.De().w.a,__param_password,__param_cert.YI(),null,__param_stCryptoAlg,__param_stCryptoProvider);
				// if DER bytes in and public only return those bytes
				else if(__param_cert.Dc().Length != 0)
					return XUq.l(__param_cert.Dc(), "CERTIFICATE");
				// return private key if asked, else return the public key
				else if(__param_cert.DM()) {
					if(__param_privateKey) {
						if(!__param_cert.DX())
							throw new XUZ(288, "Cannot export public key to PKCS8 private key format.");
						return XUq.by(yC(__param_cert.YI(), __param_password));
					} else
						return XUq.by(pS(__param_cert.YI()));
				}
			// PFX
			} else if(XUq.Am(__param_format, "PFX") || XUq.Am(__param_format, "PKCS12")) {
				if(__param_cert.DG())
					return  V(__param_cert.De().w.a, __param_password, __param_cert.YI(), null, __param_stCryptoAlg, __param_stCryptoProvider);
				// With key-only content, yg builds a certificate using the FakeCertSubject
				// attribute. The key is passed to V only when YI().y() is true.
				if(__param_cert.DM()) {
					String certsub = (String)XXa.J(__param_cryptattrs,"FakeCertSubject");
					// build pfx of cert and key
					Uqw coffset = yg(__param_cert.YI(), certsub);
					if(!__param_cert.YI().y())
						return V(coffset, __param_password, null, null, __param_stCryptoAlg, __param_stCryptoProvider);
					else
						return V(coffset, __param_password, __param_cert.YI(), null, __param_stCryptoAlg, __param_stCryptoProvider);

				} else if(__param_cert.DL()) {
					return V(__param_cert.De().w.a, __param_password, null, null, __param_stCryptoAlg, __param_stCryptoProvider);
				}
			// P7b
			} else if(XUq.Am(__param_format, "P7B")) {
				// Existing P7B data is returned as is. Otherwise a chain is built from the
				// certificate's DER and encoded.
				if(__param_cert.Du())
					return __param_cert.DD();
				if(__param_cert.DM())
					throw new XUZ(288, "Cannot export key to P7B format.");
				UqR chain = UER.d();
				UER.F(chain, __param_cert.Dc());
				return chain.V();
			// X509
			} else if(XUq.Am(__param_format, "X509")) {
				if(__param_cert.DM())
					throw new XUZ(288, "Cannot export key to X509 format.");
				return XUq.l(__param_cert.Dc(), "CERTIFICATE");
			} else if(XUq.Am(__param_format, "XML")) {
				// Certificate DER is used for public XML whenever present. Otherwise the key kinds
				// selected by Dn and Df are written through ya and yy with the private flag, and
				// any other key throws.
				if(__param_cert.Dc().Length != 0 && !__param_privateKey)
					return XUq.by("<X509Data><X509Certificate>" + XUq.bT(XUq.g(__param_cert.Dc())) + "</X509Certificate></X509Data>");
				if(__param_cert.YI() != null) {
					if(__param_privateKey && !__param_cert.DX())
						throw new XUZ(288, "Cannot export public key to XML private key format.");

					if(__param_cert.Dn()) {
						return __param_privateKey ? XUq.by(ya(__param_cert.YW(),true)) : XUq.by(ya(__param_cert.DZ(),false));
					} else if(__param_cert.Df()) {
						return __param_privateKey ? XUq.by(yy(__param_cert.YR(),true)) : XUq.by(yy(__param_cert.Yt(),false));
					} else {
						throw new XUZ(288, "Cannot export ECDSA key or EdDSA key to XML format.");
					}
				}
			// PKCS8 format
			} else if(XUq.Am(__param_format, "PKCS8")) {
				if(__param_cert.YI() == null)
					throw new XUZ(288, "Cannot export certificate to PKCS8 format.");
				if(__param_privateKey) {
					if(!__param_cert.DX())
						throw new XUZ(288, "Cannot export public key to PKCS8 private key format.");	
					return XUq.by(yC(__param_cert.YI(), __param_password));
				} else
					return XUq.by(pS(__param_cert.YI()));
			// PEM format
			} else if(XUq.Am(__param_format, "PEM")) {
				if(__param_privateKey) {
					// A private PEM request calls N again as PKCS1 when YI().g() or YI().E() is
					// true, and as PKCS8 otherwise. A public request prefers X509 when De() is
					// set, then applies the same PKCS1/PKCS8 choice to a bare key.
					return N(__param_cert, (__param_cert.YI().g() || __param_cert.YI().E()) ? "PKCS1" : "PKCS8", true, __param_password, __param_cryptattrs, __param_stCryptoAlg, __param_stCryptoProvider);
				} else  {
					if(__param_cert.De() != null)
						return N(__param_cert, "X509", false, __param_password, __param_cryptattrs, __param_stCryptoAlg, __param_stCryptoProvider);
					if(__param_cert.YI() != null)
						return N(__param_cert, (__param_cert.YI().g() || __param_cert.YI().E()) ? "PKCS1" : "PKCS8", false, __param_password, __param_cryptattrs, __param_stCryptoAlg, __param_stCryptoProvider);
				}
			// PKCS1 format
			} else if(XUq.Am(__param_format, "PKCS1")) {
				if(__param_cert.YI() == null)
					throw new XUZ(288, "Cannot export certificate to PKCS1 format.");
				if(__param_privateKey) {
					if(!__param_cert.DX())
						throw new XUZ(288, "Cannot export public key to PKCS1/PEM private key format.");
					return XUq.by(yO(__param_cert.YI(), __param_password));
				} else
					return XUq.by(pU(__param_cert.YI()));
			// OpenSSH - optional line length after '|'
			} else if(__param_format.ToLower(System.Globalization.CultureInfo.InvariantCulture).StartsWith("openssh",System.StringComparison.Ordinal)) {
				if(__param_cert.YI() == null)
					throw new XUZ(288, "Cannot export certificate to OpenSSH format.");
				if(__param_privateKey) {
					if(!__param_cert.DX())
						throw new XUZ(288, "Cannot export public key to OpenSSHPrivateKey format.");
					// The private OpenSSH comment is the one stored on the key under "comment", as
					// Rl stores it. The public forms use the Comment entry from __param_cryptattrs
					// instead.
					string xcomment = XXa.J(__param_cert.YI().tpq,"comment")==null ? "" : (string)XXa.J(__param_cert.YI().tpq,"comment");
					return XUq.by(S(__param_cert.YI(), __param_password, xcomment));
				} else {
					String[] formatArray = XUq.N(__param_format, "|", true);
					// For "OpenSSH|64", the part after the bar gives lineLength 64; with no bar it
					// is 72. A non-numeric part makes int.Parse throw FormatException.
					int lineLength = formatArray.Length > 1 ? int.Parse(formatArray[1]) : 72;
					return XUq.by(IB(__param_cert.YI(), false, lineLength, comment));
				}
			} else if(__param_format.ToLower(System.Globalization.CultureInfo.InvariantCulture).StartsWith("ssh2publickey",System.StringComparison.Ordinal)) {
				if(__param_cert.YI() == null)
					throw new XUZ(288, "Cannot export certificate to SSH2PublicKey format.");
				String[] formatArray = XUq.N(__param_format, "|", true);
				int lineLength = formatArray.Length > 1 ? int.Parse(formatArray[1]) : 72;
				return XUq.by(IB(__param_cert.YI(), true, lineLength, comment));
			// SSH2PrivateKey
			} else if(__param_format.ToLower(System.Globalization.CultureInfo.InvariantCulture).StartsWith("ssh2privatekey",System.StringComparison.Ordinal)) {
				if(__param_cert.YI() == null)
					throw new XUZ(288, "Cannot export certificate to SSH2PublicKey format.");
				String[] formatArray = XUq.N(__param_format, "|", true);
				int lineLength = formatArray.Length > 1 ? int.Parse(formatArray[1]) : 72;
				return XUq.by(Iv(__param_cert.YI(), lineLength, comment, __param_password));
			// JWK - public/private
			} else if(XUq.Am(__param_format, "JWK")) {
				if(__param_cert.YI() == null)
					throw new XUZ(288, "Cannot export certificate to JWK format.");
				// The key's tpq is replaced by the CertAttrs table before the private check, so
				// the replacement stays even when that check throws.
				__param_cert.YI().tpq = (System.Collections.Hashtable)XXa.J(__param_cryptattrs,"CertAttrs");
				if(__param_privateKey && !__param_cert.DX())
					throw new XUZ(288, "Cannot export public key to JWK private key format.");
				return XUq.by(yi(__param_cert.YI(), __param_privateKey));
			} else if(XUq.Am(__param_format, "PPK")) {
				if(__param_cert.YI() == null)
					throw new XUZ(288, "Cannot export certificate to PPK format.");
				if(!__param_cert.DX())
					throw new XUZ(288, "Cannot export public key to PPK format.");
					// PPK requires the private key and is written through the V overload taking
					// the key, password and comment.
					return V (__param_cert.YI(),__param_password, comment);
			}
			// invalid format passed down to function
			throw new XUZ(292, "Unsupported export format: " + __param_format);
		}
		
		// static key generation - returns internal key format
		public static UvY WL(String __param_pkAlgorithm, int __param_keySize) {
			// Generates a new key and returns it as a UvY with G and the matching field set. RSA
			// and DSA pass the size to Ita.C and Ita.z. Curves are chosen by name and passed to
			// Ita.MS as an index, so __param_keySize is not used for them. Unknown names throw
			// CryptographicException, not XUZ.
			UvY ptk = new UvY();
			if(XUq.Am(__param_pkAlgorithm, "RSA")) {
				System.Security.Cryptography.RSAParameters asObj = Ita.C(__param_keySize);		
				// pass generated key to pkey parameter
				ptk.G = 1;
				ptk.o = asObj;
			} else if(XUq.Am(__param_pkAlgorithm, "DSA")) {
				System.Security.Cryptography.DSAParameters asObj = Ita.z(__param_keySize);		
				// pass generated key to pkey parameter
				ptk.G = 2;
				ptk.d = asObj;
			} else if(__param_pkAlgorithm.ToUpper(System.Globalization.CultureInfo.InvariantCulture).StartsWith("ECDSA",System.StringComparison.Ordinal)) {
				int defaultOID;
				// Each accepted curve name maps to a fixed index for Ita.MS. Adding a curve means
				// adding both a name here and an index that Ita.MS accepts.
				if(XUq.Am(__param_pkAlgorithm, "ECDSA_P256"))
					defaultOID = 0;
				else if(XUq.Am(__param_pkAlgorithm, "ECDSA_P384"))
					defaultOID = 1;
				else if(XUq.Am(__param_pkAlgorithm, "ECDSA_P521"))
					defaultOID = 2;
				else if(XUq.Am(__param_pkAlgorithm, "ECDSA_secp256k1"))
					defaultOID = 10;
				else if(XUq.Am(__param_pkAlgorithm, "ECDSA_secp224k1"))
					defaultOID = 9;
				else if(XUq.Am(__param_pkAlgorithm, "ECDSA_secp192k1"))
					defaultOID = 8;
				else if(XUq.Am(__param_pkAlgorithm, "ECDSA_secp160k1"))
					defaultOID = 7;
				else if(XUq.Am(__param_pkAlgorithm, "ECDSA_BRAINPOOLP160R1"))
					defaultOID = 11;
				else if(XUq.Am(__param_pkAlgorithm, "ECDSA_BRAINPOOLP192R1"))
					defaultOID = 12;
				else if(XUq.Am(__param_pkAlgorithm, "ECDSA_BRAINPOOLP224R1"))
					defaultOID = 13;
				else if(XUq.Am(__param_pkAlgorithm, "ECDSA_BRAINPOOLP256R1"))
					defaultOID = 14;
				else if(XUq.Am(__param_pkAlgorithm, "ECDSA_BRAINPOOLP320R1"))
					defaultOID = 15;
				else if(XUq.Am(__param_pkAlgorithm, "ECDSA_BRAINPOOLP384R1"))
					defaultOID = 16;
				else if(XUq.Am(__param_pkAlgorithm, "ECDSA_BRAINPOOLP512R1"))
					defaultOID = 17;
                else if(XUq.Am(__param_pkAlgorithm, "ECDSA_BRAINPOOLP160T1"))
                    defaultOID = 18;
				else if(XUq.Am(__param_pkAlgorithm, "ECDSA_BRAINPOOLP192T1"))
					defaultOID = 19;
				else if(XUq.Am(__param_pkAlgorithm, "ECDSA_BRAINPOOLP224T1"))
					defaultOID = 20;
				else if(XUq.Am(__param_pkAlgorithm, "ECDSA_BRAINPOOLP256T1"))
					defaultOID = 21;
				else if(XUq.Am(__param_pkAlgorithm, "ECDSA_BRAINPOOLP320T1"))
					defaultOID = 22;
				else if(XUq.Am(__param_pkAlgorithm, "ECDSA_BRAINPOOLP384T1"))
					defaultOID = 23;
				else if(XUq.Am(__param_pkAlgorithm, "ECDSA_BRAINPOOLP512T1"))
					defaultOID = 24;
				else
					throw new System.Security.Cryptography.CryptographicException("Unsupported public key algorithm.");

				ILt asObj = Ita.MS(defaultOID);
					
				// pass generated key to pkey parameter
				ptk.G = 3;
				ptk.I = asObj;
			} else if(__param_pkAlgorithm.ToUpper(System.Globalization.CultureInfo.InvariantCulture).StartsWith("ED",System.StringComparison.Ordinal)) {
				int defaultOID;
				// Indices 3 and 4 are the values Rl stores in e.a for Ed25519 and Ed448.
				if(XUq.Am(__param_pkAlgorithm, "Ed25519"))
					defaultOID = 3;
				else if(XUq.Am(__param_pkAlgorithm, "Ed448"))
					defaultOID = 4;
				else
					throw new System.Security.Cryptography.CryptographicException("Unsupported public key algorithm.");

				ILt asObj = Ita.MS(defaultOID);
					
				// pass generated key to pkey parameter
				ptk.G = 4;
				ptk.e = asObj;
			} else {
				throw new System.Security.Cryptography.CryptographicException("Unsupported public key algorithm.");
			}
			return ptk;
		}

		/// <summary>
		/// Drops a single leading zero byte: {0x00, 0x80} becomes {0x80}, and {0x00, 0x00, 0x01}
		/// loses only its first zero. An empty array throws IndexOutOfRangeException at the index
		/// check.
		/// </summary>
		private static byte[] pH(byte[] __param_num) {
			if(__param_num[0] == 0)
				return XUq.C(__param_num, 1, __param_num.Length-1);
			else
				return __param_num;
		}

		// Fetch contents of PKCS8 publickey file.
		public static String pb(byte[] __param_pkcs8) {
			// Expects SubjectPublicKeyInfo: element 0 must be a SEQUENCE (tag 48) whose first
			// child is an OBJECT IDENTIFIER (tag 6), and that OID is returned. Any other shape, or
			// an exception while parsing, yields "", which callers treat as not PKCS#8.
			try {
				UYN root = new UYN(__param_pkcs8);
				root.yP();
				if (root.yu() > 0 && root.kw(0).s == 48) {
					root.kw(0).yP();
					if (root.kw(0).yu() > 0 && root.kw(0).kw(0).s == 6)
						return root.kw(0).kw(0).yg();
				}
			} catch (Exception) { }
			return "";
		}

		// Fetch contents of PKCS8 privatekey file.
		public static String pn(byte[] __param_pkcs8) {
			// PrivateKeyInfo check: element 0 must be an INTEGER (tag 2) and element 1 a SEQUENCE,
			// whose first-child OID is returned. A SubjectPublicKeyInfo fails the INTEGER test and
			// yields "".
			try {
				UYN root = new UYN(__param_pkcs8);
				root.yP();
				if (root.yu() >= 2 && root.kw(0).s == 2
					&& root.kw(1).s == 48) {  // second element contains AlgorithmIdentifier
					root.kw(1).yP();
					if (root.kw(1).yu() > 0 && root.kw(1).kw(0).s == 6)
						return root.kw(1).kw(0).yg();
				}
			} catch (Exception) { }
			return "";
		}


		/// <summary>
		/// Same OID-to-type mapping as Wg and Ws, except that an unknown OID returns 0 instead of
		/// throwing.
		/// </summary>
		public static int pm(String __param_OID) {
			int out1 = 0;

			if(__param_OID.Equals("1.2.840.113549.1.1.1") || __param_OID.Equals("1.2.840.113549.1.1.10"))
			{
				out1 = 1;
			}
			else if(__param_OID.Equals("1.2.840.10040.4.1"))
			{
				out1 = 2;
			}
			else if(__param_OID.Equals("1.2.840.10045.2.1"))
			{
				out1 = 3;
			}
			else if(__param_OID.Equals("1.3.101.112"))
			{
				out1 = 4;
			}
			else if(__param_OID.Equals("1.3.101.113") || __param_OID.Equals("1.3.101.110") || __param_OID.Equals("1.3.101.111"))
			{
				out1 = 4;
			}
			else
			{
				out1 = 0;
			}

			return out1;
		}

		/// <summary>
		/// Appends the start certificate, then repeatedly searches a copy of the candidates for one
		/// matching the current certificate, appends it and makes it current. Each match is removed
		/// from the copy, so the loop runs at most as many rounds as there are candidates, even
		/// when certificates refer to each other in a cycle. The caller's list is not changed.
		/// </summary>
		public static void Rg(UbF __param_cert, System.Collections.Generic.List<UbF> __param_certs, XXw __param_chain) {
			// add current one
			__param_chain.Add(__param_cert);
			// no certs, get out of here
			if(__param_certs == null || __param_certs.Count == 0) return;
			System.Collections.Generic.List<UbF> sse = new System.Collections.Generic.List<UbF>();
			sse.AddRange(__param_certs);
			int i;
			UbF current = __param_cert;
			// until a self-signed certificate is reached or no issuer is found
			while(true) {
				// stop at a self-signed certificate
				if(current.gZ()) {
					break;
				}
				// level < issuer, subject > = < subject, issuer >
				for(i = 0; i < sse.Count; i++) {
					UbF nxt = sse[i];
					try {
						// Both yD and ys must hold, and the first candidate in list order that
						// passes is taken.
						if(yD(nxt.bj(), current.bP()) && ys(current.bO(), nxt.bO())) {
							current = nxt;
							__param_chain.Add(nxt);
							break;
						}
					} catch(System.Security.Cryptography.CryptographicException) {
						// A CryptographicException leaves i at this candidate. It is then removed
						// below without being added, and the search repeats from the same current
						// certificate.
						break;
					}
				}
				// if found remove and try next
				if(i < sse.Count) {
					// i equals sse.Count only when the inner loop finished without a break,
					// meaning no candidate matched.
					sse.RemoveAt(i);
				// if not found stop
				} else {
					return;
				}
			}
		}

		// used when importing a certstore sequentially
		public static bool Wt(System.Collections.Generic.List<UbF> __param_general, System.Collections.Generic.List<UbF> __param_specific) {
			// General
			UbF current = __param_general[__param_general.Count-1];
			// no additions possible
			if(__param_specific == null || __param_specific.Count == 0 || current.gZ())
				return false;
			// Returned
			XXw aux = new XXw();
			// aux[0] is current itself, added first by Rg, so only entries from index 1 on are
			// new. __param_general must hold at least one element, since its last element is read
			// without a check.
			Rg(current, __param_specific, aux);
			// update general chain
			if(aux.Count > 1) {
				for(int i=1; i < aux.Count; i++)
					__param_general.Add((UbF)aux[i]);
				return true;
			}
			return false;
		}

		// returns chains based on subjects
		public static bool WD(System.Collections.Generic.List<UbF> __param_chain, System.Collections.Generic.List<UbF> __param_general) {
			// First tries to extend the chain from its last certificate, as Wt does. If nothing is
			// added, it scans the chain from the end for a certificate equal under the WE test to
			// some entry of __param_general. It then cuts the chain after that certificate and
			// returns true.
			if(__param_general.Count == 0)
				return false;
			// Chain
			UbF current = __param_chain[__param_chain.Count-1];
			// Returned
			XXw aux = new XXw();
			Rg(current, __param_general, aux);
			// update chain
			if(aux.Count > 1) {
				for(int i=1; i < aux.Count; i++)
					__param_chain.Add((UbF)aux[i]);
				return true;
			// try by subject name in reverse order
			} else {
				for(int i = __param_chain.Count-1; i >= 0; i--) {
					UbF cert = __param_chain[i];
					for(int j = 0; j < __param_general.Count; j++) {
						UbF genl = __param_general[j];
						if(yD(cert.bj(),genl.bj()) && yD(cert.bP(),genl.bP()) && cert.gr().Equals(genl.gr())) {
							// For example, a chain of 4 with a match at i = 1 removes indices 3
							// and 2, leaving 2 certificates. A match at the last index removes
							// nothing but still returns true.
							for(int k = __param_chain.Count-1; k > i; k--)
								__param_chain.RemoveAt(k);
							return true;
						}
					}
				}
				return false;
			}
		}

		public static bool WE(UbF __param_ref, UbF __param_cand) {
			return yD(__param_ref.bj(), __param_cand.bj()) && yD(__param_ref.bP(), __param_cand.bP()) && __param_ref.gr().Equals(__param_cand.gr());
		}

		// public key info comparison
		public static bool WJ(byte[] __param_pubKeyX, byte[] __param_pubKey) {
			// Two nulls count as equal; one null counts as different.
			if(__param_pubKeyX == null && __param_pubKey == null) return true;
			if(__param_pubKeyX == null || __param_pubKey == null) return false;
			// Both arrays are wrapped as IjY with the same first argument 1 and compared with
			// IjY.Equals, not byte by byte.
			IjY biiInfo0 = new IjY(1, __param_pubKeyX);
			IjY biiInfo1 = new IjY(1, __param_pubKey);
			return biiInfo0.Equals(biiInfo1);
		}

        // parse explicit X9.62 EC domain parameters
        public static UID px(byte[] __param_ec) {
			// Reads explicit X9.62 ECParameters in order: version, field ID (type OID, then
			// prime), curve (a, b and an optional seed), base point, order n and an optional
			// cofactor. The prime becomes a UIq, the curve a UIL and the base point a UIj, and
			// these are combined with n and the cofactor into the returned UID.
			UID ecout = null;
			UYN root = new UYN(__param_ec);
			// version
			root.m();
			// field is prime field
			UYN prime = new UYN(root.yW());
			// move to oid
			prime.ys();
			// oid
			IjY pf = new IjY(1, prime.yW());
			// convert to field id
			UIq pfd = new UIq(pf);
			// plain
			UYN curve = new UYN(root.yW());
			// 1st octet A
			IjY one = new IjY(1, curve.yW());
			// 2nd octet B
			IjY two = new IjY(1, curve.yW());
			byte[] sed = null; // seed
			if(!curve.V()) {
				sed = curve.yB();
			}
			// construct curve
			UIL qc = new UIL(pfd, one, two, sed);

			// SEC encoded basepoint G
			byte[] basepec = root.yW();
			// Only the uncompressed form with a leading 0x04 is accepted; X and Y have equal
			// length. A 65-byte point gives bLen = (65 - 1) / 2 = 32, with X taken from offset 1
			// and Y from offset 33.
			int bLen = (basepec.Length-1)/2;
			byte[] bx = new byte[bLen];
			byte[] by = new byte[bLen];
			if(basepec[0] == 4) {
				XXY.w(basepec, 1, bx, 0, bLen);
				XXY.w(basepec, 1+bLen, by, 0, bLen);
			} else {
				throw new XUZ("Unsupported ECPoint format.");
			}
			// public basepoint
			UIj ecpt = new UIj(new IjY(1,bx),new IjY(1,by));

			// order n
			IjY ecn = new IjY(1, root.yW());

			// co-factor h (optional)
			int ech = 1;
			// The cofactor stays 1 unless root.V() is false, in which case it is read.
			if(!root.V()) {
				ech = root.m();
			}
			ecout = new UID(qc, ecpt, ecn, ech);

			return ecout;
		}

		/// <summary>
		/// Parses the XML, adding X509Certificate values as Ubo objects to __param_certs and
		/// RSAKeyValue or DSAKeyValue elements as UvY keys to __param_keys. Text that contains none
		/// of the three element names throws XUZ 271, and so does a run that leaves both lists
		/// empty.
		/// </summary>
		public static void RN(String __param_Xml, XXw __param_certs, XXw __param_keys) {
			if(__param_Xml.IndexOf("DSAKeyValue",System.StringComparison.Ordinal)>=0 || __param_Xml.IndexOf("RSAKeyValue",System.StringComparison.Ordinal)>=0 || __param_Xml.IndexOf("X509Data",System.StringComparison.Ordinal)>=0) {
				UoK xe = new UoK(null, new Object());
				xe.Lr(true);
				xe.ua(__param_Xml);
				XXw nodeList = new XXw();
				if(xe.vpw != null) nodeList.Add(xe.vpw);
				// Depth-first walk with nodeList as a stack. The last node is popped, recognized
				// elements are consumed without visiting their children, and any other node pushes
				// all its children. Since children are pushed in order and popped from the end,
				// siblings A then B yield B's entries before A's.
				while(nodeList.Count > 0) {
					UoM xeNode = (UoM)nodeList[nodeList.Count-1];
					nodeList.RemoveAt(nodeList.Count-1);
					if(xeNode.i("X509Data")) {
						UoM Wx = xeNode.w("X509Certificate");
						if(Wx!=null)
							__param_certs.Add(new Ubo(XUq.r(Wx.q()))); 
					} else if(xeNode.i("RSAKeyValue")) {
						UvY rsaKeyInfo = new UvY();
						rsaKeyInfo.G = 1;
						// Children with other names, such as DP or DQ, are ignored, and a missing
						// child leaves its field unset.
						for(int i=0;i<xeNode.F();i++) {
							UoM rsaKeyValueNode = xeNode.J(i);
							if(rsaKeyValueNode.i("Modulus")) 
								rsaKeyInfo.o.Modulus = XUq.r(rsaKeyValueNode.q());
							else if(rsaKeyValueNode.i("Exponent"))
								rsaKeyInfo.o.Exponent = XUq.r(rsaKeyValueNode.q());
							else if(rsaKeyValueNode.i("D"))
								rsaKeyInfo.o.D = XUq.r(rsaKeyValueNode.q());
							else if(rsaKeyValueNode.i("P"))
								rsaKeyInfo.o.P = XUq.r(rsaKeyValueNode.q());
							else if(rsaKeyValueNode.i("Q"))
								rsaKeyInfo.o.Q = XUq.r(rsaKeyValueNode.q());
							else if(rsaKeyValueNode.i("InverseQ"))
								rsaKeyInfo.o.InverseQ = XUq.r(rsaKeyValueNode.q());
						}
						__param_keys.Add(rsaKeyInfo);
					} else if(xeNode.i("DSAKeyValue")) {
						UvY dsaKeyInfo = new UvY();
						dsaKeyInfo.G = 2;
						for(int i=0;i<xeNode.F();i++) {
							UoM dsaKeyValueNode = xeNode.J(i);
							if(dsaKeyValueNode.i("P"))
								dsaKeyInfo.d.P = XUq.r(dsaKeyValueNode.q());
							else if(dsaKeyValueNode.i("Q"))
								dsaKeyInfo.d.Q = XUq.r(dsaKeyValueNode.q());
							else if(dsaKeyValueNode.i("G"))
								dsaKeyInfo.d.G = XUq.r(dsaKeyValueNode.q());
							else if(dsaKeyValueNode.i("Y"))
								dsaKeyInfo.d.Y = XUq.r(dsaKeyValueNode.q());
							else if(dsaKeyValueNode.i("X"))
								dsaKeyInfo.d.X = XUq.r(dsaKeyValueNode.q());
						}
						__param_keys.Add(dsaKeyInfo);
					} else {
						for(int i=0;i<xeNode.F();i++) {
							nodeList.Add(xeNode.J(i));
						}
					}
				}
				// The counts include any entries the caller's lists held before the call.
				if(__param_certs.Count<=0 && !(__param_keys.Count > 0)) {
					throw new XUZ(271, "Cannot open certificate store: XML encoding method is unknown.");
				}
			} else {
				throw new XUZ(271, "Cannot open certificate store: XML encoding method is unknown.");
			}
		}
	}
}
