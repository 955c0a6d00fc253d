/*
 * Runs a signature-processing sequence over an ASiC container and can remove one or all
 * signatures, then may extract container files depending on the mode in B. O and R each choose a
 * path with flp: either work on an already-opened container, or load, process and close the
 * document inside the call. Both verify paths end in Q, which picks archive entries from the file
 * lists of the loaded signatures. V and n set and read the mode. The nested fr class is a factory
 * that supplies new Qan instances and reports the Qan type.
 */
using System;
namespace sbx220w {
    [zO("ASiCVerifier", 8194, "")]
    public class Qan : QvD {
        /// <summary>
        /// Extraction mode used by Q: 0 extracts nothing, 1 extracts every file entry, 2 only files
        /// listed by some signature, 3 only files listed by a signature whose V is 0.
        /// </summary>
        protected int B;
        protected string X;
        /// <summary>
        /// Hooks C and E to the extraction start and finish events of each container the base class
        /// creates, before handing the container back.
        /// </summary>
        protected override SBASiCContainer.TElASiCContainer Dv() {
            SBASiCContainer.TElASiCContainer container = base.Dv();
            container.OnExtractionStart += C;
            container.OnExtractionFinished += E;
            return container;
        }
        protected override void DT() {}
        /// <summary>
        /// Gathers, without duplicates, the file names listed by each signature in p(), plus the
        /// subset whose signature has V equal to 0. A name joins validFiles only when the first
        /// signature listing it has V 0. L stays false while this runs and is set back to true in
        /// finally, even when extraction fails.
        /// </summary>
        protected void Q() {
            Qan verifier = this;
            if (B != 0) {
                SBStringList.TElStringList signedFiles = new SBStringList.TElStringList();
                SBStringList.TElStringList validFiles = new SBStringList.TElStringList();
                L = false;
                try {
                    int last = verifier.p().Count - 1;
                    int i = 0;
                    if (i <= last) {
                        // Raising the bound lets the do-while run i from 0 through the original
                        // last inclusive. With no items, the if skips the loop.
                        last++;
                        do {
                            int lastRef = verifier.p().C(i).flk.Count - 1;
                            int j = 0;
                            if (j <= lastRef) {
                                lastRef++;
                                do {
                                    if (signedFiles.IndexOf(verifier.p().C(i).flk[j]) < 0) {
                                        signedFiles.Add(verifier.p().C(i).flk[j]);
                                        if (((xO)verifier.p().C(i)).V == 0) validFiles.Add(verifier.p().C(i).flk[j]);
                                    }
                                    j++;
                                }
                                while (j != lastRef);
                            }
                            i++;
                        }
                        while (i != last);
                    }
                    last = fll.Directory.EntriesCount - 1;
                    i = 0;
                    if (i <= last) {
                        last++;
                        do {
                            SBArcZip.TElZipArchiveDirectoryEntry entry = fll.Directory[i];
                            // Directories and the mimetype entry are never extracted. B 1 extracts
                            // every other entry, B 2 needs the name in signedFiles, and B 3 needs
                            // it in validFiles. Example: with B 3, a file listed only by a
                            // signature whose V is 1 stays in the archive.
                            if (entry.IsDirectory ? false : !SBStrUtils.__Global.StringEquals(entry.FileName, "mimetype")) if (!(B != 1 ? B == 2 && !(signedFiles.IndexOf(entry.FileName) < 0) : true) ? B == 3 && !(validFiles.IndexOf(entry.FileName) < 0) : true) fll.Extract(entry, fln);
                            i++;
                        }
                        while (i != last);
                    }
                }
                finally {
                    L = true;
                    // Each list goes through an object variable because a ref argument must match
                    // the parameter type exactly. The result is cast back afterwards.
                    object list = signedFiles;
                    zE.J(ref list);
                    signedFiles = (SBStringList.TElStringList) list;
                    list = validFiles;
                    zE.J(ref list);
                    validFiles = (SBStringList.TElStringList) list;
                }
            }
        }
        /// <summary>
        /// Returns B for 1 to 3 and 0 for any other value.
        /// </summary>
        public int n() {
            switch (B) {
                case 1:
                    return 1;
                case 2:
                    return 2;
                case 3:
                    return 3;
                default:
                    return 0;
            }
        }
        /// <summary>
        /// Only 0 to 3 are stored. Any other mode goes to zE.R with an error code, and B keeps its
        /// old value.
        /// </summary>
        public void V([zJ("ASiCExtractionMode")] int mode) {
            switch (mode) {
                case 1:
                    B = 1;
                    break;
                case 2:
                    B = 2;
                    break;
                case 3:
                    B = 3;
                    break;
                case 0:
                    B = 0;
                    break;
                default:
                    zE.R(16777220, "Unsupported extraction mode");
                    break;
            }
        }
        /// <summary>
        /// Defaults are extraction mode 0, so a verify run extracts nothing, and dzt true, which
        /// lets RemoveDocumentSignature call x when signatures are loaded.
        /// </summary>
        public Qan(object owner, object data) : base(owner, data) {
            if (owner is QaQ) dxj = (QaQ) owner;
            dxk = "ASiCVerifier";
            dzt = true;
            B = 0;
            X = "";
            o = true;
        }
        public override void Lu() {
            base.Lu();
        }
        [zf("Verify")]
        public void O() {
            Qan verifier = this;
            if (flp) verifier.VerifyOpened(); else verifier.VerifyDocument();
        }
        public void R(int index) {
            Qan verifier = this;
            if (flp) verifier.RemoveOpenedSignature(index); else verifier.RemoveDocumentSignature(index);
        }
        /// <summary>
        /// Returns the single factory instance built by fr's static constructor.
        /// </summary>
        public override zp.GL Ly() {
            return Qan.fr.B;
        }
        private void VerifyOpened() {
            Qan verifier = this;
            // flp is checked again here, so a call with nothing open reports through zE.R before
            // any work.
            if (!flp) zE.R(1048579, "The document is not opened");
            dzs = false;
            if (eaa.Count > 0) {
                verifier.x();
                // eac gets the last element of eaa. The Count check keeps the index at 0 or above.
                eac = eaa.O(eaa.Count - 1);
            }
            verifier.Q();
        }
        private void VerifyDocument() {
            Qan verifier = this;
            try {
                // The following cast makes the call reach QvD's O rather than Qan.O, which hides
                // it and would re-enter this method.
                dxq = zE.d();
                dzs = false;
                ((QvD) verifier).O();
                try {
                    verifier.Y();
                    verifier.d();
                    verifier.b();
                    if (eaa.Count > 0) {
                        verifier.x();
                        eac = eaa.O(eaa.Count - 1);
                    }
                    verifier.Q();
                }
                finally {
                    // Cleanup in finally runs even when a step fails. The outer catch then clears
                    // dzs and passes the exception to Qys.Pm instead of letting it escape.
                    verifier.C();
                    verifier.i(false);
                }
            }
            catch (Exception ex) {
                dzs = false;
                Qys.Pm(ex);
            }
        }
        private void RemoveOpenedSignature(int index) {
            Qan verifier = this;
            if (!flp) zE.R(1048579, "The document is not opened");
            if (eaa.Count == 0) zE.R(16777224, "The document is not signed");
            // A negative index removes every signature and clears eaa and ead. Only indexes at or
            // beyond Count are rejected.
            if (index < 0 ? false : eaa.Count <= index) zE.R(1048577, "Index out of bounds");
            try {
                if (!(index < 0)) verifier.S(index); else {
                    fll.DeleteAllSignatures();
                    eaa.Clear();
                    ead.Clear();
                }
            }
            catch (zi) {
                throw;
            }
            catch (Exception ex) {
                Qys.Pm(ex);
            }
        }
        private void RemoveDocumentSignature(int index) {
            Qan verifier = this;
            try {
                dxq = zE.d();
                dzs = false;
                ((QvD) verifier).O();
                try {
                    verifier.Y();
                    verifier.d();
                    // x runs only when dzt is true and signatures were loaded, and here it comes
                    // before b, whereas the verify path calls b first.
                    if (!dzt ? false : eaa.Count > 0) verifier.x();
                    verifier.b();
                    verifier.Q();
                    // Count and index are checked only after loading, because eaa is filled by the
                    // steps above. Q runs before removal, so any extraction reflects the
                    // signatures as loaded.
                    if (eaa.Count == 0) zE.R(16777224, "The document is not signed");
                    if (index < 0 ? false : eaa.Count <= index) zE.R(1048577, "Index out of bounds");
                    if (!(index < 0)) verifier.S(index); else fll.DeleteAllSignatures();
                    // After removal, C gets the archive and true. The finally passes true to i,
                    // where the verify path passes false.
                    verifier.C(fll, true);
                }
                finally {
                    verifier.C();
                    verifier.i(true);
                }
            }
            catch (Exception ex) {
                dzs = false;
                Qys.Pm(ex);
            }
        }
        public class fr : QvD.fG {
            internal static readonly Qan.fr B;
            public fr() {}
            public override Type Lr() {
                return typeof (Qan);
            }
            static fr() {
                B = new Qan.fr();
            }
            /// <summary>
            /// Construction hook of the factory: creates a Qan for the given owner and data.
            /// </summary>
            public override object kF(object owner, object data) {
                return new Qan(owner, data);
            }
        }
    }
}
