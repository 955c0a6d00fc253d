#if SB_USE_CODEBASE_INTEROP_NET
namespace sbx220a
{
using sbx220a;

#pragma warning disable 219
    using System;




    public abstract class kUU : sbx220a.kEp
    {
        public class uX : sbx220a.kEp.Fi
        {
            internal static readonly kUU.uX U = new kUU.uX();

            public uX() : base()
            {
            }

            public override Type ol()
            {
                return typeof(kUU);
            }

            public override object vX(object first, object second)
            {
                throw new Exception("abstract method");
            }

            public override void oe()
            {
                base.oe();
            }

            public override void ot()
            {
                base.ot();
            }
        }




        #region Variables and properties
        public string Q()
        {
            return fdh;
        }



        public void h(System.String value)
        {
            fdh = value;
        }



        public System.IO.Stream B()
        {
            return fdj;
        }




        public void y(System.IO.Stream value)
        {
            fdj = value;
        }




        public byte[] W()
        {
            return fdl;
        }




        public void T(byte[] value)
        {
            fdl = xx.ge(value);
        }



        public System.String Z()
        {
            return fdi;
        }



        public void W(System.String value)
        {
            fdi = value;
        }
        public System.IO.Stream oh()
        {
            return fdk;
        }




        public void R(System.IO.Stream value)
        {
            fdk = value;
        }




        public byte[] oN()
        {
            return fdm;
        }



        public sbx220a.kUJ oL()
        {
            return fde;
        }



        public sbx220a.kfN oV()
        {
            return fdf;
        }



        public sbx220a.kUS oR()
        {
            return fdg;
        }

        protected SBPDF.TElPDFDocument fdc;
        protected System.IO.Stream fdd;
        protected sbx220a.kUJ fde;
        protected sbx220a.kfN fdf;
        protected sbx220a.kUS fdg;
        protected System.String fdh;
        protected System.String fdi;
        protected System.IO.Stream fdj;
        protected System.IO.Stream fdk;
        protected byte[] fdl;
        protected byte[] fdm;
        protected Boolean fdn;
        protected Boolean fdo;
        protected System.String fdp;
        protected System.String fdq;

        /// <summary>
        /// The names of the temporary files created while processing.
        /// </summary>
        protected SBStringList.TElStringList fdr;
        #endregion

        #region Methods

        protected abstract void rv(Boolean[] cancel);


        protected void h()
        {



            String kTempName;
            if (!xx.K(fdh))
                kTempName = SBStrUtils.__Global.SBExtractFileName(fdh);
            else
                kTempName = "temp.tmp";


            fdp = SBStrUtils.__Global.PathConcatenate(fdq, SBStrUtils.__Global.ReplaceExt(kTempName, "tmp"));
            var kCount = 0;
            while (System.IO.File.Exists(fdp))
            {
                kCount = kCount + 1;
                fdp = SBStrUtils.__Global.PathConcatenate(fdq, SBStrUtils.__Global.ReplaceExt(kTempName, "tmp" + xx.gr(kCount)));
            }
        }

        /// <summary>
        /// Generates a unique temporary file name
        /// </summary>
        protected String N()
        {

            String kTempDir;
            kTempDir = (String)(fdq);
            if (!(SBStrUtils.__Global.StringEndsWith(kTempDir, ("\\"))))
                kTempDir = kTempDir + ("\\");
            kTempDir = kTempDir + ("sbxt");

            var i = (int)(SBRandom.__Global.SBRndGenerate(2147483647u));
            var result = kTempDir + (SBUtils.__Global.IntToHex((int)i, 8) + (".tmp"));

            while (System.IO.File.Exists(result))
            {
                i++;
                result = kTempDir + (SBUtils.__Global.IntToHex((int)i, 8) + (".tmp"));
            }
            return result;
        }

        protected void L()
        {
            if (xx.K(fdh) && (fdj == null) && (fdl == null || fdl.Length == 0))
                xx.T(1048578, "Neither input filename nor an input stream have been provided");
            if (!xx.K(fdh) && (fdj != null))
                xx.T(1048578, "Either input filename or input stream should be specified, but not both");
            if (!xx.K(fdh) && !System.IO.File.Exists(fdh))
                xx.T(26214401, "The input file does not exist");
            if (!xx.K(fdh))
                fdd = zH.oP(fdh);
            else if (fdj == null)
                fdd = zH.ow(fdl);
            else
                fdd = fdj;

        }

        protected void V()
        {
            if (xx.K(fdh) && (fdj == null) && (fdl == null || fdl.Length == 0))
                xx.T(1048578, "Neither input filename nor an input stream have been provided");
            if (!xx.K(fdh) && (fdj != null))
                xx.T(1048578, "Either input filename or input stream should be specified, but not both");
            if (!xx.K(fdh) && !System.IO.File.Exists(fdh))
                xx.T(26214401, "The input file does not exist");
            if (!xx.K(fdi) && (fdk != null))
                xx.T(1048578, "Either output filename or output stream should be specified, but not both");




            fdp = "";
            if (!xx.K(fdh))
            {
                if (xx.K(fdq))
                {
                    using (var LocalStream = zH.oP(fdh))
                    {
                        fdd = new System.IO.MemoryStream();
                        SBStreams.__Global.CopyStream(LocalStream, fdd, (long)(0), SBStreams.__Global.StreamSize(LocalStream), false);
                        SBStreams.__Global.SetStreamPosition(fdd, (long)(0));
                    }
                }
                else
                {
                    try
                    {
                        this.h();
                        System.IO.File.Copy(fdh, fdp, true);
                    }
                    catch (Exception E)
                    {
                        zH.vn(E, "Failed to create a temporary file");
                    }
                    fdd = zH.ob(fdp);
                }
            }
            else if (fdj == null)
                fdd = zH.ow(fdl);
            else
            {
                if (xx.K(fdq))
                {
                    fdd = new System.IO.MemoryStream();

                    SBStreams.__Global.CopyStream(fdj, fdd, (long)(0), SBStreams.__Global.StreamSize(fdj), true);
                    SBStreams.__Global.SetStreamPosition(fdd, (long)(0));
                }
                else
                {
                    try
                    {
                        this.h();
                    }
                    catch (Exception E)
                    {
                        zH.vn(E, "Failed to create a temporary file");
                    }
                    fdd = zH.oH(fdp);
                    SBStreams.__Global.CopyStream(fdj, fdd, (long)(0), SBStreams.__Global.StreamSize(fdj), true);
                    SBStreams.__Global.SetStreamPosition(fdd, (long)(0));
                }
            }
        }

        protected void R()
        {
            if ((object)fdd != (object)fdj)
            {
                object tempfdd = fdd;
                xx.C(ref tempfdd);
                fdd = (System.IO.Stream)tempfdd;
            }
        }

        protected void B(Boolean save)
        {
            if (save)
                fdm = zH.I(fdd, fdi, fdk, fdq);
            object tempfdd = fdd;
            xx.C(ref tempfdd);
            fdd = (System.IO.Stream)tempfdd;
            if (!xx.K(fdp))
                System.IO.File.Delete(fdp);
        }

        protected void u()
        {
            try
            {
                var upper = (Int32)((Int32)(fdr.Count) - (Int32)1);
                var index = (Int32)(0);
                if (index <= upper)
                {
                    upper++;
                    do
                    {
                        try
                        {
                            if (xx.gC(fdr[index]))
                                xx.gf(fdr[index]);
                        }
                        catch (Exception E)
                        {
                            if (SBBaseClasses.__Global.DefaultExceptionHandler(E, ""))
                                throw;
                        }
                        index++;
                    } while (index != upper);
                }
            }
            finally
            {
                fdr.Clear();
            }
        }

        protected void M()
        {
            if (fdc == null)
                return;

            fdg.Clear();
            var upper = (Int32)((Int32)(fdc.PageInfoCount) - (Int32)1);
            var index = (Int32)(0);
            if (index <= upper)
            {
                upper++;
                do
                {
                    var pageInfo = new sbx220a.kUb();
                    pageInfo.h(fdc[index]);
                    fdg.i(pageInfo);
                    index++;
                } while (index != upper);
            }


            fdf.Clear();
            upper = (Int32)((Int32)(fdc.AttachedFileCount) - (Int32)1);
            index = (Int32)(0);
            if (index <= upper)
            {
                upper++;
                do
                {
                    O(fdc.get_AttachedFiles(index));
                    index++;
                } while (index != upper);
            }
        }

        protected void p()
        {
            vz("DocumentLoaded", "");
            var cancel = (Boolean)(false);
            var cancelRef = xx.gi(cancel);
            rv(cancelRef);
            cancel = xx.gn(cancelRef);
            if (cancel)
                xx.T(1048582, "Cancelled by the user");
        }

        protected void i(System.Object sender, ref System.IO.Stream stream, ref Boolean ownsStream)
        {


            if (xx.K(fdq))
            {
                stream = new System.IO.MemoryStream();
                ownsStream = true;
            }
            else
            {
                var kName = N();
                stream = zH.oH(kName);
                ownsStream = true;

                fdr.Add(kName);
            }
        }
        virtual protected void vz(System.String eventName, System.String eventData)
        {

        }

        protected void @or(Int32 flags, SBPDFUtils.TElPDFPermissions permissions)
        {
            permissions.DisableAll();
            permissions.Annotations = (1 & flags) == 1;
            permissions.Assemble = (2 & flags) == 2;
            permissions.Extract = (4 & flags) == 4;
            permissions.ExtractAcc = (8 & flags) == 8;
            permissions.FillInForms = (16 & flags) == 16;
            permissions.HighQualityPrint = (32 & flags) == 32;
            permissions.LowQualityPrint = (64 & flags) == 64;
            permissions.Modify = (128 & flags) == 128;
        }


        public System.Byte[] Y(System.Int32 index, System.String fileName, System.IO.Stream stream)
        {

            if (fdc == null)
                xx.T(1048579, "Invalid component state");

            if (((index < 0) || (index >= fdc.AttachedFileCount)))
                xx.T(1048577, "Index out of bounds");
            var buffer = new System.IO.MemoryStream();
            try
            {
                fdc.get_AttachedFiles(index).Save(buffer);
                buffer.Position = 0;
                return zH.I(buffer, fileName, stream, fdq);
            }
            finally
            {
                object tempBuffer = buffer;
                xx.C(ref tempBuffer);
                buffer = (System.IO.MemoryStream)tempBuffer;
            }
        }

        public void O(SBPDF.TElPDFFileAttachment attachment)
        {


            var info = new sbx220a.kfk();
            if (!(String.IsNullOrEmpty(attachment.UnicodeFilename)))
                info.kh(attachment.UnicodeFilename);
            else
                info.kh(attachment.Filename);
            info.kf(attachment.Description);
            info.ka(attachment.SubType);
            info.kT(attachment.Size);
            info.kB(attachment.CreationDate);
            info.kD(attachment.ModificationDate);
            info.C(attachment.AssociatedFileRelationshipName);
            fdf.i(info);
        }




        protected override System.String vI(System.String propertyName)
        {
            Int32 index = 0;
            String prop = null;
            System.String result = null;
            if (xx.B(propertyName, "PageInfoCount"))
            {
                if (fdc == null)
                    result = this.oc().oa((Int64)(0));
                else
                    result = this.oc().oa((Int64)(fdc.PageInfoCount));
            }
            else if (SBStrUtils.__Global.StringStartsWith(propertyName, "PageInfo", true))
            {
                if (fdc == null)
                    result = this.oc().oa("");
                else
                {
                    var prefixLength = 8;
                    var count = fdc.PageInfoCount;
                    var prefix = propertyName;

                    // Removing leading property name
                    var s1 = SBStrUtils.__Global.StringRemove(prefix, 0, prefixLength);

                    // Reading index
                    kao.L(s1, count, ref index, ref prop);

                    var pageInfo = fdc[index];
                    if (xx.B(prop, "Width"))
                        result = this.oc().oa((Int64)(pageInfo.Width));
                    else if (xx.B(prop, "Height"))
                        result = this.oc().oa((Int64)(pageInfo.Height));
                    else if (xx.B(prop, "Rotate"))
                        result = this.oc().oa((Int64)(pageInfo.Rotate));
                    else if (xx.B(prop, "CropBoxEmpty"))
                        result = this.oc().oa(pageInfo.CropBoxEmpty());
                    else if (xx.B(prop, "CropLLX"))
                        result = this.oc().oa((Int64)((Int32)(System.Math.Round(pageInfo.CropLLX))));
                    else if (xx.B(prop, "CropLLY"))
                        result = this.oc().oa((Int64)((Int32)(System.Math.Round(pageInfo.CropLLY))));
                    else if (xx.B(prop, "CropURX"))
                        result = this.oc().oa((Int64)((Int32)(System.Math.Round(pageInfo.CropURX))));
                    else if (xx.B(prop, "CropURY"))
                        result = this.oc().oa((Int64)((Int32)(System.Math.Round(pageInfo.CropURY))));
                    else if (xx.B(prop, "MediaLLX"))
                        result = this.oc().oa((Int64)((Int32)(System.Math.Round(pageInfo.MediaLLX))));
                    else if (xx.B(prop, "MediaLLY"))
                        result = this.oc().oa((Int64)((Int32)(System.Math.Round(pageInfo.MediaLLY))));
                    else if (xx.B(prop, "MediaURX"))
                        result = this.oc().oa((Int64)((Int32)(System.Math.Round(pageInfo.MediaURX))));
                    else if (xx.B(prop, "MediaURY"))
                        result = this.oc().oa((Int64)((Int32)(System.Math.Round(pageInfo.MediaURY))));
                    else if (xx.B(prop, "UserUnit"))
                        result = this.oc().oa(pageInfo.UserUnit);
                    else
                        xx.T(1048580, "Invalid property name");
                }
            }
            else if (xx.B(propertyName, "EmptySignatureFieldCount"))
            {
                if (fdc == null)
                    result = this.oc().oa((Int64)(0));
                else
                    result = this.oc().oa((Int64)(fdc.EmptySignatureFieldCount));
            }
            else if (SBStrUtils.__Global.StringStartsWith(propertyName, "EmptySignatureField", true))
            {
                if (fdc == null)
                    result = this.oc().oa("");
                else
                {
                    var count = fdc.EmptySignatureFieldCount;
                    var prefixLength = 19;
                    var prefix = propertyName;

                    // Removing leading property name
                    var sig = SBStrUtils.__Global.StringRemove(prefix, 0, prefixLength);

                    // Reading index
                    kao.L(sig, count, ref index, ref prop);

                    var field = fdc.get_EmptySignatureFields(index);
                    if (xx.B(prop, "Width"))
                        result = this.oc().oa((Int64)(field.Width));
                    else if (xx.B(prop, "Height"))
                        result = this.oc().oa((Int64)(field.Height));
                    else if (xx.B(prop, "ViewWidth"))
                    {
                        if (field.Page >= 0 && field.Page < fdc.PageInfoCount)
                        {
                            var fieldPage = fdc[field.Page];
                            if (fieldPage.Rotate == 90 || fieldPage.Rotate == 270)
                                result = this.oc().oa((Int64)(field.Height));
                            else
                                result = this.oc().oa((Int64)(field.Width));
                        }
                        else
                            result = this.oc().oa((Int64)(field.Width));
                    }
                    else if (xx.B(prop, "ViewHeight"))
                    {
                        if (field.Page >= 0 && field.Page < fdc.PageInfoCount)
                        {
                            var fieldPage = fdc[field.Page];
                            if (fieldPage.Rotate == 90 || fieldPage.Rotate == 270)
                                result = this.oc().oa((Int64)(field.Width));
                            else
                                result = this.oc().oa((Int64)(field.Height));
                        }
                        else
                            result = this.oc().oa((Int64)(field.Height));
                    }
                    else if (xx.B(prop, "OffsetX"))
                        result = this.oc().oa((Int64)(field.OffsetX));
                    else if (xx.B(prop, "OffsetY"))
                        result = this.oc().oa((Int64)(field.OffsetY));
                    else if (xx.B(prop, "Page"))
                        result = this.oc().oa((Int64)(field.Page));
                    else if (xx.B(prop, "Invisible"))
                        result = this.oc().oa(field.Invisible);
                    else if (xx.B(prop, "AddRevInfo"))
                        result = this.oc().oa(field.AddRevInfo);
                    else if (xx.B(prop, "LegalAttestations"))
                        result = this.oc().oa(field.LegalAttestations.Text);
                    else if (xx.B(prop, "TimestampRequired"))
                        result = this.oc().oa(field.TimestampRequired);
                    else if (xx.B(prop, "TSPURL"))
                        result = this.oc().oa(field.TSPURL);
                    else if (xx.B(prop, "FieldName") || xx.B(prop, "Name"))
                        result = this.oc().oa(field.FieldName);
                    else if (xx.B(prop, "FieldFlags") || xx.B(prop, "Flags"))
                    {
                        var list = "";
                        if ((field.FieldFlags & 1) > 0)
                            list = "readonly";
                        if ((field.FieldFlags & 2) > 0)
                        {
                            if (!(String.IsNullOrEmpty(list)))
                                list = list + (",");
                            list = list + ("required");
                        }

                        if ((field.FieldFlags & 4) > 0)
                        {
                            if (!(String.IsNullOrEmpty(list)))
                                list = list + (",");
                            list = list + ("noexport");
                        }

                        result = this.oc().oa(list);
                    }
                    else if (xx.B(prop, "MappingName"))
                        result = this.oc().oa(field.MappingName);
                    else if (xx.B(prop, "AlternateName"))
                        result = this.oc().oa(field.AlternateName);
                    else if (xx.B(prop, "RequiredConstraints"))
                    {
                        var list = "";
                        if ((field.RequiredConstraints & 1) > 0)
                            list = "filter";
                        if ((field.RequiredConstraints & 2) > 0)
                        {
                            if (!(String.IsNullOrEmpty(list)))
                                list = list + (",");
                            list = list + ("subfilter");
                        }

                        if ((field.RequiredConstraints & 4) > 0)
                        {
                            if (!(String.IsNullOrEmpty(list)))
                                list = list + (",");
                            list = list + ("v");
                        }

                        if ((field.RequiredConstraints & 8) > 0)
                        {
                            if (!(String.IsNullOrEmpty(list)))
                                list = list + (",");
                            list = list + ("reasons");
                        }

                        if ((field.RequiredConstraints & 16) > 0)
                        {
                            if (!(String.IsNullOrEmpty(list)))
                                list = list + (",");
                            list = list + ("legalattestation");
                        }

                        if ((field.RequiredConstraints & 32) > 0)
                        {
                            if (!(String.IsNullOrEmpty(list)))
                                list = list + (",");
                            list = list + ("addrevinfo");
                        }

                        if ((field.RequiredConstraints & 64) > 0)
                        {
                            if (!(String.IsNullOrEmpty(list)))
                                list = list + (",");
                            list = list + ("digestmethod");
                        }

                        if ((field.RequiredConstraints & 128) > 0)
                        {
                            if (!(String.IsNullOrEmpty(list)))
                                list = list + (",");
                            list = list + ("lockdocument");
                        }

                        if ((field.RequiredConstraints & 256) > 0)
                        {
                            if (!(String.IsNullOrEmpty(list)))
                                list = list + (",");
                            list = list + ("appearancefilter");
                        }

                        result = this.oc().oa(list);
                    }
                    else if (xx.B(prop, "RequiredFilter"))
                        result = this.oc().oa(field.RequiredFilter);
                    else if (xx.B(prop, "RequiredSubfilters"))
                        result = this.oc().oa(field.RequiredSubfilters.Text);
                    else if (xx.B(prop, "RequiredDigestAlgorithms"))
                    {
                        var list = "";
                        var algorithms = field.RequiredDigestAlgorithms;
                        var upper = (Int32)((Int32)((algorithms != null) ? algorithms.Length : 0) - (Int32)1);
                        var algIndex = (Int32)(0);
                        if (algIndex <= upper)
                        {
                            upper++;
                            do
                            {
                                if (field.RequiredDigestAlgorithms[algIndex] != 32767)
                                {
                                    if (!(String.IsNullOrEmpty(list)))
                                        list = list + (",");
                                    list = list + (sbx220a.kNJ.ka(field.RequiredDigestAlgorithms[algIndex]));
                                }

                                algIndex++;
                            } while (algIndex != upper);
                        }

                        result = this.oc().oa(list);
                    }
                    else if (xx.B(prop, "RequiredReasons"))
                        result = this.oc().oa(field.RequiredReasons.Text);
                    else if (xx.B(prop, "RequiredLockAction"))
                    {
                        String la;
                        if (field.RequiredLockAction == 1)
                            la = "all";
                        else if (field.RequiredLockAction == 2)
                            la = "include";
                        else if (field.RequiredLockAction == 3)
                            la = "exclude";
                        else
                            la = "";

                        result = this.oc().oa(la);
                    }
                    else if (xx.B(prop, "RequiredLockFields"))
                        result = this.oc().oa(field.RequiredLockFields.Text);
                    else if (xx.B(prop, "RequiredAllowedChanges"))
                    {
                        var list = "";
                        if ((field.RequiredAllowedChanges & 1) > 0)
                            list = "fillinforms";
                        if ((field.RequiredAllowedChanges & 2) > 0)
                        {
                            if (!(String.IsNullOrEmpty(list)))
                                list = list + (",");
                            list = list + ("comment");
                        }

                        result = this.oc().oa(list);
                    }
                    else
                        xx.T(1048580, "Invalid property name");
                }
            }
            else if (xx.B(propertyName, "SignatureCount"))
            {
                if (fdc == null)
                    result = this.oc().oa((Int64)(0));
                else
                    result = this.oc().oa((Int64)(fdc.SignatureCount));
            }
            else if (SBStrUtils.__Global.StringStartsWith(propertyName, "Signature", true))
            {
                if (fdc == null)
                    result = this.oc().oa("");
                else
                {
                    var count = fdc.SignatureCount;
                    var prefixLength = 9;
                    var prefix = propertyName;

                    // Removing leading property name
                    var sig = SBStrUtils.__Global.StringRemove(prefix, 0, prefixLength);

                    // Reading index
                    kao.L(sig, count, ref index, ref prop);

                    SBPDF.TElPDFSignature signature = fdc.get_Signatures(index);
                    if (xx.B(prop, "Width"))
                        result = this.oc().oa((Int64)(signature.WidgetProps.Width));
                    else if (xx.B(prop, "Height"))
                        result = this.oc().oa((Int64)(signature.WidgetProps.Height));
                    else if (xx.B(prop, "OffsetX"))
                        result = this.oc().oa((Int64)(signature.WidgetProps.OffsetX));
                    else if (xx.B(prop, "OffsetY"))
                        result = this.oc().oa((Int64)(signature.WidgetProps.OffsetY));
                    else if (xx.B(prop, "Page"))
                        result = this.oc().oa((Int64)(signature.Page));
                    else if (xx.B(prop, "Invisible"))
                        result = this.oc().oa(signature.Invisible);
                    else if (xx.B(prop, "SignatureName") || xx.B(prop, "Name"))
                        result = this.oc().oa(signature.SignatureName);
                    else
                        xx.T(1048580, "Invalid property name");
                }
            }
            else if (xx.B(propertyName, "XMPMetadataContent"))
            {
                if (fdc == null)
                    result = this.oc().oa("");
                else
                    result = this.oc().oa(fdc.XMPMetadataContent);
            }
            else if (xx.B(propertyName, "TempPath"))
                result = this.oc().oa(fdq);
            else
                result = base.vI(propertyName);
            return result;
        }

        /// <summary>
        ///   Writes a property value.
        /// </summary>
        /// <param name="propertyName">
        ///   The property name.
        /// </param>
        /// <param name="value">
        ///   The value to be written to the property.
        /// </param>
        /// <exception cref="zk">
        ///   Thrown on any property writing error.
        /// </exception>
        protected override void z(System.String propertyName, System.String value)
        {
            if (xx.B(propertyName, "XMPMetadataContent"))
            {
                if (fdc == null)
                    xx.T(1048579, "The document is not opened");
                fdc.XMPMetadataContent = this.oc().y(value);
            }
            else if (xx.B(propertyName, "TempPath"))
                fdq = this.oc().B(value);
            else
                base.z(propertyName, value);
        }
        protected override System.String vS(System.String methodName, sbx220a.kEk parameters)
        {
            if (xx.B(methodName, "RemoveEmptySignatureField"))
            {
                if (fdc == null)
                    xx.T(1048579, "The document is not opened");

                var index = -1;
                Int16 kUnsignKind = 0;
                var kCount = (Int32)((Int32)(parameters.get_Count()) - 1);
                var kIndex = (Int32)(0);
                if (kIndex <= kCount)
                {
                    kCount++;
                    do
                    {
                        if (xx.B(parameters.T(kIndex).M(), "Index"))
                            index = (Int32)(xx.TT(parameters.T(kIndex).L(), -1));
                        else if (xx.B(parameters.T(kIndex).M(), "UnsignKind"))
                        {
                            var kind = parameters.T(kIndex).L();
                            if (xx.B(kind, "uskFull") || xx.B(kind, "uskDefault") || xx.B(kind, "0") || xx.B(kind, "1"))
                                kUnsignKind = 0;
                            else if (xx.B(kind, "uskKeepField") || xx.B(kind, "2"))
                                kUnsignKind = 1;
                            else if (xx.B(kind, "uskKeepAppearance") || xx.B(kind, "3"))
                                kUnsignKind = 2;
                        }

                        kIndex++;
                    } while (kIndex != kCount);
                }

                if (index == -1)
                {
                    while (true)
                    {
                        if (fdc.EmptySignatureFieldCount <= 0)
                            break;
                        fdc.RemoveEmptySignatureField(0, kUnsignKind);
                    }
                }
                else
                {
                    fdc.RemoveEmptySignatureField(index, kUnsignKind);
                }
                return "";
            }

            return base.vS(methodName, parameters);
        }

        public kUU(System.Object owner, System.Object context) : base(owner, context)
        {
            fdc = null;
            fdd = null;
            fdh = "";
            fdi = "";
            fdj = null;
            fdk = null;
            fdn = false;
            fdo = false;
            fdp = "";
            fdq = "";
            fdr = new SBStringList.TElStringList();
            fde = new sbx220a.kUJ();
            fdf = new sbx220a.kfN();
            fdg = new sbx220a.kUS();
        }

        public override void oI()
        {
            object tempfdc = fdc;
            xx.C(ref tempfdc);
            fdc = (SBPDF.TElPDFDocument)tempfdc;
            object tempfde = fde;
            xx.C(ref tempfde);
            fde = (sbx220a.kUJ)tempfde;
            object tempfdf = fdf;
            xx.C(ref tempfdf);
            fdf = (sbx220a.kfN)tempfdf;
            object tempfdg = fdg;
            xx.C(ref tempfdg);
            fdg = (sbx220a.kUS)tempfdg;
            u();

            object tempfdr = fdr;
            xx.C(ref tempfdr);
            fdr = (SBStringList.TElStringList)tempfdr;
            fdc = null;
            base.oI();
        }

        #endregion

        public System.Byte[] i(System.Int32 index)
        {
            return this.Y(index, "", null);
        }

        public void ok(System.Int32 index, System.String fileName)
        {
            this.Y(index, fileName, null);
        }

        public void oa(System.Int32 index, System.IO.Stream stream)
        {
            this.Y(index, "", stream);
        }

        public override sbx220a.xR.rz oc()
        {
            return uX.U;
        }
    }
}




namespace sbx220a
{
using sbx220a;

#pragma warning disable 219
    using System;




    public class kUJ : sbx220a.xH
    {
        public sbx220a.kUU p;
        public Int32 W;
        public Int32 fds;
        public Boolean K;
        public Int32 J;
        public System.String q;
        public Boolean g;
        public Int32 E;

        public void h()
        {
            W = (int)(0);
            K = false;
            E = (int)(0);
            fds = (int)(32767);
            J = (int)(0);
            q = "";
            g = false;
        }


        public void h(SBPDF.TElPDFSecurityHandler handler)
        {
            if (handler == null)
                this.h();
            else
            {
                if (handler is SBPDFSecurity.TElPDFPasswordSecurityHandler)
                    W = (int)(1);
                else
                    W = (int)(2);

                K = handler.EncryptMetadata;
                fds = handler.StreamEncryptionAlgorithm;
                if (fds == 28673)
                    J = (int)(handler.StreamEncryptionKeyBits);
                else
                    J = (int)(0);

                q = handler.CustomName;
                if (fds == 28679 && handler is SBPDFSecurity.TElPDFPasswordSecurityHandler)
                    g = (handler as SBPDFSecurity.TElPDFPasswordSecurityHandler).RevisionNumber == 6;
                else
                    g = true;
                if (handler is SBPDFSecurity.TElPDFPasswordSecurityHandler)
                    E = (int)(this.N((handler as SBPDFSecurity.TElPDFPasswordSecurityHandler).Permissions));
            }
        }



        public System.Int32 N(SBPDFUtils.TElPDFPermissions permissions)
        {
            var result = (int)(0);
            if (permissions.Annotations)
                result = (int)(result | 1);
            if (permissions.Assemble)
                result = (int)(result | 2);
            if (permissions.Extract)
                result = (int)(result | 4);
            if (permissions.ExtractAcc)
                result = (int)(result | 8);
            if (permissions.FillInForms)
                result = (int)(result | 16);
            if (permissions.HighQualityPrint)
                result = (int)(result | 32);
            if (permissions.LowQualityPrint)
                result = (int)(result | 64);
            if (permissions.Modify)
                result = (int)(result | 128);
            return result;
        }
        public override sbx220a.xH of()
        {
            return new sbx220a.kUJ();
        }

        public override void vc(sbx220a.xH source)
        {
            if (!(source is sbx220a.kUJ))
                xx.Q();
        }

        public kUJ() : base()
        {
            p = null;
            this.h();
        }

        #region Destructor
        public override void oI()
        {
            base.oI();
        }
        #endregion

        #region Methods
        #region Variables and properties

        #region _Server_
        public System.Int32 F()
        {
            return W;
        }
        #endregion
        #region _Server_
        public System.String d()
        {
            return sbx220a.kNJ.kL(fds);
        }
        #endregion
        #region _Server_
        public System.Boolean B()
        {
            return K;
        }
        #endregion
        #region _Server_
        public System.Int32 O()
        {
            return E;
        }
        #endregion
        #endregion
        #endregion
    }
}




namespace sbx220a
{
using sbx220a;

#pragma warning disable 219
    using System;




    public class kUM : sbx220a.xq, System.Collections.IList
    {
        public override sbx220a.xq on()
        {
            return new sbx220a.kUM();
        }

        public override sbx220a.xH oY()
        {
            return new sbx220a.kUJ();
        }

        public kUM() : base()
        {
        }

        #region Destructor
        public override void oI()
        {
            base.oI();
        }
        #endregion

        #region Methods

        public override void vl(sbx220a.xq source)
        {
            if (!(source is sbx220a.kUM))
                xx.Q();
            base.vl(source);
        }

        #endregion
    }
}




namespace sbx220a
{
using sbx220a;

#pragma warning disable 219
    using System;




    public class kUb : sbx220a.xH
    {
        public Int32 R;
        public Int32 C;
        public Int32 J;
        public Int32 X;
        public Int32 o;
        public Int32 T;
        public Int32 m;
        public Int32 S;
        public Int32 i;
        public Int32 e;
        public Int32 p;
        public void h(SBPDF.TElPDFPageInfo pageInfo)
        {
            o = (int)(pageInfo.Height);
            T = (int)(pageInfo.Width);
            m = (int)(pageInfo.Rotate);
            try
            {
                R = (int)(System.Math.Round(pageInfo.CropLLX));
                C = (int)(System.Math.Round(pageInfo.CropLLY));
                J = (int)(System.Math.Round(pageInfo.CropURX));
                X = (int)(System.Math.Round(pageInfo.CropURY));
                S = (int)(System.Math.Round(pageInfo.MediaLLX));
                i = (int)(System.Math.Round(pageInfo.MediaLLY));
                e = (int)(System.Math.Round(pageInfo.MediaURX));
                p = (int)(System.Math.Round(pageInfo.MediaURY));
            }
            catch (Exception E)
            {
                if (SBBaseClasses.__Global.DefaultExceptionHandler(E, ""))
                    throw;
            }
        }


        public override sbx220a.xH of()
        {
            return new sbx220a.kUb();
        }

        public override void vc(sbx220a.xH source)
        {
            if (!(source is sbx220a.kUb))
                xx.Q();
        }

        public kUb() : base()
        {
        }

        #region Destructor
        public override void oI()
        {
            base.oI();
        }
        #endregion

        #region Methods
        #region Variables and properties

        #region _Server_
        public System.Int32 rz()
        {
            return R;
        }
        #endregion
        #region _Server_
        public System.Int32 kX()
        {
            return C;
        }
        #endregion
        #region _Server_
        public System.Int32 kv()
        {
            return J;
        }
        #endregion
        #region _Server_
        public System.Int32 ko()
        {
            return X;
        }
        #endregion
        #region _Server_
        public System.Int32 kr()
        {
            return o;
        }
        #endregion
        #region _Server_
        public System.Int32 kk()
        {
            return T;
        }
        #endregion
        #region _Server_
        public System.Int32 ka()
        {
            return m;
        }
        #endregion
        #region _Server_
        public System.Int32 kg()
        {
            return S;
        }
        #endregion
        #region _Server_
        public System.Int32 kU()
        {
            return i;
        }
        #endregion
        #region _Server_
        public System.Int32 km()
        {
            return e;
        }
        #endregion
        #region _Server_
        public System.Int32 kS()
        {
            return p;
        }
        #endregion
        #endregion
        #endregion
    }
}




namespace sbx220a
{
using sbx220a;

#pragma warning disable 219
    using System;




    public class kUS : sbx220a.xq, System.Collections.IList
    {
        public override sbx220a.xq on()
        {
            return new sbx220a.kUS();
        }

        public override sbx220a.xH oY()
        {
            return new sbx220a.kUb();
        }

        public kUS() : base()
        {
        }

        #region Destructor
        public override void oI()
        {
            base.oI();
        }
        #endregion

        #region Methods

        public override void vl(sbx220a.xq source)
        {
            if (!(source is sbx220a.kUS))
                xx.Q();
            base.vl(source);
        }

        #endregion
    }
}



#pragma warning restore 219





#endif // #if SB_USE_CODEBASE_INTEROP_NET
