/*
 * Loads and saves a key container as an ASN.1 tag tree and holds its contents in memory.
 * BuiltInKeyContainerFile keeps three lists of Jws, JwH and JwV entries that share one JwU
 * protection object. LoadFromStream parses a stream into tags and passes the inner sequence to
 * ReadContainer, which checks a fixed signature, takes the container id and fills the lists.
 * SaveToStream builds the same five-section layout through WriteContainer. ContainerBlob reads and
 * writes a pair of octet strings, and KeyDerivationParameters reads and writes an algorithm
 * identifier, parsing and rebuilding PBKDF2 parameters when the OID matches.
 */
namespace velsaNo
{
    using System;
    using System.Collections;
    using System.IO;
    using System.Runtime.CompilerServices;
    using global::SBASN1Tree;
    using global::SBBaseClasses;
    using global::SBCryptoProv;
    using global::SBCryptoProvBuiltIn;
    using global::SBCustomFSAdapter;
    using global::SBDiskFSAdapter;
    using global::SBDumper;

    /// <summary>
    /// Owns its three entry lists, the protection object and the default file system adapter.
    /// Entries are added through the Add methods or the Read methods and are freed through Remove,
    /// Clear and Destroy.
    /// </summary>
    internal sealed class BuiltInKeyContainerFile : TSBDisposableBase
    {
        /// <summary>
        /// Passed to every entry and to the protection object created by this container, so they
        /// all refer to the same provider.
        /// </summary>
        protected internal TElCustomCryptoProvider provider;
        /// <summary>
        /// Sixteen random bytes from the constructor or Clear, replaced by the stored id when a
        /// container is read.
        /// </summary>
        protected internal byte[] containerId;
        protected internal JwU protection;
        protected internal ArrayList keys;
        protected internal ArrayList objects;
        protected internal ArrayList attributes;
        protected internal bool enabled;
        protected internal bool active;
        /// <summary>
        /// Multicast delegates filled by the Add...Needed methods. A null field means no handler,
        /// and the matching Request method then returns false.
        /// </summary>
        protected internal Jwi credentialsNeeded;
        protected internal Jwr passwordNeeded;
        protected internal JwM confirmationNeeded;
        /// <summary>
        /// Created by the constructor and freed by Destroy. customFileSystem is only referenced
        /// here, and GetFileSystem prefers it when it is non-null.
        /// </summary>
        protected internal TElCustomFileSystemAdapter defaultFileSystem;
        protected internal TElCustomFileSystemAdapter customFileSystem;

        /// <summary>
        /// Expects exactly five constructed SEQUENCE fields (tag 48) in order: header, protection,
        /// keys, objects and attributes. Any mismatch throws through RaiseFormatError before later
        /// fields are touched.
        /// </summary>
        protected internal void ReadContainer(TElASN1ConstrainedTag tag)
        {
            BuiltInKeyContainerFile result = this;
            // Clear frees the old entries and draws a fresh random id first, so a successful read
            // never mixes new and old entries.
            result.Clear();
            if (tag.Count != 5 || !tag.GetField(0).CheckType(48, true) || !tag.GetField(1).CheckType(48, true) || !tag.GetField(2).CheckType(48, true) || !tag.GetField(3).CheckType(48, true) || !tag.GetField(4).CheckType(48, true))
            {
                result.RaiseFormatError();
            }

            // The header must hold two OCTET STRINGs (tag 4). The first must match GetSignature
            // byte for byte, and the second becomes the container id.
            TElASN1ConstrainedTag header = (TElASN1ConstrainedTag)tag.GetField(0);
            if (header.Count != 2 || !header.GetField(0).CheckType(4, false) || !header.GetField(1).CheckType(4, false))
            {
                result.RaiseFormatError();
            }

            if (!SBBufferUtils.__Global.CompareContent(((TElASN1SimpleTag)header.GetField(0)).Content, result.GetSignature()))
            {
                result.RaiseFormatError();
            }

            result.containerId = ((TElASN1SimpleTag)header.GetField(1)).Content;
            // The protection section is read before any entry, so the protection object already
            // holds its stored state when each entry receives it through I.
            result.ReadProtection((TElASN1ConstrainedTag)tag.GetField(1), result.protection);
            result.ReadKeys((TElASN1ConstrainedTag)tag.GetField(2));
            result.ReadObjects((TElASN1ConstrainedTag)tag.GetField(3));
            result.ReadAttributes((TElASN1ConstrainedTag)tag.GetField(4));
        }

        protected internal void ReadProtection(TElASN1ConstrainedTag tag, JwU target)
        {
            target.w(tag, protection);
        }

        /// <summary>
        /// Each constructed SEQUENCE field becomes one Jws entry in stored order. Fields of other
        /// types are skipped silently, so for example a list of [SEQUENCE, INTEGER, SEQUENCE]
        /// yields two keys.
        /// </summary>
        protected internal void ReadKeys(TElASN1ConstrainedTag tag)
        {
            BuiltInKeyContainerFile result = this;
            if (tag.TagId != 48)
            {
                result.RaiseFormatError();
            }

            int last = tag.Count - 1;
            for (int index = 0; index <= last; index++)
            {
                if (!tag.GetField(index).CheckType(48, true))
                {
                    continue;
                }

                Jws key = new Jws(provider, this);
                try
                {
                    key.I(protection);
                    key.L((TElASN1ConstrainedTag)tag.GetField(index));
                    keys.Add(key);
                }
                catch (Exception ex)
                {
                    // A failing entry is logged at debug level when a dumper with a non-zero level
                    // exists. It is then freed and the loop goes on, so one bad entry does not
                    // abort the load.
                    if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != 0)
                    {
                        SBDumper.__Global.Dumper().WriteException(TSBDumperDetailLevel.ddlDebug, result.InternalObjectID, "Base", "SBCryptoProvBuiltIn", "TElBuiltInCryptoKeyContainerFile", "ReadKeys", ex);
                    }

                    object freed = key;
                    SBUtils.__Global.FreeAndNil(ref freed);
                }
            }
        }

        /// <summary>
        /// Same pattern as ReadKeys for JwH entries: non-SEQUENCE fields are skipped, and entries
        /// that fail to parse are logged and freed.
        /// </summary>
        protected internal void ReadObjects(TElASN1ConstrainedTag tag)
        {
            BuiltInKeyContainerFile result = this;
            if (tag.TagId != 48)
            {
                result.RaiseFormatError();
            }

            int last = tag.Count - 1;
            for (int index = 0; index <= last; index++)
            {
                if (!tag.GetField(index).CheckType(48, true))
                {
                    continue;
                }

                JwH item = new JwH(provider, this);
                try
                {
                    item.I(protection);
                    item.L((TElASN1ConstrainedTag)tag.GetField(index));
                    objects.Add(item);
                }
                catch (Exception ex)
                {
                    if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != 0)
                    {
                        SBDumper.__Global.Dumper().WriteException(TSBDumperDetailLevel.ddlDebug, result.InternalObjectID, "Base", "SBCryptoProvBuiltIn", "TElBuiltInCryptoKeyContainerFile", "ReadObjects", ex);
                    }

                    object freed = item;
                    SBUtils.__Global.FreeAndNil(ref freed);
                }
            }
        }

        /// <summary>
        /// Same pattern as ReadKeys for JwV entries, in stored order.
        /// </summary>
        protected internal void ReadAttributes(TElASN1ConstrainedTag tag)
        {
            BuiltInKeyContainerFile result = this;
            if (tag.TagId != 48)
            {
                result.RaiseFormatError();
            }

            int last = tag.Count - 1;
            for (int index = 0; index <= last; index++)
            {
                if (!tag.GetField(index).CheckType(48, true))
                {
                    continue;
                }

                JwV attribute = new JwV(provider, this);
                try
                {
                    attribute.I(protection);
                    attribute.L((TElASN1ConstrainedTag)tag.GetField(index));
                    attributes.Add(attribute);
                }
                catch (Exception ex)
                {
                    if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != 0)
                    {
                        SBDumper.__Global.Dumper().WriteException(TSBDumperDetailLevel.ddlDebug, result.InternalObjectID, "Base", "SBCryptoProvBuiltIn", "TElBuiltInCryptoKeyContainerFile", "ReadAttributes", ex);
                    }

                    object freed = attribute;
                    SBUtils.__Global.FreeAndNil(ref freed);
                }
            }
        }

        /// <summary>
        /// Produces the layout ReadContainer accepts. Clearing the tag first keeps repeated saves
        /// from appending a second copy of every section.
        /// </summary>
        protected internal void WriteContainer(TElASN1ConstrainedTag tag)
        {
            BuiltInKeyContainerFile result = this;
            tag.Clear();
            tag.TagId = 48;
            // Header section: the signature followed by the container id, each written as an OCTET
            // STRING.
            TElASN1ConstrainedTag section = (TElASN1ConstrainedTag)tag.GetField(tag.AddField(true));
            section.TagId = 48;
            TElASN1SimpleTag field = (TElASN1SimpleTag)section.GetField(section.AddField(false));
            field.TagId = 4;
            field.Content = result.GetSignature();
            field = (TElASN1SimpleTag)section.GetField(section.AddField(false));
            field.TagId = 4;
            field.Content = result.containerId;
            section = (TElASN1ConstrainedTag)tag.GetField(tag.AddField(true));
            section.TagId = 48;
            // The protection object writes itself into the second section through kd.
            result.protection.kd(section);
            section = (TElASN1ConstrainedTag)tag.GetField(tag.AddField(true));
            section.TagId = 48;
            // Each entry writes itself through q into its own new constructed field, in list
            // order. An empty list still produces an empty SEQUENCE, so the five-section count
            // stays intact on reload.
            int last = result.keys.Count - 1;
            for (int index = 0; index <= last; index++)
            {
                TElASN1ConstrainedTag keyTag = (TElASN1ConstrainedTag)section.GetField(section.AddField(true));
                ((Jws)result.keys[index]).q(keyTag);
            }

            section = (TElASN1ConstrainedTag)tag.GetField(tag.AddField(true));
            section.TagId = 48;
            last = result.objects.Count - 1;
            for (int index = 0; index <= last; index++)
            {
                TElASN1ConstrainedTag objectTag = (TElASN1ConstrainedTag)section.GetField(section.AddField(true));
                ((JwH)result.objects[index]).q(objectTag);
            }

            section = (TElASN1ConstrainedTag)tag.GetField(tag.AddField(true));
            section.TagId = 48;
            last = result.attributes.Count - 1;
            for (int index = 0; index <= last; index++)
            {
                TElASN1ConstrainedTag attributeTag = (TElASN1ConstrainedTag)section.GetField(section.AddField(true));
                ((JwV)result.attributes[index]).q(attributeTag);
            }
        }

        /// <summary>
        /// Returns a new six-byte array on every call. ReadContainer compares it against the first
        /// header field and WriteContainer stores it there.
        /// </summary>
        protected internal byte[] GetSignature()
        {
            var signature = default(byte[]);
            SBUtils.__Global.SetLength(ref signature, 6);
            signature[0] = 0xAA;
            signature[1] = 0xDA;
            signature[2] = 0xED;
            signature[3] = 0xAE;
            signature[4] = 0x1;
            signature[5] = 0x0;
            return signature;
        }

        /// <summary>
        /// Always throws, using error code 88125. Callers rely on this to stop parsing at the
        /// failed check.
        /// </summary>
        protected internal void RaiseFormatError()
        {
            throw new EElBuiltInCryptoKeyContainerFileError(88125, "Unsupported container format");
        }

        protected internal Jws GetKey(int index)
        {
            return (Jws)keys[index];
        }

        protected internal JwH GetObject(int index)
        {
            return (JwH)objects[index];
        }

        protected internal JwV GetAttribute(int index)
        {
            return (JwV)attributes[index];
        }

        protected internal int GetKeyCount()
        {
            return keys.Count;
        }

        protected internal int GetObjectCount()
        {
            return objects.Count;
        }

        protected internal int GetAttributeCount()
        {
            return attributes.Count;
        }

        /// <summary>
        /// Both outputs are set to empty strings before any handler runs, so callers always get
        /// non-null values. accepted starts as true, so a handler must set it to false to decline.
        /// </summary>
        protected internal bool RequestCredentials(JNo node, JwU nodeProtection, ref string first, ref string second)
        {
            bool result = default;
            first = "";
            second = "";
            if (credentialsNeeded != null)
            {
                bool accepted = true;
                // With several handlers combined, each one receives the values left by the
                // previous handler through the ref parameters, and the last handler's values are
                // returned.
                credentialsNeeded.Invoke(this, node, nodeProtection, ref first, ref second, ref accepted);
                result = accepted;
            }
            else
            {
                result = false;
            }

            return result;
        }

        /// <summary>
        /// Works like RequestCredentials with a single password. It also hands the handler the gne
        /// value of the protection object being unlocked.
        /// </summary>
        protected internal bool RequestPassword(JNo node, JwU nodeProtection, ref string password)
        {
            bool result = default;
            password = "";
            if (passwordNeeded != null)
            {
                bool accepted = true;
                passwordNeeded.Invoke(this, node, nodeProtection, nodeProtection.gne, ref password, ref accepted);
                result = accepted;
            }
            else
            {
                result = false;
            }

            return result;
        }

        /// <summary>
        /// Unlike the credential requests, confirmed starts as false. A handler must set it to true
        /// explicitly, and no handler means no confirmation.
        /// </summary>
        protected internal bool RequestConfirmation(JNo node, JwU nodeProtection)
        {
            bool result = default;
            if (confirmationNeeded != null)
            {
                bool confirmed = false;
                confirmationNeeded.Invoke(this, node, nodeProtection, ref confirmed);
                result = confirmed;
            }
            else
            {
                result = false;
            }

            return result;
        }

        /// <summary>
        /// Collects start and every node reached through lo until lo returns null, then processes
        /// them from the farthest node back to start. Example: A.lo()=B, B.lo()=C and C.lo()=null
        /// give [A,B,C], handled in the order C, B, A.
        /// </summary>
        protected internal void ApplyChain(JNo start, bool force)
        {
            ArrayList chain = new ArrayList();
            try
            {
                JNo node = start;
                while (true)
                {
                    if (node == null)
                    {
                        break;
                    }

                    chain.Add(node);
                    node = node.lo();
                }

                int lowest = 0;
                int index = chain.Count - 1;
                if (index >= lowest)
                {
                    // Setting lowest to -1 makes the do-while stop right after index 0 has been
                    // handled, so start itself is processed.
                    lowest--;
                    do
                    {
                        // A node is handled when its gms flag is set or force is true. After M
                        // runs on it, X is called on the next node closer to start, for example
                        // B.X() once C is done.
                        if (((JNo)chain[index]).gms || force)
                        {
                            ((JNo)chain[index]).M(force);
                            if (index > 0)
                            {
                                ((JNo)chain[index - 1]).X();
                            }
                        }

                        index--;
                    }
                    while (index != lowest);
                }
            }

            finally
            {
                // The temporary list is freed in finally, so it is released even when M or X
                // throws.
                object freed = chain;
                SBUtils.__Global.FreeAndNil(ref freed);
            }
        }

        /// <summary>
        /// Walks the same lo chain from start toward its end. On each node where le() is true and
        /// lk() is false, it calls a().
        /// </summary>
        protected internal void ResetChain(JNo start)
        {
            JNo node = start;
            while (true)
            {
                if (node == null)
                {
                    break;
                }

                if (node.le() && !node.lk())
                {
                    node.a();
                }

                node = node.lo();
            }
        }

        /// <summary>
        /// A custom adapter set through SetFileSystem overrides the default one. Passing null to
        /// SetFileSystem makes the default adapter apply again.
        /// </summary>
        protected internal TElCustomFileSystemAdapter GetFileSystem()
        {
            TElCustomFileSystemAdapter result = default;
            if (customFileSystem != null)
            {
                result = customFileSystem;
            }
            else
            {
                result = defaultFileSystem;
            }

            return result;
        }

        protected internal void SetFileSystem(TElCustomFileSystemAdapter adapter)
        {
            customFileSystem = adapter;
        }

        /// <summary>
        /// The container starts empty and enabled, with a random 16-byte id. Each list and the
        /// protection object are created here, before any Add or Read call can use them.
        /// </summary>
        public BuiltInKeyContainerFile(TElCustomCryptoProvider owner)
        {
            provider = owner;
            protection = new JwU(provider, this);
            keys = new ArrayList();
            objects = new ArrayList();
            attributes = new ArrayList();
            SBUtils.__Global.SetLength(ref containerId, 16);
            SBRandom.__Global.SBRndGenerate(containerId, 0, containerId != null ? containerId.Length : 0);
            enabled = true;
            active = true;
            customFileSystem = null;
            defaultFileSystem = new TElDiskFileSystemAdapter();
        }

        /// <summary>
        /// Clear runs first so every entry is freed while its list still exists. The lists are
        /// freed afterwards, along with the default adapter and the protection object.
        /// </summary>
        public override void Destroy()
        {
            BuiltInKeyContainerFile result = this;
            result.Clear();
            // Each FreeAndNil goes through a local object, and the result is cast back, so the
            // field ends up holding what FreeAndNil leaves in the reference.
            object obj = result.defaultFileSystem;
            SBUtils.__Global.FreeAndNil(ref obj);
            result.defaultFileSystem = (TElCustomFileSystemAdapter)obj;
            obj = result.protection;
            SBUtils.__Global.FreeAndNil(ref obj);
            result.protection = (JwU)obj;
            obj = result.keys;
            SBUtils.__Global.FreeAndNil(ref obj);
            result.keys = (ArrayList)obj;
            obj = result.objects;
            SBUtils.__Global.FreeAndNil(ref obj);
            result.objects = (ArrayList)obj;
            obj = result.attributes;
            SBUtils.__Global.FreeAndNil(ref obj);
            result.attributes = (ArrayList)obj;
            base.Destroy();
        }

        /// <summary>
        /// A stream that does not parse as ASN.1 throws the format error. The parsed root is freed
        /// in finally whether reading succeeds or fails.
        /// </summary>
        public void LoadFromStream(Stream stream)
        {
            BuiltInKeyContainerFile result = this;
            TElASN1ConstrainedTag tag = new TElASN1ConstrainedTag();
            try
            {
                if (!tag.LoadFromStream(stream, 0L))
                {
                    result.RaiseFormatError();
                }

                // ReadContainer runs only when the root holds exactly one constructed SEQUENCE.
                // Otherwise nothing is read and the current contents stay as they were.
                if (tag.Count == 1 && tag.GetField(0).CheckType(48, true))
                {
                    result.ReadContainer((TElASN1ConstrainedTag)tag.GetField(0));
                }
            }

            finally
            {
                object freed = tag;
                SBUtils.__Global.FreeAndNil(ref freed);
            }
        }

        /// <summary>
        /// Wraps the container sequence that WriteContainer fills inside a root tag before saving,
        /// matching the single-child root that LoadFromStream looks for.
        /// </summary>
        public void SaveToStream(Stream stream)
        {
            BuiltInKeyContainerFile result = this;
            TElASN1ConstrainedTag tag = new TElASN1ConstrainedTag();
            try
            {
                tag.TagId = 48;
                result.WriteContainer(tag);
                tag.SaveToStream(stream);
            }

            finally
            {
                object freed = tag;
                SBUtils.__Global.FreeAndNil(ref freed);
            }
        }

        /// <summary>
        /// Gives the container a fresh 16-byte random id and calls a() on the protection object.
        /// All entries are freed by the three Clear methods.
        /// </summary>
        public void Clear()
        {
            BuiltInKeyContainerFile result = this;
            SBUtils.__Global.SetLength(ref result.containerId, 16);
            SBRandom.__Global.SBRndGenerate(result.containerId, 0, result.containerId != null ? result.containerId.Length : 0);
            result.protection.a();
            result.ClearKeys();
            result.ClearObjects();
            result.ClearAttributes();
        }

        public int AddKey()
        {
            Jws key = new Jws(provider, this);
            key.I(protection);
            key.I().J = protection;
            key.I().gms = true;
            return keys.Add(key);
        }

        /// <summary>
        /// Same setup as AddKey for a JwH entry, returning its new index.
        /// </summary>
        public int AddObject()
        {
            JwH item = new JwH(provider, this);
            item.I(protection);
            item.I().J = protection;
            item.I().gms = true;
            return objects.Add(item);
        }

        /// <summary>
        /// Same setup as AddKey for a JwV entry, returning its new index.
        /// </summary>
        public int AddAttribute()
        {
            JwV attribute = new JwV(provider, this);
            attribute.I(protection);
            attribute.I().J = protection;
            attribute.I().gms = true;
            return attributes.Add(attribute);
        }

        /// <summary>
        /// RemoveAt sits in finally, so the entry leaves the list even when Free throws, and later
        /// indices shift down by one.
        /// </summary>
        public void RemoveKey(int index)
        {
            try
            {
                ((Jws)keys[index]).Free();
            }

            finally
            {
                keys.RemoveAt(index);
            }
        }

        public void RemoveObject(int index)
        {
            try
            {
                ((JwH)objects[index]).Free();
            }

            finally
            {
                objects.RemoveAt(index);
            }
        }

        public void RemoveAttribute(int index)
        {
            try
            {
                ((JwV)attributes[index]).Free();
            }

            finally
            {
                attributes.RemoveAt(index);
            }
        }

        /// <summary>
        /// Always removes index 0 until KeyCount reports zero, so each removal shifts the remaining
        /// keys to the front.
        /// </summary>
        public void ClearKeys()
        {
            BuiltInKeyContainerFile result = this;
            while (true)
            {
                if (result.KeyCount() <= 0)
                {
                    break;
                }

                result.RemoveKey(0);
            }
        }

        /// <summary>
        /// Removes objects one by one from the front until ObjectCount is zero.
        /// </summary>
        public void ClearObjects()
        {
            BuiltInKeyContainerFile result = this;
            while (true)
            {
                if (result.ObjectCount() <= 0)
                {
                    break;
                }

                result.RemoveObject(0);
            }
        }

        /// <summary>
        /// Removes attributes one by one from the front until AttributeCount is zero.
        /// </summary>
        public void ClearAttributes()
        {
            BuiltInKeyContainerFile result = this;
            while (true)
            {
                if (result.AttributeCount() <= 0)
                {
                    break;
                }

                result.RemoveAttribute(0);
            }
        }

        /// <summary>
        /// Throws ArgumentOutOfRangeException from ArrayList for an index outside 0..KeyCount()-1.
        /// </summary>
        [SpecialName]
        public Jws KeyAt(int index)
        {
            BuiltInKeyContainerFile result = this;
            return result.GetKey(index);
        }

        [SpecialName]
        public JwH ObjectAt(int index)
        {
            BuiltInKeyContainerFile result = this;
            return result.GetObject(index);
        }

        [SpecialName]
        public JwV AttributeAt(int index)
        {
            BuiltInKeyContainerFile result = this;
            return result.GetAttribute(index);
        }

        [SpecialName]
        public int KeyCount()
        {
            BuiltInKeyContainerFile result = this;
            return result.GetKeyCount();
        }

        [SpecialName]
        public int ObjectCount()
        {
            BuiltInKeyContainerFile result = this;
            return result.GetObjectCount();
        }

        [SpecialName]
        public int AttributeCount()
        {
            BuiltInKeyContainerFile result = this;
            return result.GetAttributeCount();
        }

        [SpecialName]
        public bool IsEnabled()
        {
            return enabled;
        }

        [SpecialName]
        public void SetFileSystemAdapter(TElCustomFileSystemAdapter adapter)
        {
            BuiltInKeyContainerFile result = this;
            result.SetFileSystem(adapter);
        }

        /// <summary>
        /// Handlers are combined rather than replaced, so each registered handler runs on every
        /// request.
        /// </summary>
        [SpecialName]
        public void AddCredentialsNeeded(Jwi handler)
        {
            credentialsNeeded = Delegate.Combine(credentialsNeeded, handler) as Jwi;
        }

        [SpecialName]
        public void AddPasswordNeeded(Jwr handler)
        {
            passwordNeeded = Delegate.Combine(passwordNeeded, handler) as Jwr;
        }

        [SpecialName]
        public void AddConfirmationNeeded(JwM handler)
        {
            confirmationNeeded = Delegate.Combine(confirmationNeeded, handler) as JwM;
        }
    }

    /// <summary>
    /// Holds a header and a data byte array stored as a SEQUENCE of two OCTET STRINGs. The
    /// constructor and Destroy both call Reset.
    /// </summary>
    internal sealed class ContainerBlob : TSBDisposableBase
    {
        protected internal byte[] header;
        protected internal byte[] data;
        protected internal bool flag;

        public ContainerBlob()
        {
            ContainerBlob result = this;
            result.Reset();
        }

        public override void Destroy()
        {
            ContainerBlob result = this;
            result.Reset();
            base.Destroy();
        }

        /// <summary>
        /// Reset runs first, so a failed check leaves both arrays empty. The tag must be a SEQUENCE
        /// of exactly two OCTET STRINGs, otherwise error code 88125 is thrown.
        /// </summary>
        public void Read(TElASN1ConstrainedTag tag)
        {
            ContainerBlob result = this;
            result.Reset();
            if (tag.TagId != 48 || tag.Count != 2 || !tag.GetField(0).CheckType(4, false) || !tag.GetField(1).CheckType(4, false))
            {
                throw new EElBuiltInCryptoKeyContainerFileError(88125, "Unsupported container format");
            }

            result.header = ((TElASN1SimpleTag)tag.GetField(0)).Content;
            result.data = ((TElASN1SimpleTag)tag.GetField(1)).Content;
        }

        /// <summary>
        /// Writes the fields in the order Read expects: header first, then data. Any earlier
        /// contents of the tag are cleared.
        /// </summary>
        public void Write(TElASN1ConstrainedTag tag)
        {
            ContainerBlob result = this;
            tag.Clear();
            tag.TagId = 48;
            TElASN1SimpleTag field = (TElASN1SimpleTag)tag.GetField(tag.AddField(false));
            field.TagId = 4;
            field.Content = result.header;
            field = (TElASN1SimpleTag)tag.GetField(tag.AddField(false));
            field.TagId = 4;
            field.Content = result.data;
        }

        /// <summary>
        /// Copies header and data through CloneArray and takes over flag after a Reset.
        /// </summary>
        public void Assign(ContainerBlob source)
        {
            ContainerBlob result = this;
            result.Reset();
            result.header = SBBufferUtils.__Global.CloneArray(source.header);
            result.data = SBBufferUtils.__Global.CloneArray(source.data);
            result.flag = source.flag;
        }

        /// <summary>
        /// Sets both arrays to length zero rather than null, and clears flag.
        /// </summary>
        public void Reset()
        {
            SBUtils.__Global.SetLength(ref header, 0);
            SBUtils.__Global.SetLength(ref data, 0);
            flag = false;
        }
    }

    /// <summary>
    /// Holds an algorithm identifier split into OID and raw parameters. For the PBKDF2 OID it also
    /// keeps the salt, iteration count, optional key length and the PRF algorithm code.
    /// </summary>
    internal sealed class KeyDerivationParameters
    {
        protected internal byte[] algorithmOid;
        protected internal byte[] algorithmParams;
        protected internal byte[] salt;
        protected internal int iterationCount;
        protected internal int keyLength;
        protected internal int prfAlgorithm;

        /// <summary>
        /// Expects a buffer holding one SEQUENCE with a required salt OCTET STRING, a required
        /// INTEGER iteration count, an optional INTEGER key length and an optional PRF algorithm
        /// identifier. Every failure throws error code 88138.
        /// </summary>
        protected internal void ReadPbkdf2Params(byte[] buffer)
        {
            var oid = default(byte[]);
            var parameters = default(byte[]);
            TElASN1ConstrainedTag root = TElASN1ConstrainedTag.CreateInstance();
            try
            {
                if (!root.LoadFromBuffer(buffer, 0, buffer != null ? buffer.Length : 0))
                {
                    throw new EElBuiltInCryptoKeyContainerFileError(88138, "Unsupported S2K algorithm");
                }

                if (root.Count != 1 || !root.GetField(0).CheckType(48, true))
                {
                    throw new EElBuiltInCryptoKeyContainerFileError(88138, "Unsupported S2K algorithm");
                }

                TElASN1ConstrainedTag sequence = (TElASN1ConstrainedTag)root.GetField(0);
                int index = 0;
                // index walks the sequence field by field. Each optional field advances index only
                // when it is present, so later checks test the next unread position.
                if (index >= sequence.Count || !sequence.GetField(index).CheckType(4, false))
                {
                    throw new EElBuiltInCryptoKeyContainerFileError(88138, "Unsupported S2K algorithm");
                }

                salt = ((TElASN1SimpleTag)sequence.GetField(index)).Content;
                index++;
                if (index >= sequence.Count || !sequence.GetField(index).CheckType(2, false))
                {
                    throw new EElBuiltInCryptoKeyContainerFileError(88138, "Unsupported S2K algorithm");
                }

                iterationCount = SBASN1Tree.__Global.ASN1ReadInteger((TElASN1SimpleTag)sequence.GetField(index));
                index++;
                // The key length is optional. Example: {salt, 2048} leaves keyLength at the 0 set
                // by Reset, while {salt, 2048, 32} sets it to 32 and moves index to 3.
                if (index < sequence.Count && sequence.GetField(index).CheckType(2, false))
                {
                    keyLength = SBASN1Tree.__Global.ASN1ReadInteger((TElASN1SimpleTag)sequence.GetField(index));
                    index++;
                }

                // A constructed field at the current position is parsed as the PRF algorithm
                // identifier, and a nonzero result from ProcessAlgorithmIdentifier is rejected.
                if (index < sequence.Count && sequence.GetField(index).CheckType(48, true))
                {
                    if (SBPKCS7Utils.__Global.ProcessAlgorithmIdentifier((TElASN1ConstrainedTag)sequence.GetField(index), ref oid, ref parameters, false) != 0)
                    {
                        throw new EElBuiltInCryptoKeyContainerFileError(88138, "Unsupported S2K algorithm");
                    }

                    index++;
                }
                else if (index >= sequence.Count)
                {
                    // When the sequence ends right after the iteration count or key length, the
                    // HMAC-SHA1 OID is used as the PRF.
                    oid = (byte[])SBConstants.__Global.SB_OID_RSA_HMACSHA1;
                    parameters = SBUtils.__Global.BytesOfString("\u0005\0");
                }

                // Turns the PRF OID into the algorithm code kept in prfAlgorithm, which
                // WritePbkdf2Params maps back to an OID.
                prfAlgorithm = SBConstants.__Global.GetAlgorithmByOID(oid, false);
                SBConstants.__Global.GetHashAlgorithmByHMACAlgorithm(prfAlgorithm);
                // Any field left over after the optional PRF makes the parameters unsupported.
                if (index < sequence.Count)
                {
                    throw new EElBuiltInCryptoKeyContainerFileError(88138, "Unsupported S2K algorithm");
                }
            }

            finally
            {
                // The parsed tree is freed and the temporary oid and parameters arrays are
                // released on every exit path, including after a throw.
                object freed = root;
                SBUtils.__Global.FreeAndNil(ref freed);
                SBUtils.__Global.ReleaseArrays(ref oid, ref parameters);
            }
        }

        /// <summary>
        /// Builds the PBKDF2 parameter SEQUENCE from salt, iterationCount and the OID of
        /// prfAlgorithm, and returns its encoded bytes.
        /// </summary>
        protected internal byte[] WritePbkdf2Params()
        {
            TElASN1ConstrainedTag root = new TElASN1ConstrainedTag();
            TElASN1SimpleTag field;
            TElASN1ConstrainedTag algorithm;
            var buffer = default(byte[]);

            int size;
            try
            {
                root.TagId = 48;
                field = (TElASN1SimpleTag)root.GetField(root.AddField(false));
                field.TagId = 4;
                field.Content = salt;
                field = (TElASN1SimpleTag)root.GetField(root.AddField(false));
                field.TagId = 2;
                SBASN1Tree.__Global.ASN1WriteInteger(field, iterationCount);
                algorithm = (TElASN1ConstrainedTag)root.GetField(root.AddField(true));
                algorithm.TagId = 48;
                byte[] prfOid = SBConstants.__Global.GetOIDByAlgorithm(prfAlgorithm);
                SBPKCS7Utils.__Global.SaveAlgorithmIdentifier(algorithm, prfOid, SBUtils.__Global.EmptyArray(), 0, true);
                // The first SaveToBuffer call, with size 0, is used to get the size needed. The
                // buffer is grown to that size, filled by the second call and trimmed to the size
                // it reports.
                size = 0;
                root.SaveToBuffer(ref buffer, ref size);
                SBUtils.__Global.SetLength(ref buffer, size);
                root.SaveToBuffer(ref buffer, 0, ref size);
                SBUtils.__Global.SetLength(ref buffer, size);
            }

            finally
            {
                object freed = root;
                SBUtils.__Global.FreeAndNil(ref freed);
            }

            return buffer;
        }

        /// <summary>
        /// The constructor starts from the same defaults Reset sets.
        /// </summary>
        public KeyDerivationParameters()
        {
            KeyDerivationParameters result = this;
            result.Reset();
        }

        /// <summary>
        /// Read calls this first, so any field missing from parsed data keeps these defaults: empty
        /// arrays, zero counts and 32767 in prfAlgorithm.
        /// </summary>
        public void Reset()
        {
            algorithmOid = SBUtils.__Global.EmptyArray();
            algorithmParams = SBUtils.__Global.EmptyArray();
            salt = SBUtils.__Global.EmptyArray();
            iterationCount = 0;
            keyLength = 0;
            prfAlgorithm = 32767;
        }

        /// <summary>
        /// Takes over every field from source. The arrays are assigned by reference, not cloned.
        /// </summary>
        public void Assign(KeyDerivationParameters source)
        {
            algorithmOid = source.algorithmOid;
            algorithmParams = source.algorithmParams;
            salt = source.salt;
            iterationCount = source.iterationCount;
            keyLength = source.keyLength;
            prfAlgorithm = source.prfAlgorithm;
        }

        /// <summary>
        /// Splits an algorithm identifier into OID and parameters, throwing error code 88125 if it
        /// cannot be parsed. The PBKDF2 fields are filled only when the OID matches the PBKDF2 OID.
        /// </summary>
        public void Read(TElASN1ConstrainedTag tag)
        {
            KeyDerivationParameters result = this;
            var oid = default(byte[]);
            var parameters = default(byte[]);
            result.Reset();
            if (SBPKCS7Utils.__Global.ProcessAlgorithmIdentifier(tag, ref oid, ref parameters, false) != 0)
            {
                throw new EElBuiltInCryptoKeyContainerFileError(88125, "Unsupported container format");
            }

            result.algorithmOid = oid;
            result.algorithmParams = parameters;
            if (SBBufferUtils.__Global.CompareContent(result.algorithmOid, SBConstants.__Global.SB_OID_PBKDF2))
            {
                result.ReadPbkdf2Params(result.algorithmParams);
            }
        }

        /// <summary>
        /// For PBKDF2, algorithmParams is rebuilt from salt, iteration count and PRF on every write,
        /// replacing whatever was read. Other OIDs keep their raw parameters.
        /// </summary>
        public void Write(TElASN1ConstrainedTag tag)
        {
            KeyDerivationParameters result = this;
            if (SBBufferUtils.__Global.CompareContent(result.algorithmOid, SBConstants.__Global.SB_OID_PBKDF2))
            {
                result.algorithmParams = result.WritePbkdf2Params();
            }
            // Writes the OID with the current algorithmParams into tag.
            SBPKCS7Utils.__Global.SaveAlgorithmIdentifier(tag, result.algorithmOid, result.algorithmParams, 0, true);
        }
    }
}
