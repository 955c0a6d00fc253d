/*
 * Extracts document files from an ASiC container after a verification or a signature removal,
 * choosing the entries by the mode held in s. Both Verify and unsign dispatch on fwe. When fwe is
 * true, the opened-document path works on the state already loaded. Otherwise a standalone path
 * prepares and loads the container, runs the steps, and releases it in a finally block. Iy
 * attaches this component's L and W handlers to the container that the base class creates. Ix
 * builds name lists from the signature list d() and extracts the matching ZIP entries of fwb into
 * t. The nested DC class is the factory that creates instances.
 */
using System;
using System.IO;

namespace sbx240G {


	/// <summary>
	/// Verifier component registered as ASiCVerifier. In s, 0 turns extraction off, 1 extracts
	/// every file, 2 extracts files referenced by any signature, and 3 extracts files first
	/// referenced by a signature whose t_ is 0.
	/// </summary>
	[YA("ASiCVerifier", 8194, "")]
	public class hoF : hon
	{
		
		/// <summary>
		/// Signature extraction mode, see ASiCExtractionMode.
		/// </summary>
		protected int s;
		/// <summary>
		/// Reset to an empty string by InitProperties together with s.
		/// </summary>
		protected string N;
		

        /// <summary>
        /// Applies the defaults. Mode 0 makes Ix do nothing. Called from the constructor and again
        /// after the base reset in Fm.
        /// </summary>
        private void InitProperties()
        {
            this.s = 0;
            this.N = "";
        }


        /// <summary>
        /// Takes the container built by the base class and subscribes the L and W handlers to its
        /// extraction start and finish events before handing it back.
        /// </summary>
        protected override SBASiCContainer.TElASiCContainer Iy()
        {
            SBASiCContainer.TElASiCContainer result;
            result = base.Iy();
            result.OnExtractionStart += new SBArcZip.TSBZipExtractionStartEvent(this.L);
            result.OnExtractionFinished += new SBArcZip.TSBZipExtractionFinishedEvent(this.W);
            return result;
        }


        /// <summary>
        /// Overrides the base step with no action.
        /// </summary>
        protected override void Ia()
        {
        }


        protected void Ix()
        {
            // With mode 0 neither name list is built and nothing is written to t.
            if (this.s != 0)
            {
                SBStringList.TElStringList signed_documents = new SBStringList.TElStringList();
                SBStringList.TElStringList timestamp_shields = new SBStringList.TElStringList();
                // R stays false while the lists are built and files are extracted; the finally
                // block sets it back to true even if Extract throws.
                this.R = false;
                try
                {
                    // Each distinct referenced name is added once, however many signatures list
                    // it. Only the first signature that references a name decides whether it also
                    // enters the second list. If that signature's t_ is not 0, a later signature
                    // with t_ 0 doesn't add the name, because it is already known.
                    for (int i = 0; i <= (this.d().get_Count() - 1); i++)
                    {
                        for (int j = 0; j <= (this.d().k(i).H.Count - 1); j++)
                        {
                            if (signed_documents.IndexOf(this.d().k(i).H[j]) < 0)
                            {
                                signed_documents.Add(this.d().k(i).H[j]);
                                if (this.d().k(i).t_ == 0)
                                {
                                    timestamp_shields.Add(this.d().k(i).H[j]);
                                }
                            }
                        }
                    }
                    // Directory entries and the mimetype entry are never extracted. Example: with
                    // mode 2 and signatures referencing only doc.xml, an archive holding mimetype,
                    // doc.xml and img.png writes just doc.xml to t.
                    for (int i = 0; i <= (this.fwb.Directory.EntriesCount - 1); i++)
                    {
                        SBArcZip.TElZipArchiveDirectoryEntry directory_entry = this.fwb.Directory[i];
                        if (!(directory_entry.IsDirectory) && (!SBStrUtils.__Global.StringEquals(directory_entry.FileName, "mimetype")))
                        {
                            if ((this.s == 1)
                                || ((this.s == 2) && (signed_documents.IndexOf(directory_entry.FileName) >= 0))
                                || ((this.s == 3) && (timestamp_shields.IndexOf(directory_entry.FileName) >= 0)))
                            {
                                this.fwb.Extract(directory_entry, this.t);
                            }
                        }
                    }
                }
                finally
                {
                    // Restores R and frees both lists through YF.Y, which takes an object by
                    // reference, hence the casts back to the list type.
                    this.R = true;
                    object list = signed_documents;
                    YF.Y(ref list);
                    signed_documents = (SBStringList.TElStringList)list;
                    list = timestamp_shields;
                    YF.Y(ref list);
                    timestamp_shields = (SBStringList.TElStringList)list;
                }
            }
        }
        

        protected override void Fm()
        {
            // The base reset runs first, and then this class's defaults are reapplied, so s and N
            // don't keep earlier values.
            base.Fm();
            this.InitProperties();
        }
        

        public int Is()
        {
            // Any stored value outside 1 to 3 reads as 0.
            switch (this.s)
            {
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
        

        public void r([YT("ASiCExtractionMode")] int a)
        {
            // Accepts 0 to 3. Any other value goes to YF.A with the unsupported-mode code, and the
            // default branch leaves s unchanged.
            switch (a)
            {
                case 1:
                    this.s = 1;
                    break;
                case 2:
                    this.s = 2;
                    break;
                case 3:
                    this.s = 3;
                    break;
                case 0:
                    this.s = 0;
                    break;
                default:
                    YF.A(16777220, "Unsupported extraction mode");
                    break;
            }
        }


        public hoF(object a, object l) : base(a, l)
        {
            // ecv is set only when the first argument is an hoE. eft being true makes
            // UnsignStandalone call L() before g() whenever signatures are present.
            if (a is hoE)
            {
                this.ecv = (hoE)a;
            }
            this.ecw = "ASiCVerifier";
            this.eft = true;
            this.fwf = true;
            this.InitProperties();
        }


        public override void Ft()
        {
            base.Ft();
        }
        

        [Yw("Verify")]
        public void IV()
        {
            // fwe chooses between verifying an opened document and loading a standalone one.
            if (this.fwe)
            {
                this.VerifyOpened();
            }
            else
            {
				this.VerifyStandalone();
			}
        }
        

        public void W(string param1)
        {
            // Routed by fwe like IV. param1 selects the signature to remove; when YF.f(param1)
            // holds, every signature is removed.
            if (this.fwe)
            {
                this.UnsignOpened(param1);
            }
            else
            {
                this.UnsignStandalone(param1);
            }
        }
        

        public override Yx.Ah FJ()
        {
            // Returns the single factory created by DC's static constructor.
            return hoF.DC.E;
        }
        

        /// <summary>
        /// Factory that reports hoF as its type and builds new instances from the same two
        /// arguments the hoF constructor takes.
        /// </summary>
        public class DC : hon.Xz
        {
            static DC()
            {
                hoF.DC.E = new hoF.DC();
            }

            public DC()
            {
            }
            
            
            public override Type Fz()
            {
                return typeof(hoF);
            }
            
            
            public override object s(object a, object l)
            {
                return new hoF(a, l);
            }
            

            internal static readonly hoF.DC E;
        }
		
		
		#region Private methods
		
		private void VerifyOpened()
		{
			// Checks the opened state again, so a direct call is rejected with the not-opened
			// code.
			if (!this.fwe)
			{
				YF.A(1048579, "The document is not opened");
			}
			this.efs = false;
			if (this.ega.get_Count() > 0)
			{
				this.L();
				// ege gets the last entry of ega, at index Count - 1; with a single signature that
				// is index 0.
				this.ege = this.ega.B(this.ega.get_Count() - 1);
			}
			this.Ix();
		}


        private void VerifyStandalone()
        {
            // Runs the whole sequence on a container that was not opened beforehand. edc gets a
            // value from YF.X, efs is cleared, and A() runs before W, i and g, followed by the
            // same L, ege and Ix steps as VerifyOpened. The inner finally calls e() and L(false)
            // even when a step throws. The outer catch clears efs and passes the exception to
            // LE.dB.
            try
            {
                this.edc = YF.X();
                this.efs = false;
                this.A();
                try
                {
                    this.W();
                    this.i();
                    this.g();
                    if (this.ega.get_Count() > 0)
                    {
                        this.L();
                        this.ege = this.ega.B(this.ega.get_Count() - 1);
                    }
                    this.Ix();
                }
                finally
                {
                    this.e();
                    // Passes false, whereas UnsignStandalone passes true after writing the archive
                    // with X.
                    this.L(false);
                }
            }
            catch (Exception ee)
            {
                this.efs = false;
                LE.dB(ee);
            }
        }
		

        private void UnsignOpened(string param1)
        {
            // Both conditions are checked before any removal: the document must be opened and must
            // hold at least one signature.
            if (!this.fwe)
            {
                YF.A(1048579, "The document is not opened");
            }
            if (this.ega.get_Count() == 0)
            {
                YF.A(16777224, "The document is not signed");
            }
            try
            {
                // When YF.f(param1) holds, every signature is deleted from the archive and both
                // ega and egf are cleared. Otherwise FL.Q(param1) is looked up through ega.k, and
                // the index found is passed to g.
                if (YF.f(param1))
                {
                    this.fwb.DeleteAllSignatures();
                    this.ega.Clear();
                    this.egf.Clear();
                }
                else
                {
                    int indexV1 = this.ega.k(FL.Q(param1));
                    if (indexV1 < 0)
                    {
                        // A negative index leads to FL.Q(). The bounds check below applies only to
                        // non-negative indices, sending one at or past Count to YF.A.
                        FL.Q();
                    }
                    if ((indexV1 >= 0) && (this.ega.get_Count() <= indexV1))
                    {
                        YF.A(1048577, "Index out of bounds");
                    }
                    this.g(indexV1);
                }
            }
            catch (YL)
            {
                // YL exceptions propagate unchanged; any other exception is passed to LE.dB.
                throw;
            }
            catch (Exception ee)
            {
                LE.dB(ee);
            }
        }
        
        
        private void UnsignStandalone(string param1)
        {
            // Loads the container like VerifyStandalone. L() runs first only when eft is set and
            // signatures exist. g() and Ix then run before anything is removed, so extraction sees
            // the signatures as they were.
            try
            {
                this.edc = YF.X();
                this.efs = false;
                this.A();
                try
                {
                    this.W();
                    this.i();
                    if (this.eft && (this.ega.get_Count() > 0))
                    {
                        this.L();
                    }
                    this.g();
                    this.Ix();
                    // The not-signed error is raised only after the container has been loaded and
                    // extraction has run.
                    if (this.ega.get_Count() == 0)
                    {
                        YF.A(16777224, "The document is not signed");
                    }
                    if (YF.f(param1))
                    {
                        this.fwb.DeleteAllSignatures();
                        this.ega.Clear();
                        this.egf.Clear();
                    }
                    else
                    {
                        int indexV1 = this.ega.k(FL.Q(param1));
                        if (indexV1 < 0)
                        {
                            FL.Q();
                        }
                        if ((indexV1 >= 0) && (this.ega.get_Count() <= indexV1))
                        {
                            YF.A(1048577, "Index out of bounds");
                        }
                        this.g(indexV1);
                    }
                    // The archive is written back through X with true, and the finally passes true
                    // to L. The opened path has no equivalent step.
                    this.X(this.fwb, true);
                }
                finally
                {
                    this.e();
                    this.L(true);
                }
            }
            catch (Exception ee)
            {
                this.efs = false;
                LE.dB(ee);
            }
        }
        
        #endregion
    }
}
