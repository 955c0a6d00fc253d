/*
 * Opens a certificate store held in memory and answers lookups against it. W(int, byte[], String)
 * records the store type and password, then parses the bytes with a Wr reader. The reader's
 * results fill P with one duo per certificate, n with the reader's key, kts with its attributes
 * and C with any bare public key. A key that comes with no certificates gets a certificate
 * generated from it. The five-argument lookup W picks an entry, re-reads n and kts for it and
 * returns a dFI description. The key, chain and listing methods read P and n, so the store must be
 * loaded before they are called.
 */
using System;

namespace ipw240P
{
	internal class duN : Md, dBJ, System.IDisposable
	{    
		/// <summary>
		/// Key object built by Wo.Sf from the reader's current entry; null when nothing was loaded
		/// or the reader reported no key.
		/// </summary>
		protected internal Wc n = null;
		/// <summary>
		/// Passed to Wo.Sf each time n is rebuilt; no code in this class assigns it another value.
		/// </summary>
		protected internal String j = "";                                                
		/// <summary>
		/// One duo per loaded certificate, holding the parsed certificate in B and its subject text
		/// in J.
		/// </summary>
		protected internal dSJ P = new dSJ();
		/// <summary>
		/// Subject of the certificate chosen by the last successful lookup that found a
		/// certificate.
		/// </summary>
		protected internal String M = "";
        protected internal int Q = 0;
		protected internal byte[] b = bfx;
		protected internal String w = "";
		/// <summary>
		/// Raw public key bytes, set only when the store holds a bare public key; when non-empty,
		/// lookups describe this key instead of any certificate.
		/// </summary>
		protected internal byte[] C = bfx;
        /// <summary>
        /// Result of info.l() from the last lookup that returned.
        /// </summary>
        protected internal byte[] J = bfx;
		protected internal System.Collections.Hashtable kts = new System.Collections.Hashtable();
		private Wr storeReader = null;

		protected internal duN() : base(new Object())
		{
		}

	    public virtual byte[] pK()
		{
            return b;
        }

		/// <summary>
		/// The store's bytes are kept through dxa.c in b, which pK returns, before they are parsed.
		/// </summary>
		public virtual void W(int storeType, byte[] store, String password)
		{
            w = password;
			this.Q = storeType;
			b = dxa.c(store);
			this.LoadStore(storeType, store);
        }
		
		public virtual void MZ()
		{
        }

	    private void LoadStore(int storeType, byte[] data)
		{
            // For these store types the bytes are first passed through dxa.sp and then Wo.yZ
            // before parsing; other types go to the reader unchanged.
            switch (storeType)
			{
				case 6:
				case 8:
				case 13:
				case 14:
				case 16:
				case 18:
				case 21:
				{
                    data = Wo.yZ(dxa.sp(data));
                    break;
				}
            }
            // Null or empty data loads nothing: P stays empty and n stays null, so MK then returns
            // 0.
            if (data == null || data.Length == 0)
			{
			}
			else
			{
				String errorText = "";
                try
				{
					storeReader = new Wr();
                    storeReader.k(data, Wo.yW(storeType), w);
                    // With no entry, the reader's error text is captured before throwing, so the
                    // catch below can map it to a specific code.
                    if (storeReader.SU() == null)
					{
						errorText = storeReader.SW();
                        throw new dxQ("Invalid certificate data");
                    }
                    dSJ certificates = storeReader.SM();
                    for (int i = 0; i < certificates.Count; i++)
					{
                        Wx entry = (Wx)certificates[i];
                        duo item = new duo();
                        item.B = entry.U;
                        item.J = gI(entry.U);
                        this.P.Add(item);
                        }
                    if (storeReader.SU() != null)
					{
						// kts replaces the field's initial empty table with the reader's attribute
						// table.
						n = Wo.Sf(storeReader.SU(), j);
						kts = storeReader.SU().emf;
						// The raw public key is taken only when the reader's entry answers false
						// to s() and the reader answers true to SV().
						if (!storeReader.SU().s() && storeReader.SV())
						{
                            // public key
                            C = storeReader.SU().ss();
                            // When ss() yields nothing, the key is taken from the PEM text
                            // instead: the BEGIN and END PUBLIC KEY lines, each ending in CRLF,
                            // are removed and the remaining body goes through dxa.se.
                            if (C.Length == 0)
							{
						   	    String pem = Wo.pr(storeReader.SU());
						   	    pem = pem.Replace("-----BEGIN PUBLIC KEY-----\r\n", "").Replace("-----END PUBLIC KEY-----\r\n", "");
						   	    C = dxa.se(pem);
                            }
                        }
                    }
                }
                catch (dxQ ex)
				{
					if (errorText.Contains(Wo.ekm))
					{
                        throw new dxQ(280, Wo.ekm);
                    }
                    if (errorText.Contains(Wo.ekn))
					{
                        throw new dxQ(9999, Wo.ekn);
                    }
					if (ex.b() == 9999)
					{
						throw ex;
					}
					String message = "The certificate store could not be opened: " + dxQ.g(ex);
                    throw new dxQ(271, message);
                }
                // A key with a private part (n.h()) but no certificates gets a generated
                // certificate. Its Q flag makes the subject search in W accept it for any subject.
                if (this.P.Count == 0 && n != null && n.h() != null)
				{
                    // PEM certificate
                    duo pemItem = new duo();
                    pemItem.B = CreatePemKeyCertificate(n);
                    pemItem.J = gI(pemItem.B);
                    pemItem.Q = true;
                    this.P.Add(pemItem);
                }
			}
        }

        private static doL CreatePemKeyCertificate(Wc key)
		{
            doL result = new doL();
            Ta keyPair = new Ta();
            Wo.XS(keyPair, key);
            try
			{
                // The subject is made unique with dxa.l(). The hash is SHA1 when FN.kX() is true
                // and SHA256 otherwise.
                result.h = Wo.j(keyPair, "CN=pem_key_" + dxa.l(), 1, 0, 365, null, null, FN.kX() ? "SHA1" : "SHA256");
            }
			catch (System.Security.Cryptography.CryptographicException ex)
			{
				throw new dxQ(ex);
			}
			return result;
        }

		public System.Collections.Hashtable NU()
		{
			return kts;
		}

		public virtual dFI jL(string thumbprint)
		{
            return W("", "", "", null, thumbprint);
        }

		public virtual dFI S(string issuer, string serialNumber)
		{
            return W(issuer, serialNumber, "", null, null);
        }

		public virtual dFI S(string subject, byte[] encoded)
		{
            return W("", "", subject, encoded, null);
        }

		/// <summary>
		/// The thumbprint takes precedence, then the issuer and serial pair, then the subject and
		/// encoded-bytes search.
		/// </summary>
		protected internal virtual dFI W(String issuer, String serialNumber, String subject, byte[] encoded, String thumbprint)
		{
            duo match = null;
			// The thumbprint is lowercased once here; the per-item comparison below is exact.
			if (thumbprint != null) thumbprint = thumbprint.ToLower(System.Globalization.CultureInfo.InvariantCulture);

            for (int i = 0; i < this.P.Count; i++)
			{
				duo item = (duo)this.P[i];
                if (thumbprint != null && thumbprint.Length > 0)
				{
					String hash = "";
					// Its length picks which item digest to compare: 32 characters use g(), 40 use
					// X() and 64 use Y(). Any other length throws 272, but only when P has at
					// least one item.
					if (thumbprint.Length == 32)
					{
						hash = item.g();
					}
					else if (thumbprint.Length == 40)
					{
						hash = item.X();
					}
					else if (thumbprint.Length == 64)
					{
						hash = item.Y();
					}
					else
					{
						throw new dxQ(272, "Unsupported thumbprint hash algorithm.");
					}
                    if (hash.Equals(thumbprint))
					{
						match = item;
						break;
					}

				}
				else if (issuer.Length > 0 && serialNumber.Length > 0)
				{
					String itemIssuer = s(item.B);
					String itemSerial = gf(item.B);
					if (itemIssuer.Equals(issuer) && itemSerial.ToUpper(System.Globalization.CultureInfo.InvariantCulture).Equals(serialNumber.ToUpper(System.Globalization.CultureInfo.InvariantCulture)))
					{
						match = item;
					}
				}
				else
				{
					String itemSubject = gI(item.B);
                    // A subject of "*" or a generated key certificate (Q) takes the first item
                    // reached. A dxa.sF match on the raw subjects, or on both subjects passed
                    // through Wo.BT, also ends the search.
                    if (subject.Equals("*"))
					{
						match = item;
						break;
					}
                    if (item.Q)
					{
                        match = item;
						break;
                    }
                    if (dxa.sF(itemSubject, subject))
					{
						match = item;
						break;
					}
					if (dxa.sF(Wo.BT(itemSubject), Wo.BT(subject)))
					{
						match = item;
						break;
					}
	                // A case-insensitive substring match counts only while nothing has matched. An
	                // empty subject is a substring of any subject, so it selects the first item.
	                if (match == null && (itemSubject.ToLower(System.Globalization.CultureInfo.InvariantCulture).IndexOf(subject.ToLower(System.Globalization.CultureInfo.InvariantCulture), System.StringComparison.Ordinal) > -1 || Wo.BT(itemSubject).ToLower(System.Globalization.CultureInfo.InvariantCulture).IndexOf(Wo.BT(subject.ToLower(System.Globalization.CultureInfo.InvariantCulture)), System.StringComparison.Ordinal) > -1))
					{
						match = item;
					}
					// A match on the encoded bytes overrides any earlier choice, but the loop
					// keeps going.
					if (dxa.u(Wo.BU(encoded), X(item.B)))
					{
						match = item;
				    }
				}
			}
	        dFI info = new dFI();
			// A bare public key store is described from C whatever the loop found. The key type
			// comes from n.Y(): 1, 2, 3 and 4 give the names below. The digests are taken over
			// Wo.Bj(C).
			if (C != null && C.Length != 0)
			{
				info.w(C);
				if (n.Y() == 1)
				{
				    info.t("RSA_RSA");
				}
				else if (n.Y() == 2)
				{
				    info.t("X957_DSA");
				}
				else if (n.Y() == 3)
				{
				    info.t("IdEcPublicKey");
				}
				else if (n.Y() == 4)
				{
				    info.t("EdDSA");
				}
				byte[] keyData = Wo.Bj(C);
				info.CJ(Wo.SL("MD5", keyData));
				info.Cw(Wo.SL("SHA1", keyData));
				info.CV(Wo.SL("SHA256", keyData));
				if (n != null)
				{
				    info.u(n.yx());
				}
				if (ipw240P.MM.Q(kts, "JWK-NotBefore")) info.V((String)ipw240P.MM.E(kts, "JWK-NotBefore"));
				if (ipw240P.MM.Q(kts, "JWK-NotAfter")) info.X((String)ipw240P.MM.E(kts, "JWK-NotAfter"));
            }
			else if (match != null)
			{
				M = gI(match.B);
				// The reader is pointed at the matched subject, and n and kts are re-read from it.
				// Later calls such as MU, jZ, Mj and MK then see whatever key the reader reports.
				if (storeReader != null)
				{
					storeReader.X(M);
					n = Wo.Sf(storeReader.SU(), j);
					kts = storeReader.SU().emf;
				}
				byte[] encodedCert = X(match.B);
				info.w(encodedCert);
				info.V(Y(match.B));
                info.X(m(match.B));
                info.m(V(match.B));
                info.k(s(match.B));
                info.J(t(match.B));
                info.P(match.J);
				info.t(A(match.B));
                info.u(this.z(match.B));
                info.Y(gf(match.B));
                info.Cb(this.gg(match.B));
				info.CC(M);
				info.b(gU(match.B));
                info.CJ(Wo.SL("MD5", encodedCert));
                info.Cw(Wo.SL("SHA1", encodedCert));
				info.CV(Wo.SL("SHA256", encodedCert));
                info.Cm(gj(match.B));
                info.CX(match.d);
                info.Ca(match.Q);
            }
			else
			{
				throw new dxQ(272, "Cannot find specified certificate.");
			}
            J = info.l();
            return info;
        }

		public virtual void MN(string subject)
		{
            throw new dxQ(702, "Not implemented.");
		}

		protected internal byte[] X(doL cert)
		{
            return dxa.c(cert.o());
        }

		protected internal string Y(doL cert)
		{
            // Formats the time taken from mmy.V with the pattern dd-MMM-yyyy HH:mm:ss; m does the
            // same for mmy.S.
            TP time = Wo.V(cert.h.U.mmy.V.dmd, cert.h.U.mmy.V.b);
            return time.k().ya("dd-MMM-yyyy HH:mm:ss");
        }

		protected internal string m(doL cert)
		{
            TP time = Wo.V(cert.h.U.mmy.S.dmd, cert.h.U.mmy.S.b);
            return time.k().ya("dd-MMM-yyyy HH:mm:ss");
        }

		protected internal dSJ V(doL cert)
		{
            // Returns an empty list rather than null when the mna.L flag is false.
            if (cert.h.U.mna.L)
			{
                drP extension = new drP();
                extension.n(cert.h.U.mna.dme);
                return Wo.pp(extension);
			}
            else
			{
				return new dSJ();
			}
        }

        protected internal string s(doL cert)
		{
            return Wo.yO(cert.h.U.mmx.V);
        }
	    
		protected internal string t(doL cert)
		{
            return Wo.q(cert.h.U.mmx.V, true);
        }

		protected internal static string o(doL cert)
		{
            return Wo.py(cert.h.U.h);
        }

		protected internal string A(doL cert)
		{
            return Wo.pj(cert.h.U.h);
        }

		protected internal int z(doL cert)
		{
            return Wo.pU(cert.h.U.h);
        }

		protected internal string gf(doL cert)
		{
            byte[] serialBytes = cert.h.U.i.dme;
            String hex = new z(1, serialBytes).r(16).ToUpper(System.Globalization.CultureInfo.InvariantCulture);
			// Left-pads with zeros to twice the byte count. For example, two serial bytes that
			// render as "A" become "000A".
			for (int i = hex.Length; i < serialBytes.Length * 2; i++)
			{
				hex = "0" + hex;
			}
            return hex;
        }
	    
		protected internal string gg(doL cert)
		{
            string value = cert.h.f.U.Q;
            return Wo.Bv(value);
        }
	    
		protected internal static string gI(doL cert)
		{
            return Wo.yO(cert.h.U.f.V);
        }

		protected internal static string gU(doL cert)
		{
            return Wo.q(cert.h.U.f.V, true);
        }
	    
		protected internal string gj(doL cert)
		{
			// Version number 0, 1 and 2 map to V1, V2 and V3; any other value gives an empty
			// string.
			switch (((doJ)cert.h.U.b.V).V)
			{
			    case 0:
			    {
					return ("V1");
			    }
			    case 1:
			    {
					return ("V2");
				}
			    case 2:
			    {
					return ("V3");
				}
			    default:
			    {
					return "";
				}
			}
		}

		public virtual Br MU(string subject)
		{
			// The subject is ignored; this returns the private part of whatever key n currently
			// holds.
			if (n != null)
			{
                return n.h();
            }
			return null;
        }

	    public virtual Bo x(string subject, byte[] encoded)
		{
			// When a key is loaded, it is returned without searching certificates. Otherwise "*"
			// or an exact subject match lets the last such item win. A substring match counts only
			// while nothing has matched, and an encoded-bytes match overrides.
			if (n != null)
			{
                return n.t();
            }
			duo match = null;
			for (int i = 0; i < this.P.Count; i++)
			{
			    duo item = (duo)this.P[i];
			    if (subject.Equals("*"))
				{
			    	match = item;
			    }
				else if (gI(item.B).Equals(subject))
				{
			        match = item;
				}
			    else if (match == null && gI(item.B).IndexOf(subject, System.StringComparison.Ordinal) > -1)
				{
			        match = item;
				}
				if (dxa.u(Wo.BU(encoded), X(item.B)))
				{
		    	    match = item;
				}
			}
			return this.gL(match != null ? match.B : null);
		}

		protected internal Bo gL(doL cert)
		{
			if (cert == null)
			{
                return null;
            }
			return Wo.pN(cert.h.U.h);
		}

	    public virtual string O(string subject, byte[] encoded)
		{
		    duo match = null;
		    for (int i = 0; i < this.P.Count; i++)
			{
		        duo item = (duo)this.P[i];
		        // Same search as x, but here the matched certificate's key is preferred over n.
		        if (subject.Equals("*"))
				{
		            match = item;
		        }
				else if (gI(item.B).Equals(subject))
				{
		            match = item;
		        }
		        else if (match == null && gI(item.B).IndexOf(subject, System.StringComparison.Ordinal) > -1)
				{
		            match = item;
		        }
				if (dxa.u(Wo.BU(encoded), X(item.B)))
				{
		            match = item;
		        }
		    }
		    byte[] keyBytes = bfx;
		    Bo publicKey = null;
		    if (match != null && match.B != null)
			{
				publicKey = this.gL(match.B);
			}
			else if (n != null)
			{
				publicKey = n.t();
			}
			if (publicKey != null)
			{
				keyBytes = publicKey.jL();
			}
			// keyBytes stays bfx when neither a certificate nor n supplies a key. The bytes are
			// wrapped with the PUBLIC KEY label by dxa.o and passed through dxa.sy.
			return dxa.sy(dxa.o(keyBytes, "PUBLIC KEY"));
		}
	    
		public virtual string jZ(string subject)
		{
			// Store types 20 and 23 refuse export with code 288.
			if (this.Q == 20 || this.Q == 23)
			{
				throw new dxQ(288, "PKCS#11 private key cannot be exported");
			}
            try
			{
                if (n == null)
				{
                    return null;
                }
                Br privateKey = n.h();
                byte[] keyBytes = bfx;
                if (privateKey != null)
				{
                    keyBytes = privateKey.jL();
                }
			    // Returns null when n is null or when any step throws.
			    return dxa.sy(dxa.o(keyBytes, "PRIVATE KEY"));
            }
			catch (Exception)
			{
			}
			return null;
        }
	    
		public virtual bool Mj(string subject)
		{
			try
			{
				if (this.Q == 20 || this.Q == 23)
				{
					// Types 20 and 23 check the handle stored in kts. A missing entry fails the
					// cast, and the catch turns that into false.
					return (ulong)ipw240P.MM.E(kts, "PKCS11_PRIVATE_KEY_HANDLE") != 0UL;
				}
                if (n == null)
				{
                    return false;
                }
                return n.h() != null;
            }
			catch (Exception)
			{
			}
			return false;
        }
	    
		public virtual string MM(string subject)
		{
            return "";
        }
	    
		public virtual int MK()
		{
            // With no key, -1 signals that certificates are present and 0 that the store is empty.
            // Otherwise n.Y() is returned, the same value W maps to a key type name.
            if (n == null)
			{
				if (this.P.Count > 0)
				{
					return -1;
				}
				else
				{
                    return 0;
                }
            }
			return n.Y();
        }
	    
		public virtual WH[] jK(String subject)
		{
            dSJ chain = new dSJ();
			doL cert = null;
			for (int i = 0; i < this.P.Count; i++)
			{
				duo item = (duo)this.P[i];
				// The last item whose subject text equals the argument wins; without one the chain
				// starts from the first item, and an empty store yields an empty array.
				if (item.J.Equals(subject))
				{
					cert = item.B;
				}
            }
			if (cert == null && this.P.Count > 0)
			{
				cert = ((duo)this.P[0]).B;
			}
            if (cert != null)
			{
                chain.Add(new WH(dxa.o(X(cert), "CERTIFICATE")));
                AddIssuerChain(cert, chain);
			}
            return (WH[])chain.ToArray(typeof(WH));
        }
	    
		/// <summary>
		/// Extends the chain one issuer at a time. It stops at a certificate whose subject equals
		/// its issuer, or when no candidate passes Wo.Sq.
		/// </summary>
		private void AddIssuerChain(doL cert, dSJ chain)
		{
            String subject = gI(cert);
            String issuer = s(cert);
            if (subject.Equals(issuer))
			{
                return;
            }
            for (int i = 0; i < this.P.Count; i++)
			{
    		    duo item = (duo)this.P[i];
    		    String itemSubject = gI(item.B);
                // A candidate with a matching subject is added only if Wo.Sq accepts it for cert.
                // A candidate that raises CryptographicException is skipped and the search moves
                // on.
                if (issuer.Equals(itemSubject))
				{
	    		    WH issuerCert = new WH(dxa.o(X(item.B), "CERTIFICATE"));
				    try
					{
				        if (Wo.Sq(cert.h, issuerCert))
						{
				            chain.Add(issuerCert);
				            AddIssuerChain(item.B, chain);
				            return;
				        }
				    }
					catch (System.Security.Cryptography.CryptographicException)
					{
                    }
				}
			}
		}

		public virtual void My(Nc list)
		{
			for (int i = 0; i < this.P.Count; i++)
			{
				doL cert = ((duo)this.P[i]).B;
				// Each certificate is listed with its PEM text, subject, issuer and serial; the
				// last argument is always false here.
				list.I(dxa.o(X(cert), "CERTIFICATE"), gI(cert), s(cert), gf(cert), false);
			}
		}

		public virtual void U(string name, int option1, int option2, int option3, WH certificate, dFI info, dSJ items, String text1, int option4, String text2, String text3, String text4, String text5)
		{
			throw new dxQ(702, "Functionality not available");
		}

		public virtual byte[] MB(String name)
		{
			throw new dxQ(702, "Functionality not available");
		}

		public virtual void T(byte[] data, String name, String password, int flags)
		{
			throw new dxQ(702, "Functionality not available");
		}

		public virtual void U(String name, int option1, int option2, int option3, WH certificate, dFI info, dSJ items, String text1, int option4, String text2, String text3, String text4)
		{
			throw new dxQ(702, "Functionality not available");
		}

        public virtual String S(byte[] data, int option1, int option2, int option3, String text)
        {
            throw new dxQ(702, "Functionality not available");
        }

        public virtual IntPtr ML()
        {
            // No handle is held by this store, so callers always get IntPtr.Zero.
            return IntPtr.Zero;
        }

        public virtual void Mp(IntPtr handle)
        {
            throw new dxQ(702, "Functionality not available");
        }
	}
}
