/*
 * Wraps a native PGP keyring (FKeyring) and mirrors its contents into two wrapper lists, one for
 * public keys and one for secret keys, with subkeys held as entries of their own. The keyring
 * counts as open exactly while FKeyring is non-null: CreateNew or a Load method opens it, Close
 * releases it, and most actions check IsOpen first. Each action that changes the keyring ends with
 * RefreshKeys, which resynchronises the wrapper lists and discards any selection made by Select.
 * The armor settings are read and written by name through GetSetting and SetSetting, and are
 * applied to the native keyring only when saving.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Security.Cryptography.X509Certificates;
using nsoftware.SecureBlackbox;
using SBPGPKeys;
using SBSecurityUtils;
using SBStrUtils;
using SBLists;

namespace CadesSigning
{
    [ComponentAttribute("PGPKeyring", 514, "")]
    public class PgpKeyring : ProviderSettings
    {
        /// <summary>
        /// Set only when the constructor's first argument implements IErrorReporter; otherwise it
        /// stays null.
        /// </summary>
        protected internal IErrorReporter Owner;
        
        /// <summary>
        /// Null while the keyring is closed; HasKeyring and IsOpen test this field alone.
        /// </summary>
        protected internal TElPGPKeyring FKeyring;
        
        /// <summary>
        /// Mirrors of the native keyring kept in step by RefreshKeys; top-level keys and each of
        /// their subkeys get separate entries.
        /// </summary>
        protected internal KeyList PublicKeyList;
        
        protected internal KeyList SecretKeyList;
        
        /// <summary>
        /// Filled only by Select. ClearSelections empties them, and RefreshKeys calls it, so any
        /// keyring change drops the selection.
        /// </summary>
        protected internal KeyList SelectedPublicKeys;
        
        protected internal KeyList SelectedSecretKeys;
        
        /// <summary>
        /// A separate wrapper made by SetPinnedKey and consumed by AddPinned; it is not an entry of
        /// any key list.
        /// </summary>
        protected internal PgpKeyWrapper PinnedKey;
        
        protected internal String TempPath;
        
        /// <summary>
        /// Passed as the third argument of every FKeyring.Save call. Non-empty ArmorHeaders and
        /// ArmorBoundary are copied onto the native keyring before each save.
        /// </summary>
        protected internal Boolean Armor;
        
        protected internal String ArmorHeaders;
        
        protected internal String ArmorBoundary;
        
        /// <summary>
        /// Called at the start of RefreshKeys and of Select.
        /// </summary>
        protected internal void ClearSelections()
        {
            SelectedPublicKeys.Clear();
            SelectedSecretKeys.Clear();
        }

        
        /// <summary>
        /// Finds a wrapper's native secret key in FKeyring by comparing its Tag by reference with
        /// each keyring entry, so a match needs that Tag to point at the keyring's own key object.
        /// For a top-level key it returns the key index and leaves SubkeyIndex at -1. For a subkey
        /// it scans every key's subkeys and returns the parent index with SubkeyIndex set. Both
        /// values stay -1 when nothing matches, for example after the key has been removed.
        /// </summary>
        protected internal Int32 FindKeyInKeyring(TElPGPCustomSecretKey Key, Boolean IsSubkey, ref Int32 SubkeyIndex)
        {
            Int32 i;
            Int32 j;
            Boolean b;
            Int32 result = -1;
            SubkeyIndex = -1;
            for (i = 0; i <= FKeyring.SecretCount - 1; i++)
            {
                if (!(IsSubkey))
                {
                    if (Key.Tag == (Object)FKeyring.get_SecretKeys(i))
                    {
                        result = i;
                        break;
                    }
                }
                else
                {
                    // b carries a hit out of the inner loop so the outer loop stops at the first
                    // match.
                    b = false;
                    for (j = 0; j <= FKeyring.get_SecretKeys(i).SubkeyCount - 1; j++)
                    {
                        if (Key.Tag == (Object)FKeyring.get_SecretKeys(i)[j])
                        {
                            result = i;
                            SubkeyIndex = j;
                            b = true;
                            break;
                        }
                    }
                    if (b)
                    {
                        break;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Public-key counterpart of the overload above, reading public keys through the FKeyring
        /// indexer; the same -1 conventions apply.
        /// </summary>
        protected internal Int32 FindKeyInKeyring(TElPGPCustomPublicKey Key, Boolean IsSubkey, ref Int32 SubkeyIndex)
        {
            Int32 i;
            Int32 j;
            Boolean b;
            Int32 result = -1;
            SubkeyIndex = -1;
            for (i = 0; i <= FKeyring.PublicCount - 1; i++)
            {
                if (!(IsSubkey))
                {
                    if (Key.Tag == (Object)FKeyring[i])
                    {
                        result = i;
                        break;
                    }
                }
                else
                {
                    b = false;
                    for (j = 0; j <= FKeyring[i].SubkeyCount - 1; j++)
                    {
                        if (Key.Tag == (Object)FKeyring[i][j])
                        {
                            result = i;
                            SubkeyIndex = j;
                            b = true;
                            break;
                        }
                    }
                    if (b)
                    {
                        break;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Reverse lookup. Returns the index in SecretKeyList of the wrapper whose native key's Tag
        /// is the given keyring key, or -1. Wrappers without a native secret key are skipped.
        /// </summary>
        protected internal Int32 FindKeyringKey(TElPGPCustomSecretKey Key)
        {
            Int32 i;
            Int32 result = -1;
            for (i = 0; i <= SecretKeyList.Count - 1; i++)
            {
                if ((SecretKeyList[i].NativeSecretKey != null) && (SecretKeyList[i].NativeSecretKey.Tag == (Object)Key))
                {
                    result = i;
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// The same reverse lookup over PublicKeyList.
        /// </summary>
        protected internal Int32 FindKeyringKey(TElPGPCustomPublicKey Key)
        {
            Int32 i;
            Int32 result = -1;
            for (i = 0; i <= PublicKeyList.Count - 1; i++)
            {
                if ((PublicKeyList[i].NativePublicKey != null) && (PublicKeyList[i].NativePublicKey.Tag == (Object)Key))
                {
                    result = i;
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// Deletes the wrapped key from FKeyring. The secret path is taken whenever the wrapper
        /// holds a native secret key; otherwise the public path is used. A found subkey is removed
        /// from its parent only, while a top-level key is removed whole. If the key is no longer in
        /// the keyring, nothing is deleted, but the lists are still refreshed.
        /// </summary>
        protected internal void RemoveKey(PgpKeyWrapper a)
        {
            Int32 keyIndex;
            Int32 subkeyIndex = 0;
            if (a.NativeSecretKey != null)
            {
                keyIndex = FindKeyInKeyring(a.NativeSecretKey, a.IsSubkeyValue, ref subkeyIndex);
                if (keyIndex > -1)
                {
                    if (subkeyIndex > -1)
                        FKeyring.get_SecretKeys(keyIndex).RemoveSubkey(subkeyIndex);
                    else
                        FKeyring.RemoveSecretKey(keyIndex);
                }
            }
            else
            {
                keyIndex = FindKeyInKeyring(a.NativePublicKey, a.IsSubkeyValue, ref subkeyIndex);
                // RemovePublicKey is called with false. A false result, which the message ties to
                // an associated secret key, is reported as error 27262978 and the key stays.
                if (keyIndex > -1)
                {
                    if (subkeyIndex > -1)
                        FKeyring[keyIndex].RemoveSubkey(subkeyIndex);
                    else if (!(FKeyring.RemovePublicKey(keyIndex, false)))
                        ErrorUtils.RaiseError(27262978, "Cannot remove public keys with an associated secret key");
                }
            }
            // Refreshing drops the removed wrapper and shifts the entries after it, so indices
            // taken before the call no longer hold.
            RefreshKeys();
        }

        /// <summary>
        /// Brings SecretKeyList and PublicKeyList in line with FKeyring without rebuilding them.
        /// Stale wrappers are removed, surviving wrappers are reassigned in place, and keys with no
        /// wrapper get a new one appended. Example: secret keys A (with subkey A1) and B, and a
        /// list [wA, wX] where X was deleted. Pruning leaves [wA], wA is reassigned, then wA1 and
        /// wB are appended, giving [wA, wA1, wB].
        /// </summary>
        protected internal void RefreshKeys()
        {
            Int32 i;
            Int32 keyIndex;
            Int32 subkeyIndex = 0;
            ClearSelections();
            // With no keyring both lists end up empty; Close relies on this.
            if (FKeyring == null)
            {
                SecretKeyList.Clear();
                PublicKeyList.Clear();
                return;
            }
            // With no secret keys every wrapper is stale, so the list is emptied without
            // searching.
            if (FKeyring.SecretCount == 0)
                SecretKeyList.Clear();
            else
            {
                // Prune pass: i advances only when the entry is kept, because RemoveAt moves the
                // next entry into slot i.
                i = 0;
                while (i < SecretKeyList.Count)
                {
                    PgpKeyWrapper key = SecretKeyList[i];
                    keyIndex = FindKeyInKeyring(key.NativeSecretKey, key.IsSubkeyValue, ref subkeyIndex);
                    if (keyIndex > -1)
                        i++;
                    else
                        SecretKeyList.RemoveAt(i);
                }
                // Add-or-update pass over each top-level secret key, followed by that key's
                // subkeys.
                for (i = 0; i <= FKeyring.SecretCount - 1; i++)
                {
                    keyIndex = FindKeyringKey((TElPGPCustomSecretKey)FKeyring.get_SecretKeys(i));
                    if (keyIndex > -1)
                        SecretKeyList[keyIndex].AssignKey(FKeyring.get_SecretKeys(i));
                    else
                    {
                        PgpKeyWrapper key = new PgpKeyWrapper();
                        // If AssignKey throws, the new wrapper is released before rethrowing, so
                        // it never enters the list. Entries already processed in this call stay
                        // updated.
                        try
                        {
                            key.AssignKey(FKeyring.get_SecretKeys(i));
                        }
                        catch (Exception)
                        {
                            Object obj = key;
                            ErrorUtils.FreeAndNil(ref obj);
                            key = (PgpKeyWrapper)obj;
                            throw;
                        }
                        SecretKeyList.AddItem(key);
                    }
                    // Subkeys are assigned together with their parent key as the second argument;
                    // top-level keys are assigned alone.
                    for (subkeyIndex = 0; subkeyIndex <= FKeyring.get_SecretKeys(i).SubkeyCount - 1; subkeyIndex++)
                    {
                        keyIndex = FindKeyringKey((TElPGPCustomSecretKey)FKeyring.get_SecretKeys(i)[subkeyIndex]);
                        if (keyIndex > -1)
                            SecretKeyList[keyIndex].AssignKey(FKeyring.get_SecretKeys(i)[subkeyIndex], FKeyring.get_SecretKeys(i));
                        else
                        {
                            PgpKeyWrapper key = new PgpKeyWrapper();
                            try
                            {
                                key.AssignKey(FKeyring.get_SecretKeys(i)[subkeyIndex], FKeyring.get_SecretKeys(i));
                            }
                            catch (Exception)
                            {
                                Object obj = key;
                                ErrorUtils.FreeAndNil(ref obj);
                                key = (PgpKeyWrapper)obj;
                                throw;
                            }
                            SecretKeyList.AddItem(key);
                        }
                    }
                }
            }
            // The same prune and add-or-update passes for public keys.
            if (FKeyring.PublicCount == 0)
                PublicKeyList.Clear();
            else
            {
                i = 0;
                while (i < PublicKeyList.Count)
                {
                    PgpKeyWrapper key = PublicKeyList[i];
                    keyIndex = FindKeyInKeyring(key.NativePublicKey, key.IsSubkeyValue, ref subkeyIndex);
                    if (keyIndex > -1)
                        i++;
                    else
                        PublicKeyList.RemoveAt(i);
                }
                for (i = 0; i <= FKeyring.PublicCount - 1; i++)
                {
                    keyIndex = FindKeyringKey((TElPGPCustomPublicKey)FKeyring[i]);
                    if (keyIndex > -1)
                        PublicKeyList[keyIndex].AssignKey(FKeyring[i]);
                    else
                    {
                        PgpKeyWrapper key = new PgpKeyWrapper();
                        try
                        {
                            key.AssignKey(FKeyring[i]);
                        }
                        catch (Exception)
                        {
                            Object obj = key;
                            ErrorUtils.FreeAndNil(ref obj);
                            key = (PgpKeyWrapper)obj;
                            throw;
                        }
                        PublicKeyList.AddItem(key);
                    }
                    for (subkeyIndex = 0; subkeyIndex <= FKeyring[i].SubkeyCount - 1; subkeyIndex++)
                    {
                        keyIndex = FindKeyringKey((TElPGPCustomPublicKey)FKeyring[i][subkeyIndex]);
                        if (keyIndex > -1)
                            PublicKeyList[keyIndex].AssignKey(FKeyring[i][subkeyIndex], FKeyring[i]);
                        else
                        {
                            PgpKeyWrapper key = new PgpKeyWrapper();
                            try
                            {
                                key.AssignKey(FKeyring[i][subkeyIndex], FKeyring[i]);
                            }
                            catch (Exception)
                            {
                                Object obj = key;
                                ErrorUtils.FreeAndNil(ref obj);
                                key = (PgpKeyWrapper)obj;
                                throw;
                            }
                            PublicKeyList.AddItem(key);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the live list that RefreshKeys edits, not a snapshot, so its entries and indices
        /// change after any keyring change. RaiseError is called with 1048579 when the keyring is
        /// closed.
        /// </summary>
        public KeyList GetPublicKeys()
        {
            if (!(IsOpen))
                ErrorUtils.RaiseError(1048579, "The keyring is not opened");
            KeyList tmp0_1 = PublicKeyList;
            return tmp0_1;
        }

        public KeyList GetSecretKeys()
        {
            if (!(IsOpen))
                ErrorUtils.RaiseError(1048579, "The keyring is not opened");
            KeyList tmp0_1 = SecretKeyList;
            return tmp0_1;
        }

        /// <summary>
        /// Selections hold wrappers newly built by Select, distinct from the entries of
        /// PublicKeyList and SecretKeyList.
        /// </summary>
        public KeyList GetSelectedPublicKeys()
        {
            if (!(IsOpen))
                ErrorUtils.RaiseError(1048579, "The keyring is not opened");
            KeyList tmp0_1 = SelectedPublicKeys;
            return tmp0_1;
        }

        public KeyList GetSelectedSecretKeys()
        {
            if (!(IsOpen))
                ErrorUtils.RaiseError(1048579, "The keyring is not opened");
            KeyList tmp0_1 = SelectedSecretKeys;
            return tmp0_1;
        }

        /// <summary>
        /// The only test for being open; the IsOpen property calls this.
        /// </summary>
        public Boolean HasKeyring()
        {
            Boolean tmp0_0 = FKeyring != null;
            return tmp0_0;
        }

        public PgpKeyWrapper GetPinnedKey()
        {
            PgpKeyWrapper tmp0_1 = PinnedKey;
            return tmp0_1;
        }

        /// <summary>
        /// Passing the object already held does nothing. Otherwise the old pinned wrapper is
        /// released. A non-null a is then stored as a new wrapper filled by CopyFrom, not as a
        /// itself. Null simply clears the pinned key. No open check is made.
        /// </summary>
        public void SetPinnedKey(PgpKeyWrapper a)
        {
            if ((Object)a != (Object)PinnedKey)
            {
                if (PinnedKey != null)
                    try
                    {
                        Object obj = PinnedKey;
                        ErrorUtils.FreeAndNil(ref obj);
                        PinnedKey = (PgpKeyWrapper)obj;
                    }
                    finally
                    {
                        // The finally nulls the field even if releasing the old wrapper throws.
                        this.PinnedKey = null;
                    }
                if (a != null)
                {
                    PinnedKey = new PgpKeyWrapper();
                    PinnedKey.CopyFrom(a);
                }
            }
        }

        /// <summary>
        /// Handles four setting names, matched with StringEquals with its flag set to true, and
        /// encodes the field through the factory from GetFactory. Any other name is passed to the
        /// base class.
        /// </summary>
        protected internal override String GetSetting(String a)
        {
            String result;
            if (SBStrUtils.__Global.StringEquals(a, "TempPath", true))
                result = GetFactory().EncodeString(TempPath);
            else if (SBStrUtils.__Global.StringEquals(a, "Armor", true))
                result = GetFactory().EncodeBool(Armor);
            else if (SBStrUtils.__Global.StringEquals(a, "ArmorHeaders", true))
                result = GetFactory().EncodeString(ArmorHeaders);
            else if (SBStrUtils.__Global.StringEquals(a, "ArmorBoundary", true))
                result = GetFactory().EncodeString(ArmorBoundary);
            else
                result = base.GetSetting(a);
            return result;
        }

        /// <summary>
        /// Inverse of GetSetting. Armor is decoded by DecodeBool with false as its second argument.
        /// </summary>
        protected internal override void SetSetting(String a, String b)
        {
            if (SBStrUtils.__Global.StringEquals(a, "TempPath", true))
                TempPath = GetFactory().DecodeString(b);
            else if (SBStrUtils.__Global.StringEquals(a, "Armor", true))
                Armor = GetFactory().DecodeBool(b, false);
            else if (SBStrUtils.__Global.StringEquals(a, "ArmorHeaders", true))
                ArmorHeaders = GetFactory().DecodeString(b);
            else if (SBStrUtils.__Global.StringEquals(a, "ArmorBoundary", true))
                ArmorBoundary = GetFactory().DecodeString(b);
            else
                base.SetSetting(a, b);
        }

        /// <summary>
        /// Starts closed, with four empty lists and no pinned key. Because the armor strings start
        /// empty, saves leave the native keyring's own header and boundary values untouched until
        /// they are set.
        /// </summary>
        public PgpKeyring(Object a, Object b) : 
                base(a, b)
        {
            if (a is IErrorReporter)
                Owner = (IErrorReporter)a;
            FKeyring = null;
            PublicKeyList = new KeyList();
            SecretKeyList = new KeyList();
            SelectedPublicKeys = new KeyList();
            SelectedSecretKeys = new KeyList();
            PinnedKey = null;
            Armor = false;
            ArmorHeaders = "";
            ArmorBoundary = "";
        }

        /// <summary>
        /// Closes an open keyring first. The finally releases the four lists, the pinned wrapper
        /// and the base object even if Close throws.
        /// </summary>
        public override void Dispose()
        {
            try
            {
                if (IsOpen)
                    Close();
            }
            finally
            {
                Object obj = PublicKeyList;
                ErrorUtils.FreeAndNil(ref obj);
                PublicKeyList = (KeyList)obj;
                obj = SecretKeyList;
                ErrorUtils.FreeAndNil(ref obj);
                SecretKeyList = (KeyList)obj;
                obj = SelectedPublicKeys;
                ErrorUtils.FreeAndNil(ref obj);
                SelectedPublicKeys = (KeyList)obj;
                obj = SelectedSecretKeys;
                ErrorUtils.FreeAndNil(ref obj);
                SelectedSecretKeys = (KeyList)obj;
                obj = PinnedKey;
                ErrorUtils.FreeAndNil(ref obj);
                PinnedKey = (PgpKeyWrapper)obj;
                base.Dispose();
            }
        }

        /// <summary>
        /// Settings factory for this type: it creates instances, reports the managed type, and is
        /// the value encoder that GetFactory returns.
        /// </summary>
        public class KeyringFactory : ProviderSettings.SettingsFactory
        {
            /// <summary>
            /// Shared instance built once by the static constructor. The constructor is protected,
            /// so other code uses this field.
            /// </summary>
            public static readonly PgpKeyring.KeyringFactory Instance12;
            
            protected internal KeyringFactory() : 
                    base()
            {
            }

            static KeyringFactory()
            {
                Instance12 = new PgpKeyring.KeyringFactory();
            }

            public override Type GetManagedType()
            {
                return typeof(PgpKeyring);
            }

            public override Object CreateInstance(Object a, Object b)
            {
                return new PgpKeyring(a, b);
            }

            public override void Register()
            {
                PgpKeyring.RegisterProvider(this);
            }

            public override void Unregister()
            {
                PgpKeyring.UnregisterProvider(this);
            }
        }

        /// <summary>
        /// Registers through the shared factory instance; UnregisterType is its mirror.
        /// </summary>
        public static void RegisterType()
        {
            RegisterProvider(PgpKeyring.KeyringFactory.Instance12);
        }

        public static void UnregisterType()
        {
            UnregisterProvider(PgpKeyring.KeyringFactory.Instance12);
        }

        /// <summary>
        /// Opens a new empty keyring, and RefreshKeys then empties the lists. It calls RaiseError
        /// with 1048579 when a keyring is already open, so Close must come first.
        /// </summary>
        [ActionAttribute("CreateNew")]
        public void CreateNew()
        {
            if (IsOpen)
                ErrorUtils.RaiseError(1048579, "Cannot perform this operation on an open keyring");
            FKeyring = new TElPGPKeyring((SBBaseClasses.Component)null);
            RefreshKeys();
        }

        /// <summary>
        /// Opens from a public file a and a secret file b, either of which may be empty. Non-empty
        /// paths are checked with File.Exists before the native keyring is created. If loading or
        /// refreshing throws, the new keyring is released through FreeAndNil and the error is
        /// re-raised through RaiseWrapped as "Failed to load the keyring".
        /// </summary>
        [ActionAttribute("Load")]
        public void Load(String a, String b)
        {
            if (IsOpen)
                ErrorUtils.RaiseError(1048579, "Cannot perform this operation on an open keyring");
            if (!(ErrorUtils.IsEmpty(a)))
                if (!(File.Exists(a)))
                    ErrorUtils.RaiseError(27262977, "The public keyring file does not exist or cannot be accessed");
            if (!(ErrorUtils.IsEmpty(b)))
                if (!(File.Exists(b)))
                    ErrorUtils.RaiseError(27262977, "The secret keyring file does not exist or cannot be accessed");
            FKeyring = new TElPGPKeyring((SBBaseClasses.Component)null);
            try
            {
                FKeyring.Load(a, b, true);
                RefreshKeys();
            }
            catch (Exception exception)
            {
                Object obj = this.FKeyring;
                ErrorUtils.FreeAndNil(ref obj);
                this.FKeyring = (TElPGPKeyring)obj;
                ErrorLogger.RaiseWrapped(exception, "Failed to load the keyring");
            }
        }

        /// <summary>
        /// Stream version of Load. The streams are not checked beforehand, and failures are handled
        /// the same way.
        /// </summary>
        [ActionAttribute("LoadFromStreams")]
        public void LoadFromStreams(Stream a, Stream b)
        {
            if (IsOpen)
                ErrorUtils.RaiseError(1048579, "Cannot perform this operation on an open keyring");
            FKeyring = new TElPGPKeyring((SBBaseClasses.Component)null);
            try
            {
                FKeyring.Load(a, b, true);
                RefreshKeys();
            }
            catch (Exception exception)
            {
                Object obj = this.FKeyring;
                ErrorUtils.FreeAndNil(ref obj);
                this.FKeyring = (TElPGPKeyring)obj;
                ErrorLogger.RaiseWrapped(exception, "Failed to load the keyring");
            }
        }

        /// <summary>
        /// Each non-empty array is copied into a MemoryStream and rewound so Load reads it from the
        /// start. A null or zero-length array passes a null stream for that side. Nested finally
        /// blocks release both temporary streams whatever the outcome.
        /// </summary>
        [ActionAttribute("LoadFromBytes")]
        public void LoadFromBytes(Byte[] a, Byte[] b)
        {
            if (IsOpen)
                ErrorUtils.RaiseError(1048579, "Cannot perform this operation on an open keyring");
            MemoryStream tmp1 = (a == null) || (a.Length <= 0) ? (MemoryStream)(null) : new MemoryStream();
            MemoryStream tempStream = tmp1;
            if (tmp1 != null)
            {
                tempStream.Write(a, 0, a.Length);
                tempStream.Position = 0;
            }
            try
            {
                MemoryStream tmp2_0 = (b == null) || (b.Length <= 0) ? (MemoryStream)(null) : new MemoryStream();
                MemoryStream tempStream1 = tmp2_0;
                if (tmp2_0 != null)
                {
                    tempStream1.Write(b, 0, b.Length);
                    tempStream1.Position = 0;
                }
                try
                {
                    FKeyring = new TElPGPKeyring((SBBaseClasses.Component)null);
                    try
                    {
                        FKeyring.Load(tempStream, tempStream1, true);
                        RefreshKeys();
                    }
                    catch (Exception exception)
                    {
                        Object tmp3_4 = this.FKeyring;
                        ErrorUtils.FreeAndNil(ref tmp3_4);
                        this.FKeyring = (TElPGPKeyring)tmp3_4;
                        ErrorLogger.RaiseWrapped(exception, "Failed to load the keyring");
                    }
                }
                finally
                {
                    Object tmp4 = tempStream1;
                    ErrorUtils.FreeAndNil(ref tmp4);
                    tempStream1 = (MemoryStream)tmp4;
                }
            }
            finally
            {
                Object tmp5 = tempStream;
                ErrorUtils.FreeAndNil(ref tmp5);
                tempStream = (MemoryStream)tmp5;
            }
        }

        /// <summary>
        /// Releases the native keyring, after which RefreshKeys empties both lists and the
        /// selections. The pinned key is kept.
        /// </summary>
        [ActionAttribute("Close")]
        public void Close()
        {
            if (!(IsOpen))
                ErrorUtils.RaiseError(1048579, "The keyring is not opened");
            Object obj = this.FKeyring;
            ErrorUtils.FreeAndNil(ref obj);
            this.FKeyring = (TElPGPKeyring)obj;
            RefreshKeys();
        }

        /// <summary>
        /// At least one path must be non-empty, or RaiseError is called with 1048577. Empty armor
        /// settings are not copied, so the native keyring keeps its existing values.
        /// </summary>
        [ActionAttribute("Save")]
        public void Save(String a, String b)
        {
            if (!(IsOpen))
                ErrorUtils.RaiseError(1048579, "The keyring is not opened");
            if (ErrorUtils.IsEmpty(a))
                if (ErrorUtils.IsEmpty(b))
                    ErrorUtils.RaiseError(1048577, "The filename is not set");
            if ((ArmorHeaders != null) && (ArmorHeaders.Length > 0))
                FKeyring.ArmorHeaders.Text = ArmorHeaders;
            if ((ArmorBoundary != null) && (ArmorBoundary.Length > 0))
                FKeyring.ArmorBoundary = ArmorBoundary;
            FKeyring.Save(a, b, Armor);
        }

        /// <summary>
        /// Saves one half of the keyring to memory. A true a writes through Save's second stream
        /// slot, the same slot Load uses for the secret keyring; false writes through the first.
        /// The stream is rewound and its full length read into a new array, which is returned after
        /// the stream is released.
        /// </summary>
        [ActionAttribute("SaveToBytes")]
        public Byte[] SaveToBytes(Boolean a)
        {
            if (!(IsOpen))
                ErrorUtils.RaiseError(1048579, "The keyring is not opened");
            MemoryStream tempStream = new MemoryStream();
            Byte[] tmp1_0 = null;
            try
            {
                if ((ArmorHeaders != null) && (ArmorHeaders.Length > 0))
                    FKeyring.ArmorHeaders.Text = ArmorHeaders;
                if ((ArmorBoundary != null) && (ArmorBoundary.Length > 0))
                    FKeyring.ArmorBoundary = ArmorBoundary;
                if (a)
                    FKeyring.Save(null, tempStream, Armor);
                else
                    FKeyring.Save(tempStream, null, Armor);
                tempStream.Position = 0;
                tmp1_0 = ErrorUtils.SetLength(tmp1_0, (Int32)(tempStream.Length));
                tempStream.Read(tmp1_0, 0, tmp1_0 != null ? tmp1_0.Length : 0);
            }
            finally
            {
                Object obj = tempStream;
                ErrorUtils.FreeAndNil(ref obj);
                tempStream = (MemoryStream)obj;
            }
            return tmp1_0;
        }

        /// <summary>
        /// Either stream may be null, but not both (error 1048577).
        /// </summary>
        [ActionAttribute("SaveToStreams")]
        public void SaveToStreams(Stream a, Stream b)
        {
            if (!(IsOpen))
                ErrorUtils.RaiseError(1048579, "The keyring is not opened");
            if (a == null)
                if (b == null)
                    ErrorUtils.RaiseError(1048577, "No output stream provided");
            if ((ArmorHeaders != null) && (ArmorHeaders.Length > 0))
                FKeyring.ArmorHeaders.Text = ArmorHeaders;
            if ((ArmorBoundary != null) && (ArmorBoundary.Length > 0))
                FKeyring.ArmorBoundary = ArmorBoundary;
            FKeyring.Save(a, b, Armor);
        }

        /// <summary>
        /// Replaces both selections with new wrappers for the entries FKeyring.ListKeys returns for
        /// a. Secret keys are always taken, and public keys only when b is false. A positive c caps
        /// the combined count: with c = 2 and results [S1, P1, S2], S1 and P1 are added and the
        /// loop stops before S2. A c of zero or less means no cap.
        /// </summary>
        [ActionAttribute("Select")]
        public void Select(String a, Boolean b, Int32 c)
        {
            if (!(IsOpen))
                ErrorUtils.RaiseError(1048579, "The keyring is not opened");
            ClearSelections();
            ArrayList keyList = new ArrayList();
            try
            {
                FKeyring.ListKeys(false, a, ref keyList);
                Int32 tmp1_0 = keyList.Count - 1;
                Int32 tmp2_1 = 0;
                // Guards the empty result: Count - 1 is then -1, and without this check the
                // do-while would run once.
                if (tmp2_1 <= tmp1_0)
                {
                    Int32 i = tmp2_1;
                    do
                    {
                        if (keyList[i] is TElPGPSecretKey)
                        {
                            PgpKeyWrapper pinnedKey = new PgpKeyWrapper();
                            try
                            {
                                pinnedKey.AssignKey(keyList[i] as TElPGPSecretKey);
                            }
                            catch (Exception)
                            {
                                Object obj = pinnedKey;
                                ErrorUtils.FreeAndNil(ref obj);
                                pinnedKey = (PgpKeyWrapper)obj;
                                throw;
                            }
                            SelectedSecretKeys.AddItem(pinnedKey);
                            // This break leaves the whole loop, not just this entry.
                            if ((c > 0) && (SelectedSecretKeys.Count + SelectedPublicKeys.Count >= c))
                                break;
                        }
                        if ((!(b)) && (keyList[i] is TElPGPPublicKey))
                        {
                            PgpKeyWrapper pinnedKey = new PgpKeyWrapper();
                            try
                            {
                                pinnedKey.AssignKey(keyList[i] as TElPGPPublicKey);
                            }
                            catch (Exception)
                            {
                                Object obj = pinnedKey;
                                ErrorUtils.FreeAndNil(ref obj);
                                pinnedKey = (PgpKeyWrapper)obj;
                                throw;
                            }
                            SelectedPublicKeys.AddItem(pinnedKey);
                            if ((c > 0) && (SelectedSecretKeys.Count + SelectedPublicKeys.Count >= c))
                                break;
                        }
                        ++i;
                    }
                    while (i != tmp1_0 + 1);
                }
            }
            finally
            {
                // keyList is released even when wrapping a key throws; wrappers already added stay
                // selected.
                Object obj = keyList;
                ErrorUtils.FreeAndNil(ref obj);
                keyList = (ArrayList)obj;
            }
        }

        /// <summary>
        /// Adds the pinned key's native key to the open keyring. A pinned subkey gives error
        /// 27262982. A wrapper holding a secret key is added as secret, otherwise its public key is
        /// added; if it holds neither, error 27262978 follows.
        /// </summary>
        [ActionAttribute("AddPinned")]
        public void AddPinned()
        {
            if (!(IsOpen))
                ErrorUtils.RaiseError(1048579, "The keyring is not opened");
            if (PinnedKey == null)
                ErrorUtils.RaiseError(1048578, "This operation requires a key to be pinned");
            if (PinnedKey.IsSubkeyValue)
                ErrorUtils.RaiseError(27262982, "The operation is not supported on a subkey");
            if (PinnedKey.NativeSecretKey != null)
                FKeyring.AddSecretKey(PinnedKey.NativeSecretKey as TElPGPSecretKey);
            else if (PinnedKey.NativePublicKey != null)
                FKeyring.AddPublicKey(PinnedKey.NativePublicKey as TElPGPPublicKey);
            else
                ErrorUtils.RaiseError(27262978, "Invalid locked key");
            RefreshKeys();
        }

        /// <summary>
        /// Loads file a as a public keyring into a temporary keyring, merges it into the open one
        /// with ExportTo, and then refreshes. The temporary keyring is always released.
        /// </summary>
        [ActionAttribute("AddFromFile")]
        public void AddFromFile(String a)
        {
            if (!(IsOpen))
                ErrorUtils.RaiseError(1048579, "The keyring is not opened");
            TElPGPKeyring sourceKeyring = new TElPGPKeyring((SBBaseClasses.Component)null);
            try
            {
                sourceKeyring.Load(a, "", true);
                sourceKeyring.ExportTo(FKeyring);
                RefreshKeys();
            }
            finally
            {
                Object obj = sourceKeyring;
                ErrorUtils.FreeAndNil(ref obj);
                sourceKeyring = (TElPGPKeyring)obj;
            }
        }

        /// <summary>
        /// The same merge from a byte array, passed as the public source through a rewound
        /// MemoryStream.
        /// </summary>
        [ActionAttribute("AddFromBytes")]
        public void AddFromBytes(Byte[] a)
        {
            if (!(IsOpen))
                ErrorUtils.RaiseError(1048579, "The keyring is not opened");
            TElPGPKeyring sourceKeyring = new TElPGPKeyring((SBBaseClasses.Component)null);
            try
            {
                MemoryStream tempStream = new MemoryStream();
                try
                {
                    tempStream.Write(a, 0, a != null ? a.Length : 0);
                    tempStream.Position = 0;
                    sourceKeyring.Load(tempStream, null, true);
                    sourceKeyring.ExportTo(FKeyring);
                    RefreshKeys();
                }
                finally
                {
                    Object obj = tempStream;
                    ErrorUtils.FreeAndNil(ref obj);
                    tempStream = (MemoryStream)obj;
                }
            }
            finally
            {
                Object obj = sourceKeyring;
                ErrorUtils.FreeAndNil(ref obj);
                sourceKeyring = (TElPGPKeyring)obj;
            }
        }

        /// <summary>
        /// The same merge from a public file a and a secret file b.
        /// </summary>
        [ActionAttribute("AddFromFiles")]
        public void AddFromFiles(String a, String b)
        {
            if (!(IsOpen))
                ErrorUtils.RaiseError(1048579, "The keyring is not opened");
            TElPGPKeyring sourceKeyring = new TElPGPKeyring((SBBaseClasses.Component)null);
            try
            {
                sourceKeyring.Load(a, b, true);
                sourceKeyring.ExportTo(FKeyring);
                RefreshKeys();
            }
            finally
            {
                Object obj = sourceKeyring;
                ErrorUtils.FreeAndNil(ref obj);
                sourceKeyring = (TElPGPKeyring)obj;
            }
        }

        /// <summary>
        /// The same merge from a single stream, loaded as the public side.
        /// </summary>
        [ActionAttribute("AddFromStream")]
        public void AddFromStream(Stream a)
        {
            if (!(IsOpen))
                ErrorUtils.RaiseError(1048579, "The keyring is not opened");
            TElPGPKeyring sourceKeyring = new TElPGPKeyring((SBBaseClasses.Component)null);
            try
            {
                sourceKeyring.Load(a, null, true);
                sourceKeyring.ExportTo(FKeyring);
                RefreshKeys();
            }
            finally
            {
                Object obj = sourceKeyring;
                ErrorUtils.FreeAndNil(ref obj);
                sourceKeyring = (TElPGPKeyring)obj;
            }
        }

        /// <summary>
        /// The same merge from a public stream a and a secret stream b.
        /// </summary>
        [ActionAttribute("AddFromStreams")]
        public void AddFromStreams(Stream a, Stream b)
        {
            if (!(IsOpen))
                ErrorUtils.RaiseError(1048579, "The keyring is not opened");
            TElPGPKeyring sourceKeyring = new TElPGPKeyring((SBBaseClasses.Component)null);
            try
            {
                sourceKeyring.Load(a, b, true);
                sourceKeyring.ExportTo(FKeyring);
                RefreshKeys();
            }
            finally
            {
                Object obj = sourceKeyring;
                ErrorUtils.FreeAndNil(ref obj);
                sourceKeyring = (TElPGPKeyring)obj;
            }
        }

        /// <summary>
        /// a indexes PublicKeyList as it stands. Removal refreshes the list, so later indices
        /// shift.
        /// </summary>
        [ActionAttribute("RemovePublic")]
        public void RemovePublic(Int32 a)
        {
            if (!(IsOpen))
                ErrorUtils.RaiseError(1048579, "The keyring is not opened");
            PgpKeyWrapper key = PublicKeyList[a];
            RemoveKey(key);
        }

        /// <summary>
        /// a indexes SecretKeyList as it stands; the same index shift applies after removal.
        /// </summary>
        [ActionAttribute("RemoveSecret")]
        public void RemoveSecret(Int32 a)
        {
            if (!(IsOpen))
                ErrorUtils.RaiseError(1048579, "The keyring is not opened");
            PgpKeyWrapper key = SecretKeyList[a];
            RemoveKey(key);
        }

        /// <summary>
        /// The secret list is searched first, so an ID found in both lists removes the secret entry
        /// through the secret path. An unknown ID does nothing and raises no error.
        /// </summary>
        [ActionAttribute("RemoveByID")]
        public void RemoveById(String a)
        {
            if (!(IsOpen))
                ErrorUtils.RaiseError(1048579, "The keyring is not opened");
            PgpKeyWrapper key = SecretKeyList.FindById(a);
            if (key == null)
                key = PublicKeyList.FindById(a);
            if (key != null)
                RemoveKey(key);
        }

        /// <summary>
        /// Empties the native keyring but leaves it open; the lists end up empty.
        /// </summary>
        [ActionAttribute("Clear")]
        public void Clear()
        {
            if (!(IsOpen))
                ErrorUtils.RaiseError(1048579, "The keyring is not opened");
            FKeyring.Clear();
            RefreshKeys();
        }

        /// <summary>
        /// These properties go through the getters, so reading them on a closed keyring calls
        /// RaiseError with 1048579.
        /// </summary>
        public KeyList PublicKeys
        { get { return GetPublicKeys(); } }

        public KeyList SecretKeys
        { get { return GetSecretKeys(); } }

        public KeyList SelectedPublicKeysList
        { get { return GetSelectedPublicKeys(); } }

        public KeyList SelectedSecretKeysList
        { get { return GetSelectedSecretKeys(); } }

        /// <summary>
        /// No open check here: a key can be pinned or read while the keyring is closed.
        /// </summary>
        public PgpKeyWrapper PinnedKeyEntry
        {
            get
            {
                return GetPinnedKey();
            }
            set
            {
                SetPinnedKey(value);
            }
        }

        public Boolean IsOpen
        { get { return HasKeyring(); } }

        /// <summary>
        /// The shared factory encodes and decodes values for GetSetting and SetSetting.
        /// </summary>
        public override ComponentHost.ValueConverter GetFactory()
        {
            return PgpKeyring.KeyringFactory.Instance12;
        }

        public static void RegisterProvider(ComponentHost.ValueConverter a)
        {
            ProviderSettings.SettingsFactory.Instance.Register();
        }

        public static void UnregisterProvider(ComponentHost.ValueConverter a)
        {
            ProviderSettings.SettingsFactory.Instance.Unregister();
        }
    }
}
