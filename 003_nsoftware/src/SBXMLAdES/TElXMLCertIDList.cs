using System;

using SBUtils;
using SBX509;
using SBASN1Tree;
using SBBufferUtils;
using SBHashFunction;
using SBXMLSec;
using SBPublicKeyCrypto;
using SBTypes;

namespace SBXMLAdES
{
	/// <summary>
	///  List of XML AdES CertIDs
	/// </summary>
	public class TElXMLCertIDList : SBBaseClasses.TSBDisposableBase
	{
		/// <summary>
		///  List of CertIDs
		/// </summary>
		protected internal SBLists.ArrayList FCertIDs;

		/// <summary>
		/// Returns the index of the first CertID matching the certificate, or -1 for a null
		/// certificate or no match; LiberalMode is passed on to IsMatch.
		/// </summary>
		protected internal int HasCertificate(TElX509Certificate ACertificate, bool LiberalMode)
		{
			int Result = -1;
			
			if (ACertificate == null)
				return Result;

			for (int i = 0; i <= FCertIDs.Count-1; i++)
				if ((FCertIDs[i] as TElXMLCertID).IsMatch(ACertificate, LiberalMode))
				{
					Result = i;
					return Result;
				}
			
			return Result;
		}
		
		/// <summary>
		///  Checks if the supplied X.509 certificate is already in the list
		/// </summary>
		/// <param name="ACertificate">
		///  X.509 certificate to search for
		/// </param>
		/// <returns>
		///  Index of the matching CertID, or -1 if the certificate is not found
		/// </returns>
		public int HasCertificate(TElX509Certificate ACertificate)
		{
			// The public overload always searches in strict (non-liberal) mode.
			int Result = HasCertificate(ACertificate, false);
			return Result;
		}

		/// <summary>
		///  Number of CertIDs in the list
		/// </summary>
		protected internal int GetCount()
		{
			int Result = FCertIDs.Count;
			return Result;
		}
		
		/// <summary>
		///  CertID with the specified zero-based index
		/// </summary>
		/// <param name="Index">
		///  The zero-based index of the CertIDs to retrieve
		/// </param>
		protected internal TElXMLCertID GetCertID(int Index)
		{
			TElXMLCertID Result;

			if ((Index >= 0) && (Index < Count))
				Result = FCertIDs[Index] as TElXMLCertID;
			else
				throw new SBXMLDefs.EElXMLAdESError(724995, "Index out of bounds ({0}).", Index);

			return Result;
		}

		/// <summary>
		///  Created an empty XML AdES CertID list
		/// </summary>
		public TElXMLCertIDList()
			: base()
		{
			FCertIDs = new SBLists.ArrayList();
		}
		
		/// <summary>
		///  Destroys the list of XML AdES CertIDs and clears its contents
		/// </summary>
		public override void Destroy()
		{
			Clear();
			object Tmp = FCertIDs;
			SBUtils.__Global.FreeAndNil(ref Tmp);
			FCertIDs = (SBLists.ArrayList)Tmp;

			base.Destroy();
		}
		
		/// <summary>
		///  Adds an X.509 certificate to the list
		/// </summary>
		/// <param name="ACertificate">
		///  X.509 certificate to append
		/// </param>
		/// <returns>
		///  Index of the newly appended item
		/// </returns>
		public int AddCertificate(TElX509Certificate ACertificate, short AXAdESVersion)
		{
			// This overload always uses SHA-1 and a decimal serial number, whatever the version
			// argument.
			TElXMLCertID tmp;
			int Result;

			if (ACertificate == null)
			{
				Result = -1;
				return Result;
			}
			tmp = new TElXMLCertID(AXAdESVersion);
			tmp.CertDigest.DigestMethod = "http://www.w3.org/2000/09/xmldsig#sha1";
			// GetHashSHA1 gives a 160-bit digest, stored as 20 bytes.
			tmp.CertDigest.DigestValue = SBBufferUtils.__Global.DigestToBinary160(ACertificate.GetHashSHA1());
			tmp.IssuerSerial.SerialNumber = ACertificate.SerialNumber;
			tmp.IssuerSerial.HexSerialNumber = false;
			tmp.IssuerSerial.IssuerRDN.Assign(ACertificate.IssuerRDN);
			Result = FCertIDs.Add(tmp);

			return Result;
		}

		/// <summary>
		///  Adds an X.509 certificate to the list
		/// </summary>
		/// <param name="ACertificate">
		///  X.509 certificate to append
		/// </param>
		/// <returns>
		///  Index of the newly appended item
		/// </returns>
		public int AddCertificate(TElX509Certificate ACertificate, short DigestMethod, short AXAdESVersion)
		{
			// Defaults to a non-hex serial number.
			int Result = AddCertificate(ACertificate, DigestMethod, false, AXAdESVersion);
			return Result;
		}

		public int AddCertificate(TElX509Certificate ACertificate, short DigestMethod, bool HexSerialNumber, short AXAdESVersion)
		{
			TElXMLCertID tmp;
			TElHashFunction HashFunc;
			int Result;

			if (ACertificate == null)
			{
				Result = -1;
				return Result;
			}
			tmp = new TElXMLCertID(AXAdESVersion);
			// Anything thrown while filling the CertID frees it before rethrowing, so a failed
			// call adds nothing and leaks nothing.
			try
			{
				tmp.CertDigest.DigestMethod = SBXMLSec.__Global.DigestMethodToURI(DigestMethod);
				// DigestMethod 1 uses the certificate's SHA-1 hash (20 bytes) and 0 its MD5 hash
				// (16 bytes); any other value hashes the full encoded certificate.
				if (DigestMethod == 1)
					tmp.CertDigest.DigestValue = SBBufferUtils.__Global.DigestToBinary160(ACertificate.GetHashSHA1());
				else if (DigestMethod == 0)
					tmp.CertDigest.DigestValue = SBBufferUtils.__Global.DigestToBinary128(ACertificate.GetHashMD5());
				else
				{
					HashFunc = new TElHashFunction(SBXMLSec.__Global.DigestMethodToHashAlgorithm(DigestMethod), (SBCryptoProv.TElCustomCryptoProvider)null);
					try
					{
						// Hashes CertificateSize bytes of CertificateBinary starting at offset 0.
						HashFunc.Update(ACertificate.CertificateBinary, 0, ACertificate.CertificateSize);
						tmp.CertDigest.DigestValue = HashFunc.Finish();
					}
					finally
					{
						object HashObj = HashFunc;
						SBUtils.__Global.FreeAndNil(ref HashObj);
						HashFunc = (TElHashFunction)HashObj;
					}
				}

				tmp.IssuerSerial.SerialNumber = ACertificate.SerialNumber;
				tmp.IssuerSerial.HexSerialNumber = HexSerialNumber;
				tmp.IssuerSerial.IssuerRDN.Assign(ACertificate.IssuerRDN);
			}
			catch (Exception)
			{
				object CertIDObj = tmp;
				SBUtils.__Global.FreeAndNil(ref CertIDObj);
				tmp = (TElXMLCertID)CertIDObj;
				throw;
			}
			// The CertID is added only after every field is set, so the list never holds a
			// half-built entry.
			Result = FCertIDs.Add(tmp);

			return Result;
		}

		/// <summary>
		///  Appends the supplied XML AdES CertID to the list
		/// </summary>
		/// <param name="ACertID">
		///  CertID to append
		/// </param>
		/// <returns>
		///  Index of the newly appended item
		/// </returns>
		public int Add(TElXMLCertID ACertID)
		{
			int Result;

			// A null CertID is not stored; -1 is returned instead of an index.
			if (ACertID != null)
				Result = FCertIDs.Add(ACertID);
			else
				Result = -1;
			return Result;
		}

		/// <summary>
		///  Inserts the supplied XML AdES CertID into the list at the specified zero-based position
		/// </summary>
		/// <param name="Index">
		///  The zero-based position to insert the XML AdES CertID at
		/// </param>
		/// <param name="ACertID">
		///  CertID to insert
		/// </param>
		public void Insert(int Index, TElXMLCertID ACertID)
		{
			// No null or range check here; a null inserted here would make Delete and Clear fail
			// when they call Free on it.
			FCertIDs.Insert(Index, ACertID);
		}

		/// <summary>
		///  Deletes certificate at the specified zero-based position from the list
		/// </summary>
		/// <param name="Index">
		///  The zero-based index of the CertID to delete
		/// </param>
		public void Delete(int Index)
		{
			// The list always owns its CertIDs: deleting one frees it, so callers must not keep
			// using a deleted entry.
			if ((Index >= 0) && (Index < Count))
			{
				(FCertIDs[Index] as TElXMLCertID).Free();
				FCertIDs.RemoveAt(Index);
			}
			else
				throw new SBXMLDefs.EElXMLAdESError(724995, "Index out of bounds ({0}).", Index);
		}

		/// <summary>
		///  Deletes all certificates from the list and frees memory allocated for them
		/// </summary>
		public void Clear()
		{
			for (int i = 0; i <= FCertIDs.Count-1; i++)
			{
				(FCertIDs[i] as TElXMLCertID).Free();
				// The freed slot is nulled before the final Clear empties the list.
				FCertIDs[i] = null;
			}
			FCertIDs.Clear();
		}

		/// <summary>
		///  Number of CertIDs in the list
		/// </summary>
		public int Count
		{
			get { return GetCount(); }
		}
		
		/// <summary>
		///  CertIDs in the list
		/// </summary>
		/// <param name="Index">
		///  The zero-based index of the CertIDs to access
		/// </param>
		[System.Runtime.CompilerServices.IndexerName("CertIDs")]
		public TElXMLCertID this[int Index]
		{
			get { return GetCertID(Index); }
		}
	}
}
