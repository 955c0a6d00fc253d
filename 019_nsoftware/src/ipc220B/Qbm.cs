/*
 * Wraps one key entry taken from a keyring, held as a public side (fKey) and a secret side
 * (fSecretKey), and routes every query and key-editing call to one of them. Loading always creates
 * a fresh keyring (Qx), fills it from a source string or bytes, looks up a user id, and copies the
 * matching entry into this object, throwing error 114 when nothing matches. Readers return early,
 * empty or zero through QU and choose a side with SelectKey. Editing calls run PrepareKeys,
 * require the secret side, get the passphrase through oN, and afterwards create a public side when
 * none is held. The secret side can also be loaded lazily from a directory, tracked by
 * fSecretKeyState.
 */
using System;

namespace ipc220B
{
	internal sealed class Qbm : jEf
	{
		/// <summary>
		/// Leaves every reference null, so until a load happens bN and tl throw 508, oc returns
		/// null, and a(userId) does nothing without a monitor.
		/// </summary>
		public Qbm()
		{
			fKey = null;
			fSecretKey = null;
			fKeyring = null;
			mMonitor = null;
			fPassphraseHandler = null;
			fSecretKeyState = 0;
		}

		/// <summary>
		/// A source without a user id selects with "*", the same selector tP uses for byte input.
		/// </summary>
		public Qbm(string source) : this(source, "*"){}

		public Qbm(byte[] data) : this(data, "*"){}

		public Qbm(string source, string userId)
		{
			I(source, null, null, userId);
		}

		public Qbm(string source, string publicRing, string secretRing, string userId)
		{
			I(source, publicRing, secretRing, userId);
		}

		public Qbm(byte[] data, string userId)
		{
			tg(data, data.Length, userId);
		}

		/// <summary>
		/// Order matters: Qx must replace the keyring before tl loads it, and bN searches only that
		/// new keyring, so entries from an earlier load are never matched.
		/// </summary>
		public void I(string source, string publicRing, string secretRing, string userId)
		{
			fUserId.W(userId);
			Qx();
			tl(source, publicRing, secretRing);
			Qbm found = this.bN(userId);
			if (null == found)
			{
				throw new jAv(114, QDT.QH(114));
			}
			// The found entry's key objects are assigned, not duplicated, so edits made here also
			// reach that entry; the passphrase, handler and monitor of this object are kept.
			CopyFrom(found);
		}

		public void tg(byte[] data, int length, string userId)
		{
			fUserId.W(userId);
			Qx();
			I(data, length);
			Qbm found = this.bN(userId);
			if (null == found)
			{
				throw new jAv(114, QDT.QH(114));
			}
			CopyFrom(found);
		}

		/// <summary>
		/// Returns the selector last stored by a load or by a(userId), which may be "*" rather than
		/// a real user id.
		/// </summary>
		public string Q()
		{
			return fUserId.Q();
		}

		public string r()
		{
			if (this.QU())
				return "";
			Qmi key = SelectKey(true);
			return key.O();
		}

		public string N()
		{
			jEW output = new jEW();
			this.d(output);
			return output.Q();
		}

		public void d(jEW output)
		{
			if (this.QU())
				return;
			Qmi key = SelectKey(true);
			key.L(output);
		}

		public string B()
		{
			jEW output = new jEW();
			this.L(output);
			return output.Q();
		}

		public void L(jEW output)
		{
			if (this.QU())
				return;
			Qmi key = SelectKey(true);
			key.p(output);
		}

		public string L()
		{
			jEW output = new jEW();
			this.x(output);
			return output.Q();
		}

		public void x(jEW output)
		{
			if (this.QU())
				return;
			Qmi key = SelectKey(true);
			key.T(output);
		}

		public string U()
		{
			jEW output = new jEW();
			this.c(output);
			return output.Q();
		}

		/// <summary>
		/// Writes into a scratch buffer first, runs QDT.O on it, then appends its contents, so
		/// output keeps whatever it already held.
		/// </summary>
		public void c(jEW output)
		{
			if (this.QU())
				return;
			jEW buffer = new jEW();
			Qmi key = SelectKey(true);
			key.p(buffer, true);
			QDT.O(buffer);
			output.G(buffer.Q(), buffer.N());
		}

		public string j()
		{
			return fPassphrase.Q();
		}

		public void M(string passphrase)
		{
			fPassphrase.W(passphrase);
		}

		public string H()
		{
			jEW output = new jEW();
			this.V(output);
			return output.Q();
		}

		public void V(jEW output)
		{
			if (this.QU())
				return;
			Qmi key = SelectKey(true);
			key.U(output);
		}

		public string K()
		{
			if (this.QU())
				return "";

			Qmi key = SelectKey(true);
			return key.x();
		}

		public int Y()
		{
			if (this.QU())
				return 0;

			Qmi key = SelectKey(true);
			return key.Q();
		}

		public int c()
		{
			if (this.QU())
				return 0;
			Qmi key = SelectKey(true);
			return key.M();
		}

		/// <summary>
		/// QY may trigger the lazy directory load, so this check can change fSecretKeyState.
		/// </summary>
		public bool x()
		{
			return null != this.QY();
		}

		public bool p()
		{
			return null != this.fKey;
		}

		/// <summary>
		/// False when there is no public side, whatever fKey.a() would report.
		/// </summary>
		public bool V()
		{
			return null != this.fKey && this.fKey.a();
		}

		public string Z()
		{
			jEW output = new jEW();
			this.r(output);
			return output.Q();
		}

		public void r(jEW output)
		{
			if (this.QU())
				return;
			QDT.oa(this.QQ(), output);
		}

		public int QE()
		{
			if (this.QU())
				return 0;
			Qmi key = SelectKey(true);
			return key.Q(false);
		}

		public int QQ()
		{
			if (this.QU())
				return 0;
			Qmi key = SelectKey(true);
			return key.W();
		}

		public int Qo()
		{
			if (this.QU())
				return 0;
			Qmi key = SelectKey(false);
			return key.H();
		}

		public string Qr()
		{
			jEW output = new jEW();
			this.N(output);
			return output.Q();
		}

		public void N(jEW output)
		{
			if (this.QU())
				return;
			Qmi key = SelectKey(true);
			key.H(output);
		}

		/// <summary>
		/// With a monitor the request is handed to mMonitor.DF; otherwise it reselects from the
		/// keyring already loaded, without reloading, and throws 114 when the id is absent.
		/// </summary>
		public void a(string userId)
		{
			if (null != mMonitor)
				mMonitor.DF(userId);
			else
				if (null != fKeyring)
				{
					fUserId.W(userId);
					Qbm found = this.bN(userId);
					if (null == found)
					{
						throw new jAv(114, QDT.QH(114));
					}
					CopyFrom(found);
				}
		}

		public string QN()
		{
			jEW output = new jEW();
			this.W(output);
			return output.Q();
		}

		/// <summary>
		/// QH is used, so with only a secret side a public side is created and kept in fKey before
		/// it is written; mode 1 is passed to FX here and mode 2 in Y.
		/// </summary>
		public void W(jEW output)
		{
			if (!this.p() && !x())
				return;
			jEW buffer = new jEW();
			Qmi.d(this.QH(), buffer);
			Qbb.FX(output, buffer.H(), buffer.N(), 1);
		}

		public string QB()
		{
			jEW output = new jEW();
			this.Y(output);
			return output.Q();
		}

		public void Y(jEW output)
		{
			if (! x())
				return;
			jEW buffer = new jEW();
			Qmi.d(this.QY(), buffer);
			Qbb.FX(output, buffer.H(), buffer.N(), 2);
		}

		public byte[] QL()
		{
			jEW output = new jEW();
			this.e(output);
			return output.H();
		}

		/// <summary>
		/// Collects whichever sides are held; with neither, output is left untouched.
		/// </summary>
		public void e(jEW output)
		{
			QkY keys = new QkY();
			if (this.p())
			{
				keys.Add(this.QH());
			}
			if (x())
			{
				keys.Add(this.QY());
			}
			if (keys.Count <= 0)
				return;
		
			Qmi.W(keys, output);
		}

		public void I(byte[] data)
		{
			this.tP(data, 0, data.Length);
		}

		/// <summary>
		/// Null data or a length of zero or less returns silently, leaving the current keys in
		/// place, instead of throwing 114.
		/// </summary>
		public void tP(byte[] data, int offset, int length)
		{
			if (null==data || !(length>0))
				return;
		
			fUserId.W("*");
			Qx();
			I(jAU.Q(data, offset, length), length);
			Qbm found = this.bN("*");
			if (null == found)
			{
				throw new jAv(114, QDT.QH(114));
			}
			CopyFrom(found);
		}

		/// <summary>
		/// Unlike the readers above these skip the QU check, so with neither key they throw 508
		/// from SelectKey.
		/// </summary>
		public void H(jEW output)
		{
			Qmi key = SelectKey(true);
			key.e(output);
		}

		public void Z(jEW output)
		{
			Qmi key = SelectKey(true);
			key.j(output);
		}

		public void od(jEW output)
		{
			Qmi key = SelectKey(true);
			key.O(output);
		}

		public bool Qm()
		{
			Qmi key = SelectKey(false);
			return key.N();
		}

		public string QD()
		{
			jEW output = new jEW();
			this.oL(output);
			return output.Q();
		}

		public void oL(jEW output)
		{
			if (this.QU())
				return;
			Qmi key = SelectKey(false);
			key.M(output);
		}

		public int QA()
		{
			if (this.QU())
				return 0;
			
			Qmi key = SelectKey(false);
			return key.V();
		}

		public string Qg()
		{
			jEW output = new jEW();
			this.ox(output);
			return output.Q();
		}

		public void ox(jEW output)
		{
			if (this.QU())
				return;
			
			Qmi key = SelectKey(false);
			key.B(output);
		}

		/// <summary>
		/// True only when neither side exists after any pending lazy load.
		/// </summary>
		public bool QU()
		{
			return null == QY() && null == this.fKey;
		}

		public void th(byte option, QmN target, int mode)
		{
			PrepareKeys();
			if (!x())
			{
				throw new jAv(114, "The secret key is not available in the current key.");
			}
		
			QY().L(option, target, ResolveUserId(mode), mode);
		}

		/// <summary>
		/// A null hash returns without signing, but only after PrepareKeys has already run.
		/// </summary>
		public void Fo(System.Security.Cryptography.HashAlgorithm hash, byte signatureType, Qmz signature,
			int mode, bool flag)
		{
			PrepareKeys();
			if (null == hash)
				return;
			if (!x())
			{
				throw new jAv(114, "The secret key is not available in the current key.");
			}
		
			jEW passphrase = new jEW();
			this.oN(passphrase);
			QY().G(hash, signatureType, passphrase.Q(), signature, ResolveUserId(mode), mode, flag);
		}

		/// <summary>
		/// A null signature or hash gives false rather than an exception.
		/// </summary>
		public bool ty(Qmz signature, string userId, System.Security.Cryptography.HashAlgorithm hash)
		{
			PrepareKeys();
			if (null==signature || null==hash)
				return false;
		
			if (!this.p() && !x())
			{
				throw new jAv(114, "The public key is not available in the current key.");
			}
			
			return QH().T(signature, userId, hash);
		}

		/// <summary>
		/// Returns null, instead of the 508 thrown by bN, when no keyring was ever loaded.
		/// </summary>
		internal Qbm oc(string userId)
		{
			if(null == fKeyring)
				return null;
		
			return bN(userId);
		}

		internal void oM(Qmo target)
		{
			PrepareKeys();
			if (null == target)
				return;
		
			if (!x())
			{
				throw new jAv(114, "The secret key is not available in the current key.");
			}
		
			jEW passphrase = new jEW();
			this.oN(passphrase);
			QY().j(target, passphrase.Q());
		}

		internal void L(Qmo target, int mode)
		{
			PrepareKeys();
			if (null == target)
				return;
		
			if (!this.p() && !x())
			{
				throw new jAv(114, "The public key is not available in the current key.");
			}
				
			QH().O(target, ResolveUserId(mode), mode);
		}
		
		/// <summary>
		/// Certifies with the issuer's secret side and the issuer's passphrase, so the issuer's own
		/// passphrase handler is asked; both sides of this key get the same call when held.
		/// </summary>
		internal void Q(string userId, Qbm issuer, byte signatureType, int mode)
		{
			PrepareKeys();
			if (!issuer.x())
			{
				throw new jAv(114, "The secret key is not available in the issuer key.");
			}
		
			jEW passphrase = new jEW();
			issuer.oN(passphrase);
			string selector = ResolveUserId(mode);
			if (this.p())
			{
				this.QH().P(issuer.QY(), passphrase.Q(), signatureType, userId, selector, mode);
			}
			if (x())
			{
				QY().P(issuer.QY(), passphrase.Q(), signatureType, userId, selector, mode);
				// With no public side, a fresh fKey is set and filled from the secret side, as QH
				// does lazily.
				if (!this.p())
				{
					Qmi publicKey = new Qmi();
					this.oW(publicKey);
					QY().V(QH());
				}
			}
		}

		/// <summary>
		/// Requires a monitor; for each subkey of the preferred key it clears the three reused
		/// buffers, formats algorithm, creation and expiration, and reports them through
		/// mMonitor.i.
		/// </summary>
		internal void Qj()
		{
			this.PrepareKeys();
			if (null == mMonitor)
				throw new jAv(508, "No UserIdSetMonitor, should not happen!");
			jEW created = new jEW();
			jEW expires = new jEW();
			jEW algorithm = new jEW();
			
			QkY subkeys = this.SelectKey(true).c();
			for(int index=0; index<subkeys.Count; index++)
			{
				Qmj subkey = (Qmj)subkeys[index];
				long creationTime = subkey.hb();
				created.a();
				expires.a();
				algorithm.a();
				QDT.oa(subkey.x(), algorithm);
				QDT.OM(creationTime, "dd-MMM-yyyy HH:mm:ss", created);
				QDT.OJ(subkey.hv(), creationTime, expires);
				mMonitor.i(subkey.e(), subkey.L(), QDT.Ty(subkey.hq()), subkey.hh(), subkey.O(), subkey.x(), algorithm.Q(), created.Q(), expires.Q(), subkey.ha());
			}
		}

		/// <summary>
		/// Reports every key signature and user-id signature to the monitor, setting status codes:
		/// 3 when no signer can be found, 2 when QH().j accepts the signature, 1 when it rejects
		/// it.
		/// </summary>
		internal void Qw()
		{
			PrepareKeys();
			if (null == mMonitor)
				throw new jAv(508, "No UserIdSetMonitor, should not happen!");
		
			jEW date = new jEW();
			jEW signerUserId = new jEW();
			jEW signerId = new jEW();
			jEW signerInfo = new jEW();
			
			Qmi key = SelectKey(false);
			QkY keySignatures = key.Tu();
			for(int index=0; index<keySignatures.Count; index++)
			{
				signerUserId.a();
				signerId.a();
				QmT keySignature = (QmT)keySignatures[index];
				// The signer is looked up in the monitor first and then in this object's keyring.
				Qbm signer = mMonitor.DA(keySignature.I());
				if ((null == signer) && (null != fKeyring))
				{
					signer = this.bN(keySignature.I());
				}
				if ((null == signer))
				{
					signerId.W(keySignature.I());
					keySignature.I(3);
				}
				else
				{
					signer.N(signerUserId);
					signer.x(signerId);
					signerInfo.W(signer.r());
					// Signatures whose status is already 2 or 4 are not checked again.
					if (keySignature.G() != 2 && keySignature.G() != 4)
					{
						Qmz signature = keySignature.s();
						QmR signatureData = keySignature.L();
						if (QH().j(signer.QH(), signature, signatureData))
						{
							keySignature.I(2);
						}
						else
						{
							keySignature.I(1);
						}
					}
				}
				date.a();
				QDT.OM(keySignature.B(), "dd-MMM-yyyy HH:mm:ss", date);
				N(signerUserId);
				mMonitor.t(signerUserId.Q(), signerId.Q(), signerUserId.Q(), QDT.Ty(keySignature.Y()), signerInfo.Q(), QDT.TA(keySignature.r()), date.Q(), keySignature.W(), keySignature.G());
			}
			QkY userIds = key.I();
			for(int userIndex=0; userIndex<userIds.Count; userIndex++)
			{
				QmC userIdEntry = (QmC)userIds[userIndex];
				string userIdText = userIdEntry.s();
				// When W() is true, an extra entry is reported with this key's own id and user id
				// as signer, a fixed 19 and status 2.
				if (userIdEntry.W())
				{
					signerId.a();
					c(signerId);
					signerUserId.a();
					this.N(signerUserId);
					date.a();
					QDT.OM(userIdEntry.p(), "dd-MMM-yyyy HH:mm:ss", date);
					mMonitor.t(userIdText, signerId.Q(), signerUserId.Q(), QDT.Ty(userIdEntry.G()), key.O(), QDT.TA(userIdEntry.I()), date.Q(), 19, 2);
				}
				for(int sigIndex=0; sigIndex<userIdEntry.O(); sigIndex++)
				{
					// Only signatures with status 0 are looked up and verified; others are
					// reported with the status they already carry.
					if (userIdEntry.DX(sigIndex) == 0)
					{
						Qbm signer = mMonitor.DA(userIdEntry.DJ(sigIndex));
						if ((null == signer) && (null != fKeyring))
						{
							signer = this.bN(userIdEntry.DJ(sigIndex));
						}
						if ((null == signer))
						{
							userIdEntry.Ey(sigIndex, 3);
						}
						else
						{
							Qmz signature = userIdEntry.Dl(sigIndex);
							QmE signatureData = userIdEntry.Q();
							if (QH().j(signer.QH(), signature, signatureData))
							{
								userIdEntry.Ey(sigIndex, 2);
							}
							else
							{
								userIdEntry.Ey(sigIndex, 1);
							}
							signerInfo.W(signer.r());
							signerUserId.a();
							signer.N(signerUserId);
							userIdEntry.El(sigIndex, signerUserId.Q());
						}
					}
					date.a();
					QDT.OM(userIdEntry.Du(sigIndex), "dd-MMM-yyyy HH:mm:ss", date);
					mMonitor.t(userIdText, userIdEntry.DJ(sigIndex), userIdEntry.DC(sigIndex), QDT.Ty(userIdEntry.Dk(sigIndex)), signerInfo.Q(), QDT.TA(userIdEntry.Dz(sigIndex)), date.Q(), userIdEntry.DR(sigIndex), userIdEntry.DX(sigIndex));
				}
			}
		}

		/// <summary>
		/// The current fKey, which may be null, is passed along to the secret side's G.
		/// </summary>
		internal void P(string algorithm, string curve, int keySize, int usage, uint expiration, byte flags)
		{
			PrepareKeys();
			if (!x())
			{
				throw new jAv(114, "The secret key is not available in the current key.");
			}
		
			jEW passphrase = new jEW();
			this.oN(passphrase);
			QY().G(passphrase.Q(), algorithm, curve, keySize, usage, expiration, flags, fKey);
			if (!this.p())
			{
				Qmi publicKey = new Qmi();
				this.oW(publicKey);
				QY().V(QH());
			}
		}

		internal void oV(uint seconds)
		{
			jEW t = new jEW();
			this.PrepareKeys();
			t.W("Changing expiration time to \"");
			t.Y(seconds);
			t.Q(" sec\"");
			Log(t.Q());
			if (!x())
			{
				throw new jAv(114, "The secret key is not available in the current key.");
			}
		
			jEW passphrase = new jEW();
			this.oN(passphrase);
			QY().Q(QY(), passphrase.Q(), seconds);
			if (!this.p())
				this.QH().Q(QY(), passphrase.Q(), seconds);
			else
			{
				Qmi publicKey = new Qmi();
				this.oW(publicKey);
				QY().V(QH());
			}
			Log("The expiration time is changed");
		}

		/// <summary>
		/// An id rejected by QDT.QT throws 121 before the passphrase is requested.
		/// </summary>
		internal void p(string userId, byte signatureType)
		{
			PrepareKeys();
			if (!x())
			{
				throw new jAv(114, "The secret key is not available in the current key.");
			}
			if (!QDT.QT(userId))
			{
				throw new jAv(121, QDT.QH(121));
			}
		
			jEW passphrase = new jEW();
			this.oN(passphrase);
			QY().f(QY(), passphrase.Q(), signatureType, userId);
			if (this.p())
			{
				QH().f(QY(), passphrase.Q(), signatureType, userId);
			}
			else
			{
				Qmi publicKey = new Qmi();
				this.oW(publicKey);
				QY().V(QH());
			}
		}

		/// <summary>
		/// Both keys are prepared first, and the revoker's id is read before any check, so a
		/// revoker without keys fails inside SelectKey with 508.
		/// </summary>
		internal void H(Qbm revoker, bool sensitive, byte signatureType, int mode)
		{
			jEW revokerId = new jEW();
			this.PrepareKeys();
			revoker.PrepareKeys();
			revoker.x(revokerId);
		
			if (!x())
			{
				throw new jAv(114, "The secret key is not available in the current key.");
			}
			// Designating the same revoker twice is refused with 114.
			if (QY().kA(revokerId.Q()))
			{
				throw new jAv(114, "This key has already been designated as a revoker");
			}
		
			jEW passphrase = new jEW();
			string selector = ResolveUserId(mode);
			this.oN(passphrase);
			QY().O(QY(), passphrase.Q(), signatureType, revokerId.Q(), sensitive, selector, mode);
			if (this.p())
			{
				this.QH().O(QY(), passphrase.Q(), signatureType, revokerId.Q(), sensitive, selector, mode);
			}
			else
			{
				Qmi publicKey = new Qmi();
				this.oW(publicKey);
				QY().V(QH());
			}
		}
		
		/// <summary>
		/// The argument must report V() and hold a public side; its public side is then passed to
		/// kk on each side of this key that exists.
		/// </summary>
		internal void @or(Qbm revocation)
		{
			if (!revocation.V() || !revocation.p())
				throw new jAv(508, "Not revocation cert key, should not happen!");
		
			if (this.p())
			{
				fKey.kk(revocation.QH());
			}
			if (x())
			{
				fSecretKey.kk(revocation.QH());
			}
		}

		internal void o(Qbm issuer, string userId, byte signatureType, int reason, string description, int mode)
		{
			PrepareKeys();
			issuer.PrepareKeys();
		
			if (!issuer.x())
			{
				throw new jAv(114, "The secret key is not available in the current key.");
			}
		
			jEW passphrase = new jEW();
			issuer.oN(passphrase);
			string selector = ResolveUserId(mode);
			if (this.p())
			{
				this.QH().Q(issuer.QY(), passphrase.Q(), userId, signatureType, reason, description, selector, mode);
			}
			if (x())
			{
				QY().Q(issuer.QY(), passphrase.Q(), userId, signatureType, reason, description, selector, mode);
				if (!this.p())
				{
					Qmi publicKey = new Qmi();
					this.oW(publicKey);
					QY().V(QH());
				}
			}
		}

		/// <summary>
		/// Throws 508 unless bL accepts keyId on one of the two sides.
		/// </summary>
		internal void j(string keyId, jEW output)
		{
			if (!this.bL(keyId))
				throw new jAv(508, "Cannot generate revocation cert, should not happen!");
			QH().a(keyId, output);
		}

		/// <summary>
		/// A key that was loaded from the directory (state 2) moves to state 3, so oe later writes
		/// the changed key object instead of copying the old file.
		/// </summary>
		internal void r(string newPassphrase, bool flag)
		{
			PrepareKeys();
			Log("");
			if (!x())
			{
				throw new jAv(114, "The secret key is not available in the current key.");
			}
		
			jEW passphrase = new jEW();
			this.oN(passphrase);
			QY().G(passphrase.Q(), newPassphrase, flag);
			Log("The passphrase is changed");
			if (fSecretKeyState == 2) fSecretKeyState = 3;
		}

		/// <summary>
		/// With a handler, the stored passphrase is placed in a one-element array so the handler
		/// can replace element 0; whatever ends up there is applied to the secret side and written
		/// to output.
		/// </summary>
		internal void oN(jEW output)
		{
			this.PrepareKeys();
			if (null != fPassphraseHandler)
			{
				output.W(this.j());
				string[] passphrase = new string[] {output.Q()};
				jEW userId = new jEW();
				jEW keyId = new jEW();
				this.N(userId);
				this.c(keyId);
				fPassphraseHandler.tg(userId.Q(), keyId.Q(), passphrase);
				this.QY().Z(passphrase[0]);
				output.W(passphrase[0]);
			}
			else
			{
				this.QY().Z(this.j());
				output.W(this.j());
			}
		}
		
		/// <summary>
		/// Returns false when there is no secret side or when QY().Z throws any exception.
		/// </summary>
		internal bool oa(string passphrase)
		{
			this.PrepareKeys();
			
			if (null == this.QY())
				return false;
			
			try
			{
				this.QY().Z(passphrase);
			}
			catch(System.Exception)
			{
				return false;
			}
			
			return true;
		}

		/// <summary>
		/// When fKey is null but a secret side exists, a public side is created from it and kept,
		/// so later p() calls return true.
		/// </summary>
		internal Qmi QH()
		{
			if (null == fKey && x())
			{
				fKey = new Qmi();
				this.QY().V(fKey);
			}
			return fKey;
		}

		internal void oW(Qmi key)
		{
			this.fKey = key;
		}

		/// <summary>
		/// State 1 marks a directory set and not yet loaded; an empty directory gives state 0.
		/// </summary>
		internal void oY(string directory)
		{
			fSecretKeyDir.W(directory);
			if (fSecretKeyDir.N() > 0)
				fSecretKeyState = 1;
			else
				fSecretKeyState = 0;
		}
		
		/// <summary>
		/// States 1, 2 and 8 copy the key file and one file per subkey from fSecretKeyDir,
		/// returning early when fSecretKeyDir.U(directory) is true; states 0 and 3 write the held
		/// secret side instead, returning when none is held; state 4 does nothing.
		/// </summary>
		internal void oe(string directory)
		{
			
			jEW target = new jEW();
			jEW source = new jEW();
			
			if (fSecretKeyState == 1 || fSecretKeyState == 2 || fSecretKeyState == 8)
			{
				if (fSecretKeyDir.U(directory))
					return;
				
				jEW fileName = new jEW();
				Qmi key = this.SelectKey(false);
				key.kf(fileName);
				fileName.Q(".key");
				QDT.U(directory, fileName.Q(), target);
				QDT.U(fSecretKeyDir.Q(), fileName.Q(), source);
				QDT.oo(source.Q(), target.Q());
				QkY subkeys = key.c();
				for(int index=0; index<subkeys.Count; index++)
				{
					fileName.a();
					Qmj subkey = (Qmj)subkeys[index];
					subkey.Y(fileName);
					fileName.Q(".key");
					QDT.U(directory, fileName.Q(), target);
					QDT.U(fSecretKeyDir.Q(), fileName.Q(), source);
					QDT.oo(source.Q(), target.Q());					
				}
			}
			else if (fSecretKeyState == 3 || fSecretKeyState == 0)
			{
				if (null == fSecretKey)
					return;
				
				jEW fileName = new jEW();
				Qmi key = this.SelectKey(false);
				key.kf(fileName);
				fileName.Q(".key");
				QDT.U(directory, fileName.Q(), target);
				fSecretKey.ki(target.Q());
				QkY subkeys = fSecretKey.c();
				for(int index=0; index<subkeys.Count; index++)
				{
					fileName.a();
					Qmj subkey = (Qmj)subkeys[index];
					subkey.Y(fileName);
					fileName.Q(".key");
					QDT.U(directory, fileName.Q(), target);
					subkey.O(target.Q());
				}
			}
		}

		/// <summary>
		/// Bitmask test: states 2 and 3 pass it, while 1, 4 and 8 do not.
		/// </summary>
		internal void QK()
		{
			this.LoadSecretKey();
			
			if ((fSecretKeyState & 2) == 2)
			{
				fSecretKey.kS(fPassphrase.Q());
			}
		}

		internal Qmi QY()
		{
			this.LoadSecretKey();
			return fSecretKey;
		}

		internal void oI(Qmi key)
		{
			this.fSecretKey = key;
		}
		
		internal void oH(Qbp monitor)
		{
			this.mMonitor = monitor;
		}
		
		internal void oZ(QbR handler)
		{
			this.fPassphraseHandler = handler;
		}

		/// <summary>
		/// The secret side is checked before the public side; bL does the same with W.
		/// </summary>
		internal bool bd(string id)
		{
			if (null != this.fSecretKey && this.fSecretKey.N(id))
				return true;
			else if (null != this.fKey && this.fKey.N(id))
				return true;
			else
				return false;
		}

		internal bool bL(string id)
		{
			if (null != this.fSecretKey && this.fSecretKey.W(id))
				return true;
			else if (null != this.fKey && this.fKey.W(id))
				return true;
			else
				return false;
		}

		/// <summary>
		/// Only acts when both sides are held: 1 passes the secret side to fKey.kC, 2 passes the
		/// public side to fSecretKey.kC, other values do nothing.
		/// </summary>
		internal void bx(int direction)
		{
			if (this.p() && x())
			{
				if (direction == 1)
				{
					this.fKey.kC(fSecretKey);
				}
				else if (direction == 2)
				{
					this.fSecretKey.kC(fKey);
				}
			}
		}

		/// <summary>
		/// For example, with only a secret side and preferSecret false, the public branch is
		/// skipped and the secret side is still returned.
		/// </summary>
		private Qmi SelectKey(bool preferSecret)
		{
			if (preferSecret && null != fSecretKey)
				return fSecretKey;
			else if (null != fKey)
				return fKey;
			else if (null != fSecretKey)
				return fSecretKey;
			else
				throw new jAv(508, "No PGPKey, should not happen!");
		}

		/// <summary>
		/// Mode 99 uses this object's stored selector; any other mode, for example 0, uses "*".
		/// </summary>
		private string ResolveUserId(int mode)
		{
			if(mode != 99)
			{
				return "*";
			}
			else 
				return Q();
		}
		
		private void CopyFrom(Qbm other)
		{
			oI(other.fSecretKey);
			this.oW(other.fKey);
			this.fSecretKeyState = other.fSecretKeyState;
			this.fSecretKeyDir.QB(other.fSecretKeyDir);
		}

		private void PrepareKeys()
		{
			if (null != fKey)
			{
				fKey.TT();
			}
			if (null != fSecretKey)
			{
				fSecretKey.TT();
			}
		}

		/// <summary>
		/// Runs only in state 1: a file name is obtained through fKey.U, and if QDT.QF accepts it
		/// the secret side is loaded (state 2), else state 4; only jAv is caught, so fKey must be
		/// non-null here.
		/// </summary>
		private void LoadSecretKey()
		{
			if (fSecretKeyState != 1)
				return;
			jEW fileName = new jEW();
			try
			{
				fKey.U(fSecretKeyDir.Q(), fileName);
				if (QDT.QF(fileName.Q()))
				{
					fSecretKey = new Qmi();
					fSecretKey.d(fKey, fileName.Q(), fSecretKeyDir.Q());
					fSecretKeyState = 2;
				}
				else
					fSecretKeyState = 4;				
			}
			catch (jAv e)
			{
				if (null != mMonitor)
				{
					jEW message = new jEW();
					message.W("Failed to load GPG2 private key \"");
					message.Q(fileName.Q());
					message.Q("\". Error: ");
					message.Q(jAv.d(e));
					mMonitor.FireError(117, message.Q());
				}
				// State 8 stops later calls from retrying the load; the error goes to the monitor
				// as 117 when one is set.
				fSecretKeyState = 8;
			}
		}
		
		private void Log(string message)
		{
			if (null != mMonitor)
				mMonitor.Dt(message);
		}
		
		/// <summary>
		/// Hands the keyring the current monitor, which is still null when this runs from a
		/// constructor.
		/// </summary>
		internal void Qx()
		{
			this.fKeyring = new Qmb();
			this.fKeyring.Q(mMonitor);
		}
		
		internal void tl(string source, string publicRing, string secretRing)
		{
			if (null == fKeyring)
				throw new jAv(508, "keyring is null, should not happen!");
			fKeyring.Q(source, publicRing, secretRing);
		}
		
		internal void I(byte[] data, int length)
		{
			
			if (null == fKeyring)
				throw new jAv(508, "keyring is null, should not happen!");
			fKeyring.I(data, length);
		}
		
		internal Qbm bN(string userId)
		{
			if (null == fKeyring)
				throw new jAv(508, "keyring is null, should not happen!");
			return fKeyring.H(userId);
		}

		/// <summary>
		/// fText is cleared at the start of each call, so each call builds its text anew.
		/// </summary>
		public string tX(bool details, bool includePublic, bool includeSecret)
		{
			fText.a();		

			fText.Q("[KeyId: ");
			this.c(fText);
			fText.Q("]\r\n");
			
			if (includeSecret)
			{
				if (null != this.fSecretKey)
				{
					fText.Q(">Secret Key:\r\n");
					QkY packets = new QkY();
					Qmi.H(fSecretKey, false, packets);
					QmD.M(fText, packets, details);
				}
				else
				{
					fText.Q(">No Secret Key\r\n");
				}
			}
			if (includePublic)
			{
				if (null != this.fKey & includePublic)
				{
					fText.Q(">Public Key:\r\n");
					QkY packets = new QkY();
					Qmi.H(fKey, false, packets);
					QmD.M(fText, packets, details);
				}
				else
				{
					fText.Q(">No Public Key\r\n");
				}
			}
			
			return fText.Q();
		}
		
		public override string ToString()
		{
			return this.tX(true, true, true);
		}
		
		/// <summary>
		/// Builds the secret side first, stores its passphrase for later oN calls, then fills a
		/// fresh fKey from it through V.
		/// </summary>
		public static Qbm q(string userName, string passphrase, int algorithm, byte option1, byte option2, byte option3, int keySize,
			byte option4, int option5, int option6, int option7, uint expiration, bool flag1, bool flag2)
		{
			Qbm created = new Qbm();
			created.fKey = new Qmi();
			created.fSecretKey = Qmi.B(userName, passphrase, algorithm, option1, option2, option3, keySize, option4, option5, option6, option7, expiration, flag1, flag2);
			created.fPassphrase.W(passphrase);
			created.fSecretKey.V(created.fKey);
			return created;
		}

		private Qmi fKey;
		private Qmi fSecretKey;
		private Qmb fKeyring;
		private Qbp mMonitor;
		private QbR fPassphraseHandler;
		private int fSecretKeyState;
		private readonly jEW fPassphrase = new jEW();
		private readonly jEW fUserId = new jEW();
		private readonly jEW fText = new jEW();
		private readonly jEW fSecretKeyDir = new jEW();
	}
}
