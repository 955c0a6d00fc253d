/*
 * Models one element of a key container file whose content is held either in plain form or wrapped
 * under protection, nesting elements into a chain in which an element may own an
 * encapsulatedElement child that carries its content, and each child points back through
 * ownerElement. LoadFromTag and SaveToTag read and write elements as ASN.1 tags, recursing into
 * plain children. Protect moves the current content into a child copy, Reprotect serializes that
 * child into protectedData, and Unprotect rebuilds the child from protectedData. A protection
 * setting of 1 defers to inheritedProtectionInfo, which owners hand to the children they create.
 * Any change marks the element and all its owners modified; SaveToTag refuses an element still
 * marked after the container file's check, and Reprotect is what clears the mark.
 */
namespace velsaNo
{
    using System;
    using SBASN1Tree;
    using SBBufferUtils;
    using SBConstants;
    using SBCryptoProv;
    using SBCryptoProvBuiltIn;
    using SBRDN;
    using SBUtils;

    internal class KeyContainerEncapsulatedElement : SBBaseClasses.TSBDisposableBase
    {
        /// <summary>
        /// Provider passed to every JwU this element creates, in the constructor and in
        /// ProtectInherited.
        /// </summary>
        protected internal SBCryptoProv.TElCustomCryptoProvider cryptoProvider;
        /// <summary>
        /// Container file this element belongs to; SaveToTag consults its l member and may call its
        /// e method before refusing a modified element.
        /// </summary>
        protected internal JNX containerFile;
        /// <summary>
        /// Protection settings owned by this element and freed in Destroy; a gnd of 1 makes
        /// GetEffectiveProtectionInfo fall through to inheritedProtectionInfo.
        /// </summary>
        protected internal JwU protectionInfo;
        /// <summary>
        /// Holds the protected form of the child: C stores the salt and J the output that Reprotect
        /// writes and InternalUnprotect reads back, so the two must stay paired.
        /// </summary>
        protected internal JNa protectedData;
        protected internal SBRDN.TElRelativeDistinguishedName attributes;
        /// <summary>
        /// Shared by reference from the owner or from Assign and never freed here; it may be null,
        /// so it must be set before anything reads it for an element whose own gnd is 1.
        /// </summary>
        protected internal JwU inheritedProtectionInfo;
        /// <summary>
        /// Child that holds the content in usable form; owned and freed by Reset, and null while
        /// protected content has not been unprotected.
        /// </summary>
        protected internal KeyContainerEncapsulatedElement encapsulatedElement;
        /// <summary>
        /// Back reference to the element that owns this one, used only to pass MarkModified upward;
        /// not owned.
        /// </summary>
        protected internal KeyContainerEncapsulatedElement ownerElement;
        /// <summary>
        /// Set by MarkModified and cleared by Reset and Reprotect; SaveToTag refuses to write while
        /// it stays set.
        /// </summary>
        protected internal bool modified;

        #region Properties
        /// <summary>
        /// Each attribute property reads or replaces the first entry in attributes whose OID
        /// matches a fixed constant, returning an empty array when none matches.
        /// </summary>
        public byte[] AttributeH
        {
            get { return this.GetAttributeH(); }
            set { this.SetAttributeH(value); }
        }

        public byte[] AttributeI
        {
            get { return this.GetAttributeI(); }
            set { this.SetAttributeI(value); }
        }

        public byte[] AttributeR
        {
            get { return this.GetAttributeR(); }
            set { this.SetAttributeR(value); }
        }

        public byte[] AttributeV
        {
            get { return this.GetAttributeV(); }
            set { this.SetAttributeV(value); }
        }

        public JwU ProtectionInfo => protectionInfo;

        /// <summary>
        /// True whenever the effective protection setting is nonzero, including a gnd of 1 that
        /// defers to an inherited nonzero setting.
        /// </summary>
        public bool IsProtected
        {
            get { return this.GetIsProtected(); }
        }

        /// <summary>
        /// False only for a protected element that has no child yet, which is the state
        /// InternalUnprotect resolves.
        /// </summary>
        public bool IsAccessible
        {
            get { return this.GetIsAccessible(); }
        }

        public KeyContainerEncapsulatedElement EncapsulatedElement => encapsulatedElement;

        /// <summary>
        /// Write-only; owners and Assign set it before loading so that the gnd checks in
        /// LoadFromTag and SaveToTag can read it.
        /// </summary>
        public JwU InheritedProtectionInfo
        {
            set => inheritedProtectionInfo = value;
        }

        public SBRDN.TElRelativeDistinguishedName Attributes => attributes;
        #endregion

        #region Methods
        /// <summary>
        /// Hooks for tag 161 elements; the base versions read and write nothing, so a tag 161
        /// element stores only what a subclass adds.
        /// </summary>
        protected internal virtual void LoadUnprotectedContent(SBASN1Tree.TElASN1ConstrainedTag tag)
        {
        }

        protected internal virtual void SaveUnprotectedContent(SBASN1Tree.TElASN1ConstrainedTag tag)
        {
        }

        protected internal bool GetIsProtected()
        {
            return this.GetEffectiveProtectionInfo().gnd != 0;
        }

        /// <summary>
        /// With an effective gnd of 0 the element is accessible outright; otherwise it is
        /// accessible only once a child exists, whether loaded plain, unprotected or created by
        /// Protect.
        /// </summary>
        protected internal bool GetIsAccessible()
        {
            return this.GetEffectiveProtectionInfo().gnd != 0 ? this.encapsulatedElement != null : true;
        }

        /// <summary>
        /// A gnd of 1 returns inheritedProtectionInfo, which may be null; every other value returns
        /// the element's own settings.
        /// </summary>
        protected internal JwU GetEffectiveProtectionInfo()
        {
            if (this.protectionInfo.gnd != 1)
                return protectionInfo;
            else
                return inheritedProtectionInfo;
        }

        /// <summary>
        /// Every path that builds a child (LoadFromTag, InternalUnprotect, Assign, Protect) calls
        /// this, so subclasses must override it before any nested content can be handled.
        /// </summary>
        protected internal virtual KeyContainerEncapsulatedElement CreateElement() => throw new SBCryptoProvBuiltIn.EElBuiltInCryptoKeyContainerFileError(88068, "Method not implemented");

        /// <summary>
        /// Rebuilds the child from protectedData; it does nothing when the effective gnd is 0 or
        /// when a child already exists, so repeated calls are harmless.
        /// </summary>
        protected internal void InternalUnprotect(string password, bool usePassword)
        {
            byte[] key = null;
            byte[] iv = null;
            byte[] authKey = null;
            JwU info = this.GetEffectiveProtectionInfo();
            if (info.gnd == 0)
            {
                return;
            }

            if (this.encapsulatedElement == null)
            {
                // M is tried first; kS with the password or w is called only when M reports false,
                // and M is checked again afterwards to decide between going on and failing.
                if (!info.M())
                {
                    if (usePassword)
                        info.kS(password);
                    else
                        info.w();
                }

                if (!info.M())
                {
                    throw new SBCryptoProvBuiltIn.EElBuiltInCryptoKeyContainerFileError(88130, "Element unprotection failed");
                }

                // The salt stored in protectedData.C feeds e, which fills key, iv and authKey; U
                // then turns protectedData.J into the bytes of a serialized tag.
                info.e(this.protectedData.C, ref key, ref iv, ref authKey);
                byte[] content = info.U(this.protectedData.J, key, iv, authKey);
                KeyContainerEncapsulatedElement element = this.CreateElement();
                try
                {
                    // Set before LoadFromTag, because LoadFromTag reads the inherited gnd when the
                    // child's own gnd is 1, and its Reset leaves this field in place.
                    element.inheritedProtectionInfo = inheritedProtectionInfo;
                    SBASN1Tree.TElASN1ConstrainedTag tag = default(SBASN1Tree.TElASN1ConstrainedTag);
                    try
                    {
                        tag = new SBASN1Tree.TElASN1ConstrainedTag();
                        if (tag.LoadFromBuffer(content, 0, content != null ? content.Length : 0))
                        {
                            // The decoded buffer must hold exactly one constructed top-level tag;
                            // anything else, including an empty buffer, fails the same way as a
                            // parse failure.
                            if (tag.Count == 1 && tag.GetField(0).IsConstrained)
                            {
                                element.LoadFromTag((SBASN1Tree.TElASN1ConstrainedTag)tag.GetField(0));
                            }
                            else
                            {
                                throw new SBCryptoProvBuiltIn.EElBuiltInCryptoKeyContainerFileError(88130, "Element unprotection failed");
                            }

                            // The child is attached only after it has loaded fully, so a failure
                            // leaves this element with no child and still inaccessible.
                            element.ownerElement = this;
                            this.encapsulatedElement = element;
                        }
                        else
                        {
                            throw new SBCryptoProvBuiltIn.EElBuiltInCryptoKeyContainerFileError(88130, "Element unprotection failed");
                        }
                    }
                    finally
                    {
                        // FreeAndNil works on an object reference, so the tag goes through obj and
                        // the nulled value is copied back into tag.
                        object obj = tag;
                        SBUtils.__Global.FreeAndNil(ref obj);
                        tag = (SBASN1Tree.TElASN1ConstrainedTag)obj;
                    }
                }
                catch (System.Exception ex)
                {
                    // When a dumper exists with a nonzero level, the exception is logged at debug
                    // detail; the half-built child is then freed and the exception rethrown
                    // unchanged.
                    if (SBDumper.__Global.Dumper() != null ? (int)SBDumper.__Global.Dumper().Level != 0 : false)
                    {
                        SBDumper.__Global.Dumper().WriteException(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Base", "SBCryptoProvBuiltIn", "TElBuiltInCryptoKeyContainerFileEncapsulatedElement", "InternalUnprotect", ex);
                    }

                    object obj = element;
                    SBUtils.__Global.FreeAndNil(ref obj);
                    element = (KeyContainerEncapsulatedElement)obj;
                    throw;
                }
            }
        }

        /// <summary>
        /// Linear scan for the first OID equal to H; with duplicates only the first is seen, and an
        /// empty attribute list returns the empty array.
        /// </summary>
        protected internal byte[] GetAttributeH()
        {
            byte[] result = SBUtils.__Global.EmptyArray();
            int index = 0;
            int last = this.attributes.Count - 1;
            if (last >= index)
            {
                do
                {
                    if (SBBufferUtils.__Global.CompareContent(this.attributes.get_OIDs(index), SBCryptoProvBuiltIn.__Global.H))
                    {
                        result = this.attributes[index];
                        break;
                    }

                    index++;
                }
                while (!(index == last + 1));
            }

            return result;
        }

        /// <summary>
        /// Replaces the value at the first OID match with a clone of value; with no match it
        /// appends a new entry under H, so a later getter finds this one.
        /// </summary>
        protected internal void SetAttributeH(byte[] value)
        {
            int found = -1;
            int last = this.attributes.Count - 1;
            int index = 0;
            if (index <= last)
            {
                do
                {
                    if (SBBufferUtils.__Global.CompareContent(this.attributes.get_OIDs(index), SBCryptoProvBuiltIn.__Global.H))
                    {
                        found = index;
                        break;
                    }

                    index++;
                }
                while (!(index == last + 1));
            }

            if (found >= 0)
            {
                this.attributes[found] = SBBufferUtils.__Global.CloneArray(value);
            }
            else
            {
                this.attributes.Add(SBCryptoProvBuiltIn.__Global.H, value, 0);
            }
        }

        protected internal byte[] GetAttributeI()
        {
            byte[] result = SBUtils.__Global.EmptyArray();
            int index = 0;
            int last = this.attributes.Count - 1;
            if (last >= index)
            {
                do
                {
                    if (SBBufferUtils.__Global.CompareContent(this.attributes.get_OIDs(index), SBCryptoProvBuiltIn.__Global.i))
                    {
                        result = this.attributes[index];
                        break;
                    }

                    index++;
                }
                while (!(index == last + 1));
            }

            return result;
        }

        protected internal void SetAttributeI(byte[] value)
        {
            int found = -1;
            int last = this.attributes.Count - 1;
            int index = 0;
            if (index <= last)
            {
                do
                {
                    if (SBBufferUtils.__Global.CompareContent(this.attributes.get_OIDs(index), SBCryptoProvBuiltIn.__Global.i))
                    {
                        found = index;
                        break;
                    }

                    index++;
                }
                while (!(index == last + 1));
            }

            if (found >= 0)
            {
                this.attributes[found] = SBBufferUtils.__Global.CloneArray(value);
            }
            else
            {
                this.attributes.Add(SBCryptoProvBuiltIn.__Global.i, value, 0);
            }
        }

        protected internal byte[] GetAttributeR()
        {
            byte[] result = SBUtils.__Global.EmptyArray();
            int index = 0;
            int last = this.attributes.Count - 1;
            if (last >= index)
            {
                do
                {
                    if (SBBufferUtils.__Global.CompareContent(this.attributes.get_OIDs(index), SBCryptoProvBuiltIn.__Global.r))
                    {
                        result = this.attributes[index];
                        break;
                    }

                    index++;
                }
                while (!(index == last + 1));
            }

            return result;
        }

        protected internal void SetAttributeR(byte[] value)
        {
            int found = -1;
            int last = this.attributes.Count - 1;
            int index = 0;
            if (index <= last)
            {
                do
                {
                    if (SBBufferUtils.__Global.CompareContent(this.attributes.get_OIDs(index), SBCryptoProvBuiltIn.__Global.r))
                    {
                        found = index;
                        break;
                    }

                    index++;
                }
                while (!(index == last + 1));
            }

            if (found >= 0)
            {
                this.attributes[found] = SBBufferUtils.__Global.CloneArray(value);
            }
            else
            {
                this.attributes.Add(SBCryptoProvBuiltIn.__Global.r, value, 0);
            }
        }

        protected internal byte[] GetAttributeV()
        {
            byte[] result = SBUtils.__Global.EmptyArray();
            int index = 0;
            int last = this.attributes.Count - 1;
            if (last >= index)
            {
                do
                {
                    if (SBBufferUtils.__Global.CompareContent(this.attributes.get_OIDs(index), SBCryptoProvBuiltIn.__Global.V))
                    {
                        result = this.attributes[index];
                        break;
                    }

                    index++;
                }
                while (!(index == last + 1));
            }

            return result;
        }

        protected internal void SetAttributeV(byte[] value)
        {
            int found = -1;
            int last = this.attributes.Count - 1;
            int index = 0;
            if (index <= last)
            {
                do
                {
                    if (SBBufferUtils.__Global.CompareContent(this.attributes.get_OIDs(index), SBCryptoProvBuiltIn.__Global.V))
                    {
                        found = index;
                        break;
                    }

                    index++;
                }
                while (!(index == last + 1));
            }

            if (found >= 0)
            {
                this.attributes[found] = SBBufferUtils.__Global.CloneArray(value);
            }
            else
            {
                this.attributes.Add(SBCryptoProvBuiltIn.__Global.V, value, 0);
            }
        }

        /// <summary>
        /// Reset runs last, after every member it touches exists, so a new element starts
        /// unmodified with empty attributes and no child or owner.
        /// </summary>
        public KeyContainerEncapsulatedElement(SBCryptoProv.TElCustomCryptoProvider provider, JNX file)
        {
            this.cryptoProvider = provider;
            this.containerFile = file;
            this.protectedData = new JNa();
            this.protectionInfo = new JwU(this.cryptoProvider, file);
            // Gives the new protection settings a reference back to this element through their J
            // member.
            this.protectionInfo.J = this;
            this.attributes = new SBRDN.TElRelativeDistinguishedName();
            this.encapsulatedElement = null;
            this.ownerElement = null;
            this.Reset();
        }

        /// <summary>
        /// Reset runs first so the owned child is freed before this element's own members, then the
        /// base cleanup runs; inheritedProtectionInfo is not freed because it is not owned.
        /// </summary>
        public override void Destroy()
        {
            this.Reset();
            object obj = this.protectedData;
            SBUtils.__Global.FreeAndNil(ref obj);
            this.protectedData = (JNa)obj;
            obj = this.protectionInfo;
            SBUtils.__Global.FreeAndNil(ref obj);
            this.protectionInfo = (JwU)obj;
            obj = this.attributes;
            SBUtils.__Global.FreeAndNil(ref obj);
            this.attributes = (SBRDN.TElRelativeDistinguishedName)obj;
            base.Destroy();
        }

        /// <summary>
        /// Accepts only tag 160 or 161 after clearing all state. A tag 160 must hold exactly two
        /// fields, the first of type 48 and the second constructed; the first sets protectionInfo.
        /// </summary>
        public virtual void LoadFromTag(SBASN1Tree.TElASN1ConstrainedTag tag)
        {
            this.Reset();
            if (tag.TagId != 160 && tag.TagId != 161)
            {
                throw new SBCryptoProvBuiltIn.EElBuiltInCryptoKeyContainerFileError(88127, "Unsupported element format");
            }

            if (tag.TagId == 160 && tag.Count == 2 && tag.GetField(0).CheckType(48, true) && tag.GetField(1).IsConstrained)
            {
                this.protectionInfo.w((SBASN1Tree.TElASN1ConstrainedTag)tag.GetField(0), this.inheritedProtectionInfo);
                // Plain content means an own gnd of 0, or a gnd of 1 whose inherited settings have
                // gnd 0; the second field is then loaded recursively as a child, otherwise it is
                // kept unread in protectedData.
                if ((this.protectionInfo.gnd == 0
                    || (this.protectionInfo.gnd == 1 && this.inheritedProtectionInfo.gnd == 0)))
                {
                    KeyContainerEncapsulatedElement element = this.CreateElement();
                    try
                    {
                        // Handing the inherited settings down first lets the child's own gnd check
                        // inside LoadFromTag resolve against them.
                        element.inheritedProtectionInfo = this.inheritedProtectionInfo;
                        element.LoadFromTag((SBASN1Tree.TElASN1ConstrainedTag)tag.GetField(1));
                        element.ownerElement = this;
                        this.encapsulatedElement = element;
                    }
                    catch (System.Exception ex)
                    {
                        if (SBDumper.__Global.Dumper() != null ? (int)SBDumper.__Global.Dumper().Level != 0 : false)
                        {
                            SBDumper.__Global.Dumper().WriteException(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Base", "SBCryptoProvBuiltIn", "TElBuiltInCryptoKeyContainerFileEncapsulatedElement", "LoadFromTag", ex);
                        }

                        // On any failure the partly loaded child is freed and the exception
                        // rethrown, so encapsulatedElement is assigned only after a complete load.
                        object obj = element;
                        SBUtils.__Global.FreeAndNil(ref obj);
                        element = (KeyContainerEncapsulatedElement)obj;
                        throw;
                    }
                }
                else
                {
                    this.protectedData.f((SBASN1Tree.TElASN1ConstrainedTag)tag.GetField(1));
                }
            }
            else
            {
                // Reached for tag 161, or for a tag 160 whose field count or field types do not
                // match the shape above; that tag 160 case throws.
                if (tag.TagId == 161)
                {
                    this.LoadUnprotectedContent(tag);
                }
                else
                {
                    throw new SBCryptoProvBuiltIn.EElBuiltInCryptoKeyContainerFileError(88127, "Unsupported element format");
                }
            }
        }

        /// <summary>
        /// A modified element is handed to the container file when its l member is set; if the
        /// element is still modified afterwards, saving stops with an error and tag is left
        /// untouched.
        /// </summary>
        public virtual void SaveToTag(SBASN1Tree.TElASN1ConstrainedTag tag)
        {
            if (this.modified)
            {
                if (this.containerFile.l)
                {
                    this.containerFile.e(this, false);
                }

                if (this.modified)
                {
                    throw new SBCryptoProvBuiltIn.EElBuiltInCryptoKeyContainerFileError(88137, "Element has changed and needs to be re-protected before saving");
                }
            }

            tag.Clear();
            // An element with a child or a protected setting is written as tag 160 with
            // protectionInfo first and content second, mirroring what LoadFromTag expects.
            if (this.encapsulatedElement != null || this.IsProtected)
            {
                SBASN1Tree.TElASN1ConstrainedTag field = (SBASN1Tree.TElASN1ConstrainedTag)tag.GetField(tag.AddField(true));
                this.protectionInfo.kd(field);
                field = (SBASN1Tree.TElASN1ConstrainedTag)tag.GetField(tag.AddField(true));
                // Same plain-content test as LoadFromTag: the child is written directly, which
                // requires a child to exist; otherwise the stored protectedData is written.
                if ((this.protectionInfo.gnd == 0
                    || (this.protectionInfo.gnd == 1 && this.inheritedProtectionInfo.gnd == 0)))
                {
                    // The child's own SaveToTag applies the modified check to the child, so inner
                    // elements need to be reprotected before their owner is saved.
                    this.encapsulatedElement.SaveToTag(field);
                }
                else
                {
                    this.protectedData.s(field);
                }

                tag.TagId = 160;
            }
            else
            {
                this.SaveUnprotectedContent(tag);
                tag.TagId = 161;
            }
        }

        /// <summary>
        /// Clears state without touching inheritedProtectionInfo, so settings handed down by an
        /// owner survive the Reset that LoadFromTag and Assign perform first.
        /// </summary>
        public virtual void Reset()
        {
            this.protectionInfo.a();
            this.protectedData.L();
            this.attributes.Clear();
            if (this.encapsulatedElement != null)
            {
                object obj = this.encapsulatedElement;
                SBUtils.__Global.FreeAndNil(ref obj);
                this.encapsulatedElement = (KeyContainerEncapsulatedElement)obj;
            }

            this.ownerElement = null;
            this.modified = false;
        }

        /// <summary>
        /// Deep-copies settings, stored protected data, attributes and any child; the child is
        /// built with the source child's CreateElement so its type follows the source.
        /// </summary>
        public virtual void Assign(KeyContainerEncapsulatedElement source)
        {
            this.Reset();
            this.protectionInfo.kH(source.protectionInfo);
            this.protectedData.e(source.protectedData);
            this.attributes.Assign(source.attributes);
            if (source.encapsulatedElement != null)
            {
                this.encapsulatedElement = source.encapsulatedElement.CreateElement();
                try
                {
                    this.encapsulatedElement.Assign(source.encapsulatedElement);
                }
                catch (System.Exception ex)
                {
                    // Failures while copying the child are logged when dumping is enabled and the
                    // partial child is freed, leaving the copy without a child; the exception does
                    // not propagate.
                    if (SBDumper.__Global.Dumper() != null ? (int)SBDumper.__Global.Dumper().Level != 0 : false)
                        SBDumper.__Global.Dumper().WriteException(SBDumper.TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Base", "SBCryptoProvBuiltIn", "TElBuiltInCryptoKeyContainerFileEncapsulatedElement", "Assign", ex);
                    object obj = this.encapsulatedElement;
                    SBUtils.__Global.FreeAndNil(ref obj);
                    this.encapsulatedElement = (KeyContainerEncapsulatedElement)obj;
                }
            }

            // Copied after Reset, which cleared modified; the inherited settings are shared by
            // reference, not duplicated.
            this.modified = source.modified;
            this.inheritedProtectionInfo = source.inheritedProtectionInfo;
        }

        /// <summary>
        /// Builds temporary settings from the inherited ones, forces gnd to 1 so Protect resolves
        /// them through inheritance, and frees them whether Protect succeeds or throws.
        /// </summary>
        public void ProtectInherited()
        {
            JwU info = new JwU(this.cryptoProvider, this.containerFile, this.inheritedProtectionInfo);
            try
            {
                info.gnd = 1;
                this.Protect(info);
            }
            finally
            {
                object obj = info;
                SBUtils.__Global.FreeAndNil(ref obj);
                info = (JwU)obj;
            }
        }

        /// <summary>
        /// Wraps the current content in a child copy. A gnd of 0 does nothing; 1 resolves through
        /// gng or the inherited settings and does nothing if those have gnd 0; 2 goes ahead; any
        /// other value throws.
        /// </summary>
        public void Protect(JwU info)
        {
            if (this.IsProtected)
                throw new SBCryptoProvBuiltIn.EElBuiltInCryptoKeyContainerFileError(88132, "Element is already protected");
            if (info.gnd == 0)
                return;
            JwU effective;
            if (info.gnd == 1)
            {
                if (info.gng != null)
                    effective = info.gng;
                else
                    effective = this.inheritedProtectionInfo;
                if (effective == null)
                    throw new SBCryptoProvBuiltIn.EElBuiltInCryptoKeyContainerFileError(88128, "Protection information is not available");
                if (effective.gnd == 0)
                    return;
            }
            else if (info.gnd != 2)
                throw new SBCryptoProvBuiltIn.EElBuiltInCryptoKeyContainerFileError(88126, "Unsupported protection");
            // The copy takes this element's present state, including any existing child, and
            // becomes the new child; protectedData is cleared because it no longer matches until
            // Reprotect fills it again.
            KeyContainerEncapsulatedElement copy = this.CreateElement();
            copy.Assign(this);
            // The copy has no owner yet, so its mark stays local; marking this element then
            // spreads up the chain, e.g. protecting E inside P marks the copy, E and P.
            copy.MarkModified();
            this.MarkModified();
            this.encapsulatedElement = copy;
            this.encapsulatedElement.ownerElement = this;
            this.protectionInfo.kH(info);
            this.protectedData.L();
        }

        /// <summary>
        /// Produces protectedData from the child, skipping work unless the element is modified or
        /// force is set; c() is tested for 0 and 1 in the same pattern the load and save paths
        /// apply to gnd.
        /// </summary>
        public void Reprotect(bool force)
        {
            byte[] salt = null;
            byte[] key = null;
            byte[] iv = null;
            byte[] authKey = null;
            byte[] content = null;
            if (!this.modified && !force)
            {
                return;
            }

            // Content kept in plain form has nothing to rebuild, so only the mark is cleared.
            if (this.protectionInfo.c() == 0
                || (this.protectionInfo.c() == 1 && this.inheritedProtectionInfo.c() == 0))
            {
                this.modified = false;
                return;
            }

            JwU info;
            // A c() of 1 uses the effective settings, which are the inherited ones by the same
            // rule GetEffectiveProtectionInfo applies to gnd.
            if (this.protectionInfo.c() == 1)
                info = this.GetEffectiveProtectionInfo();
            else
                info = protectionInfo;
            if (this.encapsulatedElement == null)
                throw new SBCryptoProvBuiltIn.EElBuiltInCryptoKeyContainerFileError(88133, "Internal error");
            // Same M, w and M-again sequence as InternalUnprotect, but without a password path.
            if (!info.M())
                info.w();
            if (!info.M())
                throw new SBCryptoProvBuiltIn.EElBuiltInCryptoKeyContainerFileError(88134, "Element protection failed");
            if (info.c() != 0)
            {
                // A fresh 16-byte random salt is drawn on every call, so each reprotect gives new
                // key material, and the salt is stored beside the output for InternalUnprotect to
                // pass back to e.
                SBUtils.__Global.SetLength(ref salt, 16);
                SBRandom.__Global.SBRndGenerate(salt, 0, salt != null ? salt.Length : 0);
                info.e(salt, ref key, ref iv, ref authKey);
                SBASN1Tree.TElASN1ConstrainedTag tag = new SBASN1Tree.TElASN1ConstrainedTag();
                try
                {
                    this.encapsulatedElement.SaveToTag(tag);
                    int size = 0;
                    // The first call runs with an unallocated buffer to obtain size; the buffer is
                    // then sized, filled by the second call and trimmed to the size that call
                    // reports.
                    tag.SaveToBuffer(ref content, 0, ref size);
                    SBUtils.__Global.SetLength(ref content, size);
                    tag.SaveToBuffer(ref content, 0, ref size);
                    SBUtils.__Global.SetLength(ref content, size);
                }
                finally
                {
                    object obj = tag;
                    SBUtils.__Global.FreeAndNil(ref obj);
                    tag = (SBASN1Tree.TElASN1ConstrainedTag)obj;
                }

                // J receives the output of f and C the salt; InternalUnprotect reads both back,
                // passing C to e and J to U.
                this.protectedData.J = info.f(content, key, iv, authKey);
                this.protectedData.C = salt;
            }

            // Cleared only on this element; owners stay marked until they are reprotected
            // themselves.
            this.modified = false;
        }

        /// <summary>
        /// Uses the w path instead of a password, since usePassword is false.
        /// </summary>
        public void Unprotect()
        {
            this.InternalUnprotect("", false);
        }

        /// <summary>
        /// Walks up the owner chain, so a change deep inside marks every enclosing element as
        /// modified until each one is reprotected.
        /// </summary>
        public void MarkModified()
        {
            this.modified = true;
            if (this.ownerElement != null)
                this.ownerElement.MarkModified();
        }
        #endregion
    }
}
