/*
 * Gives a PDF-processing component its shared state and plumbing: one open SBPDF.TElPDFDocument in
 * ewb, an input source (file name, stream or byte array), an output target (file name, stream or
 * returned bytes) and an optional temporary directory in r. R() or V() turns the chosen input into
 * the working stream ewc. n() or i(bool) later releases that stream, and i(bool) can also emit the
 * output and delete the temp copy that R() made. Once ewb is set, C() rebuilds the page list ewf
 * and attachment list ewe from it. km, z and kT serve named, index-addressed queries, settings and
 * actions against ewb. QKG, QKr, QKw and QKf hold snapshots of encryption settings and page
 * geometry.
 */
using System;
using System.Collections.Generic;

namespace sbx220w
{
	    /// <summary>
	    /// Abstract base shared by concrete PDF components; it owns every stream and list field
	    /// below and releases them in Lu, while Ik is left for derived classes to decide whether
	    /// loading proceeds.
	    /// </summary>
	    public abstract class QKO : QyD
	    {
	         // properties
	         public string a()  // InputFile
	         { return this.ewg; }
	        /// <summary>
	        /// Stores the input file name in ewg; R() and V() refuse to run when both this and an
	        /// input stream are set, and a non-empty name takes priority over InputData.
	        /// </summary>
	        public void Y(string value)
	         { this.ewg = value; }

	         // properties
	         public System.IO.Stream x()  // InputStream
	         { return this.ewi; }
	        /// <summary>
	        /// Stores the caller's input stream in ewi; R() copies it into a stream of its own,
	        /// while V() uses it directly as ewc, which is why n() checks for it before releasing
	        /// ewc.
	        /// </summary>
	        public void p(System.IO.Stream value)
	         { this.ewi = value; }

	         // properties
	         public byte[] E()  // InputData
	         { return this.ewk; }
	        /// <summary>
	        /// The value passes through zE.GT before it is kept in ewk; R() and V() fall back to
	        /// these bytes only when neither a file name nor a stream is set.
	        /// </summary>
	        public void f(byte[] value)
	         { this.ewk = zE.GT(value); }

	         // properties
	         public string @if()  // OutputFile
	         { return this.ewh; }
	        /// <summary>
	        /// Stores the output file name in ewh; R() rejects a run where both this and an output
	        /// stream are set, and i(bool) hands it on when writing the result.
	        /// </summary>
	        public void W(string value)
	         { this.ewh = value; }

	         // properties
	         public System.IO.Stream ii()  // OutputStream
	         { return this.ewj; }
	        /// <summary>
	        /// Stores the caller's output stream in ewj, passed to Qys.l together with ewh and r by
	        /// i(bool) when output is produced.
	        /// </summary>
	        public void d(System.IO.Stream value)
	         { this.ewj = value; }

	         // properties
	         public byte[] iP()  // OutputData
	         { return this.ewl; }

	         // properties
	         public QKG iV()  // Permissions
	         { return this.ewd; }

	         // properties
	         public Qwx iR()  // AttachedFiles
	         { return this.ewe; }

	         // properties
	         public QKf ih()  // PageInfo
	         { return this.ewf; }

	         /// <summary>
	         /// Shared worker for the three ExportAttachedFile overloads: it saves attachment
	         /// AIndex of ewb into a private MemoryStream and passes that stream, the target path,
	         /// the target stream and the temp path r to Qys.l, returning what Qys.l returns. g
	         /// passes "" and null, so its caller gets only the returned bytes; Y passes a file
	         /// name and d passes a stream. With AttachedFileCount 3, valid indexes are 0 to 2 and
	         /// index 3 fails the range guard.
	         /// </summary>
	         public byte[] y(int AIndex, string AFilePath, System.IO.Stream attStm)  // ExportAttachedFileInner
	         {
		             // The document check comes first because the range check that follows reads
		             // AttachedFileCount from ewb.
		             if (this.ewb == null) { zE.R(1048579, "Invalid component state"); }
		            // Negative indexes and indexes equal to or above AttachedFileCount are both
		            // reported through zE.R with code 1048577.
		            if ((AIndex < 0) || (AIndex >= this.ewb.AttachedFileCount)) { zE.R(1048577, "Index out of bounds"); }
		            // The attachment is saved into this in-memory buffer rather than straight to
		            // the destination, so that one path through Qys.l serves file, stream and
		            // byte-array targets alike.
		            System.IO.MemoryStream MS = new System.IO.MemoryStream();
		            try
		            {
		                this.ewb.get_AttachedFiles(AIndex).Save(MS);
		                // After Save has written into MS, the position is moved back to 0 so the
		                // buffer is handed over from its first byte rather than from where writing
		                // stopped.
		                MS.Position = 0;
		                return Qys.l(MS, AFilePath, attStm, this.r);
		            }
		            finally
		            {
		                // The finally block always hands MS to zE.J, even when Save or Qys.l
		                // fails. MS is boxed into tmp7 for the by-ref call and cast back
		                // afterwards; the same pattern recurs wherever a stream or object is given
		                // up.
		                object tmp7 = MS;zE.J(ref tmp7);MS = (System.IO.MemoryStream)tmp7;
		            }
	        }
	         /// <summary>
	         /// Converts one document attachment into a Qwi record and appends it to ewe; C() calls
	         /// this once per attachment when rebuilding the list, so ewe keeps document order.
	         /// </summary>
	         public void S(SBPDF.TElPDFFileAttachment attFile)  // AddAttachment
	         {
		             Qwi att = new Qwi();
		            // The Unicode name wins whenever it is non-null and non-empty; otherwise the
		            // plain Filename is used, so a record is never left without the name the
		            // attachment carries.
		            if ((attFile.UnicodeFilename != null) && (attFile.UnicodeFilename.Length > 0))
		                att.DJ(attFile.UnicodeFilename);
		            else
		                att.DJ(attFile.Filename);
		            att.Dm(attFile.Description);
		            att.DD(attFile.SubType);
		            att.DT(attFile.Size);
		            att.Dn(attFile.CreationDate);
		            att.DX(attFile.ModificationDate);
		            att.DP(attFile.AssociatedFileRelationshipName);
		            this.ewe.i(att);
	        }

	         /// <summary>
	         /// Reads a named property as a string through a long if/else chain over APropID. Each
	         /// "…Count" name is tested before its matching prefix ("PageInfoCount" before
	         /// "PageInfo", "EmptySignatureFieldCount" before "EmptySignatureField",
	         /// "SignatureCount" before "Signature"), so counts never fall into the indexed
	         /// branches. Names that match nothing here go to base.km. With no document in ewb,
	         /// counts give 0 and every indexed name gives "" without its field part being checked.
	         /// </summary>
	         protected override string km(string APropID)  // GetQueriedValue
	         {
		             // index and prop are filled by QsK.S in each indexed branch; index picks the
		             // item and prop picks which of its values to report.
		             int index = 0;
		            string prop = null;
		            string Result = null;
		            // Page count is 0 when no document is loaded, rather than an error.
		            if (zE.K(APropID, "PageInfoCount"))
		            {
		                if (this.ewb == null)
		                {
		                    Result = Ly().LB((long)0);
		                }
		                else
		                {
		                    Result = Ly().LB((long)this.ewb.PageInfoCount);
		                }
		            }
		            else
		            {
		                // Indexed page properties: everything after the "PageInfo" prefix names
		                // the page and the value wanted.
		                if (SBStrUtils.__Global.StringStartsWith(APropID, "PageInfo", true))
		                {
		                    if (this.ewb == null)
		                    {
		                        // With no document even an unknown page field name yields "" here,
		                        // because the field part is only inspected in the else branch.
		                        Result = Ly().LB("");
		                    }
		                    else
		                    {
		                        // Removes the first 8 characters, the length of "PageInfo", so
		                        // only the index and field part reach QsK.S.
		                        string Str=SBStrUtils.__Global.StringRemove(APropID, 0, 8);
		                        // QsK.S receives the page count together with the remainder, and
		                        // the index it fills in is then used directly to read ewb[index].
		                        QsK.S(Str, this.ewb.PageInfoCount, ref index, ref prop);
		                        SBPDF.TElPDFPageInfo LPageInfo=this.ewb[index];
		                        if (zE.K(prop, "Width"))
		                        {
		                            Result = Ly().LB((long)LPageInfo.Width);
		                        }
		                        else
		                        {
		                            if (zE.K(prop, "Height"))
		                            {
		                                Result = Ly().LB((long)LPageInfo.Height);
		                            }
		                            else
		                            {
		                                if (zE.K(prop, "Rotate"))
		                                {
		                                    Result = Ly().LB((long)LPageInfo.Rotate);
		                                }
		                                else
		                                {
		                                    if (zE.K(prop, "CropBoxEmpty"))
		                                    {
		                                        Result = Ly().LB(LPageInfo.CropBoxEmpty());
		                                    }
		                                    else
		                                    {
		                                        if (zE.K(prop, "CropLLX"))
		                                        {
		                                            // Crop and media coordinates are rounded with
		                                            // Math.Round, which rounds halves to even (612.5
		                                            // becomes 612, 613.5 becomes 614), then narrowed to
		                                            // int before the long overload of LB; QKr.IL rounds
		                                            // the same way, so both views agree.
		                                            Result = Ly().LB((long)((int)System.Math.Round(LPageInfo.CropLLX)));
		                                        }
		                                        else
		                                        {
		                                            if (zE.K(prop, "CropLLY"))
		                                            {
		                                                Result = Ly().LB((long)((int)System.Math.Round(LPageInfo.CropLLY)));
		                                            }
		                                            else
		                                            {
		                                                if (zE.K(prop, "CropURX"))
		                                                {
		                                                    Result = Ly().LB((long)((int)System.Math.Round(LPageInfo.CropURX)));
		                                                }
		                                                else
		                                                {
		                                                    if (zE.K(prop, "CropURY"))
		                                                    {
		                                                        Result = Ly().LB((long)((int)System.Math.Round(LPageInfo.CropURY)));
		                                                    }
		                                                    else
		                                                    {
		                                                        if (zE.K(prop, "MediaLLX"))
		                                                        {
		                                                            Result = Ly().LB((long)((int)System.Math.Round(LPageInfo.MediaLLX)));
		                                                        }
		                                                        else
		                                                        {
		                                                            if (zE.K(prop, "MediaLLY"))
		                                                            {
		                                                                Result = Ly().LB((long)((int)System.Math.Round(LPageInfo.MediaLLY)));
		                                                            }
		                                                            else
		                                                            {
		                                                                if (zE.K(prop, "MediaURX"))
		                                                                {
		                                                                    Result = Ly().LB((long)((int)System.Math.Round(LPageInfo.MediaURX)));
		                                                                }
		                                                                else
		                                                                {
		                                                                    if (zE.K(prop, "MediaURY"))
		                                                                    {
		                                                                        Result = Ly().LB((long)((int)System.Math.Round(LPageInfo.MediaURY)));
		                                                                    }
		                                                                    else
		                                                                    {
		                                                                        if (zE.K(prop, "UserUnit"))
		                                                                        {
		                                                                            Result = Ly().LB(LPageInfo.UserUnit);
		                                                                        }
		                                                                        else
		                                                                        {
		                                                                            // Reached only when a document is open and the page
		                                                                            // field name matches none of the names above.
		                                                                            zE.R(1048580, "Invalid property name");
		                                                                        }
		                                                                    }
		                                                                }
		                                                            }
		                                                        }
		                                                    }
		                                                }
		                                            }
		                                        }
		                                    }
		                                }
		                            }
		                        }
		                    }
		                }
		                else
		                {
		                    // Count of unsigned signature fields; 0 without a document, as with
		                    // pages.
		                    if (zE.K(APropID, "EmptySignatureFieldCount"))
		                    {
		                        if (this.ewb == null)
		                        {
		                            Result = Ly().LB((long)0);
		                        }
		                        else
		                        {
		                            Result = Ly().LB((long)this.ewb.EmptySignatureFieldCount);
		                        }
		                    }
		                    else
		                    {
		                        // Indexed empty-signature-field properties; a prefix test is safe
		                        // here because the exact count name has already been handled just
		                        // above.
		                        if (SBStrUtils.__Global.StringStartsWith(APropID, "EmptySignatureField", true))
		                        {
		                            if (this.ewb == null)
		                            {
		                                Result = Ly().LB("");
		                            }
		                            else
		                            {
		                                // Removes 19 characters, the length of
		                                // "EmptySignatureField", leaving the index and field part
		                                // for QsK.S.
		                                string Str=SBStrUtils.__Global.StringRemove(APropID, 0, 19);
		                                // The index is bounded by EmptySignatureFieldCount, not by
		                                // the page count, because it selects among fields through
		                                // get_EmptySignatureFields.
		                                QsK.S(Str, this.ewb.EmptySignatureFieldCount, ref index, ref prop);
		                                SBPDF.TElPDFSignatureInfo LField=this.ewb.get_EmptySignatureFields(index);
		                                if (zE.K(prop, "Width"))
		                                {
		                                    Result = Ly().LB((long)LField.Width);
		                                }
		                                else
		                                {
		                                    if (zE.K(prop, "Height"))
		                                    {
		                                        Result = Ly().LB((long)LField.Height);
		                                    }
		                                    else
		                                    {
		                                        // ViewWidth is the field width as seen on a rotated
		                                        // page. When the field's Page is a valid page index
		                                        // and that page's Rotate is 90 or 270, width and
		                                        // height swap. A 200×50 field on a page rotated 90
		                                        // gives ViewWidth 50; on a page rotated 180 it stays
		                                        // 200.
		                                        if (zE.K(prop, "ViewWidth"))
		                                        {
		                                            // A Page outside 0 to PageInfoCount-1, for example
		                                            // -1, skips the rotation lookup and reports the
		                                            // plain Width.
		                                            if ((LField.Page >= 0) && (LField.Page < this.ewb.PageInfoCount))
		                                            {
		                                                SBPDF.TElPDFPageInfo LFieldPageInfo = this.ewb[LField.Page];
		                                                if (LFieldPageInfo.Rotate == 90 || LFieldPageInfo.Rotate == 270)
		                                                {
		                                                    Result = Ly().LB((long)LField.Height);
		                                                }
		                                                else
		                                                {
		                                                    Result = Ly().LB((long)LField.Width);
		                                                }
		                                            }
		                                            else
		                                            {
		                                                Result = Ly().LB((long)LField.Width);
		                                            }
		                                        }
		                                        else
		                                        {
		                                            // Mirror of ViewWidth: on a page rotated 90 or 270
		                                            // this reports the stored Width, otherwise Height;
		                                            // an out-of-range page falls back to Height.
		                                            if (zE.K(prop, "ViewHeight"))
		                                            {
		                                                if ((LField.Page >= 0) && (LField.Page < this.ewb.PageInfoCount))
		                                                {
		                                                    SBPDF.TElPDFPageInfo LFieldPageInfo = this.ewb[LField.Page];
		                                                    if (LFieldPageInfo.Rotate == 90 || LFieldPageInfo.Rotate == 270)
		                                                    {
		                                                        Result = Ly().LB((long)LField.Width);
		                                                    }
		                                                    else
		                                                    {
		                                                        Result = Ly().LB((long)LField.Height);
		                                                    }
		                                                }
		                                                else
		                                                {
		                                                    Result = Ly().LB((long)LField.Height);
		                                                }
		                                            }
		                                            else
		                                            {
		                                                if (zE.K(prop, "OffsetX"))
		                                                {
		                                                    Result = Ly().LB((long)LField.OffsetX);
		                                                }
		                                                else
		                                                {
		                                                    if (zE.K(prop, "OffsetY"))
		                                                    {
		                                                        Result = Ly().LB((long)LField.OffsetY);
		                                                    }
		                                                    else
		                                                    {
		                                                        if (zE.K(prop, "Page"))
		                                                        {
		                                                            Result = Ly().LB((long)LField.Page);
		                                                        }
		                                                        else
		                                                        {
		                                                            if (zE.K(prop, "Invisible"))
		                                                            {
		                                                                Result = Ly().LB(LField.Invisible);
		                                                            }
		                                                            else
		                                                            {
		                                                                if (zE.K(prop, "AddRevInfo"))
		                                                                {
		                                                                    Result = Ly().LB(LField.AddRevInfo);
		                                                                }
		                                                                else
		                                                                {
		                                                                    if (zE.K(prop, "LegalAttestations"))
		                                                                    {
		                                                                        Result = Ly().LB(LField.LegalAttestations.Text);
		                                                                    }
		                                                                    else
		                                                                    {
		                                                                        if (zE.K(prop, "TimestampRequired"))
		                                                                        {
		                                                                            Result = Ly().LB(LField.TimestampRequired);
		                                                                        }
		                                                                        else
		                                                                        {
		                                                                            if (zE.K(prop, "TSPURL"))
		                                                                            {
		                                                                                Result = Ly().LB(LField.TSPURL);
		                                                                            }
		                                                                            else
		                                                                            {
		                                                                                // "FieldName" and the shorter "Name" are accepted as
		                                                                                // aliases for the same value.
		                                                                                if (zE.K(prop, "FieldName") || zE.K(prop, "Name"))
		                                                                                {
		                                                                                    Result = Ly().LB(LField.FieldName);
		                                                                                }
		                                                                                else
		                                                                                {
		                                                                                    // Turns the FieldFlags bit mask into a comma-joined
		                                                                                    // word list in fixed bit order: bit 1 "readonly",
		                                                                                    // bit 2 "required", bit 4 "noexport". A mask of 0
		                                                                                    // leaves the string as "".
		                                                                                    if (zE.K(prop, "FieldFlags") || zE.K(prop, "Flags"))
		                                                                                    {
		                                                                                        string str;
		                                                                                        str = "";
		                                                                                        if ((LField.FieldFlags & 1) > 0)
		                                                                                        {
		                                                                                            str = "readonly";
		                                                                                        }
		                                                                                        if ((LField.FieldFlags & 2) > 0)
		                                                                                        {
		                                                                                            // A comma goes in front of each later word only when
		                                                                                            // zE.l(str) is false for what has been built so far;
		                                                                                            // the same guard is repeated for every later word in
		                                                                                            // these lists.
		                                                                                            if (!zE.l(str))
		                                                                                            {
		                                                                                                str = str + ",";
		                                                                                            }
		                                                                                            str = str + "required";
		                                                                                        }
		                                                                                        if ((LField.FieldFlags & 4) > 0)
		                                                                                        {
		                                                                                            if (!zE.l(str))
		                                                                                            {
		                                                                                                str = str + ",";
		                                                                                            }
		                                                                                            str = str + "noexport";
		                                                                                        }
		                                                                                        Result = Ly().LB(str);
		                                                                                    }
		                                                                                    else
		                                                                                    {
		                                                                                        if (zE.K(prop, "MappingName"))
		                                                                                        {
		                                                                                            Result = Ly().LB(LField.MappingName);
		                                                                                        }
		                                                                                        else
		                                                                                        {
		                                                                                            if (zE.K(prop, "AlternateName"))
		                                                                                            {
		                                                                                                Result = Ly().LB(LField.AlternateName);
		                                                                                            }
		                                                                                            else
		                                                                                            {
		                                                                                                // Same bit-to-word scheme for RequiredConstraints
		                                                                                                // over nine bits, from 1 ("filter") up to 256
		                                                                                                // ("appearancefilter"), in ascending bit order. A
		                                                                                                // mask of 6 yields "subfilter" then "v"; bits above
		                                                                                                // 256 are ignored.
		                                                                                                if (zE.K(prop, "RequiredConstraints"))
		                                                                                                {
		                                                                                                    string str;
		                                                                                                    str = "";
		                                                                                                    if ((LField.RequiredConstraints & 1) > 0)
		                                                                                                    {
		                                                                                                        str = "filter";
		                                                                                                    }
		                                                                                                    if ((LField.RequiredConstraints & 2) > 0)
		                                                                                                    {
		                                                                                                        if (!zE.l(str))
		                                                                                                        {
		                                                                                                            str = str + ",";
		                                                                                                        }
		                                                                                                        str = str + "subfilter";
		                                                                                                    }
		                                                                                                    if ((LField.RequiredConstraints & 4) > 0)
		                                                                                                    {
		                                                                                                        if (!zE.l(str))
		                                                                                                        {
		                                                                                                            str = str + ",";
		                                                                                                        }
		                                                                                                        str = str + "v";
		                                                                                                    }
		                                                                                                    if ((LField.RequiredConstraints & 8) > 0)
		                                                                                                    {
		                                                                                                        if (!zE.l(str))
		                                                                                                        {
		                                                                                                            str = str + ",";
		                                                                                                        }
		                                                                                                        str = str + "reasons";
		                                                                                                    }
		                                                                                                    if ((LField.RequiredConstraints & 16) > 0)
		                                                                                                    {
		                                                                                                        if (!zE.l(str))
		                                                                                                        {
		                                                                                                            str = str + ",";
		                                                                                                        }
		                                                                                                        str = str + "legalattestation";
		                                                                                                    }
		                                                                                                    if ((LField.RequiredConstraints & 32) > 0)
		                                                                                                    {
		                                                                                                        if (!zE.l(str))
		                                                                                                        {
		                                                                                                            str = str + ",";
		                                                                                                        }
		                                                                                                        str = str + "addrevinfo";
		                                                                                                    }
		                                                                                                    if ((LField.RequiredConstraints & 64) > 0)
		                                                                                                    {
		                                                                                                        if (!zE.l(str))
		                                                                                                        {
		                                                                                                            str = str + ",";
		                                                                                                        }
		                                                                                                        str = str + "digestmethod";
		                                                                                                    }
		                                                                                                    if ((LField.RequiredConstraints & 128) > 0)
		                                                                                                    {
		                                                                                                        if (!zE.l(str))
		                                                                                                        {
		                                                                                                            str = str + ",";
		                                                                                                        }
		                                                                                                        str = str + "lockdocument";
		                                                                                                    }
		                                                                                                    if ((LField.RequiredConstraints & 256) > 0)
		                                                                                                    {
		                                                                                                        if (!zE.l(str))
		                                                                                                        {
		                                                                                                            str = str + ",";
		                                                                                                        }
		                                                                                                        str = str + "appearancefilter";
		                                                                                                    }
		                                                                                                    Result = Ly().LB(str);
		                                                                                                }
		                                                                                                else
		                                                                                                {
		                                                                                                    if (zE.K(prop, "RequiredFilter"))
		                                                                                                    {
		                                                                                                        Result = Ly().LB(LField.RequiredFilter);
		                                                                                                    }
		                                                                                                    else
		                                                                                                    {
		                                                                                                        if (zE.K(prop, "RequiredSubfilters"))
		                                                                                                        {
		                                                                                                            Result = Ly().LB(LField.RequiredSubfilters.Text);
		                                                                                                        }
		                                                                                                        else
		                                                                                                        {
		                                                                                                            // Lists the required digest algorithms by the names
		                                                                                                            // QOG.Yq returns. A null array counts as zero
		                                                                                                            // entries and gives "", and entries equal to 32767
		                                                                                                            // are left out of the list.
		                                                                                                            if (zE.K(prop, "RequiredDigestAlgorithms"))
		                                                                                                            {
		                                                                                                                string str;
		                                                                                                                str = "";
		                                                                                                                int algCount = LField.RequiredDigestAlgorithms != null ? LField.RequiredDigestAlgorithms.Length : 0;
		                                                                                                                for (int i = 0; i < algCount; i++)
		                                                                                                                {
		                                                                                                                    if (LField.RequiredDigestAlgorithms[i] != 32767)
		                                                                                                                    {
		                                                                                                                        if (!zE.l(str))
		                                                                                                                        {
		                                                                                                                            str = str + ",";
		                                                                                                                        }
		                                                                                                                        str = str + QOG.Yq(LField.RequiredDigestAlgorithms[i]);
		                                                                                                                    }
		                                                                                                                }
		                                                                                                                Result = Ly().LB(str);
		                                                                                                            }
		                                                                                                            else
		                                                                                                            {
		                                                                                                                if (zE.K(prop, "RequiredReasons"))
		                                                                                                                {
		                                                                                                                    Result = Ly().LB(LField.RequiredReasons.Text);
		                                                                                                                }
		                                                                                                                else
		                                                                                                                {
		                                                                                                                    // Maps RequiredLockAction codes 1, 2 and 3 to "all",
		                                                                                                                    // "include" and "exclude"; any other code, including
		                                                                                                                    // 0, yields "".
		                                                                                                                    if (zE.K(prop, "RequiredLockAction"))
		                                                                                                                    {
		                                                                                                                        string str;
		                                                                                                                        if (LField.RequiredLockAction == 1)
		                                                                                                                        {
		                                                                                                                            str = "all";
		                                                                                                                        }
		                                                                                                                        else
		                                                                                                                        {
		                                                                                                                            if (LField.RequiredLockAction == 2)
		                                                                                                                            {
		                                                                                                                                str = "include";
		                                                                                                                            }
		                                                                                                                            else
		                                                                                                                            {
		                                                                                                                                if (LField.RequiredLockAction == 3)
		                                                                                                                                {
		                                                                                                                                    str = "exclude";
		                                                                                                                                }
		                                                                                                                                else
		                                                                                                                                {
		                                                                                                                                    str = "";
		                                                                                                                                }
		                                                                                                                            }
		                                                                                                                        }
		                                                                                                                        Result = Ly().LB(str);
		                                                                                                                    }
		                                                                                                                    else
		                                                                                                                    {
		                                                                                                                        if (zE.K(prop, "RequiredLockFields"))
		                                                                                                                        {
		                                                                                                                            Result = Ly().LB(LField.RequiredLockFields.Text);
		                                                                                                                        }
		                                                                                                                        else
		                                                                                                                        {
		                                                                                                                            // Bit 1 of RequiredAllowedChanges gives
		                                                                                                                            // "fillinforms" and bit 2 gives "comment"; a value
		                                                                                                                            // of 3 produces both, in that order.
		                                                                                                                            if (zE.K(prop, "RequiredAllowedChanges"))
		                                                                                                                            {
		                                                                                                                                string str;
		                                                                                                                                str = "";
		                                                                                                                                if ((LField.RequiredAllowedChanges & 1) > 0)
		                                                                                                                                {
		                                                                                                                                    str = "fillinforms";
		                                                                                                                                }
		                                                                                                                                if ((LField.RequiredAllowedChanges & 2) > 0)
		                                                                                                                                {
		                                                                                                                                    if (!zE.l(str))
		                                                                                                                                    {
		                                                                                                                                        str = str + ",";
		                                                                                                                                    }
		                                                                                                                                    str = str + "comment";
		                                                                                                                                }
		                                                                                                                                Result = Ly().LB(str);
		                                                                                                                            }
		                                                                                                                            else
		                                                                                                                            {
		                                                                                                                                // Unknown field names for an empty signature field
		                                                                                                                                // end here, with the same code as unknown page
		                                                                                                                                // fields.
		                                                                                                                                zE.R(1048580, "Invalid property name");
		                                                                                                                            }
		                                                                                                                        }
		                                                                                                                    }
		                                                                                                                }
		                                                                                                            }
		                                                                                                        }
		                                                                                                    }
		                                                                                                }
		                                                                                            }
		                                                                                        }
		                                                                                    }
		                                                                                }
		                                                                            }
		                                                                        }
		                                                                    }
		                                                                }
		                                                            }
		                                                        }
		                                                    }
		                                                }
		                                            }
		                                        }
		                                    }
		                                }
		                            }
		                        }
		                        else
		                        {
		                            // Count of existing signatures; 0 when no document is loaded.
		                            if (zE.K(APropID, "SignatureCount"))
		                            {
		                                if (this.ewb == null)
		                                {
		                                    Result = Ly().LB((long)0);
		                                }
		                                else
		                                {
		                                    Result = Ly().LB((long)this.ewb.SignatureCount);
		                                }
		                            }
		                            else
		                            {
		                                // Tested after the EmptySignatureField branches;
		                                // "EmptySignatureField…" names never reach here because
		                                // they were matched above.
		                                if (SBStrUtils.__Global.StringStartsWith(APropID, "Signature", true))
		                                {
		                                    if (this.ewb == null)
		                                    {
		                                        Result = Ly().LB("");
		                                    }
		                                    else
		                                    {
		                                        // Removes 9 characters, the length of "Signature",
		                                        // before QsK.S reads the index and field part.
		                                        string Str=SBStrUtils.__Global.StringRemove(APropID, 0, 9);
		                                        QsK.S(Str, this.ewb.SignatureCount, ref index, ref prop);
		                                        SBPDF.TElPDFSignature LSig=this.ewb.get_Signatures(index);
		                                        // Geometry for existing signatures comes from
		                                        // WidgetProps, while Page, Invisible and
		                                        // SignatureName are read from the signature object
		                                        // itself.
		                                        if (zE.K(prop, "Width"))
		                                        {
		                                            Result = Ly().LB((long)LSig.WidgetProps.Width);
		                                        }
		                                        else
		                                        {
		                                            if (zE.K(prop, "Height"))
		                                            {
		                                                Result = Ly().LB((long)LSig.WidgetProps.Height);
		                                            }
		                                            else
		                                            {
		                                                if (zE.K(prop, "OffsetX"))
		                                                {
		                                                    Result = Ly().LB((long)LSig.WidgetProps.OffsetX);
		                                                }
		                                                else
		                                                {
		                                                    if (zE.K(prop, "OffsetY"))
		                                                    {
		                                                        Result = Ly().LB((long)LSig.WidgetProps.OffsetY);
		                                                    }
		                                                    else
		                                                    {
		                                                        if (zE.K(prop, "Page"))
		                                                        {
		                                                            Result = Ly().LB((long)LSig.Page);
		                                                        }
		                                                        else
		                                                        {
		                                                            if (zE.K(prop, "Invisible"))
		                                                            {
		                                                                Result = Ly().LB(LSig.Invisible);
		                                                            }
		                                                            else
		                                                            {
		                                                                // "SignatureName" and "Name" both return the same
		                                                                // value.
		                                                                if (zE.K(prop, "SignatureName") || zE.K(prop, "Name"))
		                                                                {
		                                                                    Result = Ly().LB(LSig.SignatureName);
		                                                                }
		                                                                else
		                                                                {
		                                                                    zE.R(1048580, "Invalid property name");
		                                                                }
		                                                            }
		                                                        }
		                                                    }
		                                                }
		                                            }
		                                        }
		                                    }
		                                }
		                                else
		                                {
		                                    // XMP content is "" without a document; z() instead
		                                    // refuses to set it in that state.
		                                    if (zE.K(APropID, "XMPMetadataContent"))
		                                    {
		                                        if (this.ewb == null)
		                                        {
		                                            Result = Ly().LB("");
		                                        }
		                                        else
		                                        {
		                                            Result = Ly().LB(this.ewb.XMPMetadataContent);
		                                        }
		                                    }
		                                    else
		                                    {
		                                        // The remaining names are component settings held in
		                                        // fields, so they answer whether or not a document
		                                        // is open.
		                                        if (zE.K(APropID, "EnableOldSignatures"))
		                                        {
		                                            Result = Ly().LB(this.ewo);
		                                        }
		                                        else
		                                        {
		                                            if (zE.K(APropID, "ReassembleMode"))
		                                            {
		                                                Result = Ly().LB(this.ewp);
		                                            }
		                                            else
		                                            {
		                                                if (zE.K(APropID, "TempPath"))
		                                                {
		                                                    Result = Ly().LB(this.r);
		                                                }
		                                                else
		                                                {
		                                                    // Every name not recognised in this class is
		                                                    // delegated to the base implementation, so derived
		                                                    // or base properties keep working.
		                                                    Result = base.km(APropID);
		                                                }
		                                            }
		                                        }
		                                    }
		                                }
		                            }
		                        }
		                    }
		                }
		            }
		            // Result stays null only on paths that end in a zE.R call.
		            return Result;
	        }
	         /// <summary>
	         /// Writes a named setting. XMP content goes into the open document;
	         /// EnableOldSignatures, TempPath and ReassembleMode go into fields; anything else is
	         /// passed to base.z. The indexed page and signature names have no setter here, so they
	         /// also go to the base.
	         /// </summary>
	         protected override void z(string APropID, string AValue)  // SetQueriedValue
	         {
		             if (zE.K(APropID, "XMPMetadataContent"))
		            {
		                // XMP content lives in the document object, so setting it without one
		                // raises zi with code 1048579 rather than storing it for later.
		                if (this.ewb != null)
		                {
		                    this.ewb.XMPMetadataContent = Ly().C(AValue);
		                }
		                else
		                {
		                    throw new zi(1048579, "The document is not opened");
		                }
		            }
		            else
		            {
		                if (zE.K(APropID, "EnableOldSignatures"))
		                {
		                    this.ewo = Ly().S(AValue);
		                }
		                else
		                {
		                    if (zE.K(APropID, "TempPath"))
		                    {
		                        // The new TempPath only affects streams created afterwards: f(),
		                        // i() and R(object, ...) read r each time they run.
		                        this.r = Ly().R(AValue);
		                    }
		                    else
		                    {
		                        if (zE.K(APropID, "ReassembleMode"))
		                        {
		                            string str;
		                            str = Ly().R(AValue);
		                            // Only "disabled", "auto", "hybrid" and "enabled" are
		                            // accepted, compared with the same StringEquals flag that O()
		                            // uses later. Anything else raises zi 1048580 and leaves ewp
		                            // unchanged.
		                            if (!(SBStrUtils.__Global.StringEquals(str, "disabled", true) || SBStrUtils.__Global.StringEquals(str, "auto", true) || SBStrUtils.__Global.StringEquals(str, "hybrid", true) || SBStrUtils.__Global.StringEquals(str, "enabled", true)))
		                            {
		                                throw new zi(1048580, "Invalid value");
		                            }
		                            // The value is stored as given, not normalised, so O() repeats
		                            // the same comparisons when it applies the mode.
		                            this.ewp = str;
		                        }
		                        else
		                        {
		                            base.z(APropID, AValue);
		                        }
		                    }
		                }
		            }
	        }
	         /// <summary>
	         /// Handles the "RemoveEmptySignatureField" action and passes every other event type to
	         /// the base. The event's parameters are scanned by name: "Index" selects one field,
	         /// and "UnsignKind" chooses how far the field is stripped. Without an Index, every
	         /// empty signature field is removed. The method returns "" after handling the action.
	         /// </summary>
	         protected override string kT(string AEventType, Qyi AEventParams)  // DoProcessEvent
	         {
		             if (zE.K(AEventType, "RemoveEmptySignatureField"))
		            {
		                if (this.ewb == null)
		                {
		                    zE.R(1048579, "The document is not opened");
		                }
		                int Index;
		                // -1 means no index was given; an explicit Index of -1 is treated the same
		                // way and removes every field.
		                Index = -1;
		                short UnsignKind;
		                UnsignKind = 0;
		                int paramCount = AEventParams.get_Count();
		                // Parameters are read in order, so when a name appears twice the later
		                // value wins.
		                for (int i = 0; i < paramCount; i++)
		                {
		                    if (zE.K(AEventParams.a(i).i(), "Index"))
		                    {
		                        Index = (int)zE.Z(AEventParams.a(i).J(), -1);
		                    }
		                    else
		                    {
		                        if (zE.K(AEventParams.a(i).i(), "UnsignKind"))
		                        {
		                            string TmpStr;
		                            TmpStr = AEventParams.a(i).J();
		                            // Both symbolic and numeric spellings are accepted: "uskFull",
		                            // "uskDefault", "0" and "1" map to 0, "uskKeepField" and "2"
		                            // map to 1, and "uskKeepAppearance" and "3" map to 2. An
		                            // unrecognised value leaves the previous setting in place.
		                            if (zE.K(TmpStr, "uskFull") || zE.K(TmpStr, "uskDefault") || zE.K(TmpStr, "0") || zE.K(TmpStr, "1"))
		                            {
		                                UnsignKind = 0;
		                            }
		                            else
		                            {
		                                if (zE.K(TmpStr, "uskKeepField") || zE.K(TmpStr, "2"))
		                                {
		                                    UnsignKind = 1;
		                                }
		                                else
		                                {
		                                    if (zE.K(TmpStr, "uskKeepAppearance") || zE.K(TmpStr, "3"))
		                                    {
		                                        UnsignKind = 2;
		                                    }
		                                }
		                            }
		                        }
		                    }
		                }
		                if (Index == -1)
		                {
		                    // Removal always targets index 0 and re-reads the count each pass,
		                    // because each removal shifts the remaining fields down. With three
		                    // fields the loop runs three times.
		                    while (this.ewb.EmptySignatureFieldCount > 0)
		                    {
		                        this.ewb.RemoveEmptySignatureField(0, UnsignKind);
		                    }
		                }
		                else
		                {
		                    // A single removal with a caller-supplied index; no range check
		                    // happens here, so the value goes to RemoveEmptySignatureField as
		                    // given.
		                    this.ewb.RemoveEmptySignatureField(Index, UnsignKind);
		                }
		                return "";
		            }
		            else
		            {
		                return base.kT(AEventType, AEventParams);
		            }
	        }
	         // vmethods
	         protected abstract void Ik(bool[] ACancel);
	         /// <summary>
	         /// Picks a free temporary file name in directory r and stores it in ewq, based on the
	         /// input file's name or on "temp.tmp" when there is none. The extension becomes "tmp";
	         /// while that file exists, "tmp" plus zE.Gi(count) for count 1, 2, ... is tried. R()
	         /// copies the input to ewq, and i(bool) deletes it when output is finished.
	         /// </summary>
	         protected  void f()  // GenerateTempName
	         {
		             string tmpName = null;
		            if (zE.l(this.ewg))
		            {
		                tmpName = "temp.tmp";
		            }
		            else
		            {
		                tmpName = SBStrUtils.__Global.SBExtractFileName(this.ewg);
		            }
		            // PathConcatenate joins r and the renamed file, so only the base name of ewg
		            // is kept and its original directory is dropped.
		            this.ewq = SBStrUtils.__Global.PathConcatenate(this.r, SBStrUtils.__Global.ReplaceExt(tmpName, "tmp"));
		            int count = 0;
		            // The loop ends at the first name that does not exist yet; nothing reserves
		            // that name, so it is only free at the moment of the check.
		            while (System.IO.File.Exists(this.ewq))
		            {
		                count+=1;
		                this.ewq = SBStrUtils.__Global.PathConcatenate(this.r, SBStrUtils.__Global.ReplaceExt(tmpName, "tmp" + zE.Gi(count)));
		            }
	        }
	         /// <summary>
	         /// Builds a fresh temporary file name for CreateTemporaryStream. The name is r plus a
	         /// trailing backslash if missing, then the prefix "sbxt", 8 hex digits from a random
	         /// starting number, and ".tmp". With r "C:\t" and count 0x1A2B the first candidate is
	         /// "C:\t\sbxt00001A2B.tmp". On collision the number is incremented and a new candidate
	         /// is built.
	         /// </summary>
	         protected  string i()  // GenerateTempFileName
	         {
		             string Result = null;
		            string tempDir = null;
		            tempDir = this.r;
		            if (!SBStrUtils.__Global.StringEndsWith(tempDir, "\\"))
		            {
		                tempDir += "\\";
		            }
		            tempDir += "sbxt";
		            int count = 0;
		            // The random start spreads names out so that parallel temporary streams rarely
		            // collide; the cast keeps the value inside the positive int range passed as
		            // the limit.
		            count = ((int)SBRandom.__Global.SBRndGenerate((uint)2147483647));
		            Result = tempDir + SBUtils.__Global.IntToHex(count, 8) + ".tmp";
		            while (System.IO.File.Exists(Result))
		            {
		                count+=1;
		                Result = SBStrUtils.__Global.PathConcatenate(tempDir, SBUtils.__Global.IntToHex(count, 8) + ".tmp");
		            }
		            return Result;
	        }
	         /// <summary>
	         /// Input setup without copying. After the same validation as R(), ewc becomes a stream
	         /// opened on the file (Qys.V), a stream over the byte array (Qys.U), or the caller's
	         /// own stream. The file name wins over the stream, and the stream wins over the bytes.
	         /// Because ewc may be ewi itself, n() must be used afterwards so the caller's stream
	         /// is not released.
	         /// </summary>
	         protected  void V()  // InprocFileInput
	         {
		             // At least one source is required; an empty byte array counts as no source,
		             // so "", null and a zero-length array together fail here with code 1048578.
		             if (zE.l(this.ewg) && (this.ewi == null) && ((this.ewk == null) || (((System.Array)this.ewk).Length == 0))) zE.R(1048578, "Neither input filename nor an input stream have been provided");
		            // A file name together with a stream is rejected; bytes alongside either one
		            // are allowed but ignored.
		            if (!zE.l(this.ewg) && (this.ewi != null))
		            {
		                zE.R(1048578, "Either input filename or input stream should be specified, but not both");
		            }
		            if (!zE.l(this.ewg) && !System.IO.File.Exists(this.ewg))
		            {
		                zE.R(26214401, "The input file does not exist");
		            }
		            if (!zE.l(this.ewg))
		            {
		                this.ewc = Qys.V(this.ewg);
		            }
		            else
		            {
		                if (this.ewi == null)
		                {
		                    this.ewc = Qys.U(this.ewk);
		                }
		                else
		                {
		                    this.ewc = this.ewi;
		                }
		            }
	        }
	         /// <summary>
	         /// Input setup that always works on a private stream, never on the caller's. It checks
	         /// the sources like V() and also rejects an output file name together with an output
	         /// stream. With an empty r, a file or stream input is copied into a MemoryStream. With
	         /// a temp path, the data goes to a temp file named by f(). Byte-array input is wrapped
	         /// with Qys.U in both cases. i(bool) is the matching cleanup.
	         /// </summary>
	         protected  void R()  // PrepareInputStream
	         {
		             if (zE.l(this.ewg) && (this.ewi == null) && ((this.ewk == null) || (((System.Array)this.ewk).Length == 0))) zE.R(1048578, "Neither input filename nor an input stream have been provided");
		            if (!zE.l(this.ewg) && (this.ewi != null))
		            {
		                zE.R(1048578, "Either input filename or input stream should be specified, but not both");
		            }
		            if (!zE.l(this.ewg) && !System.IO.File.Exists(this.ewg))
		            {
		                zE.R(26214401, "The input file does not exist");
		            }
		            if (!zE.l(this.ewh) && (this.ewj != null))
		            {
		                zE.R(1048578, "Either output filename or output stream should be specified, but not both");
		            }
		            // ewq is cleared first, so i(bool) deletes a temp file only when this run
		            // created one and never one left by an earlier call.
		            this.ewq = "";
		            if (!zE.l(this.ewg))
		            {
		                // No temp path means the whole file is read into memory, and the file
		                // stream is given up in the finally even if the copy fails.
		                if (zE.l(this.r))
		                {
		                    System.IO.Stream fs;
		                    fs = Qys.V(this.ewg);
		                    try
		                    {
		                        this.ewc = new System.IO.MemoryStream();
		                        SBStreams.__Global.CopyStream(fs, this.ewc, 0, SBStreams.__Global.StreamSize(fs), false);
		                        // The copy leaves ewc positioned at its end, so it is moved back
		                        // to 0 before the document is read from it.
		                        SBStreams.__Global.SetStreamPosition(this.ewc, 0);
		                    }
		                    finally
		                    {
		                        object tmp512 = fs;zE.J(ref tmp512);fs = (System.IO.Stream)tmp512;
		                    }
		                }
		                else
		                {
		                    try
		                    {
		                        // f() must run before the copy because it sets ewq; File.Copy with
		                        // overwrite true replaces a file that appeared after f() checked
		                        // the name.
		                        this.f();
		                        System.IO.File.Copy(this.ewg, this.ewq, true);
		                    }
		                    catch (System.Exception E)
		                    {
		                        // Exceptions from naming or copying are passed to Qys.H with a
		                        // fixed message.
		                        Qys.H(E, "Failed to create a temporary file");
		                    }
		                    this.ewc = Qys.i(this.ewq);
		                }
		            }
		            else
		            {
		                if (this.ewi == null)
		                {
		                    this.ewc = Qys.U(this.ewk);
		                }
		                else
		                {
		                    // Stream input with no temp path is copied into memory, so the work
		                    // never touches the caller's stream afterwards.
		                    if (zE.l(this.r))
		                    {
		                        this.ewc = new System.IO.MemoryStream();
		                        SBStreams.__Global.CopyStream(this.ewi, this.ewc, 0, SBStreams.__Global.StreamSize(this.ewi), true);
		                        SBStreams.__Global.SetStreamPosition(this.ewc, 0);
		                    }
		                    else
		                    {
		                        try
		                        {
		                            this.f();
		                        }
		                        catch (System.Exception E)
		                        {
		                            Qys.H(E, "Failed to create a temporary file");
		                        }
		                        // With a temp path, the caller's stream is copied into a new
		                        // stream at ewq, which i(bool) deletes once output is done.
		                        this.ewc = Qys.l(this.ewq);
		                        SBStreams.__Global.CopyStream(this.ewi, this.ewc, 0, SBStreams.__Global.StreamSize(this.ewi), true);
		                        SBStreams.__Global.SetStreamPosition(this.ewc, 0);
		                    }
		                }
		            }
	        }
	         /// <summary>
	         /// Releases ewc unless it is the very stream the caller supplied in ewi, which can
	         /// only happen after V(), so the caller's stream stays with its owner.
	         /// </summary>
	         protected  void n()  // FinishInputStream
	         {
		             if (this.ewc != this.ewi)
		            {
		                object tmp513 = this.ewc;zE.J(ref tmp513);this.ewc = (System.IO.Stream)tmp513;
		            }
	        }
	         /// <summary>
	         /// Closes a run started by R(). When AOutputData is true, ewc is passed to Qys.l with
	         /// the output file name, output stream and temp path, and the result is kept in ewl,
	         /// the value read by the OutputData getter. ewc is released in every case.
	         /// </summary>
	         protected  void i(bool AOutputData)  // FinishOutputStream
	         {
		             if (AOutputData)
		            {
		                this.ewl = Qys.l(this.ewc, this.ewh, this.ewj, this.r);
		            }
		            // ewc is released before the temp file is deleted, because in the temp-path
		            // branches of R() ewc is a stream on the file at ewq.
		            object tmp514 = this.ewc;zE.J(ref tmp514);this.ewc = (System.IO.Stream)tmp514;
		            // Deletion happens only when R() set ewq this run; File.Delete throws if the
		            // file is held open elsewhere.
		            if (!zE.l(this.ewq))
		            {
		                System.IO.File.Delete(this.ewq);
		            }
	        }
	         /// <summary>
	         /// Handles every name collected in ewr by CreateTemporaryStream, testing each with
	         /// zE.GM and passing it to zE.GB. Each entry has its own try, so one failing entry
	         /// does not stop the rest unless DefaultExceptionHandler asks for a rethrow. The outer
	         /// finally empties ewr in every case, so names are never handled twice.
	         /// </summary>
	         protected  void g()  // DeleteTemporaryFiles
	         {
		             try
		            {
		                // The do-while is guarded by i <= Count-1; with an empty list tmp515 is -1
		                // and the body never runs, and with three names it handles indexes 0, 1
		                // and 2.
		                int tmp515 = this.ewr.Count - 1;
		                int i = 0;
		                if (i <= tmp515)
		                {
		                    do
		                    {
		                        try
		                        {
		                            if (zE.GM(this.ewr[i]))
		                            {
		                                zE.GB(this.ewr[i]);
		                            }
		                        }
		                        catch (System.Exception E)
		                        {
		                            if (SBBaseClasses.__Global.DefaultExceptionHandler(E, "")) throw;
		                        }
		                        i += 1;
		                    }
		                    while (i != tmp515 + 1);
		                }
		            }
		            finally
		            {
		                this.ewr.Clear();
		            }
	        }
	         /// <summary>
	         /// Refreshes the public snapshots from ewb. ewf gets one QKr per page and ewe gets one
	         /// record per attachment, both in document order. Without a document it returns at
	         /// once and leaves both lists as they were.
	         /// </summary>
	         protected  void C()  // UpdateDocumentStructureInformation
	         {
		             if (this.ewb == null)
		            {
		                return;
		            }
		            // Clearing first means pages from a previously loaded document never mix with
		            // the current ones.
		            this.ewf.Clear();
		            int tmp516 = this.ewb.PageInfoCount - 1;
		            int i = 0;
		            if (i <= tmp516)
		            {
		                do
		                {
		                    // Each page gets its own QKr, whose IL copies sizes, rotation and
		                    // rounded crop and media box values from the page info.
		                    QKr info = new QKr();
		                    info.IL(this.ewb[i]);
		                    this.ewf.i(info);
		                    i += 1;
		                }
		                while (i != tmp516 + 1);
		            }
		            // Attachments are rebuilt through S(), which applies the same name choice used
		            // everywhere else.
		            this.ewe.Clear();
		            tmp516 = this.ewb.AttachedFileCount - 1;
		            i = 0;
		            if (i <= tmp516)
		            {
		                do
		                {
		                    this.S(this.ewb.get_AttachedFiles(i));
		                    i += 1;
		                }
		                while (i != tmp516 + 1);
		            }
	        }
	         /// <summary>
	         /// Runs after a document is loaded. It first sends the "DocumentLoaded" notification
	         /// through kz, then lets the derived class's Ik decide whether to go on. The flag
	         /// travels in the array tmp517 so Ik can change it; the value read back by zE.GQ
	         /// decides whether zE.R is called with 1048582.
	         /// </summary>
	         protected  void Q()  // DoAfterLoad
	         {
		             this.kz("DocumentLoaded", "");
		            bool cancel = false;
		            bool[] tmp517 = zE.GP(cancel);
		            this.Ik(tmp517);
		            cancel = zE.GQ(tmp517);
		            if (cancel)
		            {
		                zE.R(1048582, "Cancelled by the user");
		            }
	        }
	         /// <summary>
	         /// Applies the stored ReassembleMode to the loaded file. "disabled" sets
	         /// PromptReassemble to false and "enabled" sets it to true. "hybrid" sets it to true
	         /// only when HybridXRefUsed is true. "auto", and "hybrid" on files without a hybrid
	         /// xref, leave the file's own value untouched. Nothing happens before a document and
	         /// its PDFFile exist.
	         /// </summary>
	         protected  void O()  // SetReassembleMode
	         {
		             if ((this.ewb == null) || (this.ewb.PDFFile == null))
		            {
		                return;
		            }
		            if (SBStrUtils.__Global.StringEquals(this.ewp, "disabled", true))
		            {
		                this.ewb.PDFFile.PromptReassemble = false;
		            }
		            else
		            {
		                if (SBStrUtils.__Global.StringEquals(this.ewp, "enabled", true))
		                {
		                    this.ewb.PDFFile.PromptReassemble = true;
		                }
		                else
		                {
		                    if (SBStrUtils.__Global.StringEquals(this.ewp, "hybrid", true) && this.ewb.PDFFile.HybridXRefUsed)
		                    {
		                        this.ewb.PDFFile.PromptReassemble = true;
		                    }
		                }
		            }
	        }
	         /// <summary>
	         /// Supplies scratch streams on request, in an (object Sender, ref ..., ref ...)
	         /// handler shape. With no temp path the stream is a MemoryStream; otherwise it is a
	         /// file stream named by i(), and the name is added to ewr so g() can handle it later.
	         /// AOwn is set to true in both branches.
	         /// </summary>
	         protected  void R(object Sender, ref System.IO.Stream AStream, ref bool AOwn)  // CreateTemporaryStream
	         {
		             if (zE.l(this.r))
		            {
		                AStream = new System.IO.MemoryStream();
		                AOwn = true;
		            }
		            else
		            {
		                string tempName = null;
		                tempName = this.i();
		                AStream = Qys.l(tempName);
		                AOwn = true;
		                this.ewr.Add(tempName);
		            }
	        }
	         /// <summary>
	         /// Does nothing here; Q() calls it with "DocumentLoaded", and derived classes can
	         /// override it to react.
	         /// </summary>
	         protected virtual void kz(string AEventName, string AEventData)  // FireNotification
	         {
	        }
	         /// <summary>
	         /// Inverse of QKG.S: DisableAll resets every permission, then each of the low eight
	         /// bits of APerms switches one on. Bit 1 is Annotations, 2 Assemble, 4 Extract, 8
	         /// ExtractAcc, 16 FillInForms, 32 HighQualityPrint, 64 LowQualityPrint and 128 Modify.
	         /// For example, 48 enables FillInForms and HighQualityPrint only; higher bits are
	         /// ignored.
	         /// </summary>
	         protected  void O(int APerms, SBPDFUtils.TElPDFPermissions APermissions)  // ApplyPermissions
	         {
		             // DisableAll runs first so any permission not named by a set bit ends up off,
		             // whatever it was before.
		             APermissions.DisableAll();
		            APermissions.Annotations = (APerms & 1) == 1;
		            APermissions.Assemble = (APerms & 2) == 2;
		            APermissions.Extract = (APerms & 4) == 4;
		            APermissions.ExtractAcc = (APerms & 8) == 8;
		            APermissions.FillInForms = (APerms & 16) == 16;
		            APermissions.HighQualityPrint = (APerms & 32) == 32;
		            APermissions.LowQualityPrint = (APerms & 64) == 64;
		            APermissions.Modify = (APerms & 128) == 128;
	        }

	         // constructors
	         public QKO(object aOwner, object aFactory) : base(aOwner, aFactory)
	         {
		             // Every run starts with no document and no working stream; the input and
		             // output file names start as "".
		             this.ewb = null;
		            this.ewc = null;
		            this.ewg = "";
		            this.ewh = "";
		            this.ewi = null;
		            this.ewj = null;
		            this.ewm = false;
		            this.ewn = false;
		            this.ewo = false;
		            // The default mode "auto" leaves PromptReassemble to the file in O().
		            this.ewp = "auto";
		            this.ewq = "";
		            // An empty temp path makes R() and CreateTemporaryStream work in memory until
		            // TempPath is set through z().
		            this.r = "";
		            // ewr and the three public lists are created here, so the getters and C() can
		            // rely on them existing from construction on.
		            this.ewr = new SBStringList.TElStringList();
		            this.ewd = new QKG();
		            this.ewe = new Qwx();
		            this.ewf = new QKf();
	        }

	         // destructors
	         public override void Lu()
	         {
		            // The document, the permission holder and both lists are released first, each
		            // through the same boxed zE.J pattern.
		            object tmp518 = this.ewb;zE.J(ref tmp518);this.ewb = (SBPDF.TElPDFDocument)tmp518;
		            object tmp519 = this.ewd;zE.J(ref tmp519);this.ewd = (QKG)tmp519;
		            object tmp520 = this.ewe;zE.J(ref tmp520);this.ewe = (Qwx)tmp520;
		            object tmp521 = this.ewf;zE.J(ref tmp521);this.ewf = (QKf)tmp521;
		            // g() must run before ewr is released, because it reads and then clears that
		            // list.
		            this.g();
		            object tmp522 = this.ewr;zE.J(ref tmp522);this.ewr = (SBStringList.TElStringList)tmp522;
		            this.ewb = null;
		            // The base teardown runs last, after every field owned here has been given up.
		            base.Lu();
	        }

	         // fields
	         protected SBPDF.TElPDFDocument ewb;
	         /// <summary>
	         /// Working stream set by R() or V() and released by n() or i(bool); after V() it can
	         /// be the caller's own ewi.
	         /// </summary>
	         protected System.IO.Stream ewc;
	         /// <summary>
	         /// Permission and encryption snapshot returned by the Permissions getter, created in
	         /// the constructor and released in Lu.
	         /// </summary>
	         protected QKG ewd;
	         /// <summary>
	         /// Attachment records, rebuilt by C() through S() and exposed by the AttachedFiles
	         /// getter.
	         /// </summary>
	         protected Qwx ewe;
	         /// <summary>
	         /// Page geometry snapshots, one QKr per page, refilled by C().
	         /// </summary>
	         protected QKf ewf;
	         /// <summary>
	         /// Input file name; a non-empty value takes priority over stream and byte input.
	         /// </summary>
	         protected string ewg;
	         /// <summary>
	         /// Output file name, passed on by i(bool).
	         /// </summary>
	         protected string ewh;
	         /// <summary>
	         /// Caller-owned input stream; n() compares ewc against it so it is not released.
	         /// </summary>
	         protected System.IO.Stream ewi;
	         /// <summary>
	         /// Caller's output stream, used by i(bool).
	         /// </summary>
	         protected System.IO.Stream ewj;
	         /// <summary>
	         /// Input bytes, used only when neither a file name nor a stream is given.
	         /// </summary>
	         protected byte[] ewk;
	         /// <summary>
	         /// Output bytes set by i(bool) when it is asked to produce output.
	         /// </summary>
	         protected byte[] ewl;
	         // fields
	         protected bool ewm;
	         protected bool ewn;
	         /// <summary>
	         /// EnableOldSignatures setting, stored and read by z() and km() only.
	         /// </summary>
	         protected bool ewo;
	         /// <summary>
	         /// ReassembleMode text: one of the four words accepted by z(), with "auto" as the
	         /// default; applied by O().
	         /// </summary>
	         protected string ewp;
	         // fields
	         protected string ewq;
	         /// <summary>
	         /// Temporary directory; empty means memory streams are used in R() and
	         /// CreateTemporaryStream.
	         /// </summary>
	         protected string r;
	         /// <summary>
	         /// Names of temp files created by CreateTemporaryStream, handled and cleared by g().
	         /// </summary>
	         protected SBStringList.TElStringList ewr;

	         /// <summary>
	         /// Export overload that returns the result of y, with no file path and no stream.
	         /// </summary>
	         public byte[] g(int index)  // ExportAttachedFile
	         {
		             return this.y(index, "", null);
	        }
	         /// <summary>
	         /// Export overload for a file path; the bytes returned by y are discarded.
	         /// </summary>
	         public void Y(int index, string fileName)  // ExportAttachedFile
	         {
		             this.y(index, fileName, null);
	        }
	         /// <summary>
	         /// Export overload that hands the caller's stream to y; the returned bytes are
	         /// discarded.
	         /// </summary>
	         public void d(int index, System.IO.Stream attStm)  // ExportAttachedFile
	         {
		             this.y(index, "", attStm);
	        }

	         /// <summary>
	         /// Every QKO instance returns the same shared rG instance created in rG's static
	         /// constructor.
	         /// </summary>
	         public override zp.GL Ly() => QKO.rG.B;
	        // type
	        public class rG : QyD.Gi
	        {
	         /// <summary>
	         /// The single shared instance, assigned once in the static constructor.
	         /// </summary>
	         internal static readonly QKO.rG B;
	         public rG() : base()
	         {

	         }
	         /// <summary>
	         /// Reports QKO as the type this descriptor belongs to.
	         /// </summary>
	         public override System.Type Lr()
	         {
	             return typeof(QKO);
	         }
	         /// <summary>
	         /// Runs once before first use of rG, so B is set before Ly() can return it.
	         /// </summary>
	         static rG()
	         {
	             QKO.rG.B = new QKO.rG();
	         }
	         /// <summary>
	         /// QKO is abstract, so this always throws instead of producing an instance.
	         /// </summary>
	         public override object kF(object Self, object I)
	         {
	             throw new System.Exception("abstract method");
	         }
	         public override void Lz()
	         {
	             base.Lz();
	         }
	         public override void IF()
	         {
	             base.IF();
	         }
	        }

	    }
	    /// <summary>
	    /// Snapshot of a document's security handler: encryption mode, algorithm code, key size,
	    /// custom handler name, metadata encryption and packed user permissions. R() resets it to
	    /// defaults, and R(handler) fills it from a handler.
	    /// </summary>
	    public class QKG : zs
	    {
	     // fields
	     public QKO p;
	     /// <summary>
	     /// Encryption mode: 0 after reset, 1 for a password security handler, 2 for any other
	     /// handler.
	     /// </summary>
	     public int F;
		/// <summary>
		/// Algorithm code copied from StreamEncryptionAlgorithm, 32767 after reset; turned into a
		/// name by QOG.YT in a().
		/// </summary>
		public int k;
		public bool N;
		/// <summary>
		/// Key length, copied only when k equals 28673 and 0 for every other algorithm.
		/// </summary>
		public int L;
	     public string ews;
		/// <summary>
		/// False after reset. For a password handler with algorithm 28679 it is true only when
		/// RevisionNumber is 6; for every other handler or algorithm it is true.
		/// </summary>
		public bool x;
	     /// <summary>
	     /// Permission bits packed by S(); they are set only for password handlers and keep their
	     /// earlier value for other handlers.
	     /// </summary>
	     public int I;

	     /// <summary>
	     /// Restores all settings to their no-encryption defaults; used by the constructor and for
	     /// a null handler.
	     /// </summary>
	     public void R()
	     {
		         F = 0;
		        N = false;
		        I = 0;
		        k = 32767;
		        L = 0;
		        ews = "";
		        x = false;
	    }
	     public void R(SBPDF.TElPDFSecurityHandler ASecurityHandler)
	     {
		         if (ASecurityHandler == null)
		        {
		            R();
		        }
		        else
		        {
		            // Every handler that is not a password handler, whatever its type, counts as
		            // mode 2.
		            if (ASecurityHandler is SBPDFSecurity.TElPDFPasswordSecurityHandler)
		            {
		                this.F = 1;
		            }
		            else
		            {
		                this.F = 2;
		            }
		            this.N = ASecurityHandler.EncryptMetadata;
		            this.k = ASecurityHandler.StreamEncryptionAlgorithm;
		            if (this.k == 28673)
		            {
		                this.L = ASecurityHandler.StreamEncryptionKeyBits;
		            }
		            else
		            {
		                this.L = 0;
		            }
		            this.ews = ASecurityHandler.CustomName;
		            if ((this.k == 28679) && (ASecurityHandler is SBPDFSecurity.TElPDFPasswordSecurityHandler))
		            {
		                this.x = (ASecurityHandler as SBPDFSecurity.TElPDFPasswordSecurityHandler).RevisionNumber == 6;
		            }
		            else
		            {
		                this.x = true;
		            }
		            if (ASecurityHandler is SBPDFSecurity.TElPDFPasswordSecurityHandler)
		            {
		                this.I = this.S((ASecurityHandler as SBPDFSecurity.TElPDFPasswordSecurityHandler).Permissions);
		            }
		        }
	    }
	     /// <summary>
	     /// Packs permission flags into bits in the layout QKO.O reads back: Annotations 1,
	     /// Assemble 2, Extract 4, ExtractAcc 8, FillInForms 16, HighQualityPrint 32,
	     /// LowQualityPrint 64, Modify 128. Annotations plus Modify gives 129, and no flags gives
	     /// 0.
	     /// </summary>
	     public int S(SBPDFUtils.TElPDFPermissions APerms)
	     {
		         int Result = 0;
		        if (APerms.Annotations)
		        {
		            Result |= 1;
		        }
		        if (APerms.Assemble)
		        {
		            Result |= 2;
		        }
		        if (APerms.Extract)
		        {
		            Result |= 4;
		        }
		        if (APerms.ExtractAcc)
		        {
		            Result |= 8;
		        }
		        if (APerms.FillInForms)
		        {
		            Result |= 16;
		        }
		        if (APerms.HighQualityPrint)
		        {
		            Result |= 32;
		        }
		        if (APerms.LowQualityPrint)
		        {
		            Result |= 64;
		        }
		        if (APerms.Modify)
		        {
		            Result |= 128;
		        }
		        return Result;
	    }
	     // vmethods
	     public override zs Lj()
	     {
		         // Factory used by the list machinery; it yields a freshly reset QKG.
		         return new QKG();
	    }
	     public override void ko(zs a)
	     {
		         // Accepts only another QKG; any other type is passed to zE.Y.
		         if (!(a is QKG))
		        {
		            zE.Y();
		        }
	    }

	     // constructors
	     public QKG()
	     {
		         // The local alias only makes R() run on this instance; p starts null and nothing
		         // in this class sets it.
		         QKG aOwner = this;
		        p = null;
		        aOwner.R();
	    }

	     // destructors
	     public override void Lu()
	     {
		         base.Lu();
	    }

	     /// <summary>
	     /// Returns the mode code set by R: 0, 1 or 2.
	     /// </summary>
	     public int S()  // EncryptionMode
	     { return this.F; }

	     /// <summary>
	     /// Converts the stored algorithm code into its name through QOG.YT.
	     /// </summary>
	     public string a()  // EncryptionAlgorithm
	     { return QOG.YT(this.k); }

	     public bool C()  // EncryptMetadata
	     { return this.N; }
	     public int i()  // UserPermissions
	     { return this.I; }

	    }
	    /// <summary>
	    /// List type for QKG items: Lc produces new lists of this type and Lq produces new QKG
	    /// elements.
	    /// </summary>
	    public class QKw : zm, System.Collections.IList
	    {
	     // vmethods
	     public override zm Lc()
	     {
		         return new QKw();
	    }
	     public override zs Lq()
	     {
		         return new QKG();
	    }

	     // constructors
	     public QKw()
	     {

	    }

	     // destructors
	     public override void Lu()
	     {
		         base.Lu();
	    }

	     /// <summary>
	     /// Accepts only another QKw before the base implementation runs.
	     /// </summary>
	     public override void ku(zm a)
	     {
		         if (!(a is QKw))
		        {
		            zE.Y();
		        }
		        base.ku(a);
	    }

	    }
	    /// <summary>
	    /// Integer copy of one page's geometry. IL takes sizes and rotation as they are and rounds
	    /// the crop and media box corners, so later reads need no access to the document.
	    /// </summary>
	    public class QKr : zs
	    {
	     // fields
	     public int X;
	     public int G;
	     public int l;
	     public int o;
	     public int w;
	     public int P;
		public int ewt;
		public int c;
		public int A;
		public int k;
		public int ewu;
		/// <summary>
		/// Height, Width and Rotate are copied before the try, so they are kept even when reading
		/// or rounding a box corner fails. In that case DefaultExceptionHandler decides whether to
		/// rethrow; if it does not, the remaining corners keep their previous values, 0 for a new
		/// record.
		/// </summary>
		public void IL(SBPDF.TElPDFPageInfo LPageInfo)
	     {
		         this.w = LPageInfo.Height;
		        this.P = LPageInfo.Width;
		        this.ewt = LPageInfo.Rotate;
		        try
		        {
		            // Rounds with Math.Round, halves to even, as km does, so a value of 0.5 stored
		            // here becomes 0.
		            this.X = (int)((int)System.Math.Round(LPageInfo.CropLLX));
		            this.G = (int)((int)System.Math.Round(LPageInfo.CropLLY));
		            this.l = (int)((int)System.Math.Round(LPageInfo.CropURX));
		            this.o = (int)((int)System.Math.Round(LPageInfo.CropURY));
		            this.c = (int)((int)System.Math.Round(LPageInfo.MediaLLX));
		            this.A = (int)((int)System.Math.Round(LPageInfo.MediaLLY));
		            this.k = (int)((int)System.Math.Round(LPageInfo.MediaURX));
		            this.ewu = (int)((int)System.Math.Round(LPageInfo.MediaURY));
		        }
		        catch (System.Exception E)
		        {
		            if (SBBaseClasses.__Global.DefaultExceptionHandler(E, "")) throw;
		        }
	    }
	     // vmethods
	     public override zs Lj()
	     {
		         // Factory used by the list machinery for new page records.
		         return new QKr();
	    }
	     public override void ko(zs a)
	     {
		         // Accepts only another QKr; any other type is passed to zE.Y.
		         if (!(a is QKr))
		        {
		            zE.Y();
		        }
	    }

	     // constructors
	     public QKr()
	     {

	    }

	     // destructors
	     public override void Lu()
	     {
		         base.Lu();
	    }

	     /// <summary>
	     /// Rounded lower-left x of the crop box.
	     /// </summary>
	     public int Q()  // CropLLX
	     { return this.X; }

	     public int n()  // CropLLY
	     { return this.G; }

	     public int O()  // CropURX
	     { return this.l; }

	     public int f()  // CropURY
	     { return this.o; }

	     /// <summary>
	     /// Page height taken unrounded from the page info.
	     /// </summary>
	     public int U()  // Height
	     { return this.w; }

	     public int K()  // Width
	     { return this.P; }

	     /// <summary>
	     /// Rotation as stored by the page info, for example 90 or 270 for sideways pages.
	     /// </summary>
	     public int J()  // Rotate
	     { return this.ewt; }

	     /// <summary>
	     /// Rounded lower-left x of the media box.
	     /// </summary>
	     public int a()  // MediaLLX
	     { return this.c; }

	     public int H()  // MediaLLY
	     { return this.A; }

	     public int p()  // MediaURX
	     { return this.k; }

	     public int E()  // MediaURY
	     { return this.ewu; }

	    }
	    /// <summary>
	    /// List type that holds QKr page records; it backs ewf, which C() fills with one record per
	    /// page.
	    /// </summary>
	    public class QKf : zm, System.Collections.IList
	    {
	     // vmethods
	     public override zm Lc()
	     {
		         return new QKf();
	    }
	     public override zs Lq()
	     {
		         return new QKr();
	    }

	     // constructors
	     public QKf()
	     {

	    }

	     // destructors
	     public override void Lu()
	     {
		         base.Lu();
	    }

	     public override void ku(zm a)
	     {
		         // Accepts only another QKf before the base implementation runs.
		         if (!(a is QKf))
		        {
		            zE.Y();
		        }
		        base.ku(a);
	    }

	    }
}
