/*
 * Defines two list types and one record of eight PDF permission flags. Each list overrides uR to
 * return a new list of its own type and uf to return a new element: PDFSignatureList makes dNr
 * items and PDFPermissionsList makes PDFPermissions items. Each list's yR override calls TP.l when
 * it is handed a list of another type, then defers to the base. PDFPermissions keeps its flags in
 * protected fields, sets all of them to true, and copies them as a block to or from an
 * SBPDFUtils.TElPDFPermissions.
 */
namespace sbx200D {
    [rZ("PDFSignatureList", "PDFSignature")]
    public class PDFSignatureList : Tw, System.Collections.IList {
        /// <summary>
        /// Returns a new instance of this same list type, built by the parameterless constructor.
        /// </summary>
        public override Tw uR() => new PDFSignatureList();
        public override Tb uf() => new dNr();

        /// <summary>
        /// Casts whatever P returns at that index to dNr; if the stored item is not a dNr, the cast
        /// throws InvalidCastException rather than yielding null.
        /// </summary>
        public dNr GetSignature(int index) {
            return (dNr)P(index);
        }

        public PDFSignatureList() {
            return;
        }

        public override void uC() {
            base.uC();
            return;
        }

        /// <summary>
        /// The type test runs first, so TP.l is reached for any argument that is not a
        /// PDFSignatureList, including null, because the is test is false for null; base.yR follows
        /// whenever TP.l returns normally.
        /// </summary>
        public override void yR(Tw b) {
            if (!(b is PDFSignatureList))
                TP.l();
            base.yR(b);
            return;
        }
    }

    [rT("PDFPermissions", 2052, "")]
    public class PDFPermissions : Tb {
        /// <summary>
        /// There is one field per permission, and CopyTo, CopyFrom and the constructor each touch
        /// all eight, so a new flag has to be added in all three places.
        /// </summary>
        protected bool annotations;
        protected bool assemble;
        protected bool modify;
        protected bool extract;
        protected bool extractAcc;
        protected bool fillInForms;
        protected bool lowQualityPrint;
        protected bool highQualityPrint;
        
        public bool GetAnnotations() => annotations;

        public void SetAnnotations(bool h) {
            annotations = h;
            return;
        }

        public bool GetAssemble() => assemble;

        public void SetAssemble(bool h) {
            assemble = h;
            return;
        }

        public bool GetModify() => modify;

        public void SetModify(bool h) {
            modify = h;
            return;
        }

        public bool GetExtract() => extract;

        public void SetExtract(bool h) {
            extract = h;
            return;
        }

        public bool GetExtractAcc() => extractAcc;

        public void SetExtractAcc(bool h) {
            extractAcc = h;
            return;
        }

        public bool GetFillInForms() => fillInForms;

        public void SetFillInForms(bool h) {
            fillInForms = h;
            return;
        }

        public bool GetLowQualityPrint() => lowQualityPrint;

        public void SetLowQualityPrint(bool h) {
            lowQualityPrint = h;
            return;
        }

        public bool GetHighQualityPrint() => highQualityPrint;

        public void SetHighQualityPrint(bool h) {
            highQualityPrint = h;
            return;
        }

        /// <summary>
        /// Every permission starts as granted, so calling CopyTo on a fresh object sets all eight
        /// TElPDFPermissions flags to true.
        /// </summary>
        public PDFPermissions() {
            annotations = true;
            assemble = true;
            modify = true;
            extract = true;
            extractAcc = true;
            fillInForms = true;
            lowQualityPrint = true;
            highQualityPrint = true;
            return;
        }

        public override void uC() {
            base.uC();
            return;
        }

        /// <summary>
        /// Writes each field to the matching property of h without any checks, so all eight of h's
        /// flags are replaced.
        /// </summary>
        public void CopyTo(SBPDFUtils.TElPDFPermissions h) {
            h.Annotations = annotations;
            h.Assemble = assemble;
            h.Modify = modify;
            h.Extract = extract;
            h.ExtractAcc = extractAcc;
            h.FillInForms = fillInForms;
            h.LowQualityPrint = lowQualityPrint;
            h.HighQualityPrint = highQualityPrint;
            return;
        }

        /// <summary>
        /// This is the inverse of CopyTo: calling CopyFrom(a) and then CopyTo(b) leaves b holding
        /// the same eight values as a.
        /// </summary>
        public void CopyFrom(SBPDFUtils.TElPDFPermissions h) {
            annotations = h.Annotations;
            assemble = h.Assemble;
            modify = h.Modify;
            extract = h.Extract;
            extractAcc = h.ExtractAcc;
            fillInForms = h.FillInForms;
            lowQualityPrint = h.LowQualityPrint;
            highQualityPrint = h.HighQualityPrint;
            return;
        }
    }

    [rZ("PDFPermissionsList", "PDFPermissions")]
    public class PDFPermissionsList : Tw, System.Collections.IList {
        public override Tw uR() => new PDFPermissionsList();
        /// <summary>
        /// This follows the same pattern as PDFSignatureList, except that uf yields PDFPermissions,
        /// whose constructor grants every flag.
        /// </summary>
        public override Tb uf() => new PDFPermissions();

        public PDFPermissionsList() {
            return;
        }

        public override void uC() {
            base.uC();
            return;
        }

        /// <summary>
        /// The same type guard applies here: a null argument, or one that is not a
        /// PDFPermissionsList, reaches TP.l before base.yR.
        /// </summary>
        public override void yR(Tw b) {
            if (!(b is PDFPermissionsList))
                TP.l();
            base.yR(b);
            return;
        }
    }
}
