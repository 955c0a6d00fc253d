/*
 * Copies certificates, CRLs and OCSP responses in both directions between the wrapper collections
 * CertificateCollection, ChainSettings and CipherNode and the TEl storage classes. Every method
 * clears the destination first when asked, before it checks Source for null, so a null Source with
 * ClearDestination true still leaves an empty destination. Copies into a wrapper collection build
 * a new item, fill it with AssignCert or Assign, and pass it to _XBB only after that succeeds. If
 * filling fails, the item goes through ErrorUtils._0RA and the exception is rethrown. Copies into
 * a storage call that storage's Add with the native object, and duplicates are checked only on
 * copies into wrapper collections when ExcludeDuplicates is set.
 */
using System;
using SBAlgorithmicUtils;
using SBASN1Tree;
using SBASN1;
using SBUtils;
using SBX509;

namespace CadesSigning
{
    public class CertificateCopier
    {
        /// <summary>
        /// Uses the defaults CopyPrivateKey true and ExcludeDuplicates false.
        /// </summary>
        public static void CopyCertificate
          (SBX509.TElX509Certificate Source,
           CertificateCollection Destination,
           bool ClearDestination)
        {
            CopyCertificate(Source, Destination, ClearDestination, true, false);
        }

        public static void CopyCertificate
          (SBX509.TElX509Certificate Source,
           CertificateCollection Destination,
           bool ClearDestination,
           bool CopyPrivateKey,
           bool ExcludeDuplicates)
        {
            if (ClearDestination)
                Destination.Clear();

          // A certificate with CertificateSize 0 is skipped without error, just like a null one.
          if ((Source == null) || (Source.CertificateSize == 0))
            return;

          // Because && binds tighter than ?:, an existing entry counts as a duplicate unless
          // CopyPrivateKey is true, Source has a private key and the entry lacks one. For example,
          // with CopyPrivateKey true, a keyed Source and a matching keyless entry, the scan finds
          // no duplicate and a second entry is added.
          if (ExcludeDuplicates)
            for (int i = 0; i <= Destination.Count - 1; i++)
              if (Source.SameCertificate(Destination._3ic(i).NativeCertificate) && (CopyPrivateKey && Source.PrivateKeyExists ? Destination._3ic(i).NativeCertificate.PrivateKeyExists : true))
                return;

          CertificateInfo newCert = new CertificateInfo();
          try
          {
              newCert.AssignCert(Source, CopyPrivateKey);
          }
          catch (Exception)
          {
              object freed = newCert;
              ErrorUtils._0RA(ref freed);
              newCert = (CertificateInfo)freed;
              throw;
          }

          // Reached only after AssignCert has succeeded, so this method never hands a partly
          // filled item to the destination.
          Destination._XBB(newCert);
        }

        /// <summary>
        /// Copies private keys by default, and this direction has no duplicate check.
        /// </summary>
        public static void CopyCertificates
          (CertificateCollection Source,
           SBCustomCertStorage.TElCustomCertStorage Destination,
           bool ClearDestination)
        {
            CopyCertificates(Source, Destination, ClearDestination, true);
        }

        public static void CopyCertificates
          (CertificateCollection Source,
           SBCustomCertStorage.TElCustomCertStorage Destination,
           bool ClearDestination,
           bool CopyPrivateKey)
        {
            if (ClearDestination)
                Destination.Clear();

            if (Source == null)
            {
                return;
            }

            for (int i = 0; i <= Source.Count - 1; i++)
            {
                SBX509Ex.TElX509CertificateEx cert;
                cert = Source._3ic(i).NativeCertificate;

                // Entries with CertificateSize 0 are skipped, and CopyPrivateKey is passed
                // straight to the storage's Add.
                if (cert.CertificateSize > 0)
                    Destination.Add(cert, CopyPrivateKey);
            }
        }

        public static void CopyCertificates
          (SBCustomCertStorage.TElCustomCertStorage Source,
           CertificateCollection Destination,
           bool ClearDestination)
        {
            // Uses the defaults CopyPrivateKey true and ExcludeDuplicates false.
            CopyCertificates(Source, Destination, ClearDestination, true, false);
        }

        public static void CopyCertificates
          (SBCustomCertStorage.TElCustomCertStorage Source,
           CertificateCollection Destination,
           bool ClearDestination,
           bool CopyPrivateKey,
           bool ExcludeDuplicates)
        {
            if (ClearDestination)
                Destination.Clear();

            if (Source == null)
                return;

            for (int i = 0; i <= Source.Count - 1; i++)
            {
                SBX509.TElX509Certificate cert;
                cert = Source[i];
                if (cert.CertificateSize == 0)
                    continue;

                // Uses the same duplicate rule as CopyCertificate. Each new item is added to
                // Destination before the next outer pass, so repeats inside Source are also
                // dropped, and every Source item is compared with every Destination entry at that
                // moment.
                if (ExcludeDuplicates)
                {
                    bool found = false;
                    for (int j = 0; j <= Destination.Count - 1; j++)
                        if (cert.SameCertificate
                          (Destination._3ic(j).NativeCertificate)
                          && (CopyPrivateKey && cert.PrivateKeyExists
                          ? Destination._3ic(j).NativeCertificate.PrivateKeyExists
                          : true))
                        {
                            found = true;
                            break;
                        }

                    if (found)
                        continue;
                }

                CertificateInfo newCert = new CertificateInfo();
                try
                {
                    newCert.AssignCert(cert, CopyPrivateKey);
                }
                catch (Exception)
                {
                    object freed = newCert;
                    ErrorUtils._0RA(ref freed);
                    newCert = (CertificateInfo)freed;
                    throw;
                }

                Destination._XBB(newCert);
            }
        }

        /// <summary>
        /// Copies the certificate's chain if it has one, otherwise the certificate alone, always
        /// without private keys or duplicate checks.
        /// </summary>
        public static void CopyCertificates
           (SBX509.TElX509Certificate Source,
            CertificateCollection Destination,
            bool ClearDestination)
        {
            if (ClearDestination)
                Destination.Clear();

            if (Source == null)
                return;

            // The inner calls pass ClearDestination false because the destination was already
            // cleared once above; passing true would wipe the earlier chain entries on each call.
            if (Source.Chain == null)
                CopyCertificate(Source, Destination, false, false, false);
            else
                for (int i = 0; i <= Source.Chain.Count - 1; i++)
                    CopyCertificate(Source.Chain[i], Destination, false, false, false);

        }

        /// <summary>
        /// Adds each item's NativeCRL to the storage, with no duplicate or empty check.
        /// </summary>
        public static void CopyCRLs
          (ChainSettings Source,
           SBCRLStorage.TElCustomCRLStorage Destination,
           bool ClearDestination)
        {
            if (ClearDestination)
                Destination.Clear();

            if (Source == null)
                return;

            for (int i = 0; i <= Source.Count - 1; i++)
                Destination.Add(Source[i].NativeCRL);
        }

        public static void CopyCRLs
          (SBCRLStorage.TElCustomCRLStorage Source,
           ChainSettings Destination,
           bool ClearDestination,
           bool ExcludeDuplicates = false)
        {
            if (ClearDestination)
                Destination.Clear();

            if (Source == null)
                return;

            for (int i = 0; i <= Source.Count - 1; i++)
            {
                SBCRL.TElAbstractCRL crl;
                crl = Source[i];

                if (ExcludeDuplicates)
                {
                    bool found = false;
                    // An existing entry is a duplicate when crl.Equals returns true for its
                    // NativeCRL, and entries added earlier in this loop count too.
                    for (int j = 0; j <= Destination.Count - 1; j++)
                        if (crl.Equals(Destination._I9c(j).NativeCRL))
                        {
                            found = true;
                            break;
                        }

                    if (found)
                        continue;
                }

                // The cast of NativeCRL to TElCertificateRevocationList sits inside the try, so a
                // failed cast gets the same cleanup and rethrow as a failed Assign.
                CertificateRevocationList newCRL = new CertificateRevocationList();
                try
                {
                    ((SBCRL.TElCertificateRevocationList)newCRL.NativeCRL).Assign(crl);
                }
                catch (Exception)
                {
                    object freed = newCRL;
                    ErrorUtils._0RA(ref freed);
                    newCRL = (CertificateRevocationList)freed;
                    throw;
                }

                Destination._XBB(newCRL);
            }
        }

        /// <summary>
        /// Adds each item's NativeResponse to the storage, with no duplicate check.
        /// </summary>
        public static void CopyOCSPs
          (CipherNode Source,
           SBOCSPStorage.TElOCSPResponseStorage Destination,
           bool ClearDestination)
        {
            if (ClearDestination)
                Destination.Clear();

            if (Source == null)
                return;

            for (int i = 0; i <= Source.Count - 1; i++)
                Destination.Add(Source[i].NativeResponse);
        }

        public static void CopyOCSPs
          (SBOCSPStorage.TElOCSPResponseStorage Source,
           CipherNode Destination,
           bool ClearDestination,
           bool ExcludeDuplicates = false)
        {
            if (ClearDestination)
                Destination.Clear();

            if (Source == null)
                return;

            for (int i = 0; i <= Source.Count - 1; i++)
            {
                SBOCSPClient.TElOCSPResponse resp;
                resp = Source[i];

                if (ExcludeDuplicates)
                {
                    bool found = false;
                    // An existing entry is a duplicate when resp.EqualsTo returns true for its
                    // NativeResponse, and responses added earlier in this loop count too.
                    for (int j = 0; j <= Destination.Count - 1; j++)
                        if (resp.EqualsTo(Destination._B5c(j).NativeResponse))
                        {
                            found = true;
                            break;
                        }

                    if (found)
                        continue;
                }

                OcspResponseItem newResp = new OcspResponseItem();
                try
                {
                    // If Assign fails, the new item goes through ErrorUtils._0RA and the exception
                    // is rethrown, so it never reaches _XBB.
                    newResp.NativeResponse.Assign(resp);
                }
                catch (Exception)
                {
                    object freed = newResp;
                    ErrorUtils._0RA(ref freed);
                    newResp = (OcspResponseItem)freed;
                    throw;
                }

                Destination._XBB(newResp);
            }
        }
    }
}
