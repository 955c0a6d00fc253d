/*
 * Wraps one OpenPGP key or subkey held as library objects and answers read-only questions about
 * it. The key is either a primary secret or public key, or a subkey copied into a private copy of
 * its main key. The AssignKey overloads and CopyFrom fill the four key fields, and they always
 * clear the old ones first through ClearNativeReferences, which DisposeManaged also calls. Most
 * queries look at FSecretKey before FPublicKey and return an empty string, zero or false when
 * neither is set. ShortKeyIds, ExtraLifetimeSeconds and CheckSubkeysFirst are plain settings that
 * change how IDs, validity and usage checks are worked out.
 */
namespace Core {
	/// <summary>
	///   PGP cryptographic key.
	/// </summary>
	/// <remarks>
	///   PGP key is a representation of a PGP cryptographic key.
	///   <para>
	///   PGP Key is an element of OpenPGP standard. Each user holds a secret key, which is used for all the security
	///   operations, and a set of public keys received from this user's counterparties.
	///   </para>
	/// </remarks>
	[ParamInfoAttribute("PGPKey", 513, "")]
	public class NativePgpKey : CloneableItem {
		/// <summary>
		/// After any AssignKey or CopyFrom call, at most one of FSecretKey and FPublicKey is set,
		/// because each overload clears all four fields and then fills only one side.
		/// </summary>
		protected internal SBPGPKeys.TElPGPCustomSecretKey FSecretKey;
		protected internal SBPGPKeys.TElPGPCustomPublicKey FPublicKey;
		/// <summary>
		/// These hold copies of the main key only when a subkey was assigned together with its main
		/// key; such a copy keeps only that one subkey, and FSecretKey or FPublicKey then refers to
		/// the element inside it.
		/// </summary>
		protected internal SBPGPKeys.TElPGPSecretKey FMainSecretKey;
		protected internal SBPGPKeys.TElPGPPublicKey FMainPublicKey;
		/// <summary>
		/// When false, KeyID2Str is asked for the long form, because the flag is passed negated;
		/// KeyIdStringLong ignores it.
		/// </summary>
		protected internal bool shortKeyIds;
		/// <summary>
		/// ValidToString adds these seconds to the creation time, but only for version 4 and later
		/// keys whose signatures give no positive expiration.
		/// </summary>
		protected internal int extraLifetimeSeconds;
		/// <summary>
		/// When true, CanSignKey and CanEncryptKey ask the public key before the secret key and
		/// call the two-argument checks.
		/// </summary>
		protected internal bool checkSubkeysFirst;

		/// <summary>
		/// Drops all held key objects: primary keys are disposed, a subkey reference is only set to
		/// null, and the main-key copies it may refer into are disposed below.
		/// </summary>
		protected internal void ClearNativeReferences() {
		  object obj;
			if (!((FSecretKey is SBPGPKeys.TElPGPSecretSubkey) || (FPublicKey is SBPGPKeys.TElPGPPublicSubkey))) {
        // Each field goes through an object local passed by ref, and the cast writes back whatever
        // the call leaves in that local.
        obj = FSecretKey;
        ValueUtilities.DisposeAndNull(ref obj);
        FSecretKey = (SBPGPKeys.TElPGPCustomSecretKey) obj;
        obj = FPublicKey;
        ValueUtilities.DisposeAndNull(ref obj);
        FPublicKey = (SBPGPKeys.TElPGPCustomPublicKey) obj;
			}
			else {
				FSecretKey = null;
				FPublicKey = null;
			}

      obj = FMainSecretKey;
      ValueUtilities.DisposeAndNull(ref obj);
      FMainSecretKey = (SBPGPKeys.TElPGPSecretKey) obj;
      obj = FMainPublicKey;
      ValueUtilities.DisposeAndNull(ref obj);
      FMainPublicKey = (SBPGPKeys.TElPGPPublicKey) obj;
		}

		/// <summary>
		/// Rejects any source that is not a NativePgpKey, clears this object, then rebuilds from
		/// the source's held keys through the AssignKey overloads, so the primary and main key
		/// objects here are new instances filled by Assign.
		/// </summary>
		public override void CopyFrom(CloneableItem source) {
      NativePgpKey self = this;
			if (!(source is NativePgpKey)) {
        ValueUtilities.ThrowInvalidObjectType();
			}

			self.ClearNativeReferences();

			// Every AssignKey overload clears all fields first, so when the source holds both
			// sides the secret-key step below replaces what this public-key step set.
			if ((source as NativePgpKey).NativePublicKey != null) {
				if ((source as NativePgpKey).NativePublicKey is SBPGPKeys.TElPGPPublicKey) {
					self.AssignKey((source as NativePgpKey).NativePublicKey as SBPGPKeys.TElPGPPublicKey);
				}
				else {
					// A held public object that is not a TElPGPPublicKey is treated as a subkey
					// and passed with the source's main public key, which may be null.
					self.AssignKey((source as NativePgpKey).NativePublicKey as SBPGPKeys.TElPGPPublicSubkey, (source as NativePgpKey).NativeMainPublicKey);
				}
			}

			if ((source as NativePgpKey).NativeSecretKey != null) {
				if ((source as NativePgpKey).NativeSecretKey is SBPGPKeys.TElPGPSecretKey) {
					self.AssignKey((source as NativePgpKey).NativeSecretKey as SBPGPKeys.TElPGPSecretKey);
				}
				else {
					self.AssignKey((source as NativePgpKey).NativeSecretKey as SBPGPKeys.TElPGPSecretSubkey, (source as NativePgpKey).NativeMainSecretKey);
				}
			}

			// Only ShortKeyIds and CheckSubkeysFirst are copied from the source's settings.
			shortKeyIds = (source as NativePgpKey).ShortKeyIds;
			checkSubkeysFirst = (source as NativePgpKey).CheckSubkeysFirst;
		}

		public override CloneableItem NewInstance() {
			CloneableItem result = new NativePgpKey();
			return result;
		}

		/// <summary>
		/// Keeps a new TElPGPSecretKey filled from Key; a null Key leaves the object empty.
		/// </summary>
		public void AssignKey(SBPGPKeys.TElPGPSecretKey Key) {
      NativePgpKey self = this;
			self.ClearNativeReferences();

			if (Key != null) {
				FSecretKey = new SBPGPKeys.TElPGPSecretKey();
				FSecretKey.Assign(Key);
			}
		}

		/// <summary>
		/// For example, a main key with three subkeys is copied, disabled and stripped of all
		/// three, then given only Key, and FSecretKey becomes the element at the index AddSubkey
		/// returned. Without a main key, a standalone copy of the subkey is kept and the main
		/// fields stay null.
		/// </summary>
		public void AssignKey(SBPGPKeys.TElPGPSecretSubkey Key, SBPGPKeys.TElPGPSecretKey MainKey) {
      NativePgpKey self = this;
			self.ClearNativeReferences();

			if (Key != null) {
				if (MainKey != null) {
					FMainSecretKey = new SBPGPKeys.TElPGPSecretKey();
					FMainSecretKey.Assign(MainKey);
					FMainSecretKey.Enabled = false;
					// Removing index 0 until the count reaches 0 empties the list whatever its
					// size.
					while (FMainSecretKey.SubkeyCount > 0) {
						FMainSecretKey.RemoveSubkey(0);
					}

					int Index = FMainSecretKey.AddSubkey(Key);
					FSecretKey = FMainSecretKey[Index];
				}
				else {
					FSecretKey = new SBPGPKeys.TElPGPSecretSubkey();
					FSecretKey.Assign(Key);
				}
			}
		}

		/// <summary>
		/// A public key that carries a secret key is stored through the secret overload, so
		/// FPublicKey stays null and the object reports itself as secret.
		/// </summary>
		public void AssignKey(SBPGPKeys.TElPGPPublicKey Key) {
      NativePgpKey self = this;
			self.ClearNativeReferences();

			if (Key != null) {
				if (Key.SecretKey == null) {
					FPublicKey = new SBPGPKeys.TElPGPPublicKey();
					FPublicKey.Assign(Key);
				}
				else {
					self.AssignKey(Key.SecretKey);
				}
			}
		}

		/// <summary>
		/// The secret path runs only when both the subkey and MainKey carry secret keys. Otherwise
		/// the public subkey goes into a stripped, disabled copy of MainKey, as in the secret
		/// overload. With no main key, a subkey that carries a secret key is passed on with a null
		/// main key.
		/// </summary>
		public void AssignKey(SBPGPKeys.TElPGPPublicSubkey Key, SBPGPKeys.TElPGPPublicKey MainKey) {
      NativePgpKey self = this;
			self.ClearNativeReferences();

			if (Key != null) {
				if (MainKey != null) {
					if ((Key.SecretKey != null) && (MainKey.SecretKey != null)) {
						self.AssignKey(Key.SecretKey, MainKey.SecretKey);
					}
					else {
						FMainPublicKey = new SBPGPKeys.TElPGPPublicKey();
						FMainPublicKey.Assign(MainKey);
						FMainPublicKey.Enabled = false;
						while (FMainPublicKey.SubkeyCount > 0) {
							FMainPublicKey.RemoveSubkey(0);
						}

						int Index = FMainPublicKey.AddSubkey(Key);
						FPublicKey = FMainPublicKey[Index];
					}
				}
				else {
					if (Key.SecretKey == null) {
						FPublicKey = new SBPGPKeys.TElPGPPublicSubkey();
						FPublicKey.Assign(Key);
					}
					else {
						self.AssignKey(Key.SecretKey, null);
					}
				}
			}
		}

		/// <summary>
		/// Prefers the secret key; the default ShortKeyIds of false asks for the long form, and
		/// with no key the result is an empty string.
		/// </summary>
		public string KeyIdString() {
			string result;
			if (FSecretKey != null) {
				result = SBPGPUtils.__Global.KeyID2Str(FSecretKey.KeyID(), !shortKeyIds);
			}
			else if (FPublicKey != null) {
				result = SBPGPUtils.__Global.KeyID2Str(FPublicKey.KeyID(), !shortKeyIds);
			}
			else {
				result = "";
			}

			return result;
		}

		/// <summary>
		/// Uses the same lookup as KeyIdString but always asks for the long form, whatever
		/// ShortKeyIds says.
		/// </summary>
		public string KeyIdStringLong() {
			string result;
			if (FSecretKey != null) {
				result = SBPGPUtils.__Global.KeyID2Str(FSecretKey.KeyID(), true);
			}
			else if (FPublicKey != null) {
				result = SBPGPUtils.__Global.KeyID2Str(FPublicKey.KeyID(), true);
			}
			else {
				result = "";
			}

			return result;
		}

		/// <summary>
		/// Returns the fingerprint of the secret key if present, else of the public key, else an
		/// empty string.
		/// </summary>
		public string KeyFingerprintString() {
			string result;
			if (FSecretKey != null) {
				result = SBPGPUtils.__Global.KeyFP2Str(FSecretKey.KeyFP());
			}
			else if (FPublicKey != null) {
				result = SBPGPUtils.__Global.KeyFP2Str(FPublicKey.KeyFP());
			}
			else {
				result = "";
			}

			return result;
		}

		/// <summary>
		/// Returns the name of the first user ID, looking in turn at the main secret copy, the main
		/// public copy, and then the held key itself only if it is a TElPGPSecretKey or
		/// TElPGPPublicKey; a user ID count of zero moves on to the next source.
		/// </summary>
		public string UserName() {
			string result;
			if ((FMainSecretKey != null) && (FMainSecretKey.PublicKey.UserIDCount > 0)) {
				result = FMainSecretKey.PublicKey.get_UserIDs(0).Name;
			}
			else if ((FMainPublicKey != null) && (FMainPublicKey.UserIDCount > 0)) {
				result = FMainPublicKey.get_UserIDs(0).Name;
			}
			else if ((FSecretKey is SBPGPKeys.TElPGPSecretKey) && ((FSecretKey as SBPGPKeys.TElPGPSecretKey).PublicKey.UserIDCount > 0)) {
				result = (FSecretKey as SBPGPKeys.TElPGPSecretKey).PublicKey.get_UserIDs(0).Name;
			}
			else if ((FPublicKey is SBPGPKeys.TElPGPPublicKey) && ((FPublicKey as SBPGPKeys.TElPGPPublicKey).UserIDCount > 0)) {
				result = (FPublicKey as SBPGPKeys.TElPGPPublicKey).get_UserIDs(0).Name;
			}
			else {
				result = "";
			}

			return result;
		}

		/// <summary>
		/// For a subkey assigned with its main key, this is the main key's ID in the ShortKeyIds
		/// form; otherwise it falls back to KeyIdString, the held key's own ID.
		/// </summary>
		public string PrimaryKeyIdString() {
      NativePgpKey self = this;
			string result;
			if (FMainSecretKey != null) {
				result = SBPGPUtils.__Global.KeyID2Str(FMainSecretKey.KeyID(), !shortKeyIds);
			}
			else if (FMainPublicKey != null) {
				result = SBPGPUtils.__Global.KeyID2Str(FMainPublicKey.KeyID(), !shortKeyIds);
			}
			else {
				result = self.KeyIdString();
			}

			return result;
		}

		/// <summary>
		/// Returns the secret key's version before the public key's, and 0 when nothing is held.
		/// </summary>
		public int KeyVersion() {
			int result;
			if (FSecretKey != null) {
				result = FSecretKey.Version;
			}
			else if (FPublicKey != null) {
				result = FPublicKey.Version;
			}
			else {
				result = 0;
			}

			return result;
		}

		/// <summary>
		/// Formats the held key's creation time. ValidToString needs this to be non-empty and
		/// parses it back to add the lifetime.
		/// </summary>
		public string CreationTimestamp() {
			string result;
			if (FSecretKey != null) {
				result = ValueUtilities.FormatDateTime(FSecretKey.Timestamp);
			}
			else if (FPublicKey != null) {
				result = ValueUtilities.FormatDateTime(FPublicKey.Timestamp);
			}
			else {
				result = "";
			}

			return result;
		}

		public int ExpirationValue() {
			int result;
			if (FSecretKey != null) {
				result = FSecretKey.Expires;
			}
			else if (FPublicKey != null) {
				result = FPublicKey.Expires;
			}
			else {
				result = 0;
			}

			return result;
		}

		/// <summary>
		/// Works out expiry as creation time plus a lifetime. For version 4 and later, the lifetime
		/// in seconds is the largest KeyExpirationTime among the signatures on every user ID of a
		/// primary key, or on a subkey. For example, signatures with 0 and 86400 give one day after
		/// creation. With no positive value, a positive ExtraLifetimeSeconds is used instead, and
		/// older versions add ExpirationValue as days. Every other case, including no key, gives an
		/// empty string.
		/// </summary>
		public string ValidToString() {
      NativePgpKey self = this;
			string result;
			if (!ValueUtilities.IsNullOrEmptyString(self.CreationTimestamp())) {
				if (self.KeyVersion() >= 4) {
					int i;
					int Expiration = 0;
					SBPGPKeys.TElPGPPublicKey key = null;
					SBPGPKeys.TElPGPPublicSubkey subkey = null;
					// Signatures are read from the public part of a held secret key or secret
					// subkey.
					if (FSecretKey != null) {
						if (FSecretKey is SBPGPKeys.TElPGPSecretKey) {
							key = (FSecretKey as SBPGPKeys.TElPGPSecretKey).PublicKey;
						}
						else {
							subkey = (FSecretKey as SBPGPKeys.TElPGPSecretSubkey).PublicKey;
						}
					}
					else if (FPublicKey != null) {
						if (FPublicKey is SBPGPKeys.TElPGPPublicKey) {
							key = FPublicKey as SBPGPKeys.TElPGPPublicKey;
						}
						else {
							subkey = FPublicKey as SBPGPKeys.TElPGPPublicSubkey;
						}
					}

					if (key != null) {
						int l = key.UserIDCount - 1;
						// The guard before each do-while skips the loop when the count is 0, since
						// l is then -1.
						i = 0; if (i <= l) do {
							SBPGPKeys.TElPGPUserID userID = key.get_UserIDs(i);
							int l2 = userID.SignatureCount - 1;
							int j = 0; if (j <= l2) do {
								if (userID[j].KeyExpirationTime > Expiration) {
									Expiration = userID[j].KeyExpirationTime;
								}
								j++; } while (j != l2 + 1);
							i++; } while (i != l + 1);
					}

					if (subkey != null) {
						int l = subkey.SignatureCount - 1;
						i = 0; if (i <= l) do {
							if (subkey[i].KeyExpirationTime > Expiration) {
								Expiration = subkey[i].KeyExpirationTime;
							}
							i++; } while (i != l + 1);
					}

					// Expiration is in seconds here, while the pre-version-4 branch below adds
					// days.
					if (Expiration > 0) {
						result = ValueUtilities.FormatDateTime(SBDateUtils.__Global.DateTimeAddSeconds(ValueUtilities.ParseDateTime(self.CreationTimestamp()), Expiration));
					}
					else if (extraLifetimeSeconds > 0) {
						result = ValueUtilities.FormatDateTime(SBDateUtils.__Global.DateTimeAddSeconds(ValueUtilities.ParseDateTime(self.CreationTimestamp()), extraLifetimeSeconds));
					}
					else {
						result = "";
					}
				}
				else if (self.ExpirationValue() > 0) {
					result = ValueUtilities.FormatDateTime(SBDateUtils.__Global.DateTimeAddDays(ValueUtilities.ParseDateTime(self.CreationTimestamp()), self.ExpirationValue()));
				}
				else {
					result = "";
				}
			}
			else {
				result = "";
			}

			return result;
		}

		/// <summary>
		/// Algorithm, bit size, curve and QBits all come from the secret key when present, else
		/// from the public key; names go through PgpAlgorithmMapper, and an empty object gives an
		/// empty string or 0.
		/// </summary>
		public string PublicKeyAlgorithmName() {
			string result;
			if (FSecretKey != null) {
				result = PgpAlgorithmMapper.GetPublicKeyAlgorithmName(FSecretKey.PublicKeyAlgorithm);
			}
			else if (FPublicKey != null) {
				result = PgpAlgorithmMapper.GetPublicKeyAlgorithmName(FPublicKey.PublicKeyAlgorithm);
			}
			else {
				result = "";
			}

			return result;
		}

		public int BitsInKeyValue() {
			int result;
			if (FSecretKey != null) {
				result = FSecretKey.BitsInKey;
			}
			else if (FPublicKey != null) {
				result = FPublicKey.BitsInKey;
			}
			else {
				result = 0;
			}

			return result;
		}

		public string CurveName() {
			string result;
			if (FSecretKey != null) {
				result = PgpAlgorithmMapper.GetCurveName(FSecretKey.Curve);
			}
			else if (FPublicKey != null) {
				result = PgpAlgorithmMapper.GetCurveName(FPublicKey.Curve);
			}
			else {
				result = "";
			}

			return result;
		}

		public int QBitsValue() {
			int result;
			if (FSecretKey != null) {
				result = FSecretKey.QBits;
			}
			else if (FPublicKey != null) {
				result = FPublicKey.QBits;
			}
			else {
				result = 0;
			}

			return result;
		}

		/// <summary>
		/// True whenever any key is held, so a secret key also counts as public; IsSecretKey is
		/// true only when a secret key is held.
		/// </summary>
		public bool IsPublicKey() {
			bool result;
			if ((FPublicKey != null)
				|| (FSecretKey != null)) {
				result = true;
			}
			else {
				result = false;
			}

			return result;
		}

		public bool IsSecretKey() {
			bool result;
			if (FSecretKey != null) {
				result = true;
			}
			else {
				result = false;
			}

			return result;
		}

		/// <summary>
		/// True when the held object is a subkey type, whether it came with a main key or stands
		/// alone.
		/// </summary>
		public bool IsSubkeyKey() {
			bool result = FSecretKey is SBPGPKeys.TElPGPSecretSubkey
				|| FPublicKey is SBPGPKeys.TElPGPPublicSubkey;
			return result;
		}

		/// <summary>
		/// By default the secret key is asked first with IsSigningKey(true); with CheckSubkeysFirst
		/// set, the public key is asked first with IsSigningKey(false, true). No key gives false.
		/// </summary>
		public bool CanSignKey() {
      NativePgpKey self = this;
			bool result;
			if (!self.CheckSubkeysFirst) {
				if (FSecretKey != null) {
					result = FSecretKey.IsSigningKey(true);
				}
				else if (FPublicKey != null) {
					result = FPublicKey.IsSigningKey(true);
				}
				else {
					result = false;
				}
			}
			else if (FPublicKey != null) {
				result = FPublicKey.IsSigningKey(false, true);
			}
			else if (FSecretKey != null) {
				result = FSecretKey.IsSigningKey(false, true);
			}
			else {
				result = false;
			}

			return result;
		}

		/// <summary>
		/// Uses the same ordering and argument choice as CanSignKey, with IsEncryptingKey.
		/// </summary>
		public bool CanEncryptKey() {
      NativePgpKey self = this;
			bool result;
			if (!self.CheckSubkeysFirst) {
				if (FSecretKey != null) {
					result = FSecretKey.IsEncryptingKey(true);
				}
				else if (FPublicKey != null) {
					result = FPublicKey.IsEncryptingKey(true);
				}
				else {
					result = false;
				}
			}
			else if (FPublicKey != null) {
				result = FPublicKey.IsEncryptingKey(false, true);
			}
			else if (FSecretKey != null) {
				result = FSecretKey.IsEncryptingKey(false, true);
			}
			else {
				result = false;
			}

			return result;
		}

		/// <summary>
		/// Reads Enabled from the held key or subkey object, not from the main copy that AssignKey
		/// disabled.
		/// </summary>
		public bool IsEnabled() {
			bool result;
			if (FSecretKey != null) {
				result = FSecretKey.Enabled;
			}
			else if (FPublicKey != null) {
				result = FPublicKey.Enabled;
			}
			else {
				result = false;
			}

			return result;
		}

		/// <summary>
		/// Does nothing when no key is held.
		/// </summary>
		public void SetEnabled(bool value) {
			if (FSecretKey != null) {
				FSecretKey.Enabled = value;
			}
			else if (FPublicKey != null) {
				FPublicKey.Enabled = value;
			}
		}

		/// <summary>
		/// Only a secret key reports a symmetric algorithm; public-only or empty objects give an
		/// empty string.
		/// </summary>
		public string EncryptionAlgorithmName() {
			string result;
			if (FSecretKey != null) {
				result = PgpAlgorithmMapper.GetSymmetricAlgorithmName(FSecretKey.EncryptionAlgorithm);
			}
			else {
				result = "";
			}

			return result;
		}

		/// <summary>
		/// Without a secret key, the mapped value of ptNone is returned.
		/// </summary>
		public int ProtectionValue() {
			int result;
			if (FSecretKey != null) {
				result = PgpAlgorithmMapper.GetProtectionType(FSecretKey.Protection);
			}
			else {
				result = PgpAlgorithmMapper.GetProtectionType(SBPGPConstants.TSBPGPProtectionType.ptNone);
			}

			return result;
		}

		/// <summary>
		/// Returns an empty string without a secret key; SetPassphrase likewise does nothing then.
		/// </summary>
		public string GetPassphrase() {
			string result;
			if (FSecretKey != null) {
				result = FSecretKey.Passphrase;
			}
			else {
				result = "";
			}

			return result;
		}

		public void SetPassphrase(string value) {
			if (FSecretKey != null) {
				FSecretKey.Passphrase = value;
			}
		}

		/// <summary>
		/// Returns false both when no secret key is held and when PassphraseValid returns false for
		/// the current passphrase.
		/// </summary>
		public bool IsPassphraseValid() {
			bool result;
			if (FSecretKey != null) {
				result = FSecretKey.PassphraseValid();
			}
			else {
				result = false;
			}

			return result;
		}

		/// <summary>
		/// Starts empty, so every query returns its empty value until a key is assigned.
		/// </summary>
		public NativePgpKey() : base() {
			FSecretKey = null;
			FPublicKey = null;
			FMainSecretKey = null;
			FMainPublicKey = null;
			shortKeyIds = false;
			extraLifetimeSeconds = 0;
			checkSubkeysFirst = false;
		}

		/// <summary>
		/// Loads the key through a temporary KeyManager and copies manager.Key into this object;
		/// the finally block disposes the manager even when the import throws.
		/// </summary>
		[MethodInfoAttribute("", true)]
		public NativePgpKey(string fileName) : this() {
			KeyManager manager = new KeyManager(null, null);
			try {
				manager.ImportFromFile(fileName);
				CopyFrom(manager.Key);
			}
			finally {
        object obj = manager;
        ValueUtilities.DisposeAndNull(ref obj);
        manager = (KeyManager) obj;
			}
		}

		/// <summary>
		/// Releases the held key objects before the base disposal runs.
		/// </summary>
		public override void DisposeManaged() {
      NativePgpKey self = this;
			self.ClearNativeReferences();
			base.DisposeManaged();
		}

		/// <summary>
		/// This property and those below only forward to the matching methods above.
		/// </summary>
		public string KeyId {
			get {
        NativePgpKey self = this;
				return self.KeyIdString();
			}
		}

		public string Fingerprint {
			get {
        NativePgpKey self = this;
				return self.KeyFingerprintString();
			}
		}

		public string LongKeyId {
			get {
        NativePgpKey self = this;
				return self.KeyIdStringLong();
			}
		}

		public string UserNameProperty {
			get {
        NativePgpKey self = this;
				return self.UserName();
			}
		}

		public string PrimaryKeyId {
			get {
        NativePgpKey self = this;
				return self.PrimaryKeyIdString();
			}
		}

		public int Version {
			get {
        NativePgpKey self = this;
				return self.KeyVersion();
			}
		}

		public string Timestamp {
			get {
        NativePgpKey self = this;
				return self.CreationTimestamp();
			}
		}

		public string ValidTo {
			get {
        NativePgpKey self = this;
				return self.ValidToString();
			}
		}

		public string PublicKeyAlgorithm {
			get {
        NativePgpKey self = this;
				return self.PublicKeyAlgorithmName();
			}
		}

		public int BitsInKey {
			get {
        NativePgpKey self = this;
				return self.BitsInKeyValue();
			}
		}

		public string Curve {
			get {
        NativePgpKey self = this;
				return self.CurveName();
			}
		}

		public int QBits {
			get {
        NativePgpKey self = this;
				return self.QBitsValue();
			}
		}

		public bool IsPublic {
			get {
        NativePgpKey self = this;
				return self.IsPublicKey();
			}
		}

		public bool IsSecret {
			get {
        NativePgpKey self = this;
				return self.IsSecretKey();
			}
		}

		public bool IsSubkey {
			get {
        NativePgpKey self = this;
				return self.IsSubkeyKey();
			}
		}

		public bool CanSign {
			get {
        NativePgpKey self = this;
				return self.CanSignKey();
			}
		}

		public bool CanEncrypt {
			get {
        NativePgpKey self = this;
				return self.CanEncryptKey();
			}
		}

		public bool Enabled {
			get {
        NativePgpKey self = this;
				return self.IsEnabled();
			}
			set {
        NativePgpKey self = this;
				self.SetEnabled(value);
			}
		}

		public string EncryptionAlgorithm {
			get {
        NativePgpKey self = this;
				return self.EncryptionAlgorithmName();
			}
		}

		[LabelAttribute("PGPProtectionType")]
		public int Protection {
			get {
        NativePgpKey self = this;
				return self.ProtectionValue();
			}
		}

		public string Passphrase {
			get {
        NativePgpKey self = this;
				return self.GetPassphrase();
			}
			set {
        NativePgpKey self = this;
				self.SetPassphrase(value);
			}
		}

		public bool PassphraseValid {
			get {
        NativePgpKey self = this;
				return self.IsPassphraseValid();
			}
		}

		/// <summary>
		///   Returns underlying key of a secret (sub)key.
		/// </summary>
		[PropertyInfoAttribute(false)]
		public SBPGPKeys.TElPGPCustomSecretKey NativeSecretKey {
			// Returns the held reference itself, so changes made through it act on this object's
			// key.
			get {
				return FSecretKey;
			}
		}

		/// <summary>
		///   Returns underlying key of a public (sub)key.
		/// </summary>
		public SBPGPKeys.TElPGPCustomPublicKey NativePublicKey {
			get {
				return FPublicKey;
			}
		}

		/// <summary>
		///   Returns secret key of the underlying subkey.
		/// </summary>
		public SBPGPKeys.TElPGPSecretKey NativeMainSecretKey {
			get {
				return FMainSecretKey;
			}
		}

		/// <summary>
		///   Returns public key of the underlying subkey.
		/// </summary>
		public SBPGPKeys.TElPGPPublicKey NativeMainPublicKey {
			get {
				return FMainPublicKey;
			}
		}

		public bool ShortKeyIds {
			get {
				return shortKeyIds;
			}
			set {
				shortKeyIds = value;
			}
		}

		public int ExtraLifetimeSeconds {
			get {
				return extraLifetimeSeconds;
			}
			set {
				extraLifetimeSeconds = value;
			}
		}

		public bool CheckSubkeysFirst {
			get {
				return checkSubkeysFirst;
			}
			set {
				checkSubkeysFirst = value;
			}
		}
	}
}
