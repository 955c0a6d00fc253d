/*
 * Turns OpenPGP packet streams into keys, picks keys for signing and encryption, and merges loaded
 * keys into a keyring. zS.f walks a flat packet list with a small state machine and builds zS
 * objects. Each zS holds a primary key, direct signatures, user ids, user attributes and subkeys.
 * FindKey picks a usable key or subkey, and CheckRevocation guards it, before the one-pass, sign,
 * verify and session-key methods run. zd reads keyring files, strips ASCII armor, parses them with
 * zS.f, and folds the public and secret halves into zv entries while a listener gets logs and
 * events. zz, Ibb and IbI are packet types whose kY(ut) writers and kY() readers must keep the
 * same field order.
 */
using System;
using System.Resources;
using System.Reflection;
using System.Security.Cryptography;

namespace ibe160C {
	#region Class zS
	/// <summary>
	/// One parsed key. primaryKey stays null for a standalone revocation certificate, which f
	/// builds when the first packet is a signature.
	/// </summary>
	internal sealed class zS : uK {
	
		private IbC primaryKey;
		private bool flag;
		private CI subkeys = new CI();
		private CI userIds = new CI();
		private CI directSignatures = new CI();
		private CI userAttributes = new CI();
		/// <summary>
		/// Text cache filled by BuildUserIds. A non-empty primaryUserId means the cache is already
		/// built, and S() then reuses it.
		/// </summary>
		private ut primaryUserId = new ut();
		private ut otherUserIds = new ut();

		public zS() {
			primaryKey = null;
			flag = false;
		}

		#region Properties

		public bool T() {
			// f makes tag-5 packets into IbY secret keys. This check guards b, d, M and i, which
			// all cast primaryKey to IbY.
			return primaryKey != null && primaryKey.d() == 5;
		}

		public bool q() {
			return primaryKey == null;
		}

		public bool x() {
			// True only for the revocation-only keys that f builds from a leading signature.
			// CombineKeys gives these their own keyring entry.
			return primaryKey == null && RevocationIndex() >= 0;
		}

		public void x(ut result) {
			ut buffer = new ut();
			// A revocation-only key has no primary key to read, so the id text comes from m, which
			// takes it from the revocation signature.
			if ( x() ) {
				m(result);
			}
			else {
				primaryKey.x(buffer);
				IIg.tk(buffer.e(), buffer.w(), result);
			}
		}

		public void m(ut result) {
			ut buffer = new ut();
			if ( x() ) {
				// RevocationIndex returns the first direct signature whose o() is true, so later
				// revocation signatures are never read here.
				zr signature = (zr)directSignatures.T(RevocationIndex());
				result.H(signature.v());
			}
			else {
				primaryKey.q(buffer);
				IIg.tk(buffer.e(), buffer.w(), result);
			}
		}

		public string P() {
			return primaryKey.b() > 3 ? IIg.tY(primaryKey.K()) : IIg.tY(255);
		}

		public int H() {
			return primaryKey.r() * 8;
		}

		public int d() {
			// These accessors read only userIds[0], the first user id parsed, not the one
			// BuildUserIds picks as primary.
			zO userId = (zO)userIds.T(0);
			return userId.d();
		}

		public void S(ut result) {
			// Passing false reuses the cached text after the first call, so later changes to
			// userIds are not seen here.
			BuildUserIds(false);
			result.p(primaryUserId.x(), primaryUserId.w());
		}

		public void U(ut result) {
			zO userId = (zO)userIds.T(0);
			userId.G(result);
		}

		public void d(ut result) {
			zO userId = (zO)userIds.T(0);
			userId.v(result);
		}

		public void j(ut result) {
			zO userId = (zO)userIds.T(0);
			userId.l(result);
		}

		#endregion //Properties

		#region Internal Methods

		public bool F() {
			return RevocationIndex() >= 0;
		}

		/// <summary>
		/// Returns 0 when there is no revocation signature. Otherwise CheckRevocation treats the
		/// returned value as the reason, and only 1 and 3 get the time-based check.
		/// </summary>
		public int i() {
			if ( !F() )
				return 0;

			zr signature = (zr)directSignatures.T(RevocationIndex());
			return signature.d();
		}

		/// <summary>
		/// Fills a separate zS with copies of every collection. The target's lists are appended to,
		/// not cleared, so it should come from new zS(). The user id text cache is not copied and
		/// is rebuilt later. Any failure is wrapped in PA.
		/// </summary>
		public void K(zS target) {
			target.primaryKey = new IbC();
			target.primaryKey.r(((zq)primaryKey).A(), primaryKey.ku());

			try {
				for ( int index = 0; index < subkeys.j(); index ++ ) {
					zK source = (zK)subkeys.T(index);
					zK copy = new zK();
					source.x(copy, true);
					target.subkeys.Add(copy);
				}
				for ( int index = 0; index < userIds.j(); index ++ ) {
					target.userIds.Add( ((zO)userIds.T(index)).Clone() );
				}
				for ( int index = 0; index < directSignatures.j(); index ++ ) {
					target.directSignatures.Add( ((zr)directSignatures.T(index)).Clone() );
				}
				for ( int index = 0; index < userAttributes.j(); index ++ ) {
					target.userAttributes.Add( ((zt)userAttributes.T(index)).Clone() );
				}
			}
			catch ( System.Exception ex ) {
				throw new PA(ex);
			}
		}

		/// <summary>
		/// A linear scan that F, i, x, m and CheckRevocation each repeat on every call. It returns
		/// -1 when no direct signature reports o().
		/// </summary>
		private int RevocationIndex() {
			for ( int index = 0; index < directSignatures.j(); index++ ) {
				zr signature = (zr)directSignatures.T(index);
				if ( signature.o() )
					return index;
			}
			return -1;
		}

		/// <summary>
		/// Flags above zero decide first. For encryption, bit 4 or bit 8 must be set, so flags 2
		/// fail but 12 pass. For signing, bit 2 must be set, so 12 fail. Flags of zero or less,
		/// which callers pass as -1 when none are present, fall back to the algorithm: 17 and 3 are
		/// refused for encryption, and 16 and 2 for signing.
		/// </summary>
		private bool IsUsable(int algorithm, int keyFlags, bool forEncryption, bool forSigning) {
			if ( keyFlags > 0 ) {
				if ( forEncryption && (keyFlags & 4) == 0 && (keyFlags & 8) == 0 )
					return false;
				if ( forSigning && (keyFlags & 2) == 0 )
					return false;
			}
			else {
				if ( forEncryption && ( algorithm == 17 || algorithm == 3 ) )
					return false;
				if ( forSigning && ( algorithm == 16 || algorithm == 2 ) )
					return false;
			}
			return true;
		}

		public bool C(string name) {
			return FindUserIdIndex(name) > -1;
		}

		public bool T(string name) {
			return FindKeyIndex(name) > -1;
		}

		/// <summary>
		/// An empty name or "*" starts a wildcard search. For signing, a usable primary key is
		/// returned at once. For encryption, the first usable subkey wins and the primary is only
		/// the fallback. For example, primary flags of 2 with subkey flags of 12 for encryption
		/// return the subkey. Any other name is resolved to an index, and null means nothing
		/// matched or qualified.
		/// </summary>
		private IbC FindKey(string name, bool forEncryption, bool forSigning, int flags) {
			ut pattern = new ut();
			pattern.H(name);

			zO userId = null;
			zK subkey = null;
			if ( pattern.w() <= 0 || pattern.K("*") ) {
				//wildcard specified, return first qualified
				userId = (zO)userIds.T(0);
				IbC fallback = null;
				// The primary key's flags come from the first user id, but only when its m()
				// reports them.
				if ( IsUsable((int)primaryKey.K(), userId.m() ? userId.P() : -1, forEncryption, forSigning) ) {
					if ( forSigning )
						return primaryKey;
					fallback = primaryKey;
				}
				for ( int index = 0; index < subkeys.j(); index ++ ) {
					subkey = (zK)subkeys.T(index);
					// Subkeys whose x() is true are skipped, and so are subkeys IsUsable rejects.
					if ( !subkey.x() && IsUsable(subkey.l(), subkey.o() ? subkey.U() : -1, forEncryption, forSigning) ) {
						return subkey.e();
					}
				}
				return fallback;
			}

			//Key Id or user Id is specified
			int keyIndex = C(name) ? 0 : -1;
			if ( keyIndex <= -1 )
				keyIndex = FindKeyIndex(name);

			if ( keyIndex == 0) {
				userId = (zO)userIds.T(0);
				// Here the primary is checked with -1 flags, so only the algorithm rule applies,
				// not the user id flags the wildcard path uses.
				if ( IsUsable( (int)primaryKey.K(), -1, forEncryption, forSigning ) )
					return primaryKey;
			}
			else if ( keyIndex > 0 ) {
				subkey = (zK)subkeys.T(keyIndex - 1);
				if ( !subkey.x() && IsUsable(subkey.l(), subkey.o() ? subkey.U() : -1, forEncryption, forSigning) )
					return subkey.e();
			}

			return null;
		}

		public void b(string passphrase) {
			if ( !T() )
				throw new PA(508, "No secret key, should not happen!");

			IbY secretKey = (IbY)primaryKey;
			secretKey.C(passphrase);
		}

		/// <summary>
		/// Fills the one-pass header from the key chosen for signing: hash, that key's algorithm,
		/// signature type 0 and its key id. Passing time 0 to CheckRevocation means any revocation
		/// blocks the call.
		/// </summary>
		public void d(byte hashAlgorithm, Ibb onePass, string keyName, int flags) {
			if ( !T() ) {
				throw new PA(508, "No secret key, should not happen!");
			}

			CheckRevocation(0);

			IbY secretKey = (IbY)FindKey(keyName, false, true, flags);
			if ( secretKey == null ) {
				throw new PA(128, IIg.tf(128));
			}

			ut keyId = new ut();
			onePass.w(hashAlgorithm);
			onePass.C((int)((IbC)secretKey).K());
			onePass.v(0);
			secretKey.q(keyId);
			onePass.U(keyId.e(), keyId.w());
		}

		/// <summary>
		/// Picks the signing key the same way as d, so a one-pass header and this signature name
		/// the same key when given the same keyName. The signature is then set up and signed
		/// through b with the passphrase and hash.
		/// </summary>
		public void M(HashAlgorithm hash, byte type, string passphrase, Ibq signature, string keyName, int flags) {
			if ( !T() ) {
				throw new PA(508, "No secret key, should not happen!");
			}

			CheckRevocation(0);

			IbY secretKey = (IbY)FindKey(keyName, false, true, flags);
			if ( secretKey == null ) {
				throw new PA(128, IIg.tf(128));
			}

			signature.b(0);
			signature.P(0);
			signature.m((int)type);
			signature.C(((IbC)secretKey).K());
			signature.b(secretKey, passphrase, hash);
		}

		/// <summary>
		/// Revocation is judged at the signature's own time Ew(), so a revocation with reason 1 or
		/// 3 blocks only when G rejects that time. The key is chosen with the signing rules.
		/// </summary>
		public bool o(Ibq signature, string keyName, HashAlgorithm hash) {
			CheckRevocation( signature.Ew() );

			IbC publicKey = FindKey(keyName, false, true, 99);
			if ( publicKey == null ) {
				throw new PA(128, IIg.tf(128));
			}
			bool valid = signature.U(publicKey, hash);
			return valid;
		}

		/// <summary>
		/// Stores the chosen encryption key's id and algorithm in the session key packet. It then
		/// hands it the object from publicKey.w(), and a CryptographicException is rethrown as PA
		/// 123.
		/// </summary>
		public void j(IbJ sessionKey, string keyName, int flags) {
			CheckRevocation(0);

			IbC publicKey = FindKey(keyName, true, false, flags);
			if ( publicKey == null ) {
				throw new PA(128, IIg.tf(128));
			}

			ut keyId = new ut();
			publicKey.q(keyId);

			sessionKey.m(keyId.e(), keyId.w());
			sessionKey.v((int)publicKey.K());
			
			try{	
				object encrypted = publicKey.w();
				sessionKey.b(encrypted);
			}
			catch ( CryptographicException ex ) {
				throw new PA(ex, 123, "Cannot encrypt secret key.");
			}
		}

		public void i(IbJ sessionKey, string passphrase) {
			if ( !T() )
				throw new PA(508, "No secret key, should not happen!");

			ut keyId = new ut();

			// The session key packet's 8 key-id bytes are turned into text, so FindKey resolves
			// them through C and FindKeyIndex like a user-given name.
			IIg.tk(sessionKey.K(), 8, keyId);
			CheckRevocation(0);

			IbY secretKey = (IbY)FindKey(keyId.x(), true, false, 99);
			if ( secretKey == null ) {
				throw new PA(128, IIg.tf(128));
			}

			try{ 
				object decrypted = secretKey.v(passphrase);
				sessionKey.w(decrypted);
			}
			catch ( CryptographicException ex ) {
				throw new PA(ex, 130, "Cannot decrypt secret key.");
			}
		}

		/// <summary>
		/// Passes the current primaryKey to every direct signature, user id and subkey, in that
		/// order.
		/// </summary>
		public void v() {
			for ( int index = 0; index < directSignatures.j(); index++ ) {
				zr signature = (zr)directSignatures.T(index);
				signature.v(primaryKey);
			}
			for ( int index = 0; index < userIds.j(); index++ ) {
				zO userId = (zO)userIds.T(index);
				userId.S(primaryKey);
			}
			for ( int index = 0; index < subkeys.j(); index++ ) {
				zK subkey = (zK)subkeys.T(index);
				subkey.H(primaryKey);
			}
		}

		/// <summary>
		/// Returns when there is no revocation. With a nonzero time and reason 1 or 3, the key
		/// counts as revoked only if the revocation signature's G(time) is false. Time 0 or any
		/// other reason always throws 139. For example, o with reason 3 and G true passes, but d at
		/// time 0 throws.
		/// </summary>
		private void CheckRevocation(long time) {
			if ( !F() )
				return;

			int reason = i();
			bool revoked = false;
			if ( time != 0 && ( reason == 1 || reason == 3 ) ) {
				zr signature = (zr)directSignatures.T(RevocationIndex());
				revoked = !signature.G(time);
			}
			else
				revoked = true;

			if ( revoked )
				throw new PA(139, "The key is revoked.");
		}

		/// <summary>
		/// Rebuilds only when forced or when the cache is empty. One user id becomes the primary
		/// directly. With several, the candidate is replaced whenever m(candidate) is true.
		/// </summary>
		private void BuildUserIds(bool force) {
			if ( !force && primaryUserId.w() > 0 )
				return;

			primaryUserId.C();
			otherUserIds.C();

			if ( userIds.j() <= 0 )
				return;

			zO userId = null;

			if ( userIds.j() == 1 ) {
				userId = (zO)userIds.T(0);
				primaryUserId.H( userId.G() );
			}
			else {
				zO primary = null;
				// The search starts at index 0, so every user id can be chosen as primary.
				// Every id other than the chosen one is joined with ", ".
				for ( int index = 0; index < userIds.j(); index++ ) {
					userId = (zO)userIds.T(index);
					if ( primary == null || userId.m(primary) ) {
						primary = userId;
					}
				}

				if ( primary == null )
					return;

				primaryUserId.H( primary.G() );

				for ( int index = 0; index < userIds.j(); index++ ) {
					userId = (zO)userIds.T(index);
					if ( userId == primary )
						continue;

					if ( otherUserIds.w() > 0 )
						otherUserIds.T(", ");

					otherUserIds.T( userId.G() );
				}
			}
		}

		private int FindUserIdIndex(string name) {
			if ( IIg.tm(name) )
				return -1;

			ut bracketed = new ut();
			bracketed.F('<');
			bracketed.T(name);
			bracketed.F('>');

			ut buffer = new ut();
			buffer.H(name);

			// buffer starts out holding name so the "@" test can run on it, and is then reused to
			// hold each user id.
			bool isEmail = buffer.Z("@") > 0;
			for ( int index = 0; index < userIds.j(); index ++ ) {
				zO userId = (zO)userIds.T(index);
				buffer.H( userId.G() );
				if ( buffer.l(name) ) {
					return index;
				}
				else if ( isEmail && buffer.Z( bracketed.x() ) > 0) {
					//if userID contains the specified email address
					return index;
				}
			}
			return -1;
		}

		/// <summary>
		/// Index 0 means the name matches the primary's fingerprint text from x or its id text from
		/// m. n+1 means subkeys[n] matched. The same two buffers are refilled for each subkey.
		/// </summary>
		private int FindKeyIndex(string name) {
			if ( IIg.tm(name) )
				return -1;

			ut fingerprint = new ut();
			x(fingerprint);
			ut keyId = new ut();
			m(keyId);
			if ( fingerprint.n(name) || keyId.n(name) )
				return 0;

			for( int index = 0; index < subkeys.j(); index++ ) {
				zK subkey = (zK)subkeys.T(index);
				fingerprint.H( subkey.v() );
				keyId.H( subkey.w() );
				if ( fingerprint.n(name) || keyId.n(name) ) {
					return index + 1;
				}
			}
			return -1;
		}

		/// <summary>
		/// Signature types 24, 25, 40 and 32 are kept and all others are dropped silently. They
		/// attach to the most recently added subkey: 24 and 25 through o, and 40 and 32 through x.
		/// </summary>
		private void AddSubkeySignature(Ibq signature) {
			if ( signature.S() != 24 && signature.S() != 25 && signature.S() != 40 && signature.S() != 32 ) {
				//only binding and revocation signatures are kept
				return;
			}

			if ( primaryKey == null ) {
				throw new PA(119, "Missing Primary key packet.");
			}

			if (subkeys.j() <= 0) {
				throw new PA(119, "Missing User Id packet.");
			}

			zK subkey = (zK)subkeys.T(subkeys.j() - 1);
			if ( signature.S() == 24 || signature.S() == 25 ) {
				//binding signature
				subkey.o(signature);
				return;
			}
			subkey.x(signature);
		}

		/// <summary>
		/// Only types 16 to 19 are kept, and they attach to the last user id added. When the
		/// signature's first 8 issuer bytes equal the primary key id, it is stored through x as a
		/// self signature, otherwise through S.
		/// </summary>
		private void AddUserIdSignature(Ibq signature) {
			if ( signature.S() < 16 || signature.S() > 19 ) {
				//only certification signatures are kept
				return;
			}

			if ( primaryKey == null )
				throw new PA(119, "Missing Primary key packet.");

			if (userIds.j() <= 0)
				throw new PA(119, "Missing User Id packet.");

			zO userId = (zO)userIds.T( userIds.j() - 1 );

			ut keyId = new ut();
			primaryKey.q(keyId);

			if ( keyId.C(signature.m(), 8) ) {
				//self signature
				userId.x(signature, 0);
			}
			else {
				userId.S(signature, 0);
			}
		}

		#endregion //End of Internal Methods

		#region Static Methods

		/// <summary>
		/// A state machine. 0 starts a key, 1 reads direct signatures after a primary, and 6 reads
		/// a standalone signature. 2 requires a user id, 3 reads user ids and their signatures, 4
		/// reads attributes, and 5 reads subkeys. index-- replays the current packet in its new
		/// state. A key is committed when the next key starts, or after the loop.
		/// </summary>
		public static void f(byte[] data, int length, CI keys, bool continueOnError, uS errorList) {
			if ( data == null || length <= 0 )
				return;

			CI packets = new CI();
			Ibu.o(packets, data, length);
			if ( packets.j() <= 0 )
				return;

			int state = 0;
			zS key = null;
			ut errors = new ut();

			for ( int index = 0; index < packets.j(); index++ ) {
				zq packet = (zq)packets.T(index);

				if ( packet.d() == 12 ) {
					//ignore marker packet
					continue;
				}

				try {
					switch ( state ) {
						case 0:
							// The previous key is committed only when a new one starts, so the
							// last key has to be handled after the loop.
							if ( key != null )
								keys.Add(key);

							key = new zS();
							if ( packet.d() == 6 || packet.d() == 5 ) {
								//public key packet or secret key packet
								key.primaryKey = packet.d() == 6 ? new IbC() : new IbY();
								key.primaryKey.r(packet.A(), packet.w());
								state = 1;
							}
							else if ( packet.d() == 2) {
								//signature
								state = 6;
								// Replays the same signature in state 6, where it becomes a direct
								// signature on a key with a null primary.
								index --;
							}
							else {
								errors.H("Invalid key data. Unexpected packet type.");
								if ( !continueOnError )
									throw new PA(117, errors.x());
							}

							break;
						case 1:
						case 6:
							if ( packet.d() == 2 ) {
								zr signature = null;
								signature = new zr();
								signature.K(key.primaryKey, (Ibq)packet);
								key.directSignatures.Add( (object)signature );
								if (state == 6) {
									// A standalone signature goes straight to the subkey state, so
									// the next non-subkey, non-signature packet starts a new key.
									// The path is 0 to 6 to 5 to 0.
									state = 5;
								}
							}
							else {
								state = 2;
								index --;
							}

							break;
						case 2:
						case 3:
							if ( packet.d() == 13 ) {
								zO userId = null;
								userId = new zO();
								userId.T( (IbA)packet );
								key.userIds.Add( (object)userId );
								state = 3;
							}
							else if ( state != 2 && packet.d() == 2 ) {
								//signature
								key.AddUserIdSignature( (Ibq)packet );
							}
							else {
								// A packet other than a user id in state 2 is consumed and not
								// replayed. Without continueOnError it throws 117.
								if ( state == 2 ) {
									errors.H("Invalid key data. Expected User Id packet.");
									if ( !continueOnError )
										throw new PA(117, errors.x());
									break;
								}
								state = 4;
								index --;
							}
							break;
						case 4:
							if ( packet.d() == 17 ) {
								zt attribute = null;
								attribute = new zt();
								attribute.v( (Ibl)packet );
								key.userAttributes.Add( attribute );
							}
							else if ( packet.d() == 2 ) {
								// Signatures in state 4 belong to the most recently added
								// attribute.
								zt lastAttribute = (zt)key.userAttributes.T( key.userAttributes.j() - 1 );
								lastAttribute.o( (Ibq)packet );
							}
							else if ( packet.d() == 13 ) {
								// A user id after attributes returns to state 3, so user ids and
								// attributes may alternate.
								state = 3;
								index --;
							}
							else {
								state = 5;
								index --;
							}
							break;
						case 5:
							if ( packet.d() == 14 || packet.d() == 7 ) {
								zK subkey = null;
								subkey = new zK();
								subkey.v( (IbC)packet );
								key.subkeys.Add( subkey );
							}
							else if ( packet.d() == 2) {
								//signature
								key.AddSubkeySignature( (Ibq)packet );
							}
							else {
								// Any packet other than a subkey or signature ends this key, and
								// state 0 re-reads it as the start of the next one.
								state = 0;
								index --;
							}
							break;
						default:
							break;
					}
				}
				catch ( PA error ) {
					if ( !continueOnError )
						throw error;

					errors.T( error.w() );
				}

				// Recovery skips to the next tag 6 or 5 packet. The index-- makes the for loop's
				// increment land on that packet. When one is found, the broken key is reported and
				// dropped. When none is left, index ends up equal to the count, and the check
				// after the loop reports the key instead.
				if ( continueOnError && errors.w() > 0 ) {
					//Find valid key start packet
					for ( index ++; index < packets.j(); index ++ ) {
						//secret key or public key
						packet = (zq) packets.T(index);
						if ( packet.d() == 6 || packet.d() == 5 ) {
							index --;
							break;
						}
					}

					if ( index != packets.j() ) {
						//invalid key found, notify user
						ReportLoadError(key, errors.x(), errorList);
						if ( key != null )
							key = null;
					}
					state = 0;
					errors.C();
				}
			}

			// A key is saved only after reaching state 2, so a primary with only direct signatures
			// (state 1) is rejected. Revocation-only keys reach state 5 and are kept. Input made
			// only of marker packets leaves key null, and that is reported or thrown as invalid.
			if ( key != null && state >= 2 ) {	//Only non-empty keys are saved
				keys.Add(key);
			}
			else {
				if ( continueOnError ) {
					//Exception mode, key will be saved with error information
					ReportLoadError(key, "Invalid key data.", errorList);
				}
				else
					throw new PA(117, "Invalid key data.");
			}
		}

		/// <summary>
		/// Writes packets in the order f reads them: primary, direct signatures, each user id
		/// followed by its signatures, attributes, then each subkey with its own packets. validate
		/// requires a primary and at least one user id.
		/// </summary>
		public static void v(zS key, bool validate, CI packets) {
			if ( validate && key.primaryKey == null ) {
				throw new PA(118, "Invalid key structure. Key must has primary key packet.");
			}
			packets.Add(key.primaryKey);

			for ( int index = 0; index < key.directSignatures.j(); index ++ ) {
				zr signature = (zr) key.directSignatures.T(index);
				packets.Add( signature.j() );
			}

			if ( validate && key.userIds.j() <= 0 ) {
				throw new PA(118, "Invalid key structure. Key must has one user id packet at least.");
			}

			for ( int index = 0; index < key.userIds.j(); index ++ ) {
				zO userId = (zO) key.userIds.T(index);
				packets.Add( userId.F() );
				userId.P(packets);
			}

			for ( int index = 0; index < key.userAttributes.j(); index ++ ) {
				zt attribute = (zt) key.userAttributes.T(index);
				packets.Add( attribute.G() );
				attribute.x(packets);
			}

			for ( int index = 0; index < key.subkeys.j(); index ++ ) {
				zK subkey = (zK) key.subkeys.T(index);
				packets.Add( subkey.e() );
				subkey.C(packets);
			}
		}

		/// <summary>
		/// Adds the key id when one can be read; a failure in m is ignored and the message goes out
		/// without it. The finished text is added to errorList.
		/// </summary>
		private static void ReportLoadError(zS key, string error, uS errorList) {
			ut keyId = new ut();
			ut message = new ut();

			if ( key != null && !key.q() ) {
				try {
					key.m(keyId);
				}
				catch ( System.Exception ) {
					//ignore error
				}
			}

			message.H("Failed to load key. ");
			message.T(error);
			if ( keyId.w() > 0 ) {
				message.T(" Key Id: ");
				message.p( keyId.x(), keyId.w() );
			}

			errorList.w( message.x(), message.w() );
		}

		#endregion
	}
	#endregion //End of Class zS

	#region Class zd
	/// <summary>
	/// Keyring of zv entries. The LogDetail, LogMessage and NotifyKeyAdded helpers skip the
	/// listener s when it is null.
	/// </summary>
	internal sealed class zd : uK {
	
		private CI keys;
		private ut text;
		/// <summary>
		/// Set false in the constructor and passed to zS.f on every decode, so a bad key there
		/// stops the decode.
		/// </summary>
		private bool continueOnError;

		internal zd() {
			keys = new CI();
			this.text = new ut();
			this.s = null;
			continueOnError = false;

			this.P();
		}

		#region Attributes
		
		/// <summary>
		/// Clears the keys first, so each load replaces the keyring. With file names given, the
		/// public file is decoded before the secret file, so secret halves merge into entries the
		/// public file created. A missing file is only logged. Without names, keyringDir itself is
		/// read.
		/// </summary>
		public void P(string keyringDir, string publicFileName, string secretFileName) {
			ut path = new ut();
			ut content = new ut();
			ut message = new ut();
			message.H("Starting to load keys from \"");
			message.T(keyringDir);
			message.T("\", secret key file name \"");
			message.T(secretFileName);
			message.T("\", public key file name \"");
			message.T(publicFileName);
			message.T("\"");
			LogDetail(message.x());

			this.P();

			if ( IIg.G(keyringDir, publicFileName, secretFileName) ) {
				//file names are not empty, load all keys from keyrings
				IIg.e(keyringDir, publicFileName, path);
				// The file is read only when IIg.tA accepts the path and IIg.tk rejects it; m uses
				// the same test.
				if ( IIg.tA( path.x() ) && !IIg.tk( path.x() ) ) {
					message.H("Starting to load all public keys from \"");
					message.T(path.x());
					message.T("\"");
					LogDetail(message.x());

					IIg.n(path.x(), content);
					DecodeKeys(content);
				}
				else {
					message.H("Public keys file \"");
					message.T(path.x());
					message.T("\" not existed");
					LogDetail(message.x());
				}

				IIg.e(keyringDir, secretFileName, path);
				if ( IIg.tA( path.x() ) && !IIg.tk( path.x() ) ) {
					message.H("Starting to load all secret keys from \"");
					message.T(path.x());
					message.T("\"");
					LogDetail(message.x());

					IIg.n(path.x(), content);
					DecodeKeys(content);
				}
				else {
					message.H("Secret keys file \"");
					message.T(path.x());
					message.T("\" not existed");
					LogDetail(message.x());
				}
			}
			else {
				//file names are empty, load all keys from keyring dir
				IIg.n(keyringDir, content);
				DecodeKeys(content);
			}

			if ( keys.j() <= 0 ) {
				this.LogMessage("No key found in keyring");
			}
		}

		public void C(zE listener) {
			s = listener;
		}
		#endregion

		#region Methods

		/// <summary>
		/// Throws 115 only when both files fail the check; one missing file is just logged. Without
		/// file names, only keyringDir is checked, and a failure there marks both missing.
		/// </summary>
		public void m(string keyringDir, string publicFileName, string secretFileName) {
			ut path = new ut();
			ut message = new ut();
			bool publicMissing = false;
			bool secretMissing = false;
			message.H("Starting to check keyring file \"");
			message.T(keyringDir);
			message.T("\", secret key file name \"");
			message.T(secretFileName);
			message.T("\", public key file name \"");
			message.T(publicFileName);
			message.T("\"");
			LogDetail(message.x());

			if ( IIg.G(keyringDir, publicFileName, secretFileName) ) {
				//file names are not empty, check keyrings
				IIg.e(keyringDir, publicFileName, path);
				if ( !IIg.tA( path.x() ) || IIg.tk( path.x() ) ) {
					publicMissing = true;
				}
				message.H("Public keys file \"");
				message.T(path.x());
				message.T("\" ");
				message.T(publicMissing ? "not existed" : "OK");
				this.LogMessage(message.x());

				IIg.e(keyringDir, secretFileName, path);
				message.H("Secret keys file \"");
				message.T(path.x());
				if ( !IIg.tA( path.x() ) || IIg.tk( path.x() ) ) {
					secretMissing = true;
				}
				message.H("Secret keys file \"");
				message.T(path.x());
				message.T("\" ");
				message.T(secretMissing ? "not existed" : "OK");
				this.LogMessage(message.x());
			}
			else {
				//file names are empty, check keyring dir
				if ( !IIg.tA(keyringDir) ) {
					//Invalid keydir
					secretMissing = true;
					publicMissing = true;
				}
			}

			if ( publicMissing && secretMissing ) {
				throw new PA(115, "Invalid Keyring file path");
			}
		}

		/// <summary>
		/// An empty name acts as "*" and returns the first entry. Otherwise it returns the first
		/// entry whose DD or Dv accepts the name, or null when none does. CombineKeys calls this
		/// with fingerprint text.
		/// </summary>
		internal zv d(string name) {
			ut message = new ut();
			message.H("Trying find key \"");
			message.T(name);
			message.T("\"");
			LogDetail(message.x());

			if ( keys == null || keys.j() <= 0 )
				return null;

			if ( IIg.tm(name) )
				name = "*";

			ut pattern = new ut();	//clone the string
			pattern.H(name);
			if ( pattern.K("*") ) {
				return (zv)keys.T(0);
			}

			for ( int index = 0; index < keys.j(); index ++ ) {
				zv key = (zv)keys.T(index);
				if ( key.DD(name) || key.Dv(name) ) {
					this.LogMessage("Key is found");
					return key;
				}
			}
			this.LogMessage("Cannot find specified key");
			return null;
		}

		public void P() {
			keys.Clear();
		}

		private void DecodeKeys(ut data) {
			if ( data == null || data.w() <= 0 )
				return;

			// Only the first byte is tested with IIg.q to decide whether the data is armored.
			if ( IIg.q( data.e()[0] ) ) {
				//file is ascii armored
				this.LogMessage("Key file is ASCII armored, starting to decode");
				zf armor = new zf();
				ut decoded = new ut();
				// The loop ends only because armor.A removes the text it consumes from data. The
				// decoded blocks are joined and then replace data.
				while (data.w() > 0) {
					armor.A(data, true);
					decoded.o( armor.l(), armor.q() );
				}
				data.qO(decoded);
			}

			CI parsedKeys = new CI();

			this.LogMessage("Starting to decode PGP keys");
			uS errorList = new uS();
			zS.f( data.e(), data.w(), parsedKeys, continueOnError, errorList );
			if ( errorList.T() > 0 ) {
				for ( int index = 0; index < errorList.T(); index ++ ) {
					s.FireError(117, errorList.P(index));
				}
			}

			this.LogMessage("Starting to combine public and secret keys");
			CombineKeys(parsedKeys);
		}

		/// <summary>
		/// Revocation-only keys always get a new entry through w. Other keys look for an existing
		/// entry by fingerprint text and create one when none is found. A secret key is added
		/// through n with a (false, true) notice; a public key through w with (true, false). For
		/// example, a public file followed by a secret file gives one entry with two notices.
		/// </summary>
		private void CombineKeys(CI parsedKeys) {
			if ( parsedKeys == null || parsedKeys.j() <= 0 )
				return;

			ut keyId = new ut();
			for ( int index = 0; index < parsedKeys.j(); index ++ ) {
				zS parsed = (zS) parsedKeys.T(index);
				zv key = null;

				if ( parsed.x() ) {
					//key has revoke
					this.LogMessage("Found a revocation certification");
					key = new zv();
					keys.Add(key);
					key.w(parsed);
				}
				else {
					// keyId is reused across iterations, so it is cleared before x writes the next
					// fingerprint.
					keyId.C();
					parsed.x(keyId);
					key = d(keyId.x());
					if ( key == null ) {
						key = new zv();
						keys.Add(key);
					}

					if ( parsed.T() ) {
						key.n(parsed);
						NotifyKeyAdded(key, false, true);
					}
					else {
						key.w(parsed);
						NotifyKeyAdded(key, true, false);
					}
				}
			}

		}

		private void LogDetail(string message) {
			if ( s != null )
				s.l(message);
		}

		private void LogMessage(string message) {
			if ( s != null )
				s.A(message);
		}

		private void NotifyKeyAdded(zv key, bool isPublic, bool isSecret) {
			if ( s != null )
				s.U(key, isPublic, isSecret);
		}

		#endregion

		#region Object Overrides

		/// <summary>
		/// text is a field reused for every call, so it is cleared before each key's text is
		/// appended.
		/// </summary>
		public override string ToString() {
			this.text.C();
			for ( int index = 0; index < keys.j(); index ++ ) {
				zv key = (zv)keys.T(index);
				this.text.T(key.ToString());
			}
			return this.text.x();
		}
		#endregion
	}
	#endregion //End of Class zd

	#region Class zz
	/// <summary>
	/// Packet holding a format value, a file name, a modification time and the content bytes. Its
	/// getters call e() before reading, and its setters call b() only after a real change.
	/// </summary>
	internal sealed class zz : zP {
	
		private int format;
		private ut fileName = new ut();
		private ut content = new ut();
		private long modificationDate;

		public zz() {
			r(11);

			//Property: w
			format = 98;

			//Property: i
			modificationDate = IIg.w();
		}

		#region Attributes

		public int w() {
			e();
			return format;
		}

		public void b(int value) {
			if ( format != value ) {
				format = value;
				b();
			}
		}

		public string S() {
			e();
			return fileName.x();
		}

		public void S(string value) {
			// An empty value, or one that K finds different, replaces the name. An equal name is
			// left as it is and b() is not called.
			if ( IIg.tm(value) || !fileName.K(value) ) {
				fileName.H(value);
				b();
			}
		}

		public long i() {
			e();
			return modificationDate;
		}

		public byte[] l() {
			e();
			return content.e();
		}

		public int q() {
			e();
			return content.w();
		}

		public void A(byte[] bytes, int count) {
			content.g(bytes, count);
			b();
		}

		#endregion

		#region Methods

		public override int kN() {
			return 2;
		}

		/// <summary>
		/// Masking keeps header[1] in the range 0 to 255 before adding 4. For example, header[1] =
		/// 5 gives 9, and 255 gives 259.
		/// </summary>
		public int n(byte[] header) {
			return (header[1] & 255) + 4;
		}

		/// <summary>
		/// The field order must match kY(). The name length is written as one byte and counts the
		/// bytes from Pb.Dw, not characters. An empty name writes a single zero byte.
		/// </summary>
		protected internal override void kY(ut output) {
			zq.cN(output, format, 1);
			if ( fileName.w() <= 0 )
				zq.cN(output, 0, 1);
			else {
				zq.cN(output, Pb.Dw( fileName.x() ).Length, 1);
				zq.i(output, fileName.x());
			}
			zq.C(output, modificationDate);
			output.o(content.e(), content.w());
		}

		/// <summary>
		/// Reads back in the writer's order. Passing -1 to x reads the content, since no length is
		/// stored for it.
		/// </summary>
		protected internal override void kY() {
			format = x(1);
			fileName.C();
			H(fileName, x(1));
			modificationDate = tw();
			content.C();
			x(content, -1);
		}

		protected internal override void kB() {
			c = 0;
			E = 0;

			int size = 0;

			size = H(base.w, 131072);
			if ( size > 0) {
				E = size;
			}
		}

		/// <summary>
		/// Passes E to y, then resets E to 0, so each value is passed once.
		/// </summary>
		protected internal override void kf() {
			y(base.w, E);
			E = 0;
		}

		#endregion
		#region Object Overrides

		public override string ToString() {
			base.ToString();

			W.T("\r\n\tFormat: ");
			W.T( IIg.tp(w()) );
			W.T("\r\n\tFilename: ");
			W.T( S() );
			W.T("\r\n\tModification Date: ");
			IIg.tt(i(), "dd-MMM-yyyy HH:mm:ss", W);
			W.T("\r\n\tData: ");
			// Dynamic content is not printed, and its length is shown only when C() is true.
			if ( C() || m() ) {
				W.T("[Dynamic Data]");
				if ( C() ) {
					W.T(", len = ");
					W.x(T());
				}
			}
			else {
				// Formats 116 and 117 are printed through IIg.S, the routine IbI.y uses to make
				// text. All other formats go through IIg.tk.
				if ( w() == 116 || w() == 117 ) {
					IIg.S(W, l(), 0, q());
				}
				else
					IIg.tk(l(), q(), W);
			}
			return W.x();
		}

		#endregion
	}
	#endregion //End of Class zz

	#region Class Ibb

	/// <summary>
	/// One-pass signature header. Its defaults hold until the setters change them, and the key id
	/// must be set before writing.
	/// </summary>
	internal sealed class Ibb : zq {
		private int version;
		private int signatureType;
		private int publicKeyAlgorithm;
		private int hashAlgorithm;
		private bool nested;
		private ut keyId = new ut();

		public Ibb(){

			r(4);
			
			//Property: o
			version = 3;
			
			//Property: j
			signatureType = 0;
			
			//Property: v
			publicKeyAlgorithm = 1;
			
			//Property: d
			hashAlgorithm = 2;
			
			//Property: m
			nested = false;

		}

		#region Attributes

		public int o() {
			e();
			return version;
		}

		public int j() {
			e();
			return signatureType ;
		}

		public void v(int value) {
			if( signatureType != value ) {
				signatureType = value;
				b();
			}
		}

		public int v() {
			e();
			return publicKeyAlgorithm;
		}

		public void C(int value) {
			if ( publicKeyAlgorithm != value ) {
				publicKeyAlgorithm = value;
				b();
			}
		}

		public int d() {
			e();
			return hashAlgorithm;
		}

		public void w(int value) {
			if( hashAlgorithm != value ) {
				hashAlgorithm = value;
				b();
			}
		}

		public byte[] C() {
			e();
			return keyId.e();
		}

		/// <summary>
		/// Copies value into keyId only when C finds it different, so rewriting the same id does
		/// not call b().
		/// </summary>
		public void U(byte[] value, int length) {
			if( !keyId.C(value, length) ) {
				keyId.g(value, length);
				b();
			}
		}

		public bool m() {
			e();
			return nested;
		}

		public void b(bool value) {
			if( nested != value ) {
				nested = value;
				b();
			}
		}

		#endregion

		#region Methods

		/// <summary>
		/// Writes version, type, hash and then the public-key algorithm, so the hash comes before
		/// the algorithm. The nested flag is written inverted: true writes 0, and kY() reads 0 back
		/// as true. An empty key id throws 114.
		/// </summary>
		protected internal override void kY(ut output) {
			zq.cN(output, version, 1);
			zq.cN(output, signatureType, 1);
			zq.cN(output, hashAlgorithm, 1);
			zq.cN(output, publicKeyAlgorithm, 1);
			if ( keyId.w() <= 0 ) {
				throw new PA(114, IIg.tf(114));
			}
			zq.cf(output, keyId.e(), keyId.w());
			zq.cN(output, nested ? 0 : 1, 1);
		}

		/// <summary>
		/// Anything other than version 3 throws 108 before any other field is read.
		/// </summary>
		protected internal override void kY() {
			version = x(1);
			if ( version != 3 )
				throw new PA(108, "Unsupport version of One-Pass Signature Packet.");
			signatureType = x(1);
			hashAlgorithm = x(1);
			publicKeyAlgorithm = x(1);
			keyId.C();
			T(keyId);
			nested = x(1) == 0;
		}

		#endregion
		#region Object Overrides

		public override string ToString() {
			base.ToString();
			W.T("\r\n\tVersion: ");
			W.x( o()	);
			W.T("\r\n\tSignature Type: ");
			W.x( j() );
			W.T(", ");
			W.T( IIg.tH( j() ) );
			W.T("\r\n\tHash Algorithm: ");
			W.T( IIg.ti( d() ) );
			W.T("\r\n\tPublic-key Algorithm: ");
			W.T( IIg.tY( v() ) );
			W.T("\r\n\tKeyId: ");
			IIg.tk(C(), 8, W);
			W.T("\r\n\tNested: ");
			W.T( m() ? "True" : "False" );
			return W.x();
		}

		#endregion
	}
	#endregion //End of Class Ibb

	#region Class IbI

	/// <summary>
	/// Holds one value whose valueType (1 to 6) selects the only accessors allowed. CheckType
	/// throws 111 when another one is used. chj sets the tab depth in ToString.
	/// </summary>
	internal class IbI : zq {
		private int valueType;
		protected internal int chj;
		private ut text = new ut();

		public IbI() {

			valueType = 0;

			//Property: chj
			chj = 1;
		}

		public void U(int tag, int type) {
			r(tag);
			valueType = type;
		}

		public void T(int tag, int type, bool flag) {
			e(tag, flag);
			valueType = type;
		}

		#region Attributes

		public string y() {
			CheckType(1);
			
			text.C();
			IIg.S(text, A(), 0, w());
			return text.x();
		}

		public long S() {
			CheckType(2);
			
			tk();
			// Uses IIg.w(), the same default time zz takes in its constructor, when tA() is false.
			return tA() ? tw() : IIg.w();
		}
		
		/// <summary>
		/// Encodes time with zq.C, the same routine zz uses to write its modification date, then
		/// stores the bytes.
		/// </summary>
		public void T(long time) {
			ut buffer = new ut();
			CheckType(2);
			
			zq.C(buffer, time);
			r(buffer.e(), buffer.w());
			
			r();
		}

		public int b() {
			CheckType(6);
			
			tk();
			return x(4);
		}
		
		public byte[] l() {
			CheckType(3);
			return A();
		}

		public void K(byte[] value, int length) {
			CheckType(3);
			r(value, length);
			r();
		}

		public byte[] i() {
			CheckType(4);
			return A();
		}
		
		public int m() {
			CheckType(4);
			return w();
		}

		public void H(byte[] value, int length) {
			CheckType(4);
			r(value, length);
			r();
		}

		public bool H() {
			CheckType(5);
			// The stored byte is unsigned, so any nonzero first byte is true. For example, {0} is
			// false, {1} or {128} is true, and an empty value is false.
			return w() >= 1 && A()[0] > 0;
		}

		private void CheckType(int type) {
			if( type != valueType ) {
				throw new PA(111, "The value type is not match.");
			}
		}

		#endregion

		#region Object Overrides
		
		public override string ToString() {
			base.ToString();
			W.T("\r\n");
			// Prints one tab per level of chj, with one tab by default, before the typed value.
			int indent =chj;
			while(indent-- > 0) W.F('\t');
			switch(valueType) {
				case 1:
					W.T("String: ");
					W.T(y());
					break;
				case 2:
					W.T("Time: ");
					IIg.tt(S(), "dd-MMM-yyyy HH:mm:ss", W);
					break;
				case 6:
					W.T("Time(seconds): ");
					W.x(b());
					break;
				case 3:
					W.T("KeyId: ");
					IIg.tk(l(), 8, W);
					break;
				case 4:
					W.T("Bytes: ");
					IIg.tk(i(), m(), W);
					break;
				case 5:
					W.T("Bool: ");
					W.T(H() ? "True" : "False");
					break;
				default:
					W.T("Unknown value type!!!");
					break;
			}
			return W.x();
		}
		#endregion
	}
	#endregion
}
