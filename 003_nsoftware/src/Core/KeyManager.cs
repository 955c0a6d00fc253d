/*
 * Manages one OpenPGP key at a time. It generates, imports, edits, signs, revokes, verifies and
 * exports the key held in CurrentKey, and keeps flat wrapper lists of that key's subkeys, user IDs
 * and signatures. Each generate or import goes through a temporary native keyring and then
 * UpdateKeyInfo, which discards the old wrappers and rebuilds all three lists from the keyring's
 * first public key. Edits change the native key and the matching wrapper list together, and
 * several methods use one index for both, so the two orders must stay the same. Signing,
 * revocation and verification need a second key set through Signing, and the string settings
 * handled by SetConfig shape the signatures and exports those operations write. The nested
 * KeyManagerDescriptor creates instances and also serves as their value converter.
 */
using System;

namespace Core {
    /// <summary>
    /// The class derives from ProviderSettings. Its overrides of GetConfig, SetConfig, ClearState
    /// and DisposeManaged handle this class's own settings and objects first and then hand over to
    /// the base implementation, so config names this class does not know still reach the base.
    /// </summary>
    [TypeInfo("PGPKeyManager", 515, "I2RlZmluZSBTQl9QR1BfS0VZTUFOQUdFUgE=")]
    public class KeyManager : ProviderSettings {
        /// <summary>
        /// Wrapper for the key being managed. It is null until a generate or import succeeds, and
        /// almost every public operation fails with "No key provided" while it is null.
        /// UpdateKeyInfo replaces it as a whole, while CreateUser, CreateSubkey and the sign and
        /// revoke methods add to the native key it wraps.
        /// </summary>
        protected internal NativePgpKey CurrentKey;
        /// <summary>
        /// Holds one wrapper per subkey of CurrentKey, in the native key's subkey order. SignSubkey
        /// and RevokeSubkey check an index against this list and then use the same index on the
        /// native key's subkeys, so the two orders have to match.
        /// </summary>
        protected internal PgpKeyCollection SubkeyEntries;
        /// <summary>
        /// Holds one wrapper per user ID of CurrentKey, in the native key's order. SignUser and
        /// RevokeUser bounds-check against this list and then index the native user IDs with the
        /// same number.
        /// </summary>
        protected internal PgpUserCollection UserEntries;
        /// <summary>
        /// Holds every signature on the key, its subkeys and its user IDs in one list. Each entry's
        /// Target is the key ID or user name it was attached to, and RemoveSubkey2, RemoveUser,
        /// RemoveSignature2 and Verify compare Target strings to find the owning object again.
        /// </summary>
        protected internal NativeSignatureList SignatureEntries;
        /// <summary>
        /// Owned copy of the key that makes signatures and revocations. Verify also checks
        /// signatures against it. Signing and revocation require it to be a secret key.
        /// </summary>
        protected internal NativePgpKey SigningKey;
        /// <summary>
        /// Owned copy of a key supplied through the Pinned property. Only ImportPinned reads it,
        /// merging it into the managed key.
        /// </summary>
        protected internal NativePgpKey PinnedKey;
        /// <summary>
        /// Passed as the armor argument of every keyring Save call. It has no effect on
        /// RawKeyFormat output.
        /// </summary>
        protected internal bool ArmorOutput;
        /// <summary>
        /// Applied to the keyring's armor header text on export, and only when non-empty.
        /// </summary>
        protected internal string ArmorHeaders;
        protected internal string ArmorBoundary;
        /// <summary>
        /// Stored as text. The signing and revocation methods parse it with ParseDateTime when it
        /// is non-empty and otherwise stamp signatures with the current UTC time.
        /// </summary>
        protected internal string SignatureCreationTime;
        /// <summary>
        /// Copied into a new signature's ExpirationTime only when it is greater than zero, so 0
        /// leaves signatures without an expiration.
        /// </summary>
        protected internal int SignatureExpirationTime;
        /// <summary>
        /// Hash algorithm name that tsbpgpBeforeSignEventCallback applies to signatures raised
        /// during GeneratePair. An empty value leaves the library's choice in place.
        /// </summary>
        protected internal string SignatureHashAlgorithm;
        /// <summary>
        /// Set in the constructor only when the owner implements IKeyPassphraseEvents. When it is
        /// null, a failed sign or revoke is rethrown and no passphrase is asked for.
        /// </summary>
        protected internal IKeyPassphraseEvents PassphraseHandler;
        /// <summary>
        /// When true, the export methods write bare key material through WriteKeyMaterial instead
        /// of a keyring.
        /// </summary>
        protected internal bool RawKeyFormat;
        /// <summary>
        /// Sets the scope for passphrase changes, protection changes, passphrase checks and raw
        /// export. The reset value -1 means the primary key plus every subkey for passphrase work,
        /// and the primary alone for raw export. Any other negative value means the primary key
        /// alone. A value of 0 or more selects that one subkey and fails when it is past the last
        /// subkey.
        /// </summary>
        protected internal int SubkeyIndex;
        /// <summary>
        /// Copied into ShortKeyIds of every wrapper this class creates. SetConfig pushes a changed
        /// value into every wrapper that already exists.
        /// </summary>
        protected internal bool UseLongKeyIds;
        /// <summary>
        /// Copied into CheckSubkeysFirst of every wrapper this class creates, and propagated by
        /// SetConfig in the same way as UseLongKeyIds.
        /// </summary>
        protected internal bool RespectKeyUsage;
        /// <summary>
        /// Bit mask that only SignUser reads. SignUser applies it to the next user signature and
        /// then resets it to 0, so each value set through SetConfig is used once.
        /// </summary>
        protected internal int KeyFlags;
        /// <summary>
        /// Preferred-algorithm list that only SignUser reads. SignUser clears it after the first
        /// user signature that uses it, in the same way as KeyFlags.
        /// </summary>
        protected internal string PreferredAlgs;
        /// <summary>
        /// Copied into the keyring's SaveSecretKeySignatures on every keyring export.
        /// </summary>
        protected internal bool SaveSecretKeySignatures;
        /// <summary>
        /// Copied into the keyring's WriteTrust on every keyring export. It is the only flag that
        /// resets to true.
        /// </summary>
        protected internal bool SaveKeyTrust;
        /// <summary>
        /// Returns the instance to its starting state. It drops the managed key and its lists,
        /// disposes the signing and pinned copies, and restores every setting to its default. The
        /// constructor and ClearState both call it.
        /// </summary>
        internal void ResetState() {
            // Runs first so that the current key wrapper is disposed and the three lists are
            // emptied before the settings change.
            ClearKeys();
            object disposable = SigningKey;
            // DisposeAndNull takes a ref object, so the field is copied into an object local,
            // disposed and nulled there, and the cast then writes the null back into the typed
            // field. The same three-step pattern appears wherever this class releases a field or
            // local.
            ValueUtilities.DisposeAndNull(ref disposable);
            SigningKey = (NativePgpKey)disposable;
            disposable = PinnedKey;
            ValueUtilities.DisposeAndNull(ref disposable);
            PinnedKey = (NativePgpKey)disposable;
            ArmorOutput = false;
            ArmorHeaders = "";
            ArmorBoundary = "";
            SignatureCreationTime = "";
            SignatureExpirationTime = 0;
            SignatureHashAlgorithm = "";
            RawKeyFormat = false;
            // -1 is the default scope: passphrase checks and changes cover the primary key and all
            // subkeys, and raw export uses the primary.
            SubkeyIndex = -1;
            UseLongKeyIds = false;
            RespectKeyUsage = false;
            KeyFlags = 0;
            PreferredAlgs = "";
            SaveSecretKeySignatures = false;
            // Key trust is written on export unless SetConfig turns it off. Every other flag here
            // starts false.
            SaveKeyTrust = true;
        }
        /// <summary>
        /// Handler for the native key's OnBeforeSign event, attached only in GeneratePair. It
        /// overrides the hash algorithm of each signature the key raises the event for, using the
        /// SignatureHashAlgorithm setting.
        /// </summary>
        protected internal void tsbpgpBeforeSignEventCallback(object Sender, SBPGPKeys.TElPGPSignature Signature, object Subject) {
            string hashName = SignatureHashAlgorithm;
            int hashNameLength;
            if (hashName != null)
                {
                    hashNameLength = hashName.Length;
                }
            else
                {
                    hashNameLength = 0;
                }
            // A null or empty setting leaves the signature's hash choice untouched, so the mapper
            // is only consulted for a real name.
            if (hashNameLength > 0)
                {
                    Signature.HashAlgorithm = PgpAlgorithmMapper.GetHashAlgorithmId(SignatureHashAlgorithm);
                }
        }
        /// <summary>
        /// Disposes only the current key wrapper and empties the three lists. SigningKey and
        /// PinnedKey are left alone. The lists are cleared rather than disposed, because ResetState
        /// and UpdateKeyInfo reuse them afterwards.
        /// </summary>
        protected internal void ClearKeys() {
            object key = CurrentKey;
            ValueUtilities.DisposeAndNull(ref key);
            CurrentKey = (NativePgpKey)key;
            SubkeyEntries.Clear();
            UserEntries.Clear();
            SignatureEntries.Clear();
        }
        /// <summary>
        /// Rebuilds CurrentKey and the three lists from the first public key in the keyring.
        /// Generate, create-key and import methods call it last, after the new data is in the
        /// keyring. Signatures are appended in a fixed order: the key's own, then each subkey
        /// followed by its signatures, then each user ID followed by its signatures.
        /// </summary>
        protected internal void UpdateKeyInfo(SBPGPKeys.TElPGPKeyring Keyring) {
            // Clearing first means the lists never mix entries from the old key with the new one,
            // even when the keyring turns out to be empty.
            ClearKeys();
            // A null keyring or one with no public keys leaves CurrentKey null and all lists
            // empty, and no error is raised.
            if ((Keyring != null) && (Keyring.PublicCount > 0))
                {
                    try {
                        CurrentKey = new NativePgpKey();
                        // Both wrapper flags are copied from the current settings before the key
                        // is assigned, so this wrapper matches the ones SetConfig updates later.
                        CurrentKey.ShortKeyIds = UseLongKeyIds;
                        CurrentKey.CheckSubkeysFirst = RespectKeyUsage;
                        // Only the keyring's first public key becomes the managed key. Any further
                        // keys in the keyring are ignored.
                        CurrentKey.AssignKey(Keyring[0]);
                        SBPGPKeys.TElPGPPublicKey publicKey;
                        // For a secret key, its public half is read through PublicKey. All
                        // enumeration below reads the public side, so the lists look the same for
                        // public and secret keys.
                        if (CurrentKey.IsSecret)
                            {
                                publicKey = ((object)CurrentKey.NativeSecretKey as SBPGPKeys.TElPGPSecretKey).PublicKey;
                            }
                        else
                            {
                                publicKey = (object)CurrentKey.NativePublicKey as SBPGPKeys.TElPGPPublicKey;
                            }
                        // This is a count loop. With SignatureCount 3, last starts at 2, the guard
                        // passes, last becomes 3, and the do-while runs for index 0, 1 and 2 until
                        // index equals 3. With no signatures last is -1, the guard fails and the
                        // body never runs. Every do-while in this class follows the same shape.
                        int last = publicKey.SignatureCount - 1;
                        int index = 0;
                        if (index <= last)
                            {
                                last++;
                                do
                                    {
                                        PgpSignatureCore keySignature = new PgpSignatureCore();
                                        // Direct signatures on the key are recorded with the
                                        // primary key's ID as Target, which is how later lookups
                                        // tell them apart from subkey and user signatures.
                                        keySignature.AssignSignature(publicKey.get_Signatures(index), CurrentKey.KeyId, false);
                                        SignatureEntries.AppendReference(keySignature);
                                        ++index;
                                    } while (index != last);
                            }
                        last = publicKey.SubkeyCount - 1;
                        index = 0;
                        if (index <= last)
                            {
                                last++;
                                do
                                    {
                                        NativePgpKey subkey = new NativePgpKey();
                                        subkey.ShortKeyIds = UseLongKeyIds;
                                        subkey.CheckSubkeysFirst = RespectKeyUsage;
                                        // The parent public key is passed with the subkey so the
                                        // wrapper can relate the subkey to its primary.
                                        subkey.AssignKey(publicKey[index], publicKey);
                                        SubkeyEntries.AppendReference(subkey);
                                        // A subkey's signatures are listed right after that subkey
                                        // and carry the subkey's KeyId as Target. RemoveSubkey2
                                        // refuses to remove a subkey while any such entry exists.
                                        int lastSignature = publicKey[index].SignatureCount - 1;
                                        int signatureIndex = 0;
                                        if (signatureIndex <= lastSignature)
                                            {
                                                lastSignature++;
                                                do
                                                    {
                                                        PgpSignatureCore subkeySignature = new PgpSignatureCore();
                                                        subkeySignature.AssignSignature(publicKey[index][signatureIndex], subkey.KeyId, false);
                                                        SignatureEntries.AppendReference(subkeySignature);
                                                        ++signatureIndex;
                                                    } while (signatureIndex != lastSignature);
                                            }
                                        ++index;
                                    } while (index != last);
                            }
                        last = publicKey.UserIDCount - 1;
                        index = 0;
                        if (index <= last)
                            {
                                last++;
                                do
                                    {
                                        PgpUserCore user = new PgpUserCore();
                                        // The user wrapper is created from the native user ID at
                                        // the same index, keeping UserEntries in the native order
                                        // that SignUser and RevokeUser rely on.
                                        user.AssignUser(publicKey.get_UserIDs(index));
                                        UserEntries.AppendReference(user);
                                        int lastSignature = publicKey.get_UserIDs(index).SignatureCount - 1;
                                        int signatureIndex = 0;
                                        if (signatureIndex <= lastSignature)
                                            {
                                                lastSignature++;
                                                do
                                                    {
                                                        PgpSignatureCore userSignature = new PgpSignatureCore();
                                                        // User ID signatures are targeted by the user name
                                                        // rather than an ID. RemoveUser, RemoveSignature2
                                                        // and Verify match on that name.
                                                        userSignature.AssignSignature(publicKey.get_UserIDs(index)[signatureIndex], user.UserName, false);
                                                        SignatureEntries.AppendReference(userSignature);
                                                        ++signatureIndex;
                                                    } while (signatureIndex != lastSignature);
                                            }
                                        ++index;
                                    } while (index != last);
                            }
                    } catch (System.Exception) {
                        // On any failure part-way through, the partly built wrapper and lists are
                        // discarded before the exception is rethrown, so callers never see a
                        // half-filled key.
                        ClearKeys();
                        throw;
                    }
                }
        }
        /// <summary>
        /// Fills a signature's preferred-algorithm subpackets from a list of names separated by
        /// commas or semicolons. Each name goes to the first category that recognises it: symmetric
        /// cipher, then hash, then compression, then a cipher-and-AEAD pair. Names nothing
        /// recognises are dropped without an error.
        /// </summary>
        protected internal void SetSignaturePreferredAlgs(SBPGPKeys.TElPGPSignature Sig, string PreferredAlgs) {
            // An empty list adds no subpackets at all, so the signature keeps whatever preferences
            // it already had.
            if (!SBStrUtils.__Global.StringIsEmpty(PreferredAlgs))
                {
                    // All four subpackets are added before parsing so each name can be appended
                    // directly. Those left empty are removed again at the end.
                    int extensionIndex = Sig.AddExtension(SBPGPUtils.TSBPGPSignatureExtension.sePreferredSymAlg, true, false);
                    SBPGPEntities.TElPGPPreferredSymmetricAlgorithmsSignatureSubpacket symmetricSubpacket = Sig[extensionIndex] as SBPGPEntities.TElPGPPreferredSymmetricAlgorithmsSignatureSubpacket;
                    extensionIndex = Sig.AddExtension(SBPGPUtils.TSBPGPSignatureExtension.sePreferredHashAlg, true, false);
                    SBPGPEntities.TElPGPPreferredHashAlgorithmsSignatureSubpacket hashSubpacket = Sig[extensionIndex] as SBPGPEntities.TElPGPPreferredHashAlgorithmsSignatureSubpacket;
                    extensionIndex = Sig.AddExtension(SBPGPUtils.TSBPGPSignatureExtension.sePreferredComprAlg, true, false);
                    SBPGPEntities.TElPGPPreferredCompressionAlgorithmsSignatureSubpacket compressionSubpacket = Sig[extensionIndex] as SBPGPEntities.TElPGPPreferredCompressionAlgorithmsSignatureSubpacket;
                    extensionIndex = Sig.AddExtension(SBPGPUtils.TSBPGPSignatureExtension.sePreferredAEADCiphersuites, true, false);
                    SBPGPEntities.TElPGPPreferredAEADCiphersuitesSignatureSubpacket aeadSubpacket = Sig[extensionIndex] as SBPGPEntities.TElPGPPreferredAEADCiphersuitesSignatureSubpacket;
                    // Commas are first turned into semicolons, so the text "A,B;C" is split the
                    // same way as "A;B;C", giving three names.
                    string[] names = ValueUtilities.SplitByChar(SBStrUtils.__Global.StringReplace(PreferredAlgs, ",", ";"), ';', true);
                    if (names != null)
                        {
                            for (int nameIndex = 0; nameIndex < names.Length; nameIndex++)
                                {
                                    int algorithm = SBPGPUtils.__Global.GetSymmetricKeyAlgorithmByName(names[nameIndex]);
                                    // The lookups return -1 for a name they do not know, which
                                    // moves the name on to the next category.
                                    if (algorithm == -1)
                                        {
                                            algorithm = SBPGPUtils.__Global.Str2HashAlg(names[nameIndex]);
                                            if (algorithm == -1)
                                                {
                                                    algorithm = SBPGPUtils.__Global.Str2ComprAlg(names[nameIndex]);
                                                    // The compression lookup signals an unknown name
                                                    // with 0 instead of -1, so only a 0 result here
                                                    // moves on to the cipher-and-AEAD check.
                                                    if (algorithm == 0)
                                                        {
                                                            // A cipher-and-AEAD pair is written with a space or
                                                            // an underscore between its two parts. Spaces are
                                                            // turned into underscores before splitting, so "X Y"
                                                            // and "X_Y" both give the parts X and Y.
                                                            if ((SBStrUtils.__Global.StringIndexOf(names[nameIndex], ' ') >= 0) || (SBStrUtils.__Global.StringIndexOf(names[nameIndex], '_') >= 0))
                                                                {
                                                                    string[] parts = ValueUtilities.SplitByChar(SBStrUtils.__Global.StringReplace(names[nameIndex], " ", "_"), '_', true);
                                                                    int partCount;
                                                                    if (parts == null)
                                                                        {
                                                                            partCount = 0;
                                                                        }
                                                                    else
                                                                        {
                                                                            partCount = parts.Length;
                                                                        }
                                                                    // Only exactly two parts form a ciphersuite. Input
                                                                    // with three or more parts, or a lone separator,
                                                                    // adds nothing.
                                                                    if (partCount == 2)
                                                                        {
                                                                            algorithm = SBPGPUtils.__Global.GetSymmetricKeyAlgorithmByName(parts[0]);
                                                                            int aeadAlgorithm = SBPGPUtils.__Global.GetAEADAlgorithmByName(parts[1]);
                                                                            // Both halves must resolve. If either lookup gives
                                                                            // -1, the pair is skipped rather than written with
                                                                            // half an entry.
                                                                            if ((algorithm != -1) && (aeadAlgorithm != -1))
                                                                                {
                                                                                    aeadSubpacket.AddCiphersuite(algorithm, aeadAlgorithm);
                                                                                }
                                                                        }
                                                                }
                                                        }
                                                    else
                                                        {
                                                            // The subpacket's count is raised by one first and
                                                            // the new last slot is then filled, so entries keep
                                                            // the order of the input list.
                                                            compressionSubpacket.PreferredCount = compressionSubpacket.PreferredCount + 1;
                                                            compressionSubpacket[compressionSubpacket.PreferredCount - 1] = (byte)algorithm;
                                                        }
                                                }
                                            else
                                                {
                                                    hashSubpacket.PreferredCount = hashSubpacket.PreferredCount + 1;
                                                    hashSubpacket[hashSubpacket.PreferredCount - 1] = (byte)algorithm;
                                                }
                                        }
                                    else
                                        {
                                            symmetricSubpacket.PreferredCount = symmetricSubpacket.PreferredCount + 1;
                                            symmetricSubpacket[symmetricSubpacket.PreferredCount - 1] = (byte)algorithm;
                                        }
                                }
                        }
                    // Subpackets that received no entries are removed, so a list of, say, only
                    // hash names leaves just the hash preference on the signature.
                    if (symmetricSubpacket.PreferredCount == 0)
                        {
                            Sig.RemoveExtension(SBPGPUtils.TSBPGPSignatureExtension.sePreferredSymAlg, 0);
                        }
                    if (hashSubpacket.PreferredCount == 0)
                        {
                            Sig.RemoveExtension(SBPGPUtils.TSBPGPSignatureExtension.sePreferredHashAlg, 0);
                        }
                    if (compressionSubpacket.PreferredCount == 0)
                        {
                            Sig.RemoveExtension(SBPGPUtils.TSBPGPSignatureExtension.sePreferredComprAlg, 0);
                        }
                    if (aeadSubpacket.Count == 0)
                        {
                            Sig.RemoveExtension(SBPGPUtils.TSBPGPSignatureExtension.sePreferredAEADCiphersuites, 0);
                        }
                }
        }
        /// <summary>
        /// Sets key-usage flags on a signature from a bit mask. For example, 6 is 2 plus 4 and
        /// turns on SignData and EncryptData. A mask of zero or below changes nothing. Bits only
        /// ever switch flags on, never off.
        /// </summary>
        protected internal void SetSignatureKeyFlags(SBPGPKeys.TElPGPSignature Sig, int KeyFlags) {
            if (KeyFlags > 0)
                {
                    // An existing key-flags subpacket is reused rather than duplicated, and the
                    // first subpacket of that type is the one updated below.
                    if (Sig.GetExtensionCount(SBPGPUtils.TSBPGPSignatureExtension.seKeyFlags) == 0)
                        {
                            Sig.AddExtension(SBPGPUtils.TSBPGPSignatureExtension.seKeyFlags, true, false);
                        }
                    SBPGPEntities.TElPGPKeyFlagsSignatureSubpacket flagsSubpacket = Sig.GetExtensionByType(SBPGPUtils.TSBPGPSignatureExtension.seKeyFlags, 0) as SBPGPEntities.TElPGPKeyFlagsSignatureSubpacket;
                    if ((KeyFlags & 1) != 0)
                        {
                            flagsSubpacket.CertifyOtherKeys = true;
                        }
                    if ((KeyFlags & 2) != 0)
                        {
                            flagsSubpacket.SignData = true;
                        }
                    if ((KeyFlags & 4) != 0)
                        {
                            flagsSubpacket.EncryptData = true;
                        }
                    if ((KeyFlags & 8) != 0)
                        {
                            flagsSubpacket.EncryptStorage = true;
                        }
                    if ((KeyFlags & 16) != 0)
                        {
                            flagsSubpacket.SplitKey = true;
                        }
                    if ((KeyFlags & 32) != 0)
                        {
                            flagsSubpacket.GroupKey = true;
                        }
                }
        }
        /// <summary>
        /// Returns the hash algorithm name of the current secret key, through the mapper. It is
        /// empty when there is no key or the key is public only. Read-only through GetConfig
        /// "HashAlgorithm".
        /// </summary>
        protected internal string HashAlgorithmName() {
            string result;
            if ((CurrentKey != null) && CurrentKey.IsSecret)
                {
                    result = PgpAlgorithmMapper.GetHashAlgorithmName(CurrentKey.NativeSecretKey.HashAlgorithm);
                }
            else
                {
                    result = "";
                }
            return result;
        }
        /// <summary>
        /// Returns the key hash algorithm name from whichever half the current key holds. It is
        /// empty only when there is no current key. Read-only through GetConfig "KeyHashAlgorithm".
        /// </summary>
        protected internal string KeyHashAlgorithmName() {
            string result;
            if (CurrentKey != null)
                {
                    if (CurrentKey.IsSecret)
                        {
                            result = PgpAlgorithmMapper.GetHashAlgorithmName(CurrentKey.NativeSecretKey.KeyHashAlgorithm);
                        }
                    else
                        {
                            result = PgpAlgorithmMapper.GetHashAlgorithmName(CurrentKey.NativePublicKey.KeyHashAlgorithm);
                        }
                }
            else
                {
                    result = "";
                }
            return result;
        }
        /// <summary>
        /// Writes bare key material, with no OpenPGP keyring framing, for the key selected by
        /// SubkeyIndex. The export methods call it when RawKeyFormat is set. Every unmet
        /// precondition raises the same coded "No key provided" error, except an unusable
        /// passphrase, which has its own message.
        /// </summary>
        protected internal void WriteKeyMaterial(bool secret, System.IO.Stream stream) {
            if (CurrentKey == null)
                {
                    ValueUtilities.ThrowWithCode(1048578, "No key provided");
                }
            // A secret export of a public-only key is refused before any subkey is looked at.
            if (secret && !CurrentKey.IsSecret)
                {
                    ValueUtilities.ThrowWithCode(1048578, "No key provided");
                }
            // A non-negative SubkeyIndex must fall inside the subkey list. Negative values skip
            // this check and select the primary key below.
            if ((SubkeyIndex >= 0) && (SubkeyIndex >= Subkeys.Count))
                {
                    ValueUtilities.ThrowWithCode(1048578, "No key provided");
                }
            SBPGPKeys.TElPGPCustomPublicKey publicKey;
            SBPGPKeys.TElPGPCustomSecretKey secretKey;
            if (SubkeyIndex >= 0)
                {
                    publicKey = Subkeys.GetKeyAt(SubkeyIndex).FPublicKey;
                    secretKey = Subkeys.GetKeyAt(SubkeyIndex).FSecretKey;
                }
            else
                {
                    publicKey = CurrentKey.FPublicKey;
                    secretKey = CurrentKey.FSecretKey;
                }
            // The chosen key or subkey must carry at least one of its two halves before material
            // can be taken from it.
            if ((publicKey == null) && (secretKey == null))
                {
                    ValueUtilities.ThrowWithCode(1048578, "No key provided");
                }
            if (secret)
                {
                    if (secretKey == null)
                        {
                            ValueUtilities.ThrowWithCode(1048578, "No key provided");
                        }
                    // The secret material can only be exported once the key's passphrase has been
                    // set and accepted.
                    if (!secretKey.PassphraseValid())
                        {
                            ValueUtilities.ThrowWithCode(1048578, "The key passphrase is not set or is invalid");
                        }
                }
            SBPublicKeyCrypto.TElPublicKeyMaterial material;
            // The public material is preferred as the base. For a key without a public half, it is
            // derived from the secret key instead.
            if (publicKey != null)
                {
                    material = publicKey.ExportKeyMaterial();
                }
            else
                {
                    material = secretKey.ExportKeyMaterial(true);
                }
            if (secret)
                {
                    // For a secret export, the secret values are added to the material before
                    // SaveSecret. Otherwise only the public part is written.
                    secretKey.ExportSecretKeyMaterial(material);
                    material.SaveSecret(stream);
                }
            else
                {
                    material.SavePublic(stream);
                }
        }
        /// <summary>
        /// Returns the live list rather than a copy, so the entries seen by the caller change with
        /// later edits and imports.
        /// </summary>
        public PgpKeyCollection GetSubkeys() {
            return SubkeyEntries;
        }
        public PgpUserCollection GetUserIds() {
            return UserEntries;
        }
        public NativeSignatureList GetSignatures() {
            return SignatureEntries;
        }
        public NativePgpKey GetKey() {
            return CurrentKey;
        }
        public void SetKey(NativePgpKey key)
        {
        }
        public NativePgpKey GetSigningKey() {
            return SigningKey;
        }
        /// <summary>
        /// Stores a copy of the given key as the signing key. Null disposes any current signing
        /// key. Otherwise the existing wrapper is reused, or created once with the current flag
        /// settings, and then filled with CopyFrom. The caller keeps ownership of the object passed
        /// in.
        /// </summary>
        public void SetSigningKey(NativePgpKey key) {
            if (key == null)
                {
                    if (SigningKey != null)
                        {
                            object disposable = SigningKey;
                            ValueUtilities.DisposeAndNull(ref disposable);
                            SigningKey = (NativePgpKey)disposable;
                        }
                }
            else
                {
                    // A new wrapper is created only when none exists, so repeated assignments keep
                    // one instance with the settings it was created with.
                    if (SigningKey == null)
                        {
                            SigningKey = new NativePgpKey();
                            SigningKey.ShortKeyIds = UseLongKeyIds;
                            SigningKey.CheckSubkeysFirst = RespectKeyUsage;
                        }
                    SigningKey.CopyFrom((CloneableItem)key);
                }
        }
        public NativePgpKey GetPinnedKey() {
            return PinnedKey;
        }
        /// <summary>
        /// Replaces the pinned key with a fresh copy of the given key, or clears it when the
        /// argument is null. The old pinned wrapper is disposed first.
        /// </summary>
        public void SetPinnedKey(NativePgpKey key) {
            // Assigning the object already held is a no-op. Without this check, the pinned key
            // would be disposed and then copied from itself.
            if ((object)key != (object)PinnedKey)
                {
                    if (PinnedKey != null)
                        {
                            try {
                                object disposable = PinnedKey;
                                ValueUtilities.DisposeAndNull(ref disposable);
                                PinnedKey = (NativePgpKey)disposable;
                            } finally
                                {
                                    // The finally block nulls the field even if disposal throws,
                                    // so a failed dispose never leaves a disposed wrapper in
                                    // place.
                                    PinnedKey = null;
                                }
                        }
                    // A fresh wrapper is always built here, taking the current UseLongKeyIds and
                    // RespectKeyUsage values before the copy.
                    if (StreamUtils.IsNotNull(key))
                        {
                            PinnedKey = new NativePgpKey();
                            PinnedKey.ShortKeyIds = UseLongKeyIds;
                            PinnedKey.CheckSubkeysFirst = RespectKeyUsage;
                            PinnedKey.CopyFrom((CloneableItem)key);
                        }
                }
        }
        /// <summary>
        /// Returns one setting as text, formatted by the descriptor's converter. HashAlgorithm and
        /// KeyHashAlgorithm are computed from the current key rather than stored, and SetConfig
        /// does not accept them, so writing them goes to the base class. Unknown names are passed
        /// to the base GetConfig.
        /// </summary>
        protected internal override string GetConfig(string name) {
            string result;
            if (SBStrUtils.__Global.StringEquals(name, "Armor", true))
                {
                    // The integer settings are formatted with FormatLong, and the boolean ones
                    // with FormatBool.
                    result = GetConverter().FormatBool(ArmorOutput);
                }
            else if (SBStrUtils.__Global.StringEquals(name, "ArmorHeaders", true))
                {
                    result = GetConverter().FormatString(ArmorHeaders);
                }
            else if (SBStrUtils.__Global.StringEquals(name, "ArmorBoundary", true))
                {
                    result = GetConverter().FormatString(ArmorBoundary);
                }
            else if (SBStrUtils.__Global.StringEquals(name, "SignatureCreationTime", true))
                {
                    result = GetConverter().FormatString(SignatureCreationTime);
                }
            else if (SBStrUtils.__Global.StringEquals(name, "SignatureExpirationTime", true))
                {
                    result = GetConverter().FormatLong(SignatureExpirationTime);
                }
            else if (SBStrUtils.__Global.StringEquals(name, "SignatureHashAlgorithm", true))
                {
                    result = GetConverter().FormatString(SignatureHashAlgorithm);
                }
            else if (SBStrUtils.__Global.StringEquals(name, "HashAlgorithm", true))
                {
                    result = GetConverter().FormatString(HashAlgorithmName());
                }
            else if (SBStrUtils.__Global.StringEquals(name, "KeyHashAlgorithm", true))
                {
                    result = GetConverter().FormatString(KeyHashAlgorithmName());
                }
            else if (SBStrUtils.__Global.StringEquals(name, "RawKeyFormat", true))
                {
                    result = GetConverter().FormatBool(RawKeyFormat);
                }
            else if (SBStrUtils.__Global.StringEquals(name, "SubkeyIndex", true))
                {
                    result = GetConverter().FormatLong(SubkeyIndex);
                }
            else if (SBStrUtils.__Global.StringEquals(name, "UseLongKeyIDs", true))
                {
                    result = GetConverter().FormatBool(UseLongKeyIds);
                }
            else if (SBStrUtils.__Global.StringEquals(name, "RespectKeyUsage", true))
                {
                    result = GetConverter().FormatBool(RespectKeyUsage);
                }
            else if (SBStrUtils.__Global.StringEquals(name, "KeyFlags", true))
                {
                    result = GetConverter().FormatLong(KeyFlags);
                }
            else if (SBStrUtils.__Global.StringEquals(name, "PreferredAlgs", true))
                {
                    result = GetConverter().FormatString(PreferredAlgs);
                }
            else if (SBStrUtils.__Global.StringEquals(name, "SaveSecretKeySignatures", true))
                {
                    result = GetConverter().FormatBool(SaveSecretKeySignatures);
                }
            else if (SBStrUtils.__Global.StringEquals(name, "SaveKeyTrust", true))
                {
                    result = GetConverter().FormatBool(SaveKeyTrust);
                }
            else
                {
                    result = base.GetConfig(name);
                }
            return result;
        }
        /// <summary>
        /// Parses and stores one setting. UseLongKeyIDs and RespectKeyUsage also update every
        /// wrapper that already exists. Names not handled here are passed to the base SetConfig.
        /// </summary>
        protected internal override void SetConfig(string name, string value) {
            if (SBStrUtils.__Global.StringEquals(name, "Armor", true))
                {
                    // Armor and UseLongKeyIDs parse with a false fallback value. The other boolean
                    // settings use plain ParseBoolValue.
                    ArmorOutput = GetConverter().ParseBoolValueOr(value, false);
                }
            else if (SBStrUtils.__Global.StringEquals(name, "ArmorHeaders", true))
                {
                    // The text settings are stored through FormatRaw and only interpreted when
                    // they are used, so a malformed time or algorithm name is not noticed until a
                    // signature or key is built.
                    ArmorHeaders = GetConverter().FormatRaw(value);
                }
            else if (SBStrUtils.__Global.StringEquals(name, "ArmorBoundary", true))
                {
                    ArmorBoundary = GetConverter().FormatRaw(value);
                }
            else if (SBStrUtils.__Global.StringEquals(name, "SignatureCreationTime", true))
                {
                    SignatureCreationTime = GetConverter().FormatRaw(value);
                }
            else if (SBStrUtils.__Global.StringEquals(name, "SignatureExpirationTime", true))
                {
                    SignatureExpirationTime = GetConverter().ParseIntValue(value);
                }
            else if (SBStrUtils.__Global.StringEquals(name, "SignatureHashAlgorithm", true))
                {
                    SignatureHashAlgorithm = GetConverter().FormatRaw(value);
                }
            else if (SBStrUtils.__Global.StringEquals(name, "RawKeyFormat", true))
                {
                    RawKeyFormat = GetConverter().ParseBoolValue(value);
                }
            else if (SBStrUtils.__Global.StringEquals(name, "SubkeyIndex", true))
                {
                    // SubkeyIndex is accepted as any integer here. Its range is checked by the
                    // operations that use it.
                    SubkeyIndex = GetConverter().ParseIntValue(value);
                }
            else
                {
                    if (SBStrUtils.__Global.StringEquals(name, "UseLongKeyIDs", true))
                        {
                            UseLongKeyIds = GetConverter().ParseBoolValueOr(value, false);
                            // The new value reaches the current, signing and pinned wrappers and
                            // each subkey wrapper. User and signature wrappers do not hold this
                            // flag.
                            if (CurrentKey != null)
                                {
                                    CurrentKey.ShortKeyIds = UseLongKeyIds;
                                }
                            if (SigningKey != null)
                                {
                                    SigningKey.ShortKeyIds = UseLongKeyIds;
                                }
                            if (PinnedKey != null)
                                {
                                    PinnedKey.ShortKeyIds = UseLongKeyIds;
                                }
                            // Same count loop as in UpdateKeyInfo. With no subkeys the guard skips
                            // it.
                            int last = SubkeyEntries.Count - 1;
                            int index = 0;
                            if (index <= last)
                                {
                                    last++;
                                    do
                                        {
                                            SubkeyEntries[index].ShortKeyIds = UseLongKeyIds;
                                            ++index;
                                        } while (index != last);
                                }
                        }
                    else if (SBStrUtils.__Global.StringEquals(name, "RespectKeyUsage", true))
                        {
                            RespectKeyUsage = GetConverter().ParseBoolValue(value);
                            if (CurrentKey != null)
                                {
                                    CurrentKey.CheckSubkeysFirst = RespectKeyUsage;
                                }
                            if (SigningKey != null)
                                {
                                    SigningKey.CheckSubkeysFirst = RespectKeyUsage;
                                }
                            if (PinnedKey != null)
                                {
                                    PinnedKey.CheckSubkeysFirst = RespectKeyUsage;
                                }
                            int last = SubkeyEntries.Count - 1;
                            int index = 0;
                            if (index <= last)
                                {
                                    last++;
                                    do
                                        {
                                            SubkeyEntries[index].CheckSubkeysFirst = RespectKeyUsage;
                                            ++index;
                                        } while (index != last);
                                }
                        }
                    else if (SBStrUtils.__Global.StringEquals(name, "KeyFlags", true))
                        {
                            // A stored KeyFlags value stays in place until the next SignUser
                            // consumes it.
                            KeyFlags = GetConverter().ParseIntValue(value);
                        }
                    else if (SBStrUtils.__Global.StringEquals(name, "PreferredAlgs", true))
                        {
                            PreferredAlgs = GetConverter().FormatRaw(value);
                        }
                    else if (SBStrUtils.__Global.StringEquals(name, "SaveSecretKeySignatures", true))
                        {
                            SaveSecretKeySignatures = GetConverter().ParseBoolValue(value);
                        }
                    else if (SBStrUtils.__Global.StringEquals(name, "SaveKeyTrust", true))
                        {
                            SaveKeyTrust = GetConverter().ParseBoolValue(value);
                        }
                    else
                        {
                            base.SetConfig(name, value);
                        }
                }
        }
        /// <summary>
        /// Lets the base class clear its own state first, then resets this class's key objects and
        /// settings.
        /// </summary>
        protected internal override void ClearState() {
            base.ClearState();
            ResetState();
        }
        /// <summary>
        /// Creates the empty lists before ResetState runs. ResetState calls ClearKeys, which calls
        /// Clear on all three lists and would fail on null fields if the order were reversed.
        /// </summary>
        public KeyManager(object owner, object context) : base(owner, context) {
            // An owner implementing IKeyPassphraseEvents becomes the passphrase handler that the
            // sign and revoke methods call when their first attempt fails.
            if (owner is IKeyPassphraseEvents)
                {
                    PassphraseHandler = (IKeyPassphraseEvents)owner;
                }
            CurrentKey = null;
            SubkeyEntries = new PgpKeyCollection();
            UserEntries = new PgpUserCollection();
            SignatureEntries = new NativeSignatureList();
            SigningKey = null;
            PinnedKey = null;
            ResetState();
        }
        /// <summary>
        /// Disposes the key wrappers and the three lists and nulls each field, then lets the base
        /// release its own resources last.
        /// </summary>
        public override void DisposeManaged() {
            object disposable = CurrentKey;
            ValueUtilities.DisposeAndNull(ref disposable);
            CurrentKey = (NativePgpKey)disposable;
            disposable = SubkeyEntries;
            ValueUtilities.DisposeAndNull(ref disposable);
            SubkeyEntries = (PgpKeyCollection)disposable;
            disposable = UserEntries;
            ValueUtilities.DisposeAndNull(ref disposable);
            UserEntries = (PgpUserCollection)disposable;
            disposable = SignatureEntries;
            ValueUtilities.DisposeAndNull(ref disposable);
            SignatureEntries = (NativeSignatureList)disposable;
            disposable = SigningKey;
            ValueUtilities.DisposeAndNull(ref disposable);
            SigningKey = (NativePgpKey)disposable;
            disposable = PinnedKey;
            ValueUtilities.DisposeAndNull(ref disposable);
            PinnedKey = (NativePgpKey)disposable;
            base.DisposeManaged();
        }
        /// <summary>
        /// Registers the shared descriptor instance as this component's factory. UnregisterDefault
        /// below reverses it with the same instance.
        /// </summary>
        public static void RegisterDefault() {
            RegisterComponent(KeyManager.KeyManagerDescriptor.Instance93);
        }
        public static void UnregisterDefault() {
            UnregisterComponent(KeyManager.KeyManagerDescriptor.Instance93);
        }
        /// <summary>
        /// Generates a new key of the given version and strength with one user ID and replaces the
        /// managed key with it. Version, strength and a non-empty user name are checked before
        /// anything is built. validTo is optional, and when empty the key gets no expiration.
        /// </summary>
        [MethodInfo("GeneratePair")]
        public void GeneratePair([Label("PGPVersion")] int version, string userName, [Label("PGPStrength")] int strength, string validTo, string passphrase) {
            if (!PgpAlgorithmMapper.IsAlgorithmAllowed(version))
                {
                    ValueUtilities.ThrowWithCode(1048577, "Unsupported version");
                }
            if (!PgpAlgorithmMapper.IsBinaryFlagSet(strength))
                {
                    ValueUtilities.ThrowWithCode(1048577, "Unsupported strength");
                }
            if (ValueUtilities.IsNullOrEmptyString(userName))
                {
                    ValueUtilities.ThrowWithCode(1048577, "The user name is empty");
                }
            // Both values stay 0 when validTo is empty. Zero days is passed to Generate, and zero
            // seconds is stored as the extra lifetime.
            int expirationDays = 0;
            int expirationSeconds = 0;
            if (!SBStrUtils.__Global.StringIsEmpty(validTo))
                {
                    try {
                        // The time from now (UTC) to validTo is measured in seconds first and only
                        // then converted to days, because the seconds are kept separately below.
                        expirationSeconds = SBPGPUtils.__Global.GetExpirationTimeInSeconds(SBDateUtils.__Global.DateTimeUtcNow(), ValueUtilities.ParseDateTime(validTo));
                        expirationDays = SBPGPUtils.__Global.ConvertSecondsToDays(expirationSeconds);
                        // A day count below zero means validTo lies in the past and is rejected.
                        // The catch below also intercepts this throw and re-raises the same code
                        // and message, so parse failures and past dates look identical to callers.
                        if (expirationDays < 0)
                            {
                                ValueUtilities.ThrowWithCode(1048577, "Invalid valid to datetime value");
                            }
                    } catch (System.Exception) {
                        ValueUtilities.ThrowWithCode(1048577, "Invalid valid to datetime value");
                    }
                }
            SBPGPKeys.TElPGPSecretKey secretKey = new SBPGPKeys.TElPGPSecretKey();
            try {
                // Hooks the callback so that signatures raised during generation take the
                // SignatureHashAlgorithm setting when one is set.
                secretKey.OnBeforeSign += new SBPGPKeys.TSBPGPBeforeSignEvent(tsbpgpBeforeSignEventCallback);
                // Version 3 generates a single key from one bit length and one algorithm id.
                // Versions 4 and 5 pass two parameter pairs, a primary and a subkey size with
                // their algorithm ids. Strength 1 selects the first parameter set in each case,
                // and any other allowed strength selects the second.
                switch (version) {
                case 3:
                    if (strength == 1)
                        {
                            secretKey.Generate(passphrase, 3072, 1, userName, (byte)version, expirationDays);
                        }
                    else
                        {
                            secretKey.Generate(passphrase, 2048, 1, userName, (byte)version, expirationDays);
                        }
                    break;
                case 4:
                case 5:
                    if (strength == 1)
                        {
                            secretKey.Generate(passphrase, 521, 19, 3072, 2, userName, (byte)version, expirationDays);
                        }
                    else
                        {
                            secretKey.Generate(passphrase, 256, 19, 2048, 2, userName, (byte)version, expirationDays);
                        }
                    break;
                // Version 0 is treated like 6: both pass the literal 6 as the key version, so
                // asking for 0 yields a version 6 key.
                case 0:
                case 6:
                    if (strength == 1)
                        {
                            secretKey.Generate(passphrase, 256, 27, 256, 25, userName, (byte)6, expirationDays);
                        }
                    else
                        {
                            secretKey.Generate(passphrase, 256, 19, 2048, 2, userName, (byte)6, expirationDays);
                        }
                    break;
                }
                // A temporary keyring carries the generated key into UpdateKeyInfo, which builds
                // CurrentKey and the lists from the keyring's first public key.
                SBPGPKeys.TElPGPKeyring keyring = new SBPGPKeys.TElPGPKeyring((SBBaseClasses.Component)null);
                try {
                    keyring.AddSecretKey(secretKey);
                    UpdateKeyInfo(keyring);
                    if (CurrentKey != null)
                        {
                            // Generate received whole days only, so the exact second count is kept
                            // on the wrapper. SignUser prefers it over the day-based expiration
                            // when it is called without validTo.
                            CurrentKey.ExtraLifetimeSeconds = expirationSeconds;
                        }
                } finally {
                    // The temporary keyring and, in the outer finally, the native secret key are
                    // disposed whether or not the steps above succeed.
                    object keyringObject = keyring;
                    ValueUtilities.DisposeAndNull(ref keyringObject);
                    keyring = (SBPGPKeys.TElPGPKeyring)keyringObject;
                }
            } finally {
                object keyObject = secretKey;
                ValueUtilities.DisposeAndNull(ref keyObject);
                secretKey = (SBPGPKeys.TElPGPSecretKey)keyObject;
            }
        }
        /// <summary>
        /// Generates a single key from an algorithm name, an optional curve and a bit length, and
        /// replaces the managed key with it. The expiration handling matches GeneratePair. There is
        /// no user ID or strength check here.
        /// </summary>
        [MethodInfo("CreateKey")]
        public void CreateKey([Label("PGPVersion")] int version, string keyAlgorithm, int keyBits, string validTo, string passphrase) {
            if (!PgpAlgorithmMapper.IsAlgorithmAllowed(version))
                {
                    ValueUtilities.ThrowWithCode(1048577, "Unsupported version");
                }
            int expirationDays = 0;
            int expirationSeconds = 0;
            if (!SBStrUtils.__Global.StringIsEmpty(validTo))
                {
                    try {
                        expirationSeconds = SBPGPUtils.__Global.GetExpirationTimeInSeconds(SBDateUtils.__Global.DateTimeUtcNow(), ValueUtilities.ParseDateTime(validTo));
                        expirationDays = SBPGPUtils.__Global.ConvertSecondsToDays(expirationSeconds);
                        if (expirationDays < 0)
                            {
                                ValueUtilities.ThrowWithCode(1048577, "Invalid valid to datetime value");
                            }
                    } catch (System.Exception) {
                        ValueUtilities.ThrowWithCode(1048577, "Invalid valid to datetime value");
                    }
                }
            string curveName = "";
            // keyAlgorithm may carry a curve after a colon. For example, "X:Y" gives the algorithm
            // name X and the curve name Y, while "X" alone gives X with no curve.
            string[] algorithmParts = ValueUtilities.SplitByChar(keyAlgorithm, ':', true);
            int partCount;
            if (algorithmParts == null)
                {
                    partCount = 0;
                }
            else
                {
                    partCount = algorithmParts.Length;
                }
            int algorithm;
            if (partCount > 0)
                {
                    algorithm = PgpAlgorithmMapper.GetPublicKeyAlgorithmId(algorithmParts[0]);
                    // The part count is read again from the array. It is the same value as above,
                    // and only a second part sets the curve name.
                    if (algorithmParts != null)
                        {
                            partCount = algorithmParts.Length;
                        }
                    else
                        {
                            partCount = 0;
                        }
                    if (partCount > 1)
                        {
                            curveName = algorithmParts[1];
                        }
                }
            else
                {
                    // When splitting yields no parts, the whole input is passed to the mapper,
                    // whose -1 result then raises "Unsupported key algorithm" if it is not a known
                    // name.
                    algorithm = PgpAlgorithmMapper.GetPublicKeyAlgorithmId(keyAlgorithm);
                }
            if (algorithm == -1)
                {
                    ValueUtilities.ThrowWithCode(1048577, "Unsupported key algorithm");
                }
            int keyVersion;
            // Version 0 lets the algorithm choose. Algorithm ids 25 through 28 produce version 6
            // keys, and every other id produces version 4. Any other non-zero version is used as
            // given once IsAlgorithmAllowed has accepted it.
            if (version == 0)
                {
                    bool isVersion6Algorithm = (algorithm == 25) || (algorithm == 26) || (algorithm == 27) || (algorithm == 28);
                    if (isVersion6Algorithm)
                        {
                            keyVersion = 6;
                        }
                    else
                        {
                            keyVersion = 4;
                        }
                }
            else
                {
                    keyVersion = version;
                }
            SBPGPKeys.TElPGPSecretKey secretKey = new SBPGPKeys.TElPGPSecretKey();
            try {
                int curveNameLength;
                if (curveName == null)
                    {
                        curveNameLength = 0;
                    }
                else
                    {
                        curveNameLength = curveName.Length;
                    }
                // The curve is set on the native key only when one was named, before Generate
                // runs.
                if (curveNameLength > 0)
                    {
                        secretKey.Curve = PgpAlgorithmMapper.GetCurveId(curveName);
                    }
                secretKey.Generate(passphrase, keyBits, algorithm, (byte)keyVersion, expirationDays);
                SBPGPKeys.TElPGPKeyring keyring = new SBPGPKeys.TElPGPKeyring((SBBaseClasses.Component)null);
                try {
                    keyring.AddSecretKey(secretKey);
                    UpdateKeyInfo(keyring);
                    if (CurrentKey != null)
                        {
                            // Keeps the exact second count next to the day-rounded expiration, as
                            // in GeneratePair.
                            CurrentKey.ExtraLifetimeSeconds = expirationSeconds;
                        }
                } finally {
                    object keyringObject = keyring;
                    ValueUtilities.DisposeAndNull(ref keyringObject);
                    keyring = (SBPGPKeys.TElPGPKeyring)keyringObject;
                }
            } finally {
                object keyObject = secretKey;
                ValueUtilities.DisposeAndNull(ref keyObject);
                secretKey = (SBPGPKeys.TElPGPSecretKey)keyObject;
            }
        }
        /// <summary>
        /// Adds a user ID with the given name to the managed key and appends a wrapper for it to
        /// UserEntries. Names are compared exactly against the existing user wrappers, and a
        /// duplicate fails before anything is created.
        /// </summary>
        [MethodInfo("CreateUser")]
        public void CreateUser(string userName) {
            if (CurrentKey == null)
                {
                    ValueUtilities.ThrowWithCode(1048578, "No key provided");
                }
            if (ValueUtilities.IsNullOrEmptyString(userName))
                {
                    ValueUtilities.ThrowWithCode(1048577, "The user name is empty");
                }
            int last = UserEntries.Count - 1;
            int index = 0;
            if (index <= last)
                {
                    last++;
                    do
                        {
                            if (SBStrUtils.__Global.StringEquals(userName, UserEntries.GetUserAt(index).UserName))
                                {
                                    ValueUtilities.ThrowWithCode(1048577, "The user with this name already exists");
                                }
                            ++index;
                        } while (index != last);
                }
            SBPGPKeys.TElPGPUserID nativeUser = new SBPGPKeys.TElPGPUserID();
            try {
                nativeUser.Name = userName;
                PgpUserCore user = new PgpUserCore();
                try {
                    // If the wrapper cannot be filled from the native user, it is disposed before
                    // the exception continues, so no half-built wrapper stays alive.
                    user.AssignUser(nativeUser);
                } catch (System.Exception) {
                    object userObject = user;
                    ValueUtilities.DisposeAndNull(ref userObject);
                    user = (PgpUserCore)userObject;
                    throw;
                }
                // The wrapper is appended before the native user is added to the key, keeping
                // UserEntries in the same order as the key's user IDs.
                UserEntries.AppendReference(user);
                // User IDs always go onto the public side. For a secret key that is its PublicKey.
                if (CurrentKey.IsSecret)
                    {
                        ((object)CurrentKey.NativeSecretKey as SBPGPKeys.TElPGPSecretKey).PublicKey.AddUserID(nativeUser);
                    }
                else
                    {
                        ((object)CurrentKey.NativePublicKey as SBPGPKeys.TElPGPPublicKey).AddUserID(nativeUser);
                    }
            } finally {
                // The local native user object is released in every case once it has been added to
                // the key.
                object nativeUserObject = nativeUser;
                ValueUtilities.DisposeAndNull(ref nativeUserObject);
                nativeUser = (SBPGPKeys.TElPGPUserID)nativeUserObject;
            }
        }
        /// <summary>
        /// Generates a new subkey with the primary key's version and attaches it to the managed
        /// key. The algorithm, curve and expiration inputs are parsed exactly as in CreateKey. A
        /// wrapper for the new subkey is appended at the end of SubkeyEntries, matching where the
        /// native subkey is added.
        /// </summary>
        [MethodInfo("CreateSubkey")]
        public void CreateSubkey(string keyAlgorithm, int keyBits, string validTo, string passphrase) {
            if (CurrentKey == null)
                {
                    ValueUtilities.ThrowWithCode(1048578, "No key provided");
                }
            int expirationDays = 0;
            int expirationSeconds = 0;
            if (!SBStrUtils.__Global.StringIsEmpty(validTo))
                {
                    try {
                        expirationSeconds = SBPGPUtils.__Global.GetExpirationTimeInSeconds(SBDateUtils.__Global.DateTimeUtcNow(), ValueUtilities.ParseDateTime(validTo));
                        expirationDays = SBPGPUtils.__Global.ConvertSecondsToDays(expirationSeconds);
                        if (expirationDays < 0)
                            {
                                ValueUtilities.ThrowWithCode(1048577, "Invalid valid to datetime value");
                            }
                    } catch (System.Exception) {
                        ValueUtilities.ThrowWithCode(1048577, "Invalid valid to datetime value");
                    }
                }
            string curveName = "";
            string[] algorithmParts = ValueUtilities.SplitByChar(keyAlgorithm, ':', true);
            int partCount;
            if (algorithmParts == null)
                {
                    partCount = 0;
                }
            else
                {
                    partCount = algorithmParts.Length;
                }
            int algorithm;
            if (partCount > 0)
                {
                    algorithm = PgpAlgorithmMapper.GetPublicKeyAlgorithmId(algorithmParts[0]);
                    if (algorithmParts != null)
                        {
                            partCount = algorithmParts.Length;
                        }
                    else
                        {
                            partCount = 0;
                        }
                    if (partCount > 1)
                        {
                            curveName = algorithmParts[1];
                        }
                }
            else
                {
                    algorithm = PgpAlgorithmMapper.GetPublicKeyAlgorithmId(keyAlgorithm);
                }
            if (algorithm == -1)
                {
                    ValueUtilities.ThrowWithCode(1048577, "Unsupported key algorithm");
                }
            SBPGPKeys.TElPGPSecretSubkey secretSubkey = new SBPGPKeys.TElPGPSecretSubkey();
            try {
                int curveNameLength;
                if (curveName == null)
                    {
                        curveNameLength = 0;
                    }
                else
                    {
                        curveNameLength = curveName.Length;
                    }
                if (curveNameLength > 0)
                    {
                        secretSubkey.Curve = PgpAlgorithmMapper.GetCurveId(curveName);
                    }
                // The subkey takes CurrentKey.Version, so it always matches the version of the key
                // it joins.
                secretSubkey.Generate(passphrase, keyBits, algorithm, (byte)CurrentKey.Version, expirationDays);
                // A secret primary receives the whole secret subkey. A public-only primary
                // receives just the subkey's public half, and its wrapper is built from that half.
                if (CurrentKey.IsSecret)
                    {
                        ((object)CurrentKey.NativeSecretKey as SBPGPKeys.TElPGPSecretKey).AddSubkey(secretSubkey);
                        NativePgpKey secretEntry = new NativePgpKey();
                        // The exact second count is stored on the subkey wrapper, in the same way
                        // as GeneratePair and CreateKey do for the primary key.
                        secretEntry.ExtraLifetimeSeconds = expirationSeconds;
                        secretEntry.ShortKeyIds = UseLongKeyIds;
                        secretEntry.CheckSubkeysFirst = RespectKeyUsage;
                        secretEntry.AssignKey(secretSubkey, (object)CurrentKey.NativeSecretKey as SBPGPKeys.TElPGPSecretKey);
                        SubkeyEntries.AppendReference(secretEntry);
                    }
                else
                    {
                        ((object)CurrentKey.NativePublicKey as SBPGPKeys.TElPGPPublicKey).AddSubkey(secretSubkey.PublicKey);
                        NativePgpKey publicEntry = new NativePgpKey();
                        publicEntry.ExtraLifetimeSeconds = expirationSeconds;
                        publicEntry.ShortKeyIds = UseLongKeyIds;
                        publicEntry.CheckSubkeysFirst = RespectKeyUsage;
                        publicEntry.AssignKey(secretSubkey.PublicKey, (object)CurrentKey.NativePublicKey as SBPGPKeys.TElPGPPublicKey);
                        SubkeyEntries.AppendReference(publicEntry);
                    }
            } finally {
                object subkeyObject = secretSubkey;
                ValueUtilities.DisposeAndNull(ref subkeyObject);
                secretSubkey = (SBPGPKeys.TElPGPSecretSubkey)subkeyObject;
            }
        }
        /// <summary>
        /// Loads keys from a file into a keyring that already holds the current key, then rebuilds
        /// the managed key from the result. The file's existence is checked first only when a name
        /// is given.
        /// </summary>
        [MethodInfo("ImportFromFile")]
        public void ImportFromFile(string fileName) {
            if ((!ValueUtilities.IsNullOrEmptyString(fileName)) && (!System.IO.File.Exists(fileName)))
                {
                    ValueUtilities.ThrowWithCode(27262977, "The keyring file does not exist or cannot be accessed");
                }
            SBPGPKeys.TElPGPKeyring keyring = new SBPGPKeys.TElPGPKeyring((SBBaseClasses.Component)null);
            try {
                // The current key goes into the keyring before loading, so UpdateKeyInfo rebuilds
                // from a keyring that contains both the existing key and whatever the file adds.
                if (CurrentKey != null)
                    {
                        if (CurrentKey.IsSecret)
                            {
                                keyring.AddSecretKey((object)CurrentKey.NativeSecretKey as SBPGPKeys.TElPGPSecretKey);
                            }
                        else
                            {
                                keyring.AddPublicKey((object)CurrentKey.NativePublicKey as SBPGPKeys.TElPGPPublicKey);
                            }
                    }
                // The empty second name and false flag are passed to Load unchanged. Only the
                // given file is read.
                keyring.Load(fileName, "", false);
                // Rebuilding replaces CurrentKey and all three lists from the keyring's first
                // public key.
                UpdateKeyInfo(keyring);
            } finally {
                object keyringObject = keyring;
                ValueUtilities.DisposeAndNull(ref keyringObject);
                keyring = (SBPGPKeys.TElPGPKeyring)keyringObject;
            }
        }
        /// <summary>
        /// Same flow as ImportFromFile, except that the keyring reads the given stream and a null
        /// second stream.
        /// </summary>
        [MethodInfo("ImportFromStream")]
        public void ImportFromStream(System.IO.Stream stream) {
            SBPGPKeys.TElPGPKeyring keyring = new SBPGPKeys.TElPGPKeyring((SBBaseClasses.Component)null);
            try {
                if (CurrentKey != null)
                    {
                        if (CurrentKey.IsSecret)
                            {
                                keyring.AddSecretKey((object)CurrentKey.NativeSecretKey as SBPGPKeys.TElPGPSecretKey);
                            }
                        else
                            {
                                keyring.AddPublicKey((object)CurrentKey.NativePublicKey as SBPGPKeys.TElPGPPublicKey);
                            }
                    }
                keyring.Load(stream, (System.IO.Stream)null, false);
                UpdateKeyInfo(keyring);
            } finally {
                object keyringObject = keyring;
                ValueUtilities.DisposeAndNull(ref keyringObject);
                keyring = (SBPGPKeys.TElPGPKeyring)keyringObject;
            }
        }
        /// <summary>
        /// Copies the bytes into a memory stream and imports them the same way as ImportFromStream.
        /// Null and empty arrays are rejected with "Key data is empty".
        /// </summary>
        [MethodInfo("ImportBytes")]
        public void ImportBytes(byte[] data) {
            int dataLength;
            if (data == null)
                {
                    dataLength = 0;
                }
            else
                {
                    dataLength = data.Length;
                }
            if (dataLength > 0)
                {
                    System.IO.MemoryStream buffer = new System.IO.MemoryStream();
                    try {
                        buffer.Write(data, 0, (data == null) ? 0 : data.Length);
                        // Writing leaves the position at the end, so it is reset to 0 before the
                        // keyring reads the buffer.
                        buffer.Position = 0L;
                        SBPGPKeys.TElPGPKeyring keyring = new SBPGPKeys.TElPGPKeyring((SBBaseClasses.Component)null);
                        try {
                            if (CurrentKey != null)
                                {
                                    if (CurrentKey.IsSecret)
                                        {
                                            keyring.AddSecretKey((object)CurrentKey.NativeSecretKey as SBPGPKeys.TElPGPSecretKey);
                                        }
                                    else
                                        {
                                            keyring.AddPublicKey((object)CurrentKey.NativePublicKey as SBPGPKeys.TElPGPPublicKey);
                                        }
                                }
                            keyring.Load((System.IO.Stream)buffer, (System.IO.Stream)null, false);
                            UpdateKeyInfo(keyring);
                        } finally {
                            object keyringObject = keyring;
                            ValueUtilities.DisposeAndNull(ref keyringObject);
                            keyring = (SBPGPKeys.TElPGPKeyring)keyringObject;
                        }
                    } finally {
                        object bufferObject = buffer;
                        ValueUtilities.DisposeAndNull(ref bufferObject);
                        buffer = (System.IO.MemoryStream)bufferObject;
                    }
                }
            else
                {
                    ValueUtilities.ThrowWithCode(1048577, "Key data is empty");
                }
        }
        /// <summary>
        /// Merges the pinned key into a keyring with the current key and rebuilds the managed key
        /// from it. A pinned subkey is refused.
        /// </summary>
        [MethodInfo("ImportPinned")]
        public void ImportPinned() {
            if (PinnedKey == null)
                {
                    ValueUtilities.ThrowWithCode(1048578, "This operation requires a key to be pinned");
                }
            if (PinnedKey.IsSubkey)
                {
                    ValueUtilities.ThrowWithCode(27262982, "The operation is not supported on a subkey");
                }
            SBPGPKeys.TElPGPKeyring keyring = new SBPGPKeys.TElPGPKeyring((SBBaseClasses.Component)null);
            try {
                if (CurrentKey != null)
                    {
                        if (CurrentKey.IsSecret)
                            {
                                keyring.AddSecretKey((object)CurrentKey.NativeSecretKey as SBPGPKeys.TElPGPSecretKey);
                            }
                        else
                            {
                                keyring.AddPublicKey((object)CurrentKey.NativePublicKey as SBPGPKeys.TElPGPPublicKey);
                            }
                    }
                // The pinned key's secret half is used when present, otherwise its public half. A
                // pinned key with neither fails with "Invalid locked key".
                if (PinnedKey.NativeSecretKey != null)
                    {
                        keyring.AddSecretKey((object)PinnedKey.NativeSecretKey as SBPGPKeys.TElPGPSecretKey);
                    }
                else if (PinnedKey.NativePublicKey != null)
                    {
                        keyring.AddPublicKey((object)PinnedKey.NativePublicKey as SBPGPKeys.TElPGPPublicKey);
                    }
                else
                    {
                        ValueUtilities.ThrowWithCode(27262978, "Invalid locked key");
                    }
                UpdateKeyInfo(keyring);
            } finally {
                object keyringObject = keyring;
                ValueUtilities.DisposeAndNull(ref keyringObject);
                keyring = (SBPGPKeys.TElPGPKeyring)keyringObject;
            }
        }
        /// <summary>
        /// Writes the managed key to a named file. RawKeyFormat selects bare key material.
        /// Otherwise the key is saved through a keyring using the armor, signature and trust
        /// settings. The secret flag chooses between the public and secret parts.
        /// </summary>
        [MethodInfo("ExportToFile")]
        public void ExportToFile(string fileName, bool secret) {
            if (ValueUtilities.IsNullOrEmptyString(fileName))
                {
                    ValueUtilities.ThrowWithCode(1048577, "The filename is not set");
                }
            if (CurrentKey == null)
                {
                    ValueUtilities.ThrowWithCode(1048578, "No key provided");
                }
            if (RawKeyFormat)
                {
                    // Raw output goes through a stream that is disposed in the finally block even
                    // if WriteKeyMaterial throws.
                    System.IO.Stream output = StreamUtils.CreateWriteStream(fileName);
                    try {
                        WriteKeyMaterial(secret, output);
                    } finally {
                        object outputObject = output;
                        ValueUtilities.DisposeAndNull(ref outputObject);
                        output = (System.IO.Stream)outputObject;
                    }
                }
            else
                {
                    SBPGPKeys.TElPGPKeyring keyring = new SBPGPKeys.TElPGPKeyring((SBBaseClasses.Component)null);
                    try {
                        // A secret key goes into the keyring with its secret half and a public key
                        // with its public half.
                        if (CurrentKey.IsSecret)
                            {
                                keyring.AddSecretKey((object)CurrentKey.NativeSecretKey as SBPGPKeys.TElPGPSecretKey);
                            }
                        else
                            {
                                keyring.AddPublicKey((object)CurrentKey.NativePublicKey as SBPGPKeys.TElPGPPublicKey);
                            }
                        string headers = ArmorHeaders;
                        int headersLength;
                        if (headers == null)
                            {
                                headersLength = 0;
                            }
                        else
                            {
                                headersLength = headers.Length;
                            }
                        // Empty armor headers or boundary leave the keyring's own defaults in
                        // place.
                        if (headersLength > 0)
                            {
                                keyring.ArmorHeaders.Text = ArmorHeaders;
                            }
                        string boundary = ArmorBoundary;
                        int boundaryLength;
                        if (boundary == null)
                            {
                                boundaryLength = 0;
                            }
                        else
                            {
                                boundaryLength = boundary.Length;
                            }
                        if (boundaryLength > 0)
                            {
                                keyring.ArmorBoundary = ArmorBoundary;
                            }
                        // Both export flags are copied from the settings on every export, so they
                        // follow SetConfig without needing a reset.
                        keyring.SaveSecretKeySignatures = SaveSecretKeySignatures;
                        keyring.WriteTrust = SaveKeyTrust;
                        // Save takes a public destination first and a secret destination second.
                        // The secret flag gives the file name to one and an empty name to the
                        // other.
                        if (secret)
                            {
                                keyring.Save("", fileName, ArmorOutput);
                            }
                        else
                            {
                                keyring.Save(fileName, "", ArmorOutput);
                            }
                    } finally {
                        object keyringObject = keyring;
                        ValueUtilities.DisposeAndNull(ref keyringObject);
                        keyring = (SBPGPKeys.TElPGPKeyring)keyringObject;
                    }
                }
        }
        /// <summary>
        /// Stream version of ExportToFile with the same raw and keyring paths. The secret flag
        /// decides which of Save's two stream slots receives the caller's stream, and the other
        /// gets null.
        /// </summary>
        [MethodInfo("ExportToStream")]
        public void ExportToStream(System.IO.Stream stream, bool secret) {
            if (CurrentKey == null)
                {
                    ValueUtilities.ThrowWithCode(1048578, "No key provided");
                }
            if (RawKeyFormat)
                {
                    WriteKeyMaterial(secret, stream);
                }
            else
                {
                    SBPGPKeys.TElPGPKeyring keyring = new SBPGPKeys.TElPGPKeyring((SBBaseClasses.Component)null);
                    try {
                        if (CurrentKey.IsSecret)
                            {
                                keyring.AddSecretKey((object)CurrentKey.NativeSecretKey as SBPGPKeys.TElPGPSecretKey);
                            }
                        else
                            {
                                keyring.AddPublicKey((object)CurrentKey.NativePublicKey as SBPGPKeys.TElPGPPublicKey);
                            }
                        string headers = ArmorHeaders;
                        int headersLength;
                        if (headers == null)
                            {
                                headersLength = 0;
                            }
                        else
                            {
                                headersLength = headers.Length;
                            }
                        if (headersLength > 0)
                            {
                                keyring.ArmorHeaders.Text = ArmorHeaders;
                            }
                        string boundary = ArmorBoundary;
                        int boundaryLength;
                        if (boundary == null)
                            {
                                boundaryLength = 0;
                            }
                        else
                            {
                                boundaryLength = boundary.Length;
                            }
                        if (boundaryLength > 0)
                            {
                                keyring.ArmorBoundary = ArmorBoundary;
                            }
                        keyring.SaveSecretKeySignatures = SaveSecretKeySignatures;
                        keyring.WriteTrust = SaveKeyTrust;
                        if (secret)
                            {
                                keyring.Save((System.IO.Stream)null, stream, ArmorOutput);
                            }
                        else
                            {
                                keyring.Save(stream, (System.IO.Stream)null, ArmorOutput);
                            }
                    } finally {
                        object keyringObject = keyring;
                        ValueUtilities.DisposeAndNull(ref keyringObject);
                        keyring = (SBPGPKeys.TElPGPKeyring)keyringObject;
                    }
                }
        }
        /// <summary>
        /// Returns the exported key as a byte array, built the same way as the stream and file
        /// exports. Unlike those two, it refuses a secret export of a public-only key itself,
        /// before choosing a format.
        /// </summary>
        [MethodInfo("ExportBytes")]
        public byte[] ExportBytes(bool secret) {
            if (CurrentKey == null)
                {
                    ValueUtilities.ThrowWithCode(1048578, "No key provided");
                }
            if (secret && (!CurrentKey.IsSecret))
                {
                    ValueUtilities.ThrowWithCode(1048578, "No key provided");
                }
            byte[] result = null;
            if (RawKeyFormat)
                {
                    System.IO.MemoryStream buffer = new System.IO.MemoryStream();
                    try {
                        WriteKeyMaterial(secret, buffer);
                        buffer.Position = 0L;
                        // Resizing the null array to the buffer's length creates a result exactly
                        // as long as the output. For a MemoryStream, one Read from position 0
                        // fills it completely.
                        result = ValueUtilities.ResizeBytes(result, (int)buffer.Length);
                        buffer.Read(result, 0, (result == null) ? 0 : result.Length);
                    } finally {
                        object bufferObject = buffer;
                        ValueUtilities.DisposeAndNull(ref bufferObject);
                        buffer = (System.IO.MemoryStream)bufferObject;
                    }
                }
            else
                {
                    SBPGPKeys.TElPGPKeyring keyring = new SBPGPKeys.TElPGPKeyring((SBBaseClasses.Component)null);
                    System.IO.MemoryStream output = new System.IO.MemoryStream();
                    try {
                        if (CurrentKey.IsSecret)
                            {
                                keyring.AddSecretKey((object)CurrentKey.NativeSecretKey as SBPGPKeys.TElPGPSecretKey);
                            }
                        else
                            {
                                keyring.AddPublicKey((object)CurrentKey.NativePublicKey as SBPGPKeys.TElPGPPublicKey);
                            }
                        string headers = ArmorHeaders;
                        int headersLength;
                        if (headers == null)
                            {
                                headersLength = 0;
                            }
                        else
                            {
                                headersLength = headers.Length;
                            }
                        if (headersLength > 0)
                            {
                                keyring.ArmorHeaders.Text = ArmorHeaders;
                            }
                        string boundary = ArmorBoundary;
                        int boundaryLength;
                        if (boundary == null)
                            {
                                boundaryLength = 0;
                            }
                        else
                            {
                                boundaryLength = boundary.Length;
                            }
                        if (boundaryLength > 0)
                            {
                                keyring.ArmorBoundary = ArmorBoundary;
                            }
                        keyring.SaveSecretKeySignatures = SaveSecretKeySignatures;
                        keyring.WriteTrust = SaveKeyTrust;
                        if (secret)
                            {
                                // The buffer is passed as the secret or the public destination of
                                // Save, matching the secret flag, and is then read back from the
                                // start.
                                keyring.Save((System.IO.Stream)null, (System.IO.Stream)output, ArmorOutput);
                            }
                        else
                            {
                                keyring.Save((System.IO.Stream)output, (System.IO.Stream)null, ArmorOutput);
                            }
                        output.Position = 0L;
                        result = ValueUtilities.ResizeBytes(result, (int)output.Length);
                        output.Read(result, 0, (result == null) ? 0 : result.Length);
                    } finally {
                        object disposable = output;
                        ValueUtilities.DisposeAndNull(ref disposable);
                        output = (System.IO.MemoryStream)disposable;
                        disposable = keyring;
                        ValueUtilities.DisposeAndNull(ref disposable);
                        keyring = (SBPGPKeys.TElPGPKeyring)disposable;
                    }
                }
            return result;
        }
        /// <summary>
        /// Removes the subkey at the index from both the native key and SubkeyEntries. The subkey
        /// is refused while any listed signature targets its key ID. UpdateKeyInfo lists each
        /// subkey's signatures, so a subkey loaded with signatures can only be removed after
        /// RemoveSignature2 has removed them.
        /// </summary>
        [MethodInfo("RemoveSubkey")]
        public void RemoveSubkey2(int index) {
            if (CurrentKey == null)
                {
                    ValueUtilities.ThrowWithCode(1048578, "No key provided");
                }
            if ((index >= 0) && (index < SubkeyEntries.Count))
                {
                    // Every signature entry is checked, and the first whose Target equals this
                    // subkey's KeyId stops the removal before anything changes.
                    int lastSignature = SignatureEntries.Count - 1;
                    int signatureIndex = 0;
                    if (signatureIndex <= lastSignature)
                        {
                            lastSignature++;
                            do
                                {
                                    if (SBStrUtils.__Global.StringEquals(SignatureEntries.ItemAt(signatureIndex).Target, SubkeyEntries.GetKeyAt(index).KeyId))
                                        {
                                            ValueUtilities.ThrowWithCode(1048577, "Cannot remove subkeys with an associated signature");
                                        }
                                    ++signatureIndex;
                                } while (signatureIndex != lastSignature);
                        }
                    // The native subkey is found by Compare against each subkey of the primary, on
                    // the secret or the public side to match CurrentKey, and only the first match
                    // is removed.
                    if (CurrentKey.IsSecret)
                        {
                            SBPGPKeys.TElPGPSecretSubkey secretSubkey = (object)SubkeyEntries.GetKeyAt(index).NativeSecretKey as SBPGPKeys.TElPGPSecretSubkey;
                            SBPGPKeys.TElPGPSecretKey secretKey = (object)CurrentKey.NativeSecretKey as SBPGPKeys.TElPGPSecretKey;
                            int last = secretKey.SubkeyCount - 1;
                            int subkeyIndex = 0;
                            if (subkeyIndex <= last)
                                {
                                    last++;
                                    do
                                        {
                                            if (secretSubkey.Compare(secretKey[subkeyIndex]))
                                                {
                                                    secretKey.RemoveSubkey(subkeyIndex);
                                                    break;
                                                }
                                            ++subkeyIndex;
                                        } while (subkeyIndex != last);
                                }
                        }
                    else
                        {
                            SBPGPKeys.TElPGPPublicSubkey publicSubkey = (object)SubkeyEntries.GetKeyAt(index).NativePublicKey as SBPGPKeys.TElPGPPublicSubkey;
                            SBPGPKeys.TElPGPPublicKey publicKey = (object)CurrentKey.NativePublicKey as SBPGPKeys.TElPGPPublicKey;
                            int last = publicKey.SubkeyCount - 1;
                            int subkeyIndex = 0;
                            if (subkeyIndex <= last)
                                {
                                    last++;
                                    do
                                        {
                                            if (publicSubkey.Compare(publicKey[subkeyIndex]))
                                                {
                                                    publicKey.RemoveSubkey(subkeyIndex);
                                                    break;
                                                }
                                            ++subkeyIndex;
                                        } while (subkeyIndex != last);
                                }
                        }
                    // The wrapper is removed last, after the native change, which keeps the list
                    // index aligned with the native subkeys.
                    SubkeyEntries.RemoveAt(index);
                }
            else
                {
                    ValueUtilities.ThrowWithCode(1048577, "Invalid subkey index");
                }
        }
        /// <summary>
        /// Removes the user ID at the index from both the native key and UserEntries. As with
        /// subkeys, it is refused while any signature entry targets the user's name.
        /// </summary>
        [MethodInfo("RemoveUser")]
        public void RemoveUser(int index) {
            if (CurrentKey == null)
                {
                    ValueUtilities.ThrowWithCode(1048578, "No key provided");
                }
            if ((index >= 0) && (index < UserEntries.Count))
                {
                    int lastSignature = SignatureEntries.Count - 1;
                    int signatureIndex = 0;
                    if (signatureIndex <= lastSignature)
                        {
                            lastSignature++;
                            do
                                {
                                    if (SBStrUtils.__Global.StringEquals(SignatureEntries.ItemAt(signatureIndex).Target, UserEntries.GetUserAt(index).UserName))
                                        {
                                            ValueUtilities.ThrowWithCode(1048577, "Cannot remove users with an associated signature");
                                        }
                                    ++signatureIndex;
                                } while (signatureIndex != lastSignature);
                        }
                    // The native user object held by the wrapper is the one removed from the key,
                    // on the public side for both secret and public keys.
                    SBPGPKeys.TElPGPUserID nativeUser = UserEntries.GetUserAt(index).NativeUser;
                    if (CurrentKey.IsSecret)
                        {
                            ((object)CurrentKey.NativeSecretKey as SBPGPKeys.TElPGPSecretKey).PublicKey.RemoveUserID(nativeUser);
                        }
                    else
                        {
                            ((object)CurrentKey.NativePublicKey as SBPGPKeys.TElPGPPublicKey).RemoveUserID(nativeUser);
                        }
                    UserEntries.RemoveAt(index);
                }
            else
                {
                    ValueUtilities.ThrowWithCode(1048577, "Invalid user index");
                }
        }
        /// <summary>
        /// Removes one signature from the native object that carries it and from SignatureEntries.
        /// The owner is found from the signature's class and the entry's Target: a user name for
        /// classes 16 to 19, a user name, subkey ID or the key itself for 48, a subkey ID for 24
        /// and 40, and the key itself for any other class.
        /// </summary>
        [MethodInfo("RemoveSignature")]
        public void RemoveSignature2(int index) {
            if (CurrentKey == null)
                {
                    ValueUtilities.ThrowWithCode(1048578, "No key provided");
                }
            if ((index >= 0) && (index < SignatureEntries.Count))
                {
                    SBPGPKeys.TElPGPSignature nativeSignature = SignatureEntries.ItemAt(index).NativeSignature;
                    SBPGPKeys.TElPGPPublicKey publicKey;
                    if (CurrentKey.IsSecret)
                        {
                            publicKey = ((object)CurrentKey.NativeSecretKey as SBPGPKeys.TElPGPSecretKey).PublicKey;
                        }
                    else
                        {
                            publicKey = (object)CurrentKey.NativePublicKey as SBPGPKeys.TElPGPPublicKey;
                        }
                    // Classes 16 to 19 are treated as user ID certifications. The first user ID
                    // whose name equals Target has the signature removed.
                    int signatureClass = nativeSignature.SignatureClass;
                    bool isUserCertification = (signatureClass == 16) || (signatureClass == 17) || (signatureClass == 18) || (signatureClass == 19);
                    if (isUserCertification)
                        {
                            int last = publicKey.UserIDCount - 1;
                            int userIndex = 0;
                            if (userIndex <= last)
                                {
                                    last++;
                                    do
                                        {
                                            if (SBStrUtils.__Global.StringEquals(publicKey.get_UserIDs(userIndex).Name, SignatureEntries.ItemAt(index).Target))
                                                {
                                                    publicKey.get_UserIDs(userIndex).RemoveSignature(nativeSignature);
                                                    break;
                                                }
                                            ++userIndex;
                                        } while (userIndex != last);
                                }
                        }
                    else if (nativeSignature.SignatureClass == 48)
                        {
                            // Class 48 is looked for on user IDs first. When no user name matches,
                            // the subkeys are searched by ID, and when neither matches it is
                            // removed from the key itself.
                            bool removed = false;
                            int last = publicKey.UserIDCount - 1;
                            int userIndex = 0;
                            if (userIndex <= last)
                                {
                                    last++;
                                    do
                                        {
                                            if (SBStrUtils.__Global.StringEquals(publicKey.get_UserIDs(userIndex).Name, SignatureEntries.ItemAt(index).Target))
                                                {
                                                    removed = true;
                                                    publicKey.get_UserIDs(userIndex).RemoveSignature(nativeSignature);
                                                    break;
                                                }
                                            ++userIndex;
                                        } while (userIndex != last);
                                }
                            if (!removed)
                                {
                                    last = publicKey.SubkeyCount - 1;
                                    int subkeyIndex = 0;
                                    if (subkeyIndex <= last)
                                        {
                                            last++;
                                            do
                                                {
                                                    // Subkey IDs are rendered with KeyID2Str, with true
                                                    // as its second argument, so they can be compared as
                                                    // strings with the Target recorded in the list.
                                                    string subkeyId = SBPGPUtils.__Global.KeyID2Str(publicKey[subkeyIndex].KeyID(), true);
                                                    if (SBStrUtils.__Global.StringEquals(subkeyId, SignatureEntries.ItemAt(index).Target))
                                                        {
                                                            removed = true;
                                                            publicKey[subkeyIndex].RemoveSignature(nativeSignature);
                                                            break;
                                                        }
                                                    ++subkeyIndex;
                                                } while (subkeyIndex != last);
                                        }
                                }
                            if (!removed)
                                {
                                    publicKey.RemoveSignature(nativeSignature);
                                }
                        }
                    else
                        {
                            signatureClass = nativeSignature.SignatureClass;
                            // Classes 24 and 40 are looked up only among the subkeys, by the same
                            // ID string comparison.
                            bool isSubkeySignature = (signatureClass == 24) || (signatureClass == 40);
                            if (isSubkeySignature)
                                {
                                    int last = publicKey.SubkeyCount - 1;
                                    int subkeyIndex = 0;
                                    if (subkeyIndex <= last)
                                        {
                                            last++;
                                            do
                                                {
                                                    string subkeyId = SBPGPUtils.__Global.KeyID2Str(publicKey[subkeyIndex].KeyID(), true);
                                                    if (SBStrUtils.__Global.StringEquals(subkeyId, SignatureEntries.ItemAt(index).Target))
                                                        {
                                                            publicKey[subkeyIndex].RemoveSignature(nativeSignature);
                                                            break;
                                                        }
                                                    ++subkeyIndex;
                                                } while (subkeyIndex != last);
                                        }
                                }
                            else
                                {
                                    publicKey.RemoveSignature(nativeSignature);
                                }
                        }
                    // The list entry is removed after the native removal, keeping indexes of later
                    // entries aligned with their native order.
                    SignatureEntries.RemoveAt(index);
                }
            else
                {
                    ValueUtilities.ThrowWithCode(1048577, "Signature index is out of bounds");
                }
        }
        /// <summary>
        /// Tests a passphrase against the secret key selected by SubkeyIndex. With the default -1,
        /// the result is true only if the primary key and every subkey accept it. For example, with
        /// two subkeys the result is primary and sub0 and sub1, and once one check fails the rest
        /// are skipped.
        /// </summary>
        [MethodInfo("CheckPassphrase")]
        public bool CheckPassphrase(string passphrase) {
            if (CurrentKey == null)
                {
                    ValueUtilities.ThrowWithCode(1048578, "No key provided");
                }
            if (!CurrentKey.IsSecret)
                {
                    ValueUtilities.ThrowWithCode(27262980, "No secret key is available");
                }
            bool result;
            if (SubkeyIndex < 0)
                {
                    result = CommonHelpers.CheckKeyPassphrase(CurrentKey.NativeSecretKey, passphrase);
                    // Only -1 extends the check to the subkeys. Any other negative index tests the
                    // primary key alone.
                    if (result && (SubkeyIndex == -1))
                        {
                            int last = ((object)CurrentKey.NativeSecretKey as SBPGPKeys.TElPGPSecretKey).SubkeyCount - 1;
                            int index = 0;
                            if (index <= last)
                                {
                                    last++;
                                    do
                                        {
                                            result = result && CommonHelpers.CheckKeyPassphrase(((object)CurrentKey.NativeSecretKey as SBPGPKeys.TElPGPSecretKey)[index], passphrase);
                                            ++index;
                                        } while (index != last);
                                }
                        }
                }
            else
                {
                    // A non-negative index is checked against the native subkey count, not
                    // SubkeyEntries, before that subkey is tested.
                    if (SubkeyIndex >= ((object)CurrentKey.NativeSecretKey as SBPGPKeys.TElPGPSecretKey).SubkeyCount)
                        {
                            ValueUtilities.ThrowWithCode(1048578, "No key provided");
                        }
                    result = CommonHelpers.CheckKeyPassphrase(((object)CurrentKey.NativeSecretKey as SBPGPKeys.TElPGPSecretKey)[SubkeyIndex], passphrase);
                }
            return result;
        }
        /// <summary>
        /// Re-encrypts the secret key selected by SubkeyIndex under a new passphrase, using normal
        /// protection. Each key first gets the old passphrase and is then changed, so with the
        /// default -1 the primary key changes before the subkeys. A failure on a later subkey
        /// leaves the earlier keys already using the new passphrase.
        /// </summary>
        [MethodInfo("ChangePassphrase")]
        public void ChangePassphrase2(string oldPassphrase, string newPassphrase) {
            if (CurrentKey == null)
                {
                    ValueUtilities.ThrowWithCode(1048578, "No key provided");
                }
            if (!CurrentKey.IsSecret)
                {
                    ValueUtilities.ThrowWithCode(27262980, "No secret key is available");
                }
            if (SubkeyIndex < 0)
                {
                    // The old passphrase has to be set on the native key before ChangePassphrase
                    // can unlock it.
                    CurrentKey.NativeSecretKey.Passphrase = oldPassphrase;
                    CurrentKey.NativeSecretKey.ChangePassphrase(newPassphrase, SBPGPConstants.TSBPGPProtectionType.ptNormal);
                    // As in CheckPassphrase, only -1 goes on to the subkeys, and any other
                    // negative value stops after the primary key.
                    if (SubkeyIndex == -1)
                        {
                            int last = ((object)CurrentKey.NativeSecretKey as SBPGPKeys.TElPGPSecretKey).SubkeyCount - 1;
                            int index = 0;
                            if (index <= last)
                                {
                                    last++;
                                    do
                                        {
                                            ((object)CurrentKey.NativeSecretKey as SBPGPKeys.TElPGPSecretKey)[index].Passphrase = oldPassphrase;
                                            ((object)CurrentKey.NativeSecretKey as SBPGPKeys.TElPGPSecretKey)[index].ChangePassphrase(newPassphrase, SBPGPConstants.TSBPGPProtectionType.ptNormal);
                                            ++index;
                                        } while (index != last);
                                }
                        }
                }
            else
                {
                    // A subkey index past the native subkey count raises "No key provided" before
                    // any passphrase is changed.
                    if (SubkeyIndex >= ((object)CurrentKey.NativeSecretKey as SBPGPKeys.TElPGPSecretKey).SubkeyCount)
                        {
                            ValueUtilities.ThrowWithCode(1048578, "No key provided");
                        }
                    ((object)CurrentKey.NativeSecretKey as SBPGPKeys.TElPGPSecretKey)[SubkeyIndex].Passphrase = oldPassphrase;
                    ((object)CurrentKey.NativeSecretKey as SBPGPKeys.TElPGPSecretKey)[SubkeyIndex].ChangePassphrase(newPassphrase, SBPGPConstants.TSBPGPProtectionType.ptNormal);
                }
        }
        /// <summary>
        /// Works like ChangePassphrase2, but also sets the protection type, encryption algorithm
        /// and hash algorithm. The three names are mapped to ids inside each call, and the same
        /// SubkeyIndex scope and order apply.
        /// </summary>
        [MethodInfo("ChangeProtection")]
        public void ChangeProtection2(string oldPassphrase, string newPassphrase, [Label("PGPProtectionType")] int protectionType, string encryptionAlgorithm, string hashAlgorithm) {
            if (CurrentKey == null)
                {
                    ValueUtilities.ThrowWithCode(1048578, "No key provided");
                }
            if (!CurrentKey.IsSecret)
                {
                    ValueUtilities.ThrowWithCode(27262980, "No secret key is available");
                }
            if (SubkeyIndex < 0)
                {
                    CurrentKey.NativeSecretKey.Passphrase = oldPassphrase;
                    // The mapper turns protectionType, encryptionAlgorithm and hashAlgorithm into
                    // the values ChangeProtection takes. The same four arguments are repeated for
                    // each subkey below.
                    CurrentKey.NativeSecretKey.ChangeProtection(newPassphrase, PgpAlgorithmMapper.SetProtectionType(protectionType), PgpAlgorithmMapper.GetSymmetricAlgorithmId(encryptionAlgorithm), PgpAlgorithmMapper.GetHashAlgorithmId(hashAlgorithm));
                    if (SubkeyIndex == -1)
                        {
                            int last = ((object)CurrentKey.NativeSecretKey as SBPGPKeys.TElPGPSecretKey).SubkeyCount - 1;
                            int index = 0;
                            if (index <= last)
                                {
                                    last++;
                                    do
                                        {
                                            ((object)CurrentKey.NativeSecretKey as SBPGPKeys.TElPGPSecretKey)[index].Passphrase = oldPassphrase;
                                            ((object)CurrentKey.NativeSecretKey as SBPGPKeys.TElPGPSecretKey)[index].ChangeProtection(newPassphrase, PgpAlgorithmMapper.SetProtectionType(protectionType), PgpAlgorithmMapper.GetSymmetricAlgorithmId(encryptionAlgorithm), PgpAlgorithmMapper.GetHashAlgorithmId(hashAlgorithm));
                                            ++index;
                                        } while (index != last);
                                }
                        }
                }
            else
                {
                    if (SubkeyIndex >= ((object)CurrentKey.NativeSecretKey as SBPGPKeys.TElPGPSecretKey).SubkeyCount)
                        {
                            ValueUtilities.ThrowWithCode(1048578, "No key provided");
                        }
                    ((object)CurrentKey.NativeSecretKey as SBPGPKeys.TElPGPSecretKey)[SubkeyIndex].Passphrase = oldPassphrase;
                    ((object)CurrentKey.NativeSecretKey as SBPGPKeys.TElPGPSecretKey)[SubkeyIndex].ChangeProtection(newPassphrase, PgpAlgorithmMapper.SetProtectionType(protectionType), PgpAlgorithmMapper.GetSymmetricAlgorithmId(encryptionAlgorithm), PgpAlgorithmMapper.GetHashAlgorithmId(hashAlgorithm));
                }
        }
        /// <summary>
        /// Adds a signature by SigningKey directly on the managed key. It sets creation and
        /// expiration times, an optional key expiration, preferred algorithms, key flags and hash,
        /// stores the signature on the public key, and lists it with the primary key's ID as
        /// Target. The preferredAlgs and keyFlags come from the arguments, not from the stored
        /// settings.
        /// </summary>
        [MethodInfo("SignKey")]
        public void SignKey(string validTo, string hashAlgorithm, string preferredAlgs, int keyFlags) {
            if (CurrentKey == null)
                {
                    ValueUtilities.ThrowWithCode(1048578, "No key provided");
                }
            if (SigningKey == null)
                {
                    ValueUtilities.ThrowWithCode(1048578, "No signing key provided");
                }
            if (!SigningKey.IsSecret)
                {
                    ValueUtilities.ThrowWithCode(27262978, "Invalid signing key");
                }
            int keyExpiration = 0;
            // Without validTo, the key expiration is taken from the key's own expiration value
            // converted from days to seconds. A key without one gets no key-expiration time.
            if (SBStrUtils.__Global.StringIsEmpty(validTo))
                {
                    if (CurrentKey.ExpirationValue() > 0)
                        {
                            keyExpiration = SBPGPUtils.__Global.ConvertDaysToSeconds(CurrentKey.ExpirationValue());
                        }
                    else
                        {
                            keyExpiration = 0;
                        }
                }
            else
                {
                    try {
                        // An explicit validTo is turned into seconds from now. A past date gives a
                        // negative value, which is rejected through the same catch-and-rethrow as
                        // in GeneratePair.
                        keyExpiration = SBPGPUtils.__Global.GetExpirationTimeInSeconds(SBDateUtils.__Global.DateTimeUtcNow(), ValueUtilities.ParseDateTime(validTo));
                        if (keyExpiration < 0)
                            {
                                ValueUtilities.ThrowWithCode(1048577, "Invalid valid to datetime value");
                            }
                    } catch (System.Exception) {
                        ValueUtilities.ThrowWithCode(1048577, "Invalid valid to datetime value");
                    }
                }
            int hashAlgorithmId;
            // An empty hash name leaves the library's default in place (-1 means unset). A name
            // the mapper does not know fails instead of being ignored.
            if (!SBStrUtils.__Global.StringIsEmpty(hashAlgorithm))
                {
                    hashAlgorithmId = PgpAlgorithmMapper.GetHashAlgorithmId(hashAlgorithm);
                    if (hashAlgorithmId == -1)
                        {
                            ValueUtilities.ThrowWithCode(1048577, "Unsupported hash algorithm");
                        }
                }
            else
                {
                    hashAlgorithmId = -1;
                }
            SBPGPKeys.TElPGPPublicKey publicKey;
            // Signatures are always attached to the public side of the managed key, taken from
            // PublicKey when the key is secret.
            if (CurrentKey.IsSecret)
                {
                    publicKey = ((object)CurrentKey.NativeSecretKey as SBPGPKeys.TElPGPSecretKey).PublicKey;
                }
            else
                {
                    publicKey = (object)CurrentKey.NativePublicKey as SBPGPKeys.TElPGPPublicKey;
                }
            SBPGPKeys.TElPGPSignature signature = new SBPGPKeys.TElPGPSignature();
            try {
                // A set SignatureCreationTime backdates or forward-dates the signature. Otherwise
                // the current UTC time is used.
                if (!SBStrUtils.__Global.StringIsEmpty(SignatureCreationTime))
                    {
                        signature.CreationTime = ValueUtilities.ParseDateTime(SignatureCreationTime);
                    }
                else
                    {
                        signature.CreationTime = SBDateUtils.__Global.DateTimeUtcNow();
                    }
                if (SignatureExpirationTime > 0)
                    {
                        signature.ExpirationTime = SignatureExpirationTime;
                    }
                // The key expiration is written only when positive, so 0 leaves the signature
                // without a key-expiration time.
                if (keyExpiration > 0)
                    {
                        signature.KeyExpirationTime = keyExpiration;
                    }
                // Both helpers are no-ops for an empty list or a zero mask, so callers can pass
                // empty values to leave those subpackets out.
                SetSignaturePreferredAlgs(signature, preferredAlgs);
                SetSignatureKeyFlags(signature, keyFlags);
                if (hashAlgorithmId != -1)
                    {
                        signature.HashAlgorithm = hashAlgorithmId;
                    }
                // The `is` tests are true only for non-null objects of those types. DirectSign is
                // chosen when the signing key's native secret is a primary TElPGPSecretKey, and
                // the general Sign overload is used otherwise, for example for a signing subkey.
                bool directSign = ((object)SigningKey.NativeSecretKey is SBPGPKeys.TElPGPSecretKey) && ((object)publicKey is SBPGPKeys.TElPGPPublicKey);
                try {
                    if (directSign)
                        {
                            SigningKey.NativeSecretKey.DirectSign(publicKey, signature);
                        }
                    else
                        {
                            SigningKey.NativeSecretKey.Sign((SBPGPKeys.TElPGPCustomPublicKey)publicKey, signature, (SBPGPKeys.TElPGPSignature)null);
                        }
                } catch (System.Exception) {
                    // On any signing failure with a handler present, the handler is asked for a
                    // passphrase through one-element boxes, prefilled with the current passphrase
                    // and a false cancel flag. The signature is then retried exactly once, and a
                    // second failure propagates.
                    if (PassphraseHandler != null)
                        {
                            string[] passphraseBox = ValueUtilities.PackString(SigningKey.Passphrase);
                            bool[] cancelBox = ValueUtilities.PackBool(false);
                            PassphraseHandler.FireKeyPassphraseNeeded(SigningKey.KeyId, SigningKey.UserNameProperty, !SigningKey.IsSubkey, passphraseBox, cancelBox);
                            // If the handler sets the cancel flag, the original exception is
                            // rethrown and the passphrase is left unchanged.
                            if (ValueUtilities.UnpackBool(cancelBox))
                                {
                                    throw;
                                }
                            // The returned passphrase is kept on the signing key, so later
                            // operations use it without asking again.
                            SigningKey.Passphrase = ValueUtilities.UnpackString(passphraseBox);
                            if (directSign)
                                {
                                    SigningKey.NativeSecretKey.DirectSign(publicKey, signature);
                                }
                            else
                                {
                                    SigningKey.NativeSecretKey.Sign((SBPGPKeys.TElPGPCustomPublicKey)publicKey, signature, (SBPGPKeys.TElPGPSignature)null);
                                }
                        }
                    else
                        {
                            throw;
                        }
                }
                // AddSignature returns the stored signature's index, which is used to read back
                // the stored signature for the new list entry.
                int signatureIndex = publicKey.AddSignature(signature);
                PgpSignatureCore entry = new PgpSignatureCore();
                entry.AssignSignature(publicKey.get_Signatures(signatureIndex), CurrentKey.KeyId, false);
                SignatureEntries.AppendReference(entry);
            } finally {
                // The local signature object is disposed in every case once its contents have been
                // added to the key, or once signing has failed.
                object signatureObject = signature;
                ValueUtilities.DisposeAndNull(ref signatureObject);
                signature = (SBPGPKeys.TElPGPSignature)signatureObject;
            }
        }
        /// <summary>
        /// Certifies the user ID at the index with SigningKey. The certification type must be 0 to
        /// 3. It marks the user as primary when asked, consumes the stored KeyFlags and
        /// PreferredAlgs settings, and lists the signature with the user's name as Target.
        /// </summary>
        [MethodInfo("SignUser")]
        public void SignUser(int userIndex, string validTo, string hashAlgorithm, bool primaryUser, int certificationType) {
            if (CurrentKey == null)
                {
                    ValueUtilities.ThrowWithCode(1048578, "No key provided");
                }
            if (SigningKey == null)
                {
                    ValueUtilities.ThrowWithCode(1048578, "No signing key provided");
                }
            if (!SigningKey.IsSecret)
                {
                    ValueUtilities.ThrowWithCode(27262978, "Invalid signing key");
                }
            // The index is checked against UserEntries but used on the native user list, which
            // relies on both being in the same order.
            if ((userIndex < 0) || (userIndex >= UserEntries.Count))
                {
                    ValueUtilities.ThrowWithCode(1048577, "Invalid user index");
                }
            int certification;
            // Each accepted value passes through unchanged. Any other value fails with "Invalid
            // user certification type" before anything is built.
            switch (certificationType) {
            case 0:
                certification = 0;
                break;
            case 1:
                certification = 1;
                break;
            case 2:
                certification = 2;
                break;
            case 3:
                certification = 3;
                break;
            default:
                certification = 0;
                ValueUtilities.ThrowWithCode(1048577, "Invalid user certification type");
                break;
            }
            int keyExpiration = 0;
            if (SBStrUtils.__Global.StringIsEmpty(validTo))
                {
                    // Without validTo, the exact seconds stored by GeneratePair, CreateKey or
                    // CreateSubkey come first. The key's expiration in days is used only when no
                    // such value is stored.
                    if (CurrentKey.ExtraLifetimeSeconds > 0)
                        {
                            keyExpiration = CurrentKey.ExtraLifetimeSeconds;
                        }
                    else if (CurrentKey.ExpirationValue() > 0)
                        {
                            keyExpiration = SBPGPUtils.__Global.ConvertDaysToSeconds(CurrentKey.ExpirationValue());
                        }
                    else
                        {
                            keyExpiration = 0;
                        }
                }
            else
                {
                    try {
                        keyExpiration = SBPGPUtils.__Global.GetExpirationTimeInSeconds(SBDateUtils.__Global.DateTimeUtcNow(), ValueUtilities.ParseDateTime(validTo));
                        if (keyExpiration < 0)
                            {
                                ValueUtilities.ThrowWithCode(1048577, "Invalid valid to datetime value");
                            }
                    } catch (System.Exception) {
                        ValueUtilities.ThrowWithCode(1048577, "Invalid valid to datetime value");
                    }
                }
            int hashAlgorithmId;
            if (!SBStrUtils.__Global.StringIsEmpty(hashAlgorithm))
                {
                    hashAlgorithmId = PgpAlgorithmMapper.GetHashAlgorithmId(hashAlgorithm);
                    if (hashAlgorithmId == -1)
                        {
                            ValueUtilities.ThrowWithCode(1048577, "Unsupported hash algorithm");
                        }
                }
            else
                {
                    hashAlgorithmId = -1;
                }
            SBPGPKeys.TElPGPPublicKey publicKey;
            if (CurrentKey.IsSecret)
                {
                    publicKey = ((object)CurrentKey.NativeSecretKey as SBPGPKeys.TElPGPSecretKey).PublicKey;
                }
            else
                {
                    publicKey = (object)CurrentKey.NativePublicKey as SBPGPKeys.TElPGPPublicKey;
                }
            SBPGPKeys.TElPGPSignature signature = new SBPGPKeys.TElPGPSignature();
            try {
                if (!SBStrUtils.__Global.StringIsEmpty(SignatureCreationTime))
                    {
                        signature.CreationTime = ValueUtilities.ParseDateTime(SignatureCreationTime);
                    }
                else
                    {
                        signature.CreationTime = SBDateUtils.__Global.DateTimeUtcNow();
                    }
                if (SignatureExpirationTime > 0)
                    {
                        signature.ExpirationTime = SignatureExpirationTime;
                    }
                if (keyExpiration > 0)
                    {
                        signature.KeyExpirationTime = keyExpiration;
                    }
                // The primary-user flag is written on every user signature, false included.
                signature.PrimaryUserID = primaryUser;
                // Stored key flags are applied once and then reset to 0, so a second SignUser call
                // does not repeat them unless they are set again.
                if (KeyFlags != 0)
                    {
                        SetSignatureKeyFlags(signature, KeyFlags);
                        KeyFlags = 0;
                    }
                string preferred = PreferredAlgs;
                int preferredLength;
                if (preferred == null)
                    {
                        preferredLength = 0;
                    }
                else
                    {
                        preferredLength = preferred.Length;
                    }
                // Stored preferred algorithms are likewise applied once and then cleared.
                if (preferredLength > 0)
                    {
                        SetSignaturePreferredAlgs(signature, PreferredAlgs);
                        PreferredAlgs = "";
                    }
                if (hashAlgorithmId != -1)
                    {
                        signature.HashAlgorithm = hashAlgorithmId;
                    }
                try {
                    // The user-certification overload of Sign receives the key, the user ID and
                    // the certification type. The retry below repeats this same call.
                    SigningKey.NativeSecretKey.Sign(publicKey, (SBPGPKeys.TElPGPCustomUser)publicKey.get_UserIDs(userIndex), signature, certification);
                } catch (System.Exception) {
                    if (PassphraseHandler != null)
                        {
                            string[] passphraseBox = ValueUtilities.PackString(SigningKey.Passphrase);
                            bool[] cancelBox = ValueUtilities.PackBool(false);
                            PassphraseHandler.FireKeyPassphraseNeeded(SigningKey.KeyId, SigningKey.UserNameProperty, !SigningKey.IsSubkey, passphraseBox, cancelBox);
                            if (ValueUtilities.UnpackBool(cancelBox))
                                {
                                    throw;
                                }
                            SigningKey.Passphrase = ValueUtilities.UnpackString(passphraseBox);
                            SigningKey.NativeSecretKey.Sign(publicKey, (SBPGPKeys.TElPGPCustomUser)publicKey.get_UserIDs(userIndex), signature, certification);
                        }
                    else
                        {
                            throw;
                        }
                }
                // The signature is stored on the user ID, not on the key, and its list entry is
                // targeted by the user name.
                int signatureIndex = publicKey.get_UserIDs(userIndex).AddSignature(signature);
                PgpSignatureCore entry = new PgpSignatureCore();
                entry.AssignSignature(publicKey.get_UserIDs(userIndex)[signatureIndex], publicKey.get_UserIDs(userIndex).Name, false);
                SignatureEntries.AppendReference(entry);
            } finally {
                object signatureObject = signature;
                ValueUtilities.DisposeAndNull(ref signatureObject);
                signature = (SBPGPKeys.TElPGPSignature)signatureObject;
            }
        }
        /// <summary>
        /// Signs the subkey at the index with SigningKey, with the same time, expiration and hash
        /// rules as SignKey. preferredAlgs and keyFlags come from the arguments. The stored
        /// signature is listed with the subkey wrapper's KeyId as Target.
        /// </summary>
        [MethodInfo("SignSubkey")]
        public void SignSubkey(int subkeyIndex, string validTo, string hashAlgorithm, string preferredAlgs, int keyFlags) {
            if (CurrentKey == null)
                {
                    ValueUtilities.ThrowWithCode(1048578, "No key provided");
                }
            if (SigningKey == null)
                {
                    ValueUtilities.ThrowWithCode(1048578, "No signing key provided");
                }
            if (!SigningKey.IsSecret)
                {
                    ValueUtilities.ThrowWithCode(27262978, "Invalid signing key");
                }
            // The index is checked against SubkeyEntries and then used on the native subkeys,
            // relying on the two lists having the same order.
            if ((subkeyIndex < 0) || (subkeyIndex >= SubkeyEntries.Count))
                {
                    ValueUtilities.ThrowWithCode(1048577, "Invalid subkey index");
                }
            int keyExpiration = 0;
            if (SBStrUtils.__Global.StringIsEmpty(validTo))
                {
                    if (CurrentKey.ExpirationValue() > 0)
                        {
                            keyExpiration = SBPGPUtils.__Global.ConvertDaysToSeconds(CurrentKey.ExpirationValue());
                        }
                    else
                        {
                            keyExpiration = 0;
                        }
                }
            else
                {
                    try {
                        keyExpiration = SBPGPUtils.__Global.GetExpirationTimeInSeconds(SBDateUtils.__Global.DateTimeUtcNow(), ValueUtilities.ParseDateTime(validTo));
                        if (keyExpiration < 0)
                            {
                                ValueUtilities.ThrowWithCode(1048577, "Invalid valid to datetime value");
                            }
                    } catch (System.Exception) {
                        ValueUtilities.ThrowWithCode(1048577, "Invalid valid to datetime value");
                    }
                }
            int hashAlgorithmId;
            if (!SBStrUtils.__Global.StringIsEmpty(hashAlgorithm))
                {
                    hashAlgorithmId = PgpAlgorithmMapper.GetHashAlgorithmId(hashAlgorithm);
                    if (hashAlgorithmId == -1)
                        {
                            ValueUtilities.ThrowWithCode(1048577, "Unsupported hash algorithm");
                        }
                }
            else
                {
                    hashAlgorithmId = -1;
                }
            SBPGPKeys.TElPGPPublicKey publicKey;
            if (CurrentKey.IsSecret)
                {
                    publicKey = ((object)CurrentKey.NativeSecretKey as SBPGPKeys.TElPGPSecretKey).PublicKey;
                }
            else
                {
                    publicKey = (object)CurrentKey.NativePublicKey as SBPGPKeys.TElPGPPublicKey;
                }
            SBPGPKeys.TElPGPSignature signature = new SBPGPKeys.TElPGPSignature();
            try {
                if (!SBStrUtils.__Global.StringIsEmpty(SignatureCreationTime))
                    {
                        signature.CreationTime = ValueUtilities.ParseDateTime(SignatureCreationTime);
                    }
                else
                    {
                        signature.CreationTime = SBDateUtils.__Global.DateTimeUtcNow();
                    }
                if (SignatureExpirationTime > 0)
                    {
                        signature.ExpirationTime = SignatureExpirationTime;
                    }
                if (keyExpiration > 0)
                    {
                        signature.KeyExpirationTime = keyExpiration;
                    }
                SetSignaturePreferredAlgs(signature, preferredAlgs);
                SetSignatureKeyFlags(signature, keyFlags);
                if (hashAlgorithmId != -1)
                    {
                        signature.HashAlgorithm = hashAlgorithmId;
                    }
                try {
                    // The general Sign overload is given the subkey's public key and no earlier
                    // signature. The retry after a passphrase prompt repeats the same call.
                    SigningKey.NativeSecretKey.Sign((SBPGPKeys.TElPGPCustomPublicKey)publicKey[subkeyIndex], signature, (SBPGPKeys.TElPGPSignature)null);
                } catch (System.Exception) {
                    if (PassphraseHandler != null)
                        {
                            string[] passphraseBox = ValueUtilities.PackString(SigningKey.Passphrase);
                            bool[] cancelBox = ValueUtilities.PackBool(false);
                            PassphraseHandler.FireKeyPassphraseNeeded(SigningKey.KeyId, SigningKey.UserNameProperty, !SigningKey.IsSubkey, passphraseBox, cancelBox);
                            if (ValueUtilities.UnpackBool(cancelBox))
                                {
                                    throw;
                                }
                            SigningKey.Passphrase = ValueUtilities.UnpackString(passphraseBox);
                            SigningKey.NativeSecretKey.Sign((SBPGPKeys.TElPGPCustomPublicKey)publicKey[subkeyIndex], signature, (SBPGPKeys.TElPGPSignature)null);
                        }
                    else
                        {
                            throw;
                        }
                }
                // The signature is stored on the subkey, and the new index reads it back for the
                // list entry.
                int signatureIndex = publicKey[subkeyIndex].AddSignature(signature);
                PgpSignatureCore entry = new PgpSignatureCore();
                entry.AssignSignature(publicKey[subkeyIndex][signatureIndex], SubkeyEntries.GetKeyAt(subkeyIndex).KeyId, false);
                SignatureEntries.AppendReference(entry);
            } finally {
                object signatureObject = signature;
                ValueUtilities.DisposeAndNull(ref signatureObject);
                signature = (SBPGPKeys.TElPGPSignature)signatureObject;
            }
        }
        /// <summary>
        /// Revokes the managed key with SigningKey. It builds a signature with a
        /// reason-for-revocation subpacket holding the reason code and comment, stores it on the
        /// key, and lists it with the primary key's ID as Target. No key expiration or preference
        /// subpackets are added.
        /// </summary>
        [MethodInfo("RevokeKey")]
        public void RevokeKey(int reason, string comment) {
            if (CurrentKey == null)
                {
                    ValueUtilities.ThrowWithCode(1048578, "No key provided");
                }
            if (SigningKey == null)
                {
                    ValueUtilities.ThrowWithCode(1048578, "No signing key provided");
                }
            if (!SigningKey.IsSecret)
                {
                    ValueUtilities.ThrowWithCode(27262978, "Invalid signing key");
                }
            int revocationReason;
            // Reasons 0 to 4 are passed through unchanged. Any other value fails before a
            // signature is built.
            switch (reason) {
            case 0:
                revocationReason = 0;
                break;
            case 1:
                revocationReason = 1;
                break;
            case 2:
                revocationReason = 2;
                break;
            case 3:
                revocationReason = 3;
                break;
            case 4:
                revocationReason = 4;
                break;
            default:
                revocationReason = 0;
                ValueUtilities.ThrowWithCode(1048577, "Invalid reason for revocation");
                break;
            }
            SBPGPKeys.TElPGPPublicKey publicKey;
            if (CurrentKey.IsSecret)
                {
                    publicKey = ((object)CurrentKey.NativeSecretKey as SBPGPKeys.TElPGPSecretKey).PublicKey;
                }
            else
                {
                    publicKey = (object)CurrentKey.NativePublicKey as SBPGPKeys.TElPGPPublicKey;
                }
            SBPGPKeys.TElPGPSignature signature = new SBPGPKeys.TElPGPSignature();
            try {
                if (!SBStrUtils.__Global.StringIsEmpty(SignatureCreationTime))
                    {
                        signature.CreationTime = ValueUtilities.ParseDateTime(SignatureCreationTime);
                    }
                else
                    {
                        signature.CreationTime = SBDateUtils.__Global.DateTimeUtcNow();
                    }
                if (SignatureExpirationTime > 0)
                    {
                        signature.ExpirationTime = SignatureExpirationTime;
                    }
                // The subpacket is added first and then filled through the index AddExtension
                // returns. It carries the comment text and the reason narrowed to a byte.
                int extensionIndex = signature.AddExtension(SBPGPUtils.TSBPGPSignatureExtension.seReasonForRevocation, true, false);
                SBPGPEntities.TElPGPSignatureSubpacket subpacket = signature[extensionIndex];
                ((object)subpacket as SBPGPEntities.TElPGPReasonForRevocationSignatureSubpacket).Comment = comment;
                ((object)subpacket as SBPGPEntities.TElPGPReasonForRevocationSignatureSubpacket).Reason = (byte)revocationReason;
                try {
                    // Revoke takes the key and the prepared signature. The passphrase retry after
                    // a failure follows the same pattern as the signing methods.
                    SigningKey.NativeSecretKey.Revoke((SBPGPKeys.TElPGPCustomPublicKey)publicKey, signature);
                } catch (System.Exception) {
                    if (PassphraseHandler != null)
                        {
                            string[] passphraseBox = ValueUtilities.PackString(SigningKey.Passphrase);
                            bool[] cancelBox = ValueUtilities.PackBool(false);
                            PassphraseHandler.FireKeyPassphraseNeeded(SigningKey.KeyId, SigningKey.UserNameProperty, !SigningKey.IsSubkey, passphraseBox, cancelBox);
                            if (ValueUtilities.UnpackBool(cancelBox))
                                {
                                    throw;
                                }
                            SigningKey.Passphrase = ValueUtilities.UnpackString(passphraseBox);
                            SigningKey.NativeSecretKey.Revoke((SBPGPKeys.TElPGPCustomPublicKey)publicKey, signature);
                        }
                    else
                        {
                            throw;
                        }
                }
                // The revocation is stored on the public key like any direct signature, and is
                // then visible to Verify and RemoveSignature2.
                int signatureIndex = publicKey.AddSignature(signature);
                PgpSignatureCore entry = new PgpSignatureCore();
                entry.AssignSignature(publicKey.get_Signatures(signatureIndex), CurrentKey.KeyId, false);
                SignatureEntries.AppendReference(entry);
            } finally {
                object signatureObject = signature;
                ValueUtilities.DisposeAndNull(ref signatureObject);
                signature = (SBPGPKeys.TElPGPSignature)signatureObject;
            }
        }
        /// <summary>
        /// Revokes the user ID at the index with SigningKey. It builds a reason-for-revocation
        /// subpacket in the same way as RevokeKey, stores the result on that user ID, and lists it
        /// with the user's name as Target.
        /// </summary>
        [MethodInfo("RevokeUser")]
        public void RevokeUser(int userIndex, int reason, string comment) {
            if (CurrentKey == null)
                {
                    ValueUtilities.ThrowWithCode(1048578, "No key provided");
                }
            if (SigningKey == null)
                {
                    ValueUtilities.ThrowWithCode(1048578, "No signing key provided");
                }
            if (!SigningKey.IsSecret)
                {
                    ValueUtilities.ThrowWithCode(27262978, "Invalid signing key");
                }
            if ((userIndex < 0) || (userIndex >= UserEntries.Count))
                {
                    ValueUtilities.ThrowWithCode(1048577, "Invalid user index");
                }
            int revocationReason;
            switch (reason) {
            case 0:
                revocationReason = 0;
                break;
            case 1:
                revocationReason = 1;
                break;
            case 2:
                revocationReason = 2;
                break;
            case 3:
                revocationReason = 3;
                break;
            case 4:
                revocationReason = 4;
                break;
            default:
                revocationReason = 0;
                ValueUtilities.ThrowWithCode(1048577, "Invalid reason for revocation");
                break;
            }
            SBPGPKeys.TElPGPPublicKey publicKey;
            if (CurrentKey.IsSecret)
                {
                    publicKey = ((object)CurrentKey.NativeSecretKey as SBPGPKeys.TElPGPSecretKey).PublicKey;
                }
            else
                {
                    publicKey = (object)CurrentKey.NativePublicKey as SBPGPKeys.TElPGPPublicKey;
                }
            SBPGPKeys.TElPGPSignature signature = new SBPGPKeys.TElPGPSignature();
            try {
                if (!SBStrUtils.__Global.StringIsEmpty(SignatureCreationTime))
                    {
                        signature.CreationTime = ValueUtilities.ParseDateTime(SignatureCreationTime);
                    }
                else
                    {
                        signature.CreationTime = SBDateUtils.__Global.DateTimeUtcNow();
                    }
                if (SignatureExpirationTime > 0)
                    {
                        signature.ExpirationTime = SignatureExpirationTime;
                    }
                int extensionIndex = signature.AddExtension(SBPGPUtils.TSBPGPSignatureExtension.seReasonForRevocation, true, false);
                SBPGPEntities.TElPGPSignatureSubpacket subpacket = signature[extensionIndex];
                ((object)subpacket as SBPGPEntities.TElPGPReasonForRevocationSignatureSubpacket).Comment = comment;
                ((object)subpacket as SBPGPEntities.TElPGPReasonForRevocationSignatureSubpacket).Reason = (byte)revocationReason;
                try {
                    // The user-revocation overload of Revoke takes the key, the user ID, the
                    // signature and no earlier signature.
                    SigningKey.NativeSecretKey.Revoke(publicKey, (SBPGPKeys.TElPGPCustomUser)publicKey.get_UserIDs(userIndex), signature, (SBPGPKeys.TElPGPSignature)null);
                } catch (System.Exception) {
                    if (PassphraseHandler != null)
                        {
                            string[] passphraseBox = ValueUtilities.PackString(SigningKey.Passphrase);
                            bool[] cancelBox = ValueUtilities.PackBool(false);
                            PassphraseHandler.FireKeyPassphraseNeeded(SigningKey.KeyId, SigningKey.UserNameProperty, !SigningKey.IsSubkey, passphraseBox, cancelBox);
                            if (ValueUtilities.UnpackBool(cancelBox))
                                {
                                    throw;
                                }
                            SigningKey.Passphrase = ValueUtilities.UnpackString(passphraseBox);
                            SigningKey.NativeSecretKey.Revoke(publicKey, (SBPGPKeys.TElPGPCustomUser)publicKey.get_UserIDs(userIndex), signature, (SBPGPKeys.TElPGPSignature)null);
                        }
                    else
                        {
                            throw;
                        }
                }
                // The stored revocation is read back from the user ID for the list entry, in the
                // same way as a certification.
                int signatureIndex = publicKey.get_UserIDs(userIndex).AddSignature(signature);
                PgpSignatureCore entry = new PgpSignatureCore();
                entry.AssignSignature(publicKey.get_UserIDs(userIndex)[signatureIndex], publicKey.get_UserIDs(userIndex).Name, false);
                SignatureEntries.AppendReference(entry);
            } finally {
                object signatureObject = signature;
                ValueUtilities.DisposeAndNull(ref signatureObject);
                signature = (SBPGPKeys.TElPGPSignature)signatureObject;
            }
        }
        /// <summary>
        /// Revokes the subkey at the index with SigningKey. The reason and comment are handled as
        /// in RevokeKey, the result is stored on the subkey, and it is listed with the subkey
        /// wrapper's KeyId as Target.
        /// </summary>
        [MethodInfo("RevokeSubkey")]
        public void RevokeSubkey(int subkeyIndex, int reason, string comment) {
            if (CurrentKey == null)
                {
                    ValueUtilities.ThrowWithCode(1048578, "No key provided");
                }
            if (SigningKey == null)
                {
                    ValueUtilities.ThrowWithCode(1048578, "No signing key provided");
                }
            if (!SigningKey.IsSecret)
                {
                    ValueUtilities.ThrowWithCode(27262978, "Invalid signing key");
                }
            if ((subkeyIndex < 0) || (subkeyIndex >= SubkeyEntries.Count))
                {
                    ValueUtilities.ThrowWithCode(1048577, "Invalid subkey index");
                }
            int revocationReason;
            switch (reason) {
            case 0:
                revocationReason = 0;
                break;
            case 1:
                revocationReason = 1;
                break;
            case 2:
                revocationReason = 2;
                break;
            case 3:
                revocationReason = 3;
                break;
            case 4:
                revocationReason = 4;
                break;
            default:
                revocationReason = 0;
                ValueUtilities.ThrowWithCode(1048577, "Invalid reason for revocation");
                break;
            }
            SBPGPKeys.TElPGPPublicKey publicKey;
            if (CurrentKey.IsSecret)
                {
                    publicKey = ((object)CurrentKey.NativeSecretKey as SBPGPKeys.TElPGPSecretKey).PublicKey;
                }
            else
                {
                    publicKey = (object)CurrentKey.NativePublicKey as SBPGPKeys.TElPGPPublicKey;
                }
            SBPGPKeys.TElPGPSignature signature = new SBPGPKeys.TElPGPSignature();
            try {
                if (!SBStrUtils.__Global.StringIsEmpty(SignatureCreationTime))
                    {
                        signature.CreationTime = ValueUtilities.ParseDateTime(SignatureCreationTime);
                    }
                else
                    {
                        signature.CreationTime = SBDateUtils.__Global.DateTimeUtcNow();
                    }
                if (SignatureExpirationTime > 0)
                    {
                        signature.ExpirationTime = SignatureExpirationTime;
                    }
                int extensionIndex = signature.AddExtension(SBPGPUtils.TSBPGPSignatureExtension.seReasonForRevocation, true, false);
                SBPGPEntities.TElPGPSignatureSubpacket subpacket = signature[extensionIndex];
                ((object)subpacket as SBPGPEntities.TElPGPReasonForRevocationSignatureSubpacket).Comment = comment;
                ((object)subpacket as SBPGPEntities.TElPGPReasonForRevocationSignatureSubpacket).Reason = (byte)revocationReason;
                try {
                    // Revoke is given the subkey's public key. The native subkey at the same index
                    // as the checked SubkeyEntries entry is the one revoked.
                    SigningKey.NativeSecretKey.Revoke((SBPGPKeys.TElPGPCustomPublicKey)publicKey[subkeyIndex], signature);
                } catch (System.Exception) {
                    if (PassphraseHandler != null)
                        {
                            string[] passphraseBox = ValueUtilities.PackString(SigningKey.Passphrase);
                            bool[] cancelBox = ValueUtilities.PackBool(false);
                            PassphraseHandler.FireKeyPassphraseNeeded(SigningKey.KeyId, SigningKey.UserNameProperty, !SigningKey.IsSubkey, passphraseBox, cancelBox);
                            if (ValueUtilities.UnpackBool(cancelBox))
                                {
                                    throw;
                                }
                            SigningKey.Passphrase = ValueUtilities.UnpackString(passphraseBox);
                            SigningKey.NativeSecretKey.Revoke((SBPGPKeys.TElPGPCustomPublicKey)publicKey[subkeyIndex], signature);
                        }
                    else
                        {
                            throw;
                        }
                }
                // The revocation is stored on the subkey itself, so RemoveSubkey2 refuses to
                // remove that subkey until the entry has been removed.
                int signatureIndex = publicKey[subkeyIndex].AddSignature(signature);
                PgpSignatureCore entry = new PgpSignatureCore();
                entry.AssignSignature(publicKey[subkeyIndex][signatureIndex], SubkeyEntries.GetKeyAt(subkeyIndex).KeyId, false);
                SignatureEntries.AppendReference(entry);
            } finally {
                object signatureObject = signature;
                ValueUtilities.DisposeAndNull(ref signatureObject);
                signature = (SBPGPKeys.TElPGPSignature)signatureObject;
            }
        }
        /// <summary>
        /// Checks whether the signature entry at the index was made by SigningKey. The verify call
        /// used depends on the signature's class and on the object its Target names. The result is
        /// false when no user or subkey in the managed key matches the Target, because no verify
        /// call is made then.
        /// </summary>
        [MethodInfo("Verify")]
        public bool Verify(int index) {
            if (CurrentKey == null)
                {
                    ValueUtilities.ThrowWithCode(1048578, "No key provided");
                }
            if (SigningKey == null)
                {
                    ValueUtilities.ThrowWithCode(1048578, "No signing key provided");
                }
            // The signer only needs a public part here. The branch below also accepts a secret
            // signing key, taking the public half from it.
            if (!SigningKey.IsPublic)
                {
                    ValueUtilities.ThrowWithCode(27262978, "Invalid signing key");
                }
            if ((index < 0) || (index >= SignatureEntries.Count))
                {
                    ValueUtilities.ThrowWithCode(1048577, "Signature index is out of bounds");
                }
            SBPGPKeys.TElPGPPublicKey publicKey;
            if (CurrentKey.IsSecret)
                {
                    publicKey = ((object)CurrentKey.NativeSecretKey as SBPGPKeys.TElPGPSecretKey).PublicKey;
                }
            else
                {
                    publicKey = (object)CurrentKey.NativePublicKey as SBPGPKeys.TElPGPPublicKey;
                }
            SBPGPKeys.TElPGPCustomPublicKey signerKey;
            // A secret primary key gives its PublicKey, and a secret subkey gives its own
            // PublicKey. A public signing key is used as it is.
            if (SigningKey.IsSecret)
                {
                    if (!SigningKey.IsSubkey)
                        {
                            signerKey = ((object)SigningKey.NativeSecretKey as SBPGPKeys.TElPGPSecretKey).PublicKey;
                        }
                    else
                        {
                            signerKey = ((object)SigningKey.NativeSecretKey as SBPGPKeys.TElPGPSecretSubkey).PublicKey;
                        }
                }
            else
                {
                    signerKey = SigningKey.NativePublicKey;
                }
            // The native signature held by the list entry is verified directly, so its class and
            // Target decide the path.
            SBPGPKeys.TElPGPSignature nativeSignature = SignatureEntries.ItemAt(index).NativeSignature;
            bool result = false;
            int signatureClass = nativeSignature.SignatureClass;
            bool isUserCertification = (signatureClass == 16) || (signatureClass == 17) || (signatureClass == 18) || (signatureClass == 19);
            // Classes 16 to 19 are verified as user ID certifications against the first user ID
            // whose name equals Target.
            if (isUserCertification)
                {
                    int last = publicKey.UserIDCount - 1;
                    int userIndex = 0;
                    if (userIndex <= last)
                        {
                            last++;
                            do
                                {
                                    if (SBStrUtils.__Global.StringEquals(publicKey.get_UserIDs(userIndex).Name, SignatureEntries.ItemAt(index).Target))
                                        {
                                            result = signerKey.Verify((SBPGPKeys.TElPGPCustomPublicKey)publicKey, (SBPGPKeys.TElPGPCustomUser)publicKey.get_UserIDs(userIndex), nativeSignature);
                                            break;
                                        }
                                    ++userIndex;
                                } while (userIndex != last);
                        }
                }
            else if (nativeSignature.SignatureClass == 48)
                {
                    // Class 48 is tried as a user ID revocation first. When no user name matches,
                    // a subkey with that ID is tried, and when neither matches, the primary key.
                    bool found = false;
                    int last = publicKey.UserIDCount - 1;
                    int userIndex = 0;
                    if (userIndex <= last)
                        {
                            last++;
                            do
                                {
                                    if (SBStrUtils.__Global.StringEquals(publicKey.get_UserIDs(userIndex).Name, SignatureEntries.ItemAt(index).Target))
                                        {
                                            found = true;
                                            result = signerKey.RevocationVerify((SBPGPKeys.TElPGPCustomPublicKey)publicKey, (SBPGPKeys.TElPGPCustomUser)publicKey.get_UserIDs(userIndex), nativeSignature);
                                            break;
                                        }
                                    ++userIndex;
                                } while (userIndex != last);
                        }
                    if (!found)
                        {
                            last = publicKey.SubkeyCount - 1;
                            int subkeyIndex = 0;
                            if (subkeyIndex <= last)
                                {
                                    last++;
                                    do
                                        {
                                            string subkeyId = SBPGPUtils.__Global.KeyID2Str(publicKey[subkeyIndex].KeyID(), true);
                                            if (SBStrUtils.__Global.StringEquals(subkeyId, SignatureEntries.ItemAt(index).Target))
                                                {
                                                    found = true;
                                                    // A class 48 entry targeting a subkey is checked
                                                    // with DirectRevocationVerify on that subkey.
                                                    result = signerKey.DirectRevocationVerify(publicKey[subkeyIndex], nativeSignature);
                                                    break;
                                                }
                                            ++subkeyIndex;
                                        } while (subkeyIndex != last);
                                }
                        }
                    if (!found)
                        {
                            // With no user or subkey match, the class 48 signature is checked as a
                            // direct revocation on the primary key.
                            result = signerKey.DirectRevocationVerify(publicKey, nativeSignature);
                        }
                }
            else
                {
                    signatureClass = nativeSignature.SignatureClass;
                    bool isSubkeySignature = (signatureClass == 24) || (signatureClass == 40);
                    // Classes 24 and 40 belong to subkeys. They are found by comparing the
                    // KeyID2Str form of each subkey's ID with Target.
                    if (isSubkeySignature)
                        {
                            int last = publicKey.SubkeyCount - 1;
                            int subkeyIndex = 0;
                            if (subkeyIndex <= last)
                                {
                                    last++;
                                    do
                                        {
                                            string subkeyId = SBPGPUtils.__Global.KeyID2Str(publicKey[subkeyIndex].KeyID(), true);
                                            if (SBStrUtils.__Global.StringEquals(subkeyId, SignatureEntries.ItemAt(index).Target))
                                                {
                                                    // Class 24 is checked with Verify and class 40 with
                                                    // RevocationVerify, each against the matched subkey.
                                                    if (nativeSignature.SignatureClass == 24)
                                                        {
                                                            result = signerKey.Verify((SBPGPKeys.TElPGPCustomPublicKey)publicKey[subkeyIndex], nativeSignature);
                                                        }
                                                    else
                                                        {
                                                            result = signerKey.RevocationVerify((SBPGPKeys.TElPGPCustomPublicKey)publicKey[subkeyIndex], nativeSignature);
                                                        }
                                                    break;
                                                }
                                            ++subkeyIndex;
                                        } while (subkeyIndex != last);
                                }
                        }
                    else if (nativeSignature.SignatureClass == 31)
                        {
                            // Class 31 is checked with DirectVerify against the primary key.
                            result = signerKey.DirectVerify(publicKey, nativeSignature);
                        }
                    else if (nativeSignature.SignatureClass == 32)
                        {
                            // Class 32 is checked as a revocation of the primary key.
                            result = signerKey.RevocationVerify((SBPGPKeys.TElPGPCustomPublicKey)publicKey, nativeSignature);
                        }
                    else if (nativeSignature.SignatureClass == 64)
                        {
                            // Class 64 is verified on its own, without any key or user ID as
                            // subject.
                            result = signerKey.Verify(nativeSignature);
                        }
                    else
                        {
                            // Any other class is verified as a signature over the primary key.
                            result = signerKey.Verify((SBPGPKeys.TElPGPCustomPublicKey)publicKey, nativeSignature);
                        }
                }
            return result;
        }
        /// <summary>
        /// Read-only view of the managed key wrapper. Callers replace it through the generate,
        /// create and import methods.
        /// </summary>
        public NativePgpKey Key {
            get {
                return GetKey();
            }
        }
        public PgpKeyCollection Subkeys {
            get {
                return GetSubkeys();
            }
        }
        public PgpUserCollection UserIds {
            get {
                return GetUserIds();
            }
        }
        public NativeSignatureList Signatures {
            get {
                return GetSignatures();
            }
        }
        /// <summary>
        /// Reading returns the owned signing copy. Setting copies the given key into that copy, or
        /// disposes it for null, through SetSigningKey.
        /// </summary>
        public NativePgpKey Signing {
            get {
                return GetSigningKey();
            }
            set {
                SetSigningKey(value);
            }
        }
        /// <summary>
        /// Setting stores a fresh copy through SetPinnedKey, and assigning the object already held
        /// is ignored.
        /// </summary>
        public NativePgpKey Pinned {
            get {
                return GetPinnedKey();
            }
            set {
                SetPinnedKey(value);
            }
        }
        /// <summary>
        /// The descriptor singleton serves as the value converter for every instance, so GetConfig
        /// and SetConfig all use the same formatting rules.
        /// </summary>
        public override ComponentBase.ValueConverter GetConverter() {
            return KeyManager.KeyManagerDescriptor.Instance93;
        }
        /// <summary>
        /// Opens the shared ProviderFactory instance. RegisterDefault passes the descriptor
        /// singleton here.
        /// </summary>
        public static void RegisterComponent(ComponentBase.ValueConverter converter) {
            ProviderSettings.ProviderFactory.Instance.Open2();
        }
        public static void UnregisterComponent(ComponentBase.ValueConverter converter) {
            ProviderSettings.ProviderFactory.Instance.Close2();
        }
        /// <summary>
        /// Factory for KeyManager instances, and the converter that GetConfig and SetConfig use. A
        /// single instance is created in its static constructor.
        /// </summary>
        public class KeyManagerDescriptor : ProviderSettings.ProviderFactory {
            /// <summary>
            /// The only instance. It is created in the static constructor before the class is first
            /// used, and shared by GetConverter, RegisterDefault and UnregisterDefault.
            /// </summary>
            public static readonly KeyManager.KeyManagerDescriptor Instance93;
            protected internal KeyManagerDescriptor() {
            }
            static KeyManagerDescriptor() {
                Instance93 = new KeyManager.KeyManagerDescriptor();
            }
            public override System.Type GetComponentType() {
                return typeof(KeyManager);
            }
            /// <summary>
            /// Creates a KeyManager for the given owner and context. The owner becomes the
            /// passphrase handler if it implements IKeyPassphraseEvents.
            /// </summary>
            public override object CreateComponent(object owner, object context) {
                return new KeyManager(owner, context);
            }
            public override void Open2() {
                KeyManager.RegisterComponent(this);
            }
            public override void Close2() {
                KeyManager.UnregisterComponent(this);
            }
        }
    }
}
