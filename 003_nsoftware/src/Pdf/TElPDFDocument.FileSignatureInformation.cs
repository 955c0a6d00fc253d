/*
 * Collects the signatures already in a loaded PDF and the signature fields that have no value yet,
 * as part of the TElPDFDocument class. The single method first reads revocation data from the DSS.
 * It then takes a usage-rights signature from the catalog's Perms entry. Next it gathers field
 * dictionaries from the AcroForm Fields array and, when enabled, from the Annots arrays of the
 * pages. A gathered field whose FT is Sig becomes a TElPDFSignature in FSignatureEntries when its
 * V refers to a dictionary, or a TElPDFSignatureInfo in FEmptySigFields when V is absent.
 * Signatures are sorted at the end, and the PDF/UA tagging switch is set from whether any were
 * found.
 */
namespace Pdf {
    using System;
    using SBLists;
    using SBUtils;
    using SBPDFCore;
    using SBStrUtils;
    using SBStringList;
    using SBBaseClasses;

    public partial class TElPDFDocument : TSBControlBase
    {
        /// <summary>
        /// Fills FSignatureEntries, FEmptySigFields and FUsedSignatureNames from the parsed file.
        /// It only adds to these lists and sorts FSignatureEntries, so results from an earlier call
        /// are not removed here. It reads the trailer of FPDFFile, FPageInfos and
        /// FExtractSignaturesFromPages. An extraction error leaves the method only when
        /// DefaultExceptionHandler returns true.
        /// </summary>
        protected internal void ExtractFileSignatureInformation()
        {
            int I;
            TElPDFObject Root;
            TElPDFObject Perms;
            TElPDFObject TempObj;
            TElPDFDictionary Dict;
            TElPDFDictionary Field;
            TElPDFObject Field2;
            TElPDFObject SigObj;
            TElPDFObject V;
            String Value;
            // Value2 starts as null because the finally blocks release it even when no page Type
            // or Lock Action was read into it.
            String Value2 = null;
            TElPDFName FT;
            TElPDFArray ffields;
            int FieldsCnt;
            TElPDFSignature Signature;
            TElPDFSignatureInfo info;
            TElPDFDictionary svDict;
            TElPDFDictionary lockDict;
            int flags;
            TElPDFArray arr;
            TElPDFObject ArrObj;
            String str;
            int digestMethod;
            TElPDFDictionary tsDict;
            // pages stays null unless the page walk runs, and it is created and freed inside that
            // block.
            ArrayList pages = null;
            TSignatureSortFunc signatureSortFunc;

            // DSS revocation data is read first and does not depend on whether the catalog below
            // can be resolved.
            this.ExtractRevocationInfoFromDSS(this.FDSSRevocationInfo);

            Root = this.FPDFFile.Trailer.GetItemByName("Root");

            // The trailer Root must be an indirect reference whose object is a dictionary.
            // Otherwise everything up to the final sort is skipped, and only the DSS data and the
            // tagging flag are set.
            if (Root is TElPDFRef && (Root as TElPDFRef).Obj != null && (Root as TElPDFRef).Obj.Obj is TElPDFDictionary)
            {
                // Perms and UR3 are both unwrapped, so either may be given directly or by
                // reference.
                Perms = ((Root as TElPDFRef).Obj.Obj as TElPDFDictionary).GetItemByName("Perms");
                Perms = SBPDFCore.__Global.UnwrapPDFObject(Perms);

                if (Perms is TElPDFDictionary)
                {
                    SigObj = (Perms as TElPDFDictionary).GetItemByName("UR3");
                    SigObj = SBPDFCore.__Global.UnwrapPDFObject(SigObj);

                    if (SigObj is TElPDFDictionary)
                    {
                        // No field dictionary is passed for this signature, because it comes from
                        // Perms rather than from a form field.
                        Signature = new TElPDFSignature(this);
                        try
                        {
                            this.ExtractSignatureInformation(SigObj as TElPDFDictionary, null, Signature);
                            Signature.FCalculated = true;
                            Signature.FObject = SigObj;
                            // The UR3 dictionary carries no field name, so the name is built from
                            // a random number instead of being read from the file.
                            Signature.FSignatureName = String.Concat("UsageRightsSignature-", SBStrUtils.__Global.IntToStr((int) SBRandom.__Global.SBRndGenerate(1000000000)));
                            this.FSignatureEntries.Add(Signature);
                        }
                        catch (Exception E)
                        {
                            // When the handler returns true, the exception propagates out of the
                            // whole method. Otherwise the partly filled signature is freed and not
                            // added, and extraction continues with the form fields.
                            if (SBBaseClasses.__Global.DefaultExceptionHandler(E, this.InternalObjectID))
                                throw;
                            else
                            {
                                Object signatureRef = Signature;
                                SBUtils.__Global.FreeAndNil(ref signatureRef);
                                Signature = (TElPDFSignature)signatureRef;
                            }
                        }
                    }
                }

                // Candidate field dictionaries from the AcroForm and from page annotations both go
                // into this list, so the same dictionary can be reached twice. Signatures are
                // therefore checked with IsSignatureAlreadyPresent before one is built.
                ArrayList fields = new ArrayList();

                try
                {
                    Dict = (Root as TElPDFRef).Obj.Obj as TElPDFDictionary;

                    Root = Dict.GetItemByName("AcroForm");
                    Root = SBPDFCore.__Global.UnwrapPDFObject(Root);

                    if ((Root != null) && (Root is TElPDFDictionary))
                    {
                        Root = (Root as TElPDFDictionary).GetItemByName("Fields");
                        Root = SBPDFCore.__Global.UnwrapPDFObject(Root);

                        if (Root is TElPDFArray)
                        {
                            ffields = Root as TElPDFArray;

                            // For an empty Fields array this is -1 and the loop does not run.
                            // Entries that are not dictionaries after unwrapping are dropped.
                            FieldsCnt = (int) (ffields.Count - 1);

                            for (I = 0; I <= FieldsCnt; I++)
                            {
                                Root = SBPDFCore.__Global.UnwrapPDFObject(ffields[I]);

                                if (Root is TElPDFDictionary)
                                    fields.Add(Root);
                            }
                        }
                    }

                    // Page annotations are scanned too, so signature widgets that are missing from
                    // the AcroForm Fields array can still be collected.
                    if (this.FExtractSignaturesFromPages)
                    {
                        // Here the catalog comes from GetDocumentCatalog rather than from the
                        // trailer Root used above.
                        Dict = this.GetDocumentCatalog();
                        if (Dict != null)
                            Root = Dict.GetItemByName("Pages");
                        else
                            Root = null;
                        Root = SBPDFCore.__Global.UnwrapPDFObject(Root);

                        if (Root is TElPDFDictionary)
                        {
                            pages = new ArrayList();
                            try
                            {
                                // If page infos have already been built, they supply the page
                                // objects directly and the tree walk is skipped.
                                if (this.FPageInfos.Count > 0)
                                {
                                    FieldsCnt = (int) (this.FPageInfos.Count - 1);
                                    for (I = 0; I <= FieldsCnt; I++)
                                        pages.Add(((TElPDFPageInfo) (this.FPageInfos[I])).PageObject);
                                }
                                else
                                {
                                    pages.Add(Root);
                                    I = 0;
                                    try
                                    {
                                        while (I < pages.Count)
                                        {
                                            Field = (TElPDFDictionary) pages[I];
                                            // Because the default is Pages, a dictionary without a
                                            // Type entry is treated as an intermediate node. If it
                                            // has no Kids array, it is simply removed from the
                                            // list.
                                            Value2 = SBPDFCore.__Global.GetNameObjectFromDictionary(Field, "Type", "Pages", false);
                                            if (SBStrUtils.__Global.CompareStr(Value2, "Pages") == 0)
                                            {
                                                ffields = SBPDFCore.__Global.GetArrayObjectFromDictionary(Field, "Kids", false);

                                                ffields = SBPDFCore.__Global.UnwrapPDFObject(ffields) as TElPDFArray;

                                                if (ffields is TElPDFArray)
                                                {
                                                    // Insertion starts at I + 1 and moves forward, so
                                                    // the kids keep their array order. Kids that are not
                                                    // dictionaries are skipped.
                                                    FieldsCnt = I + 1;
                                                    int stop = ((ffields as TElPDFArray).Count - 1);
                                                    for (int i = 0; i <= stop; i++)
                                                    {
                                                        Root = (ffields as TElPDFArray)[i];
                                                        Root = SBPDFCore.__Global.UnwrapPDFObject(Root);
                                                        if (Root is TElPDFDictionary)
                                                        {
                                                            pages.Insert(FieldsCnt, Root);
                                                            FieldsCnt++;
                                                        }
                                                    }
                                                }

                                                pages.RemoveAt(I);
                                            }
                                            else
                                                I++;
                                        }
                                    }
                                    finally
                                    {
                                        // Value2 held the Type names read during the walk and is
                                        // released here even if the walk fails.
                                        SBUtils.__Global.ReleaseString(ref Value2);
                                    }
                                }

                                // Each collected page is checked for an Annots array. Pages
                                // without one contribute nothing.
                                FieldsCnt = (int) (pages.Count - 1);
                                for (I = 0; I <= FieldsCnt; I++)
                                {
                                    Field = (TElPDFDictionary) pages[I];
                                    Root = Field.GetItemByName("Annots");
                                    Root = SBPDFCore.__Global.UnwrapPDFObject(Root);
                                    if (Root is TElPDFArray)
                                    {
                                        ffields = (TElPDFArray) Root;
                                        int last = (int) (ffields.Count - 1);
                                        for (int i = 0; i <= last; i++)
                                        {
                                            Root = ffields[i];
                                            Root = SBPDFCore.__Global.UnwrapPDFObject(Root);
                                            if (Root is TElPDFDictionary)
                                            {
                                                // An annotation that has Kids is kept without
                                                // checking FT. One without Kids is kept only when
                                                // its own FT is Sig, in any letter case.
                                                Field2 = ((Root as TElPDFDictionary)).GetItemByName("Kids");
                                                if (Field2 != null)
                                                    fields.Add(Root);
                                                else
                                                {
                                                    Field2 = (Root as TElPDFDictionary).GetItemByName("FT");
                                                    if ((Field2 is TElPDFName) && (SBStrUtils.__Global.StringToLowerInvariant((Field2 as TElPDFName).Name) == "sig"))
                                                        fields.Add(Root);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                            finally
                            {
                                // The temporary page list is freed whether or not the annotation
                                // scan completes.
                                Object pagesRef = pages;
                                SBUtils.__Global.FreeAndNil(ref pagesRef);
                                pages = (ArrayList)pagesRef;
                            }
                        }
                    }

                    // The combined list goes through ExpandFields before filtering. The loop below
                    // reads the count only afterwards, so it sees whatever ExpandFields leaves in
                    // the list.
                    this.ExpandFields(fields);

                    FieldsCnt = (int) (fields.Count - 1);

                    for (I = 0; I <= FieldsCnt; I++)
                    {
                        Field2 = (fields[I] as TElPDFObject);
                        Field2 = SBPDFCore.__Global.UnwrapPDFObject(Field2);

                        if (Field2 is TElPDFDictionary)
                        {
                            // FT is read without unwrapping, so only a direct Sig name qualifies.
                            // The comparison ignores letter case.
                            FT = (Field2 as TElPDFDictionary).GetItemByName("FT") as TElPDFName;
                            if ((FT is TElPDFName) && (SBStrUtils.__Global.StringToLowerInvariant((FT as TElPDFName).Name) == "sig"))
                            {
                                // The partial name T is decoded as a PDF text string and may be
                                // null when the entry is missing.
                                Value = SBPDFCore.__Global.DecodeTextString(SBPDFCore.__Global.GetStringObjectFromDictionary(Field2 as TElPDFDictionary, new String('T',  1), false));
                                try
                                {
                                    String nameStr = Value;
                                    if (nameStr == null)
                                        nameStr = "";
                                    // Only non-empty names are recorded as used, so an unnamed
                                    // field reserves no name.
                                    if (nameStr.Length > 0)
                                        this.FUsedSignatureNames.Add(Value);
                                    // A V that is an indirect reference to a dictionary yields a
                                    // signature, and a missing V yields an empty-field record. Any
                                    // other V, such as a direct dictionary, matches neither branch
                                    // and the field is passed over.
                                    TempObj = (Field2 as TElPDFDictionary).GetItemByName(new String('V',  1));
                                    if ((TempObj is TElPDFRef && (TempObj as TElPDFRef).Obj != null && (TempObj as TElPDFRef).Obj.Obj is TElPDFDictionary))
                                    {
                                        V = (TempObj as TElPDFRef).Obj.Obj;
                                        // The IsSignatureAlreadyPresent check runs before a
                                        // signature object is built, since the same value can be
                                        // reached from more than one collected entry.
                                        if (!this.IsSignatureAlreadyPresent(V))
                                        {
                                            Signature = new TElPDFSignature(this);
                                            try
                                            {
                                                this.ExtractSignatureInformation(V as TElPDFDictionary, Field2 as TElPDFDictionary, Signature);
                                                Signature.FCalculated = true;
                                                Signature.FObject = V;
                                                Signature.FSignatureName = Value;
                                                // For signatures the full name is built from the
                                                // value dictionary V, while for empty fields below
                                                // it is built from the field dictionary.
                                                Signature.FFullSignatureName = this.BuildFullNameFromSigValue(V as TElPDFDictionary, Value);
                                                Signature.FMappingName = SBPDFCore.__Global.DecodeTextString(SBPDFCore.__Global.GetStringObjectFromDictionary(Field2 as TElPDFDictionary, "TM", false));
                                                Signature.FAlternateName = SBPDFCore.__Global.DecodeTextString(SBPDFCore.__Global.GetStringObjectFromDictionary(Field2 as TElPDFDictionary, "TU", false));
                                                this.FSignatureEntries.Add(Signature);
                                            }
                                            catch (Exception E)
                                            {
                                                // Same handling as for the UR3 signature: rethrow
                                                // when the handler says so, otherwise free this
                                                // signature and go on with the next field.
                                                if (SBBaseClasses.__Global.DefaultExceptionHandler(E, this.InternalObjectID))
                                                    throw;
                                                else
                                                {
                                                    Object signatureRef = Signature;
                                                    SBUtils.__Global.FreeAndNil(ref signatureRef);
                                                    Signature = (TElPDFSignature)signatureRef;
                                                }
                                            }
                                        }
                                    }
                                    else if (TempObj == null)
                                    {
                                        // Records what a future signature in this field must meet:
                                        // field flags, seed-value constraints, lock settings and
                                        // widget placement.
                                        info = new TElPDFSignatureInfo();

                                        info.FFieldName = Value;
                                        info.FFullFieldName = this.BuildFullNameFromSigValue(Field2 as TElPDFDictionary, Value);
                                        info.FMappingName = SBPDFCore.__Global.DecodeTextString(SBPDFCore.__Global.GetStringObjectFromDictionary(Field2 as TElPDFDictionary, "TM", false));
                                        info.FAlternateName = SBPDFCore.__Global.DecodeTextString(SBPDFCore.__Global.GetStringObjectFromDictionary(Field2 as TElPDFDictionary, "TU", false));

                                        info.FAnnotObject = Field2;

                                        // Only bits 0x1, 0x2 and 0x4 of Ff are copied, and every
                                        // other bit is dropped. Example: Ff = 0x1003 gives
                                        // FFieldFlags = 0x3.
                                        info.FFieldFlags = 0;

                                        flags = SBPDFCore.__Global.GetIntObjectFromDictionary(Field2 as TElPDFDictionary, "Ff", 0, false);

                                        if ((flags & 0x2) == 0x2)
                                            info.FFieldFlags = (int) (info.FFieldFlags | 0x2);

                                        if ((flags & 0x1) == 0x1)
                                            info.FFieldFlags = (int) (info.FFieldFlags | 0x1);

                                        if ((flags & 0x4) == 0x4)
                                            info.FFieldFlags = (int) (info.FFieldFlags | 0x4);

                                        // The constraints start at zero and are filled only when
                                        // an SV dictionary exists.
                                        info.FRequiredConstraints = 0;

                                        svDict = SBPDFCore.__Global.GetDictionaryObjectFromDictionary(Field2 as TElPDFDictionary, "SV", false);
                                        if (svDict != null)
                                        {
                                            // SV Ff bits from 0x1 up to 0x100 are copied one by
                                            // one, so higher bits are ignored. Example: Ff = 0x205
                                            // gives 0x5.
                                            flags = SBPDFCore.__Global.GetIntObjectFromDictionary(svDict, "Ff", 0, false);

                                            if ((flags & 0x1) == 0x1)
                                                info.FRequiredConstraints = info.FRequiredConstraints | 0x1;

                                            if ((flags & 0x2) == 0x2)
                                                info.FRequiredConstraints = info.FRequiredConstraints | 0x2;

                                            if ((flags & 0x4) == 0x4)
                                                info.FRequiredConstraints = info.FRequiredConstraints | 0x4;

                                            if ((flags & 0x8) == 0x8)
                                                info.FRequiredConstraints = info.FRequiredConstraints | 0x8;

                                            if ((flags & 0x10) == 0x10)
                                                info.FRequiredConstraints = info.FRequiredConstraints | 0x10;

                                            if ((flags & 0x20) == 0x20)
                                                info.FRequiredConstraints = info.FRequiredConstraints | 0x20;

                                            if ((flags & 0x40) == 0x40)
                                                info.FRequiredConstraints = info.FRequiredConstraints | 0x40;

                                            if ((flags & 0x80) == 0x80)
                                                info.FRequiredConstraints = info.FRequiredConstraints | 0x80;

                                            if ((flags & 0x100) == 0x100)
                                                info.FRequiredConstraints = info.FRequiredConstraints | 0x100;

                                            // A missing Filter yields the empty-string default.
                                            info.FRequiredFilter = SBPDFCore.__Global.GetNameObjectFromDictionary(svDict, "Filter", "", false);

                                            // Subfilter constraints.
                                            arr = SBPDFCore.__Global.GetArrayObjectFromDictionary(svDict, "SubFilter", false);
                                            // Only name entries are kept, and other array entries
                                            // are skipped after unwrapping.
                                            if (arr != null)
                                            {
                                                int subFilterLast = (int) (arr.Count - 1);
                                                for (int c = 0; c <= subFilterLast; c++)
                                                {
                                                    ArrObj = arr[c];
                                                    ArrObj = SBPDFCore.__Global.UnwrapPDFObject(ArrObj);
                                                    if (ArrObj is TElPDFName)
                                                        info.FRequiredSubfilters.Add((ArrObj as TElPDFName).Name);
                                                }
                                            }

                                            // Digest method constraints.
                                            arr = SBPDFCore.__Global.GetArrayObjectFromDictionary(svDict, "DigestMethod", false);
                                            if (arr != null)
                                            {
                                                int digestLast = (int) (arr.Count - 1);
                                                for (int c = 0; c <= digestLast; c++)
                                                {
                                                    ArrObj = arr[c];
                                                    ArrObj = SBPDFCore.__Global.UnwrapPDFObject(ArrObj);
                                                    if (ArrObj is TElPDFName)
                                                    {
                                                        str = (ArrObj as TElPDFName).Name;
                                                        try
                                                        {
                                                            // Each recognised digest name maps to a fixed
                                                            // algorithm constant. Any other name gets 0x7FFF,
                                                            // which the check below leaves out of the list.
                                                            if (str == "SHA1")
                                                                digestMethod = 0x7101;
                                                            else if (str == "SHA256")
                                                                digestMethod = 0x7104;
                                                            else if (str == "SHA384")
                                                                digestMethod = 0x7105;
                                                            else if (str == "SHA512")
                                                                digestMethod = 0x7106;
                                                            else if (str == "RIPEMD160")
                                                                digestMethod = 0x7109;
                                                            else if (str == "SHA3-256")
                                                                digestMethod = 0x7112;
                                                            else if (str == "SHA3-384")
                                                                digestMethod = 0x7110;
                                                            else if (str == "SHA3-512")
                                                                digestMethod = 0x7111;
                                                            else if (str == "SHAKE256")
                                                                digestMethod = 0x711C;
                                                            else
                                                                digestMethod = 0x7FFF;
                                                        }
                                                        finally
                                                        {
                                                            // str is released right after the mapping, since
                                                            // only digestMethod is used afterwards.
                                                            SBUtils.__Global.ReleaseString(ref str);
                                                        }

                                                        if (digestMethod != 0x7FFF)
                                                        {
                                                            // The array grows by one element per recognised name
                                                            // and keeps the order of the SV entry; a null array
                                                            // counts as length zero. Example: names SHA256, MD5
                                                            // and SHA512 give two entries, the SHA256 constant
                                                            // and then the SHA512 constant.
                                                            int[] digestAlgorithms = info.FRequiredDigestAlgorithms;
                                                            int digestCount;
                                                            if (digestAlgorithms != null)
                                                                digestCount = digestAlgorithms.Length;
                                                            else
                                                                digestCount = 0;
                                                            int newIndex = digestCount;
                                                            SBUtils.__Global.SetLength(ref info.FRequiredDigestAlgorithms, newIndex + 1);
                                                            info.FRequiredDigestAlgorithms[newIndex] = (int) digestMethod;
                                                        }
                                                    }
                                                }
                                            }

                                            // Reasons constraints.
                                            arr = SBPDFCore.__Global.GetArrayObjectFromDictionary(svDict, "Reasons", false);
                                            if (arr != null)
                                            {
                                                int reasonsLast = (int) (arr.Count - 1);
                                                for (int c = 0; c <= reasonsLast; c++)
                                                {
                                                    ArrObj = arr[c];
                                                    ArrObj = SBPDFCore.__Global.UnwrapPDFObject(ArrObj);
                                                    // Reasons are stored from Str as is, without the
                                                    // DecodeTextString step used for field names.
                                                    // Entries that are not strings are skipped.
                                                    if (ArrObj is TElPDFString)
                                                        info.FRequiredReasons.Add((ArrObj as TElPDFString).Str);
                                                }
                                            }

                                            // Without a TimeStamp dictionary, the URL is set to
                                            // empty and no timestamp is required.
                                            tsDict = SBPDFCore.__Global.GetDictionaryObjectFromDictionary(svDict, "TimeStamp", false);
                                            if (tsDict != null)
                                            {
                                                info.FTSPURL = SBUtils.__Global.StringOfBytes(SBPDFCore.__Global.GetStringObjectFromDictionary(tsDict, "URL", false));
                                                // Only an Ff of exactly 1 marks the timestamp as
                                                // required. Any other value gives false, including
                                                // values with extra bits set, such as 3.
                                                info.FTimestampRequired = SBPDFCore.__Global.GetIntObjectFromDictionary(tsDict, "Ff", 0, false) == 0x01;
                                            }
                                            else
                                            {
                                                info.FTSPURL = SBStrUtils.__Global.EmptyString;
                                                info.FTimestampRequired = false;
                                            }

                                            // Legal attestation constraints
                                            arr = SBPDFCore.__Global.GetArrayObjectFromDictionary(svDict, "LegalAttestation", false);
                                            if (arr != null)
                                            {
                                                int attestationLast = (int) (arr.Count - 1);
                                                for (int c = 0; c <= attestationLast; c++)
                                                {
                                                    ArrObj = arr[c];
                                                    ArrObj = SBPDFCore.__Global.UnwrapPDFObject(ArrObj);
                                                    if (ArrObj is TElPDFName)
                                                        info.FLegalAttestations.Add((ArrObj as TElPDFName).Name);
                                                }
                                            }

                                            // AddRevInfo defaults to false when the entry is
                                            // missing.
                                            info.FAddRevInfo = SBPDFCore.__Global.GetBooleanObjectFromDictionary(svDict, "AddRevInfo", false, false);
                                        }

                                        // Lock signatures.
                                        info.FRequiredLockAction = 255;

                                        // FRequiredLockAction stays 255 when there is no Lock
                                        // dictionary, no Action name, or an Action other than All,
                                        // Include or Exclude.
                                        lockDict = SBPDFCore.__Global.GetDictionaryObjectFromDictionary(Field2 as TElPDFDictionary, "Lock", false);
                                        if (lockDict != null)
                                        {
                                            // Lock permissions.
                                            flags = SBPDFCore.__Global.GetIntObjectFromDictionary(lockDict, new String('P',  1), -1, false);
                                            // P can be 1, 2 or 3. No P is the same as P=1.
                                            if (flags == 3)
                                            {
                                                // P of 3 is kept as 3 and P of 2 becomes 1. P of 1,
                                                // a missing P (read as -1) and any other value give
                                                // 0. FRequiredAllowedChanges is set only when a Lock
                                                // dictionary exists.
                                                info.FRequiredAllowedChanges = 3;
                                            }
                                            else if (flags == 2)
                                            {
                                                info.FRequiredAllowedChanges = 1;
                                            }
                                            else
                                                info.FRequiredAllowedChanges = 0;

                                            Value2 = SBPDFCore.__Global.GetNameObjectFromDictionary(lockDict, "Action", "", false);
                                            String actionStr = Value2;
                                            if (actionStr == null)
                                                actionStr = "";
                                            // The lock field list is read only when Action is a
                                            // non-empty name. An unrecognised Action still has its
                                            // Fields read, while the lock action stays at 255.
                                            if (actionStr.Length > 0)
                                            {
                                                if (Value2 == "All")
                                                    info.FRequiredLockAction = 1;
                                                else if (Value2 == "Include")
                                                    info.FRequiredLockAction = 2;
                                                else if (Value2 == "Exclude")
                                                    info.FRequiredLockAction = 3;

                                                arr = SBPDFCore.__Global.GetArrayObjectFromDictionary(lockDict, "Fields", false);
                                                if (arr != null)
                                                {
                                                    int lockFieldsLast = (int) (arr.Count - 1);
                                                    for (int c = 0; c <= lockFieldsLast; c++)
                                                    {
                                                        ArrObj = arr[c];
                                                        ArrObj = SBPDFCore.__Global.UnwrapPDFObject(ArrObj);
                                                        // Only string entries are kept, again taken from Str
                                                        // without decoding.
                                                        if (ArrObj is TElPDFString)
                                                            info.FRequiredLockFields.Add((ArrObj as TElPDFString).Str);
                                                    }
                                                }
                                            }
                                        }

                                        // Placement comes from the field itself when its Type is
                                        // Annot. Otherwise the first Kids entry whose Type is
                                        // Annot is used. If there is none, Dict ends as null and
                                        // no placement is recorded. A field with no Type entry
                                        // takes the Kids search.
                                        Dict = Field2 as TElPDFDictionary;
                                        if (((Dict != null) && (SBPDFCore.__Global.GetNameObjectFromDictionary(Dict, "Type", "", false) != "Annot")))
                                        {
                                            SigObj = SBPDFCore.__Global.GetArrayObjectFromDictionary(Dict, "Kids", false);
                                            Dict = null;
                                            SigObj = SBPDFCore.__Global.UnwrapPDFObject(SigObj);
                                            if (SigObj is TElPDFArray)
                                            {
                                                int last = (int) ((SigObj as TElPDFArray).Count - 1);
                                                for (int i = 0; i <= last; i++)
                                                {
                                                    TempObj = (SigObj as TElPDFArray)[i];
                                                    TempObj = SBPDFCore.__Global.UnwrapPDFObject(TempObj);
                                                    if (TempObj is TElPDFDictionary && SBPDFCore.__Global.GetNameObjectFromDictionary(TempObj as TElPDFDictionary, "Type", "", false) == "Annot")
                                                    {
                                                        Dict = TempObj as TElPDFDictionary;
                                                        break;
                                                    }
                                                }
                                            }
                                        }
                                        // Without a widget, FInvisible, FPage and the rectangle
                                        // values keep their initial state.
                                        if (Dict != null)
                                        {
                                            Field = SBPDFCore.__Global.GetDictionaryObjectFromDictionary(Dict, "AP", false);
                                            // A widget that has no AP dictionary is marked
                                            // invisible.
                                            info.FInvisible = (Field == null);
                                            Field = SBPDFCore.__Global.GetDictionaryObjectFromDictionary(Dict, new String('P',  1), false);
                                            // The page index is found by reference equality
                                            // between the widget's P dictionary and each page's
                                            // FPageObj. When nothing matches, FPage is left
                                            // unchanged.
                                            int lastPage = (int) (this.FPageInfos.Count - 1);
                                            for (int i = 0; i <= lastPage; i++)
                                            {
                                                if (((TElPDFPageInfo) (this.FPageInfos[i])).FPageObj == Field)
                                                {
                                                    info.FPage = i;
                                                    break;
                                                }
                                            }

                                            arr = SBPDFCore.__Global.GetArrayObjectFromDictionary(Dict, "Rect", false);
                                            // All four Rect entries must be TElPDFReal objects as
                                            // stored, because they are not unwrapped here.
                                            // Otherwise the geometry is left unset. Each value is
                                            // converted with IntValue before use.
                                            if (arr != null && arr.Count == 4 && arr[0L] is TElPDFReal && arr[1L] is TElPDFReal && arr[2L] is TElPDFReal && arr[3L] is TElPDFReal)
                                            {
                                                int part1 = (int) (arr[0L] as TElPDFReal).IntValue;
                                                int part2 = (int) (arr[1L] as TElPDFReal).IntValue;
                                                int part3 = (int) (arr[2L] as TElPDFReal).IntValue;
                                                int part4 = (int) (arr[3L] as TElPDFReal).IntValue;

                                                // Min and Max normalise the corners, so either
                                                // corner order gives the same result. Example: Rect
                                                // [100 50 20 80] gives OffsetX 20, OffsetY 50, Width
                                                // 80 and Height 30.
                                                info.FOffsetX = (int) SBUtils.__Global.Min(part1, part3);
                                                info.FOffsetY = (int) SBUtils.__Global.Min(part2, part4);

                                                info.FWidth = (int) (SBUtils.__Global.Max(part1, part3) - info.OffsetX);
                                                info.FHeight = (int) (SBUtils.__Global.Max(part2, part4) - info.OffsetY);

                                                // We don't use signatures with zero area.
                                                if (info.Width == 0 || info.Height == 0)
                                                    info.FInvisible = true;
                                            }
                                        }

                                        // Every empty Sig field that reaches this point is added,
                                        // even one with no name or no widget.
                                        this.FEmptySigFields.Add(info);
                                    }
                                }
                                finally
                                {
                                    // Both strings are released after each field, whichever branch
                                    // ran and even on a rethrown exception.
                                    SBUtils.__Global.ReleaseString(ref Value);
                                    SBUtils.__Global.ReleaseString(ref Value2);
                                }
                            }
                        }
                    }
                }
                finally
                {
                    // The collected list is freed even when an exception is rethrown above.
                    Object fieldsRef = fields;
                    SBUtils.__Global.FreeAndNil(ref fieldsRef);
                    fields = (ArrayList)fieldsRef;
                }
            }

            // Sorting with TSignatureSortFunc happens only with two or more entries, and that
            // comparer decides the order. The tagging flag set afterwards counts the usage-rights
            // signature but ignores empty signature fields.
            if (this.FSignatureEntries.Count > 1)
            {
                signatureSortFunc = new TSignatureSortFunc();
                this.FSignatureEntries.Sort(signatureSortFunc as System.Collections.IComparer);
            }

            // If current document doesn't contain any signatures changes there are allowed in
            // any case. So we can update structure tagging.
            this.FAutoUpdatePDFUAStructureTagging = this.FSignatureEntries.Count == 0;
        }
    }
}
