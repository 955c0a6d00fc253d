/*
 * Holds a KMIP key wrapping specification (a wrapping method code, an optional encoding option, up
 * to two key-information objects and an ordered list of attribute names) and moves it to and from
 * a TElKMIPNode tree. The object owns its key-information instances and its string list. Setters
 * store new instances filled by Assign, and Clear, Destroy and the setters release held instances
 * through FreeAndNil. LoadFromNode clears, reads children by tag and then requires a positive
 * wrapping method through IsSet, the same condition SaveToNode checks before writing anything.
 */
using System;
using SBKMIPConstants;
using SBKMIPEncodingCommon;
using SBBufferUtils;
using SBKMIPCommon;
using SBUtils;
using SBStringList;
using SBBaseClasses;

namespace SBKMIPCommon
{
    public class TELKMPKeyWrappingSpecification : TSBDisposableBase
    {
        /// <summary>
        /// Attribute names kept in insertion order. SaveToNode writes one Attribute Name child per
        /// entry in that order.
        /// </summary>
        protected internal TElStringList FAttributeNames;
        /// <summary>
        /// 0 means unset, which makes IsSet false and blocks SaveToNode. Accepted codes run from 1
        /// to 5.
        /// </summary>
        protected internal int FWrappingMethod;
        /// <summary>
        /// Owned instances that may be null. Setters build their own instance filled by Assign
        /// rather than storing the caller's object, so the caller keeps ownership of what it
        /// passed.
        /// </summary>
        protected internal TElKMIPKeyInformation FEncryptionKeyInformation;
        protected internal TElKMIPKeyInformation FMACSignatureKeyInformation;
        /// <summary>
        /// 0 means absent and is then omitted on save. Otherwise the value is 1 or 2.
        /// </summary>
        protected internal int FEncodingOption;

        /// <summary>
        /// Bounds 1 to 5. Other values throw and keep the previous method.
        /// </summary>
        protected internal void SetWrappingMethod(int Value)
        {
            if ((Value >= 1) && (Value <= 5))
            {
                FWrappingMethod = Value;
            }
            else
            {
                throw new EElKMIPError("Unknown Wrapping Method");
            }
        }

        /// <summary>
        /// Releases the held instance first, then, for a non-null argument, creates a new instance
        /// and copies the argument into it. A null argument only releases the old one.
        /// </summary>
        protected internal void SetEncryptionKeyInformation(TElKMIPKeyInformation Value)
        {
            if (FEncryptionKeyInformation != null)
            {
                object TempObj = FEncryptionKeyInformation;
                SBUtils.__Global.FreeAndNil(ref TempObj);
                FEncryptionKeyInformation = (TElKMIPKeyInformation)TempObj;
            }
            if (Value != null)
            {
                FEncryptionKeyInformation = new TElKMIPKeyInformation("");
                FEncryptionKeyInformation.Assign(Value);
            }
        }

        protected internal void SetMACSignatureKeyInformation(TElKMIPKeyInformation Value)
        {
            if (FMACSignatureKeyInformation != null)
            {
                object TempObj = FMACSignatureKeyInformation;
                SBUtils.__Global.FreeAndNil(ref TempObj);
                FMACSignatureKeyInformation = (TElKMIPKeyInformation)TempObj;
            }
            if (Value != null)
            {
                FMACSignatureKeyInformation = new TElKMIPKeyInformation("");
                FMACSignatureKeyInformation.Assign(Value);
            }
        }

        /// <summary>
        /// Only 1 and 2 are accepted. Anything else throws before the field changes.
        /// </summary>
        protected internal void SetEncodingOption(int Value)
        {
            int tempValue = Value;

            if ((tempValue >= 1) && (tempValue <= 2))
            {
                FEncodingOption = Value;
            }
            else
            {
                throw new EElKMIPError("Unknown Encoding Option");
            }
        }

        /// <summary>
        /// An Index at or beyond Count raises EElKMIPError with a list-bounds message. Smaller
        /// values go to the list's own indexer.
        /// </summary>
        protected internal string GetAttributeNames(int Index)
        {
            string result = null;

            if (Index < FAttributeNames.Count)
            {
                result = FAttributeNames[Index];
            }
            else
            {
                throw new EElKMIPError("List index out of bounds");
            }
            return result;
        }

        protected internal int GetAttributeNamesCount()
        {
            int result = FAttributeNames.Count;
            return result;
        }

        /// <summary>
        /// The list must exist before Clear runs, because Clear calls ClearAttributeNames on it.
        /// Both key-information fields start null, so Clear has nothing to release.
        /// </summary>
        public TELKMPKeyWrappingSpecification() : base()
        {
            FAttributeNames = new TElStringList();
            FEncryptionKeyInformation = null;
            FMACSignatureKeyInformation = null;
            Clear();
        }

        /// <summary>
        /// Creates new Key Wrapping Specification
        /// </summary>
        /// <param name="WrappingMethod">Key wrapping method used for wrapping the key material</param>
        public TELKMPKeyWrappingSpecification(int WrappingMethod) : this()
        {
            // Runs after the default constructor has cleared everything. A code outside 1 to 5
            // throws from the constructor itself.
            SetWrappingMethod(WrappingMethod);
        }

        /// <summary>
        /// Releases both key-information objects if present and then the attribute list before
        /// handing over to the base class.
        /// </summary>
        public override void Destroy()
        {
            object TempObj;

            if (FEncryptionKeyInformation != null)
            {
                TempObj = FEncryptionKeyInformation;
                SBUtils.__Global.FreeAndNil(ref TempObj);
                FEncryptionKeyInformation = (TElKMIPKeyInformation)TempObj;
            }
            if (FMACSignatureKeyInformation != null)
            {
                TempObj = FMACSignatureKeyInformation;
                SBUtils.__Global.FreeAndNil(ref TempObj);
                FMACSignatureKeyInformation = (TElKMIPKeyInformation)TempObj;
            }
            TempObj = FAttributeNames;
            SBUtils.__Global.FreeAndNil(ref TempObj);
            FAttributeNames = (TElStringList)TempObj;
            base.Destroy();
        }

        /// <summary>
        /// Clears this Key Wrapping Specification
        /// </summary>
        public void Clear()
        {
            // Resetting both codes to 0 makes IsSet false until a wrapping method is set again.
            FWrappingMethod = 0;
            FEncodingOption = 0;
            object TempObj;
            if (FEncryptionKeyInformation != null)
            {
                TempObj = FEncryptionKeyInformation;
                SBUtils.__Global.FreeAndNil(ref TempObj);
                FEncryptionKeyInformation = (TElKMIPKeyInformation)TempObj;
            }
            if (FMACSignatureKeyInformation != null)
            {
                TempObj = FMACSignatureKeyInformation;
                SBUtils.__Global.FreeAndNil(ref TempObj);
                FMACSignatureKeyInformation = (TElKMIPKeyInformation)TempObj;
            }
            ClearAttributeNames();
        }

        /// <summary>
        /// Returns whether this Key Wrapping Specification is valid
        /// </summary>
        public bool IsSet()
        {
            // Only the wrapping method is required. Key information, attribute names and encoding
            // option are all optional.
            bool result = FWrappingMethod > 0;
            return result;
        }

        /// <summary>
        /// Saves this Key Wrapping Specification to supplied KMIP Node
        /// </summary>
        /// <param name="ANode">KMIP Node to save this value to</param>
        public void SaveToNode(TElKMIPNode ANode)
        {
            if (!IsSet())
            {
                throw new EElKMIPError("Invalid Key Wrapping Specification");
            }

            ANode.TagName = SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_KEY_WRAPPING_SPECIFICATION;
            ANode.TagType = 1;
            // Wrapping Method is always the first child, built with type 5, the same type Encoding
            // Option uses.
            ANode.AddChildNode(new TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_WRAPPING_METHOD, 5, FWrappingMethod));
            // AddChildNode() with no argument returns the index of a new empty child, which the
            // key information then fills, with the type argument separating the encryption role
            // from the MAC/signature role. Null or unset information is skipped.
            if (FEncryptionKeyInformation != null && FEncryptionKeyInformation.IsSet())
            {
                FEncryptionKeyInformation.SaveToNode(ANode[ANode.AddChildNode()],
                    SBKMIPConstants.TSBKMIPKeyInformationType.kitEncryption);
            }

            if (FMACSignatureKeyInformation != null && FMACSignatureKeyInformation.IsSet())
            {
                FMACSignatureKeyInformation.SaveToNode(ANode[ANode.AddChildNode()],
                    SBKMIPConstants.TSBKMIPKeyInformationType.kitMACSignature);
            }

            int i;
            int stop_4 = FAttributeNames.Count - 1;

            // Writes one Attribute Name child, built with type 7, per list entry in list order. An
            // empty list adds nothing.
            for (i = 0; i <= stop_4; i++)
            {
                ANode.AddChildNode(new TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_ATTRIBUTE_NAME, 7, FAttributeNames[i]));
            }
            if (FEncodingOption > 0)
            {
                ANode.AddChildNode(new TElKMIPNode(SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_ENCODING_OPTION, 5, FEncodingOption));
            }
        }

        /// <summary>
        /// Loads Key Wrapping Specification from the supplied KMIP Node
        /// </summary>
        /// <param name="ANode">KMIP Node to read the value from</param>
        public void LoadFromNode(TElKMIPNode ANode)
        {
            // Only a Key Wrapping Specification tag is accepted. Anything else throws before the
            // current contents are cleared.
            if (SBBufferUtils.__Global.CompareContent(ANode.TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_KEY_WRAPPING_SPECIFICATION))
            {
                Clear();
                int i, tempValue_1, tempValue_3;
                int stop_5 = ANode.ChildNodesCount - 1;

                // Unknown tags are skipped. Repeated Attribute Name children all append in order,
                // while other repeated tags replace the earlier value.
                for (i = 0; i <= stop_5; i++)
                {
                    if (SBBufferUtils.__Global.CompareContent(ANode[i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_WRAPPING_METHOD))
                    {
                        tempValue_1 = ANode[i].ValueAsInteger;
                        int tempValue_0 = tempValue_1;

                        // The range is checked here and again in SetWrappingMethod. A code of 6
                        // throws mid-loop with fields read so far already set.
                        if ((tempValue_0 >= 1) && (tempValue_0 <= 5))
                        {
                            SetWrappingMethod(tempValue_1);
                        }
                        else
                        {
                            throw new EElKMIPError("Unknown Wrapping Method");
                        }
                    }
                    if (SBBufferUtils.__Global.CompareContent(ANode[i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_ENCRYPTION_KEY_INFORMATION))
                    {
                        // A new instance is created for each matching child and filled from that
                        // child's subtree.
                        FEncryptionKeyInformation = new TElKMIPKeyInformation("");
                        FEncryptionKeyInformation.LoadFromNode(ANode[i]);
                    }
                    if (SBBufferUtils.__Global.CompareContent(ANode[i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_MACSIGNATURE_KEY_INFORMATION))
                    {
                        FMACSignatureKeyInformation = new TElKMIPKeyInformation("");
                        FMACSignatureKeyInformation.LoadFromNode(ANode[i]);
                    }
                    if (SBBufferUtils.__Global.CompareContent(ANode[i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_ATTRIBUTE_NAME))
                    {
                        AddAttributeName(ANode[i].ValueAsString);
                    }
                    if (SBBufferUtils.__Global.CompareContent(ANode[i].TagName, SBKMIPEncodingCommon.__Global.SB_KMIP_TAG_ENCODING_OPTION))
                    {
                        tempValue_3 = ANode[i].ValueAsInteger;
                        int tempValue_2 = tempValue_3;

                        if ((tempValue_2 >= 1) && (tempValue_2 <= 2))
                        {
                            SetEncodingOption(tempValue_3);
                        }
                        else
                        {
                            throw new EElKMIPError("Unknown Encoding Option");
                        }
                    }
                }
                // A node without a Wrapping Method child ends here with an exception, even though
                // other fields have already been loaded.
                if (!IsSet())
                {
                    throw new EElKMIPError("Invalid Key Wrapping Specification");
                }
            }
            else
            {
                throw new EElKMIPError("Wrong Tag Name");
            }
        }

        /// <summary>
        /// Assigns value from one Key Wrapping Specification into another
        /// </summary>
        /// <param name="Source">Source Key Wrapping Specification</param>
        public void Assign(TELKMPKeyWrappingSpecification Source)
        {
            // Clear releases held key information and empties the list before the copy, so nothing
            // from the previous state remains. The two codes are copied without range checks.
            Clear();
            FWrappingMethod = Source.WrappingMethod;
            FEncodingOption = Source.EncodingOption;
            FAttributeNames.Assign(Source.FAttributeNames);
            // Goes through the setters, so this object gets its own key-information instances, or
            // none when the source's are null.
            SetEncryptionKeyInformation(Source.EncryptionKeyInformation);
            SetMACSignatureKeyInformation(Source.MACSignatureKeyInformation);
        }

        /// <summary>
        /// Removes Attribute by its index in local list.
        /// </summary>
        /// <param name="Index">Index of attribute to remove.</param>
        public void RemoveAttributeName(int Index)
        {
            FAttributeNames.RemoveAt(Index);
        }

        /// <summary>
        /// Adds the Attribute to list of Attribute names to retrieve
        /// </summary>
        /// <param name="AttributeName">Attribute name to retrieve</param>
        public int AddAttributeName(string AttributeName)
        {
            // Returns the index reported by the list's Add, for use with the AttributeNames
            // indexer.
            int result = FAttributeNames.Add(AttributeName);
            return result;
        }

        /// <summary>
        /// Clears list of attributes to be retrieved
        /// </summary>
        public void ClearAttributeNames()
        {
            FAttributeNames.Clear();
        }

        /// <summary>
        /// Selects the key wrapping method to be used
        /// </summary>
        public int WrappingMethod
        {
            get
            {
                return FWrappingMethod;
            }

            set
            {
                SetWrappingMethod(value);
            }
        }

        /// <summary>
        /// Wrapping Key Information to use when encrypting the wrapped key.
        /// </summary>
        public TElKMIPKeyInformation EncryptionKeyInformation
        {
            get
            {
                return FEncryptionKeyInformation;
            }

            // Assigning stores a new instance, so the getter does not return the object that was
            // assigned.
            set
            {
                SetEncryptionKeyInformation(value);
            }
        }

        /// <summary>
        /// Wrapping Key Information to use when MACing/signing the wrapped key.
        /// </summary>
        public TElKMIPKeyInformation MACSignatureKeyInformation
        {
            get
            {
                return FMACSignatureKeyInformation;
            }

            set
            {
                SetMACSignatureKeyInformation(value);
            }
        }

        /// <summary>
        /// Encoding option applied to the wrapped key; accepts the values 1 and 2.
        /// </summary>
        public int EncodingOption
        {
            get
            {
                return FEncodingOption;
            }

            set
            {
                SetEncodingOption(value);
            }
        }

        /// <summary>
        /// The attribute names that will be used to construct the MAC/Signature over the wrapped key or the MAC/Signature over the wrapping key.
        /// </summary>
        [System.Runtime.CompilerServices.IndexerName("AttributeNames")]
        public string this[int Index]
        {
            // Read-only. The names change only through AddAttributeName, RemoveAttributeName,
            // ClearAttributeNames, Assign and LoadFromNode.
            get
            {
                return GetAttributeNames(Index);
            }
        }

        public int AttributeNamesCount
        {
            get
            {
                return GetAttributeNamesCount();
            }
        }
    }
}
