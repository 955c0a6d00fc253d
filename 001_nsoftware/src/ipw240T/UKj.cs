/*
 * Holds the state gathered during one handshake and performs the version-dependent crypto steps
 * built on it. The version in vgi is tested by the predicate methods, and w() turns it into the
 * selector vgl. That selector then picks the transcript digest in m, the function N hands to UaX,
 * and the hash S signs with. Signing (S, l), decryption (w) and q read private keys from
 * certificate e, while verification (h, i) and RSA encryption (PL) use the public key of
 * certificate I. The flag c decides which of vgo and vgp each PY, Pj, PG and PH argument goes to,
 * and which labels Pu and U pick. b(UKj) copies a subset of this state from another instance.
 */
using System;

using nsoftware.IPWorks;
using System.Security.Cryptography;

namespace ipw240T {
    /// <summary>
    /// This class stores parameters which are gathered during handshaking.
    /// Some info stored here is copied to a backup if the new connection 
    /// breaks.
    /// </summary>
    internal sealed class UKj {
        public UKj() {
        }
        /// <summary>
        /// Role flag that swaps which of vgo and vgp gets each argument in PY, Pj, PG and PH. It
        /// also chooses the labels in Pu and U, and whether q measures I's public key (true) or e's
        /// private key (false).
        /// </summary>
        public bool c = true;

        public bool x = false;
        public int[] vgh = null;

        /*
     Public fields to do with protocol version for this connection
    */
        public short vgi;
        public short j;

        /// <summary>
        /// Certificate whose public key verifies signatures in h/i and encrypts the value sent by
        /// PL; F(I) requires it to be an RSA certificate.
        /// </summary>
        public UbF I = null;

        public byte[] vgj;
        public byte[] vgk;
        public byte[] d;
        public byte[] k;

        /// <summary>
        /// Certificate holding the local private key, read by S/l for signing, by w for RSA
        /// decryption and by p to decide whether the fixed 512 applies.
        /// </summary>
        public UbF e;

        /// <summary>
        /// RSA public parameters installed by h(RSAParameters); once vgm is set, F returns these
        /// for any RSA certificate instead of the certificate's own key.
        /// </summary>
        private System.Security.Cryptography.RSAParameters a;

        /// <summary>
        /// When non-null, q returns vgn.F() and skips every certificate-based computation.
        /// </summary>
        public UKD vgn;

        public byte[] vgq;

        public byte[] vgr;
        public byte[] R;
        public byte[] P;
        public byte[] s;

        public byte[] vgs;

        public byte[] vgt;

        /// <summary>
        /// Signature scheme id used on the non-u side of Pu and, through A, to pick PSS in the
        /// three-argument h overload; vgw plays the same part for the u side and for S.
        /// </summary>
        public int vgu;
        public byte[] vgv;

        //used for verifying server's signature
        public int vgw;

        /// <summary>
        /// Digest selector, 0, 1 or 2, written by w(). It stays 0 until w runs, so m hashes with
        /// MD5SHA1 and N falls through to UaX.U unless F() holds.
        /// </summary>
        public int vgl = 0;

        public bool vgx = false;

        public int vgy;

        public byte[] n;

        /// <summary>
        /// Set only by h(RSAParameters) and copied by b; while true, F ignores the certificate and
        /// returns field a.
        /// </summary>
        private bool vgm = false;
        /// <summary>
        /// Process-wide RSA key created lazily by the static J() and reused by every instance.
        /// </summary>
        private static System.Security.Cryptography.RSAParameters vgz;
        public bool F() {
            // True only for the exact version value 768; N checks this before looking at vgl.
            return vgi == 768;
        }

        public bool E() {
            return vgi >= 769;
        }

        public bool V() {
            // vgi is a short, so 65277 can only be stored in it as -259. Masking after promotion
            // to int restores the value: (-259) & 65535 = 65277, whereas vgi == 65277 could never
            // be true.
            return ((vgi & 65535) == 65277);
        }

        public bool b() {
            // The masked test is needed alongside >= 770 because the 65277 version is negative as
            // a short and would fail the comparison.
            return vgi >= 770 || ((vgi & 65535) == 65277);
        }

        public bool m() {
            return vgi == 771;
        }

        public bool T() {
            return l(vgi);
        }

        /// <summary>
        /// Static so the same 772 test can be applied to a version that is not yet stored in vgi;
        /// T() applies it to vgi.
        /// </summary>
        public static bool l(int f) {
            return (772 == f);
        }

    public UEa vgo = new UEa();

		/// <summary>
		/// true selects vgp's UKE and false selects vgo's; w() always reads vgo's.
		/// </summary>
		public UKE N(bool f) {
			return f ? vgp.N : vgo.N;
		}

		public UEa vgp = new UEa();

		public bool r() {
			return ((vgp.V()));
		}

		public bool y() {
			return ((vgo.V()));
		}


    /// <summary>
    /// Overrides the RSA public key F returns for every later call, including the copy that b gives
    /// another instance.
    /// </summary>
    public void h(RSAParameters f) {
      a = f;
      vgm = true;
    }

    /// <summary>
    /// Precedence is vgn, then the fixed 512 when p() holds, then IjY.o of the RSA modulus. That
    /// modulus comes from I's public key when c is set and from e's private key otherwise. Any
    /// exception, such as a missing certificate, yields 0 instead of propagating.
    /// </summary>
    public int q() {
      if (vgn != null)
        return vgn.F();

      else if (p())
        return 512;

      else {
        try {
					System.Security.Cryptography.RSAParameters af = c ? F (this.I) : this.J (e);
					return (new IjY (1, af.Modulus)).o ();

                } catch (Exception) {
                    return 0;
                }
            }

        }

        public void w() {
            // Must run after vgi is set and before m, N or S are used, since those read vgl rather
            // than vgi.
            vgl = vgo.N.l(vgi);
        }


        /**
         * Computes the handshake digest for the negotiated version:
         * SHA-384, SHA-256 or MD5/SHA-1.
         * @param data
         */
        public byte[] m(byte[] f) {
            // For example, vgl 1 hashes f with SHA256. Any value outside 0 to 2 throws XUZ 276,
            // which is the only failure path here.
            switch (vgl) {
                case 2: {
                    return  ILw.w( "SHA384").ComputeHash (f);
                }
                case 1: {
                    return  ILw.w("SHA256").ComputeHash(f);
                }
                case 0: {
                    return  ILw.p("MD5SHA1").ComputeHash(f);
                }
                default:
                    throw new XUZ(276, "Unsupported TLS version.");
            }
        }

        /**
         * 
         * @param data
         * @return the data to be signed or verified in a TLS 1.3 CertificateVerify.
         */
        public byte[] Pu(byte[] f, bool u) {
          // Builds the CertificateVerify input as 64 bytes of value 32, then a context label, a
          // single 0 byte and the digest m(f) of the transcript. The client label UKo.Y is chosen
          // when c equals u and the server label UKo.K when they differ. u also selects vgw
          // instead of vgu as the scheme.
          byte[] z = m(f);

          XXX af = new XXX();
          for (int @as=0;@as<64;@as++) {
            af.Oj(32);
          }

          if (c) {
            if (u)
              af.Oc(UKo.Y);
            else
              af.Oc(UKo.K);
          } else {
            if (u)
              af.Oc(UKo.K);
            else
              af.Oc(UKo.Y);
          }
          af.Oj(0);

          af.Oc(z);

          int an = u?vgw:vgu;

          // Schemes 2055 and 2056 map to an empty hash name in UKo.A, so the assembled buffer is
          // returned unhashed. Any other scheme hashes it, e.g. 2053 gives SHA384, and an unknown
          // scheme makes UKo.A throw.
          if(an == 2055 || an == 2056){
            return af.C ();
          }else{
            string bk = UKo.A(an);

            byte[] bl = ILw.w(bk).ComputeHash(af.C ());
            return bl;
          }

        }
    public void PY(byte[] f, byte[] u) {
      // PY and Pj mirror each other: for the same c, PY hands the pair to vgp while Pj hands it to
      // vgo, and the reverse when c is false.
      if(c) {
        vgp.o(f,u);
      }else {
        vgo.o(f,u);
      }
    }
    public void Pj(byte[] f, byte[] u) {
      if(c) {
        vgo.o(f,u);
      }else {
        vgp.o(f,u);
      }
    }
    public void PG(byte[] f, byte[] u) {
      // With c set, f goes to vgp and u to vgo; with c clear, the assignment is swapped. PH below
      // follows the same rule with y instead of g.
      if(c) {
        vgo.g(u);
        vgp.g(f);
      }else {
        vgo.g(f);
        vgp.g(u);
      }
    }

    public void PH (byte[] f, byte[] u) {
      if (c) {
        vgo.y (u);
        vgp.y (f);
      } else {
        vgo.y (f);
        vgp.y (u);		
      }

    }



    public byte[] U(bool f) {
      // The client-side label is chosen when f equals c and the server-side one when they differ.
      // F() picks the four-letter labels, otherwise the finished labels are used. For example, f
      // true, c false and F() false returns UKo.vfy.
      if (f) {
        if (F())
          return c ? UKo.S : UKo.vgb;
        else
          return c ? UKo.O : UKo.vfy;
      } else {
        if (F())
          return c ? UKo.vgb : UKo.S;
        else
          return c ? UKo.vfy : UKo.O;
      }
    }

    /// <summary>
    /// Copies references only, so byte arrays and certificates become shared with f. c, vgo, vgp,
    /// vgn, vgu, vgw and the remaining key-exchange arrays are left untouched.
    /// </summary>
    public void b(UKj f) {
      this.vgj = f.vgj;
      this.j = f.j;
      this.x = f.x;

      this.vgh = f.vgh;
      this.k = f.k;
      this.a = f.a;

      this.vgm = f.vgm;
      this.e = f.e;
      this.I = f.I;
      this.vgi = f.vgi;
      this.vgk = f.vgk;
      this.d = f.d;
      this.vgl = f.vgl;
    }




    public bool p() {
      // True when vgo.N.wp() holds and e is null or its private modulus gives IjY.o greater than
      // 512. A CryptographicException while reading e's key also counts as true; any other
      // exception propagates to the caller.
      if (vgo.N.wp()) {
        if (e != null) {
          try {
            System.Security.Cryptography.RSAParameters z = J(e);

            return (new IjY(1, z.Modulus)).o() > 512;
          } catch(System.Security.Cryptography.CryptographicException){
            return true;
          }
        }
        else
          return true;

      } else
        return false;
    }

    private static object W = new object();
    private static bool M = false;

    public static System.Security.Cryptography.RSAParameters J() {
      // Double-checked locking: the unlocked test avoids taking W once the key exists, and the
      // second test inside the lock stops two threads from both generating it. M is set only after
      // vgz is assigned.
      if (!M) {
        lock (W) {
          if (!M) {
            System.Security.Cryptography.AsymmetricAlgorithm an = ILw.z("RSA");
            ILw.b(ref an, 512);
            vgz = (System.Security.Cryptography.RSAParameters)ILw.A(an, true);
            M = true;
          }
        }
      }
      return vgz;
    }

    public byte[] i(byte[] f, byte[] u, byte[] z, int af) {
      // The seed is u followed by z, or z alone when u is empty, before being passed to N with
      // secret f and output length af.
      byte[] an = z;

      if (u.Length != 0)
        an = UKo.b(u,z);

      return N(f, an, af);
    }

    public byte[] N(byte[] f, byte[] u, int z) {
      // F() is tested first, so the version value 768 always uses UaX.o whatever vgl holds.
      // Otherwise vgl 1 and 2 pick UaX.i and UaX.h, and anything else, including 0, uses UaX.U.
      if (F())
        return UaX.o(f, u, z);
      else if (this.vgl == 1)
        return UaX.i(f, u, z);
      else if (this.vgl == 2)
        return UaX.h(f, u, z);
      else 
        return UaX.U(f, u, z);
    }

    public void PL(byte[] f, UvN u) {
      //RSA Encrypt the PreMasterSecret in the Client Key Exchange
      UbF z = this.I;
      byte[] af = null;

      // Only RSA certificates (gQ() == 1) are accepted; any other type throws XUZ 278 before
      // anything is written to u.
      if (z.gQ () == 1) {
        af = ILw.m((object)F(z), f, false);

        int @as = af.Length;

        // For versions where E() or V() holds, a length prefix is written before the ciphertext;
        // otherwise only the bytes go out. Since @as equals af.Length, the whole array is written
        // either way.
        if (E() || V()) {
          u.kE(@as);
        }

        u.V(af, af.Length - @as, @as);
      } else {
        throw new XUZ(278, "Public Key Encryption only supported with RSA certificates");
      }
    }

    public byte[] w(byte[] f) {
      UbF u = e;

      if (u.gQ () == 1) {
        // When p() holds, the shared 512-bit key replaces e's own private key. The decrypted
        // output then has one leading zero byte removed by i.
        System.Security.Cryptography.RSAParameters af = p() ? UKj.J() : J (u);

        return i(ILw.T((object)af, f, false));
      } else {
        throw new XUZ(278, "Public Key Encryption only supported with RSA certificates");
      }
    }

    public bool h(byte[] f, byte[] u, string z) {
      // Verifies with I's public key, taking the PSS choice from scheme vgu via A; the
      // four-argument overload lets the caller supply that flag directly.
      return this.i(this.I, f, u, z, this.A(vgu));
    }

    public bool h(byte[] f, byte[] u, string z, bool af) {
      return this.i(this.I, f, u, z, af);
    }

    private bool i(UbF f, byte[] u, byte[] z, string af, bool an) {
      // Type 1 is verified through Ita with the RSA public key, and types 3 and 4 use the ILt from
      // V. Every other type goes to C, which accepts only type 2 and otherwise throws XUZ 278.
      if (f.gQ () == 1) {
        Ita bd = new Ita();
        bd.d(F(f));
        
        return bd.X(z, u, af, an, af, -1, true);
      } else if (f.gQ() == 3) {
        return ILw.T((object)V(f), z, u, af);
      } else if (f.gQ() == 4) {
        return ILw.m((object)V(f), z, u, "");
      } else {
        return ILw.T((object)C(f), z, u, af);
      }
    }

        /// <summary>
        /// Signs a block of data with the local certificate's private key i.e. for CertificateVerify
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public byte[] S(byte[] f) {
            // Hash name follows vgl (vgl 2 gives SHA384), but when T() holds the scheme vgw
            // decides instead, through UKo.A.
            string u = "MD5SHA1";
            if (vgl == 1) u = "SHA256";
            if (vgl == 2) u = "SHA384";
        if (T()) {
				u = UKo.A (vgw);
			}

      bool z = A(vgw);
      return this.l (f, u, z);
		}

		public byte[] l(byte[] f, string u, bool z) {
			UbF af = e;

			// Signing uses certificate e and branches on its key type; RSA is type 1 here.
			if (af.gQ () == 1) {

                Ita bd = new Ita();

                System.Security.Cryptography.RSAParameters be;

                // If building private parameters throws, the public parameters are used, so the
                // next check decides whether a native key handle must be used instead.
                try {
                    be = J(af);
                } catch (System.Exception) {
                    be = F(af);
                }

				if((be.D == null || be.Modulus == null) // no private keys
						&& !((be.P!=null && be.Q!=null) // but still have CRT private keys
						&& be.InverseQ!=null)){

					// The native handle is used only when XUD.h() holds, gA() is non-zero and K()
					// is 0 or 1. Every failure in this block, including inside bd.p, surfaces as
					// the same CryptographicException because the catch rethrows it.
					try{
						if (XUD.h() && af.gA () != System.IntPtr.Zero && (af.K () == 0 || af.K () == 1)) {

							nint bk = af.gA ();

							bd.p (bk);
						} else {
							throw new System.Security.Cryptography.CryptographicException ("Unable to sign data (No private keys)");
						}
					}catch{
						throw new System.Security.Cryptography.CryptographicException ("Unable to sign data (No private keys)");
					}
				}else{
					bd.d (be);
				}
				byte[] @as = bd.h (f, u, z, u, -1);
				return @as;
			} else if(af.gQ () == 3) {

				ILt bn = null;
				try{
					// The first attempt passes false; only if it throws is Ubw.h retried with
					// true.
					bn = (ILt) Ubw.h (af, false);
				}catch (Exception){
					bn = (ILt) Ubw.h (af, true);
				}
				
				// When bn.w() is false, signing goes through the native handle under the same
				// conditions as the RSA branch, again with every failure reported as the same
				// exception.
				if(!bn.w ()){
					try{
						if (XUD.h () && af.gA () != System.IntPtr.Zero && (af.K () == 0 || af.K () == 1)) {
							nint bx = af.gA ();
							Ita by = new Ita ();
							by.MA (bx);
							byte[] cb = by.U (f, 1);
							return cb;
						} else {
							throw new System.Security.Cryptography.CryptographicException ("Unable to sign data (No private keys)");
						}
					} catch {
						throw new System.Security.Cryptography.CryptographicException ("Unable to sign data (No private keys)");
					}

				}

				return ILw.F((object)bn, f, u, false, (string)null, 0, true);
			} else if(af.gQ () == 4){
				return ILw.V((object)V(af), f, "");
			} else {

				// Remaining key types are signed as DSA with SHA1. The result is split into its
				// first 20 bytes and the rest before ILw.Cj combines them, e.g. 40 bytes become
				// two 20-byte parts.
				byte[] cf = ILw.b((object)g(af), f, "SHA1");

				byte[] ck = new byte[20];
				byte[] cn = new byte[cf.Length - ck.Length];

				XXY.w(cf, 0, ck, 0, ck.Length);
				XXY.w(cf, ck.Length, cn, 0, cn.Length);

				return ILw.Cj(ck,  cn);

			}

		}

        public static byte[] i(byte[] f)
        {
            // Removes at most one leading zero: {0, 0, 5} becomes {0, 5}. An empty array throws
            // IndexOutOfRangeException on the index.
            if (f[0] == 0) {
                byte[] u = new byte[f.Length - 1];
                XXY.w(f, 1, u, 0, u.Length);
                return u;
            } else
                return f;
        }


        private System.Security.Cryptography.RSAParameters J(UbF f) {
            if (f == null)
                throw new XUZ(278, "Have no Certificate to get private keys from");

            System.Security.Cryptography.RSAParameters u;
            u = default(System.Security.Cryptography.RSAParameters);

            // The cast to UIX throws InvalidCastException for a certificate whose key is not that
            // type. Exponent and the CRT fields stay null unless the key is a UIR, and l checks
            // for that case.
            UIX z = (UIX)f.gt();
            u.Modulus = K(z.PQ());
            u.D = K(z.PZ());

            if (z is UIR) {
                UIR af = (UIR)z;
                u.Exponent = K(af.cW());
                u.P = K(af.ct());
                u.Q = K(af.cR());
                u.DP = K(af.cI());
                u.DQ = K(af.cs());
                u.InverseQ = K(af.ck());	
            }

            return u;
        }


        private System.Security.Cryptography.RSAParameters F(UbF f) {
            if (f != null && f.gQ() == 1) {
                // Field a takes precedence once vgm is set. If gi() returns null, the result has
                // null Modulus and Exponent rather than throwing.
                if (vgm) return a;
        
				UIU z = (UIU)f.gi ();
        System.Security.Cryptography.RSAParameters af;
        af = default(System.Security.Cryptography.RSAParameters);
        if (z != null) {
          af.Modulus = K(z.PQ());
          af.Exponent = K(z.PX());
        }

        return af;
      } else
        throw new XUZ(278, "No RSA Public Key Available");
    }

    private System.Security.Cryptography.DSAParameters g(UbF f) {
      if (f == null) {
        throw new XUZ(278, "Have no Certificate to get private keys from");
      }

      // X is filled only when gt() yields a key, and P, G and Q only when that key has domain
      // parameters from cP(). Absent parts stay null.
      UIw u = (UIw) f.gt();
      System.Security.Cryptography.DSAParameters z;
      z = default(System.Security.Cryptography.DSAParameters);
      UIN af = null;
      if (u != null) {
        z.X = K(u.cc());
        af = u.cP();
      }

      if (af != null) {
        z.P = K(af.cB());
        z.G = K(af.ce());
        z.Q = K(af.cv());
      }

      return z;
    }

    private System.Security.Cryptography.DSAParameters C(UbF f) {
      // Throws XUZ 278 unless the certificate is type 2 and gi() returns a key; parameters missing
      // from cP() are left null.
      if (f != null && f.gQ () == 2) {
        UIc z = (UIc) f.gi ();
        if (z != null) {
          System.Security.Cryptography.DSAParameters an;
          an = default(System.Security.Cryptography.DSAParameters);
          UIN @as = null;
          if (z != null) {
            an.Y = K(z.cD());
            @as = z.cP();
          }

          if (@as != null) {
            an.P = K(@as.cB());
            an.G=K( @as.ce());
            an.Q=K( @as.cv());
          }

          return an;
        }
      }

      throw new XUZ(278, "No DSA Public Key Available");
    }

    private ILt V(UbF f) {
				// Type 4 keys come from Ubw.x and all other types from Ubw.m.
				if (f.gQ () == 4)
                    return (ILt) Ubw.x (f);
                else
                    return (ILt) Ubw.m (f);
    }

    private byte[] K(IjY f) {
      if (f == null) {
        return null;
      }
      // Re-encodes the value with sign 1 and strips one leading zero byte through i. Null input
      // returns null, so optional key parts stay null.
      return i((new IjY(1, f.m ())).m());
    }
    
        /// <summary>
        /// Determines whether the signature scheme is RSA-PSS on a TLS 1.3 connection.
        /// </summary>
        /// <returns></returns>
    private bool A(int f) {
      // Only the three ids 2052 to 2054 can yield true, and only when T() holds; any other id is
      // false on every version.
      switch (f) {
        case 2052:
        case 2053:
        case 2054:
          return T();

        default:
          return false;

      }
    }
  }
}
