/*
 * Reads and writes the ASN.1 records of a key container. The key, object and info elements are
 * each parsed from a constrained tag by kg and rebuilt into one by km, and each keeps an attribute
 * set in gmp. Entries pair an RDN header with one root element, whose type each subclass picks by
 * overriding CreateRootElement, which the base constructor calls. An entry's LoadFromTag checks a
 * two-field SEQUENCE, loads the header, then calls v with the options and a with the body, while
 * SaveToTag rebuilds the same shape. KeyContainerItem binds a handle to an entry and answers type
 * and value queries on the element it resolves from that entry's root.
 */
using System.Collections;
using System.Security;

namespace velsaNo
{
    /// <summary>
    /// Holds one key record: a type number, an algorithm kept both as a code and as OID bytes, raw
    /// key bytes, and attributes in gmp, mapped to and from a four-field SEQUENCE of INTEGER,
    /// algorithm identifier, OCTET STRING and SEQUENCE.
    /// </summary>
    internal sealed class KeyContainerKeyElement : JNo
    {
        /// <summary>
        /// Integer from field 0; KeyContainerItem.IsKey accepts only the values 1, 2 and 3.
        /// </summary>
        protected internal int keyType;
        /// <summary>
        /// Code derived from the OID by GetAlgorithmByOID on load; uC sets it to 32767.
        /// </summary>
        protected internal int algorithm;
        /// <summary>
        /// Kept next to algorithm so that km writes back the OID exactly as read instead of one
        /// rebuilt from the code.
        /// </summary>
        protected internal byte[] algorithmOID;
        protected internal byte[] keyData;
        /// <summary>
        /// The shape check (four fields with tags 2, 48, 4 and 48) throws before any field changes,
        /// but a failing algorithm identifier throws after keyType is already set.
        /// </summary>
        protected internal override void kg(SBASN1Tree.TElASN1ConstrainedTag d)
        {
            byte[] g = null;
            byte[] i = null;
            if (!d.IsConstrained || d.Count != 4 || !d.GetField(0).CheckType(2, false) ||
                !d.GetField(1).CheckType(48, true) || !d.GetField(2).CheckType(4, false) ||
                !d.GetField(3).CheckType(48, true))
            {
                throw new SBCryptoProvBuiltIn.EElBuiltInCryptoKeyContainerFileError(88127, "Unsupported element format");
            }
            keyType = SBASN1Tree.__Global.ASN1ReadInteger((SBASN1Tree.TElASN1SimpleTag)d.GetField(0));
            // A non-zero result counts as failure; g receives the OID, while the second buffer is
            // filled but not kept.
            if (SBPKCS7Utils.__Global.ProcessAlgorithmIdentifier(d.GetField(1), ref g, ref i, false) != 0)
            {
                throw new SBCryptoProvBuiltIn.EElBuiltInCryptoKeyContainerFileError(88127, "Unsupported element format");
            }
            algorithmOID = SBBufferUtils.__Global.CloneArray(g);
            algorithm = SBConstants.__Global.GetAlgorithmByOID(g, true);
            keyData = ((SBASN1Tree.TElASN1SimpleTag)d.GetField(2)).Content;
            // Field 3 carries the attribute set.
            gmp.LoadFromTag((SBASN1Tree.TElASN1ConstrainedTag)d.GetField(3), false);
        }
        /// <summary>
        /// Mirrors kg: clears the tag and adds the four fields in the order kg reads them, so a
        /// record saved here has the shape kg accepts.
        /// </summary>
        protected internal override void km(SBASN1Tree.TElASN1ConstrainedTag d)
        {
            d.Clear();
            d.TagId = 48;
            SBASN1Tree.TElASN1SimpleTag g = (SBASN1Tree.TElASN1SimpleTag)d.GetField(d.AddField(false));
            g.TagId = 2;
            SBASN1Tree.__Global.ASN1WriteInteger(g, keyType);
            SBASN1Tree.TElASN1ConstrainedTag i = (SBASN1Tree.TElASN1ConstrainedTag)d.GetField(d.AddField(true));
            i.TagId = 48;
            // The stored OID wins; only when it is null or empty is one looked up from algorithm,
            // for example after SetAlgorithm on a fresh element, where uC left algorithmOID empty.
            byte[] k = (algorithmOID != null && algorithmOID.Length > 0) ? SBBufferUtils.__Global.CloneArray(algorithmOID) : SBConstants.__Global.GetOIDByAlgorithm(algorithm);
            // If neither source gives an OID, the fixed fallback OID is written so the identifier
            // never carries an empty OID.
            if ((k == null) || k.Length == 0)
            {
                k = (byte[])SBConstants.__Global.SB_OID_MIVAZO_ALGS_NULL;
            }
            // The identifier is written with an empty parameter buffer.
            SBPKCS7Utils.__Global.SaveAlgorithmIdentifier(i, k, SBUtils.__Global.EmptyArray(), 0, true);
            g = (SBASN1Tree.TElASN1SimpleTag)d.GetField(d.AddField(false));
            g.TagId = 4;
            g.Content = keyData;
            i = (SBASN1Tree.TElASN1ConstrainedTag)d.GetField(d.AddField(true));
            i.TagId = 48;
            gmp.SaveToTag(i);
        }
        /// <summary>
        /// Stores a clone of d, so later changes to the caller's array do not reach the element.
        /// </summary>
        protected internal void AssignKeyData(byte[] d)
        {
            keyData = SBBufferUtils.__Global.CloneArray(d);
        }
        /// <summary>
        /// Returns a blank element of the same class built with this element's gmm and gmn; no
        /// fields are copied.
        /// </summary>
        protected internal override JNo uV()
        {
            return new KeyContainerKeyElement(this.gmm, this.gmn);
        }
        /// <summary>
        /// uC gives every field its reset value.
        /// </summary>
        public KeyContainerKeyElement(SBCryptoProv.TElCustomCryptoProvider d, JNX g) : base(d, g)
        {
            uC();
        }
        public override void Destroy()
        {
            uC();
            base.Destroy();
        }
        /// <summary>
        /// After the base reset: keyType 0, algorithm 32767, and empty OID and key bytes.
        /// </summary>
        public override void uC()
        {
            base.uC();
            keyType = 0;
            algorithm = 32767;
            algorithmOID = SBUtils.__Global.EmptyArray();
            SBUtils.__Global.SetLength(ref keyData, 0);
        }
        /// <summary>
        /// d must be a KeyContainerKeyElement; for any other type the as-casts yield null and the
        /// first field read throws NullReferenceException after base.kN has already run.
        /// </summary>
        public override void kN(JNo d)
        {
            base.kN(d);
            keyType = ((d as KeyContainerKeyElement)).keyType;
            algorithm = ((d as KeyContainerKeyElement)).algorithm;
            algorithmOID = ((d as KeyContainerKeyElement)).algorithmOID;
            keyData = SBBufferUtils.__Global.CloneArray(((d as KeyContainerKeyElement)).keyData);
        }
        [System.Runtime.CompilerServices.SpecialName]
        public int GetKeyType()
        {
            return keyType;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public void SetKeyType(int d)
        {
            keyType = d;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public int GetAlgorithm()
        {
            return algorithm;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public void SetAlgorithm(int d)
        {
            algorithm = d;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public void SetKeyData(byte[] d)
        {
            AssignKeyData(d);
        }
    };

    /// <summary>
    /// Holds one stored object as type bytes and data bytes plus attributes in gmp, mapped to a
    /// SEQUENCE of OCTET STRING, OCTET STRING and SEQUENCE.
    /// </summary>
    internal sealed class KeyContainerObjectElement : JNo
    {
        protected internal byte[] objectType;
        protected internal byte[] objectData;
        /// <summary>
        /// Anything other than a constrained tag with exactly three fields of tags 4, 4 and 48
        /// throws before any field changes.
        /// </summary>
        protected internal override void kg(SBASN1Tree.TElASN1ConstrainedTag d)
        {
            if (!d.IsConstrained || d.Count != 3 || !d.GetField(0).CheckType(4, false) ||
                !d.GetField(1).CheckType(4, false) || !d.GetField(2).CheckType(48, true))
            {
                throw new SBCryptoProvBuiltIn.EElBuiltInCryptoKeyContainerFileError(88127, "Unsupported element format");
            }
            objectType = ((SBASN1Tree.TElASN1SimpleTag)d.GetField(0)).Content;
            objectData = ((SBASN1Tree.TElASN1SimpleTag)d.GetField(1)).Content;
            gmp.LoadFromTag((SBASN1Tree.TElASN1ConstrainedTag)d.GetField(2), false);
        }
        /// <summary>
        /// Writes the three fields in the order kg reads them.
        /// </summary>
        protected internal override void km(SBASN1Tree.TElASN1ConstrainedTag d)
        {
            d.Clear();
            d.TagId = 48;
            SBASN1Tree.TElASN1SimpleTag g = (SBASN1Tree.TElASN1SimpleTag)d.GetField(d.AddField(false));
            g.TagId = 4;
            g.Content = objectType;
            g = (SBASN1Tree.TElASN1SimpleTag)d.GetField(d.AddField(false));
            g.TagId = 4;
            g.Content = objectData;
            SBASN1Tree.TElASN1ConstrainedTag i = (SBASN1Tree.TElASN1ConstrainedTag)d.GetField(d.AddField(true));
            i.TagId = 48;
            gmp.SaveToTag(i);
        }
        /// <summary>
        /// Stores a clone; AssignObjectData does the same for the data bytes.
        /// </summary>
        protected internal void AssignObjectType(byte[] d)
        {
            objectType = SBBufferUtils.__Global.CloneArray(d);
        }
        protected internal void AssignObjectData(byte[] d)
        {
            objectData = SBBufferUtils.__Global.CloneArray(d);
        }
        protected internal override JNo uV()
        {
            return new KeyContainerObjectElement(this.gmm, this.gmn);
        }
        public KeyContainerObjectElement(SBCryptoProv.TElCustomCryptoProvider d, JNX g) : base(d, g)
        {
            uC();
        }
        public override void Destroy()
        {
            uC();
            base.Destroy();
        }
        /// <summary>
        /// Empties both byte arrays after the base reset.
        /// </summary>
        public override void uC()
        {
            base.uC();
            SBUtils.__Global.SetLength(ref objectType, 0);
            SBUtils.__Global.SetLength(ref objectData, 0);
        }
        /// <summary>
        /// Like the key element, d must be a KeyContainerObjectElement or the as-casts give null
        /// and the reads throw.
        /// </summary>
        public override void kN(JNo d)
        {
            base.kN(d);
            objectType = SBBufferUtils.__Global.CloneArray(((d as KeyContainerObjectElement)).objectType);
            objectData = SBBufferUtils.__Global.CloneArray(((d as KeyContainerObjectElement)).objectData);
        }
        /// <summary>
        /// Compares the type bytes by content against SB_OBJTYPE_X509CERTIFICATE; IsData does the
        /// same against SB_OBJTYPE_DATA.
        /// </summary>
        public bool IsCertificate()
        {
            return SBBufferUtils.__Global.CompareContent(objectType, SBCryptoProv.__Global.SB_OBJTYPE_X509CERTIFICATE);
        }
        public bool IsData()
        {
            return SBBufferUtils.__Global.CompareContent(objectType, SBCryptoProv.__Global.SB_OBJTYPE_DATA);
        }
        [System.Runtime.CompilerServices.SpecialName]
        public void SetObjectType(byte[] d)
        {
            AssignObjectType(d);
        }
        [System.Runtime.CompilerServices.SpecialName]
        public void SetObjectData(byte[] d)
        {
            AssignObjectData(d);
        }
    };

    /// <summary>
    /// Carries only the attribute set in gmp, which is read from and written to the whole tag
    /// rather than a sub-field.
    /// </summary>
    internal sealed class KeyContainerInfoElement : JNo
    {
        /// <summary>
        /// Requires only a constrained tag; checking its content is left to gmp.LoadFromTag.
        /// </summary>
        protected internal override void kg(SBASN1Tree.TElASN1ConstrainedTag d)
        {
            if (!d.IsConstrained) throw new SBCryptoProvBuiltIn.EElBuiltInCryptoKeyContainerFileError(88127, "Unsupported element format");
            gmp.LoadFromTag(d, false);
        }
        protected internal override void km(SBASN1Tree.TElASN1ConstrainedTag d)
        {
            // The tag is cleared and its TagId set to 48 before gmp writes into it, so nothing
            // from an earlier save remains.
            d.Clear();
            d.TagId = 48;
            gmp.SaveToTag(d);
        }
        protected internal override JNo uV()
        {
            return new KeyContainerInfoElement(this.gmm, this.gmn);
        }
        /// <summary>
        /// Creates gmp before uC, because uC calls gmp.Clear().
        /// </summary>
        public KeyContainerInfoElement(SBCryptoProv.TElCustomCryptoProvider d, JNX g) : base(d, g)
        {
            gmp = new SBRDN.TElRelativeDistinguishedName();
            uC();
        }
        /// <summary>
        /// Resets, then frees gmp through a local because FreeAndNil takes a ref object, and writes
        /// the result back to gmp.
        /// </summary>
        public override void Destroy()
        {
            uC();
            object attributes = gmp;
            SBUtils.__Global.FreeAndNil(ref attributes);
            gmp = (SBRDN.TElRelativeDistinguishedName)attributes;
            base.Destroy();
        }
        public override void uC()
        {
            base.uC();
            gmp.Clear();
        }
        /// <summary>
        /// Copies d's attributes into this element's own gmp through Assign instead of taking d's
        /// gmp.
        /// </summary>
        public override void kN(JNo d)
        {
            base.kN(d);
            gmp.Assign(d.gmp);
        }
    };

    /// <summary>
    /// Base for one stored record: an RDN header plus one root element. The base CreateRootElement
    /// throws, so only subclasses that override it can be constructed.
    /// </summary>
    internal class KeyContainerEntry : SBBaseClasses.TSBDisposableBase
    {
        protected internal SBCryptoProv.TElCustomCryptoProvider provider;
        protected internal JNX owner;
        protected internal SBRDN.TElRelativeDistinguishedName header;
        protected internal JNo rootElement;
        protected internal JwU options;
        protected internal int state;
        protected internal virtual JNo CreateRootElement()
        {
            throw new SBCryptoProvBuiltIn.EElBuiltInCryptoKeyContainerFileError(88068, "Method not implemented");
        }
        public KeyContainerEntry(SBCryptoProv.TElCustomCryptoProvider provider, JNX owner) : base()
        {
            // provider and owner must be set before CreateRootElement runs, because every override
            // passes them to the new element.
            this.provider = provider;
            this.owner = owner;
            header = new SBRDN.TElRelativeDistinguishedName();
            // A virtual call from the base constructor, so the subclass override runs before the
            // subclass constructor body.
            rootElement = CreateRootElement();
            Reset();
        }
        /// <summary>
        /// Resets, then frees header and rootElement, storing the nulls back through a local
        /// because FreeAndNil takes a ref object.
        /// </summary>
        public override void Destroy()
        {
            Reset();
            object obj = header;
            SBUtils.__Global.FreeAndNil(ref obj);
            header = (SBRDN.TElRelativeDistinguishedName)obj;
            obj = rootElement;
            SBUtils.__Global.FreeAndNil(ref obj);
            rootElement = (JNo)obj;
            base.Destroy();
        }
        /// <summary>
        /// Expects a SEQUENCE of exactly two fields, a SEQUENCE header and a constrained body;
        /// anything else throws before the header is touched.
        /// </summary>
        public void LoadFromTag(SBASN1Tree.TElASN1ConstrainedTag tag)
        {
            if (tag.TagId != 48 || tag.Count != 2 || !tag.GetField(0).CheckType(48, true) ||
                !tag.GetField(1).IsConstrained)
            {
                throw new SBCryptoProvBuiltIn.EElBuiltInCryptoKeyContainerFileError(88125, "Unsupported container format");
            }
            header.LoadFromTag((SBASN1Tree.TElASN1ConstrainedTag)tag.GetField(0), false);
            // options reach the root element only here, so SetOptions must be called before
            // LoadFromTag to have effect.
            rootElement.v(options);
            rootElement.a((SBASN1Tree.TElASN1ConstrainedTag)tag.GetField(1));
        }
        /// <summary>
        /// Builds the two-field shape LoadFromTag accepts: a header SEQUENCE, then a body SEQUENCE
        /// filled by the root element's U.
        /// </summary>
        public void SaveToTag(SBASN1Tree.TElASN1ConstrainedTag tag)
        {
            tag.Clear();
            tag.TagId = 48;
            SBASN1Tree.TElASN1ConstrainedTag d = (SBASN1Tree.TElASN1ConstrainedTag)tag.GetField(tag.AddField(true));
            d.TagId = 48;
            header.SaveToTag(d);
            d = (SBASN1Tree.TElASN1ConstrainedTag)tag.GetField(tag.AddField(true));
            d.TagId = 48;
            rootElement.U(d);
        }
        /// <summary>
        /// Called from both the constructor and Destroy; clears header and root element and sets
        /// state to 0.
        /// </summary>
        public void Reset()
        {
            header.Clear();
            rootElement.uC();
            this.state = 0;
        }
        /// <summary>
        /// Follows gmq links from the root until the next one is null; with no link it returns the
        /// root itself.
        /// </summary>
        public JNo GetLastElement()
        {
            JNo result = rootElement;
            while (result.gmq != null)
            {
                result = result.gmq;
            }
            return result;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public void SetOptions(JwU value)
        {
            options = value;
        }
        [System.Runtime.CompilerServices.SpecialName]
        public JNo GetRootElement()
        {
            return rootElement;
        }
    };

    /// <summary>
    /// Entry whose root is a KeyContainerKeyElement; GetKeyElement returns it through an as-cast.
    /// </summary>
    internal sealed class KeyContainerKeyEntry : KeyContainerEntry
    {
        protected internal override JNo CreateRootElement()
        {
            return new KeyContainerKeyElement(provider, owner);
        }
        protected internal KeyContainerKeyElement DoGetKeyElement()
        {
            return (rootElement as KeyContainerKeyElement);
        }
        [System.Runtime.CompilerServices.SpecialName]
        public KeyContainerKeyElement GetKeyElement()
        {
            return DoGetKeyElement();
        }
        public KeyContainerKeyEntry(SBCryptoProv.TElCustomCryptoProvider d, JNX g) : base(d, g)
        {
        }
    };

    /// <summary>
    /// Entry whose root is a KeyContainerObjectElement, returned by GetObjectElement.
    /// </summary>
    internal sealed class KeyContainerObjectEntry : KeyContainerEntry
    {
        protected internal override JNo CreateRootElement()
        {
            return new KeyContainerObjectElement(provider, owner);
        }
        protected internal KeyContainerObjectElement DoGetObjectElement()
        {
            return (rootElement as KeyContainerObjectElement);
        }
        [System.Runtime.CompilerServices.SpecialName]
        public KeyContainerObjectElement GetObjectElement()
        {
            return DoGetObjectElement();
        }
        public KeyContainerObjectEntry(SBCryptoProv.TElCustomCryptoProvider d, JNX g) : base(d, g)
        {
        }
    };

    /// <summary>
    /// Entry whose root is a KeyContainerInfoElement, returned by GetInfoElement.
    /// </summary>
    internal sealed class KeyContainerInfoEntry : KeyContainerEntry
    {
        protected internal override JNo CreateRootElement()
        {
            return new KeyContainerInfoElement(provider, owner);
        }
        protected internal KeyContainerInfoElement DoGetInfoElement()
        {
            return (rootElement as KeyContainerInfoElement);
        }
        [System.Runtime.CompilerServices.SpecialName]
        public KeyContainerInfoElement GetInfoElement()
        {
            return DoGetInfoElement();
        }
        public KeyContainerInfoEntry(SBCryptoProv.TElCustomCryptoProvider d, JNX g) : base(d, g)
        {
        }
    };

    /// <summary>
    /// Binds a numeric handle and a flag to an entry and answers type and value queries on the
    /// element resolved from that entry.
    /// </summary>
    internal sealed class KeyContainerItem : SBBaseClasses.TSBDisposableBase
    {
        protected internal long handle;
        protected internal KeyContainerEntry entry;
        protected internal bool flag;
        protected internal System.Collections.ArrayList items;
        /// <summary>
        /// Calls the owner's kF with the root, then follows lo() links from the root to the last
        /// element. It returns that element only if its lk() is true and null otherwise.
        /// </summary>
        protected internal JNo ResolveElement(KeyContainerEntry source)
        {
            source.owner.kF(source.GetRootElement());
            JNo result = source.GetRootElement();
            while (result.lo() != null)
            {
                result = result.lo();
            }
            return (result != null && result.lk()) ? result : (JNo)(null);
        }
        public KeyContainerItem(long handle, KeyContainerEntry entry, bool flag) : base()
        {
            this.handle = handle;
            this.entry = entry;
            this.flag = flag;
            items = new System.Collections.ArrayList();
        }
        public override void Destroy()
        {
            object list = items;
            SBUtils.__Global.FreeAndNil(ref list);
            items = (System.Collections.ArrayList)list;
            base.Destroy();
        }
        public bool IsKeyEntry()
        {
            return (entry is KeyContainerKeyEntry);
        }
        /// <summary>
        /// True only for a key entry whose resolved element has keyType 1, 2 or 3. A null
        /// resolution gives false, and the hard cast throws InvalidCastException if the resolved
        /// element is of another class.
        /// </summary>
        public bool IsKey()
        {
            bool result = false;
            if ((entry is KeyContainerKeyEntry))
            {
                KeyContainerKeyElement d = (KeyContainerKeyElement)ResolveElement(entry);
                if (d != null) result = (d.keyType == 1) || (d.keyType == 2) || (d.keyType == 3);
            }
            return result;
        }
        /// <summary>
        /// False for entries that are not object entries and when resolution gives null; IsData
        /// follows the same steps.
        /// </summary>
        public bool IsCertificate()
        {
            bool result = false;
            if ((entry is KeyContainerObjectEntry))
            {
                KeyContainerObjectElement d = (KeyContainerObjectElement)ResolveElement(entry);
                if (d != null) result = d.IsCertificate();
            }
            return result;
        }
        public bool IsData()
        {
            bool result = false;
            if ((entry is KeyContainerObjectEntry))
            {
                KeyContainerObjectElement d = (KeyContainerObjectElement)ResolveElement(entry);
                if (d != null) result = d.IsData();
            }
            return result;
        }
        /// <summary>
        /// Returns R() of the resolved element, or an empty array when resolution gives null; the
        /// secondary and tertiary getters do the same with w() and b().
        /// </summary>
        public byte[] GetPrimaryValue()
        {
            JNo d = ResolveElement(entry);
            return (d != null) ? d.R() : SBUtils.__Global.EmptyArray();
        }
        public byte[] GetSecondaryValue()
        {
            JNo d = ResolveElement(entry);
            return (d != null) ? d.w() : SBUtils.__Global.EmptyArray();
        }
        public byte[] GetTertiaryValue()
        {
            JNo d = ResolveElement(entry);
            return (d != null) ? d.b() : SBUtils.__Global.EmptyArray();
        }
    };
}
