/*
 * Reads a loaded PDF object graph into the document's model, and adds or removes encryption.
 * LoadFromStream parses the file. If it is encrypted and uses object streams, it reads security
 * data, runs the handler's decryption over the strings and streams, and then extracts file and
 * signature information. Otherwise it extracts file and security information directly.
 * ExtractSignatureInformation fills a TElPDFSignature from a signature dictionary and its widget,
 * and reads FPageInfos, which ExtractPagesInformation builds by flattening the page tree.
 * InternalDecrypt and InternalEncrypt both drive EnumerateStringsAndStreams, which collects
 * reachable strings and streams and passes each one to DecryptCallback or EncryptCallback, and
 * these forward it to FHandler.
 */
using System;

using SBPDFCore;
using static SBPDFCore.__Global;

namespace Pdf
{
    public partial class TElPDFDocument : SBBaseClasses.TSBControlBase
    {
        /// <summary>
        /// Fills Entry from the signature dictionary Dictionary. SigWidget is the field widget;
        /// when it is null, it is looked up through the AcroForm. Error 721186 is raised for a
        /// Contents entry that is not a string, an odd-length ByteRange, or a ByteRange element
        /// that is not numeric. The finally block releases the local strings and byte arrays on
        /// both success and failure.
        /// </summary>
        protected internal void ExtractSignatureInformation(TElPDFDictionary Dictionary, TElPDFDictionary SigWidget, TElPDFSignature Entry)
        {
            // State carries the dictionary and this document into the helpers that take it by ref:
            // LoadSignatureReferences, FindAcroFormSignatureField and ConvertAllowedChanges.
            ProcessedDictionaryState State = default(ProcessedDictionaryState);
            State.Dictionary = Dictionary;
            State.Document = this;

            String Type = default(string), Filter = default(string), SubFilter = default(string);
            Byte[] Contents = null, Cert = null, Name = null, Location = null, Reason = null,
            ContactInfo = null;
            TElPDFArray Arr = default(TElPDFArray);
            Boolean PKCS1SubFilter = default(Boolean);
            TElPDFDictionary BuildDict = default(TElPDFDictionary);
            TElPDFSecurityHandler Handler = default(TElPDFSecurityHandler);
            Int32 I = default(int);
            TElPDFObject Start = default(TElPDFObject), Stop = default(TElPDFObject), Ref = default(TElPDFObject);
            Int16 SignatureType = default(Int16);
            TElPDFDictionary Widget = default(TElPDFDictionary);
            TElPDFArray R = default(TElPDFArray);
            Int32 Page = default(int);
            Boolean Invisible = default(Boolean);

            try
            {
                Type = GetNameObjectFromDictionary(State.Dictionary, "Type", "Sig", false);
                Filter = GetNameObjectFromDictionary(State.Dictionary, "Filter", "", true);
                SubFilter = GetNameObjectFromDictionary(State.Dictionary, "SubFilter", "", false);
                Contents = GetStringObjectFromDictionary(State.Dictionary, "Contents", true);
                // Contents is fetched a second time as an object, so Entry keeps the string object
                // itself and not just its bytes. After unwrapping, anything other than a string
                // aborts with 721186.
                Ref = State.Dictionary.GetItemByName("Contents");
                Ref = UnwrapPDFObject(Ref);
                if (Ref is TElPDFString)
                {
                    Entry.FContentsObj = Ref as TElPDFString;
                }
                else
                {
                    throw new EElPDFDocumentError(721186, "Invalid signature information");
                }
                // PKCS1SubFilter is used only as the last flag of the Cert array lookup below.
                // That flag is therefore set only for the adbe.x509.rsa_sha1 sub-filter, and only
                // when Cert is empty or absent as a string.
                PKCS1SubFilter = SubFilter == "adbe.x509.rsa_sha1";
                Cert = GetStringObjectFromDictionary(State.Dictionary, "Cert", false);
                if (Cert == null || Cert.Length == 0)
                {
                    GetArrayObjectFromDictionary(State.Dictionary, "Cert", PKCS1SubFilter);
                }
                Arr = GetArrayObjectFromDictionary(State.Dictionary, "ByteRange", true);
                // Reference is optional. Only its array form is loaded into Entry's reference
                // entries, and those entries decide SignatureType below.
                Ref = State.Dictionary.GetItemByName("Reference");
                Ref = UnwrapPDFObject(Ref);
                if (Ref is TElPDFArray)
                {
                    LoadSignatureReferences(ref State, Ref as TElPDFArray, Entry);
                }
                // Without a widget, the AcroForm is searched for the matching field. The result
                // may still be null, which leaves the signature invisible and its page at -1.
                if (SigWidget == null)
                {
                    SigWidget = FindAcroFormSignatureField(ref State);
                }
                // SignatureType depends only on the transform method of the first reference entry.
                // No entries gives 1, method 1 or 3 gives 2, method 2 or 5 gives 3, method 4 gives
                // 4, and any other value gives 255. For example, a single entry with method 5
                // yields 3. The switch never sees 1 or 3, because the branch above handles them.
                if (Entry.SigRefEntryCount == 0)
                {
                    SignatureType = 1;
                }
                else
                {
                    if (Entry.get_SigRefEntries(0).FTransformMethod == 3 || Entry.get_SigRefEntries(0).FTransformMethod == 1)
                    {
                        SignatureType = 2;
                    }
                    else
                    {
                        switch (Entry.get_SigRefEntries(0).FTransformMethod)
                        {
                            case 2:
                            case 5:
                                SignatureType = 3;
                                break;
                            default:
                                if (Entry.get_SigRefEntries(0).FTransformMethod == 4)
                                {
                                    SignatureType = 4;
                                }
                                else
                                {
                                    SignatureType = 255;
                                }
                                break;
                        }
                    }
                }

                // Cleared first; only the type-2 branch below can set it to true.
                Entry.FExplicitElementSignature = false;

                // For type 2, every entry is scanned. X ends as the index of the last method-3
                // entry and Y as the index of the last method-1 entry. If method 3 occurs and
                // method 1 does not, the signature becomes an explicit-element signature and is
                // downgraded to type 1, with element data, lock action and lock fields copied from
                // entry X. With entry methods [3, 1], Y is 1, so the type stays 2.
                if (SignatureType == 2)
                {
                    int X = -1;
                    int Y = -1;

                    for (I = 0; I <= Entry.SigRefEntryCount - 1; I++)
                    {
                        if (Entry.get_SigRefEntries(I).FTransformMethod == 3)
                        {
                            X = I;
                        }
                        else
                        {
                            if (Entry.get_SigRefEntries(I).FTransformMethod == 1)
                            {
                                Y = I;
                            }
                        }
                    }

                    if (X >= 0 && Y == -1)
                    {
                        Entry.FExplicitElementSignature = true;
                        Entry.FExplicitElement = Entry.get_SigRefEntries(X).FData;
                        Entry.LockAction = Entry.get_SigRefEntries(X).FieldMDPAction;
                        Entry.LockFields.Text = Entry.get_SigRefEntries(X).FieldMDPFields.Text;
                        SignatureType = 1;
                        if (SigWidget != null)
                        {
                            // The widget's Lock dictionary supplies P, default 3, which
                            // ConvertAllowedChanges maps to LockAllowedChanges. A Lock that is
                            // absent or not a dictionary leaves LockAllowedChanges as it was.
                            Ref = SigWidget.GetItemByName("Lock");
                            Ref = UnwrapPDFObject(Ref);
                            if (Ref is TElPDFDictionary)
                            {
                                Entry.LockAllowedChanges = ConvertAllowedChanges(ref State, GetIntObjectFromDictionary(Ref as TElPDFDictionary, "P", 3, false));
                            }
                        }
                    }
                }

                GetArrayObjectFromDictionary(State.Dictionary, "Changes", false);
                Name = GetStringObjectFromDictionary(State.Dictionary, "Name", false);
                // M is decoded as a text string and then parsed as a PDF date. Name, Location,
                // Reason and ContactInfo stay raw bytes until they are decoded together further
                // down.
                Entry.FSigningTime = DecodePDFDate(DecodeTextString(GetStringObjectFromDictionary(State.Dictionary, "M", false)));
                Location = GetStringObjectFromDictionary(State.Dictionary, "Location", false);
                Reason = GetStringObjectFromDictionary(State.Dictionary, "Reason", false);
                ContactInfo = GetStringObjectFromDictionary(State.Dictionary, "ContactInfo", false);
                // The key for custom data comes from FSignatureCustomDataName, not from a fixed
                // name. The bytes are stored in Entry as read.
                Entry.CustomData = GetStringObjectFromDictionary(State.Dictionary, FSignatureCustomDataName, false);
                GetIntObjectFromDictionary(State.Dictionary, "R", 0, false);
                GetIntObjectFromDictionary(State.Dictionary, "V", 0, false);
                BuildDict = GetDictionaryObjectFromDictionary(State.Dictionary, "Prop_Build", false);
                GetIntObjectFromDictionary(State.Dictionary, "Prop_AuthTime", 0, false);
                GetNameObjectFromDictionary(State.Dictionary, "Prop_AuthType", "", false);
                // Defaults for a signature with no widget: page -1 and invisible.
                Page = -1;
                Invisible = true;
                if (SigWidget != null)
                {
                    // Visibility here depends only on whether an AP dictionary is present. The
                    // Widget variable is then reused for the page dictionary P.
                    Widget = GetDictionaryObjectFromDictionary(SigWidget, "AP", false);
                    Invisible = Widget == null;
                    Widget = GetDictionaryObjectFromDictionary(SigWidget, "P", false);
                    // The page index is found by comparing object identity with each page info's
                    // dictionary, so FPageInfos must already be filled by ExtractPagesInformation.
                    // If P matches no page, Page stays -1.
                    for (I = 0; I <= FPageInfos.Count - 1; I++)
                    {
                        if ((object)(FPageInfos[I] as TElPDFPageInfo).FPageObj == (object)Widget)
                        {
                            Page = I;
                            break;
                        }
                    }
                    // Rect is turned into an offset plus a size. Rect [100 200 300 250] gives
                    // offsets 100 and 200, width 200 and height 50. A zero width or height marks
                    // the signature invisible even when AP exists. A Rect without exactly four
                    // numeric elements leaves WidgetProps and its auto flags untouched.
                    R = GetArrayObjectFromDictionary(SigWidget, "Rect", false);
                    if (R != null && R.Count == 4)
                    {
                        if (((R[0] is TElPDFReal))
                            && (R[1] is TElPDFReal) && ((R[2] is TElPDFReal)) && (R[3] is TElPDFReal))
                        {
                            Entry.WidgetProps.AutoSize = false;
                            Entry.WidgetProps.AutoPos = false;
                            Entry.WidgetProps.OffsetXReal = (R[0] as TElPDFReal).RealValue;
                            Entry.WidgetProps.OffsetYReal = (R[1] as TElPDFReal).RealValue;
                            Entry.WidgetProps.WidthReal = (R[2] as TElPDFReal).RealValue - Entry.WidgetProps.OffsetXReal;
                            Entry.WidgetProps.HeightReal = (R[3] as TElPDFReal).RealValue - Entry.WidgetProps.OffsetYReal;
                            if (Entry.WidgetProps.WidthReal == 0 || Entry.WidgetProps.HeightReal == 0)
                            {
                                Invisible = true;
                            }
                        }
                    }
                }
                // The text fields are decoded here from the bytes read above. DecodeTextString
                // also receives null for keys that were absent.
                Entry.FAuthorName = DecodeTextString(Name);
                Entry.FContactInfo = DecodeTextString(ContactInfo);
                Entry.FLocation = DecodeTextString(Location);
                Entry.FReason = DecodeTextString(Reason);
                Entry.FSignatureType = SignatureType;
                Entry.FInvisible = Invisible;
                Entry.Page = Page;
                if (BuildDict != null)
                {
                    // Build properties are loaded only when Prop_Build resolves to a dictionary.
                    Entry.BuildProperties.LoadFromDict(BuildDict);
                }

                // ByteRange must hold whole pairs, so an odd count is rejected. Each pair is added
                // as two integers: [0 840 960 240] adds (0, 840) and then (960, 240).
                if (((Arr.Count & 1) != 0))
                {
                    throw new EElPDFDocumentError(721186, "Invalid signature information");
                }
                for (I = 0; I <= Arr.Count / 2 - 1; I++)
                {
                    Start = Arr[I * 2];
                    Stop = Arr[I * 2 + 1];
                    if (!((Start is TElPDFReal))
                        || !((Stop is TElPDFReal)))
                    {
                        throw new EElPDFDocumentError(721186, "Invalid signature information");
                    }
                    Entry.AddByteRange((int)(Start as TElPDFReal).IntValue, (int)(Stop as TElPDFReal).IntValue);
                }

                // With activation enabled, a handler is looked up by Filter and SubFilter and
                // appended to FActivatedSecurityHandlers, one per call that finds one. If the
                // lookup throws and DefaultExceptionHandler does not ask to rethrow, the signature
                // gets no handler. Failures while the handler loads its properties are absorbed
                // the same way, but the handler stays assigned.
                if (FActivateSecurityHandlers)
                {
                    try
                    {
                        Handler = __Global.GetSignatureSecurityHandler(Filter, SubFilter);
                        if (Handler != null)
                        {
                            FActivatedSecurityHandlers.Add(Handler);
                        }
                    }
                    catch (Exception E)
                    {
                        if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
                            throw;

                        Handler = null;
                    }

                    Entry.Handler = Handler;
                    if (Handler != null)
                    {
                        // The handler receives the document before loading. Base properties load
                        // before custom ones, and both use the computed SignatureType.
                        Handler.FDocument = this;
                        try
                        {
                            Handler.LoadBaseSignatureProps(State.Dictionary, SignatureType);
                            Handler.LoadCustomSignatureProps(State.Dictionary, SignatureType);
                        }
                        catch (Exception E)
                        {
                            if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
                                throw;
                        }
                    }
                }
                else
                {
                    Entry.Handler = null;
                }
            }
            finally
            {
                // Runs on every exit path. CustomData is not among the released buffers.
                SBUtils.__Global.ReleaseString(ref Type);
                SBUtils.__Global.ReleaseString(ref Filter);
                SBUtils.__Global.ReleaseString(ref SubFilter);
                SBUtils.__Global.ReleaseArray(ref Contents);
                SBUtils.__Global.ReleaseArray(ref Name);
                SBUtils.__Global.ReleaseArray(ref Location);
                SBUtils.__Global.ReleaseArray(ref Reason);
                SBUtils.__Global.ReleaseArray(ref ContactInfo);
                SBUtils.__Global.ReleaseArray(ref Cert);
            }
        }

        /// <summary>
        /// Rebuilds FDocumentRequirements, clearing the old list first, so a document without a
        /// requirements array ends with an empty list. Each dictionary entry with a non-empty S
        /// name becomes a requirement; other entries are skipped. Its RH array, if present, adds
        /// one handler per dictionary element, with the handler type from S and a decoded Script
        /// name.
        /// </summary>
        protected internal void ExtractRequirementsInformation()
        {
            TElPDFArray requirements = default(TElPDFArray), rhs = default(TElPDFArray);
            TElPDFObject obj = default(TElPDFObject);
            TElPDFRequirement h = default(TElPDFRequirement);
            TElPDFRequirementHandler hh = default(TElPDFRequirementHandler);
            String reqtype = null;

            ClearDocumentRequirements();

            requirements = GetRequirementsArray();
            if (requirements == null)
                return;

            try
            {

                for (int idx = 0; idx <= requirements.Count - 1; idx++)
                {
                    obj = requirements[idx];
                    obj = UnwrapPDFObject(obj);
                    if (obj is TElPDFDictionary)
                    {
                        reqtype = GetNameObjectFromDictionary(obj as TElPDFDictionary, "S", "", false);
                        if (reqtype != null && reqtype.Length > 0)
                        {
                            h = new TElPDFRequirement();
                            h.FReqType = reqtype;
                            FDocumentRequirements.Add(h);
                            rhs = GetArrayObjectFromDictionary(obj as TElPDFDictionary, "RH", false);
                            if (rhs != null)
                            {
                                for (int ridx = 0; ridx <= rhs.Count - 1; ridx++)
                                {
                                    // obj is reused for the handler elements; the outer loop reads
                                    // it again from requirements on each pass.
                                    obj = rhs[ridx];
                                    obj = UnwrapPDFObject(obj);
                                    if (obj is TElPDFDictionary)
                                    {
                                        hh = new TElPDFRequirementHandler();
                                        hh.FHandlerType = GetNameObjectFromDictionary(obj as TElPDFDictionary, "S", "", false);
                                        hh.FScriptName = DecodeTextString(GetStringObjectFromDictionary(obj as TElPDFDictionary, "Script", false));
                                        h.FReqHandlers.Add(hh);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            finally
            {
                // Releases the last requirement type name that was read.
                SBUtils.__Global.ReleaseString(ref reqtype);
            }
        }

        /// <summary>
        /// Flattens the page tree under the catalog's Pages entry into FPageInfos in tree order,
        /// then derives each page's boxes, size and rotation. A missing catalog, or a Pages entry
        /// that is not a dictionary, leaves FPageInfos empty after ClearPageInfos.
        /// </summary>
        protected internal void ExtractPagesInformation()
        {
            String pgtype = null;
            TElPDFDictionary dict = default(TElPDFDictionary);
            TElPDFObject curr = default(TElPDFObject), obj = null;
            SBLists.ArrayList pgobjs = null;
            TElPDFDictionary kid = default(TElPDFDictionary);
            TElPDFPageInfo pginfo = default(TElPDFPageInfo);
            TElPDFArray media = default(TElPDFArray), crop = default(TElPDFArray);
            int I = default(int), J = default(int);
            int L = default(int), X = default(int), j = default(int);
            System.Collections.Generic.HashSet<TElPDFObject> expandedNodes = new System.Collections.Generic.HashSet<TElPDFObject>();
            ClearPageInfos();

            dict = GetDocumentCatalog();
            if (dict == null)
                return;

            curr = dict.GetItemByName("Pages");
            curr = UnwrapPDFObject(curr);
            if (!(curr is TElPDFDictionary))
                return;

            pgobjs = new SBLists.ArrayList();
            try
            {
                pgobjs.Add(curr);

                I = 0;
                while (I < pgobjs.Count)
                {
                    kid = pgobjs[I] as TElPDFDictionary;
                    // A node without Type defaults to Pages, so it is expanded and never kept as a
                    // page.
                    pgtype = GetNameObjectFromDictionary(kid, "Type", "Pages", false);
                    if (SBStrUtils.__Global.CompareStr(pgtype, "Pages") == 0)
                    {
                        curr = null;
                        // expandedNodes allows each intermediate node to add its kids only once. A
                        // node reached a second time is removed without adding anything.
                        if (expandedNodes.Add(kid))
                        {
                            curr = GetArrayObjectFromDictionary(kid, "Kids", false);
                            curr = UnwrapPDFObject(curr);
                        }
                        if (curr is TElPDFArray)
                        {
                            X = I + 1;
                            for (J = 0; J <= ((TElPDFArray)curr).Count - 1; J++)
                            {
                                obj = ((TElPDFArray)curr)[J];
                                obj = UnwrapPDFObject(obj);
                                if (obj is TElPDFDictionary)
                                {
                                    // Kids that are not dictionaries are dropped. X advances with
                                    // each insertion, so the kept kids stay in their Kids order.
                                    pgobjs.Insert(X, obj);
                                    X = X + 1;
                                }
                            }
                        }
                        pgobjs.RemoveAt(I);
                    }
                    else
                    {
                        I = I + 1;
                    }
                }

                j = pgobjs.Count - 1;
                for (I = 0; I <= j; I++)
                {
                    pginfo = new TElPDFPageInfo();
                    pginfo.FPageObj = pgobjs[I] as TElPDFDictionary;
                    curr = pgobjs[I] as TElPDFObject;
                    media = null;
                    crop = null;
                    L = 0;
                    // UserUnit defaults to 1.0 and is read from the page itself only, not
                    // inherited.
                    pginfo.FUserUnit = GetRealObjectFromDictionary(pginfo.FPageObj, "UserUnit", 1.0, false);
                    // Walks up the Parent chain to find an inherited MediaBox. CropBox and Rotate
                    // are re-read at every level, so they come from the node where the walk stops,
                    // not necessarily from the page itself. The walk stops at the first MediaBox,
                    // at a node whose Type is neither Page nor Pages, at a node already visited,
                    // or at anything that is not a dictionary or a resolvable reference.
                    System.Collections.Generic.HashSet<TElPDFObject> walkedNodes = new System.Collections.Generic.HashSet<TElPDFObject>();
                    while (curr != null)
                    {
                        if (curr is TElPDFDictionary)
                        {
                            if (!walkedNodes.Add(curr))
                                break;
                            pgtype = GetNameObjectFromDictionary(curr as TElPDFDictionary, "Type", "", false);
                            media = GetArrayObjectFromDictionary(curr as TElPDFDictionary, "MediaBox", false);
                            crop = GetArrayObjectFromDictionary(curr as TElPDFDictionary, "CropBox", false);
                            L = GetIntObjectFromDictionary(curr as TElPDFDictionary, "Rotate", 0, false);
                            if (media != null)
                                break;

                            if (SBStrUtils.__Global.CompareStr(pgtype, "Page") == 0 || SBStrUtils.__Global.CompareStr(pgtype, "Pages") == 0)
                            {
                                curr = (curr as TElPDFDictionary).GetItemByName("Parent");
                            }
                            else
                            {
                                break;
                            }
                        }
                        else if (((curr is TElPDFRef)) && (curr as TElPDFRef).Obj != null)
                        {
                            // A reference, such as a Parent entry, is followed to its object, and
                            // the next pass examines that object as a dictionary.
                            curr = (curr as TElPDFRef).Obj.Obj;
                        }
                        else
                        {
                            break;
                        }
                    }
                    // Rotation is brought into 0..359. For -90, the remainder is -90 and adding
                    // 360 gives 270. For 450, the remainder gives 90 directly.
                    L %= 360;
                    if (L < 0)
                        L += 360;
                    // Only a MediaBox of four numbers sets the page geometry and rotation;
                    // otherwise these keep the TElPDFPageInfo defaults. Width and height use
                    // integer values and Math.Abs, so [0 0 612 792] gives 612 by 792, and a
                    // reversed box [612 792 0 0] gives the same size.
                    if (media != null && media.Count == 4)
                    {
                        if (((media[0] is TElPDFReal))
                           && (media[1] is TElPDFReal) && (media[2] is TElPDFReal) && (media[3] is TElPDFReal))
                        {
                            pginfo.FMediaLLX = (media[0] as TElPDFReal).RealValue;
                            pginfo.FMediaLLY = (media[1] as TElPDFReal).RealValue;
                            pginfo.FMediaURX = (media[2] as TElPDFReal).RealValue;
                            pginfo.FMediaURY = (media[3] as TElPDFReal).RealValue;
                            pginfo.FWidth = (int)(Math.Abs((media[2] as TElPDFReal).IntValue - (media[0] as TElPDFReal).IntValue));
                            pginfo.FHeight = (int)(Math.Abs((media[3] as TElPDFReal).IntValue - (media[1] as TElPDFReal).IntValue));
                            pginfo.FRotate = L;
                        }
                    }

                    // CropBox is copied as given. No size is derived from it, and nothing falls
                    // back to MediaBox when it is missing.
                    if (crop != null && crop.Count == 4)
                    {
                        if (((crop[0] is TElPDFReal))
                           && (crop[1] is TElPDFReal) && (crop[2] is TElPDFReal) && (crop[3] is TElPDFReal))
                        {
                            pginfo.FCropLLX = (crop[0] as TElPDFReal).RealValue;
                            pginfo.FCropLLY = (crop[1] as TElPDFReal).RealValue;
                            pginfo.FCropURX = (crop[2] as TElPDFReal).RealValue;
                            pginfo.FCropURY = (crop[3] as TElPDFReal).RealValue;
                        }
                    }

                    FPageInfos.Add(pginfo);
                }
            }
            finally
            {
                // FreeAndNil takes an object by ref, so the list passes through a local object
                // variable and the nulled result is cast back.
                object list = pgobjs;
                SBUtils.__Global.FreeAndNil(ref list);
                pgobjs = (SBLists.ArrayList)list;
                SBUtils.__Global.ReleaseString(ref pgtype);
            }
        }

        // this function performs document decryption.
        protected internal void InternalDecrypt()
        {
            // Each check throws before anything changes. The document must be encrypted, must have
            // had no signature update, and must have an encryption-capable FHandler.
            if (!Encrypted)
            {
                throw new EElPDFDocumentError(721166, "Document is not encrypted");
            }
            if (this.FSignatureUpdatePerformed)
            {
                throw new EElPDFSignatureError(721175, "Cannot modify document after signature update");
            }
            if (this.FHandler == null || !this.FHandler.IsEncryptionHandler())
            {
                throw new EElPDFDocumentError(721154, "Security handler not found");
            }

            // Any earlier decrypt-stream handler is cleared before DecryptCallback is attached, so
            // only this callback remains subscribed.
            this.FPDFFile.FOnDecryptStream = null;
            this.FPDFFile.OnDecryptStream += this.DecryptCallback;
            // EnumerateStringsAndStreams in decryption mode clears FOnDecryptStream. Mode 0
            // decrypts strings and streams in the pass itself, so the event stays cleared. In
            // other modes only strings pass through the enumeration, and the callback is attached
            // again afterwards so streams are decrypted through FPDFFile's event.
            if (this.FDecryptionMode == 0)
            {
                EnumerateStringsAndStreams(DecryptCallback, true, true, 0, false, null, true);
            }
            else
            {
                EnumerateStringsAndStreams(DecryptCallback, true, false, 0, false, null, true);
                this.FPDFFile.OnDecryptStream += this.DecryptCallback;
            }
            // Outside mode 2, the Encrypt entry is removed from the trailer. If it is a resolved
            // reference, the xref entry of its indirect object is also freed.
            if (this.FDecryptionMode != 2)
            {
                TElPDFObject Obj = this.FPDFFile.Trailer.GetItemByName("Encrypt");
                if (Obj != null)
                {
                    this.FPDFFile.Trailer.Remove(Obj);
                }
                if (Obj is TElPDFRef && (Obj as TElPDFRef).Obj != null)
                {
                    (Obj as TElPDFRef).Obj.XrefFree();
                }
            }

            // FDecryptedObjectsCount records the number of root entries at this point.
            this.FEncrypted = false;
            this.FDecrypted = true;
            this.FDecryptedObjectsCount = (int)DocumentRoot.Count;
        }

        // this function performs document encryption.
        protected internal void InternalEncrypt()
        {
            TElPDFDictionary Dictionary = default(TElPDFDictionary);
            TElPDFRef Ref = default(TElPDFRef);

            // The document must not be encrypted and must have an encryption-capable handler.
            if (Encrypted)
            {
                throw new EElPDFDocumentError(721168, "Cannot encrypt encrypted document");
            }
            if (this.FHandler == null || !this.FHandler.IsEncryptionHandler())
            {
                throw new
                EElPDFDocumentError(721154, "Security handler not found");
            }

            // Attached files are refreshed and the handler is initialized before the enumeration.
            // The enumeration then encrypts every collected string and stream through
            // EncryptCallback.
            RefreshAttachedFiles();
            this.FHandler.InitializeEncryption(this.FPDFFile);

            EnumerateStringsAndStreams(EncryptCallback, true, true, 0, false, null, false);

            // The encryption dictionary is created after the enumeration, so its own strings are
            // never passed to EncryptCallback.
            Dictionary = new TElPDFDictionary(this.FPDFFile);

            Dictionary.Between = (Byte[])(SBConstants.__Global.CRLFByteArray);
            Dictionary.After = (Byte[])(SBConstants.__Global.CRLFByteArray);
            SaveEncryptionInformation(Dictionary);

            // The dictionary becomes a new indirect object numbered FLastObjectNum + 1 with
            // generation 0, and the trailer's Encrypt entry refers to it. With FLastObjectNum 41,
            // the object is 42 0, the object count becomes 43, and FLastObjectNum ends at 42.
            TElPDFIndirect dictIndirect = new TElPDFIndirect(this.FPDFFile);
            dictIndirect.Obj = Dictionary;
            dictIndirect.ObjNumber = this.FLastObjectNum + 1;
            dictIndirect.GenNumber = 0;
            this.FPDFFile.Add(dictIndirect);
            Ref = new TElPDFRef(this.FPDFFile);
            
            Ref.SetNumbers(this.FLastObjectNum + 1, 0);
            this.FPDFFile.Trailer.Add("Encrypt", (TElPDFObject)Ref);
            SetObjectCount(this.FLastObjectNum + 2);
            this.FLastObjectNum++;
        }

        /// <summary>
        /// Writes the handler's encryption properties into Dictionary, custom ones before base
        /// ones. Without a handler, Dictionary is left untouched.
        /// </summary>
        protected internal void SaveEncryptionInformation(TElPDFDictionary Dictionary)
        {
            if (this.FHandler == null)
            {
                return;
            }
            Dictionary.Between = (Byte[])SBConstants.__Global.CRLFByteArray;

            this.FHandler.SaveCustomEncryptionProps(Dictionary);
            this.FHandler.SaveBaseEncryptionProps(Dictionary);
        }

        protected internal void LoadFromStream(System.IO.Stream Stream, int Count = 0)
        {
            // Any previously loaded content is cleared before the new stream is parsed.
            this.FPDFFile.Clear(true);
            this.FPDFFile.Stream = Stream;
            this.FPDFFile.OnProgress += HandlePDFFileProgress;
            try
            {
                this.FPDFFile.Load();
            }
            finally
            {
                // Resetting FOnProgress directly drops every progress subscriber, not only
                // HandlePDFFileProgress. This runs even if Load throws.
                this.FPDFFile.FOnProgress = null;
            }
            // An encrypted file with object streams is decrypted right after loading. Security
            // information is read first, then FOnDecryptionInfoNeeded is raised with this document
            // when assigned, then InternalDecrypt runs, and only then are file and signature
            // information extracted. Otherwise file information comes first, security information
            // follows, and nothing is decrypted here.
            if (this.FPDFFile.Encrypted && this.FPDFFile.ContainsObjectStreams)
            {
                ExtractSecurityInformation(true);
                if (this.FOnDecryptionInfoNeeded != null)
                {
                    this.FOnDecryptionInfoNeeded(this);
                }

                InternalDecrypt();

                ExtractFileInformation();
                ExtractFileSignatureInformation();
            }
            else
            {
                ExtractFileInformation();
                ExtractSecurityInformation(true);
            }
        }

        /// <summary>
        /// Returns false for anything other than a stream or a string, or when FHandler is null;
        /// EnumerateStringsAndStreams turns false into error 720897. After decryption, an indirect
        /// object that is the direct parent is marked with XrefAdd unless FDecryptionMode is 2.
        /// </summary>
        protected internal bool DecryptCallback(TElPDFObject Obj)
        {
            bool Result = true;

            if (Obj is TElPDFStream)
            {
                if (this.FHandler != null)
                {
                    this.FHandler.DecryptObject(Obj);
                    if (((Obj as TElPDFStream).Parent is TElPDFIndirect)
                        && this.FDecryptionMode != 2)
                    {
                        ((Obj as TElPDFStream).Parent as TElPDFIndirect).XrefAdd();
                    }
                }
                else
                {
                    Result = false;
                }
            }
            else
            {
                if (Obj is TElPDFString)
                {
                    if (this.FHandler != null)
                    {
                        this.FHandler.DecryptObject(Obj);
                        if (((Obj as TElPDFString).Parent is TElPDFIndirect)
                            && this.FDecryptionMode != 2)
                        {
                            ((Obj as TElPDFString).Parent as TElPDFIndirect).XrefAdd();
                        }
                    }
                    else
                    {
                        Result = false;
                    }
                }
                else
                {
                    Result = false;
                }
            }

            return Result;
        }

        /// <summary>
        /// Works like DecryptCallback but calls EncryptObject. It has the same false results and
        /// the same XrefAdd marking, which here also depends on FDecryptionMode.
        /// </summary>
        protected internal bool EncryptCallback(TElPDFObject Obj)
        {
            bool Result = true;

            if (Obj is TElPDFStream)
            {
                if (this.FHandler != null)
                {
                    this.FHandler.EncryptObject(Obj);
                    if (((Obj as TElPDFStream).Parent is TElPDFIndirect)
                        && this.FDecryptionMode != 2)
                    {
                        ((Obj as TElPDFStream).Parent as TElPDFIndirect).XrefAdd();
                    }
                }
                else
                {
                    Result = false;
                }
            }
            else
            {
                if (Obj is TElPDFString)
                {
                    if (this.FHandler != null)
                    {
                        this.FHandler.EncryptObject(Obj);
                        if (((Obj as TElPDFString).Parent is TElPDFIndirect)
                            && this.FDecryptionMode != 2)
                        {
                            ((Obj as TElPDFString).Parent as TElPDFIndirect).XrefAdd();
                        }
                    }
                    else
                    {
                        Result = false;
                    }
                }
                else
                {
                    Result = false;
                }
            }

            return Result;
        }

        /// <summary>
        /// Collects the strings and streams reachable from a set of start objects and calls
        /// Callback on each one. The start set is the targets of root references from index Start
        /// onward, plus IncludeObjects, plus objects whose xref entries are marked added when
        /// IncludeModifiedObjects is set. Progress runs from 0 to about 45 while gathering and from
        /// 84 toward 100 during callbacks. A false from DoProgress aborts with 720901.
        /// </summary>
        protected internal void EnumerateStringsAndStreams(SBPDFCore.TSBPDFCallbackFunc Callback, bool IncludeStrings = true, bool IncludeStreams = true, int Start = 0, bool IncludeModifiedObjects = false,
            SBLists.ArrayList IncludeObjects = null, bool DecryptionMode = false)
        {
            // State tells CollectOpaqueObjects whether to gather strings, streams or both.
            CopyOptions State = default(CopyOptions);
            State.IncludeStrings = IncludeStrings;
            State.IncludeStreams = IncludeStreams;
            State.Document = this;

            TElPDFObject Obj = default(TElPDFObject);
            TElPDFRef Ref = default(TElPDFRef);
            TElPDFXrefEntry entry = default(TElPDFXrefEntry);
            SBLists.ArrayList VisitedList = default(SBLists.ArrayList), ObjList = default(SBLists.ArrayList);
            SBDictionary.TElHashSet visited = default(SBDictionary.TElHashSet), objects = default(SBDictionary.TElHashSet);
            int i = default(int);
            bool res = default(bool);

            VisitedList = new SBLists.ArrayList();
            ObjList = new SBLists.ArrayList();
            // visited removes duplicate start objects and objects removes duplicate collected
            // strings and streams. Both are copied into lists for indexed access.
            visited = new SBDictionary.TElHashSet();
            objects = new SBDictionary.TElHashSet();

            try
            {

                for (i = Start; i <= DocumentRoot.Count - 1; i++)
                {
                    if (DocumentRoot[i] is TElPDFRef)
                    {
                        Obj = UnwrapPDFObject(DocumentRoot[i]);
                        if (Obj != null)
                        {
                            visited.Add(Obj);
                        }
                    }

                    // With Start 0 and 100 root entries, the progress is 0 at the first entry and
                    // 99 * 45 / 100 = 44 at the last.
                    if (!DoProgress((int)((i * 45) / (DocumentRoot.Count - Start))))
                    {
                        throw new EElPDFDocumentError(720901, "Operation was interrupted by user");
                    }
                }

                if (IncludeObjects != null)
                {
                    for (i = 0; i <= IncludeObjects.Count - 1; i++)
                    {
                        Obj = IncludeObjects[i] as TElPDFObject;
                        Obj = UnwrapPDFObject(Obj);
                        if (Obj != null)
                        {
                            visited.Add(Obj);
                        }
                    }
                }

                if (IncludeModifiedObjects)
                {
                    // Only references whose indirect objects were marked with XrefAdd contribute
                    // here.
                    for (i = 0; i <= FPDFFile.Root.Count - 1; i++)
                    {
                        Obj = FPDFFile.Root[i];
                        if (Obj is TElPDFRef && (Obj as TElPDFRef).Obj != null && (Obj as TElPDFRef).Obj.XrefAdded())
                        {
                            Obj = (Obj as TElPDFRef).Obj.Obj;
                            if (Obj != null)
                            {
                                visited.Add(Obj);
                            }
                        }
                    }
                }

                // The set is emptied once copied; only VisitedList is used from here on.
                visited.CopyTo(VisitedList);
                visited.Clear();
                CollectOpaqueObjects(ref State, VisitedList, objects);

                // In decryption mode, objects stored inside object streams, identified by xref
                // entry type etObjStream, are removed from the collected set. FPDFFile's
                // decrypt-stream handler is then cleared, and InternalDecrypt reattaches it
                // afterwards in its non-zero modes.
                if (DecryptionMode)
                {
                    for (i = 0; i <= DocumentRoot.Count - 1; i++)
                    {
                        if (DocumentRoot[i] is TElPDFRef)
                        {
                            Ref = DocumentRoot[i] as TElPDFRef;
                            if (Ref.Obj != null)
                            {
                                entry = PDFFile.GetXRefEntry(Ref.ObjNumber, Ref.GenNumber);
                                if (entry != null && entry.EntryType == SBPDFCore.TPDFXrefEntryType.etObjStream)
                                {
                                    RemoveOpaqueObjects(ref State, objects, Ref.Obj.Obj);
                                }
                            }
                        }
                    }
                    FPDFFile.FOnDecryptStream = null;
                }

                // Each string or stream is passed to Callback, and a false result throws 720897.
                // With 50 objects, the progress after index 25 is 84 + 400 / 50 = 92.
                objects.CopyTo(ObjList);
                for (i = 0; i <= ObjList.Count - 1; i++)
                {
                    if (((ObjList[i] is TElPDFStream)
                        || ObjList[i] is TElPDFString) && Callback != null)
                    {
                        res = Callback(ObjList[i] as TElPDFObject);
                        if (!res)
                        {
                            throw new EElPDFDocumentError(720897, "Internal error {0}", "ElPDFDocument.EnumerateStringsAndStreams.1");
                        }
                        if (!DoProgress(84 + 16 * i / ObjList.Count))
                        {
                            throw new EElPDFDocumentError(720901, "Operation was interrupted by user");
                        }

                    }
                }
            }
            finally
            {
                // Frees all four temporary containers on every exit path, using the same
                // ref-object pattern as ExtractPagesInformation.
                object item = VisitedList;
                SBUtils.__Global.FreeAndNil(ref item);
                VisitedList = (SBLists.ArrayList)item;
                item = visited;
                SBUtils.__Global.FreeAndNil(ref item);
                visited = (SBDictionary.TElHashSet)item;
                item = ObjList;
                SBUtils.__Global.FreeAndNil(ref item);
                ObjList = (SBLists.ArrayList)item;
                item = objects;
                SBUtils.__Global.FreeAndNil(ref item);
                objects = (SBDictionary.TElHashSet)item;
            }
        }
    }
}
