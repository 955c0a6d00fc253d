/*
 * Keeps a named collection of entries, each with plain and encrypted named fields, and reads and
 * writes it as an ASN.1 tree whose entries block can be encrypted as a whole with vaultKey, set
 * directly or derived from a password and salt. The load paths (file, stream, buffer) reset the
 * vault, parse the tree, check the header, and then either read the entries directly or decrypt
 * the payload first. The save paths build the same tree and encrypt the entries only when vaultKey
 * is non-empty. Single encrypted fields use a second key, encryptionKey, which is checked against
 * a key remembered on each entry. When a key is missing or wrong, PromptForKey raises KeyNeeded or
 * EntryKeyNeeded on the owner's VaultEvents sink, and callers read the key fields again only after
 * it returns. Option names expose the salts, a temp path and a flag through the VaultFactory value
 * converter.
 */
using System;
using System.IO;

namespace App.OfficeEncryption
{
    using Asn1 = SBASN1Tree;
    using Msg = SBMessages;
    using Utils = SBUtils.__Global;
    using StrUtils = SBStrUtils.__Global;
    using BufferUtils = SBBufferUtils.__Global;
    using Streams = SBStreams.__Global;

    /// <summary>
    /// Component class that holds all vault state in the fields below, which every load, save and
    /// field method shares. A load replaces the name, comment and entries but keeps vaultKey,
    /// password and the salts, so an encrypted vault can be decrypted with whatever key was set
    /// beforehand.
    /// </summary>
    [ComponentAttribute("PasswordVault", 5633, "")]
    public class PasswordVault : ComponentBase
    {
        /// <summary>
        /// Delegate chain built by the KeyNeeded event accessors; PromptForKey raises its prompts
        /// through eventSink rather than through this field.
        /// </summary>
        protected internal CancelableEventHandler keyNeededHandler = null;
        protected internal EntryEventHandler entryKeyNeededHandler = null;
        /// <summary>
        /// Set only in the constructor, when the owner implements VaultEvents. While it is null,
        /// PromptForKey answers true without asking anyone.
        /// </summary>
        protected internal VaultEvents eventSink = null;
        protected internal string vaultName;
        protected internal string vaultComment;
        /// <summary>
        /// Holds VaultEntry objects in load or add order. This class frees them in ReleaseEntries,
        /// in RemoveEntry, and in ReadEntries when loading an entry fails.
        /// </summary>
        protected internal SBLists.ArrayList FEntries;
        /// <summary>
        /// Key for encrypting the whole entries block. When it is empty, saves write the entries
        /// unencrypted and set the header flag to 0. SetVaultKey sets it directly, or it is derived
        /// from password and passwordSalt.
        /// </summary>
        protected internal byte[] vaultKey = null;
        protected internal string password;
        /// <summary>
        /// Becomes true only in PrepareDecryptEntries, after an encrypted entries block was
        /// decrypted; IsUnlocked reports it.
        /// </summary>
        protected internal bool entriesDecrypted;
        /// <summary>
        /// Per-field key, compared against each entry's stored Key before encrypting or decrypting
        /// a field. It is derived from keyPassword and entrySalt, or set directly.
        /// </summary>
        protected internal byte[] encryptionKey = null;
        protected internal string keyPassword;
        /// <summary>
        /// passwordSalt feeds the derivation of vaultKey, entrySalt feeds the derivation of
        /// encryptionKey from keyPassword, and newEntrySalt is read only by SetEntryKeyPassword.
        /// </summary>
        protected internal string passwordSalt;
        protected internal string entrySalt;
        protected internal string newEntrySalt;
        /// <summary>
        /// Exposed as the UseLocalMachineAccount option; this class only stores and reports it.
        /// </summary>
        protected internal bool useLocalMachineAccount;
        /// <summary>
        /// Exposed as the TempPath option; this class only stores and reports it.
        /// </summary>
        protected internal string tempPath;

        /// <summary>
        /// Returns every key, password, salt and vault content to its default; the constructor and
        /// ResetOverride call it. FEntries must already exist when it runs. newEntrySalt is left as
        /// it was.
        /// </summary>
        internal void ResetState()
        {
            vaultName = "";
            vaultComment = "";
            FEntries.Clear();
            vaultKey = Utils.EmptyArray();
            password = "";
            entriesDecrypted = false;
            encryptionKey = Utils.EmptyArray();
            keyPassword = "";
            passwordSalt = "";
            entrySalt = "";
            useLocalMachineAccount = false;
            tempPath = "";
            // ListDelimiter joins names in GetEntryNames and GetFieldNames. With this default,
            // entries a and b give a, then CR LF, then b.
            ListDelimiter = "\r\n";
        }

        /// <summary>
        /// Asks the owner for a key and returns false only when the owner's handler sets the cancel
        /// flag; with no eventSink it returns true at once. A non-empty entryName raises
        /// EntryKeyNeeded with that name, and an empty one raises KeyNeeded.
        /// </summary>
        protected internal bool PromptForKey(string entryName)
        {
            bool[] cancel;
            bool result;
            if (eventSink != null)
            {
                // The one-element bool array carries the cancel flag by reference, so the event
                // handler can report cancellation back here.
                cancel = EncryptionHelpers.CreateFlag(false);
                if (!StrUtils.StringIsEmpty(entryName))
                {
                    eventSink.FireEntryKeyNeeded(entryName, cancel);
                }
                else
                {
                    eventSink.FireKeyNeeded(cancel);
                }
                result = !EncryptionHelpers.ReadFlag(cancel);
            }
            else
            {
                result = true;
            }
            return result;
        }

        /// <summary>
        /// Builds the fixed six-byte marker that SaveVault writes as the first header field and
        /// LoadVault compares byte for byte. A fresh array is returned on each call.
        /// </summary>
        protected internal byte[] VaultMagic()
        {
            byte[] magic = null;
            Utils.SetLength(ref magic, 6);
            magic[0] = 241;
            magic[1] = 186;
            magic[2] = 81;
            magic[3] = 2;
            magic[4] = 1;
            magic[5] = 0;
            return magic;
        }

        /// <summary>
        /// Returns -1, the value PrepareDecryptEntries compares with the integer field of each key
        /// info.
        /// </summary>
        protected internal int GetEntryTypeId()
        {
            int typeId = -1;
            return typeId;
        }

        /// <summary>
        /// Returns an empty array whatever data holds.
        /// </summary>
        protected internal byte[] GetCipherHeader(byte[] data)
        {
            byte[] header = Utils.EmptyArray();
            return header;
        }

        /// <summary>
        /// Returns false for any keyInfo, so the key-info branch in PrepareDecryptEntries never
        /// sets entriesDecrypted by itself.
        /// </summary>
        protected internal bool ValidateEntryKey(byte[] keyInfo)
        {
            bool valid = false;
            return valid;
        }

        /// <summary>
        /// Appends one VaultEntry per SEQUENCE child of tag to FEntries, in order, and skips
        /// children of any other type. The tag itself must be a SEQUENCE (48) or a format error is
        /// thrown. Entries appended before a failing child stay in the list.
        /// </summary>
        protected internal void ReadEntries(Asn1.TElASN1ConstrainedTag tag)
        {
            if (tag.TagId != 48)
            {
                EncryptionHelpers.ThrowError(51380226, "Unsupported document format");
            }
            VaultEntry entry;
            for (int i = 0; i < tag.Count; i++)
            {
                if (tag.GetField(i).CheckType(48, true))
                {
                    entry = new VaultEntry();
                    try
                    {
                        entry.LoadFromTag((Asn1.TElASN1ConstrainedTag)tag.GetField(i));
                        FEntries.Add(entry);
                    }
                    catch (Exception)
                    {
                        // The half-built entry was never added to FEntries, so it is freed here
                        // before the exception is rethrown.
                        object obj = entry;
                        EncryptionHelpers.FreeObject(ref obj);
                        entry = (VaultEntry)obj;
                        throw;
                    }
                }
            }
        }

        /// <summary>
        /// Decrypts the entries payload with vaultKey, parses the plaintext as ASN.1, and hands its
        /// single top-level SEQUENCE to ReadEntries. A non-zero decryptor error is thrown with that
        /// same code; a parse failure or any other top-level shape gives a format error. The
        /// decryptor and the parse tree are freed in finally blocks, even on failure.
        /// </summary>
        protected internal void DecryptEntries(byte[] data)
        {
            int error;
            Msg.TElMessageDecryptor decryptor;
            Asn1.TElASN1ConstrainedTag root;
            byte[] plain = null;
            decryptor = new Msg.TElMessageDecryptor((SBBaseClasses.TSBComponentBase)null);
            try
            {
                // Passes the decryptor out under this name before decryption starts.
                NotifySubcomponent(0, "PasswordVault.BeforeDecrypt.MessageDecryptor", decryptor);
                int size = data != null ? data.Length : 0;
                // The output buffer starts at the input length. Decrypt takes size by reference
                // and sets it to the number of bytes written, and the SetLength after the error
                // check trims the buffer to that length.
                Utils.SetLength(ref plain, size);
                error = decryptor.Decrypt(data, ref plain, ref size, vaultKey);
                if (error != 0)
                {
                    EncryptionHelpers.ThrowError(error, "Failed to decrypt the file");
                }
                Utils.SetLength(ref plain, size);
                root = new Asn1.TElASN1ConstrainedTag();
                try
                {
                    root.TagId = 48;
                    if (!root.LoadFromBuffer(plain, true))
                    {
                        EncryptionHelpers.ThrowError(51380226, "Unsupported document format");
                    }
                    // LoadFromBuffer leaves the parsed top-level elements as children of root.
                    // Exactly one SEQUENCE child is therefore required: the entries list that
                    // SaveEntries serialized.
                    if (root.Count == 1 && root.GetField(0).CheckType(48, true))
                    {
                        ReadEntries((Asn1.TElASN1ConstrainedTag)root.GetField(0));
                    }
                    else
                    {
                        EncryptionHelpers.ThrowError(51380226, "Unsupported document format");
                    }
                }
                finally
                {
                    object obj = root;
                    EncryptionHelpers.FreeObject(ref obj);
                    root = (Asn1.TElASN1ConstrainedTag)obj;
                }
            }
            finally
            {
                object obj = decryptor;
                EncryptionHelpers.FreeObject(ref obj);
                decryptor = (Msg.TElMessageDecryptor)obj;
            }
        }

        /// <summary>
        /// Handles the encrypted form of the entries block: a SEQUENCE of key infos followed by an
        /// OCTET STRING (4) holding the ciphertext. Each key info must be a pair of an INTEGER type
        /// id and OCTET STRING key data. A key info whose id matches GetEntryTypeId is tried once,
        /// and any error it raises is swallowed. If that does not unlock the entries, KeyNeeded is
        /// raised and the payload is decrypted with vaultKey, and a wrong key then throws.
        /// </summary>
        protected internal void PrepareDecryptEntries(Asn1.TElASN1ConstrainedTag root)
        {
            if (root.Count != 2 || !root.GetField(0).CheckType(48, true) || !root.GetField(1).CheckType(4, false))
            {
                EncryptionHelpers.ThrowError(51380226, "Unsupported document format");
            }
            // Cleared first so that a failure below leaves IsUnlocked false.
            entriesDecrypted = false;
            Asn1.TElASN1ConstrainedTag keyInfos = (Asn1.TElASN1ConstrainedTag)root.GetField(0);
            Asn1.TElASN1ConstrainedTag keyInfo;
            // SaveEntries writes this key-info list empty, so for vaults saved by this class the
            // loop runs zero times and the fallback below does the decryption.
            for (int i = 0; i < keyInfos.Count; i++)
            {
                if (keyInfos.GetField(i).CheckType(48, true))
                {
                    keyInfo = (Asn1.TElASN1ConstrainedTag)keyInfos.GetField(i);
                    if (keyInfo.Count != 2 || !keyInfo.GetField(0).CheckType(2, false) || !keyInfo.GetField(1).CheckType(4, false))
                    {
                        EncryptionHelpers.ThrowError(51380226, "Unsupported document format");
                    }
                    if (Asn1.__Global.ASN1ReadInteger((Asn1.TElASN1SimpleTag)keyInfo.GetField(0)) == GetEntryTypeId())
                    {
                        try
                        {
                            if (ValidateEntryKey(((Asn1.TElASN1SimpleTag)keyInfo.GetField(1)).Content))
                            {
                                DecryptEntries(((Asn1.TElASN1SimpleTag)root.GetField(1)).Content);
                                entriesDecrypted = true;
                            }
                        }
                        catch (Exception)
                        {
                        }
                        // Only the first key info with a matching id is tried.
                        break;
                    }
                }
            }
            if (!entriesDecrypted)
            {
                // Decryption runs after the prompt whatever the prompt returns. It uses the
                // vaultKey in place at that point, which is the key set before the load unless the
                // prompt changed it.
                PromptForKey("");
                DecryptEntries(((Asn1.TElASN1SimpleTag)root.GetField(1)).Content);
                entriesDecrypted = true;
            }
        }

        /// <summary>
        /// Checks that the vault SEQUENCE holds a header SEQUENCE followed by an entries SEQUENCE.
        /// The header must hold exactly four fields: the magic (OCTET STRING), the encrypted flag
        /// (INTEGER), and the name and comment (UTF8String, 12). Name and comment are stored before
        /// the entries are read, so they stay set even if decryption then fails.
        /// </summary>
        protected internal void LoadVault(Asn1.TElASN1ConstrainedTag root)
        {
            if (root.Count != 2 || !root.GetField(0).CheckType(48, true) || !root.GetField(1).CheckType(48, true))
            {
                EncryptionHelpers.ThrowError(51380226, "Unsupported document format");
            }
            Asn1.TElASN1ConstrainedTag header = (Asn1.TElASN1ConstrainedTag)root.GetField(0);
            bool headerValid = header.Count == 4
                && header.GetField(0).CheckType(4, false)
                && header.GetField(1).CheckType(2, false)
                && header.GetField(2).CheckType(12, false)
                && header.GetField(3).CheckType(12, false);
            if (!headerValid)
            {
                EncryptionHelpers.ThrowError(51380226, "Unsupported document format");
            }
            if (!BufferUtils.CompareContent(((Asn1.TElASN1SimpleTag)header.GetField(0)).Content, VaultMagic()))
            {
                EncryptionHelpers.ThrowError(51380226, "Unsupported document format");
            }
            int encrypted = Asn1.__Global.ASN1ReadInteger((Asn1.TElASN1SimpleTag)header.GetField(1));
            vaultName = StrUtils.UTF8ToStr(((Asn1.TElASN1SimpleTag)header.GetField(2)).Content);
            vaultComment = StrUtils.UTF8ToStr(((Asn1.TElASN1SimpleTag)header.GetField(3)).Content);
            // Zero means the entries are plain. Any other value, not just the 1 that SaveVault
            // writes, selects the encrypted path.
            if (encrypted == 0)
            {
                ReadEntries((Asn1.TElASN1ConstrainedTag)root.GetField(1));
            }
            else
            {
                PrepareDecryptEntries((Asn1.TElASN1ConstrainedTag)root.GetField(1));
            }
        }

        /// <summary>
        /// Clears the current content with ResetVault, parses the stream as ASN.1, and requires
        /// exactly one top-level SEQUENCE. vaultKey, password and the salts survive the reset, so
        /// they must be set before an encrypted vault is loaded.
        /// </summary>
        protected internal void ReadVaultStream(Stream stream)
        {
            ResetVault();
            Asn1.TElASN1ConstrainedTag root = new Asn1.TElASN1ConstrainedTag();
            try
            {
                if (!root.LoadFromStream(stream, true, 0L))
                {
                    EncryptionHelpers.ThrowError(51380226, "Unsupported document format");
                }
                if (root.Count == 1 && root.GetField(0).CheckType(48, true))
                {
                    LoadVault((Asn1.TElASN1ConstrainedTag)root.GetField(0));
                }
                else
                {
                    EncryptionHelpers.ThrowError(51380226, "Unsupported document format");
                }
            }
            finally
            {
                object obj = root;
                EncryptionHelpers.FreeObject(ref obj);
                root = (Asn1.TElASN1ConstrainedTag)obj;
            }
        }

        /// <summary>
        /// Runs the same reset and checks as ReadVaultStream, on bytes already in memory.
        /// </summary>
        protected internal void LoadVaultFromBuffer(byte[] buffer)
        {
            ResetVault();
            Asn1.TElASN1ConstrainedTag root = new Asn1.TElASN1ConstrainedTag();
            try
            {
                if (!root.LoadFromBuffer(buffer, true))
                {
                    EncryptionHelpers.ThrowError(51380226, "Unsupported document format");
                }
                if (root.Count == 1 && root.GetField(0).CheckType(48, true))
                {
                    LoadVault((Asn1.TElASN1ConstrainedTag)root.GetField(0));
                }
                else
                {
                    EncryptionHelpers.ThrowError(51380226, "Unsupported document format");
                }
            }
            finally
            {
                object obj = root;
                EncryptionHelpers.FreeObject(ref obj);
                root = (Asn1.TElASN1ConstrainedTag)obj;
            }
        }

        /// <summary>
        /// Writes FEntries into root. With a null or empty key, root receives the entries directly.
        /// Otherwise the entries are serialized into a separate SEQUENCE and encrypted, and root
        /// receives an empty key-info SEQUENCE followed by an OCTET STRING of ciphertext, the shape
        /// PrepareDecryptEntries expects.
        /// </summary>
        protected internal void SaveEntries(Asn1.TElASN1ConstrainedTag root, byte[] key)
        {
            Asn1.TElASN1ConstrainedTag entriesTag;
            Asn1.TElASN1ConstrainedTag entryTag;
            Asn1.TElASN1ConstrainedTag keyInfosTag;
            Asn1.TElASN1SimpleTag dataTag;
            Stream plainStream;
            Stream encryptedStream;
            Msg.TElMessageEncryptor encryptor;
            int error;
            root.TagId = 48;
            int keyLength = key != null ? key.Length : 0;
            if (keyLength == 0)
            {
                entriesTag = root;
            }
            else
            {
                entriesTag = new Asn1.TElASN1ConstrainedTag();
                entriesTag.TagId = 48;
            }
            try
            {
                for (int i = 0; i < FEntries.Count; i++)
                {
                    // AddField(true) appends a constructed child and returns its index, and
                    // GetField turns that index into the tag the entry writes itself into.
                    entryTag = (Asn1.TElASN1ConstrainedTag)entriesTag.GetField(entriesTag.AddField(true));
                    (FEntries[i] as VaultEntry).SaveToTag(entryTag);
                }
                if (keyLength > 0)
                {
                    keyInfosTag = (Asn1.TElASN1ConstrainedTag)root.GetField(root.AddField(true));
                    keyInfosTag.TagId = 48;
                    plainStream = new MemoryStream();
                    encryptedStream = new MemoryStream();
                    try
                    {
                        entriesTag.SaveToStream(plainStream);
                        // Rewound after writing so the encryptor reads the serialized entries from
                        // the start.
                        Streams.SetStreamPosition(plainStream, 0L);
                        encryptor = new Msg.TElMessageEncryptor((SBBaseClasses.TSBComponentBase)null);
                        try
                        {
                            NotifySubcomponent(0, "PasswordVault.BeforeEncrypt.MessageEncryptor", encryptor);
                            error = encryptor.Encrypt(plainStream, encryptedStream, key, 0L);
                            if (error != 0)
                            {
                                EncryptionHelpers.ThrowError(error, "Failed to encrypt the file");
                            }
                        }
                        finally
                        {
                            object obj = encryptor;
                            EncryptionHelpers.FreeObject(ref obj);
                            encryptor = (Msg.TElMessageEncryptor)obj;
                        }
                        // The ciphertext goes in after the key-info list, so it is root's second
                        // child, as PrepareDecryptEntries requires.
                        dataTag = (Asn1.TElASN1SimpleTag)root.GetField(root.AddField(false));
                        dataTag.TagId = 4;
                        dataTag.Content = Streams.StreamReadAll(encryptedStream);
                    }
                    finally
                    {
                        object obj = plainStream;
                        EncryptionHelpers.FreeObject(ref obj);
                        plainStream = (Stream)obj;
                        obj = encryptedStream;
                        EncryptionHelpers.FreeObject(ref obj);
                        encryptedStream = (Stream)obj;
                    }
                }
            }
            finally
            {
                // When no key is used, entriesTag is root itself, which belongs to the caller and
                // must not be freed here.
                if (keyLength > 0)
                {
                    object obj = entriesTag;
                    EncryptionHelpers.FreeObject(ref obj);
                    entriesTag = (Asn1.TElASN1ConstrainedTag)obj;
                }
            }
        }

        /// <summary>
        /// Clears root and rebuilds the layout that LoadVault reads: a header SEQUENCE with the
        /// magic, the encrypted flag, and the UTF-8 name and comment, followed by the entries
        /// SEQUENCE from SaveEntries. The flag follows the key length, so a 32-byte key writes 1
        /// and an empty key writes 0. The header therefore always matches how SaveEntries stored
        /// the entries.
        /// </summary>
        protected internal void SaveVault(Asn1.TElASN1ConstrainedTag root, byte[] key)
        {
            Asn1.TElASN1ConstrainedTag header;
            Asn1.TElASN1SimpleTag field;
            root.Clear();
            root.TagId = 48;
            header = (Asn1.TElASN1ConstrainedTag)root.GetField(root.AddField(true));
            header.TagId = 48;
            field = (Asn1.TElASN1SimpleTag)header.GetField(header.AddField(false));
            field.TagId = 4;
            field.Content = VaultMagic();
            field = (Asn1.TElASN1SimpleTag)header.GetField(header.AddField(false));
            field.TagId = 2;
            int keyLength = key != null ? key.Length : 0;
            if (keyLength == 0)
            {
                field.Content = BufferUtils.GetByteArrayFromByte((byte)0);
            }
            else
            {
                field.Content = BufferUtils.GetByteArrayFromByte((byte)1);
            }
            field = (Asn1.TElASN1SimpleTag)header.GetField(header.AddField(false));
            field.TagId = 12;
            field.Content = StrUtils.StrToUTF8(vaultName);
            field = (Asn1.TElASN1SimpleTag)header.GetField(header.AddField(false));
            field.TagId = 12;
            field.Content = StrUtils.StrToUTF8(vaultComment);
            Asn1.TElASN1ConstrainedTag entriesTag = (Asn1.TElASN1ConstrainedTag)root.GetField(root.AddField(true));
            SaveEntries(entriesTag, key);
        }

        /// <summary>
        /// Raises KeyNeeded before saving. If the handler cancels, the vault is saved unencrypted
        /// even when vaultKey is set. Otherwise vaultKey is used, which still gives an unencrypted
        /// save when it is empty.
        /// </summary>
        protected internal void SaveVaultToStream(Stream stream)
        {
            Asn1.TElASN1ConstrainedTag root = new Asn1.TElASN1ConstrainedTag();
            try
            {
                if (PromptForKey(""))
                {
                    SaveVault(root, vaultKey);
                }
                else
                {
                    SaveVault(root, Utils.EmptyArray());
                }
                root.SaveToStream(stream);
            }
            finally
            {
                object obj = root;
                EncryptionHelpers.FreeObject(ref obj);
                root = (Asn1.TElASN1ConstrainedTag)obj;
            }
        }

        /// <summary>
        /// Builds the same tree as SaveVaultToStream, including the KeyNeeded prompt and its effect
        /// on encryption, and returns its encoding as a byte array.
        /// </summary>
        protected internal byte[] ToBuffer()
        {
            Asn1.TElASN1ConstrainedTag root = new Asn1.TElASN1ConstrainedTag();
            int size;
            byte[] buffer = null;
            try
            {
                if (PromptForKey(""))
                {
                    SaveVault(root, vaultKey);
                }
                else
                {
                    SaveVault(root, Utils.EmptyArray());
                }
                // SaveToBuffer runs twice. The first call starts from a null buffer and size 0,
                // and TrimBuffer then makes a buffer from the size that call reports. The second
                // call fills that buffer, and the result is trimmed to the final size.
                size = 0;
                root.SaveToBuffer(ref buffer, ref size);
                buffer = EncryptionHelpers.TrimBuffer(buffer, size);
                root.SaveToBuffer(ref buffer, ref size);
                buffer = EncryptionHelpers.TrimBuffer(buffer, size);
            }
            finally
            {
                object obj = root;
                EncryptionHelpers.FreeObject(ref obj);
                root = (Asn1.TElASN1ConstrainedTag)obj;
            }
            return buffer;
        }

        /// <summary>
        /// Frees every VaultEntry and empties the list. Clear, ClearEntries, the load resets and
        /// Dispose all go through here.
        /// </summary>
        protected internal void ReleaseEntries()
        {
            VaultEntry entry;
            for (int i = 0; i < FEntries.Count; i++)
            {
                entry = FEntries[i] as VaultEntry;
                object obj = entry;
                EncryptionHelpers.FreeObject(ref obj);
                entry = (VaultEntry)obj;
            }
            FEntries.Clear();
        }

        /// <summary>
        /// Clears the name, comment, entries, per-field key and key password. vaultKey, password
        /// and the salts are kept, so the next load can decrypt with them.
        /// </summary>
        protected internal void ResetVault()
        {
            vaultName = "";
            vaultComment = "";
            ReleaseEntries();
            encryptionKey = Utils.EmptyArray();
            keyPassword = "";
        }

        /// <summary>
        /// Returns the first entry whose Name matches under StringEquals with its third argument
        /// true, or null when none does. AddEntry relies on the same test to reject duplicate
        /// names.
        /// </summary>
        protected internal VaultEntry FindEntry(string name)
        {
            VaultEntry entry;
            VaultEntry result = null;
            for (int i = 0; i < FEntries.Count; i++)
            {
                entry = FEntries[i] as VaultEntry;
                if (StrUtils.StringEquals(entry.Name, name, true))
                {
                    result = entry;
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// Decrypts one value with the given key and returns a copy trimmed to the length the
        /// decryptor reports. A non-zero error is thrown with that same code. It serves for single
        /// encrypted fields and for checking a key in ChangeEncryptionKey.
        /// </summary>
        protected internal byte[] DecryptBytes(byte[] data, byte[] key)
        {
            int error;
            int size;
            Msg.TElMessageDecryptor decryptor;
            byte[] plain = null;
            decryptor = new Msg.TElMessageDecryptor((SBBaseClasses.TSBComponentBase)null);
            try
            {
                NotifySubcomponent(0, "PasswordVault.BeforeDecrypt.MessageDecryptor", decryptor);
                // The output buffer starts at the input length, and size comes back as the number
                // of bytes actually written.
                size = data != null ? data.Length : 0;
                Utils.SetLength(ref plain, size);
                error = decryptor.Decrypt(data, ref plain, ref size, key);
                if (error != 0)
                {
                    EncryptionHelpers.ThrowError(error, "Failed to decrypt data");
                }
                return BufferUtils.CloneArray(plain, 0, size);
            }
            finally
            {
                object obj = decryptor;
                EncryptionHelpers.FreeObject(ref obj);
                decryptor = (Msg.TElMessageDecryptor)obj;
            }
        }

        /// <summary>
        /// Encrypts value with encryptionKey and stores it in entry.EncProp: it is appended under
        /// name when index is -1, and replaces slot index otherwise. The current key is accepted
        /// when it is non-empty and the entry either has no key yet or has the same key; in any
        /// other case EntryKeyNeeded is raised. Returns false only when that prompt is cancelled.
        /// On success the entry's Key becomes encryptionKey.
        /// </summary>
        protected internal bool SetEncryptedProperty(VaultEntry entry, string name, byte[] value, int index)
        {
            bool result = false;
            byte[] encrypted;
            int keyLength = encryptionKey != null ? encryptionKey.Length : 0;
            int entryKeyLength;
            bool keyMatches;
            if (keyLength > 0)
            {
                entryKeyLength = entry.Key != null ? entry.Key.Length : 0;
                if (entryKeyLength != 0)
                {
                    keyMatches = BufferUtils.CompareMem(encryptionKey, entry.Key);
                }
                else
                {
                    // An entry with no stored key, such as one just added, accepts any non-empty
                    // key.
                    keyMatches = true;
                }
            }
            else
            {
                keyMatches = false;
            }
            if (!keyMatches)
            {
                if (PromptForKey(entry.Name))
                {
                    // Read again after the prompt, and an empty key or a key that differs from the
                    // entry's stored key now throws instead of prompting a second time.
                    keyLength = encryptionKey != null ? encryptionKey.Length : 0;
                    if (keyLength == 0)
                    {
                        EncryptionHelpers.ThrowError(1048578, "Encryption key not set");
                    }
                    else
                    {
                        entryKeyLength = entry.Key != null ? entry.Key.Length : 0;
                        if (entryKeyLength > 0 && !BufferUtils.CompareMem(encryptionKey, entry.Key))
                        {
                            EncryptionHelpers.ThrowError(1048578, "Invalid encryption key");
                        }
                    }
                }
                else
                {
                    return result;
                }
            }
            encrypted = EncryptBytes(value, encryptionKey);
            entry.Key = encryptionKey;
            if (index == -1)
            {
                entry.EncProp.Add(StrUtils.StrToUTF8(name), encrypted, 0);
            }
            else
            {
                entry.EncProp[index] = encrypted;
            }
            result = true;
            return result;
        }

        /// <summary>
        /// Encrypts data with key and returns a copy trimmed to the reported length. A non-zero
        /// error from the second Encrypt call is thrown with its code.
        /// </summary>
        protected internal byte[] EncryptBytes(byte[] data, byte[] key)
        {
            int error;
            int size;
            Msg.TElMessageEncryptor encryptor;
            byte[] buffer = null;
            byte[] result = null;
            encryptor = new Msg.TElMessageEncryptor((SBBaseClasses.TSBComponentBase)null);
            try
            {
                NotifySubcomponent(0, "PasswordVault.BeforeEncrypt.MessageEncryptor", encryptor);
                // The first Encrypt call, made with a null buffer and size 0, serves only to
                // report a size; its return value is ignored. The buffer is allocated from that
                // size for the real call.
                size = 0;
                encryptor.Encrypt(data, ref buffer, ref size, key);
                Utils.SetLength(ref buffer, size);
                error = encryptor.Encrypt(data, ref buffer, ref size, key);
                if (error == 0)
                {
                    result = BufferUtils.CloneArray(buffer, 0, size);
                }
                else
                {
                    EncryptionHelpers.ThrowError(error, "Failed to encrypt data");
                }
            }
            finally
            {
                object obj = encryptor;
                EncryptionHelpers.FreeObject(ref obj);
                encryptor = (Msg.TElMessageEncryptor)obj;
            }
            return result;
        }

        public string GetVaultName()
        {
            return vaultName;
        }
        public void SetVaultName(string value)
        {
            vaultName = value;
        }
        public string GetVaultComment()
        {
            return vaultComment;
        }
        public void SetVaultComment(string value)
        {
            vaultComment = value;
        }
        /// <summary>
        /// Returns the stored array itself, not a copy.
        /// </summary>
        public byte[] GetVaultKey()
        {
            return vaultKey;
        }
        /// <summary>
        /// Stores a copy of value and clears password, so Password no longer describes the key in
        /// use.
        /// </summary>
        public void SetVaultKey(byte[] value)
        {
            vaultKey = BufferUtils.CloneArray(value);
            password = "";
        }
        public string GetPassword()
        {
            return password;
        }
        /// <summary>
        /// An empty password clears vaultKey. Otherwise the key is derived from password and the
        /// current passwordSalt, and setting Salt later derives it again through SetPasswordSalt.
        /// </summary>
        public void SetPassword(string value)
        {
            password = value;
            if (StrUtils.StringIsEmpty(password))
            {
                vaultKey = Utils.EmptyArray();
            }
            else
            {
                vaultKey = BufferUtils.CloneArray(KeyDeriver.DeriveKey(password, passwordSalt));
            }
        }
        public bool GetIsUnlocked()
        {
            return entriesDecrypted;
        }
        /// <summary>
        /// False is stored as given. True is reset to false and a not-supported error is thrown, so
        /// only loading and decrypting an encrypted vault makes IsUnlocked true.
        /// </summary>
        public void SetIsUnlocked(bool value)
        {
            entriesDecrypted = value;
            if (entriesDecrypted)
            {
                entriesDecrypted = false;
                EncryptionHelpers.ThrowError(1048580, "Not supported on this platform");
            }
        }
        public byte[] GetEncryptionKey()
        {
            return encryptionKey;
        }
        /// <summary>
        /// Stores a copy of value and clears keyPassword, as SetVaultKey does for the vault key.
        /// </summary>
        public void SetEncryptionKey(byte[] value)
        {
            encryptionKey = BufferUtils.CloneArray(value);
            keyPassword = "";
        }
        public string GetKeyPassword()
        {
            return keyPassword;
        }
        /// <summary>
        /// Follows the same rule as SetPassword for the per-field key, using entrySalt.
        /// </summary>
        public void SetKeyPassword(string value)
        {
            keyPassword = value;
            if (StrUtils.StringIsEmpty(keyPassword))
            {
                encryptionKey = Utils.EmptyArray();
            }
            else
            {
                encryptionKey = BufferUtils.CloneArray(KeyDeriver.DeriveKey(keyPassword, entrySalt));
            }
        }
        /// <summary>
        /// Derives vaultKey again only while a password is set. A key given through SetVaultKey is
        /// left alone, because setting it cleared password.
        /// </summary>
        public void SetPasswordSalt(string value)
        {
            passwordSalt = value;
            if (!StrUtils.StringIsEmpty(password))
            {
                vaultKey = BufferUtils.CloneArray(KeyDeriver.DeriveKey(password, passwordSalt));
            }
        }
        /// <summary>
        /// Follows the same rule for encryptionKey: it is derived again only while keyPassword is
        /// non-empty.
        /// </summary>
        public void SetEntrySalt(string value)
        {
            entrySalt = value;
            if (!StrUtils.StringIsEmpty(keyPassword))
            {
                encryptionKey = BufferUtils.CloneArray(KeyDeriver.DeriveKey(keyPassword, entrySalt));
            }
        }
        /// <summary>
        /// Reports this class's own options, formatted by the VaultFactory converter, and passes
        /// any other name to the base class. Names are matched with SameText.
        /// </summary>
        protected internal override string GetOption(string name)
        {
            string result;
            if (EncryptionHelpers.SameText(name, "UseLocalMachineAccount"))
            {
                result = GetPlatform().FormatBool(useLocalMachineAccount);
            }
            else if (EncryptionHelpers.SameText(name, "Salt"))
            {
                result = GetPlatform().FormatString(passwordSalt);
            }
            else if (EncryptionHelpers.SameText(name, "EntrySalt"))
            {
                result = GetPlatform().FormatString(entrySalt);
            }
            else if (EncryptionHelpers.SameText(name, "NewEntrySalt"))
            {
                result = GetPlatform().FormatString(newEntrySalt);
            }
            else if (EncryptionHelpers.SameText(name, "TempPath"))
            {
                result = GetPlatform().FormatString(tempPath);
            }
            else
            {
                result = base.GetOption(name);
            }
            return result;
        }

        /// <summary>
        /// Salt and EntrySalt go through the salt setters, so keys derived from existing passwords
        /// are derived again. NewEntrySalt is only stored, for SetEntryKeyPassword to use.
        /// </summary>
        protected internal override void SetOption(string name, string value)
        {
            if (EncryptionHelpers.SameText(name, "UseLocalMachineAccount"))
            {
                useLocalMachineAccount = GetPlatform().ParseBool(value);
            }
            else if (EncryptionHelpers.SameText(name, "Salt"))
            {
                SetPasswordSalt(GetPlatform().ParseString(value));
            }
            else if (EncryptionHelpers.SameText(name, "EntrySalt"))
            {
                SetEntrySalt(GetPlatform().ParseString(value));
            }
            else if (EncryptionHelpers.SameText(name, "NewEntrySalt"))
            {
                newEntrySalt = GetPlatform().ParseString(value);
            }
            else if (EncryptionHelpers.SameText(name, "TempPath"))
            {
                tempPath = GetPlatform().ParseString(value);
            }
            else
            {
                base.SetOption(name, value);
            }
        }

        protected internal override void ResetOverride()
        {
            base.ResetOverride();
            ResetState();
        }

        /// <summary>
        /// Uses the owner as the event sink when it implements VaultEvents. FEntries is created
        /// before ResetState because ResetState clears it.
        /// </summary>
        public PasswordVault(object owner, object parent) : base(owner, parent)
        {
            if (owner is VaultEvents)
            {
                eventSink = (VaultEvents)owner;
            }
            FEntries = new SBLists.ArrayList();
            ResetState();
            Runtime2.GetInstance().Initialize();
        }

        /// <summary>
        /// Frees the entries before the list that holds them, then disposes the base component.
        /// </summary>
        public override void Dispose()
        {
            ReleaseEntries();
            object entries = FEntries;
            EncryptionHelpers.FreeObject(ref entries);
            FEntries = (SBLists.ArrayList)entries;
            base.Dispose();
        }

        public static void Register()
        {
            RegisterFactory(PasswordVault.VaultFactory.Instance);
        }

        public static void Unregister()
        {
            UnregisterFactory(PasswordVault.VaultFactory.Instance);
        }

        /// <summary>
        /// Same as ResetVault, so vaultKey and password are kept.
        /// </summary>
        public void Clear()
        {
            ResetVault();
        }

        /// <summary>
        /// Names that IsSpecialFileName accepts skip the existence check and go straight to
        /// StreamHelpers.OpenRead. The stream is freed even when parsing throws.
        /// </summary>
        public void LoadVaultFromFile(string fileName)
        {
            if (!EncryptionHelpers.IsSpecialFileName(fileName) && !File.Exists(fileName))
            {
                EncryptionHelpers.ThrowError(51380225, "The input file does not exist");
            }
            Stream stream = StreamHelpers.OpenRead(fileName);
            try
            {
                ReadVaultStream(stream);
            }
            finally
            {
                object obj = stream;
                EncryptionHelpers.FreeObject(ref obj);
                stream = (Stream)obj;
            }
        }

        public void LoadFromStream(Stream stream)
        {
            ReadVaultStream(stream);
        }

        public void LoadFromBuffer(byte[] buffer)
        {
            LoadVaultFromBuffer(buffer);
        }

        /// <summary>
        /// The output stream is created before the KeyNeeded prompt inside SaveVaultToStream, and
        /// it is freed afterwards in every case.
        /// </summary>
        public void SaveToFile(string fileName)
        {
            Stream stream = StreamHelpers.CreateWrite(fileName);
            try
            {
                SaveVaultToStream(stream);
            }
            finally
            {
                object obj = stream;
                EncryptionHelpers.FreeObject(ref obj);
                stream = (Stream)obj;
            }
        }

        public void SaveToStream(Stream stream)
        {
            SaveVaultToStream(stream);
        }

        public byte[] GetBuffer()
        {
            byte[] buffer = ToBuffer();
            return buffer;
        }

        /// <summary>
        /// Unlike Clear, this also drops vaultKey and password, so the next save is unencrypted
        /// unless a key is set again.
        /// </summary>
        public void ClearAll()
        {
            ResetVault();
            vaultKey = Utils.EmptyArray();
            password = "";
        }

        /// <summary>
        /// Joins entry names in list order with ListDelimiter, with no trailing delimiter; an empty
        /// vault gives an empty string.
        /// </summary>
        public string GetEntryNames()
        {
            VaultEntry entry;
            string result = "";
            if (FEntries.Count > 0)
            {
                for (int i = 0; i < FEntries.Count; i++)
                {
                    entry = FEntries[i] as VaultEntry;
                    result += entry.Name;
                    if (i < FEntries.Count - 1)
                    {
                        result += ListDelimiter;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Appends a new entry with no fields and no key. A name that FindEntry already matches
        /// throws instead.
        /// </summary>
        public void AddEntry(string entryName)
        {
            VaultEntry entry = FindEntry(entryName);
            if (entry == null)
            {
                entry = new VaultEntry();
                entry.Name = entryName;
                FEntries.Add(entry);
            }
            else
            {
                EncryptionHelpers.ThrowError(51380228, "The entry with this name already exists");
            }
        }

        /// <summary>
        /// Takes the entry out of the list before freeing it; an unknown name throws.
        /// </summary>
        public void RemoveEntry(string entryName)
        {
            VaultEntry entry = FindEntry(entryName);
            if (entry != null)
            {
                FEntries.Remove(entry);
                object obj = entry;
                EncryptionHelpers.FreeObject(ref obj);
                entry = (VaultEntry)obj;
            }
            else
            {
                EncryptionHelpers.ThrowError(51380227, "The entry with the specified name was not found");
            }
        }

        public void ClearEntries()
        {
            ReleaseEntries();
        }

        /// <summary>
        /// Lists the plain field names, then the encrypted ones when includeEncrypted is set,
        /// without decrypting anything. A delimiter separates the two groups only when both are
        /// non-empty. For example, plain user and url with encrypted pass give user, url and pass
        /// joined by ListDelimiter, while no plain fields give just pass.
        /// </summary>
        public string GetFieldNames(string entryName, bool includeEncrypted)
        {
            VaultEntry entry;
            string result = "";
            entry = FindEntry(entryName);
            if (entry != null)
            {
                for (int i = 0; i < entry.Prop.Count; i++)
                {
                    result += StrUtils.UTF8ToStr(entry.Prop.get_OIDs(i));
                    if (i < entry.Prop.Count - 1)
                    {
                        result += ListDelimiter;
                    }
                }
                if (includeEncrypted)
                {
                    if (entry.Prop.Count > 0 && entry.EncProp.Count > 0)
                    {
                        result += ListDelimiter;
                    }
                    for (int i = 0; i < entry.EncProp.Count; i++)
                    {
                        result += StrUtils.UTF8ToStr(entry.EncProp.get_OIDs(i));
                        if (i < entry.EncProp.Count - 1)
                        {
                            result += ListDelimiter;
                        }
                    }
                }
            }
            else
            {
                EncryptionHelpers.ThrowError(51380227, "The entry with the specified name was not found");
            }
            return result;
        }

        /// <summary>
        /// Looks for fieldName among the plain fields first and returns the stored array. Failing
        /// that, it looks among the encrypted fields and decrypts with encryptionKey. It prompts
        /// for a key when none is set, when the key differs from the entry's stored key, or when
        /// decryption with a key that looked right throws. Cancelling a prompt throws, and so does
        /// a missing entry or field.
        /// </summary>
        public byte[] GetFieldBytes(string entryName, string fieldName)
        {
            VaultEntry entry;
            bool found;
            byte[] result = null;
            entry = FindEntry(entryName);
            if (entry != null)
            {
                found = false;
                for (int i = 0; i < entry.Prop.Count; i++)
                {
                    if (StrUtils.StringEquals(StrUtils.UTF8ToStr(entry.Prop.get_OIDs(i)), fieldName, true))
                    {
                        result = entry.Prop[i];
                        found = true;
                        break;
                    }
                }
                if (!found)
                {
                    for (int i = 0; i < entry.EncProp.Count; i++)
                    {
                        if (StrUtils.StringEquals(StrUtils.UTF8ToStr(entry.EncProp.get_OIDs(i)), fieldName, true))
                        {
                            int keyLength = encryptionKey != null ? encryptionKey.Length : 0;
                            bool needKey;
                            if (keyLength == 0)
                            {
                                needKey = true;
                            }
                            else
                            {
                                int entryKeyLength = entry.Key != null ? entry.Key.Length : 0;
                                // An entry without a stored key accepts the current key without a
                                // prompt; a wrong key then shows up as the decryption failure
                                // caught below.
                                needKey = entryKeyLength > 0 && !BufferUtils.CompareMem(encryptionKey, entry.Key);
                            }
                            if (needKey)
                            {
                                if (PromptForKey(entry.Name))
                                {
                                    result = DecryptBytes(entry.EncProp[i], encryptionKey);
                                    // Remembers the key that worked, so later reads of this entry
                                    // skip the prompt.
                                    entry.Key = encryptionKey;
                                }
                                else
                                {
                                    EncryptionHelpers.ThrowError(1048578, "Failed to decrypt data");
                                }
                            }
                            else
                            {
                                try
                                {
                                    result = DecryptBytes(entry.EncProp[i], encryptionKey);
                                }
                                catch (Exception)
                                {
                                    // A failed decrypt gets one prompt and one retry, and a second
                                    // failure propagates.
                                    if (PromptForKey(entry.Name))
                                    {
                                        result = DecryptBytes(entry.EncProp[i], encryptionKey);
                                        entry.Key = encryptionKey;
                                    }
                                    else
                                    {
                                        EncryptionHelpers.ThrowError(1048578, "Failed to decrypt data");
                                    }
                                }
                            }
                            found = true;
                            break;
                        }
                    }
                }
                if (!found)
                {
                    EncryptionHelpers.ThrowError(1048577, "The field with the specified name was not found");
                }
            }
            else
            {
                EncryptionHelpers.ThrowError(51380227, "The entry with the specified name was not found");
            }
            return result;
        }

        /// <summary>
        /// Decodes the field as UTF-8, after the same lookup and prompts as GetFieldBytes.
        /// </summary>
        public string GetFieldString(string entryName, string fieldName)
        {
            string result = StrUtils.UTF8ToStr(GetFieldBytes(entryName, fieldName));
            return result;
        }

        /// <summary>
        /// Writes fieldName, moving it between plain and encrypted storage when the encrypted flag
        /// differs from where the field is now. Plain storage needs no key. Encrypted storage goes
        /// through SetEncryptedProperty, and if its prompt is cancelled the field keeps its old
        /// value and place, or no field is added.
        /// </summary>
        public void SetFieldBytes(string entryName, string fieldName, byte[] value, bool encrypted)
        {
            VaultEntry entry = FindEntry(entryName);
            if (entry != null)
            {
                for (int i = 0; i < entry.Prop.Count; i++)
                {
                    if (StrUtils.StringEquals(StrUtils.UTF8ToStr(entry.Prop.get_OIDs(i)), fieldName, true))
                    {
                        if (encrypted)
                        {
                            if (SetEncryptedProperty(entry, fieldName, value, -1))
                            {
                                // The plain copy is removed only after the encrypted one was
                                // stored, so a cancelled prompt leaves the plain value in place.
                                entry.Prop.Remove(i);
                            }
                        }
                        else
                        {
                            entry.Prop[i] = value;
                        }
                        return;
                    }
                }
                for (int i = 0; i < entry.EncProp.Count; i++)
                {
                    if (StrUtils.StringEquals(StrUtils.UTF8ToStr(entry.EncProp.get_OIDs(i)), fieldName, true))
                    {
                        if (encrypted)
                        {
                            SetEncryptedProperty(entry, fieldName, value, i);
                        }
                        else
                        {
                            // Making an encrypted field plain stores the new value without
                            // decrypting the old one, so no key is needed.
                            entry.Prop.Add(StrUtils.StrToUTF8(fieldName), value, 0);
                            entry.EncProp.Remove(i);
                        }
                        return;
                    }
                }
                if (encrypted)
                {
                    SetEncryptedProperty(entry, fieldName, value, -1);
                }
                else
                {
                    entry.Prop.Add(StrUtils.StrToUTF8(fieldName), value, 0);
                }
            }
            else
            {
                EncryptionHelpers.ThrowError(51380227, "The entry with the specified name was not found");
            }
        }

        /// <summary>
        /// Encodes value as UTF-8 and stores it as SetFieldBytes does.
        /// </summary>
        public void SetFieldString(string entryName, string fieldName, string value, bool encrypted)
        {
            SetFieldBytes(entryName, fieldName, StrUtils.StrToUTF8(value), encrypted);
        }

        /// <summary>
        /// Removes the first matching plain field, or else the first matching encrypted one,
        /// without needing any key. A name found in neither throws.
        /// </summary>
        public void DeleteField(string entryName, string fieldName)
        {
            VaultEntry entry = FindEntry(entryName);
            if (entry != null)
            {
                bool found = false;
                for (int i = 0; i < entry.Prop.Count; i++)
                {
                    if (StrUtils.StringEquals(StrUtils.UTF8ToStr(entry.Prop.get_OIDs(i)), fieldName, true))
                    {
                        entry.Prop.Remove(i);
                        found = true;
                        break;
                    }
                }
                if (!found)
                {
                    for (int i = 0; i < entry.EncProp.Count; i++)
                    {
                        if (StrUtils.StringEquals(StrUtils.UTF8ToStr(entry.EncProp.get_OIDs(i)), fieldName, true))
                        {
                            entry.EncProp.Remove(i);
                            found = true;
                            break;
                        }
                    }
                }
                if (!found)
                {
                    EncryptionHelpers.ThrowError(1048577, "The field with the specified name was not found");
                }
            }
            else
            {
                EncryptionHelpers.ThrowError(51380227, "The entry with the specified name was not found");
            }
        }

        /// <summary>
        /// Re-encrypts all of an entry's encrypted fields from the current key to newKey, then
        /// makes newKey the current encryptionKey. The current key is first checked by decrypting
        /// the first encrypted field, with prompts as in GetFieldBytes, and a cancelled prompt
        /// returns with nothing changed. An entry without encrypted fields only loses its stored
        /// key.
        /// </summary>
        public void ChangeEncryptionKey(string entryName, byte[] newKey)
        {
            VaultEntry entry = FindEntry(entryName);
            if (entry != null)
            {
                if (entry.EncProp.Count > 0)
                {
                    byte[] oldKey = entry.Key;
                    int keyLength = encryptionKey != null ? encryptionKey.Length : 0;
                    bool needKey;
                    if (keyLength == 0)
                    {
                        needKey = true;
                    }
                    else
                    {
                        int oldKeyLength = oldKey != null ? oldKey.Length : 0;
                        needKey = oldKeyLength > 0 && !BufferUtils.CompareMem(encryptionKey, oldKey);
                    }
                    if (needKey)
                    {
                        if (PromptForKey(entry.Name))
                        {
                            DecryptBytes(entry.EncProp[0], encryptionKey);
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
                            DecryptBytes(entry.EncProp[0], encryptionKey);
                        }
                        catch (Exception)
                        {
                            if (PromptForKey(entry.Name))
                            {
                                DecryptBytes(entry.EncProp[0], encryptionKey);
                            }
                            else
                            {
                                return;
                            }
                        }
                    }
                    byte[] plain;
                    // Every field is re-encrypted into this list before any is replaced, so an
                    // exception midway leaves the entry's fields and key unchanged.
                    SBLists.TElByteArrayList reencrypted = new SBLists.TElByteArrayList();
                    try
                    {
                        for (int i = 0; i < entry.EncProp.Count; i++)
                        {
                            plain = DecryptBytes(entry.EncProp[i], encryptionKey);
                            reencrypted.Add(EncryptBytes(plain, newKey));
                        }
                        for (int i = 0; i < entry.EncProp.Count; i++)
                        {
                            entry.EncProp[i] = reencrypted[i];
                        }
                        entry.Key = newKey;
                    }
                    finally
                    {
                        object obj = reencrypted;
                        EncryptionHelpers.FreeObject(ref obj);
                        reencrypted = (SBLists.TElByteArrayList)obj;
                    }
                }
                else
                {
                    entry.Key = EncryptionHelpers.EmptyBuffer();
                }
            }
            else
            {
                EncryptionHelpers.ThrowError(51380227, "The entry with the specified name was not found");
            }
            // Reached after a successful change or for an entry without encrypted fields; a
            // cancelled prompt returns earlier and keeps the old key.
            encryptionKey = BufferUtils.CloneArray(newKey);
        }

        /// <summary>
        /// Derives the new key from newPassword with newEntrySalt rather than entrySalt, then
        /// records newPassword as keyPassword.
        /// </summary>
        public void SetEntryKeyPassword(string entryName, string newPassword)
        {
            ChangeEncryptionKey(entryName, KeyDeriver.DeriveKey(newPassword, newEntrySalt));
            keyPassword = newPassword;
        }
        public string VaultName
        {
            get
            {
                return GetVaultName();
            }
            set
            {
                SetVaultName(value);
            }
        }
        public string VaultComment
        {
            get
            {
                return GetVaultComment();
            }
            set
            {
                SetVaultComment(value);
            }
        }
        /// <summary>
        /// The getter returns the stored array and the setter stores a copy, through GetVaultKey
        /// and SetVaultKey.
        /// </summary>
        public byte[] VaultKey
        {
            get
            {
                return GetVaultKey();
            }
            set
            {
                SetVaultKey(value);
            }
        }
        public string Password
        {
            get
            {
                return GetPassword();
            }
            set
            {
                SetPassword(value);
            }
        }
        public bool IsUnlocked
        {
            get
            {
                return GetIsUnlocked();
            }
            set
            {
                SetIsUnlocked(value);
            }
        }
        public byte[] EncryptionKey
        {
            get
            {
                return GetEncryptionKey();
            }
            set
            {
                SetEncryptionKey(value);
            }
        }
        public string KeyPassword
        {
            get
            {
                return GetKeyPassword();
            }
            set
            {
                SetKeyPassword(value);
            }
        }
        /// <summary>
        /// The add and remove accessors maintain the chain in keyNeededHandler; PromptForKey raises
        /// its prompt through eventSink.
        /// </summary>
        [ComponentEvent("KeyNeeded")]
        public event CancelableEventHandler KeyNeeded
        {
            add
            {
                keyNeededHandler = Delegate.Combine(keyNeededHandler, value) as CancelableEventHandler;
            }
            remove
            {
                keyNeededHandler = Delegate.Remove(keyNeededHandler, value) as CancelableEventHandler;
            }
        }

        /// <summary>
        /// The accessors maintain entryKeyNeededHandler the same way, and the entry name reaches
        /// the sink through FireEntryKeyNeeded.
        /// </summary>
        [ComponentEvent("EntryKeyNeeded")]
        public event EntryEventHandler EntryKeyNeeded
        {
            add
            {
                entryKeyNeededHandler = Delegate.Combine(entryKeyNeededHandler, value) as EntryEventHandler;
            }
            remove
            {
                entryKeyNeededHandler = Delegate.Remove(entryKeyNeededHandler, value) as EntryEventHandler;
            }
        }
        /// <summary>
        /// Returns the shared VaultFactory instance, which formats and parses option values for
        /// GetOption and SetOption.
        /// </summary>
        public override Converters.ValueConverter GetPlatform()
        {
            return PasswordVault.VaultFactory.Instance;
        }

        public static void RegisterFactory(Converters.ValueConverter factory)
        {
            ComponentBase.ComponentFactory.Registry.RegisterSelf();
        }

        public static void UnregisterFactory(Converters.ValueConverter factory)
        {
            ComponentBase.ComponentFactory.Registry.UnregisterSelf();
        }
        /// <summary>
        /// Singleton factory, built once in the static constructor, that reports PasswordVault as
        /// its component type and creates instances for a given owner and parent.
        /// </summary>
        public class VaultFactory : ComponentBase.ComponentFactory
        {
            public static readonly PasswordVault.VaultFactory Instance;
            protected internal VaultFactory() : base()
            {
            }

            static VaultFactory()
            {
                Instance = new PasswordVault.VaultFactory();
            }

            public override Type ComponentType()
            {
                return typeof(PasswordVault);
            }

            public override object CreateComponent(object owner, object parent)
            {
                return new PasswordVault(owner, parent);
            }

            public override void RegisterSelf()
            {
                PasswordVault.RegisterFactory(this);
            }

            public override void UnregisterSelf()
            {
                PasswordVault.UnregisterFactory(this);
            }
        }
    }
}
