/*
 * Copies certificates, certificate revocation lists and OCSP responses between the storage types
 * (TElCustomCertStorage, TElCustomCRLStorage, TElOCSPResponseStorage, ArrayList) and the
 * CertStore, CrlList and OcspResponseList collections. Every copy method first clears the
 * destination if asked, then returns on a null source, so clearing still happens on null input.
 * Copying into a collection wraps each item in a new CachedItem, CrlContainer or OcspEntry, fills
 * it by AssignCert or Assign and appends it through _eX. Copying out adds the wrapped native
 * object straight to the storage.
 */
using System;

using SBCustomCertStorage;
using SBCRL;
using SBCRLStorage;
using SBHashTable;
using SBLists;
using SBOCSPClient;
using SBOCSPStorage;
using SBUtils;
using SBX509;
using SBX509Ex;

namespace App.Items
{
	/// <summary>
    /// Provides static convenience methods for copying certificates, CRLs and OCSP responses.
    /// </summary>
    public class CertificateCopier
	{
        #region Method

        /// <summary>
        /// Defaults to copying the private key and keeping duplicates.
        /// </summary>
        public static void CopyCertificate(TElX509Certificate Source, CertStore Destination, bool ClearDestination)
		{
			CopyCertificate(Source, Destination, ClearDestination, true, false);
		}

		/// <summary>
		/// A destination entry counts as a duplicate only if SameCertificate matches and, when
		/// CopyPrivateKey is true, it already has a private key or the source has none. For
		/// example, a source with a key and a matching destination entry without one is still
		/// added, leaving two entries for one certificate; with CopyPrivateKey false the match
		/// alone skips it.
		/// </summary>
		public static void CopyCertificate(TElX509Certificate Source, CertStore Destination, bool ClearDestination, bool CopyPrivateKey, bool ExcludeDuplicates)
		{
			if (ClearDestination)
			{
				Destination.Clear();
			}

			// A zero-size certificate is treated like null and nothing is added, though the
			// destination may already have been cleared.
			if (Source == null || Source.CertificateSize == 0)
			{
				return;
			}

			if (ExcludeDuplicates)
			{
				for (int I = 0; I <= Destination.Count - 1; I++)
				{
					if (Source.SameCertificate(Destination._aLb(I).NativeCertificate) && (CopyPrivateKey ? (!Source.PrivateKeyExists || (Destination._aLb(I).NativeCertificate.PrivateKeyExists)) : true))
					{
						return;
					}
				}
			}

			// The item is filled before being appended, so a failing AssignCert never reaches _eX;
			// the catch hands the item to ApiHelper._UAC and rethrows the original exception with
			// its stack trace.
			CachedItem T2 = new CachedItem();

			try
			{
				T2.AssignCert(Source, CopyPrivateKey);
			}
			catch (Exception)
			{
				object Obj = T2;
				ApiHelper._UAC(ref Obj);
				T2 = (CachedItem)Obj;
				throw;
			}

			Destination._eX(T2);
		}

		public static void CopyCertificates(CertStore Source, TElCustomCertStorage Destination, bool ClearDestination)
		{
			CopyCertificates(Source, Destination, ClearDestination, true, false);
		}

		public static void CopyCertificates(CertStore Source, TElCustomCertStorage Destination, bool ClearDestination, bool CopyPrivateKey)
		{
			CopyCertificates(Source, Destination, ClearDestination, CopyPrivateKey, false);
		}

		public static void CopyCertificates(CertStore Source, TElCustomCertStorage Destination, bool ClearDestination, bool CopyPrivateKey, bool ExcludeDuplicates)
		{
			if (ClearDestination)
			{
				Destination.Clear();
			}

			if (Source == null)
			{
				return;
			}

			for (int I = 0; I <= Source.Count - 1; I++)
			{
				TElX509CertificateEx X = Source._aLb(I).NativeCertificate;

				// Entries with no native certificate or a non-positive size are skipped silently.
				if (X == null || X.CertificateSize <= 0)
				{
					continue;
				}

				if (ExcludeDuplicates)
				{
					bool Found = false;

					// Destination.Count is re-read on each pass, so certificates added earlier in
					// this call are also matched, which drops repeats within Source itself.
					for (int J = 0; J <= Destination.Count - 1; J++)
					{
						TElX509Certificate Cert = Destination[J];

						if (X.SameCertificate(Cert) && (CopyPrivateKey ? (!X.PrivateKeyExists || Cert.PrivateKeyExists) : true))
						{
							Found = true;

							break;
						}
					}

					if (Found)
					{
						continue;
					}
				}

				Destination.Add(X, CopyPrivateKey);
			}
		}

		public static void CopyCertificates(TElCustomCertStorage Source, CertStore Destination, bool ClearDestination)
		{
			CopyCertificates(Source, Destination, ClearDestination, true, false);
		}

		public static void CopyCertificates(TElCustomCertStorage Source, CertStore Destination, bool ClearDestination, bool CopyPrivateKey, bool ExcludeDuplicates)
		{
			if (ClearDestination)
			{
				Destination.Clear();
			}

			if (Source == null)
			{
				return;
			}

			for (int I = 0; I <= Source.Count - 1; I++)
			{
				TElX509Certificate X = Source[I];

				// Zero-size certificates are skipped; others go through the same duplicate test as
				// CopyCertificate.
				if (X.CertificateSize == 0)
				{
					continue;
				}

				if (ExcludeDuplicates)
				{
					bool Found = false;

					for (int J = 0; J <= Destination.Count - 1; J++)
					{
						if (X.SameCertificate(Destination._aLb(J).NativeCertificate) && (CopyPrivateKey ? (!X.PrivateKeyExists || (Destination._aLb(J).NativeCertificate.PrivateKeyExists)) : true))
						{
							Found = true;

							break;
						}
					}

					if (Found)
					{
						continue;
					}
				}

				// A failing AssignCert rethrows before _eX, so certificates copied in earlier
				// iterations stay in Destination and the failing one is not added.
				CachedItem T2 = new CachedItem();

				try
				{
					T2.AssignCert(X, CopyPrivateKey);
				}
				catch (Exception)
				{
					object Obj = T2;
					ApiHelper._UAC(ref Obj);
					T2 = (CachedItem)Obj;
					throw;
				}

				Destination._eX(T2);
			}
		}

		/// <summary>
		/// Copies every certificate of Source.Chain when a chain exists, otherwise Source alone.
		/// Each inner call passes false for clearing, so the destination is cleared at most once
		/// here, no private keys are copied and duplicates are kept.
		/// </summary>
		public static void CopyCertificates(TElX509Certificate Source, CertStore Destination, bool ClearDestination)
		{
			if (ClearDestination)
			{
				Destination.Clear();
			}

			if (Source == null)
			{
				return;
			}

			if (Source.Chain == null)
			{
				CopyCertificate(Source, Destination, false, false, false);
			}
			else
			{
				for (int I = 0; I <= Source.Chain.Count - 1; I++)
				{
					CopyCertificate(Source.Chain[I], Destination, false, false, false);
				}
			}
		}

		/// <summary>
		/// No duplicate check: each CRL is added as its NativeCRL, in source order.
		/// </summary>
		public static void CopyCRLs(CrlList Source, TElCustomCRLStorage Destination, bool ClearDestination)
		{
			if (ClearDestination)
			{
				Destination.Clear();
			}

			if (Source == null)
            {
                return;
            }

	        for (int I = 0; I <= Source.Count - 1; I++)
            {
                Destination.Add(Source[I].NativeCRL);
            }
        }

        /// <summary>
        /// ExcludeDuplicates compares with Equals against each CrlContainer already in Destination,
        /// including those appended earlier in this loop.
        /// </summary>
        public static void CopyCRLs(TElCustomCRLStorage Source, CrlList Destination, bool ClearDestination, bool ExcludeDuplicates = false)
		{
			if (ClearDestination)
			{
				Destination.Clear();
			}

			if (Source == null)
			{
				return;
			}

			for (int I = 0; I <= Source.Count - 1; I++)
			{
				TElAbstractCRL Crl = Source[I];
				if (ExcludeDuplicates)
				{
					bool Found = false;
					for (int J = 0; J <= Destination.Count - 1; J++)
					{
						if (Crl.Equals(Destination._1iB(J).NativeCRL))
						{
							Found = true;
							break;
						}
					}

					if (Found)
					{
						continue;
					}
				}

				// The new container receives Crl through Assign on its NativeCRL viewed as
				// TElCertificateRevocationList; on failure the exception propagates and CRLs
				// already appended remain.
				CrlContainer T4 = new CrlContainer();

				try
				{
					((TElCertificateRevocationList)T4.NativeCRL).Assign(Crl);
				}
				catch (Exception)
				{
					object Obj = T4;
					ApiHelper._UAC(ref Obj);
					T4 = (CrlContainer)Obj;
					throw;
				}

                Destination._eX(T4);
			}
		}

		/// <summary>
		/// Adds each NativeResponse in order without checking for duplicates.
		/// </summary>
		public static void CopyOCSPs(OcspResponseList Source, TElOCSPResponseStorage Destination, bool ClearDestination)
		{
			if (ClearDestination)
			{
				Destination.Clear();
			}

			if (Source == null)
			{
				return;
			}

			for (int I = 0; I <= Source.Count - 1; I++)
			{
				Destination.Add(Source[I].NativeResponse);
			}
		}

		/// <summary>
		/// Duplicates are detected with EqualsTo, and each kept response is assigned into a new
		/// OcspEntry before _eX appends it.
		/// </summary>
		public static void CopyOCSPs(TElOCSPResponseStorage Source, OcspResponseList Destination, bool ClearDestination, bool ExcludeDuplicates = false)
		{
            if (ClearDestination)
			{
				Destination.Clear();
			}

			if (Source == null)
			{
				return;
			}

			for (int I = 0; I <= Source.Count - 1; I++)
			{
				TElOCSPResponse Response = Source[I];
				if (ExcludeDuplicates)
				{
					bool Found = false;
					for (int J = 0; J <= Destination.Count - 1; J++)
					{
						if (Response.EqualsTo(Destination._dUA(J).NativeResponse))
						{
							Found = true;
							break;
						}
					}

					if (Found)
					{
						continue;
					}
				}

				OcspEntry T6 = new OcspEntry();

				try
				{
					T6.NativeResponse.Assign(Response);
				}
				catch (Exception)
				{
					object Obj = T6;
					ApiHelper._UAC(ref Obj);
					T6 = (OcspEntry)Obj;
					throw;
				}

                Destination._eX(T6);
			}
		}

		public static void CopyOCSPs(ArrayList Source, OcspResponseList Destination, bool ClearDestination, bool ExcludeDuplicates = false)
		{
			if (ClearDestination)
			{
				Destination.Clear();
			}

			if (Source == null)
			{
				return;
			}

			for (int I = 0; I <= Source.Count - 1; I++)
			{
				// Every element must be a TElOCSPResponse; any other type makes the cast throw
				// InvalidCastException, ending the copy after the responses already appended.
				TElOCSPResponse Response = (TElOCSPResponse)Source[I];
				if (ExcludeDuplicates)
				{
					bool Found = false;
					for (int J = 0; J <= Destination.Count - 1; J++)
					{
						if (Response.EqualsTo(Destination._dUA(J).NativeResponse))
						{
							Found = true;
							break;
						}
					}

					if (Found)
					{
						continue;
					}
				}

				OcspEntry T6 = new OcspEntry();

				try
				{
					T6.NativeResponse.Assign(Response);
				}
				catch (Exception)
				{
					object Obj = T6;
					ApiHelper._UAC(ref Obj);
					T6 = (OcspEntry)Obj;
					throw;
				}

                Destination._eX(T6);
			}
		}
        #endregion
    }

	/// <summary>
	/// Holds a name, location, key and raw bytes as public fields; the constructor sets nothing, so
	/// every field starts null.
	/// </summary>
	public class StorageEntry
	{
		public string Name;

		public string Location;

		public string Key;

		public byte[] Data;


		public StorageEntry()
		{
		}
	}
}
