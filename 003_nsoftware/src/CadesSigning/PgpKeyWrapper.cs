/*
 * Wraps one OpenPGP key, public or secret, main key or subkey, as a settings item. AssignKey
 * stores its own key object, runs ValidKey on the public part to fill ValidityLevel and
 * HasRevocation, and caches the algorithms, sizes, timestamp and first user name in plain fields.
 * For a subkey it also keeps a copy of the parent key trimmed to that single subkey, in
 * FMainSecretKey or FMainPublicKey. Every AssignKey starts with ResetState, so a wrapper holds one
 * key at a time; with no key, the cached fields act as free settings that CopyFrom copies across.
 * Most key-backed getters read the secret part first, then the public part, then a field.
 */
namespace CadesSigning
{
	[ElementInfo("PGPKey", 513, "")]
	public class PgpKeyWrapper : SettingsItem
	{
		/// <summary>
		/// Result of the last ValidKey run: 4 with no key or no certifying or binding signature, 2
		/// when such signatures exist but none verified, 1 when one verified, 0 when a verified one
		/// is also StrictlyValid, 3 when verification threw.
		/// </summary>
		protected internal int ValidityLevel;
		
		/// <summary>
		/// True once a revocation signature on the key passed RevocationVerify; each ValidKey call
		/// sets it back to false first.
		/// </summary>
		protected internal bool HasRevocation;

		/// <summary>
		/// The wrapper's own secret key object: either a standalone TElPGPSecretKey or a subkey
		/// element inside FMainSecretKey.
		/// </summary>
		protected internal SBPGPKeys.TElPGPCustomSecretKey FSecretKey;

		/// <summary>
		/// The wrapper's own public key object: either a standalone TElPGPPublicKey or a subkey
		/// element inside FMainPublicKey.
		/// </summary>
		protected internal SBPGPKeys.TElPGPCustomPublicKey FPublicKey;

		/// <summary>
		/// Set only by the subkey AssignKey overload: a copy of the parent key whose subkey list
		/// holds just the wrapped subkey.
		/// </summary>
		protected internal SBPGPKeys.TElPGPSecretKey FMainSecretKey;

		protected internal SBPGPKeys.TElPGPPublicKey FMainPublicKey;

		/// <summary>
		/// Name of the first user ID of the key, or of its parent for subkeys, or whatever
		/// SetUserName stored.
		/// </summary>
		protected internal string UserName2;

		/// <summary>
		/// Expiry in days, added to the timestamp by GetExpiryDate; 0 there means no computed
		/// expiry.
		/// </summary>
		protected internal int ExpiryDays;

		protected internal int KeyBits;

		protected internal string PublicKeyAlgorithmName;

		protected internal string KeyHashAlgorithmName;

		protected internal int QBits;

		/// <summary>
		/// Curve kept as an id; CurveName converts it to and from text through AlgorithmNames.
		/// </summary>
		protected internal int CurveId;

		/// <summary>
		/// Key timestamp as text produced by ErrorUtils._KrA; GetExpiryDate reads it back through
		/// ErrorUtils._emA.
		/// </summary>
		protected internal string TimestampText;

		protected internal bool UseOldPackets;

		protected internal string HashAlgorithmName;

		protected internal string EncryptionAlgorithmName;

		protected internal int ProtectionType2;

		/// <summary>
		/// Passphrase used only while no secret part exists to hold one; GetPassphrase and
		/// SetPassphrase fall back to it.
		/// </summary>
		protected internal string FallbackPassphrase;

		/// <summary>
		/// True only for the duration of CopyFrom; changes what AssignKey puts into the Tag of the
		/// new key object.
		/// </summary>
		protected internal bool IsCopying;

		/// <summary>
		/// Grades the first user ID of a main public key by its self-certifications and notes any
		/// verified revocation among that user ID's signatures; other user IDs are not examined.
		/// </summary>
		protected internal void ValidKey(SBPGPKeys.TElPGPPublicKey Key)
		{
			ValidityLevel = 4;
			HasRevocation = false;
			if (Key.UserIDCount > 0)
			{
				bool hasCertification = false;
				int end = Key.get_UserIDs(0).SignatureCount - 1;
				int index = 0;
				if (index <= end)
				{
					// The loop walks indexes 0 to SignatureCount-1: with 3 signatures end is 2,
					// becomes 3 here, and the loop stops after index 2; with 0 signatures end is
					// -1 and the loop is skipped.
					end++;
					while (true)
					{
						if (Key.get_UserIDs(0)[index].IsUserCertification())
						{
							hasCertification = true;
							try
							{
								// Once the level reaches 0 it stays there, so later certifications
								// cannot lower it to 1; a Verify that returns false leaves the
								// level unchanged.
								if (Key.Verify(Key, Key.get_UserIDs(0), Key.get_UserIDs(0)[index]) && ValidityLevel != 0)
								{
									ValidityLevel = 1;
									if (Key.get_UserIDs(0)[index].StrictlyValid)
									{
										ValidityLevel = 0;
									}
								}
							}
							catch (System.Exception)
							{
								// Any exception from Verify ends the scan at level 3, overriding
								// earlier results and skipping the remaining signatures,
								// revocations included.
								ValidityLevel = 3;
								break;
							}
						}
						else if (Key.get_UserIDs(0)[index].IsUserRevocation() && !HasRevocation)
						{
							// Revocations are verified one by one only while no earlier one has
							// succeeded; after the first success the flag stays true.
							HasRevocation = Key.RevocationVerify(Key, Key.get_UserIDs(0)[index]);
						}
						int next = index + 1;
						index = next;
						if (next != end)
						{
							continue;
						}
						break;
					}
				}
				// Certifications existed but none verified and none threw, so the level becomes 2
				// instead of staying 4.
				if (hasCertification && ValidityLevel == 4)
				{
					ValidityLevel = 2;
				}
			}
		}

		/// <summary>
		/// Same grading for a subkey, using its binding signatures verified by the parent key
		/// (Supkey); a subkey with no parent keeps level 4 and no revocation.
		/// </summary>
		protected internal void ValidKey(SBPGPKeys.TElPGPPublicSubkey Key)
		{
			ValidityLevel = 4;
			HasRevocation = false;
			if (Key.Supkey != null)
			{
				bool hasBinding = false;
				int end = Key.SignatureCount - 1;
				int index = 0;
				if (index <= end)
				{
					end++;
					while (true)
					{
						if (Key[index].IsSubkeyBinding())
						{
							hasBinding = true;
							try
							{
								if (Key.Supkey.Verify(Key, Key[index]) && ValidityLevel != 0)
								{
									ValidityLevel = 1;
									if (Key[index].StrictlyValid)
									{
										ValidityLevel = 0;
									}
								}
							}
							catch (System.Exception)
							{
								ValidityLevel = 3;
								break;
							}
						}
						else if (((!Key[index].IsKeyRevocation()) ? Key[index].IsSubkeyRevocation() : true) && !HasRevocation)
						{
							HasRevocation = Key.RevocationVerify(Key, Key[index]);
						}
						int next = index + 1;
						index = next;
						if (next != end)
						{
							continue;
						}
						break;
					}
				}
				if (hasBinding && ValidityLevel == 4)
				{
					ValidityLevel = 2;
				}
			}
		}

		/// <summary>
		/// Drops the key objects and restores every cached field to the same defaults the
		/// parameterless constructor sets.
		/// </summary>
		protected internal void ResetState()
		{
			// For a main key, the standalone key objects go through ErrorUtils._0RA by reference
			// and the results are stored back; for a subkey they point into the main key copy, so
			// they are only nulled and the main copies are handled below.
			if (!(FSecretKey is SBPGPKeys.TElPGPSecretSubkey) && !(FPublicKey is SBPGPKeys.TElPGPPublicSubkey))
			{
				object value = FSecretKey;
				ErrorUtils._0RA(ref value);
				FSecretKey = (SBPGPKeys.TElPGPCustomSecretKey)value;
				value = FPublicKey;
				ErrorUtils._0RA(ref value);
				FPublicKey = (SBPGPKeys.TElPGPCustomPublicKey)value;
			}
			else
			{
				FSecretKey = null;
				FPublicKey = null;
			}
			object mainValue = FMainSecretKey;
			ErrorUtils._0RA(ref mainValue);
			FMainSecretKey = (SBPGPKeys.TElPGPSecretKey)mainValue;
			mainValue = FMainPublicKey;
			ErrorUtils._0RA(ref mainValue);
			FMainPublicKey = (SBPGPKeys.TElPGPPublicKey)mainValue;
			// These defaults match the constructor; change both together.
			ValidityLevel = 4;
			HasRevocation = false;
			UserName2 = "";
			ExpiryDays = 0;
			QBits = 0;
			KeyBits = 2048;
			PublicKeyAlgorithmName = AlgorithmNames._CDA(1);
			KeyHashAlgorithmName = AlgorithmNames._QSb(8);
			CurveId = 0;
			TimestampText = "";
			UseOldPackets = false;
			HashAlgorithmName = AlgorithmNames._QSb(8);
			EncryptionAlgorithmName = AlgorithmNames._I7b(3);
			ProtectionType2 = 0;
			FallbackPassphrase = "";
		}

		/// <summary>
		/// Copies another PgpKeyWrapper. When the source holds a key, the key is reassigned and
		/// every cached setting is recomputed from it; only a keyless source has its settings
		/// fields copied one by one.
		/// </summary>
		public override void CopyFrom(SettingsItem source)
		{
			// Sources that are not PgpKeyWrapper go to ErrorUtils._OIc before any cast.
			if (!(source is PgpKeyWrapper))
			{
				ErrorUtils._OIc();
			}
			// IsCopying is cleared in finally so an exception inside AssignKey cannot leave later
			// AssignKey calls in copy mode.
			IsCopying = true;
			try
			{
				if (((PgpKeyWrapper)source).NativeSecretKey != null)
				{
					if (((PgpKeyWrapper)source).NativeSecretKey is SBPGPKeys.TElPGPSecretKey)
					{
						AssignKey(((PgpKeyWrapper)source).NativeSecretKey as SBPGPKeys.TElPGPSecretKey);
					}
					else
					{
						// A secret key that is not a TElPGPSecretKey is handled as a subkey and
						// reassigned together with the source's trimmed parent copy.
						AssignKey(((PgpKeyWrapper)source).NativeSecretKey as SBPGPKeys.TElPGPSecretSubkey, ((PgpKeyWrapper)source).NativeMainSecretKey);
					}
				}
				if (((PgpKeyWrapper)source).NativePublicKey != null)
				{
					if (((PgpKeyWrapper)source).NativePublicKey is SBPGPKeys.TElPGPPublicKey)
					{
						AssignKey(((PgpKeyWrapper)source).NativePublicKey as SBPGPKeys.TElPGPPublicKey);
					}
					else
					{
						AssignKey(((PgpKeyWrapper)source).NativePublicKey as SBPGPKeys.TElPGPPublicSubkey, ((PgpKeyWrapper)source).NativeMainPublicKey);
					}
				}
				if (((PgpKeyWrapper)source).NativeSecretKey == null && ((PgpKeyWrapper)source).NativePublicKey == null)
				{
					UserName2 = ((PgpKeyWrapper)source).UserName2;
					ExpiryDays = ((PgpKeyWrapper)source).ExpiryDays;
					KeyBits = ((PgpKeyWrapper)source).KeyBits;
					PublicKeyAlgorithmName = ((PgpKeyWrapper)source).PublicKeyAlgorithmName;
					KeyHashAlgorithmName = ((PgpKeyWrapper)source).KeyHashAlgorithmName;
					QBits = ((PgpKeyWrapper)source).QBits;
					CurveId = ((PgpKeyWrapper)source).CurveId;
					TimestampText = ((PgpKeyWrapper)source).TimestampText;
					UseOldPackets = ((PgpKeyWrapper)source).UseOldPackets;
					HashAlgorithmName = ((PgpKeyWrapper)source).HashAlgorithmName;
					EncryptionAlgorithmName = ((PgpKeyWrapper)source).EncryptionAlgorithmName;
					ProtectionType2 = ((PgpKeyWrapper)source).ProtectionType2;
					FallbackPassphrase = ((PgpKeyWrapper)source).FallbackPassphrase;
				}
			}
			finally
			{
				IsCopying = false;
			}
		}

		/// <summary>
		/// Returns a fresh wrapper holding no key and default settings.
		/// </summary>
		public override SettingsItem CreateEmpty()
		{
			return new PgpKeyWrapper();
		}

		/// <summary>
		/// Wraps a main secret key. ResetState runs first, so a null Key leaves the wrapper empty
		/// with defaults.
		/// </summary>
		public void AssignKey(SBPGPKeys.TElPGPSecretKey Key)
		{
			ResetState();
			if (Key != null)
			{
				// A new TElPGPSecretKey is created and filled from Key through Assign; the wrapper
				// stores that object, not Key.
				FSecretKey = new SBPGPKeys.TElPGPSecretKey();
				FSecretKey.Assign(Key);
				// Outside CopyFrom, Tag points at the caller's key object. During CopyFrom, Key is
				// the source wrapper's object, whose Tag already holds the first assigned key, so
				// Tag keeps pointing at that first key across any number of copies.
				if (IsCopying)
				{
					FSecretKey.Tag = Key.Tag;
				}
				else
				{
					FSecretKey.Tag = Key;
				}
				if (((SBPGPKeys.TElPGPSecretKey)FSecretKey).PublicKey != null)
				{
					// Validity is graded on the public part attached to the stored object.
					ValidKey(((SBPGPKeys.TElPGPSecretKey)FSecretKey).PublicKey);
				}
				if (Key.PublicKey != null && Key.PublicKey.UserIDCount > 0)
				{
					UserName2 = Key.PublicKey.get_UserIDs(0).Name;
				}
				// The remaining settings are read from the key and turned into text through
				// AlgorithmNames and ErrorUtils._KrA.
				ExpiryDays = Key.Expires;
				QBits = Key.QBits;
				KeyBits = Key.BitsInKey;
				PublicKeyAlgorithmName = AlgorithmNames._CDA(Key.PublicKeyAlgorithm);
				KeyHashAlgorithmName = AlgorithmNames._QSb(Key.KeyHashAlgorithm);
				TimestampText = ErrorUtils._KrA(Key.Timestamp);
				CurveId = Key.Curve;
				UseOldPackets = Key.UseOldPackets;
				HashAlgorithmName = AlgorithmNames._QSb(Key.HashAlgorithm);
				EncryptionAlgorithmName = AlgorithmNames._I7b(Key.EncryptionAlgorithm);
				ProtectionType2 = AlgorithmNames.GetProtectionType(Key.Protection);
			}
		}

		/// <summary>
		/// Wraps a secret subkey together with its parent; if either is null the wrapper stays
		/// reset.
		/// </summary>
		public void AssignKey(SBPGPKeys.TElPGPSecretSubkey Key, SBPGPKeys.TElPGPSecretKey MainKey)
		{
			ResetState();
			if (Key != null && MainKey != null)
			{
				FMainSecretKey = new SBPGPKeys.TElPGPSecretKey();
				FMainSecretKey.Assign(MainKey);
				// The parent copy is stripped of all subkeys and then given just Key, so
				// FMainSecretKey holds exactly one subkey and FSecretKey is that element inside
				// it, not a standalone object.
				while (FMainSecretKey.SubkeyCount > 0)
				{
					FMainSecretKey.RemoveSubkey(0);
				}
				int index = FMainSecretKey.AddSubkey(Key);
				FSecretKey = FMainSecretKey[index];
				if (IsCopying)
				{
					FSecretKey.Tag = Key.Tag;
				}
				else
				{
					FSecretKey.Tag = Key;
				}
				if (((SBPGPKeys.TElPGPSecretSubkey)FSecretKey).PublicKey != null)
				{
					ValidKey(((SBPGPKeys.TElPGPSecretSubkey)FSecretKey).PublicKey);
				}
				// Subkey wrappers take the user name from the parent's first user ID, but every
				// other setting from the subkey.
				if (MainKey.PublicKey != null && MainKey.PublicKey.UserIDCount > 0)
				{
					UserName2 = MainKey.PublicKey.get_UserIDs(0).Name;
				}
				ExpiryDays = Key.Expires;
				QBits = Key.QBits;
				KeyBits = Key.BitsInKey;
				PublicKeyAlgorithmName = AlgorithmNames._CDA(Key.PublicKeyAlgorithm);
				KeyHashAlgorithmName = AlgorithmNames._QSb(Key.KeyHashAlgorithm);
				TimestampText = ErrorUtils._KrA(Key.Timestamp);
				CurveId = Key.Curve;
				UseOldPackets = Key.UseOldPackets;
				HashAlgorithmName = AlgorithmNames._QSb(Key.HashAlgorithm);
				EncryptionAlgorithmName = AlgorithmNames._I7b(Key.EncryptionAlgorithm);
				ProtectionType2 = AlgorithmNames.GetProtectionType(Key.Protection);
			}
		}

		/// <summary>
		/// Wraps a main public key; a null Key leaves the wrapper reset.
		/// </summary>
		public void AssignKey(SBPGPKeys.TElPGPPublicKey Key)
		{
			ResetState();
			if (Key != null)
			{
				FPublicKey = new SBPGPKeys.TElPGPPublicKey();
				FPublicKey.Assign(Key);
				if (IsCopying)
				{
					((SBPGPKeys.TElPGPPublicKey)FPublicKey).Tag = Key.Tag;
				}
				else
				{
					((SBPGPKeys.TElPGPPublicKey)FPublicKey).Tag = Key;
				}
				// ValidKey grades the stored object, not the caller's key.
				ValidKey((SBPGPKeys.TElPGPPublicKey)FPublicKey);
				if (Key.UserIDCount > 0)
				{
					UserName2 = Key.get_UserIDs(0).Name;
				}
				ExpiryDays = Key.Expires;
				QBits = Key.QBits;
				KeyBits = Key.BitsInKey;
				PublicKeyAlgorithmName = AlgorithmNames._CDA(Key.PublicKeyAlgorithm);
				KeyHashAlgorithmName = AlgorithmNames._QSb(Key.KeyHashAlgorithm);
				TimestampText = ErrorUtils._KrA(Key.Timestamp);
				CurveId = Key.Curve;
				UseOldPackets = Key.UseOldPackets;
				// Hash, encryption and protection settings come only from an attached secret key;
				// otherwise they keep the ResetState defaults.
				if (Key.SecretKey != null)
				{
					HashAlgorithmName = AlgorithmNames._QSb(Key.SecretKey.HashAlgorithm);
					EncryptionAlgorithmName = AlgorithmNames._I7b(Key.SecretKey.EncryptionAlgorithm);
					ProtectionType2 = AlgorithmNames.GetProtectionType(Key.SecretKey.Protection);
				}
			}
		}

		/// <summary>
		/// Public subkey counterpart of the secret subkey overload, with the same trimming of the
		/// parent copy to one subkey.
		/// </summary>
		public void AssignKey(SBPGPKeys.TElPGPPublicSubkey Key, SBPGPKeys.TElPGPPublicKey MainKey)
		{
			ResetState();
			if (Key != null && MainKey != null)
			{
				FMainPublicKey = new SBPGPKeys.TElPGPPublicKey();
				FMainPublicKey.Assign(MainKey);
				while (FMainPublicKey.SubkeyCount > 0)
				{
					FMainPublicKey.RemoveSubkey(0);
				}
				int index = FMainPublicKey.AddSubkey(Key);
				FPublicKey = FMainPublicKey[index];
				if (IsCopying)
				{
					((SBPGPKeys.TElPGPPublicSubkey)FPublicKey).Tag = Key.Tag;
				}
				else
				{
					((SBPGPKeys.TElPGPPublicSubkey)FPublicKey).Tag = Key;
				}
				ValidKey((SBPGPKeys.TElPGPPublicSubkey)FPublicKey);
				if (MainKey.UserIDCount > 0)
				{
					UserName2 = MainKey.get_UserIDs(0).Name;
				}
				ExpiryDays = Key.Expires;
				QBits = Key.QBits;
				KeyBits = Key.BitsInKey;
				PublicKeyAlgorithmName = AlgorithmNames._CDA(Key.PublicKeyAlgorithm);
				KeyHashAlgorithmName = AlgorithmNames._QSb(Key.KeyHashAlgorithm);
				TimestampText = ErrorUtils._KrA(Key.Timestamp);
				CurveId = Key.Curve;
				UseOldPackets = Key.UseOldPackets;
				if (Key.SecretKey != null)
				{
					HashAlgorithmName = AlgorithmNames._QSb(Key.SecretKey.HashAlgorithm);
					EncryptionAlgorithmName = AlgorithmNames._I7b(Key.SecretKey.EncryptionAlgorithm);
					ProtectionType2 = AlgorithmNames.GetProtectionType(Key.SecretKey.Protection);
				}
			}
		}

		/// <summary>
		/// Key ID text of the wrapped key, secret part preferred; empty when no key is held.
		/// </summary>
		public string GetKeyIdText()
		{
			string result;
			if (FSecretKey != null)
			{
				result = SBPGPUtils.__Global.KeyID2Str(FSecretKey.KeyID(), true);
			}
			else if (FPublicKey != null)
			{
				result = SBPGPUtils.__Global.KeyID2Str(FPublicKey.KeyID(), true);
			}
			else
			{
				result = "";
			}
			return result;
		}

		public string GetFingerprintText()
		{
			string result;
			if (FSecretKey != null)
			{
				result = SBPGPUtils.__Global.KeyFP2Str(FSecretKey.KeyFP());
			}
			else if (FPublicKey != null)
			{
				result = SBPGPUtils.__Global.KeyFP2Str(FPublicKey.KeyFP());
			}
			else
			{
				result = "";
			}
			return result;
		}

		/// <summary>
		/// Gives a value only for a main key with subkeys: the ID of its subkey at index 0;
		/// otherwise empty.
		/// </summary>
		public string GetSubkeyIdText()
		{
			string result;
			if (FSecretKey is SBPGPKeys.TElPGPSecretKey && ((SBPGPKeys.TElPGPSecretKey)FSecretKey).SubkeyCount > 0)
			{
				result = SBPGPUtils.__Global.KeyID2Str(((SBPGPKeys.TElPGPSecretKey)FSecretKey)[0].KeyID(), true);
			}
			else if (FPublicKey is SBPGPKeys.TElPGPPublicKey && ((SBPGPKeys.TElPGPPublicKey)FPublicKey).SubkeyCount > 0)
			{
				result = SBPGPUtils.__Global.KeyID2Str(((SBPGPKeys.TElPGPPublicKey)FPublicKey)[0].KeyID(), true);
			}
			else
			{
				result = "";
			}
			return result;
		}

		public string GetSubkeyFingerprintText()
		{
			string result;
			if (FSecretKey is SBPGPKeys.TElPGPSecretKey && ((SBPGPKeys.TElPGPSecretKey)FSecretKey).SubkeyCount > 0)
			{
				result = SBPGPUtils.__Global.KeyFP2Str(((SBPGPKeys.TElPGPSecretKey)FSecretKey)[0].KeyFP());
			}
			else if (FPublicKey is SBPGPKeys.TElPGPPublicKey && ((SBPGPKeys.TElPGPPublicKey)FPublicKey).SubkeyCount > 0)
			{
				result = SBPGPUtils.__Global.KeyFP2Str(((SBPGPKeys.TElPGPPublicKey)FPublicKey)[0].KeyFP());
			}
			else
			{
				result = "";
			}
			return result;
		}

		public string GetUserName()
		{
			return UserName2;
		}

		public void SetUserName(string Value)
		{
			UserName2 = Value;
		}

		/// <summary>
		/// For a subkey, returns its parent's key ID, or empty when the parent link is null; for a
		/// main key or no key, falls back to GetKeyIdText.
		/// </summary>
		public string GetParentKeyId()
		{
			string result = "";
			if (FSecretKey is SBPGPKeys.TElPGPSecretSubkey)
			{
				if (((SBPGPKeys.TElPGPSecretSubkey)FSecretKey).Supkey != null)
				{
					result = SBPGPUtils.__Global.KeyID2Str(((SBPGPKeys.TElPGPSecretSubkey)FSecretKey).Supkey.KeyID(), true);
				}
			}
			else if (FPublicKey is SBPGPKeys.TElPGPPublicSubkey)
			{
				if (((SBPGPKeys.TElPGPPublicSubkey)FPublicKey).Supkey != null)
				{
					result = SBPGPUtils.__Global.KeyID2Str(((SBPGPKeys.TElPGPPublicSubkey)FPublicKey).Supkey.KeyID(), true);
				}
			}
			else
			{
				result = GetKeyIdText();
			}
			return result;
		}

		/// <summary>
		/// A main secret key counts as having a public part through its attached PublicKey; a
		/// secret subkey alone does not.
		/// </summary>
		public bool HasPublicPart()
		{
			bool result;
			if (FPublicKey != null || (FSecretKey is SBPGPKeys.TElPGPSecretKey && ((SBPGPKeys.TElPGPSecretKey)FSecretKey).PublicKey != null))
			{
				result = true;
			}
			else
			{
				result = false;
			}
			return result;
		}

		/// <summary>
		/// A main public key counts as having a secret part through its attached SecretKey; a
		/// public subkey alone does not.
		/// </summary>
		public bool HasSecretPart()
		{
			bool result;
			if (FSecretKey != null || (FPublicKey is SBPGPKeys.TElPGPPublicKey && ((SBPGPKeys.TElPGPPublicKey)FPublicKey).SecretKey != null))
			{
				result = true;
			}
			else
			{
				result = false;
			}
			return result;
		}

		public bool IsSubkey()
		{
			return FSecretKey is SBPGPKeys.TElPGPSecretSubkey || FPublicKey is SBPGPKeys.TElPGPPublicSubkey;
		}

		/// <summary>
		/// Decided by the secret part when present, else the public part; false with no key.
		/// </summary>
		public bool IsSigningKey()
		{
			bool result;
			if (FSecretKey != null)
			{
				result = FSecretKey.IsSigningKey(true);
			}
			else if (FPublicKey != null)
			{
				result = FPublicKey.IsSigningKey(true);
			}
			else
			{
				result = false;
			}
			return result;
		}

		public bool IsEncryptingKey()
		{
			bool result;
			if (FSecretKey != null)
			{
				result = FSecretKey.IsEncryptingKey(true);
			}
			else if (FPublicKey != null)
			{
				result = FPublicKey.IsEncryptingKey(true);
			}
			else
			{
				result = false;
			}
			return result;
		}

		/// <summary>
		/// -1 signals that no key is held.
		/// </summary>
		public int GetVersion()
		{
			int result;
			if (FSecretKey != null)
			{
				result = FSecretKey.Version;
			}
			else if (FPublicKey != null)
			{
				result = FPublicKey.Version;
			}
			else
			{
				result = -1;
			}
			return result;
		}

		public int GetExpiry()
		{
			return ExpiryDays;
		}

		/// <summary>
		/// Setters for cached settings change only the field, never the wrapped key; the next
		/// AssignKey or ResetState overwrites them.
		/// </summary>
		public void SetExpiry(int Value)
		{
			ExpiryDays = Value;
		}

		public int GetKeyBits()
		{
			return KeyBits;
		}

		public void SetKeyBits(int Value)
		{
			KeyBits = Value;
		}

		public string GetPublicKeyAlgorithm()
		{
			return PublicKeyAlgorithmName;
		}

		public void SetPublicKeyAlgorithm(string Value)
		{
			PublicKeyAlgorithmName = Value;
		}

		public string GetKeyHashAlgorithm()
		{
			return KeyHashAlgorithmName;
		}

		public void SetKeyHashAlgorithm(string Value)
		{
			KeyHashAlgorithmName = Value;
		}

		public int GetQBits()
		{
			return QBits;
		}

		public void SetQBits(int Value)
		{
			QBits = Value;
		}

		/// <summary>
		/// The name is converted from CurveId on every read, and a set stores whatever id
		/// AlgorithmNames._syB returns for the text.
		/// </summary>
		public string GetCurveName()
		{
			return AlgorithmNames._g5c(CurveId);
		}

		public void SetCurveName(string Value)
		{
			CurveId = AlgorithmNames._syB(Value);
		}

		public string GetTimestamp()
		{
			return TimestampText;
		}

		public void SetTimestamp(string Value)
		{
			TimestampText = Value;
		}

		public bool GetUseOldPackets()
		{
			return UseOldPackets;
		}

		public void SetUseOldPackets(bool Value)
		{
			UseOldPackets = Value;
		}

		/// <summary>
		/// With no key, reads return false.
		/// </summary>
		public bool GetEnabled()
		{
			bool result;
			if (FSecretKey != null)
			{
				result = FSecretKey.Enabled;
			}
			else if (FPublicKey != null)
			{
				result = FPublicKey.Enabled;
			}
			else
			{
				result = false;
			}
			return result;
		}

		/// <summary>
		/// Writes go only to a key object, so with no key the value is dropped.
		/// </summary>
		public void SetEnabled(bool Value)
		{
			if (FSecretKey != null)
			{
				FSecretKey.Enabled = Value;
			}
			else if (FPublicKey != null)
			{
				FPublicKey.Enabled = Value;
			}
		}

		public int GetValidity()
		{
			return ValidityLevel;
		}

		/// <summary>
		/// Example: when ErrorUtils._bM(TimestampText) is false and ExpiryDays is 30, the result is
		/// that timestamp plus 30 days; with ExpiryDays 0 or less, or when _bM is true, it is 100
		/// years after the current UTC time.
		/// </summary>
		public string GetExpiryDate()
		{
			System.DateTime value;
			if (!ErrorUtils._bM(TimestampText) && ExpiryDays > 0)
			{
				value = SBDateUtils.__Global.DateTimeAddDays(ErrorUtils._emA(TimestampText), ExpiryDays);
			}
			else
			{
				value = SBDateUtils.__Global.DateTimeAddYears(SBDateUtils.__Global.DateTimeUtcNow(), 100);
			}
			return ErrorUtils._KrA(value);
		}

		public string GetHashAlgorithm()
		{
			return HashAlgorithmName;
		}

		public void SetHashAlgorithm(string Value)
		{
			HashAlgorithmName = Value;
		}

		public string GetEncryptionAlgorithm()
		{
			return EncryptionAlgorithmName;
		}

		public void SetEncryptionAlgorithm(string Value)
		{
			EncryptionAlgorithmName = Value;
		}

		public int GetProtectionType()
		{
			return ProtectionType2;
		}

		public void SetProtectionType(int Value)
		{
			ProtectionType2 = Value;
		}

		/// <summary>
		/// Looks for a secret part in order: the secret key, the secret attached to a main public
		/// key, then the secret attached to a public subkey; FallbackPassphrase is used only when
		/// none exists.
		/// </summary>
		public string GetPassphrase()
		{
			string result;
			if (FSecretKey != null)
			{
				result = FSecretKey.Passphrase;
			}
			else if (FPublicKey is SBPGPKeys.TElPGPPublicKey && ((SBPGPKeys.TElPGPPublicKey)FPublicKey).SecretKey != null)
			{
				result = ((SBPGPKeys.TElPGPPublicKey)FPublicKey).SecretKey.Passphrase;
			}
			else if (FPublicKey is SBPGPKeys.TElPGPPublicSubkey && ((SBPGPKeys.TElPGPPublicSubkey)FPublicKey).SecretKey != null)
			{
				result = ((SBPGPKeys.TElPGPPublicSubkey)FPublicKey).SecretKey.Passphrase;
			}
			else
			{
				result = FallbackPassphrase;
			}
			return result;
		}

		/// <summary>
		/// Writes to the same place GetPassphrase reads, so a value set while no secret part exists
		/// stays in FallbackPassphrase and the next ResetState clears it.
		/// </summary>
		public void SetPassphrase(string Value)
		{
			if (FSecretKey != null)
			{
				FSecretKey.Passphrase = Value;
			}
			else if (FPublicKey is SBPGPKeys.TElPGPPublicKey && ((SBPGPKeys.TElPGPPublicKey)FPublicKey).SecretKey != null)
			{
				((SBPGPKeys.TElPGPPublicKey)FPublicKey).SecretKey.Passphrase = Value;
			}
			else if (FPublicKey is SBPGPKeys.TElPGPPublicSubkey && ((SBPGPKeys.TElPGPPublicSubkey)FPublicKey).SecretKey != null)
			{
				((SBPGPKeys.TElPGPPublicSubkey)FPublicKey).SecretKey.Passphrase = Value;
			}
			else
			{
				FallbackPassphrase = Value;
			}
		}

		/// <summary>
		/// False when no secret part exists; FallbackPassphrase is never checked.
		/// </summary>
		public bool IsPassphraseValid()
		{
			bool result;
			if (FSecretKey != null)
			{
				result = FSecretKey.PassphraseValid();
			}
			else if (FPublicKey is SBPGPKeys.TElPGPPublicKey && ((SBPGPKeys.TElPGPPublicKey)FPublicKey).SecretKey != null)
			{
				result = ((SBPGPKeys.TElPGPPublicKey)FPublicKey).SecretKey.PassphraseValid();
			}
			else if (FPublicKey is SBPGPKeys.TElPGPPublicSubkey && ((SBPGPKeys.TElPGPPublicSubkey)FPublicKey).SecretKey != null)
			{
				result = ((SBPGPKeys.TElPGPPublicSubkey)FPublicKey).SecretKey.PassphraseValid();
			}
			else
			{
				result = false;
			}
			return result;
		}

		public bool GetRevoked()
		{
			return HasRevocation;
		}

		/// <summary>
		/// Defaults here must match ResetState.
		/// </summary>
		public PgpKeyWrapper()
		{
			ValidityLevel = 4;
			HasRevocation = false;
			IsCopying = false;
			UserName2 = "";
			ExpiryDays = 0;
			QBits = 0;
			KeyBits = 2048;
			PublicKeyAlgorithmName = AlgorithmNames._CDA(1);
			KeyHashAlgorithmName = AlgorithmNames._QSb(8);
			CurveId = 0;
			TimestampText = "";
			UseOldPackets = false;
			HashAlgorithmName = AlgorithmNames._QSb(8);
			EncryptionAlgorithmName = AlgorithmNames._I7b(3);
			ProtectionType2 = 0;
			FallbackPassphrase = "";
		}

		/// <summary>
		/// Builds a wrapper from key data: a KeyLoader made with two null SettingsItem arguments
		/// receives keyData through _fuA, and this wrapper copies from its _NyA item. The loader
		/// goes through ErrorUtils._0RA in finally, so that runs even when loading or copying
		/// throws.
		/// </summary>
		[Action("", true)]
		public PgpKeyWrapper(string keyData)
			: this()
		{
			KeyLoader loader = new KeyLoader((SettingsItem)null, (SettingsItem)null);
			try
			{
				loader._fuA(keyData);
				CopyFrom((SettingsItem)loader._NyA);
			}
			finally
			{
				object value = loader;
				ErrorUtils._0RA(ref value);
				loader = (KeyLoader)value;
			}
		}

		/// <summary>
		/// Clears key state and cached settings before the base reset.
		/// </summary>
		public override void Reset()
		{
			ResetState();
			base.Reset();
		}

		/// <summary>
		/// Exposes ValidityLevel, 0 to 4 as graded by ValidKey.
		/// </summary>
		[ElementName("PGPKeyValidity")]
		public int Validity 
		{
			get { return GetValidity(); }
		}

		[ElementName("PGPProtectionType")]
		public int ProtectionType
		{
			get { return GetProtectionType(); }
			set { SetProtectionType(value); }
		}

		/// <summary>
		/// Direct access to the stored object; changes made through it do not update the cached
		/// fields.
		/// </summary>
		[HiddenMember(false)]
		public SBPGPKeys.TElPGPCustomSecretKey NativeSecretKey 
		{
			get { return FSecretKey; }
		}

		public SBPGPKeys.TElPGPCustomPublicKey NativePublicKey 
		{
			get { return FPublicKey; }
		}

		/// <summary>
		/// Null unless a secret subkey is wrapped.
		/// </summary>
		public SBPGPKeys.TElPGPSecretKey NativeMainSecretKey 
		{
			get { return FMainSecretKey; }
		}

		/// <summary>
		/// Null unless a public subkey is wrapped.
		/// </summary>
		public SBPGPKeys.TElPGPPublicKey NativeMainPublicKey 
		{
			get { return FMainPublicKey; }
		}

		public string KeyId 
		{
			get { return GetKeyIdText(); }
		}

		public string Fingerprint 
		{
			get { return GetFingerprintText(); }
		}

		public string UserName 
		{
			get { return GetUserName(); }
			set { SetUserName(value); }
		}

		public string ParentKeyId 
		{
			get { return GetParentKeyId(); }
		}

		public string SubkeyId 
		{
			get { return GetSubkeyIdText(); }
		}

		public string SubkeyFingerprint 
		{
			get { return GetSubkeyFingerprintText(); }
		}

		public bool HasPublic 
		{
			get { return HasPublicPart(); }
		}

		public bool HasSecret 
		{
			get { return HasSecretPart(); }
		}

		public bool IsSubkeyValue 
		{
			get { return IsSubkey(); }
		}

		public bool IsSigning 
		{
			get { return IsSigningKey(); }
		}

		public bool IsEncrypting 
		{
			get { return IsEncryptingKey(); }
		}

		public int Version 
		{
			get { return GetVersion(); }
		}

		public int Expiry 
		{
			get { return GetExpiry(); }
			set { SetExpiry(value); }
		}

		public string ExpiryDate 
		{
			get { return GetExpiryDate(); }
		}

		public int KeyBitCount 
		{
			get { return GetKeyBits(); }
			set { SetKeyBits(value); }
		}

		public string PublicKeyAlgorithm 
		{
			get { return GetPublicKeyAlgorithm(); }
			set { SetPublicKeyAlgorithm(value); }
		}

		public string KeyHashAlgorithm 
		{
			get { return GetKeyHashAlgorithm(); }
			set { SetKeyHashAlgorithm(value); }
		}

		public int QBitValue 
		{
			get { return GetQBits(); }
			set { SetQBits(value); }
		}

		public string CurveName 
		{
			get { return GetCurveName(); }
			set { SetCurveName(value); }
		}

		/// <summary>
		/// Plain text field; setting it does not change the key, only the input to GetExpiryDate.
		/// </summary>
		public string Timestamp 
		{
			get { return GetTimestamp(); }
			set { SetTimestamp(value); }
		}

		public bool UseOldPacketsFlag 
		{
			get { return GetUseOldPackets(); }
			set { SetUseOldPackets(value); }
		}

		public bool Enabled 
		{
			get { return GetEnabled(); }
			set { SetEnabled(value); }
		}

		public string HashAlgorithm 
		{
			get { return GetHashAlgorithm(); }
			set { SetHashAlgorithm(value); }
		}

		public string EncryptionAlgorithm 
		{
			get { return GetEncryptionAlgorithm(); }
			set { SetEncryptionAlgorithm(value); }
		}

		public string Passphrase 
		{
			get { return GetPassphrase(); }
			set { SetPassphrase(value); }
		}

		public bool PassphraseValid 
		{
			get { return IsPassphraseValid(); }
		}

		/// <summary>
		/// True only when a revocation signature verified during the last ValidKey run.
		/// </summary>
		public bool Revoked 
		{
			get { return GetRevoked(); }
		}
	}
}
