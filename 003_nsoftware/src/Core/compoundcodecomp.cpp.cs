/*
 * Keeps a list of named entries, each with plain fields and fields encrypted under a master key,
 * and reads or writes the vault as an ASN.1 tree whose entry list may be encrypted under a vault
 * key. Loads pass through LoadFromStream4 or LoadFromBuffer into LoadVault, which reads entries
 * directly or decrypts them first; saves pass through SaveToStream2 or SerializeVault into
 * SaveVault and SaveEntries. DataKey comes from Key or from Password plus PasswordSalt, and
 * MasterKeyBytes from MasterKey or from MasterKeyText plus EntrySalt. When a key is absent or
 * fails, PromptForKey asks the owner through its key-needed events, and callers then use whatever
 * key is set.
 */
using System;
using Core;

namespace Core
{
    /// <summary>
    /// Two keys are kept apart. DataKey protects the serialized entry list as a whole, while
    /// MasterKeyBytes protects individual encrypted fields inside entries, so loading a vault and
    /// reading its encrypted fields can each need a different key.
    /// </summary>
    [TypeInfoAttribute("PasswordVault", 5633, "")]
    public class PasswordVault2 : ProviderSettings
    {
        /// <summary>
        /// Backing delegate for the KeyNeeded event; the add and remove accessors below combine
        /// into and remove from it.
        /// </summary>
        protected internal CancelEvent KeyNeededHandler;

        /// <summary>
        /// Backing delegate for the EntryKeyNeeded event, maintained the same way as
        /// KeyNeededHandler.
        /// </summary>
        protected internal EntryCancelEvent EntryKeyNeededHandler;

        /// <summary>
        /// Set by the constructor only when the owner implements IKeyStoreEvents; while it is null,
        /// PromptForKey returns true without raising anything.
        /// </summary>
        protected internal IKeyStoreEvents Host9;

        protected internal string VaultName;

        protected internal string VaultDescription;

        /// <summary>
        /// Holds VaultEntry objects owned by the vault: RemoveEntry, DisposeEntries and ResetVault
        /// dispose them, so references handed out by FindEntry must not outlive those calls.
        /// </summary>
        protected internal SBLists.ArrayList FEntries;

        /// <summary>
        /// Vault-level key passed to SaveEntries and DecryptVaultData. An empty array means the
        /// vault is saved unencrypted.
        /// </summary>
        protected internal byte[] DataKey;

        /// <summary>
        /// Text form of DataKey. SetPassword derives DataKey from it, and SetKey empties it so the
        /// two never disagree.
        /// </summary>
        protected internal string PasswordString;

        /// <summary>
        /// Set by PrepareDecryptEntries once the encrypted entry list has been read with a key
        /// check; cleared at the start of each such attempt.
        /// </summary>
        protected internal bool IsDecrypted;

        /// <summary>
        /// Key used to encrypt and decrypt fields in entry EncProp lists, and compared with each
        /// entry's EntryKey to decide whether to prompt.
        /// </summary>
        protected internal byte[] MasterKeyBytes;

        /// <summary>
        /// Text form of MasterKeyBytes. SetMasterKeyText derives the bytes from it with EntrySalt,
        /// and SetMasterKey empties it.
        /// </summary>
        protected internal string MasterKeyString;

        /// <summary>
        /// Salt for deriving DataKey from PasswordString; exposed as the "Salt" config value.
        /// </summary>
        protected internal string PasswordSalt;

        /// <summary>
        /// Salt for deriving MasterKeyBytes from MasterKeyString; exposed as the "EntrySalt" config
        /// value.
        /// </summary>
        protected internal string EntrySalt;

        /// <summary>
        /// Salt read only by ChangePassword when deriving the new entry key, so it must be set
        /// through config before that call.
        /// </summary>
        protected internal string NewEntrySalt;

        /// <summary>
        /// Stored and reported only through the "UseLocalMachineAccount" config value in this
        /// class.
        /// </summary>
        protected internal bool UseLocalMachineAccount;

        /// <summary>
        /// Stored and reported only through the "TempPath" config value in this class.
        /// </summary>
        protected internal string TempPath;

        /// <summary>
        /// Returns every vault setting to its initial value, including both keys, their text forms
        /// and the salts; called by the constructor and ClearState. FEntries must already exist
        /// because it is cleared here.
        /// </summary>
        internal void ResetState()
        {
            VaultName = "";
            VaultDescription = "";
            FEntries.Clear();
            DataKey = SBUtils.__Global.EmptyArray();
            PasswordString = "";
            IsDecrypted = false;
            MasterKeyBytes = SBUtils.__Global.EmptyArray();
            MasterKeyString = "";
            PasswordSalt = "";
            EntrySalt = "";
            UseLocalMachineAccount = false;
            TempPath = "";
            // ListDelimiterValue separates the names joined by GetEntryNames and GetFieldNames;
            // with this default, two names come back as "a\r\nb".
            ListDelimiterValue = "\r\n";
        }

        /// <summary>
        /// Returns true to go on and false when the user cancelled. A non-empty entryName raises
        /// the entry-specific event, an empty one the vault-level event. Callers read DataKey or
        /// MasterKeyBytes again after a true result, so any key a handler assigns during the event
        /// is the one they use.
        /// </summary>
        protected internal bool PromptForKey(string entryName)
        {
            bool[] lCancel;
            bool lResult;
            if (Host9 != null)
            {
                // The cancel flag travels in a one-element array so the event handler can write
                // back to it; the result is its negation.
                lCancel = ValueUtilities.PackBool(false);
                if (!SBStrUtils.__Global.StringIsEmpty(entryName))
                {
                    Host9.FireEntryKeyNeeded(entryName, lCancel);
                }
                else
                {
                    Host9.FireKeyNeeded(lCancel);
                }
                lResult = !ValueUtilities.UnpackBool(lCancel);
            }
            else
            {
                // With no event host there is nobody to ask, so callers proceed with the keys they
                // already have.
                lResult = true;
            }
            return lResult;
        }

        /// <summary>
        /// Builds a new six-byte array on each call. SaveVault writes it as the first settings
        /// field and LoadVault rejects any document whose first field does not equal it byte for
        /// byte, so changing a byte stops files saved with the old bytes from loading.
        /// </summary>
        protected internal byte[] GetFormatHeader()
        {
            var lResult = default(byte[]);
            SBUtils.__Global.SetLength(ref lResult, 6);
            lResult[0] = unchecked((byte) 241);
            lResult[1] = unchecked((byte) 186);
            lResult[2] = unchecked((byte) 81);
            lResult[3] = 2;
            lResult[4] = 1;
            lResult[5] = 0;
            return lResult;
        }

        protected internal int GetExpectedKeyId()
        {
            var lResult = -1;
            return lResult;
        }

        protected internal byte[] UnprotectData(byte[] data)
        {
            var lResult = SBUtils.__Global.EmptyArray();
            return lResult;
        }

        protected internal bool VerifyKeyCheck(byte[] keyCheck)
        {
            var lResult = false;
            return lResult;
        }

        /// <summary>
        /// Expects a SEQUENCE (tag 48) of entry SEQUENCEs; children of any other type are skipped.
        /// Each entry is appended as soon as it loads, so when one fails, the entries before it
        /// stay in FEntries while the failed one is disposed and the exception is rethrown.
        /// </summary>
        protected internal void ReadEntries(SBASN1Tree.TElASN1ConstrainedTag Tag)
        {
            VaultEntry lEntry;
            if (Tag.TagId != 48)
            {
                ValueUtilities.ThrowWithCode(51380226, "Unsupported document format");
            }

            var lLastIndex = Tag.Count - 1;
            for (var i = 0; i <= lLastIndex; i++)
            {
                if (Tag.GetField(i).CheckType(48, true))
                {
                    lEntry = new VaultEntry();
                    try
                    {
                        // LoadFromTag runs before Add, so an entry that fails to parse never
                        // reaches FEntries and is disposed in the catch below instead.
                        lEntry.LoadFromTag((SBASN1Tree.TElASN1ConstrainedTag) Tag.GetField(i));
                        FEntries.Add(lEntry);
                    }
                    catch (Exception)
                    {
                        object lTemp = lEntry;
                        ValueUtilities.DisposeAndNull(ref lTemp);
                        lEntry = (VaultEntry) lTemp;
                        throw;
                    }
                }
            }
        }

        /// <summary>
        /// Decrypts the protected entry list with DataKey and reads the entries from it. The
        /// plaintext must parse as a tree with exactly one SEQUENCE child, which is what
        /// SaveEntries encrypts; any other shape throws "Unsupported document format". Decryptor
        /// and parsed tree are disposed on every path.
        /// </summary>
        protected internal void DecryptVaultData(byte[] data)
        {
            var lLength = 0;
            byte[] lData = null;
            object lTemp;
            var mdTemp = new SBMessages.TElMessageDecryptor((SBBaseClasses.TSBComponentBase) null);
            try
            {
                // The new decryptor is handed to RaiseIntercept under this name before use, the
                // same name DecryptData uses.
                RaiseIntercept(0, "PasswordVault.BeforeDecrypt.MessageDecryptor", mdTemp);
                // The output buffer starts at the input length; Decrypt receives that capacity in
                // lLength and returns the number of bytes written in it, which is then used to
                // trim lData.
                SBUtils.__Global.SetLength(ref lData, data != null ? data.Length : 0);
                lLength = data != null ? data.Length : 0;
                var lErrorCode = mdTemp.Decrypt(data, ref lData, ref lLength, DataKey);
                // A non-zero result from Decrypt, such as one caused by a wrong DataKey, becomes
                // an exception carrying that same code.
                if (lErrorCode != 0)
                {
                    ValueUtilities.ThrowWithCode(lErrorCode, "Failed to decrypt the file");
                }

                SBUtils.__Global.SetLength(ref lData, lLength);
                var lAsn1Tag = new SBASN1Tree.TElASN1ConstrainedTag();
                try
                {
                    lAsn1Tag.TagId = 48;
                    if (!lAsn1Tag.LoadFromBuffer(lData, true))
                    {
                        ValueUtilities.ThrowWithCode(51380226, "Unsupported document format");
                    }

                    // The decrypted bytes are parsed into a wrapper tag, so the entry list is its
                    // single child rather than the tag itself.
                    if ((lAsn1Tag.Count == 1) && lAsn1Tag.GetField(0).CheckType(48, true))
                    {
                        ReadEntries((SBASN1Tree.TElASN1ConstrainedTag) lAsn1Tag.GetField(0));
                    }
                    else
                    {
                        ValueUtilities.ThrowWithCode(51380226, "Unsupported document format");
                    }
                }
                finally
                {
                    lTemp = lAsn1Tag;
                    ValueUtilities.DisposeAndNull(ref lTemp);
                    lAsn1Tag = (SBASN1Tree.TElASN1ConstrainedTag) lTemp;
                }
            }
            finally
            {
                lTemp = mdTemp;
                ValueUtilities.DisposeAndNull(ref lTemp);
                mdTemp = (SBMessages.TElMessageDecryptor) lTemp;
            }
        }

        /// <summary>
        /// Reads the body of an encrypted vault: a SEQUENCE of key records followed by an OCTET
        /// STRING (tag 4) with the encrypted entry list. Each record is an INTEGER (tag 2) id and
        /// an OCTET STRING check value. The first record whose id matches is tried; whether or not
        /// it works, the loop stops there, and the DataKey path below runs whenever IsDecrypted is
        /// still false.
        /// </summary>
        protected internal void PrepareDecryptEntries(SBASN1Tree.TElASN1ConstrainedTag Root)
        {
            if ((Root.Count != 2) || !Root.GetField(0).CheckType(48, true) || !Root.GetField(1).CheckType(4, false))
            {
                ValueUtilities.ThrowWithCode(51380226, "Unsupported document format");
            }

            IsDecrypted = false;
            var lAsn1Tag = (SBASN1Tree.TElASN1ConstrainedTag) Root.GetField(0);
            var lLastIndex = lAsn1Tag.Count - 1;
            for (var i = 0; i <= lLastIndex; i++)
            {
                if (lAsn1Tag.GetField(i).CheckType(48, true))
                {
                    var lAsn1Field = (SBASN1Tree.TElASN1ConstrainedTag) lAsn1Tag.GetField(i);
                    // A malformed key record aborts the whole load even if an earlier record was
                    // fine, because the shape is checked before the id is compared.
                    if ((lAsn1Field.Count != 2) || !lAsn1Field.GetField(0).CheckType(2, false) || !lAsn1Field.GetField(1).CheckType(4, false))
                    {
                        ValueUtilities.ThrowWithCode(51380226, "Unsupported document format");
                    }

                    if (SBASN1Tree.__Global.ASN1ReadInteger((SBASN1Tree.TElASN1SimpleTag) lAsn1Field.GetField(0)) == GetExpectedKeyId())
                    {
                        // Any failure while checking or decrypting with the matched record is
                        // swallowed so the DataKey path below gets its turn; IsDecrypted stays
                        // false in that case.
                        try
                        {
                            if (VerifyKeyCheck(((SBASN1Tree.TElASN1SimpleTag) lAsn1Field.GetField(1)).Content))
                            {
                                DecryptVaultData(((SBASN1Tree.TElASN1SimpleTag) Root.GetField(1)).Content);
                                IsDecrypted = true;
                            }
                        }
                        catch (Exception)
                        {
                            // Do nothing, will decrypt using password
                        }

                        break;
                    }
                }
            }

            // SaveEntries writes the key-record SEQUENCE empty, so for vaults saved by this class
            // the loop finds nothing and this branch always runs. A wrong or empty DataKey
            // surfaces here as the exception thrown by DecryptVaultData.
            if (!IsDecrypted)
            {
                PromptForKey("");
                DecryptVaultData(((SBASN1Tree.TElASN1SimpleTag) Root.GetField(1)).Content);
            }
        }

        /// <summary>
        /// Root must hold a settings SEQUENCE and a body SEQUENCE. Settings are the format header
        /// as an OCTET STRING, an encryption flag as an INTEGER, then name and description as
        /// UTF8String (tag 12). Name and description are assigned before the body is read, so a
        /// body that fails to load still leaves them set.
        /// </summary>
        protected internal void LoadVault(SBASN1Tree.TElASN1ConstrainedTag Root)
        {
            if ((Root.Count != 2) || !Root.GetField(0).CheckType(48, true) || !Root.GetField(1).CheckType(48, true))
            {
                ValueUtilities.ThrowWithCode(51380226, "Unsupported document format");
            }

            var lSettings = (SBASN1Tree.TElASN1ConstrainedTag) Root.GetField(0);
            if (!((lSettings.Count == 4) && lSettings.GetField(0).CheckType(4, false) && lSettings.GetField(1).CheckType(2, false) && lSettings.GetField(2).CheckType(12, false) && lSettings.GetField(3).CheckType(12, false)))
            {
                ValueUtilities.ThrowWithCode(51380226, "Unsupported document format");
            }

            if (!SBBufferUtils.__Global.CompareContent(((SBASN1Tree.TElASN1SimpleTag) lSettings.GetField(0)).Content, GetFormatHeader()))
            {
                ValueUtilities.ThrowWithCode(51380226, "Unsupported document format");
            }

            // SaveVault writes 0 for an unencrypted body and 1 for an encrypted one; any non-zero
            // value is treated as encrypted here.
            var lIsEncrypted = SBASN1Tree.__Global.ASN1ReadInteger((SBASN1Tree.TElASN1SimpleTag) lSettings.GetField(1));
            VaultName = SBStrUtils.__Global.UTF8ToStr(((SBASN1Tree.TElASN1SimpleTag) lSettings.GetField(2)).Content);
            VaultDescription = SBStrUtils.__Global.UTF8ToStr(((SBASN1Tree.TElASN1SimpleTag) lSettings.GetField(3)).Content);
            if (lIsEncrypted == 0)
            {
                ReadEntries((SBASN1Tree.TElASN1ConstrainedTag) Root.GetField(1));
            }
            else
            {
                PrepareDecryptEntries((SBASN1Tree.TElASN1ConstrainedTag) Root.GetField(1));
            }
        }

        /// <summary>
        /// ResetVault runs first, so the previous entries and master key are gone even when the
        /// stream turns out to be unreadable. DataKey and the password survive that reset, so a
        /// vault key set before loading is used to decrypt.
        /// </summary>
        protected internal void LoadFromStream4(System.IO.Stream stream)
        {
            ResetVault();
            var lRoot = new SBASN1Tree.TElASN1ConstrainedTag();
            try
            {
                if (!lRoot.LoadFromStream(stream, true, 0))
                {
                    ValueUtilities.ThrowWithCode(51380226, "Unsupported document format");
                }

                // The outer document must hold exactly one child, the vault root SEQUENCE built by
                // SaveVault; anything else, including extra top-level elements, is rejected.
                if ((lRoot.Count == 1) && lRoot.GetField(0).CheckType(48, true))
                {
                    LoadVault((SBASN1Tree.TElASN1ConstrainedTag) lRoot.GetField(0));
                }
                else
                {
                    ValueUtilities.ThrowWithCode(51380226, "Unsupported document format");
                }
            }
            finally
            {
                object lTemp = lRoot;
                ValueUtilities.DisposeAndNull(ref lTemp);
                lRoot = (SBASN1Tree.TElASN1ConstrainedTag) lTemp;
            }
        }

        /// <summary>
        /// Same steps as LoadFromStream4, reading from a byte array: reset, parse, require a single
        /// root SEQUENCE, then hand it to LoadVault.
        /// </summary>
        protected internal void LoadFromBuffer(byte[] buffer)
        {
            ResetVault();
            var lRoot = new SBASN1Tree.TElASN1ConstrainedTag();
            try
            {
                if (!lRoot.LoadFromBuffer(buffer, true))
                {
                    ValueUtilities.ThrowWithCode(51380226, "Unsupported document format");
                }

                if ((lRoot.Count == 1) && lRoot.GetField(0).CheckType(48, true))
                {
                    LoadVault((SBASN1Tree.TElASN1ConstrainedTag) lRoot.GetField(0));
                }
                else
                {
                    ValueUtilities.ThrowWithCode(51380226, "Unsupported document format");
                }
            }
            finally
            {
                object lTemp = lRoot;
                ValueUtilities.DisposeAndNull(ref lTemp);
                lRoot = (SBASN1Tree.TElASN1ConstrainedTag) lTemp;
            }
        }

        /// <summary>
        /// Writes the entries in one of two layouts. With an empty VaultKey they go straight into
        /// Root as entry SEQUENCEs, matching what LoadVault passes to ReadEntries. With a key they
        /// are first built in a separate list, serialized, encrypted, and stored as an empty
        /// SEQUENCE followed by an OCTET STRING, the shape PrepareDecryptEntries expects.
        /// </summary>
        protected internal void SaveEntries(SBASN1Tree.TElASN1ConstrainedTag Root, byte[] VaultKey)
        {
            Root.TagId = 48;
            SBASN1Tree.TElASN1ConstrainedTag lEntryListTag;
            int lErrorCode;
            SBASN1Tree.TElASN1SimpleTag lEncContentTag;
            SBMessages.TElMessageEncryptor meTemp;
            object lTemp;
            if ((VaultKey != null ? VaultKey.Length : 0) == 0)
            {
                // Without a key, Root itself collects the entries; it belongs to the caller, which
                // is why the finally block disposes lEntryListTag only when a key was given.
                lEntryListTag = Root;
            }
            else
            {
                lEntryListTag = new SBASN1Tree.TElASN1ConstrainedTag();
                lEntryListTag.TagId = 48;
            }

            try
            {
                var lLastIndex = FEntries.Count - 1;
                for (var i = 0; i <= lLastIndex; i++)
                {
                    // AddField(true) appends a constructed child and returns its index, which
                    // GetField turns back into the tag that the entry fills in.
                    var lEntryTag = (SBASN1Tree.TElASN1ConstrainedTag) lEntryListTag.GetField(lEntryListTag.AddField(true));
                    (FEntries[i] as VaultEntry).SaveToTag(lEntryTag);
                }

                if ((VaultKey != null ? VaultKey.Length : 0) > 0)
                {
                    // This empty SEQUENCE takes the key-record position that PrepareDecryptEntries
                    // checks before the encrypted content.
                    var lEncTag = (SBASN1Tree.TElASN1ConstrainedTag) Root.GetField(Root.AddField(true));
                    lEncTag.TagId = 48;
                    System.IO.Stream lSource = new System.IO.MemoryStream();
                    System.IO.Stream lTarget = new System.IO.MemoryStream();
                    try
                    {
                        lEntryListTag.SaveToStream(lSource);
                        // The serialized list is rewound to the start so the encryptor reads all
                        // of it rather than starting at the end of what was just written.
                        SBStreams.__Global.SetStreamPosition(lSource, 0);
                        meTemp = new SBMessages.TElMessageEncryptor((SBBaseClasses.TSBComponentBase) null);
                        try
                        {
                            RaiseIntercept(0, "PasswordVault.BeforeEncrypt.MessageEncryptor", meTemp);
                            // A non-zero result becomes an exception with the same code, so no
                            // half-written encrypted body is left in Root.
                            lErrorCode = meTemp.Encrypt(lSource, lTarget, VaultKey, 0);
                            if (lErrorCode != 0)
                            {
                                ValueUtilities.ThrowWithCode(lErrorCode, "Failed to encrypt the file");
                            }
                        }
                        finally
                        {
                            lTemp = meTemp;
                            ValueUtilities.DisposeAndNull(ref lTemp);
                            meTemp = (SBMessages.TElMessageEncryptor) lTemp;
                        }

                        // The encrypted bytes become the OCTET STRING that DecryptVaultData later
                        // receives as its input.
                        lEncContentTag = (SBASN1Tree.TElASN1SimpleTag) Root.GetField(Root.AddField(false));
                        lEncContentTag.TagId = 4;
                        lEncContentTag.Content = SBStreams.__Global.StreamReadAll(lTarget);
                    }
                    finally
                    {
                        lTemp = lSource;
                        ValueUtilities.DisposeAndNull(ref lTemp);
                        lSource = (System.IO.Stream) lTemp;
                        lTemp = lTarget;
                        ValueUtilities.DisposeAndNull(ref lTemp);
                        lTarget = (System.IO.Stream) lTemp;
                    }
                }
            }
            finally
            {
                if ((VaultKey != null ? VaultKey.Length : 0) > 0)
                {
                    lTemp = lEntryListTag;
                    ValueUtilities.DisposeAndNull(ref lTemp);
                    lEntryListTag = (SBASN1Tree.TElASN1ConstrainedTag) lTemp;
                }
            }
        }

        /// <summary>
        /// Rebuilds Root from scratch in the layout LoadVault reads: a settings SEQUENCE of header,
        /// flag, name and description, then the body that SaveEntries fills. The flag is 1 exactly
        /// when VaultKey is non-empty, which is how LoadVault chooses between ReadEntries and
        /// PrepareDecryptEntries.
        /// </summary>
        protected internal void SaveVault(SBASN1Tree.TElASN1ConstrainedTag Root, byte[] VaultKey)
        {
            Root.Clear();
            Root.TagId = 48;
            var lSettings = (SBASN1Tree.TElASN1ConstrainedTag) Root.GetField(Root.AddField(true));
            lSettings.TagId = 48;
            var lContent = (SBASN1Tree.TElASN1SimpleTag) lSettings.GetField(lSettings.AddField(false));
            lContent.TagId = 4;
            lContent.Content = GetFormatHeader();
            lContent = (SBASN1Tree.TElASN1SimpleTag) lSettings.GetField(lSettings.AddField(false));
            lContent.TagId = 2;
            if ((VaultKey != null ? VaultKey.Length : 0) == 0)
            {
                lContent.Content = SBBufferUtils.__Global.GetByteArrayFromByte(0);
            }
            else
            {
                lContent.Content = SBBufferUtils.__Global.GetByteArrayFromByte(1);
            }

            lContent = (SBASN1Tree.TElASN1SimpleTag) lSettings.GetField(lSettings.AddField(false));
            lContent.TagId = 12;
            lContent.Content = SBStrUtils.__Global.StrToUTF8(VaultName);
            lContent = (SBASN1Tree.TElASN1SimpleTag) lSettings.GetField(lSettings.AddField(false));
            lContent.TagId = 12;
            lContent.Content = SBStrUtils.__Global.StrToUTF8(VaultDescription);
            // lSettings is reused to hold the second root child, the body that SaveEntries tags as
            // a SEQUENCE and fills.
            lSettings = (SBASN1Tree.TElASN1ConstrainedTag) Root.GetField(Root.AddField(true));
            SaveEntries(lSettings, VaultKey);
        }

        /// <summary>
        /// The vault-level prompt decides the key: if it is not cancelled, the body is encrypted
        /// with DataKey, and cancelling writes it unencrypted. With no event host the prompt
        /// returns true, so an empty DataKey alone also produces an unencrypted file.
        /// </summary>
        protected internal void SaveToStream2(System.IO.Stream stream)
        {
            var lRoot = new SBASN1Tree.TElASN1ConstrainedTag();
            try
            {
                if (PromptForKey(""))
                {
                    SaveVault(lRoot, DataKey);
                }
                else
                {
                    SaveVault(lRoot, SBUtils.__Global.EmptyArray());
                }

                lRoot.SaveToStream(stream);
            }
            finally
            {
                object lTemp = lRoot;
                ValueUtilities.DisposeAndNull(ref lTemp);
                lRoot = (SBASN1Tree.TElASN1ConstrainedTag) lTemp;
            }
        }

        /// <summary>
        /// Same key choice and layout as SaveToStream2, but the tree is written into a byte array
        /// that is returned to the caller.
        /// </summary>
        protected internal byte[] SerializeVault()
        {
            var lRoot = new SBASN1Tree.TElASN1ConstrainedTag();
            byte[] lResult = default;
            try
            {
                if (PromptForKey(""))
                {
                    SaveVault(lRoot, DataKey);
                }
                else
                {
                    SaveVault(lRoot, SBUtils.__Global.EmptyArray());
                }

                var lPosition = 0;
                lRoot.SaveToBuffer(ref lResult, ref lPosition);
                lResult = ValueUtilities.ResizeBytes(lResult, lPosition);
                lRoot.SaveToBuffer(ref lResult, ref lPosition);
                lResult = ValueUtilities.ResizeBytes(lResult, lPosition);
            }
            finally
            {
                object lTemp = lRoot;
                ValueUtilities.DisposeAndNull(ref lTemp);
                lRoot = (SBASN1Tree.TElASN1ConstrainedTag) lTemp;
            }

            return lResult;
        }

        /// <summary>
        /// Disposes each entry and then empties the list; called by ResetVault, ClearEntries and
        /// DisposeManaged, so entries are never left disposed while still listed.
        /// </summary>
        protected internal void DisposeEntries()
        {
            VaultEntry lEntry;
            var lLastIndex = FEntries.Count - 1;
            for (var i = 0; i <= lLastIndex; i++)
            {
                lEntry = FEntries[i] as VaultEntry;
                object lTemp = lEntry;
                ValueUtilities.DisposeAndNull(ref lTemp);
                lEntry = (VaultEntry) lTemp;
            }

            FEntries.Clear();
        }

        /// <summary>
        /// Clears the loaded content and the master key, but keeps DataKey, the password, salts and
        /// config values, so the same vault key can be used for the next load or save.
        /// </summary>
        protected internal void ResetVault()
        {
            VaultName = "";
            VaultDescription = "";
            DisposeEntries();
            MasterKeyBytes = SBUtils.__Global.EmptyArray();
            MasterKeyString = "";
        }

        /// <summary>
        /// Walks FEntries in order and returns the first entry whose name StringEquals accepts, or
        /// null when none does. AddEntry relies on this to reject duplicates, and the field methods
        /// use it to find their entry.
        /// </summary>
        protected internal VaultEntry FindEntry(string entryName)
        {
            VaultEntry lResult = null;
            var lLastIndex = FEntries.Count - 1;
            for (var i = 0; i <= lLastIndex; i++)
            {
                var lTEntry = FEntries[i] as VaultEntry;
                if (SBStrUtils.__Global.StringEquals(lTEntry.EntryName, entryName, true))
                {
                    lResult = lTEntry;
                    break;
                }
            }

            return lResult;
        }

        /// <summary>
        /// Decrypts one value with the given key and returns a copy trimmed to the length the
        /// decryptor reports. ChangeEntryKey also calls it only to test a key, ignoring the result,
        /// since a wrong key shows up as the exception thrown here.
        /// </summary>
        protected internal byte[] DecryptData(byte[] data, byte[] key)
        {
            int lErrorCode;
            var lLength = 0;
            var mdTemp = new SBMessages.TElMessageDecryptor((SBBaseClasses.TSBComponentBase) null);
            byte[] retVal = null;
            try
            {
                RaiseIntercept(0, "PasswordVault.BeforeDecrypt.MessageDecryptor", mdTemp);
                // The output buffer starts at the input length, and lLength carries that capacity
                // in and the written length back out.
                SBUtils.__Global.SetLength(ref retVal, data != null ? data.Length : 0);
                lLength = data != null ? data.Length : 0;
                lErrorCode = mdTemp.Decrypt(data, ref retVal, ref lLength, key);
                if (lErrorCode != 0)
                {
                    ValueUtilities.ThrowWithCode(lErrorCode, "Failed to decrypt data");
                }

                return SBBufferUtils.__Global.CloneArray(retVal, 0, lLength);
            }
            finally
            {
                object lTemp = mdTemp;
                ValueUtilities.DisposeAndNull(ref lTemp);
                mdTemp = (SBMessages.TElMessageDecryptor) lTemp;
            }
        }

        /// <summary>
        /// Encrypts value with MasterKeyBytes and either appends it as a new encrypted field (index
        /// -1) or replaces the one at index. It prompts when there is no master key or the entry
        /// already carries a different one. Returns false only when the prompt is cancelled, and
        /// then nothing is stored.
        /// </summary>
        protected internal bool StoreEncryptedProp(VaultEntry entry, string fieldName, byte[] value, int index)
        {
            byte[] lEnc;
            var lResult = false;
            // The fast path needs a non-empty master key that either matches the entry's recorded
            // key or faces an entry with no key yet. For example, an empty EntryKey with a set
            // master key encrypts at once without any prompt.
            if (!(((MasterKeyBytes != null ? MasterKeyBytes.Length : 0) > 0) && (((entry.EntryKey != null ? entry.EntryKey.Length : 0) == 0) || SBBufferUtils.__Global.CompareMem(MasterKeyBytes, entry.EntryKey))))
            {
                if (PromptForKey(entry.EntryName))
                {
                    // After an uncancelled prompt the key is checked again, so a handler that set
                    // nothing, or an event host that is absent, leads to one of these two errors
                    // instead of encrypting with a wrong key.
                    if ((MasterKeyBytes != null ? MasterKeyBytes.Length : 0) == 0)
                    {
                        ValueUtilities.ThrowWithCode(1048578, "Encryption key not set");
                    }
                    else if (((entry.EntryKey != null ? entry.EntryKey.Length : 0) > 0) && !SBBufferUtils.__Global.CompareMem(MasterKeyBytes, entry.EntryKey))
                    {
                        ValueUtilities.ThrowWithCode(1048578, "Invalid encryption key");
                    }
                }
                else
                {
                    return lResult;
                }
            }

            lEnc = EncryptData(value, MasterKeyBytes);
            if (index == -1)
            {
                // The field name is stored as UTF-8 bytes in the list's OID slot, which is where
                // GetFieldNames and the lookups read it back from.
                entry.EncProp.Add(SBStrUtils.__Global.StrToUTF8(fieldName), lEnc, 0);
            }
            else
            {
                entry.EncProp[index] = lEnc;
            }

            lResult = true;
            return lResult;
        }

        /// <summary>
        /// Encrypts data under key and returns a copy trimmed to the produced length, throwing with
        /// the encryptor's code on failure.
        /// </summary>
        protected internal byte[] EncryptData(byte[] data, byte[] key)
        {
            int lErrorCode;
            int lLength;
            var meTemp = new SBMessages.TElMessageEncryptor((SBBaseClasses.TSBComponentBase) null);
            byte[] lData = null;
            byte[] retVal = default;
            try
            {
                RaiseIntercept(0, "PasswordVault.BeforeEncrypt.MessageEncryptor", meTemp);
                lLength = 0;
                // This first call, made with no buffer and a zero length, only serves to fill
                // lLength with the size needed; its return code is not checked, and the second
                // call does the real work.
                meTemp.Encrypt(data, ref lData, ref lLength, key);
                SBUtils.__Global.SetLength(ref lData, lLength);
                lErrorCode = meTemp.Encrypt(data, ref lData, ref lLength, key);
                if (lErrorCode == 0)
                {
                    retVal = SBBufferUtils.__Global.CloneArray(lData, 0, lLength);
                }
                else
                {
                    ValueUtilities.ThrowWithCode(lErrorCode, "Failed to encrypt data");
                }
            }
            finally
            {
                object lTemp = meTemp;
                ValueUtilities.DisposeAndNull(ref lTemp);
                meTemp = (SBMessages.TElMessageEncryptor) lTemp;
            }

            return retVal;
        }

        public string GetName2()
        {
            var lResult = VaultName;
            return lResult;
        }

        public void SetName(string value)
        {
            VaultName = value;
        }

        public string GetDescription()
        {
            var lResult = VaultDescription;
            return lResult;
        }

        public void SetDescription(string value)
        {
            VaultDescription = value;
        }

        public byte[] GetKey()
        {
            var lResult = DataKey;
            return lResult;
        }

        /// <summary>
        /// Assigning raw key bytes empties PasswordString, so Password no longer describes DataKey
        /// once Key has been set.
        /// </summary>
        public void SetKey(byte[] value)
        {
            DataKey = SBBufferUtils.__Global.CloneArray(value);
            PasswordString = "";
        }

        public string GetPassword()
        {
            var lResult = PasswordString;
            return lResult;
        }

        /// <summary>
        /// An empty password clears DataKey, which makes later saves unencrypted; otherwise the key
        /// is derived from the password and the current PasswordSalt. Changing Salt afterwards
        /// derives it again through SetPasswordSalt.
        /// </summary>
        public void SetPassword(string value)
        {
            PasswordString = value;
            if (SBStrUtils.__Global.StringIsEmpty(PasswordString))
            {
                DataKey = SBUtils.__Global.EmptyArray();
            }
            else
            {
                DataKey = SBBufferUtils.__Global.CloneArray(PasswordKeyDerivation.DeriveKey(PasswordString, PasswordSalt));
            }
        }

        public bool GetDecrypted()
        {
            var lResult = IsDecrypted;
            return lResult;
        }

        /// <summary>
        /// Only false can be stored: setting true resets the flag and throws "Not supported on this
        /// platform".
        /// </summary>
        public void SetDecrypted(bool value)
        {
            IsDecrypted = value;
            if (IsDecrypted)
            {
                IsDecrypted = false;
                ValueUtilities.ThrowWithCode(1048580, "Not supported on this platform");
            }
        }

        public byte[] GetMasterKey()
        {
            var lResult = MasterKeyBytes;
            return lResult;
        }

        /// <summary>
        /// Raw master key bytes replace any derived ones, and MasterKeyString is emptied to match.
        /// </summary>
        public void SetMasterKey(byte[] value)
        {
            MasterKeyBytes = SBBufferUtils.__Global.CloneArray(value);
            MasterKeyString = "";
        }

        public string GetMasterKeyText()
        {
            var lResult = MasterKeyString;
            return lResult;
        }

        /// <summary>
        /// An empty text clears MasterKeyBytes; otherwise the bytes are derived from the text and
        /// the current EntrySalt.
        /// </summary>
        public void SetMasterKeyText(string value)
        {
            MasterKeyString = value;
            if (SBStrUtils.__Global.StringIsEmpty(MasterKeyString))
            {
                MasterKeyBytes = SBUtils.__Global.EmptyArray();
            }
            else
            {
                MasterKeyBytes = SBBufferUtils.__Global.CloneArray(PasswordKeyDerivation.DeriveKey(MasterKeyString, EntrySalt));
            }
        }

        /// <summary>
        /// Re-derives DataKey only while a password is set, so a Key assigned as raw bytes is not
        /// affected by a salt change.
        /// </summary>
        public void SetPasswordSalt(string value)
        {
            PasswordSalt = value;
            if (!SBStrUtils.__Global.StringIsEmpty(PasswordString))
            {
                DataKey = SBBufferUtils.__Global.CloneArray(PasswordKeyDerivation.DeriveKey(PasswordString, PasswordSalt));
            }
        }

        /// <summary>
        /// Re-derives MasterKeyBytes only while a master key text is set, so a MasterKey given as
        /// raw bytes stays as it is.
        /// </summary>
        public void SetEntrySalt(string value)
        {
            EntrySalt = value;
            if (!SBStrUtils.__Global.StringIsEmpty(MasterKeyString))
            {
                MasterKeyBytes = SBBufferUtils.__Global.CloneArray(PasswordKeyDerivation.DeriveKey(MasterKeyString, EntrySalt));
            }
        }

        [EventInfoAttribute("KeyNeeded")]
        public event CancelEvent KeyNeeded
        {
            // Delegate.Combine on a null field just returns value, and Delegate.Remove of the last
            // handler leaves the field null.
            add => KeyNeededHandler = Delegate.Combine(KeyNeededHandler, value) as CancelEvent;
            remove => KeyNeededHandler = Delegate.Remove(KeyNeededHandler, value) as CancelEvent;
        }

        [EventInfoAttribute("EntryKeyNeeded")]
        public event EntryCancelEvent EntryKeyNeeded
        {
            add => EntryKeyNeededHandler = Delegate.Combine(EntryKeyNeededHandler, value) as EntryCancelEvent;
            remove => EntryKeyNeededHandler = Delegate.Remove(EntryKeyNeededHandler, value) as EntryCancelEvent;
        }

        /// <summary>
        /// Config names are matched without regard to case. "Salt" maps to PasswordSalt, and the
        /// other four names map to fields of the same name; every other name goes to the base
        /// class.
        /// </summary>
        protected internal override string GetConfig(string name)
        {
            string lResult;
            if (ValueUtilities.EqualsIgnoreCase(name, "UseLocalMachineAccount"))
            {
                lResult = GetConverter().FormatBool(UseLocalMachineAccount);
            }
            else if (ValueUtilities.EqualsIgnoreCase(name, "Salt"))
            {
                lResult = GetConverter().FormatString(PasswordSalt);
            }
            else if (ValueUtilities.EqualsIgnoreCase(name, "EntrySalt"))
            {
                lResult = GetConverter().FormatString(EntrySalt);
            }
            else if (ValueUtilities.EqualsIgnoreCase(name, "NewEntrySalt"))
            {
                lResult = GetConverter().FormatString(NewEntrySalt);
            }
            else if (ValueUtilities.EqualsIgnoreCase(name, "TempPath"))
            {
                lResult = GetConverter().FormatString(TempPath);
            }
            else
            {
                lResult = base.GetConfig(name);
            }

            return lResult;
        }

        protected internal override void SetConfig(string name, string value)
        {
            if (ValueUtilities.EqualsIgnoreCase(name, "UseLocalMachineAccount"))
            {
                UseLocalMachineAccount = GetConverter().ParseBoolValue(value);
            }
            else if (ValueUtilities.EqualsIgnoreCase(name, "Salt"))
            {
                // Going through SetPasswordSalt instead of assigning the field re-derives DataKey
                // when a password is already set.
                SetPasswordSalt(GetConverter().FormatRaw(value));
            }
            else if (ValueUtilities.EqualsIgnoreCase(name, "EntrySalt"))
            {
                // Going through SetEntrySalt re-derives MasterKeyBytes when a master key text is
                // already set.
                SetEntrySalt(GetConverter().FormatRaw(value));
            }
            else if (ValueUtilities.EqualsIgnoreCase(name, "NewEntrySalt"))
            {
                // Only stored here; it takes effect at the next ChangePassword call.
                NewEntrySalt = GetConverter().FormatRaw(value);
            }
            else if (ValueUtilities.EqualsIgnoreCase(name, "TempPath"))
            {
                TempPath = GetConverter().FormatRaw(value);
            }
            else
            {
                base.SetConfig(name, value);
            }
        }

        /// <summary>
        /// The base state is cleared first, then ResetState returns every vault field, keys
        /// included, to its initial value.
        /// </summary>
        protected internal override void ClearState()
        {
            base.ClearState();
            ResetState();
        }

        /// <summary>
        /// Only an owner that implements IKeyStoreEvents can answer key prompts; for any other
        /// owner every prompt simply proceeds. FEntries is created before ResetState because that
        /// method clears the list.
        /// </summary>
        public PasswordVault2(object owner, object context) : base(owner, context)
        {
            if (owner is IKeyStoreEvents)
            {
                Host9 = (IKeyStoreEvents) owner;
            }

            FEntries = new SBLists.ArrayList();
            ResetState();
            RetrieverRegistrar.GetInstance().EnsureInitialized();
        }

        /// <summary>
        /// Entries are disposed before the list that holds them, then the base class releases its
        /// own resources.
        /// </summary>
        public override void DisposeManaged()
        {
            DisposeEntries();
            object lTemp = FEntries;
            ValueUtilities.DisposeAndNull(ref lTemp);
            FEntries = (SBLists.ArrayList) lTemp;
            base.DisposeManaged();
        }

        /// <summary>
        /// Both methods pass the shared VaultFactory.Default instance to the static register and
        /// unregister helpers.
        /// </summary>
        public static void RegisterProvider()
        {
            RegisterVaultFactory(VaultFactory.Default);
        }

        public static void UnregisterProvider()
        {
            UnregisterVaultFactory(VaultFactory.Default);
        }

        /// <summary>
        /// Clears content and master key but keeps the vault key and password; Wipe clears those as
        /// well.
        /// </summary>
        public void Clear4()
        {
            ResetVault();
        }

        /// <summary>
        /// The existence check runs only for a non-empty name, and a missing file throws its own
        /// error code before any stream is opened. The stream is disposed after loading whether or
        /// not LoadFromStream4 succeeds.
        /// </summary>
        public void LoadFromFile(string fileName)
        {
            if (!ValueUtilities.IsNullOrEmptyString(fileName) && !System.IO.File.Exists(fileName))
            {
                ValueUtilities.ThrowWithCode(51380225, "The input file does not exist");
            }

            System.IO.Stream lInput = StreamUtils.OpenReadStream(fileName);
            try
            {
                LoadFromStream4(lInput);
            }
            finally
            {
                object lTemp = lInput;
                ValueUtilities.DisposeAndNull(ref lTemp);
                lInput = (System.IO.Stream) lTemp;
            }
        }

        public void LoadVaultStream(System.IO.Stream stream)
        {
            LoadFromStream4(stream);
        }

        public void LoadFromBytes(byte[] data)
        {
            LoadFromBuffer(data);
        }

        /// <summary>
        /// Opens the target through StreamUtils.CreateReadWriteStream and always disposes it after
        /// SaveToStream2, including when the save throws.
        /// </summary>
        public void SaveToFile(string fileName)
        {
            System.IO.Stream lOutput = StreamUtils.CreateReadWriteStream(fileName);
            try
            {
                SaveToStream2(lOutput);
            }
            finally
            {
                object lTemp = lOutput;
                ValueUtilities.DisposeAndNull(ref lTemp);
                lOutput = (System.IO.Stream) lTemp;
            }
        }

        public void SaveVaultStream(System.IO.Stream stream)
        {
            SaveToStream2(stream);
        }

        public byte[] ToBytes()
        {
            var lResult = SerializeVault();
            return lResult;
        }

        /// <summary>
        /// Clears entries, master key, vault key and password; salts and other config values are
        /// kept.
        /// </summary>
        public void Wipe()
        {
            ResetVault();
            DataKey = SBUtils.__Global.EmptyArray();
            PasswordString = "";
        }

        /// <summary>
        /// Joins entry names in list order with ListDelimiterValue between them and none after the
        /// last, so no entries give "" and one entry gives its name alone.
        /// </summary>
        public string GetEntryNames()
        {
            VaultEntry lEntry;
            var lResult = "";
            if (FEntries.Count > 0)
            {
                var lLastIndex = FEntries.Count - 1;
                for (var i = 0; i <= lLastIndex; i++)
                {
                    lEntry = FEntries[i] as VaultEntry;
                    lResult += lEntry.EntryName;
                    if (i < (FEntries.Count - 1))
                    {
                        lResult += ListDelimiterValue;
                    }
                }
            }

            return lResult;
        }

        /// <summary>
        /// A name that FindEntry already matches throws error 51380228; otherwise a new entry with
        /// no fields and no recorded key is appended.
        /// </summary>
        public void AddEntry(string entryName)
        {
            var lEntry = FindEntry(entryName);
            if (lEntry == null)
            {
                lEntry = new VaultEntry();
                lEntry.EntryName = entryName;
                FEntries.Add(lEntry);
            }
            else
            {
                ValueUtilities.ThrowWithCode(51380228, "The entry with this name already exists");
            }
        }

        /// <summary>
        /// The entry leaves the list before it is disposed, so FEntries never holds a disposed
        /// entry.
        /// </summary>
        public void RemoveEntry(string entryName)
        {
            var lEntry = FindEntry(entryName);
            if (lEntry != null)
            {
                FEntries.Remove(lEntry);
                object lTemp = lEntry;
                ValueUtilities.DisposeAndNull(ref lTemp);
                lEntry = (VaultEntry) lTemp;
            }
            else
            {
                ValueUtilities.ThrowWithCode(51380227, "The entry with the specified name was not found");
            }
        }

        public void ClearEntries()
        {
            DisposeEntries();
        }

        /// <summary>
        /// Lists plain field names first, then encrypted ones when includeEncrypted is true. The
        /// group separator is added only when both groups are non-empty: plain {user} and encrypted
        /// {pass} give "user\r\npass" with the default delimiter, or "user" when includeEncrypted
        /// is false.
        /// </summary>
        public string GetFieldNames(string entryName, bool includeEncrypted)
        {
            string lResult = "";
            var lEntry = FindEntry(entryName);
            if (lEntry != null)
            {
                var lLastIndex = lEntry.Prop.Count - 1;
                for (var i = 0; i <= lLastIndex; i++)
                {
                    lResult += SBStrUtils.__Global.UTF8ToStr(lEntry.Prop.get_OIDs(i));
                    if (i < (lEntry.Prop.Count - 1))
                    {
                        lResult += ListDelimiterValue;
                    }
                }

                if (includeEncrypted)
                {
                    if ((lEntry.Prop.Count > 0) && (lEntry.EncProp.Count > 0))
                    {
                        lResult += ListDelimiterValue;
                    }

                    lLastIndex = lEntry.EncProp.Count - 1;
                    for (var i = 0; i <= lLastIndex; i++)
                    {
                        lResult += SBStrUtils.__Global.UTF8ToStr(lEntry.EncProp.get_OIDs(i));
                        if (i < (lEntry.EncProp.Count - 1))
                        {
                            lResult += ListDelimiterValue;
                        }
                    }
                }
            }
            else
            {
                ValueUtilities.ThrowWithCode(51380227, "The entry with the specified name was not found");
            }

            return lResult;
        }

        /// <summary>
        /// Looks in plain fields first, so a plain field hides an encrypted one of the same name.
        /// Encrypted values are decrypted with MasterKeyBytes; a missing or mismatched key prompts
        /// before the attempt, and a key that looks right but fails prompts once and retries. A
        /// cancelled prompt throws "Failed to decrypt data".
        /// </summary>
        public byte[] GetFieldValue(string entryName, string fieldName)
        {
            byte[] lResult = default;
            var lEntry = FindEntry(entryName);
            if (lEntry != null)
            {
                var lFound = false;
                var lLastIndex = lEntry.Prop.Count - 1;
                for (var i = 0; i <= lLastIndex; i++)
                {
                    if (SBStrUtils.__Global.StringEquals(SBStrUtils.__Global.UTF8ToStr(lEntry.Prop.get_OIDs(i)), fieldName, true))
                    {
                        lResult = lEntry.Prop[i];
                        lFound = true;
                        break;
                    }
                }

                if (!lFound)
                {
                    lLastIndex = lEntry.EncProp.Count - 1;
                    for (var i = 0; i <= lLastIndex; i++)
                    {
                        if (SBStrUtils.__Global.StringEquals(SBStrUtils.__Global.UTF8ToStr(lEntry.EncProp.get_OIDs(i)), fieldName, true))
                        {
                            // Prompts up front when there is no master key, or when the entry
                            // records a key that differs from the current one; an entry with no
                            // recorded key goes to the try-first branch below.
                            if (((MasterKeyBytes != null ? MasterKeyBytes.Length : 0) == 0) || (((lEntry.EntryKey != null ? lEntry.EntryKey.Length : 0) > 0) && !SBBufferUtils.__Global.CompareMem(MasterKeyBytes, lEntry.EntryKey)))
                            {
                                if (PromptForKey(lEntry.EntryName))
                                {
                                    lResult = DecryptData(lEntry.EncProp[i], MasterKeyBytes);
                                    // The entry records the key only after DecryptData succeeded,
                                    // because a failure throws before this line; later calls with
                                    // the same key then skip the prompt.
                                    lEntry.EntryKey = MasterKeyBytes;
                                }
                                else
                                {
                                    ValueUtilities.ThrowWithCode(1048578, "Failed to decrypt data");
                                }
                            }
                            else
                            {
                                // Here the key matches the entry or the entry has none recorded,
                                // so decryption is tried first and the prompt is used only if it
                                // fails.
                                try
                                {
                                    lResult = DecryptData(lEntry.EncProp[i], MasterKeyBytes);
                                }
                                catch (Exception)
                                {
                                    if (PromptForKey(lEntry.EntryName))
                                    {
                                        lResult = DecryptData(lEntry.EncProp[i], MasterKeyBytes);
                                        lEntry.EntryKey = MasterKeyBytes;
                                    }
                                    else
                                    {
                                        ValueUtilities.ThrowWithCode(1048578, "Failed to decrypt data");
                                    }
                                }
                            }

                            lFound = true;
                            break;
                        }
                    }
                }

                if (!lFound)
                {
                    ValueUtilities.ThrowWithCode(1048577, "The field with the specified name was not found");
                }
            }
            else
            {
                ValueUtilities.ThrowWithCode(51380227, "The entry with the specified name was not found");
            }

            return lResult;
        }

        /// <summary>
        /// Decodes the bytes returned by GetFieldValue as UTF-8, so it has the same lookup and
        /// prompt behavior and the same errors.
        /// </summary>
        public string GetFieldString(string entryName, string fieldName)
        {
            var lResult = SBStrUtils.__Global.UTF8ToStr(GetFieldValue(entryName, fieldName));
            return lResult;
        }

        /// <summary>
        /// A field lives in exactly one of Prop or EncProp, and the flag can move it. Plain to
        /// encrypted appends an encrypted copy and removes the plain one only if StoreEncryptedProp
        /// succeeded, so a cancel leaves it plain. Encrypted to plain needs no key. A new field
        /// goes to the list the flag chooses; a cancelled prompt for a new encrypted field stores
        /// nothing and raises no error.
        /// </summary>
        public void SetFieldValue(string entryName, string fieldName, byte[] value, bool encrypted)
        {
            var lEntry = FindEntry(entryName);
            if (lEntry != null)
            {
                var lLastIndex = lEntry.Prop.Count - 1;
                for (var i = 0; i <= lLastIndex; i++)
                {
                    if (SBStrUtils.__Global.StringEquals(SBStrUtils.__Global.UTF8ToStr(lEntry.Prop.get_OIDs(i)), fieldName, true))
                    {
                        if (encrypted)
                        {
                            if (StoreEncryptedProp(lEntry, fieldName, value, -1))
                            {
                                lEntry.Prop.Remove(i);
                            }
                        }
                        else
                        {
                            // Plain to plain simply overwrites the value in place at the same
                            // index.
                            lEntry.Prop[i] = value;
                        }

                        return;
                    }
                }

                lLastIndex = lEntry.EncProp.Count - 1;
                for (var i = 0; i <= lLastIndex; i++)
                {
                    if (SBStrUtils.__Global.StringEquals(SBStrUtils.__Global.UTF8ToStr(lEntry.EncProp.get_OIDs(i)), fieldName, true))
                    {
                        if (encrypted)
                        {
                            // Encrypted to encrypted re-encrypts in place at index i, so the field
                            // keeps its position in EncProp.
                            StoreEncryptedProp(lEntry, fieldName, value, i);
                        }
                        else
                        {
                            // The plain copy is added before the encrypted one is removed, so the
                            // value is not lost if the add fails.
                            lEntry.Prop.Add(SBStrUtils.__Global.StrToUTF8(fieldName), value, 0);
                            lEntry.EncProp.Remove(i);
                        }

                        return;
                    }
                }

                if (encrypted)
                {
                    StoreEncryptedProp(lEntry, fieldName, value, -1);
                }
                else
                {
                    lEntry.Prop.Add(SBStrUtils.__Global.StrToUTF8(fieldName), value, 0);
                }
            }
            else
            {
                ValueUtilities.ThrowWithCode(51380227, "The entry with the specified name was not found");
            }
        }

        /// <summary>
        /// Encodes the string as UTF-8 and stores it through SetFieldValue, with the same rules for
        /// moving a field between plain and encrypted.
        /// </summary>
        public void SetFieldString(string entryName, string fieldName, string value, bool encrypted)
        {
            SetFieldValue(entryName, fieldName, SBStrUtils.__Global.StrToUTF8(value), encrypted);
        }

        /// <summary>
        /// Removes the first matching field, looking in plain fields before encrypted ones; no key
        /// is needed. Throws 1048577 when neither list has the name and 51380227 when the entry is
        /// missing.
        /// </summary>
        public void RemoveField(string entryName, string fieldName)
        {
            var lEntry = FindEntry(entryName);
            if (lEntry != null)
            {
                var lFieldFound = false;
                var lLastIndex = lEntry.Prop.Count - 1;
                for (var i = 0; i <= lLastIndex; i++)
                {
                    if (SBStrUtils.__Global.StringEquals(SBStrUtils.__Global.UTF8ToStr(lEntry.Prop.get_OIDs(i)), fieldName, true))
                    {
                        lEntry.Prop.Remove(i);
                        lFieldFound = true;
                        break;
                    }
                }

                if (!lFieldFound)
                {
                    lLastIndex = lEntry.EncProp.Count - 1;
                    for (var i = 0; i <= lLastIndex; i++)
                    {
                        if (SBStrUtils.__Global.StringEquals(SBStrUtils.__Global.UTF8ToStr(lEntry.EncProp.get_OIDs(i)), fieldName, true))
                        {
                            lEntry.EncProp.Remove(i);
                            lFieldFound = true;
                            break;
                        }
                    }
                }

                if (!lFieldFound)
                {
                    ValueUtilities.ThrowWithCode(1048577, "The field with the specified name was not found");
                }
            }
            else
            {
                ValueUtilities.ThrowWithCode(51380227, "The entry with the specified name was not found");
            }
        }

        /// <summary>
        /// Re-encrypts all of an entry's encrypted fields from MasterKeyBytes to newKey, records
        /// newKey on the entry and makes it the current master key. The current key is first tested
        /// on the first encrypted field, with the same prompt rules as GetFieldValue, and a
        /// cancelled prompt returns with nothing changed, the master key included.
        /// </summary>
        public void ChangeEntryKey(string entryName, byte[] newKey)
        {
            var lEntry = FindEntry(entryName);
            if (lEntry != null)
            {
                if (lEntry.EncProp.Count > 0)
                {
                    byte[] lPrevKey;
                    lPrevKey = lEntry.EntryKey;
                    if (((MasterKeyBytes != null ? MasterKeyBytes.Length : 0) == 0) || (((lPrevKey != null ? lPrevKey.Length : 0) > 0) && !SBBufferUtils.__Global.CompareMem(MasterKeyBytes, lPrevKey)))
                    {
                        if (PromptForKey(lEntry.EntryName))
                        {
                            // The decrypted value is discarded; the call only proves the key,
                            // since a wrong key throws from DecryptData.
                            DecryptData(lEntry.EncProp[0], MasterKeyBytes);
                        }
                        else
                        {
                            return;
                        }
                    }
                    else
                    {
                        try
                        {
                            DecryptData(lEntry.EncProp[0], MasterKeyBytes);
                        }
                        catch (Exception)
                        {
                            if (PromptForKey(lEntry.EntryName))
                            {
                                DecryptData(lEntry.EncProp[0], MasterKeyBytes);
                            }
                            else
                            {
                                return;
                            }
                        }
                    }

                    byte[] lData;
                    // New ciphertexts collect in a separate list and are copied back only after
                    // every field has been decrypted and re-encrypted, so a failure midway leaves
                    // EncProp unchanged.
                    var lNewKeyEnc = new SBLists.TElByteArrayList();
                    try
                    {
                        int i;
                        var lLastIndex = lEntry.EncProp.Count - 1;
                        for (i = 0; i <= lLastIndex; i++)
                        {
                            lData = DecryptData(lEntry.EncProp[i], MasterKeyBytes);
                            lNewKeyEnc.Add(EncryptData(lData, newKey));
                        }

                        lLastIndex = lEntry.EncProp.Count - 1;
                        for (i = 0; i <= lLastIndex; i++)
                        {
                            lEntry.EncProp[i] = lNewKeyEnc[i];
                        }

                        lEntry.EntryKey = newKey;
                    }
                    finally
                    {
                        object lTemp = lNewKeyEnc;
                        ValueUtilities.DisposeAndNull(ref lTemp);
                        lNewKeyEnc = (SBLists.TElByteArrayList) lTemp;
                    }
                }
                else
                {
                    // With no encrypted fields nothing needs re-encrypting; the recorded key is
                    // emptied and newKey still becomes the master key below.
                    lEntry.EntryKey = ValueUtilities.EmptyBytes();
                }
            }
            else
            {
                ValueUtilities.ThrowWithCode(51380227, "The entry with the specified name was not found");
            }

            // Reached for an entry that exists whenever no prompt was cancelled, so later field
            // operations on any entry use newKey.
            MasterKeyBytes = SBBufferUtils.__Global.CloneArray(newKey);
        }

        /// <summary>
        /// Derives the new key with NewEntrySalt rather than EntrySalt, so that salt must be set
        /// through config first; the text is then stored as MasterKeyString.
        /// </summary>
        public void ChangePassword(string entryName, string newPassword)
        {
            ChangeEntryKey(entryName, PasswordKeyDerivation.DeriveKey(newPassword, NewEntrySalt));
            MasterKeyString = newPassword;
        }

        public string Name
        {
            get
            {
                var lResult = GetName2();
                return lResult;
            }
            set
            {
                SetName(value);
            }
        }

        public string Description
        {
            get
            {
                var lResult = GetDescription();
                return lResult;
            }
            set
            {
                SetDescription(value);
            }
        }

        /// <summary>
        /// Setting Key empties Password, and setting Password replaces Key with a derived value or
        /// an empty array.
        /// </summary>
        public byte[] Key
        {
            get
            {
                var lResult = GetKey();
                return lResult;
            }
            set
            {
                SetKey(value);
            }
        }

        public string Password
        {
            get
            {
                var lResult = GetPassword();
                return lResult;
            }
            set
            {
                SetPassword(value);
            }
        }

        /// <summary>
        /// Reads the flag set by PrepareDecryptEntries; setting it true throws, as SetDecrypted
        /// shows.
        /// </summary>
        public bool Decrypted
        {
            get
            {
                var lResult = GetDecrypted();
                return lResult;
            }
            set
            {
                SetDecrypted(value);
            }
        }

        /// <summary>
        /// MasterKey and MasterKeyText replace each other's value just as Key and Password do.
        /// </summary>
        public byte[] MasterKey
        {
            get
            {
                var lResult = GetMasterKey();
                return lResult;
            }
            set
            {
                SetMasterKey(value);
            }
        }

        public string MasterKeyText
        {
            get
            {
                var lResult = GetMasterKeyText();
                return lResult;
            }
            set
            {
                SetMasterKeyText(value);
            }
        }

        /// <summary>
        /// VaultFactory derives from ProviderFactory and serves as the ValueConverter that
        /// GetConfig and SetConfig use to format and parse values.
        /// </summary>
        public override ComponentBase.ValueConverter GetConverter()
        {
            return PasswordVault2.VaultFactory.Default;
        }

        /// <summary>
        /// Calls Open2 on the shared ProviderSettings.ProviderFactory.Instance;
        /// UnregisterVaultFactory calls Close2 on the same instance.
        /// </summary>
        public static void RegisterVaultFactory(ComponentBase.ValueConverter factory)
        {
            ProviderSettings.ProviderFactory.Instance.Open2();
        }

        public static void UnregisterVaultFactory(ComponentBase.ValueConverter factory)
        {
            ProviderSettings.ProviderFactory.Instance.Close2();
        }

        /// <summary>
        /// Creates PasswordVault2 components through a single shared Default instance that is built
        /// in the static constructor; Open2 and Close2 route to the static register and unregister
        /// helpers.
        /// </summary>
        public class VaultFactory : ProviderSettings.ProviderFactory
        {
            public static readonly PasswordVault2.VaultFactory Default;

            protected internal VaultFactory()
            {
            }

            static VaultFactory()
            {
                Default = new PasswordVault2.VaultFactory();
            }

            public override Type GetComponentType()
            {
                return typeof(PasswordVault2);
            }

            public override object CreateComponent(object owner, object context)
            {
                return new PasswordVault2(owner, context);
            }

            public override void Open2()
            {
                RegisterVaultFactory(this);
            }

            public override void Close2()
            {
                UnregisterVaultFactory(this);
            }
        }
    }
}
