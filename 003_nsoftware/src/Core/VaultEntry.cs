/*
 * Holds one vault entry: a name, two attribute sets (Prop and EncProp) and a byte value. SaveToTag
 * writes the name and both attribute sets as an ASN.1 SEQUENCE of three SEQUENCEs, and LoadFromTag
 * reads that same layout back, rejecting anything else. Value is not part of that layout. The
 * constructor creates both attribute sets before calling Clear, and DisposeManaged releases them.
 */
using SBASN1Tree;
using SBRDN;
using SBStrUtils;
using SBUtils;
using SBBufferUtils;


namespace Core
{
    public partial class VaultEntry : DisposableBase
    {
        protected internal string FName;
        protected internal SBRDN.TElRelativeDistinguishedName FProp;
        protected internal SBRDN.TElRelativeDistinguishedName FEncProp;
        protected internal byte[] FValue;

        /// <summary>
        /// Returns the stored array itself, not a copy, so a caller that edits it changes the
        /// entry.
        /// </summary>
        protected internal byte[] GetValue()
        {
            byte[] result;
            result = FValue;
            return result;
        }

        protected internal void SetValue(byte[] a)
        {
            // Stores a clone of the caller's array, so later edits to the argument leave the entry
            // unchanged.
            FValue = SBBufferUtils.__Global.CloneArray(a);
        }

        /// <summary>
        /// Resets to an empty name, empty value and emptied attribute sets, the same state a new
        /// entry starts in.
        /// </summary>
        public void Clear()
        {
            FName = "";
            FValue = SBUtils.__Global.EmptyArray();
            FProp.Clear();
            FEncProp.Clear();
        }

        public void SaveToTag(SBASN1Tree.TElASN1ConstrainedTag Tag)
        {
            SBASN1Tree.TElASN1ConstrainedTag v0;
            SBASN1Tree.TElASN1SimpleTag v1;
            Tag.Clear();
            // Layout: an outer SEQUENCE (0x30) holding SEQUENCE{UTF8String (0x0C) name}, then
            // SEQUENCE{Prop}, then SEQUENCE{EncProp}. LoadFromTag expects exactly this order.
            Tag.TagId = 0x30;
            v0 = SBASN1Tree.TElASN1CustomTag.op_Implicit(Tag.GetField(Tag.AddField(true)));
            v0.TagId = 0x30;
            v1 = SBASN1Tree.TElASN1CustomTag.op_Implicit(v0.GetField(v0.AddField(false)));
            v1.TagId = 0xC;
            v1.Content = SBStrUtils.__Global.StrToUTF8(FName);
            v0 = SBASN1Tree.TElASN1CustomTag.op_Implicit(Tag.GetField(Tag.AddField(true)));
            v0.TagId = 0x30;
            FProp.SaveToTag(v0);
            v0 = SBASN1Tree.TElASN1CustomTag.op_Implicit(Tag.GetField(Tag.AddField(true)));
            v0.TagId = 0x30;
            FEncProp.SaveToTag(v0);
        }

        public void LoadFromTag(SBASN1Tree.TElASN1ConstrainedTag Tag)
        {
            SBASN1Tree.TElASN1ConstrainedTag v0;
            // All three children must be constructed SEQUENCEs. 51380226 is the same value as
            // VaultErrorCodes.SB_ERROR_VAULT_UNSUPPORTED_FORMAT.
            if ((((Tag.Count != 3) || (!Tag.GetField(0).CheckType(0x30, true))) || (!Tag.GetField(1).CheckType(0x30, true))) || (!Tag.GetField(2).CheckType(0x30, true)))
            {
                ValueUtilities.ThrowWithCode(51380226, "Unsupported document format");
            }

            v0 = SBASN1Tree.TElASN1CustomTag.op_Implicit(Tag.GetField(0));
            // The name wrapper must hold exactly one primitive UTF8String, which is decoded from
            // UTF-8 below.
            if ((v0.Count != 1) || (!v0.GetField(0).CheckType(0xC, false)))
            {
                ValueUtilities.ThrowWithCode(51380226, "Unsupported document format");
            }

            FName = SBStrUtils.__Global.UTF8ToStr(SBASN1Tree.TElASN1CustomTag.op_Implicit(v0.GetField(0)).Content);
            v0 = SBASN1Tree.TElASN1CustomTag.op_Implicit(Tag.GetField(1));
            FProp.LoadFromTag(v0, false);
            v0 = SBASN1Tree.TElASN1CustomTag.op_Implicit(Tag.GetField(2));
            FEncProp.LoadFromTag(v0, false);
        }

        public VaultEntry()
            : base()
        {
            VaultEntry v0 = this;
            // Both attribute sets must exist before Clear runs, because Clear calls Clear on each
            // of them.
            FProp = new SBRDN.TElRelativeDistinguishedName();
            FEncProp = new SBRDN.TElRelativeDistinguishedName();
            v0.Clear();
        }

        public override void DisposeManaged()
        {
            object v0;
            v0 = FProp;
            // Each set goes through DisposeAndNull by way of an object variable, and the result is
            // written back to the field before base disposal runs.
            ValueUtilities.DisposeAndNull(ref v0);
            FProp = (SBRDN.TElRelativeDistinguishedName)v0;
            v0 = FEncProp;
            ValueUtilities.DisposeAndNull(ref v0);
            FEncProp = (SBRDN.TElRelativeDistinguishedName)v0;
            base.DisposeManaged();
        }

        public string Name
        {
            get
            {
                return FName;
            }

            set
            {
                FName = value;
            }
        }

        public SBRDN.TElRelativeDistinguishedName Prop
        {
            get
            {
                return FProp;
            }
        }

        public SBRDN.TElRelativeDistinguishedName EncProp
        {
            get
            {
                return FEncProp;
            }
        }

        public byte[] Value
        {
            get
            {
                VaultEntry v0 = this;
                return v0.GetValue();
            }

            set
            {
                VaultEntry v0 = this;
                v0.SetValue(value);
            }
        }
    }
}
