/*
 * Reads and reshapes the PDF object tree behind TElPDFDocument for signing work. Two walkers
 * flatten Kids hierarchies into depth-first lists, and GetSignatureContentsObj uses one of them to
 * gather signature Contents strings plus the DigestValue strings that hang off those signatures.
 * NormalizeDocumentForMDP gives form default resources their own object when a page shares it and
 * writes the Legal attestation dictionary, while DocumentSupportsMDP returns false when the
 * catalog holds page templates. ExtractRevocationInfoFromDSS fills a revocation-info object from
 * the catalog's DSS dictionary. The remaining helpers free owned collections, report progress
 * through FOnProgress and supply temporary streams, and Reset chains the Clear methods to drop the
 * state of an opened document.
 */
using System;
using SBPDFCore;
using SBUtils;
using SBX509;

namespace Pdf
{
    // Summary:
    //     This component allows reading, writing and signing Portable Document Format (PDF) documents, implements all security versions supported by Adobe, including AES-256 (revision 5) introduced in Adobe Acrobat 9. PDFDocument covers all the basic classes of the Components class collection.
    public partial class TElPDFDocument : SBBaseClasses.TSBControlBase
    {
        /// <summary>
        /// Writes Size bytes of Buffer, starting at StartIndex, at the absolute position Offset,
        /// then moves the stream back to where it was. A caller writing sequentially can therefore
        /// patch an earlier region and carry on: for example, it can rewrite bytes at offset 100
        /// while the stream sits at 5000, and the next write still lands at 5000. The stream must
        /// support seeking, because Position is both read and set.
        /// </summary>
        protected internal void WriteChunkToStream(System.IO.Stream Stream, long Offset, byte[] Buffer, int StartIndex, int Size)
        {
            long OldPos;
            OldPos = Stream.Position;
            Stream.Position = Offset;
            SBStreams.__Global.StreamWrite(Stream, Buffer, (int)StartIndex, (int)Size);
            Stream.Position = OldPos;
        }

        /// <summary>
        /// Expands kids
        /// </summary>
        /// <param name="RootObj">The rootobj.</param>
        protected internal SBLists.ArrayList ExpandKids(SBPDFCore.TElPDFObject RootObj)
        {
            SBPDFCore.TElPDFObject o;
            SBPDFCore.TElPDFObject o1;
            int i, j;
            SBLists.ArrayList result = default(SBLists.ArrayList);
            // Returns RootObj followed by each dictionary reachable through nested Kids arrays, in
            // depth-first pre-order, with each dictionary listed once. When the unwrapped root is
            // not a dictionary, null comes back rather than an empty list. The list is created
            // here and handed to the caller.
            RootObj = SBPDFCore.__Global.UnwrapPDFObject(RootObj);
            if (!(RootObj is SBPDFCore.TElPDFDictionary))
            {
                return result;
            }

            result = new SBLists.ArrayList();
            try
            {
                result.Add(RootObj);
                j = 0;
                // j walks result while it grows, and each node's kids are inserted directly after
                // it, so they are visited next and the traversal is depth-first without recursion.
                // Example: root R with Kids [A, B], where A has Kids [C]. After R the list is R,
                // A, B; at A, C goes in at index 2, giving R, A, C, B.
                while (j < result.Count)
                {
                    // Every entry of result is a dictionary, because the root and each inserted
                    // kid are checked first, so this as-cast never yields null.
                    o = ((result[(int)j] as SBPDFCore.TElPDFDictionary).GetItemByName("Kids"));
                    o = SBPDFCore.__Global.UnwrapPDFObject(o);
                    if (o is SBPDFCore.TElPDFArray)
                    {
                        // n counts the kids already inserted for the current node, so the next kid
                        // lands after them at j + n + 1 and sibling order is kept. That index
                        // never exceeds Count, because j is below Count and exactly n items have
                        // been added after j.
                        int n = 0;
                        i = 0;
                        while (i < ((SBPDFCore.TElPDFArray)o).Count)
                        {
                            o1 = ((SBPDFCore.TElPDFArray)o)[(int)i];
                            o1 = SBPDFCore.__Global.UnwrapPDFObject(o1);
                            // The IndexOf check against the whole list skips dictionaries already
                            // collected, so a Kids cycle or a node shared by two parents is not
                            // visited twice. Non-dictionary entries are dropped. IndexOf scans
                            // linearly, so the cost grows with the square of the node count.
                            if ((o1 is SBPDFCore.TElPDFDictionary) && (result.IndexOf(o1) < 0))
                            {
                                result.Insert(j + n + 1, o1);
                                n++;
                            }

                            i++;
                        }
                    }

                    j++;
                }
            }
            catch (Exception)
            {
                // On failure the partly built list is freed before the exception is rethrown, so
                // the caller never receives a partial list.
                object __tempObject0 = result;
                SBUtils.__Global.FreeAndNil(ref __tempObject0);
                result = (SBLists.ArrayList)__tempObject0;
                throw;
            }

            return result;
        }

        /// <summary>
        /// Replaces the contents of F with the given fields plus their descendant dictionaries
        /// reached through Kids, in depth-first pre-order and without duplicates. The work happens
        /// in place, so the caller keeps its own list object. Each entry of F must be a dictionary;
        /// a non-dictionary entry makes the as-cast yield null and GetItemByName then throws.
        /// Example: F = [A, X], where A.Kids = [B] and B.Kids = [C], becomes [A, B, C, X].
        /// </summary>
        protected internal void ExpandFields(SBLists.ArrayList F)
        {
            SBLists.ArrayList tmpList = new SBLists.ArrayList();
            try
            {
                SBPDFCore.TElPDFObject fld, o;
                int i, j;
                {
                    int stopVar__ = F.Count - 1;
                    i = 0;
                    if (i <= stopVar__)
                    {
                        do
                        {
                            // F is copied into tmpList and then emptied, so F can be rebuilt in
                            // visit order while tmpList serves as the growing work queue.
                            tmpList.Add(F[i]);
                            i++;
                        } while (!(i > stopVar__));
                    }
                }

                F.Clear();
                j = 0;
                while (tmpList.Count > j)
                {
                    fld = ((tmpList[(int)j] as SBPDFCore.TElPDFDictionary).GetItemByName("Kids"));
                    fld = SBPDFCore.__Global.UnwrapPDFObject(fld);
                    if (fld is SBPDFCore.TElPDFArray)
                    {
                        {
                            int stopVar__ = (int)(((SBPDFCore.TElPDFArray)fld).Count - 1);
                            int n = 0;
                            i = 0;
                            if (i <= stopVar__)
                            {
                                do
                                {
                                    o = ((SBPDFCore.TElPDFArray)fld)[(int)i];
                                    o = SBPDFCore.__Global.UnwrapPDFObject(o);
                                    // Kids are tested only against F, the nodes already visited,
                                    // so a kid still waiting further down tmpList can be queued a
                                    // second time. A kid that is already in F is never queued
                                    // again, which ends a Kids cycle once its nodes have been
                                    // visited.
                                    if ((o is SBPDFCore.TElPDFDictionary) && (F.IndexOf(o) < 0))
                                    {
                                        // When the slot after the current node plus n lies beyond
                                        // the end of tmpList, the kid is appended instead of
                                        // inserted, so Insert is never given an index past Count.
                                        if ((n + 1) > (tmpList.Count - j))
                                        {
                                            tmpList.Add(o);
                                        }
                                        else
                                        {
                                            tmpList.Insert(n + 1 + j, o);
                                        }
                                        n++;
                                    }

                                    i++;
                                } while (!(i > stopVar__));
                            }
                        }
                    }

                    // A node reached through two paths can sit in tmpList more than once, but it
                    // is added to F only on its first visit. Example: F = [A, B] with A.Kids = [B]
                    // gives tmpList A, B, B and F = [A, B].
                    if (F.IndexOf(tmpList[(int)j]) < 0)
                    {
                        F.Add(tmpList[(int)j]);
                    }

                    j++;
                }
            }
            finally
            {
                object __tempObject1 = tmpList;
                SBUtils.__Global.FreeAndNil(ref __tempObject1);
                tmpList = (SBLists.ArrayList)__tempObject1;
            }
        }

        /// <summary>
        /// Fills List with the Contents strings of the document's signatures, then appends the
        /// DigestValue strings found in the Reference arrays of those signature dictionaries. List
        /// is cleared first, and its entries are the PDF string objects taken from the tree, not
        /// copies. For an unencrypted file the catalog is followed key by key. For an encrypted
        /// one, each object in FPDFFile.Root is scanned and classified instead.
        /// </summary>
        protected internal void GetSignatureContentsObj(SBLists.ArrayList List)
        {
            SBPDFCore.TElPDFObject o, fld, fldT, rootRef;
            SBPDFCore.TElPDFArray fldList;
            SBLists.ArrayList fieldsArray, refArray;
            string s = null;
            int i, j;
            List.Clear();
            if (!FEncrypted)
            {
                // The catalog is reached only through a trailer Root entry that is a reference
                // whose target is loaded and is a dictionary; otherwise nothing is collected in
                // this branch.
                rootRef = FPDFFile.Trailer.GetItemByName("Root");
                if ((rootRef != null) && (rootRef is SBPDFCore.TElPDFRef) && (((SBPDFCore.TElPDFRef)rootRef).Obj != null) && (((SBPDFCore.TElPDFRef)rootRef).Obj.Obj is SBPDFCore.TElPDFDictionary))
                {
                    // The usage-rights signature sits under Perms/UR3. Its Contents is not
                    // unwrapped, so it is collected only when stored directly as a string.
                    o = ((((SBPDFCore.TElPDFRef)rootRef).Obj.Obj as SBPDFCore.TElPDFDictionary).GetItemByName("Perms"));
                    o = SBPDFCore.__Global.UnwrapPDFObject(o);
                    if ((o != null) && (o is SBPDFCore.TElPDFDictionary))
                    {
                        o = ((o as SBPDFCore.TElPDFDictionary).GetItemByName("UR3"));
                        o = SBPDFCore.__Global.UnwrapPDFObject(o);
                        if (o is SBPDFCore.TElPDFDictionary)
                        {
                            o = ((o as SBPDFCore.TElPDFDictionary).GetItemByName("Contents"));
                            if (o is SBPDFCore.TElPDFString)
                            {
                                List.Add(o);
                            }
                        }
                    }

                    // Form fields come from AcroForm/Fields. ExpandFields then adds their Kids, so
                    // that signature fields nested below non-terminal fields are also examined.
                    o = ((((SBPDFCore.TElPDFRef)rootRef).Obj.Obj as SBPDFCore.TElPDFDictionary).GetItemByName("AcroForm"));
                    o = SBPDFCore.__Global.UnwrapPDFObject(o);
                    if ((o != null) && (o is SBPDFCore.TElPDFDictionary))
                    {
                        o = ((o as SBPDFCore.TElPDFDictionary).GetItemByName("Fields"));
                        o = SBPDFCore.__Global.UnwrapPDFObject(o);
                        if (o is SBPDFCore.TElPDFArray)
                        {
                            fldList = (SBPDFCore.TElPDFArray)o;
                            fieldsArray = new SBLists.ArrayList();
                            try
                            {
                                {
                                    int stopVar__ = (int)(fldList.Count - 1);
                                    i = 0;
                                    if (i <= stopVar__)
                                    {
                                        do
                                        {
                                            // Entries of Fields that do not unwrap to dictionaries
                                            // are dropped here, which meets ExpandFields' need for
                                            // dictionary entries only.
                                            o = SBPDFCore.__Global.UnwrapPDFObject(fldList[(int)i]);
                                            if (o is SBPDFCore.TElPDFDictionary)
                                            {
                                                fieldsArray.Add(o);
                                            }

                                            i++;
                                        } while (!(i > stopVar__));
                                    }
                                }

                                ExpandFields(fieldsArray);
                                {
                                    int stopVar__ = fieldsArray.Count - 1;
                                    i = 0;
                                    if (i <= stopVar__)
                                    {
                                        do
                                        {
                                            fld = (SBPDFCore.TElPDFObject)fieldsArray[(int)i];
                                            fld = SBPDFCore.__Global.UnwrapPDFObject(fld);
                                            if (fld is SBPDFCore.TElPDFDictionary)
                                            {
                                                fldT = ((fld as SBPDFCore.TElPDFDictionary).GetItemByName("FT"));
                                                // The field type name is lowered before the
                                                // comparison, so Sig matches regardless of case. The
                                                // signature dictionary is the field's V value, and a
                                                // signature field without a V dictionary contributes
                                                // nothing.
                                                if ((fldT is SBPDFCore.TElPDFName) && (SBStrUtils.__Global.StringToLowerInvariant(((SBPDFCore.TElPDFName)fldT).Name) == "sig"))
                                                {
                                                    o = ((fld as SBPDFCore.TElPDFDictionary).GetItemByName("V"));
                                                    o = SBPDFCore.__Global.UnwrapPDFObject(o);
                                                    if (o is SBPDFCore.TElPDFDictionary)
                                                    {
                                                        o = ((o as SBPDFCore.TElPDFDictionary).GetItemByName("Contents"));
                                                        if (o is SBPDFCore.TElPDFString)
                                                        {
                                                            List.Add(o);
                                                        }
                                                    }
                                                }
                                            }

                                            i++;
                                        } while (!(i > stopVar__));
                                    }
                                }
                            }
                            finally
                            {
                                object __tempObject2 = fieldsArray;
                                SBUtils.__Global.FreeAndNil(ref __tempObject2);
                                fieldsArray = (SBLists.ArrayList)__tempObject2;
                            }
                        }
                    }
                }
            }
            else
            {
                try
                {
                    {
                        // Each entry of FPDFFile.Root is examined. References are followed to
                        // their loaded object and indirect wrappers are unwrapped. A failure while
                        // resolving a reference goes to DefaultExceptionHandler: if it returns
                        // true the exception propagates, otherwise the object is treated as null
                        // and skipped.
                        int stopVar__ = (int)(FPDFFile.Root.Count - 1);
                        i = 0;
                        if (i <= stopVar__)
                        {
                            do
                            {
                                o = ((SBPDFCore.TElPDFObject)FPDFFile.Root[(int)i]);
                                if (o is SBPDFCore.TElPDFRef)
                                {
                                    try
                                    {
                                        if (((SBPDFCore.TElPDFRef)o).Obj != null)
                                        {
                                            o = ((SBPDFCore.TElPDFRef)o).Obj.Obj;
                                        }
                                        else
                                        {
                                            o = null;
                                        }
                                    }
                                    catch (Exception E)
                                    {
                                        if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
                                        {
                                            throw;
                                        }

                                        o = null;
                                    }
                                }
                                else if (o is SBPDFCore.TElPDFIndirect)
                                {
                                    o = ((SBPDFCore.TElPDFIndirect)o).Obj;
                                }

                                if (o is SBPDFCore.TElPDFDictionary)
                                {
                                    bool skip = false;
                                    // The object is classified by its Type name, falling back to
                                    // FT when Type is absent or empty; s then decides which of the
                                    // checks below apply.
                                    s = SBPDFCore.__Global.GetNameObjectFromDictionary((o as SBPDFCore.TElPDFDictionary), "Type", "", false);
                                    if (string.IsNullOrEmpty(s))
                                    {
                                        s = SBPDFCore.__Global.GetNameObjectFromDictionary((o as SBPDFCore.TElPDFDictionary), "FT", "", false);
                                    }

                                    // For the catalog, the search moves to its Perms dictionary,
                                    // and s is emptied so that the UR3 step below runs on Perms. A
                                    // catalog whose Perms is not stored directly as a dictionary
                                    // is skipped, because Perms and UR3 are read here without
                                    // UnwrapPDFObject.
                                    if (SBStrUtils.__Global.CompareStr(s, "Catalog") == 0)
                                    {
                                        o = ((o as SBPDFCore.TElPDFDictionary).GetItemByName("Perms"));
                                        if (!(o is SBPDFCore.TElPDFDictionary))
                                        {
                                            skip = true;
                                        }
                                        else
                                        {
                                            s = "";
                                        }
                                    }

                                    // With no type name (an untyped dictionary, or the catalog's
                                    // Perms), a UR3 entry, when present, must be a dictionary. It
                                    // then becomes the candidate and is classified by its own
                                    // Type. A dictionary with no UR3 is tested as it stands.
                                    if (!skip && string.IsNullOrEmpty(s))
                                    {
                                        fldT = ((o as SBPDFCore.TElPDFDictionary).GetItemByName("UR3"));
                                        if (fldT != null)
                                        {
                                            if (!(fldT is SBPDFCore.TElPDFDictionary))
                                            {
                                                skip = true;
                                            }
                                            else
                                            {
                                                o = fldT;
                                                s = SBPDFCore.__Global.GetNameObjectFromDictionary((o as SBPDFCore.TElPDFDictionary), "Type", "", false);
                                            }
                                        }
                                    }

                                    // A candidate counts as a signature when its type is Sig or
                                    // DocTimeStamp, or, whatever its type, when it carries both
                                    // SubFilter and ByteRange. Its Contents is collected only if
                                    // it is a string. Example: an untyped dictionary with
                                    // SubFilter, ByteRange and a string Contents qualifies; one
                                    // with ByteRange alone does not.
                                    if (!skip && ((SBStrUtils.__Global.CompareStr(s, "Sig") == 0) || (SBStrUtils.__Global.CompareStr(s, "DocTimeStamp") == 0) || ((o as SBPDFCore.TElPDFDictionary).GetItemByName("SubFilter") != null && (o as SBPDFCore.TElPDFDictionary).GetItemByName("ByteRange") != null)))
                                    {
                                        o = ((o as SBPDFCore.TElPDFDictionary).GetItemByName("Contents"));
                                        if (o is SBPDFCore.TElPDFString)
                                        {
                                            List.Add(o);
                                        }
                                    }
                                }

                                i++;
                            } while (!(i > stopVar__));
                        }
                    }
                }
                finally
                {
                    SBUtils.__Global.ReleaseString(ref s);
                }
            }

            // Digest strings are gathered in refArray and appended only after the scan, so List
            // ends with all Contents strings first and all digest strings after them. Example:
            // signatures S1 and S2, where S1's Reference array holds two dictionaries with
            // DigestValue, give Contents1, Contents2, Digest1a, Digest1b.
            refArray = new SBLists.ArrayList();
            try
            {
                // The bound is fixed before the loop and digests are appended only afterwards, so
                // the DigestValue strings are never examined for a Parent Reference array
                // themselves.
                int stopVar__ = List.Count - 1;
                i = 0;
                if (i <= stopVar__)
                {
                    do
                    {
                        if (List[(int)i] is SBPDFCore.TElPDFString)
                        {
                            // The string's Parent is the dictionary that holds the Contents entry.
                            // Its Reference array, when present, is scanned for dictionaries whose
                            // DigestValue is stored directly as a string.
                            o = (((SBPDFCore.TElPDFString)List[(int)i]).Parent);
                            if (o is SBPDFCore.TElPDFDictionary)
                            {
                                o = SBPDFCore.__Global.GetArrayObjectFromDictionary((o as SBPDFCore.TElPDFDictionary), "Reference", false);
                                if (o is SBPDFCore.TElPDFArray)
                                {
                                    fldList = (SBPDFCore.TElPDFArray)o;
                                    int stopVar2__ = (int)(fldList.Count - 1);
                                    j = 0;
                                    if (j <= stopVar2__)
                                    {
                                        do
                                        {
                                            o = (fldList[(int)j]);
                                            o = SBPDFCore.__Global.UnwrapPDFObject(o);
                                            if (o is SBPDFCore.TElPDFDictionary)
                                            {
                                                fld = ((o as SBPDFCore.TElPDFDictionary).GetItemByName("DigestValue"));
                                                if (fld is SBPDFCore.TElPDFString)
                                                {
                                                    refArray.Add(fld);
                                                }
                                            }

                                            j++;
                                        } while (!(j > stopVar2__));
                                    }
                                }
                            }
                        }

                        i++;
                    } while (!(i > stopVar__));
                }

                {
                    stopVar__ = refArray.Count - 1;
                    i = 0;
                    if (i <= stopVar__)
                    {
                        do
                        {
                            List.Add(refArray[(int)i]);
                            i++;
                        } while (!(i > stopVar__));
                    }
                }
            }
            finally
            {
                object __tempObject3 = refArray;
                SBUtils.__Global.FreeAndNil(ref __tempObject3);
                refArray = (SBLists.ArrayList)__tempObject3;
            }
        }

        /// <summary>
        /// Does the progress
        /// </summary>
        /// <param name="Percent">Percent of completion.</param>
        protected internal bool DoProgress(int Percent)
        {
            // Raises FOnProgress with Percent and returns true to carry on, or false when the
            // handler set its flag. The flag starts false, so with no handler attached the result
            // is always true. Example: a handler that sets the flag at 40 makes DoProgress(40)
            // return false.
            bool result = false;
            if (FOnProgress != null)
            {
                FOnProgress(this, (int)Percent, ref result);
            }

            bool __tempValue0 = !result;
            return __tempValue0;
        }

        /// <summary>
        /// Places the working stream in FTempStream. Both fields are reset first, so a handler
        /// starts from null and false and may supply its own stream together with its own
        /// FDestroyTempStream value. If it leaves the stream null, a MemoryStream is created and
        /// FDestroyTempStream is set to true. The fields are overwritten, not disposed, so a stream
        /// left there from an earlier call is no longer referenced by this object.
        /// </summary>
        protected internal System.IO.Stream CreateTemporaryStream()
        {
            System.IO.Stream result = null;
            FDestroyTempStream = false;
            FTempStream = null;
            if (FOnCreateTemporaryStream != null)
            {
                FOnCreateTemporaryStream(this, ref FTempStream, ref FDestroyTempStream);
            }

            if (FTempStream == null)
            {
                FTempStream = new System.IO.MemoryStream();
                FDestroyTempStream = true;
            }

            result = FTempStream;
            return result;
        }

        /// <summary>
        /// Frees each requirement object, then empties FDocumentRequirements. Each slot is set to
        /// null before its element is freed, so the list never holds a freed object. On an empty
        /// list the bound is -1 and the loop body is skipped.
        /// </summary>
        protected internal void ClearDocumentRequirements()
        {
            TElPDFRequirement element;
            int i;
            {
                int stopVar__ = FDocumentRequirements.Count - 1;
                i = 0;
                if (i <= stopVar__)
                {
                    do
                    {
                        element = (TElPDFRequirement)FDocumentRequirements[(int)i];
                        FDocumentRequirements[(int)i] = null;
                        object __tempObject4 = element;
                        SBUtils.__Global.FreeAndNil(ref __tempObject4);
                        element = (TElPDFRequirement)__tempObject4;
                        i++;
                    } while (!(i > stopVar__));
                }
            }

            FDocumentRequirements.Clear();
        }

        /// <summary>
        /// Same pattern for FPageInfos: each page info is freed and its slot nulled, then the list
        /// is emptied, so page infos built for an earlier document are gone.
        /// </summary>
        protected internal void ClearPageInfos()
        {
            TElPDFPageInfo element;
            int i;
            {
                int stopVar__ = FPageInfos.Count - 1;
                i = 0;
                if (i <= stopVar__)
                {
                    do
                    {
                        element = (TElPDFPageInfo)FPageInfos[(int)i];
                        FPageInfos[(int)i] = null;
                        object __tempObject5 = element;
                        SBUtils.__Global.FreeAndNil(ref __tempObject5);
                        element = (TElPDFPageInfo)__tempObject5;
                        i++;
                    } while (!(i > stopVar__));
                }
            }

            FPageInfos.Clear();
        }

        /// <summary>
        /// Same pattern for FEmptySigFields: each signature-info object is freed after its slot is
        /// nulled, then the list is emptied.
        /// </summary>
        protected internal void ClearEmptySignatureFields()
        {
            TElPDFSignatureInfo element;
            int i;
            {
                int stopVar__ = FEmptySigFields.Count - 1;
                i = 0;
                if (i <= stopVar__)
                {
                    do
                    {
                        element = (TElPDFSignatureInfo)FEmptySigFields[(int)i];
                        FEmptySigFields[(int)i] = null;
                        object __tempObject6 = element;
                        SBUtils.__Global.FreeAndNil(ref __tempObject6);
                        element = (TElPDFSignatureInfo)__tempObject6;
                        i++;
                    } while (!(i > stopVar__));
                }
            }

            FEmptySigFields.Clear();
        }

        /// <summary>
        /// Handlers are freed only when FOwnActivatedSecurityHandlers is set, and FHandler is
        /// cleared along with them. When the flag is false, the list is only emptied, the handler
        /// objects are not freed here and FHandler is left as it is.
        /// </summary>
        protected internal void ClearActivatedSecurityHandlers()
        {
            TElPDFSecurityHandler element;
            int i;
            if (FOwnActivatedSecurityHandlers)
            {
                FHandler = null;
                {
                    int stopVar__ = FActivatedSecurityHandlers.Count - 1;
                    i = 0;
                    if (i <= stopVar__)
                    {
                        do
                        {
                            element = (TElPDFSecurityHandler)FActivatedSecurityHandlers[(int)i];
                            FActivatedSecurityHandlers[(int)i] = null;
                            object __tempObject7 = element;
                            SBUtils.__Global.FreeAndNil(ref __tempObject7);
                            element = (TElPDFSecurityHandler)__tempObject7;
                            i++;
                        } while (!(i > stopVar__));
                    }
                }
            }

            FActivatedSecurityHandlers.Clear();
        }

        /// <summary>
        /// Drops the state of an opened document. Close(false) runs first, then signature records,
        /// counters and flags are reset and the owned collections are freed through the Clear
        /// methods. FOpened, FEncrypted and FDecrypted all end false.
        /// ClearActivatedSecurityHandlers frees handlers only when they are owned, but the
        /// activated list is empty afterwards either way.
        /// </summary>
        protected internal void Reset()
        {
            Close(false);
            ClearSignatures();
            ClearRemovedSignatures();
            FLastObjectNum = 0;
            FUsedSignatureNames.Clear();
            FEncrypted = false;
            FDecrypted = false;
            FDecryptedObjectsCount = 0;
            FSignAndEncrypt = false;
            FOpened = false;
            FSignatureUpdatePerformed = false;
            FDocChangedBySecHandler = false;
            FAutoUpdatePDFUAStructureTagging = false;
            ClearActivatedSecurityHandlers();
            ClearDocumentRequirements();
            ClearPageInfos();
            ClearEmptySignatureFields();
            ClearAttachedFiles();
            FRemovedAttachedFiles.Clear();
            FDSSRevocationInfo.Clear();
        }

        /// <summary>
        /// Returns false only when the catalog's Names dictionary holds a Templates dictionary
        /// whose Names array is non-empty. A missing catalog, Names, Templates or Names array, or
        /// an empty array, gives true. Example: a Templates Names array with two entries makes the
        /// result false.
        /// </summary>
        protected internal bool DocumentSupportsMDP()
        {
            SBPDFCore.TElPDFDictionary docCat;
            SBPDFCore.TElPDFObject namesCat, templ, tmpObj;
            bool result = true;
            docCat = GetDocumentCatalog();
            if (docCat != null)
            {
                namesCat = docCat.GetItemByName("Names");
                namesCat = SBPDFCore.__Global.UnwrapPDFObject(namesCat);
                if (namesCat is SBPDFCore.TElPDFDictionary)
                {
                    templ = ((namesCat as SBPDFCore.TElPDFDictionary).GetItemByName("Templates"));
                    templ = SBPDFCore.__Global.UnwrapPDFObject(templ);
                    if (templ is SBPDFCore.TElPDFDictionary)
                    {
                        tmpObj = ((templ as SBPDFCore.TElPDFDictionary).GetItemByName("Names"));
                        tmpObj = SBPDFCore.__Global.UnwrapPDFObject(tmpObj);
                        if ((tmpObj is SBPDFCore.TElPDFArray) && (((SBPDFCore.TElPDFArray)tmpObj).Count > 0))
                        {
                            result = false;
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Separates the AcroForm default resources from any page resources they share, writes the
        /// Legal content-attestation dictionary when FLegalContentAttestation.FInclude is set, and
        /// sets PromptReassemble on files marked as using hybrid cross-references. The page scan
        /// records, for each page, its Resources entry when that entry is an indirect reference.
        /// </summary>
        protected internal void NormalizeDocumentForMDP()
        {
            SBPDFCore.TElPDFDictionary pageDict, legalDict;
            SBPDFCore.TElPDFObject obj1, obj2, currRef, acForm;
            SBLists.ArrayList arrayOfPageRefs;
            bool bFound;
            int ObjID, ObjGen;
            ObjID = (int)0;
            ObjGen = (int)0;
            arrayOfPageRefs = new SBLists.ArrayList();
            try
            {
                {
                    int stopVar__ = PageInfoCount - 1;
                    int i = 0;
                    if (i <= stopVar__)
                    {
                        do
                        {
                            pageDict = this[i].FPageObj;
                            currRef = pageDict.GetItemByName("Resources");
                            // A page without its own Resources inherits them from the nearest
                            // ancestor in the Parent chain that has one. The walk stops at the
                            // first non-dictionary parent or at one already visited.
                            if (currRef == null)
                            {
                                obj1 = ((pageDict.GetItemByName("Parent")));
                                System.Collections.Generic.HashSet<SBPDFCore.TElPDFObject> walkedNodes = new System.Collections.Generic.HashSet<SBPDFCore.TElPDFObject>();
                                while (obj1 != null)
                                {
                                    obj1 = SBPDFCore.__Global.UnwrapPDFObject(obj1);
                                    if (obj1 is SBPDFCore.TElPDFDictionary && walkedNodes.Add(obj1))
                                    {
                                        obj2 = ((obj1 as SBPDFCore.TElPDFDictionary).GetItemByName("Resources"));
                                        if (obj2 != null)
                                        {
                                            currRef = obj2;
                                            break;
                                        }
                                        else
                                        {
                                            obj1 = ((obj1 as SBPDFCore.TElPDFDictionary).GetItemByName("Parent"));
                                        }
                                    }
                                    else
                                    {
                                        break;
                                    }
                                }
                            }

                            // Only indirect references are kept, since the match below compares
                            // object and generation numbers. A page whose Resources are inline, or
                            // absent all the way up the Parent chain, adds nothing. Example: page
                            // 1 with Resources 12 0 R and page 2 inheriting 12 0 R from its parent
                            // both add a reference to object 12.
                            if (currRef is SBPDFCore.TElPDFRef)
                            {
                                arrayOfPageRefs.Add(currRef);
                            }

                            i++;
                        } while (!(i > stopVar__));
                    }
                }

                // Extract default resources of the AcroForm from Trailer
                currRef = FPDFFile.Trailer.GetItemByName("Root");
                if ((currRef != null) && (currRef is SBPDFCore.TElPDFRef) && (((SBPDFCore.TElPDFRef)currRef).Obj != null) && (((SBPDFCore.TElPDFRef)currRef).Obj.Obj is SBPDFCore.TElPDFDictionary))
                {
                    acForm = ((((SBPDFCore.TElPDFRef)currRef).Obj.Obj as SBPDFCore.TElPDFDictionary).GetItemByName("AcroForm"));
                    acForm = SBPDFCore.__Global.UnwrapPDFObject(acForm);
                    if (acForm is SBPDFCore.TElPDFDictionary)
                    {
                        obj1 = ((acForm as SBPDFCore.TElPDFDictionary).GetItemByName("DR"));
                        bFound = false;
                        // DR is compared against each collected page reference by object and
                        // generation number. A DR stored directly as a dictionary is never matched
                        // and is left alone.
                        if (obj1 is SBPDFCore.TElPDFRef)
                        {
                            int stopVar__ = arrayOfPageRefs.Count - 1;
                            int i = 0;
                            if (i <= stopVar__)
                            {
                                do
                                {
                                    if ((((SBPDFCore.TElPDFRef)arrayOfPageRefs[i]).ObjNumber == ((SBPDFCore.TElPDFRef)obj1).ObjNumber) && (((SBPDFCore.TElPDFRef)arrayOfPageRefs[i]).GenNumber == ((SBPDFCore.TElPDFRef)obj1).GenNumber))
                                    {
                                        bFound = true;
                                        break;
                                    }

                                    i++;
                                } while (!(i > stopVar__));
                            }
                        }

                        // On a match, a copy of the DR dictionary becomes a new indirect object
                        // and AcroForm/DR is pointed at it. Example: with page Resources and DR
                        // both 12 0 R, DR becomes a reference to the object number returned in
                        // ObjID, while the pages keep 12 0 R.
                        if (bFound)
                        {
                            obj1 = SBPDFCore.__Global.UnwrapPDFObject(obj1);
                            if (obj1 is SBPDFCore.TElPDFDictionary)
                            {
                                pageDict = ((SBPDFCore.TElPDFDictionary)((obj1 as SBPDFCore.TElPDFDictionary).CreateCopy()));
                                CreateIndirectObject(pageDict, ref ObjID, ref ObjGen);
                                (acForm as SBPDFCore.TElPDFDictionary).SetItemByName("DR", CreateReference((int)ObjID, (int)ObjGen));
                            }
                        }
                    }
                }
            }
            finally
            {
                object __tempObject8 = arrayOfPageRefs;
                SBUtils.__Global.FreeAndNil(ref __tempObject8);
                arrayOfPageRefs = (SBLists.ArrayList)__tempObject8;
            }

            // Ensures the catalog has a Legal dictionary, creating one as a new indirect object
            // when absent. Each attestation count is written only when it is zero or more, so a
            // negative value leaves that key untouched. Example: FJavascriptActions = 2 writes
            // JavaScriptActions 2, while -1 writes nothing for it.
            if (FLegalContentAttestation.FInclude)
            {
                legalDict = GetDocumentCatalog();
                if (legalDict != null)
                {
                    pageDict = SBPDFCore.__Global.GetDictionaryObjectFromDictionary(legalDict, "Legal", false);
                    if (pageDict == null)
                    {
                        pageDict = new SBPDFCore.TElPDFDictionary(FPDFFile);
                        CreateIndirectObject(pageDict, ref ObjID, ref ObjGen);
                        legalDict.SetItemByName("Legal", CreateReference(ObjID, ObjGen));
                    }

                    if (FLegalContentAttestation.FJavascriptActions >= 0)
                    {
                        pageDict.AddInt("JavaScriptActions", FLegalContentAttestation.FJavascriptActions, true);
                    }

                    if (FLegalContentAttestation.FLaunchActions >= 0)
                    {
                        pageDict.AddInt("LaunchActions", FLegalContentAttestation.FLaunchActions, true);
                    }

                    if (FLegalContentAttestation.FURIActions >= 0)
                    {
                        pageDict.AddInt("URIActions", FLegalContentAttestation.FURIActions, true);
                    }

                    if (FLegalContentAttestation.FMovieActions >= 0)
                    {
                        pageDict.AddInt("MovieActions", FLegalContentAttestation.FMovieActions, true);
                    }

                    if (FLegalContentAttestation.FSoundActions >= 0)
                    {
                        pageDict.AddInt("SoundActions", FLegalContentAttestation.FSoundActions, true);
                    }

                    if (FLegalContentAttestation.FHideAnnotationActions >= 0)
                    {
                        pageDict.AddInt("HideAnnotationActions", FLegalContentAttestation.FHideAnnotationActions, true);
                    }

                    if (FLegalContentAttestation.FGoToRemoteActions >= 0)
                    {
                        pageDict.AddInt("GoToRemoteActions", FLegalContentAttestation.FGoToRemoteActions, true);
                    }

                    if (FLegalContentAttestation.FAlternateImages >= 0)
                    {
                        pageDict.AddInt("AlternateImages", FLegalContentAttestation.FAlternateImages, true);
                    }

                    if (FLegalContentAttestation.FExternalStreams >= 0)
                    {
                        pageDict.AddInt("ExternalStreams", FLegalContentAttestation.FExternalStreams, true);
                    }

                    if (FLegalContentAttestation.FTrueTypeFonts >= 0)
                    {
                        pageDict.AddInt("TrueTypeFonts", FLegalContentAttestation.FTrueTypeFonts, true);
                    }

                    if (FLegalContentAttestation.FExternalRefXObjects >= 0)
                    {
                        pageDict.AddInt("ExternalRefXobjects", FLegalContentAttestation.FExternalRefXObjects, true);
                    }

                    if (FLegalContentAttestation.FExternalOPIDicts >= 0)
                    {
                        pageDict.AddInt("ExternalOPIdicts", FLegalContentAttestation.FExternalOPIDicts, true);
                    }

                    if (FLegalContentAttestation.FNonEmbeddedFonts >= 0)
                    {
                        pageDict.AddInt("NonEmbeddedFonts", FLegalContentAttestation.FNonEmbeddedFonts, true);
                    }

                    if (FLegalContentAttestation.FDevDepGSOP >= 0)
                    {
                        pageDict.AddInt("DevDepGS_OP", FLegalContentAttestation.FDevDepGSOP, true);
                    }

                    if (FLegalContentAttestation.FDevDepGSHT >= 0)
                    {
                        pageDict.AddInt("DevDepGS_HT", FLegalContentAttestation.FDevDepGSHT, true);
                    }

                    if (FLegalContentAttestation.FDevDepGSTR >= 0)
                    {
                        pageDict.AddInt("DevDepGS_TR", FLegalContentAttestation.FDevDepGSTR, true);
                    }

                    if (FLegalContentAttestation.FDevDepGSUCR >= 0)
                    {
                        pageDict.AddInt("DevDepGS_UCR", FLegalContentAttestation.FDevDepGSUCR, true);
                    }

                    if (FLegalContentAttestation.FDevDepGSBG >= 0)
                    {
                        pageDict.AddInt("DevDepGS_BG", FLegalContentAttestation.FDevDepGSBG, true);
                    }

                    if (FLegalContentAttestation.FDevDepGSFL >= 0)
                    {
                        pageDict.AddInt("DevDepGS_FL", FLegalContentAttestation.FDevDepGSFL, true);
                    }

                    if (FLegalContentAttestation.FAnnotations >= 0)
                    {
                        pageDict.AddInt("Annotations", FLegalContentAttestation.FAnnotations, true);
                    }

                    // OptionalContent is written only when true; a false setting neither writes
                    // nor overwrites the key.
                    if (FLegalContentAttestation.FOptionalContent)
                    {
                        pageDict.AddBoolean("OptionalContent", FLegalContentAttestation.FOptionalContent, true);
                    }

                    // Attestation is written with binary string encoding only when non-empty; a
                    // null or empty FAttestation leaves the key untouched.
                    if ((FLegalContentAttestation.FAttestation != null ? FLegalContentAttestation.FAttestation.Length : 0) > 0)
                    {
                        pageDict.AddString("Attestation", FLegalContentAttestation.FAttestation, SBPDFCore.TPDFStringEncoding.seBinary, true);
                    }
                }
            }

            // The flag is set after all the changes above, so it applies to files marked as using
            // hybrid cross-references whether or not anything was rewritten.
            if (FPDFFile.HybridXRefUsed)
            {
                FPDFFile.PromptReassemble = true;
            }
        }

        /// <summary>
        /// Frees each removed-signature record, nulling its slot first as the other Clear methods
        /// do, then empties FRemovedSignatures.
        /// </summary>
        protected internal void ClearRemovedSignatures()
        {
            TElPDFRemovedSignatureInfo element;
            int i;
            {
                int stopVar__ = FRemovedSignatures.Count - 1;
                i = 0;
                if (i <= stopVar__)
                {
                    do
                    {
                        element = (TElPDFRemovedSignatureInfo)FRemovedSignatures[(int)i];
                        FRemovedSignatures[(int)i] = null;
                        object __tempObject9 = element;
                        SBUtils.__Global.FreeAndNil(ref __tempObject9);
                        element = (TElPDFRemovedSignatureInfo)__tempObject9;
                        i++;
                    } while (!(i > stopVar__));
                }
            }

            FRemovedSignatures.Clear();
        }

        /// <summary>
        /// Adapter with the file-level progress signature that re-raises FOnProgress with this
        /// document as sender. Cancel is passed by reference unchanged, so the value the handler
        /// sets goes straight back to the caller, unlike DoProgress, which returns the inverse.
        /// Without a handler, Cancel keeps its incoming value.
        /// </summary>
        protected internal void HandlePDFFileProgress(object Sender, int Percent, ref bool Cancel)
        {
            if (FOnProgress != null)
            {
                FOnProgress(this, (int)Percent, ref Cancel);
            }
        }

        /// <summary>
        /// Frees the attachment objects held in both FAttachedFiles and FRemovedAttachedFiles,
        /// nulling each slot before freeing, then empties both lists.
        /// </summary>
        protected internal void ClearAttachedFiles()
        {
            TElPDFFileAttachment file;
            int i;
            {
                int stopVar__ = FAttachedFiles.Count - 1;
                i = 0;
                if (i <= stopVar__)
                {
                    do
                    {
                        file = (TElPDFFileAttachment)FAttachedFiles[(int)i];
                        FAttachedFiles[(int)i] = null;
                        object __tempObject10 = file;
                        SBUtils.__Global.FreeAndNil(ref __tempObject10);
                        file = (TElPDFFileAttachment)__tempObject10;
                        i++;
                    } while (!(i > stopVar__));
                }
            }

            {
                int stopVar__ = FRemovedAttachedFiles.Count - 1;
                i = 0;
                if (i <= stopVar__)
                {
                    do
                    {
                        file = (TElPDFFileAttachment)FRemovedAttachedFiles[(int)i];
                        FRemovedAttachedFiles[(int)i] = null;
                        object __tempObject11 = file;
                        SBUtils.__Global.FreeAndNil(ref __tempObject11);
                        file = (TElPDFFileAttachment)__tempObject11;
                        i++;
                    } while (!(i > stopVar__));
                }
            }

            FAttachedFiles.Clear();
            FRemovedAttachedFiles.Clear();
        }

        /// <summary>
        /// Clears RevInfo and refills it from the catalog's DSS dictionary: certificates from
        /// Certs, OCSP responses from OCSPs and CRLs from CRLs. Only array entries that are
        /// references to loaded stream objects are read, using the decompressed stream bytes.
        /// Direct entries and references to other object types are skipped. A document without DSS
        /// leaves RevInfo empty.
        /// </summary>
        protected internal void ExtractRevocationInfoFromDSS(TElPDFPublicKeyRevocationInfo RevInfo)
        {
            SBPDFCore.TElPDFDictionary docCat, dss;
            SBPDFCore.TElPDFArray certs_array, CRLs_array, OCSPs_array;
            SBX509.TElX509Certificate tmpCert;
            int i, j;
            int k;
            byte[] buf = null;
            SBUtils.__Global.SetLength(ref buf, 0);
            try
            {
                RevInfo.Clear();
                docCat = GetDocumentCatalog();
                dss = SBPDFCore.__Global.GetDictionaryObjectFromDictionary(docCat, "DSS", false);
                if (dss != null)
                {
                    certs_array = SBPDFCore.__Global.GetArrayObjectFromDictionary(dss, "Certs", false);
                    if (certs_array != null)
                    {
                        {
                            int stopVar__ = (int)(certs_array.Count - 1);
                            j = 0;
                            if (j <= stopVar__)
                            {
                                do
                                {
                                    // Each certificate stream is parsed into a temporary
                                    // certificate, which is freed in the finally block after the
                                    // Add call or after a failed load. A parse error goes to
                                    // DefaultExceptionHandler; when that returns false, the entry
                                    // is skipped and the loop moves on.
                                    if (((certs_array[j] is SBPDFCore.TElPDFRef) && (((SBPDFCore.TElPDFRef)certs_array[j]).Obj != null)) && (((SBPDFCore.TElPDFRef)certs_array[j]).Obj.Obj is SBPDFCore.TElPDFStream))
                                    {
                                        buf = ((SBPDFCore.TElPDFStream)(((SBPDFCore.TElPDFRef)certs_array[j]).Obj.Obj)).DecompressedStream;
                                        tmpCert = new SBX509.TElX509Certificate(null);
                                        try
                                        {
                                            try
                                            {
                                                tmpCert.LoadFromBuffer(buf, 0, (buf != null) ? buf.Length : 0);
                                                RevInfo.Certificates.Add(tmpCert, true);
                                            }
                                            catch (Exception E)
                                            {
                                                if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
                                                {
                                                    throw;
                                                }
                                            }
                                        }
                                        finally
                                        {
                                            object __tempObject12 = tmpCert;
                                            SBUtils.__Global.FreeAndNil(ref __tempObject12);
                                            tmpCert = (SBX509.TElX509Certificate)__tempObject12;
                                        }
                                    }

                                    j++;
                                } while (!(j > stopVar__));
                            }
                        }
                    }

                    OCSPs_array = SBPDFCore.__Global.GetArrayObjectFromDictionary(dss, "OCSPs", false);
                    if (OCSPs_array != null)
                    {
                        {
                            int stopVar__ = (int)(OCSPs_array.Count - 1);
                            j = 0;
                            if (j <= stopVar__)
                            {
                                do
                                {
                                    if (((OCSPs_array[j] is SBPDFCore.TElPDFRef) && (((SBPDFCore.TElPDFRef)OCSPs_array[j]).Obj != null)) && (((SBPDFCore.TElPDFRef)OCSPs_array[j]).Obj.Obj is SBPDFCore.TElPDFStream))
                                    {
                                        buf = ((SBPDFCore.TElPDFStream)(((SBPDFCore.TElPDFRef)OCSPs_array[j]).Obj.Obj)).DecompressedStream;
                                        // OCSP bytes are stored in a freshly added response slot
                                        // without being parsed here.
                                        k = RevInfo.AddOCSPResponse();
                                        RevInfo.set_OCSPResponses(k, buf);
                                    }

                                    j++;
                                } while (!(j > stopVar__));
                            }
                        }
                    }

                    CRLs_array = SBPDFCore.__Global.GetArrayObjectFromDictionary(dss, "CRLs", false);
                    if (CRLs_array != null)
                    {
                        {
                            int stopVar__ = (int)(CRLs_array.Count - 1);
                            j = 0;
                            if (j <= stopVar__)
                            {
                                do
                                {
                                    if (((CRLs_array[j] is SBPDFCore.TElPDFRef) && (((SBPDFCore.TElPDFRef)CRLs_array[j]).Obj != null)) && (((SBPDFCore.TElPDFRef)CRLs_array[j]).Obj.Obj is SBPDFCore.TElPDFStream))
                                    {
                                        buf = ((SBPDFCore.TElPDFStream)(((SBPDFCore.TElPDFRef)CRLs_array[j]).Obj.Obj)).DecompressedStream;
                                        k = RevInfo.AddCRL();
                                        // i starts at -1 so that an exception swallowed by the
                                        // handler still counts as a failure: the i != 0 test below
                                        // then removes the empty slot that AddCRL created. When
                                        // the handler asks for a rethrow, the slot is removed
                                        // first. Only a LoadFromBuffer result of 0 keeps the CRL.
                                        i = -1;
                                        try
                                        {
                                            i = RevInfo[k].LoadFromBuffer(buf);
                                        }
                                        catch (Exception E)
                                        {
                                            if (SBBaseClasses.__Global.DefaultExceptionHandler(E, InternalObjectID))
                                            {
                                                RevInfo.RemoveCRL(k);
                                                throw;
                                            }
                                        }

                                        if (i != 0)
                                        {
                                            RevInfo.RemoveCRL(k);
                                        }
                                    }

                                    j++;
                                } while (!(j > stopVar__));
                            }
                        }
                    }
                }
            }
            finally
            {
                // buf refers only to the last stream's bytes read in the loops above and is
                // released here on both normal exit and exception.
                SBUtils.__Global.ReleaseArray(ref buf);
            }
        }
    }
}
