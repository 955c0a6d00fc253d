/*
 * Holds a KMIP cryptographic-parameters structure as integer codes, lengths and two flagged
 * values, and converts it to and from a TElKMIPNode tree. Each enumerated code passes through a
 * range-checked setter, which both the public properties and LoadFromNode use, so the same bounds
 * apply whether a value comes from code or from a parsed node. SaveToNode writes one child node
 * for each field that is positive or, for RandomIV and InitialCounterValue, flagged as set.
 * LoadFromNode calls Clear first and then fills fields from whichever matching children it finds,
 * so missing children read back as 0 or unflagged. The constructor also starts from Clear, so a
 * new object saves as an empty structure.
 */
using System;
using SBUtils;
using SBKMIPEncodingCommon;
using SBKMIPConstants;
using SBBufferUtils;
using SBBaseClasses;

namespace SBKMIPAttributes
{
    /// <summary>
    /// Every integer field uses 0 to mean absent. Presence of the two values for which 0 or false
    /// is meaningful is tracked in separate flags instead.
    /// </summary>
    public class TElKMIPCryptographicParameters : TSBDisposableBase
    {
        /// <summary>
        /// Enumerated codes. 0 means not set and is never written. Each setter accepts only its own
        /// range starting at 1, so 0 can only come from Clear.
        /// </summary>
        protected internal int FBlockCipherMode;
        protected internal int FPaddingMethod;
        protected internal int FHashAlgorithm;
        protected internal int FKeyRoleType;
        protected internal int FDigitalSignatureAlgorithm;
        protected internal int FCryptographicAlgorithm;
        /// <summary>
        /// An explicit false is a real value here, so it cannot also mean absent. SaveToNode
        /// therefore writes this only when FIsSetRandomIV is true.
        /// </summary>
        protected internal bool FRandomIV;
        /// <summary>
        /// The length fields have no range check. Values of 0 or below are stored but skipped by
        /// SaveToNode, so they never reach a saved node.
        /// </summary>
        protected internal int FIVLength;
        protected internal int FTagLength;
        protected internal int FFixedFieldLength;
        protected internal int FInvocationFieldLength;
        protected internal int FCounterLength;
        /// <summary>
        /// A starting counter of 0 is a valid value, so presence is tracked by
        /// FIsSetInitialCounterValue rather than by the value itself.
        /// </summary>
        protected internal int FInitialCounterValue;
        /// <summary>
        /// These flags are raised only by SetRandomIV and SetInitialCounterValue, lowered by Clear,
        /// and copied by Assign.
        /// </summary>
        protected internal bool FIsSetRandomIV;
        protected internal bool FIsSetInitialCounterValue;

        /// <summary>
        /// Accepts codes 1 through 17 and throws EElKMIPError otherwise, leaving the previous code
        /// untouched. For example, 18 throws and 0 throws, so Clear is the only way back to absent.
        /// </summary>
        protected internal void SetBlockCipherMode(int Value)
        {
            int tempValue = Value;

            if ((tempValue >= 1) && (tempValue <= 17))
            {
                FBlockCipherMode = Value;
            }
            else
            {
                throw new EElKMIPError("Unknown Block Cipher Mode");
            }
        }

        /// <summary>
        /// Bounds 1 to 10. Any other value throws and keeps the old padding code.
        /// </summary>
        protected internal void SetPaddingMethod(int Value)
        {
            int tempValue = Value;

            if ((tempValue >= 1) && (tempValue <= 10))
            {
                FPaddingMethod = Value;
            }
            else
            {
                throw new EElKMIPError("Unknown Padding Method");
            }
        }

        /// <summary>
        /// Bounds 1 to 13, with the same throw-and-keep behaviour as the other enumerated setters.
        /// </summary>
        protected internal void SetHashAlgorithm(int Value)
        {
            int tempValue = Value;

            if ((tempValue >= 1) && (tempValue <= 13))
            {
                FHashAlgorithm = Value;
            }
            else
            {
                throw new EElKMIPError("Unknown Hash Algorithm");
            }
        }

        /// <summary>
        /// Bounds 1 to 21. Out-of-range values throw before the field changes.
        /// </summary>
        protected internal void SetKeyRoleType(int Value)
        {
            int tempValue = Value;

            if ((tempValue >= 1) && (tempValue <= 21))
            {
                FKeyRoleType = Value;
            }
            else
            {
                throw new EElKMIPError("Unknown Key Role Type");
            }
        }

        /// <summary>
        /// Bounds 1 to 16. Out-of-range values throw before the field changes.
        /// </summary>
        protected internal void SetDigitalSignatureAlgorithm(int Value)
        {
            int tempValue = Value;

            if ((tempValue >= 1) && (tempValue <= 16))
            {
                FDigitalSignatureAlgorithm = Value;
            }
            else
            {
                throw new EElKMIPError("Unknown Digital Signature Algorithm");
            }
        }

        /// <summary>
        /// Bounds 1 to 27, the widest of the enumerated ranges. Out-of-range values throw before
        /// the field changes.
        /// </summary>
        protected internal void SetCryptographicAlgorithm(int Value)
        {
            int tempValue = Value;

            if ((tempValue >= 1) && (tempValue <= 27))
            {
                FCryptographicAlgorithm = Value;
            }
            else
            {
                throw new EElKMIPError("Unknown Cryptographic Algorithm");
            }
        }

        /// <summary>
        /// Raises the flag together with the value, so even RandomIV = false makes SaveToNode emit
        /// a Random IV child.
        /// </summary>
        protected internal void SetRandomIV(bool Value)
        {
            FIsSetRandomIV = true;
            FRandomIV = Value;
        }

        /// <summary>
        /// Stores any int. Only positive values are saved, so -8 is kept here but silently left out
        /// of the node.
        /// </summary>
        protected internal void SetIVLength(int Value)
        {
            FIVLength = Value;
        }

        /// <summary>
        /// Unchecked like the other lengths. A tag length of 16 is written as 16, while 0 is
        /// omitted on save.
        /// </summary>
        protected internal void SetTagLength(int Value)
        {
            FTagLength = Value;
        }

        protected internal void SetFixedFieldLength(int Value)
        {
            FFixedFieldLength = Value;
        }

        protected internal void SetInvocationFieldLength(int Value)
        {
            FInvocationFieldLength = Value;
        }

        protected internal void SetCounterLength(int Value)
        {
            FCounterLength = Value;
        }

        /// <summary>
        /// Raising the flag means a counter value of 0 is still written by SaveToNode, unlike the
        /// length fields.
        /// </summary>
        protected internal void SetInitialCounterValue(int Value)
        {
            FIsSetInitialCounterValue = true;
            FInitialCounterValue = Value;
        }

        /// <summary>
        /// Starts from the cleared state, so every code reads as 0 and neither flagged value will
        /// be saved.
        /// </summary>
        public TElKMIPCryptographicParameters() : base()
        {
            Clear();
        }
        /// <summary>
        /// Resets every code and length to 0 and lowers both presence flags. FRandomIV and
        /// FInitialCounterValue keep their contents, so their getters still return the old values,
        /// but SaveToNode no longer writes them because the flags are down.
        /// </summary>
        public void Clear()
        {
            FHashAlgorithm = 0;
            FCryptographicAlgorithm = 0;
            FBlockCipherMode = 0;
            FPaddingMethod = 0;
            FKeyRoleType = 0;
            FDigitalSignatureAlgorithm = 0;
            FIVLength = 0;
            FTagLength = 0;
            FFixedFieldLength = 0;
            FInvocationFieldLength = 0;
            FCounterLength = 0;
            FIsSetRandomIV = false;
            FIsSetInitialCounterValue = false;
        }

        /// <summary>
        /// Checks whether this Cryptographic Parameter Structure is valid.
        /// </summary>
        /// <returns>Always True.</returns>
        public bool IsSet()
        {
            bool result = true;
            return result;
        }

        /// <summary>
        /// Saves Cryptographic Parameter Structure to supplied KMIP Node.
        /// </summary>
        /// <param name="ANode">Node to save to</param>
        /// <param name="AsAttributeValue">Write tag as attribute value tag</param>
        public void SaveToNode(TElKMIPNode ANode, bool AsAttributeValue = false)
        {
            if (!IsSet())
            {
                throw new EElKMIPError("Invalid Cryptographic Parameters");
            }
            // The same structure is written either under the Attribute Value tag, for use as an
            // attribute's value, or under its own Cryptographic Parameters tag. LoadFromNode must
            // be given the matching AsAttributeValue flag to read it back.
            if (AsAttributeValue)
            {
                ANode.TagName = SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_ATTRIBUTE_VALUE;
            }
            else
            {
                ANode.TagName = SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_CRYPTOGRAPHIC_PARAMETERS;
            }
            // The container gets TagType 1. The children below are built with type 5 for
            // enumerated codes and type 2 for lengths and the counter value, and LoadFromNode
            // reads both kinds through ValueAsInteger.
            ANode.TagType = 1;
            // Children are appended in a fixed order and only for positive codes, so a field left
            // at 0 by Clear produces no child at all.
            if (FBlockCipherMode > 0)
            {
                ANode.AddChildNode(new TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_BLOCK_CIPHER_MODE, 5, FBlockCipherMode));
            }
            if (FPaddingMethod > 0)
            {
                ANode.AddChildNode(new TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_PADDING_METHOD, 5, FPaddingMethod));
            }
            if (FHashAlgorithm > 0)
            {
                ANode.AddChildNode(new TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_HASH_ALGORITHM, 5, FHashAlgorithm));
            }
            if (FKeyRoleType > 0)
            {
                ANode.AddChildNode(new TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_KEY_ROLE_TYPE, 5, FKeyRoleType));
            }
            if (FDigitalSignatureAlgorithm > 0)
            {
                ANode.AddChildNode(new TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_DIGITAL_SIGNATURE_ALGORITHM, 5, FDigitalSignatureAlgorithm));
            }
            if (FCryptographicAlgorithm > 0)
            {
                ANode.AddChildNode(new TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_CRYPTOGRAPHIC_ALGORITHM, 5, FCryptographicAlgorithm));
            }
            // Tests the flag rather than the value, so an explicitly set false is written while an
            // unset one is not.
            if (FIsSetRandomIV)
            {
                ANode.AddChildNode(new TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_RANDOM_IV, FRandomIV));
            }
            // Length fields are written only when positive. IVLength 96 adds an IV Length child
            // holding 96, while IVLength 0 adds nothing.
            if (FIVLength > 0)
            {
                ANode.AddChildNode(new TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_IV_LENGTH, 2, FIVLength));
            }
            if (FTagLength > 0)
            {
                ANode.AddChildNode(new TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_TAG_LENGTH, 2, FTagLength));
            }
            if (FFixedFieldLength > 0)
            {
                ANode.AddChildNode(new TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_FIXED_FIELD_LENGTH, 2, FFixedFieldLength));
            }
            if (FInvocationFieldLength > 0)
            {
                ANode.AddChildNode(new TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_INVOCATION_FIELD_LENGTH, 2, FInvocationFieldLength));
            }
            if (FCounterLength > 0)
            {
                ANode.AddChildNode(new TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_COUNTER_LENGTH, 2, FCounterLength));
            }
            // Written whenever flagged, including a counter value of 0, which a positive-only test
            // like the ones above would drop.
            if (FIsSetInitialCounterValue)
            {
                ANode.AddChildNode(new TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_INITIAL_COUNTER_VALUE, 2, FInitialCounterValue));
            }
        }
        /// <summary>
        /// Loads Cryptographic Parameter Structure from supplied KMIP node.
        /// </summary>
        /// <param name="ANode">Node to load from</param>
        /// <param name="AsAttributeValue">Expects tag to be an attribute value tag</param>
        public void LoadFromNode(TElKMIPNode ANode, bool AsAttributeValue = false)
        {
            // The expected tag depends on AsAttributeValue. A node saved with the other setting
            // fails here with "Wrong Tag Name" before any field changes.
            if ((AsAttributeValue && SBBufferUtils.__Global.CompareContent(ANode.TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_ATTRIBUTE_VALUE)) ||
                (!AsAttributeValue && SBBufferUtils.__Global.CompareContent(ANode.TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_CRYPTOGRAPHIC_PARAMETERS)))
            {
                // Clearing first means any field whose child is missing ends as 0 or unflagged
                // instead of keeping a value from earlier use.
                Clear();
                int i, tempValue_1, tempValue_3, tempValue_5, tempValue_7, tempValue_9, tempValue_11;
                int stop_8 = ANode.ChildNodesCount - 1;

                // Each child is tested against every known tag. Unrecognised tags are ignored, and
                // a repeated tag overwrites the earlier value, so the last occurrence wins.
                for (i = 0; i <= stop_8; i++)
                {
                    if (SBBufferUtils.__Global.CompareContent(ANode[i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_BLOCK_CIPHER_MODE))
                    {
                        tempValue_1 = ANode[i].ValueAsInteger;
                        int tempValue_0 = tempValue_1;

                        // The range is checked here and again inside the setter. An out-of-range
                        // code such as 0 or 18 throws mid-loop, leaving fields read so far set and
                        // the remaining ones cleared.
                        if ((tempValue_0 >= 1) && (tempValue_0 <= 17))
                        {
                            SetBlockCipherMode(tempValue_1);
                        }
                        else
                        {
                            throw new EElKMIPError("Unknown Block Cipher Mode");
                        }
                    }
                    if (SBBufferUtils.__Global.CompareContent(ANode[i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_PADDING_METHOD))
                    {
                        tempValue_3 = ANode[i].ValueAsInteger;
                        int tempValue_2 = tempValue_3;

                        if ((tempValue_2 >= 1) && (tempValue_2 <= 10))
                        {
                            SetPaddingMethod(tempValue_3);
                        }
                        else
                        {
                            throw new EElKMIPError("Unknown Padding Method");
                        }
                    }
                    if (SBBufferUtils.__Global.CompareContent(ANode[i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_HASH_ALGORITHM))
                    {
                        tempValue_5 = ANode[i].ValueAsInteger;
                        int tempValue_4 = tempValue_5;

                        if ((tempValue_4 >= 1) && (tempValue_4 <= 13))
                        {
                            SetHashAlgorithm(tempValue_5);
                        }
                        else
                        {
                            throw new EElKMIPError("Unknown Hash Algorithm");
                        }
                    }
                    if (SBBufferUtils.__Global.CompareContent(ANode[i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_KEY_ROLE_TYPE))
                    {
                        tempValue_7 = ANode[i].ValueAsInteger;
                        int tempValue_6 = tempValue_7;

                        if ((tempValue_6 >= 1) && (tempValue_6 <= 21))
                        {
                            SetKeyRoleType(tempValue_7);
                        }
                        else
                        {
                            throw new EElKMIPError("Unknown Key Role Type");
                        }
                    }
                    if (SBBufferUtils.__Global.CompareContent(ANode[i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_DIGITAL_SIGNATURE_ALGORITHM))
                    {
                        tempValue_9 = ANode[i].ValueAsInteger;
                        int tempValue_8 = tempValue_9;

                        if ((tempValue_8 >= 1) && (tempValue_8 <= 16))
                        {
                            SetDigitalSignatureAlgorithm(tempValue_9);
                        }
                        else
                        {
                            throw new EElKMIPError("Unknown Digital Signature Algorithm");
                        }
                    }
                    if (SBBufferUtils.__Global.CompareContent(ANode[i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_CRYPTOGRAPHIC_ALGORITHM))
                    {
                        tempValue_11 = ANode[i].ValueAsInteger;
                        int tempValue_10 = tempValue_11;

                        if ((tempValue_10 >= 1) && (tempValue_10 <= 27))
                        {
                            SetCryptographicAlgorithm(tempValue_11);
                        }
                        else
                        {
                            throw new EElKMIPError("Unknown Cryptographic Algorithm");
                        }
                    }
                    // Going through SetRandomIV raises the presence flag, so a loaded Random IV of
                    // false is written again on the next save.
                    if (SBBufferUtils.__Global.CompareContent(ANode[i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_RANDOM_IV))
                    {
                        SetRandomIV(ANode[i].ValueAsBoolean);
                    }
                    // Lengths are taken as read, without bounds. A negative value loads but is
                    // dropped by a later SaveToNode.
                    if (SBBufferUtils.__Global.CompareContent(ANode[i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_IV_LENGTH))
                    {
                        SetIVLength(ANode[i].ValueAsInteger);
                    }
                    if (SBBufferUtils.__Global.CompareContent(ANode[i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_TAG_LENGTH))
                    {
                        SetTagLength(ANode[i].ValueAsInteger);
                    }
                    if (SBBufferUtils.__Global.CompareContent(ANode[i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_FIXED_FIELD_LENGTH))
                    {
                        SetFixedFieldLength(ANode[i].ValueAsInteger);
                    }
                    if (SBBufferUtils.__Global.CompareContent(ANode[i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_INVOCATION_FIELD_LENGTH))
                    {
                        SetInvocationFieldLength(ANode[i].ValueAsInteger);
                    }
                    if (SBBufferUtils.__Global.CompareContent(ANode[i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_COUNTER_LENGTH))
                    {
                        SetCounterLength(ANode[i].ValueAsInteger);
                    }
                    // Sets the flag as well, so a loaded counter value survives a later save even
                    // when it is 0.
                    if (SBBufferUtils.__Global.CompareContent(ANode[i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_INITIAL_COUNTER_VALUE))
                    {
                        SetInitialCounterValue(ANode[i].ValueAsInteger);
                    }
                }
                if (!IsSet())
                {
                    throw new EElKMIPError("Invalid Cryptographic Parameters");
                }
            }
            else
            {
                throw new EElKMIPError("Wrong Tag Name");
            }
        }

        /// <summary>
        /// Assigns Cryptographic Parameter Structure object into another.
        /// </summary>
        /// <param name="Source">Cryptographic Parameter Structure object to assign from</param>
        public void Assign(TElKMIPCryptographicParameters Source)
        {
            // Copies raw fields through the source's getters without range checks, including both
            // presence flags, so the copy saves the same children as the source. It does not call
            // Clear, but every field and flag is overwritten.
            FBlockCipherMode = Source.BlockCipherMode;
            FPaddingMethod = Source.PaddingMethod;
            FHashAlgorithm = Source.HashAlgorithm;
            FKeyRoleType = Source.KeyRoleType;
            FDigitalSignatureAlgorithm = Source.DigitalSignatureAlgorithm;
            FCryptographicAlgorithm = Source.CryptographicAlgorithm;
            FRandomIV = Source.RandomIV;
            FIVLength = Source.IVLength;
            FTagLength = Source.TagLength;
            FFixedFieldLength = Source.FixedFieldLength;
            FInvocationFieldLength = Source.InvocationFieldLength;
            FCounterLength = Source.CounterLength;
            FInitialCounterValue = Source.InitialCounterValue;
            FIsSetRandomIV = Source.IsSetRandomIV;
            FIsSetInitialCounterValue = Source.IsSetInitialCounterValue;
        }

        /// <summary>
        /// Block cipher mode to be used
        /// </summary>
        public int BlockCipherMode
        {
            get
            {
                return FBlockCipherMode;
            }

            set
            {
                // Property writes use the same 1-to-17 check as loading, so a bad code throws here
                // too.
                SetBlockCipherMode(value);
            }
        }

        /// <summary>
        /// Padding method used
        /// </summary>
        public int PaddingMethod
        {
            get
            {
                return FPaddingMethod;
            }

            set
            {
                SetPaddingMethod(value);
            }
        }
        /// <summary>
        /// Hash algorithm used
        /// </summary>
        public int HashAlgorithm
        {
            get
            {
                return FHashAlgorithm;
            }

            set
            {
                SetHashAlgorithm(value);
            }
        }
        /// <summary>
        /// Key role type it can be used for
        /// </summary>
        public int KeyRoleType
        {
            get
            {
                return FKeyRoleType;
            }

            set
            {
                SetKeyRoleType(value);
            }
        }
        /// <summary>
        /// Digital signature algorithm used
        /// </summary>
        public int DigitalSignatureAlgorithm
        {
            get
            {
                return FDigitalSignatureAlgorithm;
            }

            set
            {
                SetDigitalSignatureAlgorithm(value);
            }
        }
        /// <summary>
        /// Cryptographic algorithm used to encipher
        /// </summary>
        public int CryptographicAlgorithm
        {
            get
            {
                return FCryptographicAlgorithm;
            }

            set
            {
                SetCryptographicAlgorithm(value);
            }
        }
        /// <summary>
        /// True indicates that the cryptographic unit is to internally generate a random IV for each encryption operation.
        /// </summary>
        public bool RandomIV
        {
            get
            {
                return FRandomIV;
            }

            set
            {
                SetRandomIV(value);
            }
        }
        /// <summary>
        /// The length in bits of the Initialization Vector for encryption operations.
        /// </summary>
        public int IVLength
        {
            get
            {
                return FIVLength;
            }

            set
            {
                SetIVLength(value);
            }
        }
        /// <summary>
        /// The length in bytes of the Authentication Tag for block cipher modes that produce this value (i.e., CCM and GCM).
        /// </summary>
        public int TagLength
        {
            get
            {
                return FTagLength;
            }

            set
            {
                SetTagLength(value);
            }
        }
        /// <summary>
        /// The length of the Fixed Field portion of an IV in bits.
        /// </summary>
        public int FixedFieldLength
        {
            get
            {
                return FFixedFieldLength;
            }

            set
            {
                SetFixedFieldLength(value);
            }
        }
        /// <summary>
        /// The length of the Invocation Field portion of an IV in bits.
        /// </summary>
        public int InvocationFieldLength
        {
            get
            {
                return FInvocationFieldLength;
            }

            set
            {
                SetInvocationFieldLength(value);
            }
        }
        /// <summary>
        /// The length of the Counter portion of an IV in bits.
        /// </summary>
        public int CounterLength
        {
            get
            {
                return FCounterLength;
            }

            set
            {
                SetCounterLength(value);
            }
        }
        /// <summary>
        /// The starting value of the Counter Field portion of an IV.
        /// </summary>
        public int InitialCounterValue
        {
            get
            {
                return FInitialCounterValue;
            }

            set
            {
                SetInitialCounterValue(value);
            }
        }
        /// <summary>
        /// Reports whether RandomIV will be written by SaveToNode, since the RandomIV value alone
        /// cannot tell an explicit false from unset.
        /// </summary>
        public bool IsSetRandomIV
        {
            get
            {
                return FIsSetRandomIV;
            }
        }
        /// <summary>
        /// Reports whether SaveToNode will write InitialCounterValue, which is needed because 0 may
        /// be either unset or a real starting value.
        /// </summary>
        public bool IsSetInitialCounterValue
        {
            get
            {
                return FIsSetInitialCounterValue;
            }
        }
    }
}
