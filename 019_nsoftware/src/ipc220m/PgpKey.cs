/*
 * Holds one key as a public half and a secret half, each a TDB, and sends reading, signing,
 * verifying, encryption, decryption and editing requests to whichever half the operation needs.
 * Loading goes through a TDQ keyring: the Initialize overloads fill the keyring from a path or
 * bytes, look up the requested id and copy the found key's halves, state and secret-key path into
 * this object. The secret half can be loaded later from secretKeyPath, tracked by the state field,
 * so getSecretKey, hasSecretKey and isEmpty can trigger that load. Editing methods call refresh,
 * obtain the passphrase, change the secret half and then update or rebuild the public half,
 * reporting through the optional TDO monitor.
 */
using System;

namespace ipc220m
{
	internal sealed class PgpKey : WyI
	{
		private TDB publicKey = null;	//the public key
		private TDB secretKey = null;	//the secret key
		/// <summary>
		/// Created by the parameterless Initialize and kept afterwards, so setKeyId and findKey can
		/// still look other ids up once the constructor has finished.
		/// </summary>
		private TDQ keyring = null;	//this is null if not using keyring.
		/// <summary>
		/// When set, receives status text, load errors and the subkey and signature listings, and
		/// setKeyId forwards ids to it instead of searching the keyring.
		/// </summary>
		private TDO monitor = null;
		private TDT passphraseProvider = null;
		/// <summary>
		/// Values used here: 0 means no secret path; 1 means a path is set but not yet loaded; 2
		/// means loaded from that path; 3 means loaded and then changePassphrase ran; 4 means
		/// TBl.gK rejected the derived path; 8 means loading threw.
		/// </summary>
		private int state = 0;
		/// <summary>
		/// Default passphrase; requestPassphrase uses it directly or offers it to the provider as
		/// the starting value.
		/// </summary>
		private WyJ passphrase = new WyJ();
		private WyJ id = new WyJ();
		/// <summary>
		/// Reused by keyInfoToString and cleared at the start of each call, so only the returned
		/// string keeps a finished listing.
		/// </summary>
		private WyJ info = new WyJ();
		/// <summary>
		/// Set through setSecretKeyPath, where a non-empty value puts state at 1 so the next
		/// getSecretKey tries to load it.
		/// </summary>
		private WyJ secretKeyPath = new WyJ();

		/// <summary>
		/// Leaves both halves, the keyring and the monitor null with state 0, so the key counts as
		/// empty and lookupKey throws 508 until Initialize() has run.
		/// </summary>
		public PgpKey()
		{
			this.publicKey = null;
			this.secretKey = null;
			this.keyring = null;
			this.monitor = null;
			this.passphraseProvider = null;
			this.state = 0;
		}

		/// <summary>
		/// Delegates with the id "*", the same value getSigningId returns for every method other
		/// than 99.
		/// </summary>
		public PgpKey(String s) : this(s, "*")
		{
		}
		public PgpKey(byte[] b) : this(b, "*")
		{
		}
		public PgpKey(String s,String id) 
		{
			Initialize(s, null, null, id);
		}
		public PgpKey(String keypath,String ring,String cert,String id)
		{
			Initialize(keypath, ring, cert, id);
		}
		public PgpKey(byte[] b,String id)
		{
			// Uses the whole array length as the size.
			Initialize(b,b.Length,id);
		}
		/// <summary>
		/// The order matters: the id is stored first, a fresh keyring is created and filled, and
		/// only a successful lookup is assigned; if the id is absent it throws 114 and the halves
		/// stay as they were. The new keyring gets the monitor current at this moment, which is
		/// still null when called from a constructor.
		/// </summary>
		public void Initialize(String s ,String ring,String cert, String id)
		{
			this.id.X(id);

			this.Initialize();
			this.Initialize(s,ring,cert);
			PgpKey ek = this.lookupKey(id);
			if (ek == null)
			{
				throw new WyQ(114,TBl.gL(114));
			}
			this.assign(ek);
		}
		/// <summary>
		/// Same sequence as the path overload, filling the keyring from the first size bytes given
		/// to it.
		/// </summary>
		public void Initialize(byte[] b, int size, String id)
		{
			this.id.X(id);

			this.Initialize();
			this.Initialize(b, size);
			PgpKey ek = this.lookupKey(id);
			if (ek == null)
			{
				throw new WyQ(114,TBl.gL(114));
			}
			this.assign(ek);
		}
		public String getKeyId()
		{
			return this.id.Y();
		}
		public String getFingerprint()
		{
			// isEmpty goes through getSecretKey, so this check alone can load a secret half from
			// disk when state is 1.
			if ( isEmpty() ) return "";
			
			// getKey(true) picks the secret half when its field is set and the public half
			// otherwise.
			TDB key = this.getKey(true);
			return key.W();
		}	

		public String getCreateDateText()
		{
			WyJ work = new WyJ();
			getCreateDateText(work);
			return work.Y();
		}
		public void getCreateDateText(WyJ sb)
		{
			// On an empty key the buffer is left untouched, so the string overload returns
			// whatever an empty WyJ yields.
			if ( isEmpty() ) return;

			TDB key = this.getKey(true);
			key.j(sb);
		}

		public String getEmailAddress()
		{
			WyJ work = new WyJ();
			getEmailAddress(work);
			return work.Y();
		}
		public void getEmailAddress(WyJ sb)
		{
			if ( isEmpty() ) return;
			
			TDB key = this.getKey(true);
			key.B(sb);
		}

		public String getShortKeyId()
		{
			WyJ work = new WyJ();
			getShortKeyId(work);
			return work.Y();
		}
		public void getShortKeyId(WyJ sb)
		{
			if ( isEmpty() ) return;
			
			TDB key = this.getKey(true);
			key.K(sb);
		}

		public String getKeyIdText()
		{	
			WyJ work = new WyJ();
			getKeyIdText(work);
			return work.Y();
		}
		/// <summary>
		/// Builds the text in a separate buffer so TBl.K runs only on the new text; keyInfoToString
		/// passes a buffer that already holds a prefix.
		/// </summary>
		public void getKeyIdText(WyJ sb)
		{
			if ( isEmpty() ) return;

			WyJ name = new WyJ();
			TDB key = this.getKey(true);
			key.G(name, true);

			TBl.K(name);
			sb.P(name.Y(),name.F());
		}

		public String getPassphrase()
		{
			return this.passphrase.Y();
		}
		public void setPassphrase(String s)
		{
			this.passphrase.X(s);
		}

		public String getFilePath()
		{
			WyJ sb = new WyJ();
			getFilePath(sb);
			return sb.Y();
		}
		public void getFilePath(WyJ work)
		{
			if ( isEmpty() ) return;
			
			TDB key = this.getKey(true);
			key.a(work);
		}

		public String getAlgorithm()
		{
			if ( isEmpty() ) return "";

			TDB key = this.getKey(true);
			return key.H();
		}
		public int getKeyLength()
		{
			if ( isEmpty() ) return 0;
			
			TDB key = this.getKey(true);
			return key.P();
		}	
		public int getHash() 
		{
			if ( isEmpty() ) return 0;
			
			TDB key = this.getKey(true);
			return key.a();
		}
		public bool hasSecretKey()
		{	
			// Goes through getSecretKey and may load the secret half, while hasPublicKey only
			// reads the field, so a key holding only a secret half reports false until
			// getPublicKey derives the public half.
			return getSecretKey() != null;
		}
		public bool hasPublicKey()
		{	
			return publicKey != null;
		}
		public bool isRevocationCert()
		{	
			// Only the public half is consulted; a key with just a secret half is never reported
			// as a revocation certificate.
			return publicKey != null && publicKey.Y();
		}
		public String getKeyFlags() 
		{	
			WyJ sb = new WyJ();
			getKeyFlags(sb);
			return sb.Y();
		}
		public void getKeyFlags(WyJ work)
		{
			if ( isEmpty() ) return;

			// The text is produced by TBl.vr from the same bits getKeyFlagBits returns.
			TBl.vr(getKeyFlagBits(),work);
		}
		public int getCertClass()
		{
			if ( isEmpty() ) return 0;
			
			TDB key = this.getKey(true);
			return key.H(false);
		}
		public int getKeyFlagBits()
		{
			if (isEmpty()) return 0;

			TDB key = this.getKey(true);
			return key.Q();
		}
		public int getCertType()
		{
			if ( isEmpty() ) return 0;
			
			// Unlike the getters above, passes false, so the public half is preferred when both
			// exist; the revocation getters below do the same.
			TDB key = this.getKey(false);
			return key.B();
		}
		public String getUserId() 
		{	
			WyJ sb = new WyJ();
			getUserId(sb);
			return sb.Y();
		}
		public void getUserId(WyJ work)
		{
			if ( isEmpty() ) return;
			
			TDB key = this.getKey(true);
			key.X(work);
		}

		/// <summary>
		/// With a monitor the id is only forwarded to it; without one but with a keyring the key is
		/// reloaded and throws 114 if the id is absent; with neither the call does nothing.
		/// </summary>
		public void setKeyId(String s) 
		{
			if ( this.monitor != null )
			{
				this.monitor.Eq(s);
			} 
			else if (this.keyring != null) 
			{
				this.id.X(s);

				PgpKey ek = this.lookupKey(s);
				if (ek == null)
				{
					throw new WyQ(114,TBl.gL(114));
				}

				this.assign(ek);
			}
		}

		public string getFingerprintRawValueText()
		{
			WyJ workBuf = new WyJ();
			getFingerprintRawValueText(workBuf);
			return workBuf.Y();
		}

		public void getFingerprintRawValueText(WyJ workBuf)
		{
			// Returns nothing when neither half exists; getPublicKey derives the public half from
			// the secret half if needed. The secret variant below differs only in passing 2
			// instead of 1 as the last argument.
			if (!hasPublicKey() && !hasSecretKey()) return;

			WyJ hexBuf = new WyJ();
			TDB.o(getPublicKey(), hexBuf);
			TmQ.d(workBuf, hexBuf.t(), hexBuf.F(), 1);
		}

		public string getSecretFingerprintText()
		{
			WyJ workBuf = new WyJ();
			getSecretFingerprintText(workBuf);
			return workBuf.Y();
		}

		public void getSecretFingerprintText(WyJ workBuf)
		{
			if (!hasSecretKey()) return;
			WyJ hexBuf = new WyJ();
			TDB.o(getSecretKey(), hexBuf);
			TmQ.d(workBuf, hexBuf.t(), hexBuf.F(), 2);
		}

		public byte[] getFingerprintRawValue()
		{
			WyJ byteBuf = new WyJ();
			getFingerprintRawValue(byteBuf);
			return byteBuf.t();
		}

		public void getFingerprintRawValue(WyJ byteBuf)
		{
			// Collects the present halves with the public half first, and writes nothing to
			// byteBuf when both are missing.
			TfJ keyList = new TfJ();
			if (hasPublicKey())
			{
				keyList.Add(getPublicKey());
			}
			if (hasSecretKey())
			{
				keyList.Add(getSecretKey());
			}
			if (keyList.Count > 0)
			{
				TDB.B(keyList, byteBuf);
			}
		}

		public void initialize(byte[] b)
		{
			this.initialize(b, 0, b.Length);
		}
		public void initialize(byte[] b, int i, int l) 
		{
			// A null array or a length of zero or less is ignored, leaving the key's previous
			// contents in place.
			if (b == null || l <= 0) return;

			this.id.X("*");

			this.Initialize();
			// The buffer built from b, i and l is loaded with l as its size, and the lookup then
			// uses the "*" id.
			this.Initialize(Wyf.S(b, i, l), l);
			PgpKey ek = this.lookupKey("*");
			if (ek == null)
			{
				throw new WyQ(114,TBl.gL(114));
			}
			this.assign(ek);
		}

		public void setContentOutputBuffer(WyJ sb) 
		{
			// No isEmpty guard, so on an empty key getKey throws 508; the next two setters behave
			// the same.
			TDB key = this.getKey(true);
			key.Q(sb);
		}

		public void setDataObjectOutputBuffer(WyJ sb) 
		{
			TDB key = this.getKey(true);
			key.F(sb);
		}

		public void setRecipientObjectOutputBuffer(WyJ sb) 
		{
			TDB key = this.getKey(true);
			key.L(sb);
		}

		public bool isRevoked()
		{
			// Also unguarded: an empty key throws 508 instead of returning false.
			TDB key = this.getKey(false);
			return key.z();
		}

		public string getRevocationReason()
		{
			WyJ sb = new WyJ();
			getRevocationReason(sb);
			return sb.Y();
		}

		public void getRevocationReason(WyJ work)
		{
			if ( isEmpty() ) return;
			
			TDB key = this.getKey(false);
			key.W(work);
		}

		public int getRevocationReasonCode()
		{
			if ( isEmpty() ) return 0;

			TDB key = this.getKey(false);
			return key.vK();
		}

		public string getRevocationKeyId()
		{
			WyJ sb = new WyJ();
			getRevocationKeyId(sb);
			return sb.Y();
		}

		public void getRevocationKeyId(WyJ work)
		{
			if ( isEmpty() ) return;

			TDB key = this.getKey(false);
			key.N(work);
		}
		
		public bool isEmpty()
		{
			return getSecretKey() == null && this.publicKey == null;
		}

		public void sign(byte hashAlgorithm, TDr tDr, int method) 
		{
			// This overload asks for no passphrase; the method value decides through getSigningId
			// whether "*" or this key's id goes to the signer.
			refresh();
			if (!hasSecretKey()) 
			{
				throw new WyQ(114,"The secret key is not available in the current key.");
			}

			this.getSecretKey().v(hashAlgorithm, tDr, getSigningId(method), method);
		}

		public void sign(System.Security.Cryptography.HashAlgorithm m, byte keyAlgorithm,Tlc key, int algoId, bool isFipsMode)
		{
			refresh();
			// A null hash algorithm returns silently, before the secret-half check can throw.
			if (m == null) return;
			if (!hasSecretKey()) 
			{
				throw new WyQ(114, "The secret key is not available in the current key.");
			}

			WyJ pass = new WyJ();
			requestPassphrase(pass);
			this.getSecretKey().v(m, keyAlgorithm, pass.Y(), key, getSigningId(algoId), algoId, isFipsMode);
		}

		public bool verify(Tlc key,String urlString, System.Security.Cryptography.HashAlgorithm m)
		{
			refresh();
			// Null inputs return false. A key holding only a secret half also verifies, because
			// getPublicKey derives the public half.
			if (key == null || m == null) return false;
			if (!hasPublicKey() && !hasSecretKey()) 
			{
				throw new WyQ(114, "The public key is not available in the current key.");
			}

			return this.getPublicKey().d(key, urlString, m);
		}

		internal PgpKey findKey(String id)
		{
			// Returns null instead of throwing 508 when no keyring was ever created.
			if (this.keyring == null) return null;

			return this.lookupKey(id);
		}

		internal void decrypt(TlW data) 
		{
			this.refresh();
			// The secret half is checked only after the null check, so a null data object returns
			// without error even on a key without a secret half.
			if (data == null) return;
			if (!this.hasSecretKey())
			{
				throw new WyQ(114, "The secret key is not available in the current key.");
			}

			WyJ pass = new WyJ();
			this.requestPassphrase(pass);
			this.getSecretKey().X(data, pass.Y());
		}

		internal void encrypt(TlW data, int method) 
		{
			this.refresh();
			if (data == null) return;
			if (!hasPublicKey() && !hasSecretKey()) 
			{
				throw new WyQ(114, "The public key is not available in the current key.");
			}

			// Also accepts a key holding only a secret half, since getPublicKey derives the public
			// half first.
			this.getPublicKey().Y(data,getSigningId(method),method);
		}

		internal void certify(String value,PgpKey issuerKey,byte type,int method) 
		{
			refresh();
			// The issuer supplies the secret half and the passphrase, through its own provider;
			// this key only needs one of its own halves.
			if (!issuerKey.hasSecretKey()) 
			{
				throw new WyQ(114, "The secret key is not available in the issuer key.");
			}

			WyJ pass = new WyJ();
			issuerKey.requestPassphrase(pass);
			String sKeyId=getSigningId(method);
			// Both existing halves are changed with the same arguments. When only a secret half
			// exists, a new public half is derived from it afterwards so both halves carry the
			// change.
			if (hasPublicKey()) 
			{
				this.getPublicKey().d(issuerKey.getSecretKey(),pass.Y(), type, value, sKeyId, method);
			}
			if (hasSecretKey()) 
			{
				this.getSecretKey().d(issuerKey.getSecretKey(),pass.Y(), type, value, sKeyId, method);
				if (!hasPublicKey()) 
				{
					TDB pubKey = new TDB();
					setPublicKey(pubKey);
					this.getSecretKey().S(this.getPublicKey());
				}
			}
		}

		internal void listSubkeys() 
		{
			refresh();			
			// Needs a monitor because results are reported only through monitor.x; without one it
			// throws 508.
			if (this.monitor == null) throw new WyQ(508,"No UserIdSetMonitor, should not happen!");

			WyJ buffer = new WyJ();
			WyJ sb = new WyJ();
			WyJ reason = new WyJ();
			TfJ subkeyList = this.getKey(true).vv();
			for (int i=0;i<subkeyList.Count;i++) 
			{
				TDm subkey = (TDm)subkeyList[i];
				long l = subkey.W();
				// The three buffers are cleared on every pass so each subkey's report holds only
				// its own text.
				buffer.S();
				sb.S();
				reason.S();

				TBl.vr(subkey.e(), reason);
				// Dates are formatted with the pattern "dd-MMM-yyyy HH:mm:ss", for example
				// 05-Mar-2021 14:07:09.
				TBl.vY(l, "dd-MMM-yyyy HH:mm:ss", buffer);
				TBl.vR(subkey.c(), l, sb);

				this.monitor.x(subkey.r(),
					subkey.K(),
					TBl.jy(subkey.v()),
					subkey.i(),
					subkey.X(),
					subkey.e(),
					reason.Y(),
					buffer.Y(), 
					sb.Y(),
					subkey.G());
			}
		}
		
		/// <summary>
		/// Runs in two passes: first the signatures on the key itself from vY, then every user id
		/// set from vo with its own signatures. In both, the issuer is looked up through the
		/// monitor, then the keyring, and the signature receives a status: 3 when no issuer is
		/// found, 2 when S on the public half succeeds against the issuer's public half, 1 when it
		/// fails.
		/// </summary>
		internal void listSignatures() 
		{
			refresh();			
			if (monitor == null) throw new WyQ(508,"No UserIdSetMonitor, should not happen!");

			WyJ dateText = new WyJ();
			WyJ userIdBuf = new WyJ();
			WyJ keyIdBuf = new WyJ();
			WyJ fingerprint = new WyJ();
			TDB key = getKey(false);

			TfJ keySigList= key.vY();
			for (int i=0;i<keySigList.Count;i++) 
			{
				userIdBuf.S();
				keyIdBuf.S();
				TDl keySig = (TDl)keySigList[i];
				PgpKey issuer = monitor.EV(keySig.j());
				// The monitor is asked first; the keyring is consulted only when the monitor
				// returns nothing and a keyring exists.
				if (issuer == null && keyring != null) 
				{
					issuer = lookupKey(keySig.j());
				}
				if (issuer == null) 
				{
					keyIdBuf.X(keySig.j());
					keySig.K(3);
				} 
				else 
				{
					issuer.getUserId(userIdBuf);
					issuer.getShortKeyId(keyIdBuf);
					fingerprint.X(issuer.getFingerprint());
				
					// Signatures whose t() is 2 or 4 keep their existing status and are not
					// checked.
					if (keySig.t() != 2 && keySig.t() != 4) 
					{
						Tlc key_ = keySig.B();
						TlT algorithm = keySig.S();
						if (this.getPublicKey().S(issuer.getPublicKey(),key_, (TDV)algorithm)) 
						{
							keySig.K(2);
						} 
						else 
						{
							keySig.K(1);
						}
					}
				}

				dateText.S();
				TBl.vY(keySig.a(), "dd-MMM-yyyy HH:mm:ss", dateText);
				getUserId(userIdBuf);
				monitor.b(userIdBuf.Y(), keyIdBuf.Y(),userIdBuf.Y(), 
					TBl.jy(keySig.r()), fingerprint.Y(), 
					TBl.ja(keySig.K()), dateText.Y(),
					keySig.e(),keySig.t());
			}

			TfJ userIdSetList = key.vo();
			for (int i=0;i<userIdSetList.Count;i++) 
			{
				TDP userIdSet = (TDP)userIdSetList[i];
				String userId = userIdSet.B();

				// When e() is true an extra entry for the user id set itself is reported with this
				// key's own id text and user id, using the fixed values 19 and 2.
				if (userIdSet.e()) 
				{
					keyIdBuf.S();
					getKeyIdText(keyIdBuf);

					userIdBuf.S();
					getUserId(userIdBuf);

					dateText.S();
					TBl.vY(userIdSet.m(), "dd-MMM-yyyy HH:mm:ss", dateText);
					monitor.b(userId, keyIdBuf.Y(), userIdBuf.Y(), 
						TBl.jy(userIdSet.t()), key.W(), 
						TBl.ja(userIdSet.j()), dateText.Y(),
						19, 2);
				}

				for (int j=0;j<userIdSet.X();j++) 
				{
					if (userIdSet.B(j) == 0) // if not yet checked
					{
						PgpKey issuer = this.monitor.EV(userIdSet.a(j));
						if (issuer == null && keyring != null) 
						{
							issuer = lookupKey(userIdSet.a(j));
						}
						if (issuer == null) 
						{
							userIdSet.t(j,3);
						} 
						else 
						{
							Tlc key_ = userIdSet.K(j);
							TDK tDK = userIdSet.W();
							if (this.getPublicKey().S(issuer.getPublicKey(),key_, (TDV)tDK)) 
							{
								userIdSet.t(j,2);
							} 
							else 
							{
								userIdSet.t(j,1);
							}

							// The issuer's fingerprint and user id are taken here and the user id
							// is stored back into the set with S.
							fingerprint.X(issuer.getFingerprint());
							userIdBuf.S();
							issuer.getUserId(userIdBuf);
							userIdSet.S(j, userIdBuf.Y());
						}
					}

					dateText.S();
					TBl.vY(userIdSet.N(j), "dd-MMM-yyyy HH:mm:ss", dateText);
					monitor.b(userId, userIdSet.a(j), userIdSet.d(j), 
						TBl.jy(userIdSet.Y(j)), fingerprint.Y(), 
						TBl.ja(userIdSet.z(j)), dateText.Y(),
						userIdSet.X(j), userIdSet.B(j));
				}
			}
		}

		/// <summary>
		/// The secret half changes first; the publicKey field, possibly null, is passed along, and
		/// a public half is derived afterwards only if none exists.
		/// </summary>
		internal void addSubkey(String userId, String email, int hash, int cipher, uint interval, byte type) 
		{
			refresh();
			if (!hasSecretKey()) 
			{
				throw new WyQ(114, "The secret key is not available in the current key.");
			}

			WyJ pass = new WyJ();
			requestPassphrase(pass);
			this.getSecretKey().S(pass.Y(), userId, email, hash, cipher, interval, type, publicKey);
			if (!hasPublicKey()) 
			{
				TDB pubKey = new TDB();
				setPublicKey(pubKey);
				this.getSecretKey().S(this.getPublicKey());
			}
		}

		internal void changeExpirationTime(uint interval) 
		{
			WyJ sb = new WyJ();
			refresh();
			// Reported before the secret-half check, so the monitor sees this message even when
			// the call then throws 114.
			sb.X("Changing expiration time to \"");
			sb.G(interval);
			sb.o(" sec\"");
			reportStatus(sb.Y());

			if (!hasSecretKey()) 
			{
				throw new WyQ(114, "The secret key is not available in the current key.");
			}

			WyJ pass = new WyJ();
			this.requestPassphrase(pass);
			this.getSecretKey().v(this.getSecretKey(),pass.Y(),interval);
			if (!hasPublicKey()) 
			{
				this.getPublicKey().v(this.getSecretKey(),pass.Y(),interval);
			} 
			else
			{
				TDB pubKey = new TDB();
				setPublicKey(pubKey);
				this.getSecretKey().S(this.getPublicKey());
			}
			reportStatus("The expiration time is changed");
		}

		internal void addUserId(String userId, byte type) 
		{
			refresh();
			if (!hasSecretKey()) 
			{
				throw new WyQ(114, "The secret key is not available in the current key.");
			}

			// A user id rejected by TBl.d throws 121 before any passphrase is requested.
			if (!TBl.d(userId)) 
			{
				throw new WyQ(121, TBl.gL(121));
			}
			WyJ pass = new WyJ();
			this.requestPassphrase(pass);
			this.getSecretKey().K(this.getSecretKey(),pass.Y(),type, userId);
			if (hasPublicKey()) 
			{
				this.getPublicKey().K(this.getSecretKey(),pass.Y(),type, userId);
			} 
			else
			{
				TDB pubKey = new TDB();
				setPublicKey(pubKey);
				this.getSecretKey().S(this.getPublicKey());
			}
		}

		internal void addRevoker(PgpKey revocationKey, bool makeSensitive, byte algorithm, int method) 
		{
			WyJ keyId = new WyJ();
			refresh();
			revocationKey.refresh();
			// The revoker is named by its short key id, and a key already listed as a revoker
			// throws 114 rather than being added twice.
			revocationKey.getShortKeyId(keyId);

			if (!hasSecretKey()) 
			{
				throw new WyQ(114, "The secret key is not available in the current key.");
			}
			if (this.getSecretKey().o(keyId.Y())) 
			{
				throw new WyQ(114, "This key has already been designated as a revoker");
			}

			WyJ pass = new WyJ();
			String sKeyId=getSigningId(method);
			requestPassphrase(pass);

			this.getSecretKey().f(this.getSecretKey(),pass.Y(),algorithm, keyId.Y(),makeSensitive, sKeyId, method);
			if (hasPublicKey()) 
			{
				this.getPublicKey().f(this.getSecretKey(),pass.Y(),algorithm, keyId.Y(), makeSensitive, sKeyId, method);
			} 
			else
			{
				TDB pubKey = new TDB();
				setPublicKey(pubKey);
				this.getSecretKey().S(this.getPublicKey());
			}
		}

		internal void addRevocationCert(PgpKey key)
		{
			// The argument must be a revocation certificate with a public half, otherwise 508 is
			// thrown; its public half is then applied to every half this key holds.
			if (!key.isRevocationCert() || !key.hasPublicKey()) throw new WyQ(508,"Not revocation cert key, should not happen!");
			if (hasPublicKey()) 
			{
				publicKey.z(key.getPublicKey());
			}
			if (hasSecretKey()) 
			{
				secretKey.z(key.getPublicKey());
			}
		}

		internal void revoke(PgpKey issuerKey, String reason, byte algorithm, int reasonCode, String issuerID, int method) 
		{
			refresh();
			// Both keys are refreshed, and the passphrase comes from the issuer, as in certify.
			issuerKey.refresh();
			if (!issuerKey.hasSecretKey()) 
			{
				throw new WyQ(114, "The secret key is not available in the current key.");
			}

			WyJ pass=new WyJ();
			issuerKey.requestPassphrase(pass);
			String sKeyId=getSigningId(method);

			if (hasPublicKey()) 
			{
				this.getPublicKey().v(issuerKey.getSecretKey(), pass.Y(), reason, algorithm, reasonCode, issuerID, sKeyId, method);
			}
			if (hasSecretKey()) 
			{
				this.getSecretKey().v(issuerKey.getSecretKey(), pass.Y(), reason, algorithm, reasonCode, issuerID, sKeyId, method);
				if (!hasPublicKey()) 
				{
					TDB pubKey = new TDB();
					setPublicKey(pubKey);
					this.getSecretKey().S(this.getPublicKey());
				}
			}
		}

		internal void generateRevocationCert(String id,WyJ w) 
		{
			// Throws 508 unless isExistsInRing finds the id in either half.
			if (!isExistsInRing(id))
			{
				throw new WyQ(508,"Cannot generate revocation cert, should not happen!");
			}

			this.getPublicKey().F(id, w);
		}

		internal void changePassphrase(String newPassphrase,bool eliminate) 
		{
			this.refresh();
			this.reportStatus("");

			if (!hasSecretKey()) 
			{
				throw new WyQ(114, "The secret key is not available in the current key.");
			}

			WyJ pass = new WyJ();
			this.requestPassphrase(pass);
			this.getSecretKey().F(pass.Y(),newPassphrase, eliminate);
			this.reportStatus("The passphrase is changed");

			// State 3 still passes the bit-2 test in storePassphrase, but moveSecretKey treats it
			// like state 0 and updates the in-memory paths instead of calling TBl.z.
			if (this.state == 2) this.state = 3;
		}

		internal void requestPassphrase(WyJ work) 
		{
			this.refresh();
			// With a provider, the stored passphrase is offered as result[0] together with this
			// key's user id and id text, and whatever the provider leaves there is used. The value
			// goes to the secret half's e before work is filled, so if e throws, work keeps only
			// the stored passphrase. Callers check hasSecretKey first because getSecretKey may be
			// null here.
			if (this.passphraseProvider != null) 
			{
				work.X(this.getPassphrase());
				String[] result = new String[] { work.Y() };

				WyJ userIdBuf = new WyJ();
				WyJ keyIdBuf = new WyJ();
				this.getUserId(userIdBuf);
				this.getKeyIdText(keyIdBuf);
				this.passphraseProvider.bA(userIdBuf.Y(),keyIdBuf.Y(),result);
				this.getSecretKey().e(result[0]);

				work.X(result[0]);
			} 
			else
			{
				this.getSecretKey().e(this.getPassphrase());
				work.X(this.getPassphrase());
			}
		}

		internal bool checkPassphrase(String pass) 
		{
			this.refresh();
			if (this.getSecretKey() == null) return false;

			// Any exception from e is reported as false; a missing secret half also gives false.
			try 
			{
				this.getSecretKey().e(pass);
			} 
			catch (System.Exception) 
			{
				return false;
			}
			return true;
		}

		internal TDB getPublicKey() 
		{
			// The derived public half is cached in the field, so hasPublicKey reports true from
			// then on.
			if (publicKey == null && hasSecretKey()) 
			{
				publicKey = new TDB();
				this.getSecretKey().S(publicKey);
			}
			return publicKey;
		}

		internal void setPublicKey(TDB key) 
		{
			this.publicKey = key;
		}  

		internal void setSecretKeyPath(String path) 
		{
			this.secretKeyPath.X(path);
			
			// An empty path resets the state to 0, so the secret half is no longer loaded from
			// disk.
			if (this.secretKeyPath.F() > 0) this.state = 1;
			else this.state = 0;
		}

		internal void moveSecretKey(String path) 
		{
			WyJ keyId = new WyJ();
			WyJ fileName = new WyJ();
			// States 1, 2 and 8 have a secret path: the main key's file name is its gB text plus
			// ".key", and each subkey's is its u text plus ".key". For each, TBl.z is given the
			// name joined to the stored path, then the name joined to the new path. State 4 does
			// nothing.
			if ((this.state == 1 || this.state == 2) || this.state == 8) 
			{
				// Returns before touching any file when P on the stored path accepts the new path.
				if (this.secretKeyPath.P(path)) 
				{
					return;
				}
				WyJ extBuf = new WyJ();

				TDB key = this.getKey(false);
				key.gB(extBuf);
				extBuf.o(".key");

				TBl.B(path, extBuf.Y(), keyId);
				TBl.B(this.secretKeyPath.Y(), extBuf.Y(), fileName);
				TBl.z(fileName.Y(), keyId.Y());
				TfJ subkeyList = key.vv();
				for (int i=0;i<subkeyList.Count;i++) 
				{
					extBuf.S();
					TDm subkey = (TDm)subkeyList[i];
					subkey.u(extBuf);
					extBuf.o(".key");
					TBl.B(path, extBuf.Y(), keyId);
					TBl.B(this.secretKeyPath.Y(), extBuf.Y(), fileName);
					TBl.z(fileName.Y(), keyId.Y());
				}
			} 
			else if (this.state == 3 || this.state==0) 
			{
				if (this.secretKey == null) 
				{
					return;
				}

				WyJ extBuf = new WyJ();

				TDB key2 = this.getKey(false);
				key2.gB(extBuf);
				extBuf.o(".key");

				TBl.B(path, extBuf.Y(), keyId);
				this.secretKey.gj(keyId.Y());
				TfJ subkeyList = this.secretKey.vv();
				for (int i=0;i<subkeyList.Count;i++) 
				{
					extBuf.S();
					TDm subkey = (TDm)subkeyList[i];
					subkey.u(extBuf);
					extBuf.o(".key");
					TBl.B(path, extBuf.Y(), keyId);
					subkey.r(keyId.Y());
				}
			}
		}

		internal void storePassphrase() 
		{
			// Loads first so a pending state 1 becomes 2 when possible; only states with bit 2
			// set, here 2 and 3, receive the stored passphrase.
			loadSecretKey();
			if ((this.state & 2) == 2) 
			{
				this.secretKey.gK(this.passphrase.Y());
			}
		}

		internal TDB getSecretKey() 
		{
			loadSecretKey();
			return this.secretKey;
		}

		internal void setSecretKey(TDB key) 
		{
			this.secretKey = key;
		}

		internal void setMonitor(TDO f) 
		{
			this.monitor = f;
		}
		internal void setPassphraseProvider(TDT f) 
		{
			this.passphraseProvider = f;
		}

		internal bool containsId(String id) 
		{
			// Reads the fields directly, so unlike hasSecretKey this never triggers a load; the
			// secret half is asked first. isExistsInRing below works the same way with c instead
			// of d.
			if (this.secretKey != null && this.secretKey.d(id)) return true;
			else if (publicKey != null && this.publicKey.d(id)) return true;
			else return false;
		}

		internal bool isExistsInRing(String id) 
		{
			if (this.secretKey != null && this.secretKey.c(id)) return true;
			else if (this.publicKey != null && this.publicKey.c(id)) return true;
			else return false;
		}

		internal void setCanSign(int n) 
		{
			// Needs both halves: 1 passes the secret half to the public half's gP, 2 does the
			// reverse, and any other value does nothing.
			if ( hasPublicKey() && hasSecretKey())
			{
				if (n == 1) 
				{
					publicKey.gP(this.secretKey);
				} 
				else if (n == 2) 
				{
					secretKey.gP(this.publicKey);
				}
			}
		}

		private TDB getKey(bool preferSecretKey)
		{
			// Reads the fields directly and never loads the secret half; the getters call isEmpty
			// first, which can. For example, with only a public half getKey(true) returns the
			// public half, and with neither half it throws 508.
			if ( preferSecretKey && secretKey != null ) return secretKey;
			else if ( publicKey != null ) return publicKey;
			else if ( secretKey != null ) return secretKey;
			else throw new WyQ(508,"No PGPKey, should not happen!");
		}

		private String getSigningId(int i) 
		{
			// Method 99 signs with this key's own id from getKeyId; every other method value uses
			// "*".
			if (i != 99) 
			{
				return "*";
			} 
			else
				return this.getKeyId();
		}

		private void assign(PgpKey pGPKey) 
		{
			// The found key's halves are taken over as the same instances, together with its state
			// and secret path, so a pending state 1 load happens later in this object.
			this.setSecretKey(pGPKey.secretKey);
			this.setPublicKey(pGPKey.publicKey);
			this.state = pGPKey.state;
			this.secretKeyPath.iw(pGPKey.secretKeyPath);
		}

		private void refresh() 
		{
			// Every public operation calls this first; a half that is null is skipped.
			if (this.publicKey != null) 
			{
				this.publicKey.vU();
			}
			if (this.secretKey != null) 
			{
				this.secretKey.vU();
			}
		}

		private void loadSecretKey() 
		{
			// Only state 1 tries to load, and each attempt ends in 2, 4 or 8, so a failed load is
			// not retried by later calls. The public half derives the file path from
			// secretKeyPath, and it must exist since it is used without a null check.
			if (this.state != 1) return;

			WyJ tempPath = new WyJ();

			try 
			{
				this.publicKey.H(this.secretKeyPath.Y(),tempPath);
				if (TBl.gK(tempPath.Y())) 
				{
					this.secretKey = new TDB();
					this.secretKey.u(this.publicKey,tempPath.Y(),this.secretKeyPath.Y());
					this.state = 2;
				} 
				else 
				{
					this.state = 4;
				}
			} 
			catch (WyQ wyEx) 
			{
				// The error is reported as 117 to the monitor if one is set; the exception is not
				// rethrown.
				if (this.monitor != null) this.monitor.FireError(117,WyQ.W(wyEx));
				this.state = 8;
			}
		}

		private void reportStatus(string info)
		{
			if (this.monitor != null) this.monitor.Eb(info);
		}

		internal void Initialize()
		{
			// Each call replaces the keyring, and it gets the monitor current at this moment; a
			// later setMonitor does not reach it.
			this.keyring = new TDQ();
			this.keyring.N(this.monitor);
		}

		internal void Initialize(String filePath, String idRing, String idCert)
		{
			// The fill overloads need Initialize() to have run first, otherwise they throw 508.
			if (this.keyring == null) throw new WyQ(508,"keyring is null, should not happen!");
			this.keyring.a(filePath,idRing,idCert);
		}

		internal void Initialize(byte [] b, int size)
		{
			if (this.keyring == null) throw new WyQ(508,"keyring is null, should not happen!");
			this.keyring.F(b, size);
		}

		internal PgpKey lookupKey(String id)
		{
			if (this.keyring == null) throw new WyQ(508,"keyring is null, should not happen!");
			// Returns null when the id is absent; the callers above turn that into error 114.
			return this.keyring.r(id);
		}

		public String keyInfoToString(bool displayCreateDate,
			bool displayPublicKey,
			bool displaySecretKey)
		{
			// Output starts with the key id in brackets, then one section for each requested half,
			// or a line saying the half is missing, each line ending in CRLF. The secret half is
			// read from its field, so an unloaded secret half is reported as missing, although
			// getKeyIdText may load it first through isEmpty.
			this.info.S();

			this.info.o("[KeyId: ");
			this.getKeyIdText(this.info);
			this.info.o("]\r\n");

			if (displaySecretKey) 
			{
				if (this.secretKey != null) 
				{
					this.info.o(">Secret Key:\r\n");
					TfJ sigList = new TfJ();
					TDB.K(this.secretKey,false,sigList);
					TDV.G(this.info,sigList,displayCreateDate);
				} 
				else 
				{
					this.info.o(">No Secret Key\r\n");
				}
			}
			
			if (displayPublicKey) 
			{
				if (this.publicKey != null && displayPublicKey) 
				{
					this.info.o(">Public Key:\r\n");
					TfJ sigList = new TfJ();
					TDB.K(this.publicKey, false, sigList);
					TDV.G(this.info,sigList,displayCreateDate);
				} 
				else 
				{
					this.info.o(">No Public Key\r\n");
				}
			}

			return this.info.Y();

		}
		
		public override String ToString() 
		{
			// Shows the creation dates and both halves.
			return keyInfoToString(true,true,true);
		}

		public static PgpKey createKey(String s,String s1,int i,byte byte0,byte byte1,
			byte byte2,int j,byte byte3,int k,int l,
			int i1,uint j1,bool flag, bool flag1)
		{
			// Builds the secret half from the given parameters, keeps s1 as the stored passphrase
			// and derives the public half from the secret half. State stays 0 and the keyring
			// stays null, so nothing is ever loaded from disk and setKeyId does nothing.
			PgpKey pgpkey = new PgpKey();
			pgpkey.publicKey = new TDB();
			pgpkey.secretKey = TDB.F(s,s1,i,byte0,byte1,byte2,j,byte3,k,l,i1,j1,flag,flag1);
			pgpkey.passphrase.X(s1);
			pgpkey.secretKey.S(pgpkey.publicKey);
		
			return pgpkey;
		}
	}
}
