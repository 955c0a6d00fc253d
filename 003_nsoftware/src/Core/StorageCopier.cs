/*
 * Copies certificates, CRLs and OCSP responses between the wrapper lists (CertificateList2,
 * CrlList, OcspResponseList) and the native SecureBlackbox storages, in both directions. Every
 * copy method first clears the destination if asked, then walks the source by index and appends
 * each item. Copies into wrapper lists build a fresh holder, assign the native object into it, and
 * append it. If the assign throws, the holder is disposed and the exception rethrown, so the list
 * never receives a half-built entry. With ExcludeDuplicates, each item is checked against every
 * existing destination entry, so the cost grows as source count times destination count.
 */
using SBCRL;
using SBCRLStorage;
using SBCustomCertStorage;
using SBLists;
using SBOCSPClient;
using SBOCSPStorage;
using SBX509;
using SBX509Ex;
using System;

namespace Core
{
	/// <summary>
	/// Stateless helper; every member is static and works only on the arguments passed in.
	/// </summary>
	public class StorageCopier
	{
		/// <summary>
		/// Defaults to copying the private key and to not filtering duplicates.
		/// </summary>
		public static void CopyCertificate(TElX509Certificate Source, CertificateList2 Destination, bool ClearDestination)
		{
			CopyCertificate(Source, Destination, ClearDestination, true, false);
		}

		/// <summary>
		/// Appends one certificate, wrapped in a new CertificateEntry, to Destination; a null
		/// source or a zero-size certificate adds nothing.
		/// </summary>
		public static void CopyCertificate(TElX509Certificate Source, CertificateList2 Destination, bool ClearDestination, bool CopyPrivateKey, bool ExcludeDuplicates)
		{
			CertificateEntry wrappedCertificate;
			// Clearing happens before the null check, so a null Source still empties Destination.
			if (ClearDestination)
			{
				Destination.Clear();
			}
			if (StreamUtils.IsNotNull(Source))
			{
				if (Source.CertificateSize == 0)
				{
					return;
				}
				// A match counts as a duplicate unless the copy would add a key the existing entry
				// lacks. Example: CopyPrivateKey true, Source has a key, the stored match has
				// none, so the certificate is appended again.
				if (ExcludeDuplicates)
				{
					int i = 0;
					// Upper bound is Count-1, then incremented so the do-while stops at Count; an
					// empty list (END_1 = -1) skips the loop.
					int END_1 = Destination.Count - 1;
					if (i <= END_1)
					{
						END_1++;
						do
						{
							if (Source.SameCertificate(Destination.GetItem2(i).NativeCertificate) && (!CopyPrivateKey || ((!Source.PrivateKeyExists) || (Destination.GetItem2(i).NativeCertificate.PrivateKeyExists))))
							{
								return;
							}
							i++;
						}
						while (i != END_1);
					}
				}
				wrappedCertificate = new CertificateEntry();
				try
				{
					wrappedCertificate.AssignCert(Source, CopyPrivateKey);
				}
				catch (Exception)
				{
					// DisposeAndNull takes an object by ref, so the holder goes through an object
					// temporary and is cast back.
					object tempRef2100 = wrappedCertificate;
					ValueUtilities.DisposeAndNull(ref tempRef2100);
					wrappedCertificate = (CertificateEntry)tempRef2100;
					throw;
				}
				// Appended only after AssignCert succeeded.
				Destination.AppendReference(wrappedCertificate);
			}
		}

		/// <summary>
		/// Defaults to copying private keys without duplicate filtering.
		/// </summary>
		public static void CopyCertificates(CertificateList2 Source, TElCustomCertStorage Destination, bool ClearDestination)
		{
			CopyCertificates(Source, Destination, ClearDestination, true, false);
		}

		/// <summary>
		/// Same as the five-argument form with ExcludeDuplicates false.
		/// </summary>
		public static void CopyCertificates(CertificateList2 Source, TElCustomCertStorage Destination, bool ClearDestination, bool CopyPrivateKey)
		{
			CopyCertificates(Source, Destination, ClearDestination, CopyPrivateKey, false);
		}

		/// <summary>
		/// Adds each wrapped native certificate to a native storage, letting the storage's Add
		/// decide whether the key travels with it.
		/// </summary>
		public static void CopyCertificates(CertificateList2 Source, TElCustomCertStorage Destination, bool ClearDestination, bool CopyPrivateKey, bool ExcludeDuplicates)
		{
			TElX509CertificateEx Certificate;
			bool exists;

			if (ClearDestination)
			{
				Destination.Clear();
			}
			if (StreamUtils.IsNotNull(Source))
			{
				int i = 0;
				int END_1 = Source.Count - 1;
				if (i <= END_1)
				{
					END_1++;
					do
					{
						Certificate = Source.GetItem2(i).NativeCertificate;
						// Null or empty native certificates are skipped silently rather than
						// stopping the copy.
						if ((StreamUtils.IsNotNull(Certificate)) && (Certificate.CertificateSize > 0))
						{
							exists = false;
							if (ExcludeDuplicates)
							{
								int i2 = 0;
								int END_2 = Destination.Count - 1;
								if (i2 <= END_2)
								{
									END_2++;
									do
									{
										TElX509Certificate Certificate2 = Destination[i2];
										// Same key-aware duplicate rule as CopyCertificate: a
										// match that lacks a key the copy would carry is not
										// treated as a duplicate.
										if (Certificate.SameCertificate(Certificate2) && (!CopyPrivateKey || (!Certificate.PrivateKeyExists) || Certificate2.PrivateKeyExists))
										{
											exists = true;
											break;
										}
										i2++;
									}
									while (i2 != END_2);
								}
							}
							if (!exists)
							{
								Destination.Add(Certificate, CopyPrivateKey);
							}
						}
						i++;
					}
					while (i != END_1);
				}
			}
		}

		/// <summary>
		/// Defaults to copying private keys without duplicate filtering.
		/// </summary>
		public static void CopyCertificates(TElCustomCertStorage Source, CertificateList2 Destination, bool ClearDestination)
		{
			CopyCertificates(Source, Destination, ClearDestination, true, false);
		}

		/// <summary>
		/// Reverse of the storage-bound overload: wraps each stored certificate in a new
		/// CertificateEntry. Unlike that overload, entries are not null-checked before
		/// CertificateSize is read.
		/// </summary>
		public static void CopyCertificates(TElCustomCertStorage Source, CertificateList2 Destination, bool ClearDestination, bool CopyPrivateKey, bool ExcludeDuplicates)
		{
			CertificateEntry WrappedCertificate;
			TElX509Certificate Certificate;
			bool exists;

			if (ClearDestination)
			{
				Destination.Clear();
			}
			if (StreamUtils.IsNotNull(Source))
			{
				int i = 0;
				int END_1 = Source.Count - 1;
				if (i <= END_1)
				{
					END_1++;
					do
					{
						Certificate = Source[i];
						// Zero-size certificates are skipped but the loop continues.
						if (Certificate.CertificateSize != 0)
						{
							exists = false;
							if (ExcludeDuplicates)
							{
								int i2 = 0;
								int END_2 = Destination.Count - 1;
								if (i2 <= END_2)
								{
									END_2++;
									do
									{
										if (Certificate.SameCertificate(Destination.GetItem2(i2).NativeCertificate) && (!CopyPrivateKey || (!Certificate.PrivateKeyExists) || Destination.GetItem2(i2).NativeCertificate.PrivateKeyExists))
										{
											exists = true;
											break;
										}
										i2++;
									}
									while (i2 != END_2);
								}
							}
							if (!exists)
							{
								// A fresh holder per certificate; on failure it is disposed, the
								// exception propagates, and entries appended earlier in this call
								// stay in Destination.
								WrappedCertificate = new CertificateEntry();
								try
								{
									WrappedCertificate.AssignCert(Certificate, CopyPrivateKey);
								}
								catch (Exception)
								{
									object tempRef3101 = WrappedCertificate;
									ValueUtilities.DisposeAndNull(ref tempRef3101);
									WrappedCertificate = (CertificateEntry)tempRef3101;
									throw;
								}
								Destination.AppendReference(WrappedCertificate);
							}
						}
						i++;
					}
					while (i != END_1);
				}
			}
		}

		/// <summary>
		/// Copies a certificate together with its chain, never with private keys and never
		/// filtering duplicates.
		/// </summary>
		public static void CopyCertificates(TElX509Certificate Source, CertificateList2 Destination, bool ClearDestination)
		{
			if (ClearDestination)
			{
				Destination.Clear();
			}
			if (StreamUtils.IsNotNull(Source))
			{
				// Without a chain, only the certificate itself is copied.
				if (Source.Chain == null)
				{
					CopyCertificate(Source, Destination, false, false, false);
				}
				else
				{
					int i = 0;
					int END_1 = Source.Chain.Count - 1;
					if (i <= END_1)
					{
						END_1++;
						do
						{
							// ClearDestination is passed as false here because clearing already
							// happened once above; passing it through would wipe earlier chain
							// members.
							CopyCertificate(Source.Chain[i], Destination, false, false, false);
							i++;
						}
						while (i != END_1);
					}
				}
			}
		}

		/// <summary>
		/// Adds every CRL's native object to the storage with no duplicate check.
		/// </summary>
		public static void CopyCRLs(CrlList Source, TElCustomCRLStorage Destination, bool ClearDestination)
		{
			if (ClearDestination)
			{
				Destination.Clear();
			}
			if (StreamUtils.IsNotNull(Source))
			{
				int i = 0;
				int END_1 = Source.Count - 1;
				if (i <= END_1)
				{
					END_1++;
					do
					{
						Destination.Add(Source[i].NativeCRL);
						i++;
					}
					while (i != END_1);
				}
			}
		}

		/// <summary>
		/// Wraps each stored CRL in a new CrlHolder; duplicates are found with Equals on the native
		/// CRL.
		/// </summary>
		public static void CopyCRLs(TElCustomCRLStorage Source, CrlList Destination, bool ClearDestination, bool ExcludeDuplicates = false)
		{
			CrlHolder WrappedCrl;
			TElAbstractCRL Crl;
			bool Exists;
			if (ClearDestination)
			{
				Destination.Clear();
			}
			if (StreamUtils.IsNotNull(Source))
			{
				int i = 0;
				int END_1 = Source.Count - 1;
				if (i <= END_1)
				{
					END_1++;
					do
					{
						Crl = Source[i];
						Exists = false;
						if (ExcludeDuplicates)
						{
							int i2 = 0;
							int END_2 = Destination.Count - 1;
							if (i2 <= END_2)
							{
								END_2++;
								do
								{
									if (Crl.Equals(Destination.GetCrl(i2).NativeCRL))
									{
										Exists = true;
										break;
									}
									i2++;
								}
								while (i2 != END_2);
							}
						}
						if (!Exists)
						{
							WrappedCrl = new CrlHolder();
							// The holder's NativeCRL is cast to TElCertificateRevocationList
							// before Assign, so the source CRL is copied through that type's
							// Assign.
							try
							{
								((TElCertificateRevocationList)WrappedCrl.NativeCRL).Assign(Crl);
							}
							catch (Exception)
							{
								object tempRef4102 = WrappedCrl;
								ValueUtilities.DisposeAndNull(ref tempRef4102);
								WrappedCrl = (CrlHolder)tempRef4102;
								throw;
							}

							Destination.AppendReference(WrappedCrl);
						}
						i++;
					}
					while (i != END_1);
				}
			}
		}

		/// <summary>
		/// Adds each response's native object to the storage without a duplicate check.
		/// </summary>
		public static void CopyOCSPs(OcspResponseList Source, TElOCSPResponseStorage Destination, bool ClearDestination)
		{
			if (ClearDestination)
			{
				Destination.Clear();
			}
			if (StreamUtils.IsNotNull(Source))
			{
				int i = 0;
				int END_1 = Source.Count - 1;
				if (i <= END_1)
				{
					END_1++;
					do
					{
						Destination.Add(Source[i].NativeResponse);
						i++;
					}
					while (i != END_1);
				}
			}
		}

		/// <param name="ExcludeDuplicates">If True then OCSP couldn't be copied if same OCSP response is already exist. </param>
		public static void CopyOCSPs(TElOCSPResponseStorage Source, OcspResponseList Destination, bool ClearDestination, bool ExcludeDuplicates = false)
		{
			// Wraps each stored OCSP response in a new OcspResponseHolder; EqualsTo decides
			// duplicates.
			OcspResponseHolder wrappedOcsp;
			bool exists;
			TElOCSPResponse Resp;
			if (ClearDestination)
			{
				Destination.Clear();
			}
			if (StreamUtils.IsNotNull(Source))
			{
				int i = 0;
				int END_1 = Source.Count - 1;
				if (i <= END_1)
				{
					END_1++;
					do
					{
						Resp = Source[i];
						exists = false;
						if (ExcludeDuplicates)
						{
							int i2 = 0;
							int END_2 = Destination.Count - 1;
							if (i2 <= END_2)
							{
								END_2++;
								do
								{
									if (Resp.EqualsTo(Destination.GetResponse(i2).NativeResponse))
									{
										exists = true;
										break;
									}
									i2++;
								}
								while (i2 != END_2);
							}
						}
						if (!exists)
						{
							wrappedOcsp = new OcspResponseHolder();
							try
							{
								// The holder supplies its own NativeResponse, and Assign copies
								// the stored response into it.
								wrappedOcsp.NativeResponse.Assign(Resp);
							}
							catch (Exception)
							{
								object tempRef5103 = wrappedOcsp;
								ValueUtilities.DisposeAndNull(ref tempRef5103);
								wrappedOcsp = (OcspResponseHolder)tempRef5103;
								throw;
							}
							Destination.AppendReference(wrappedOcsp);
						}
						i++;
					}
					while (i != END_1);
				}
			}
		}

		/// <param name="ExcludeDuplicates">If True then OCSP couldn't be copied if same OCSP response is already exist.</param>
		public static void CopyOCSPs(ArrayList Source, OcspResponseList Destination, bool ClearDestination, bool ExcludeDuplicates = false)
		{
			// Same as the storage overload, but the source is a generic list whose elements are
			// cast to TElOCSPResponse.
			OcspResponseHolder wrappedOcsp;
			bool exists;
			TElOCSPResponse Resp;
			if (ClearDestination)
			{
				Destination.Clear();
			}
			if (StreamUtils.IsNotNull(Source))
			{
				int i = 0;
				int END_1 = Source.Count - 1;
				if (i <= END_1)
				{
					END_1++;
					do
					{
						// The explicit cast requires every element to be a TElOCSPResponse.
						Resp = (TElOCSPResponse)Source[i];
						exists = false;
						if (ExcludeDuplicates)
						{
							int i2 = 0;
							int END_2 = Destination.Count - 1;
							if (i2 <= END_2)
							{
								END_2++;
								do
								{
									// Compared only against entries already in Destination,
									// including ones appended earlier in this call, so repeats
									// within Source are dropped too.
									if (Resp.EqualsTo(Destination.GetResponse(i2).NativeResponse))
									{
										exists = true;
										break;
									}
									i2++;
								}
								while (i2 != END_2);
							}
						}
						if (!exists)
						{
							wrappedOcsp = new OcspResponseHolder();
							try
							{
								wrappedOcsp.NativeResponse.Assign(Resp);
							}
							catch (Exception)
							{
								object tempRef6104 = wrappedOcsp;
								ValueUtilities.DisposeAndNull(ref tempRef6104);
								wrappedOcsp = (OcspResponseHolder)tempRef6104;
								throw;
							}
							// Ownership of the holder passes to Destination only after Assign
							// succeeds.
							Destination.AppendReference(wrappedOcsp);
						}
						i++;
					}
					while (i != END_1);
				}
			}
		}
	}
}
