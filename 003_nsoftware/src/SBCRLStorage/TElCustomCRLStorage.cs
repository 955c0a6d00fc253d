/*
 * Defines an abstract collection of CRLs. Subclasses supply the count, lookup by index, add,
 * remove, clear and index search, and this class builds indexed access, matching against a
 * certificate's distribution point, lookup-driven searching and copying to another storage on top
 * of them. The read and write hooks are empty here. FindMatchingCRLs and ExportTo bracket their
 * loops with BeginRead and EndRead in try/finally, so an override that takes a lock has it
 * released even when the loop throws.
 */
using SBBaseClasses;
using SBCRL;
using System;
using System.Collections.Generic;
using SBUtils;
using SBX509;
using SBRDN;
using SBLists;
using SBX509Ext;

namespace SBCRLStorage
{
    public abstract class TElCustomCRLStorage : TSBControlBase
    {
        protected internal abstract int GetCount();
        public abstract TElAbstractCRL GetCRL(int Index);
        public abstract int Add(TElAbstractCRL CRL);
        public abstract void Remove(int Index);
        public abstract void Clear();
        public abstract int IndexOf(TElAbstractCRL Crl);

        /// <summary>
        /// The owner argument is not stored or used by this constructor.
        /// </summary>
        public TElCustomCRLStorage(TSBComponentBase AOwner)
        {
        }

        public TElCustomCRLStorage() : this(null)
        {
        }

        public virtual void BeginRead()
        {
        }

        public virtual void EndRead()
        {
        }

        public virtual void BeginWrite()
        {
        }

        public virtual void EndWrite()
        {
        }

        [System.Runtime.CompilerServices.IndexerName("CRLs")]

        public TElAbstractCRL this[int Index]
        {
            get { return GetCRL(Index); }
        }
        /// <summary>
        /// Tests every CRL in index order and appends each match to List without clearing it first,
        /// so results add to whatever List already holds.
        /// </summary>
        public virtual void FindMatchingCRLs(TElX509Certificate Certificate, TElDistributionPoint DistributionPoint, ArrayList List)
        {
            int i, n, nameIndex;
            TElAbstractCRL c;
            bool f;
            BeginRead();
                try
                {
                    n = Count - 1;
                    for (i = 0; i <= n; i++)
                    {
                        c = this[i];
                        // if there are no CRL issuers in the distribution points, compare the issuer RDNs
                        // of the certificate and the CRL.
                        if (!SBUtils.__Global.IsAlive(DistributionPoint.CRLIssuer) || DistributionPoint.CRLIssuer.Count <= 0)
                            f = SBRDN.__Global.CompareRDN(Certificate.IssuerRDN, c.Issuer);
                        else
                        {
                            //compare the DN from the certificate's distribution
                            //points to the issuer name of the crl. 
                            nameIndex = DistributionPoint.CRLIssuer.FindNameByType(SBX509Ext.TSBGeneralName.gnDirectoryName, 0);
                            // When the distribution point names a CRL issuer, a CRL matches only
                            // if a directory name is found among those names, that name equals the
                            // CRL's issuer, and the CRL carries an issuing distribution point
                            // extension.
                            f = (nameIndex != -1) && SBRDN.__Global.CompareRDN(c.Issuer, DistributionPoint.CRLIssuer[nameIndex].DirectoryName) && SBUtils.__Global.IsAlive(c.Extensions.IssuingDistributionPoint);
                        }

                        // check whether the CRL is valid when it contains the issuing distribution point
                        // extension.
                        if (f && SBUtils.__Global.IsAlive(c.Extensions.IssuingDistributionPoint) && (!c.Extensions.IssuingDistributionPoint.OnlyContainsAttributeCerts))
                        {
                            // If bit 0 of Included is set, the CRL's distribution point names are
                            // compared with the distribution point's name; otherwise they are
                            // compared with its CRL issuer names. An empty name list in the
                            // extension leaves f as it was.
                            if ((c.Extensions.IssuingDistributionPoint.DistributionPoint.Count > 0) && ((byte)((byte)DistributionPoint.Included & (byte)1) == 1))
                                f = c.Extensions.IssuingDistributionPoint.DistributionPoint.HasCommon(DistributionPoint.Name);
                            else if ((c.Extensions.IssuingDistributionPoint.DistributionPoint.Count > 0) && !((byte)((byte)DistributionPoint.Included & (byte)1) == 1))
                                f = c.Extensions.IssuingDistributionPoint.DistributionPoint.HasCommon(DistributionPoint.CRLIssuer);
                        }

                        if (f)
                            List.Add(c);
                    }
                }
                finally
                {
                    EndRead();
                }
        }

        public virtual int FindFirst(TElCRLLookup Lookup)
        {
            // Resetting FLastIndex to -1 is the only thing that separates FindFirst from FindNext.
            Lookup.FLastIndex = -1;
            int result = FindNext(Lookup);
            return result;
        }

        public int FindNext(TElCRLLookup Lookup)
        {
            // The lookup object keeps the search position and walks this storage itself.
            int result = Lookup.FindNext(this);
            return result;
        }

        /// <summary>
        /// Passes each CRL to the target's Add in index order; entries already in Storage are kept.
        /// </summary>
        public void ExportTo(TElCustomCRLStorage Storage)
        {
            int i;

            BeginRead();
            try
            {
                int ForEndResult = Count - 1;
                for (i = 0; i <= ForEndResult; i++)
                {
                    Storage.Add(this[i]);
                }
            }
            finally
            {
                EndRead();
            }
        }


        /// <summary>
        /// Count is read once before each loop here, so the loops assume the storage does not
        /// change while they run.
        /// </summary>
        public int Count
        {
            get { return GetCount(); }
        }
    }
}
