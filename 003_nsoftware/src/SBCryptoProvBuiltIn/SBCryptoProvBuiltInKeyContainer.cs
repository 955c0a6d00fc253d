/*
 * Defines two kinds of encapsulated element for the built-in key container file, each mapping its
 * state to and from an ASN.1 tag. The key element reads and writes a four-field SEQUENCE: the key
 * type as INTEGER, an algorithm identifier, the key bytes as OCTET STRING and an attribute
 * SEQUENCE. The attribute element maps the whole tag onto its attribute set. Both call Reset from
 * the constructor and again in Destroy before the base cleanup, and Assign copies state from
 * another element.
 */
using SBCryptoProv;
using SBConstants;
using SBUtils;
using SBBufferUtils;
using SBASN1Tree;
using SBRDN;

namespace SBCryptoProvBuiltIn
{
    internal class TElBuiltInCryptoKeyContainerFileEncapsulatedKey : TElBuiltInCryptoKeyContainerFileEncapsulatedElement
    {

        protected internal int FKeyType;
        /// <summary>
        /// Algorithm constant looked up from the OID on load; on save it is used only when
        /// FAlgorithmOID is empty.
        /// </summary>
        protected internal int FAlgorithm;
        protected internal byte[] FAlgorithmOID;
        protected internal byte[] FValue;
        protected internal override void LoadElementData(SBASN1Tree.TElASN1ConstrainedTag Tag)
        {
            byte[] anAlgIdOID;
            byte[] aParams;

            anAlgIdOID = null;
            aParams = null;

            // The tag must be constructed with exactly four fields in this order: INTEGER,
            // constructed SEQUENCE, OCTET STRING, constructed SEQUENCE. Any other shape raises the
            // format error before any field is changed.
            if ((!Tag.IsConstrained) || (Tag.Count != 4) || (!(Tag.GetField(0) as SBASN1Tree.TElASN1CustomTag).CheckType(2, false)) || (!(Tag.GetField(1) as SBASN1Tree.TElASN1CustomTag).CheckType(48, true)) || (!(Tag.GetField(2) as SBASN1Tree.TElASN1CustomTag).CheckType(4, false)) || (!(Tag.GetField(3) as SBASN1Tree.TElASN1CustomTag).CheckType(48, true))) throw new EElBuiltInCryptoKeyContainerFileError(88127, "Unsupported element format");
            FKeyType = SBASN1Tree.__Global.ASN1ReadInteger(Tag.GetField(0) as SBASN1Tree.TElASN1SimpleTag);
            // A failure here comes after FKeyType has already been set, so a rejected tag can
            // leave the key partly loaded.
            if (SBPKCS7Utils.__Global.ProcessAlgorithmIdentifier(Tag.GetField(1), ref anAlgIdOID, ref aParams, false) != 0) throw new EElBuiltInCryptoKeyContainerFileError(88127, "Unsupported element format");
            // The raw OID is kept next to the looked-up algorithm, so an OID the lookup cannot map
            // can still be written back unchanged on save.
            FAlgorithmOID = SBBufferUtils.__Global.CloneArray(anAlgIdOID);
            FAlgorithm = SBConstants.__Global.GetAlgorithmByOID(anAlgIdOID, true);
            FValue = (Tag.GetField(2) as SBASN1Tree.TElASN1SimpleTag).Content;
            FAttributes.LoadFromTag(Tag.GetField(3) as SBASN1Tree.TElASN1ConstrainedTag, false);
        } // LoadElementData

        protected internal override void SaveElementData(SBASN1Tree.TElASN1ConstrainedTag Tag)
        {
            TElASN1SimpleTag aTag;

            TElASN1ConstrainedTag aSubTag;

            byte[] anAlgOID;

            // Clearing first lets an existing tag be reused. Fields are then added in the same
            // order that LoadElementData checks.
            Tag.Clear();
            Tag.TagId = 48;
            aTag = (TElASN1SimpleTag)Tag.GetField(Tag.AddField(false));
            aTag.TagId = 2;
            SBASN1Tree.__Global.ASN1WriteInteger(aTag, FKeyType);
            aSubTag = (TElASN1ConstrainedTag)Tag.GetField(Tag.AddField(true));
            aSubTag.TagId = 48;
            // Stored OID bytes win over the algorithm. For example, after a load the original OID
            // is written back even if Algorithm was changed later; only an empty OID falls back to
            // GetOIDByAlgorithm.
            anAlgOID = (((FAlgorithmOID == null) ? 0 : FAlgorithmOID.Length) > 0) ? SBBufferUtils.__Global.CloneArray(FAlgorithmOID) : SBConstants.__Global.GetOIDByAlgorithm(FAlgorithm);
            // If neither source yields any bytes, SB_OID_MIVAZO_ALGS_NULL is written, so the
            // algorithm identifier is never empty.
            if (((anAlgOID == null) ? 0 : anAlgOID.Length) == 0) anAlgOID = (byte[])SBConstants.__Global.SB_OID_MIVAZO_ALGS_NULL;
            // The algorithm identifier is written with empty parameters.
            SBPKCS7Utils.__Global.SaveAlgorithmIdentifier(aSubTag, anAlgOID, SBUtils.__Global.EmptyArray(), 0, true);
            aTag = (TElASN1SimpleTag)Tag.GetField(Tag.AddField(false));
            aTag.TagId = 4;
            aTag.Content = FValue;
            aSubTag = (TElASN1ConstrainedTag)Tag.GetField(Tag.AddField(true));
            aSubTag.TagId = 48;
            FAttributes.SaveToTag(aSubTag);
        } // SaveElementData

        protected internal void SetValue(byte[] Value)
        {
            // Cloning means later changes to the caller's array do not alter the stored key bytes.
            FValue = SBBufferUtils.__Global.CloneArray(Value);
        } // SetValue

        /// <summary>
        /// Returns a new element of the same kind with the same provider and owner; Reset gives it
        /// default values and no state is copied from this one.
        /// </summary>
        protected internal override TElBuiltInCryptoKeyContainerFileEncapsulatedElement CreateElement()
        {
            TElBuiltInCryptoKeyContainerFileEncapsulatedElement result;

            result = new TElBuiltInCryptoKeyContainerFileEncapsulatedKey(FCryptoProvider, FOwner);
            return result;
        } // CreateElement

        public TElBuiltInCryptoKeyContainerFileEncapsulatedKey(SBCryptoProv.TElCustomCryptoProvider CryptoProv, TElBuiltInCryptoKeyContainerFile Owner) : base(CryptoProv, Owner)
        {
            Reset();
        } // Create

        public override void Destroy()
        {
            Reset();

            base.Destroy();
        } // Destroy

        public override void Reset()
        {
            base.Reset();

            FKeyType = 0;
            // After Reset there is no OID, so saving a fresh key derives its OID from algorithm
            // 32767 and may end with the null OID.
            FAlgorithm = 32767;
            FAlgorithmOID = SBUtils.__Global.EmptyArray();
            SBUtils.__Global.SetLength(ref FValue, 0);
        } // Reset

        public override void Assign(TElBuiltInCryptoKeyContainerFileEncapsulatedElement Source)
        {
            base.Assign(Source);
            // Source must be a key element; for any other type the cast yields null and this line
            // throws.
            FKeyType = (Source as TElBuiltInCryptoKeyContainerFileEncapsulatedKey).FKeyType;
            FAlgorithm = (Source as TElBuiltInCryptoKeyContainerFileEncapsulatedKey).FAlgorithm;
            // The OID array reference is taken as is, whereas the value bytes on the next line are
            // cloned.
            FAlgorithmOID = (Source as TElBuiltInCryptoKeyContainerFileEncapsulatedKey).FAlgorithmOID;
            FValue = SBBufferUtils.__Global.CloneArray((Source as TElBuiltInCryptoKeyContainerFileEncapsulatedKey).FValue);
        } // Assign

        public int KeyType
        {
            set
            {
                FKeyType = value;
            }
            get
            {
                return FKeyType;
            }
        } // KeyType

        public int Algorithm
        {
            set
            {
                FAlgorithm = value;
            }
            get
            {
                return FAlgorithm;
            }
        } // Algorithm

        public byte[] AlgorithmOID
        {
            set
            {
                // Stores the given array reference without cloning, unlike the Value setter.
                FAlgorithmOID = value;
            }
            get
            {
                return FAlgorithmOID;
            }
        } // AlgorithmOID

        public byte[] Value
        {
            set
            {
                SetValue(value);
            }
            get
            {
                return FValue;
            }
        } // Value

    } // TElBuiltInCryptoKeyContainerFileEncapsulatedKey

    internal class TElBuiltInCryptoKeyContainerFileEncapsulatedAttribute : TElBuiltInCryptoKeyContainerFileEncapsulatedElement
    {

        protected internal override void LoadElementData(SBASN1Tree.TElASN1ConstrainedTag Tag)
        {
            // The whole tag is the attribute set; only its being constructed is checked.
            if (!Tag.IsConstrained) throw new EElBuiltInCryptoKeyContainerFileError(88127, "Unsupported element format");
            FAttributes.LoadFromTag(Tag, false);
        } // LoadElementData

        protected internal override void SaveElementData(SBASN1Tree.TElASN1ConstrainedTag Tag)
        {
            Tag.Clear();
            Tag.TagId = 48;
            FAttributes.SaveToTag(Tag);
        } // SaveElementData

        protected internal override TElBuiltInCryptoKeyContainerFileEncapsulatedElement CreateElement()
        {
            TElBuiltInCryptoKeyContainerFileEncapsulatedElement result;

            result = new TElBuiltInCryptoKeyContainerFileEncapsulatedAttribute(FCryptoProvider, FOwner);
            return result;
        } // CreateElement

        public TElBuiltInCryptoKeyContainerFileEncapsulatedAttribute(SBCryptoProv.TElCustomCryptoProvider CryptoProv, TElBuiltInCryptoKeyContainerFile Owner) : base(CryptoProv, Owner)
        {
            // The attribute set is created before Reset because Reset clears it.
            FAttributes = new SBRDN.TElRelativeDistinguishedName();
            Reset();
        } // Create

        public override void Destroy()
        {
            Reset();
            // FreeAndNil takes an object by reference, so the field goes through a local and the
            // result, now null, is written back.
            object attributes = FAttributes;
            SBUtils.__Global.FreeAndNil(ref attributes);
            FAttributes = (SBRDN.TElRelativeDistinguishedName)attributes;

            base.Destroy();

        } // Destroy

        public override void Reset()
        {
            base.Reset();

            FAttributes.Clear();
        } // Reset

        public override void Assign(TElBuiltInCryptoKeyContainerFileEncapsulatedElement Source)
        {
            base.Assign(Source);
            // Source can be any encapsulated element, since FAttributes is read from the base
            // type.
            FAttributes.Assign(Source.FAttributes);
        } // Assign

    } // TElBuiltInCryptoKeyContainerFileEncapsulatedAttribute
}
