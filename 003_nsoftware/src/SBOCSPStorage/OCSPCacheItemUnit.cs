/*
 * Holds one OCSP response as an item in a PKI cache, together with enough metadata to match it to
 * a certificate without loading the response. Init fills that metadata from a live response: a
 * hash of the response, the latest next-update time, and the distinct hash algorithms, issuer name
 * hashes and serial numbers of its single responses. SaveInfo and LoadInfo turn the metadata into
 * one semicolon-separated line and back through the Join and Parse helpers. SaveObject and
 * LoadObject carry the encoded response itself, and LoadObject rejects bytes whose hash differs
 * from the stored one. IsMatches tests a certificate against the metadata alone.
 */
using System;
using SBUtils;
using SBOCSPClient;
using SBLists;
using SBStringList;
using SBPKICommon;
using SBDateUtils;
using SBLogger;
using SBASN1Tree;
using SBHashFunction;
using SBSHA;
using SBSHA2;
using SBX509;
using SBEncoding;
using SBCryptoProv;

namespace SBOCSPStorage
{
	public class Unit : __Global
	{
	}

	internal class TElOCSPResponseCacheItem : TElPKICacheItem
	{
		internal TElOCSPResponse FResponse;
		/// <summary>
		/// Hash of the encoded response. It names the cache file and lets LoadObject check loaded
		/// bytes.
		/// </summary>
		internal byte[] FHash;
		/// <summary>
		/// Latest non-empty NextUpdate among the single responses; it stays empty if none of them
		/// has one.
		/// </summary>
		internal System.DateTime FNextUpdate;
		/// <summary>
		/// Distinct values, gathered by Init or restored by LoadInfo; IsMatches needs only these,
		/// not FResponse.
		/// </summary>
		internal TElStringList FHashAlgorithms;
		internal TElByteArrayList FIssuerNameHashes;
		internal TElByteArrayList FSerialNumbers;
		/// <summary>
		/// Set by LoadObject when loading fails or the hash does not match; while set, IsMatches
		/// always returns false.
		/// </summary>
		internal bool FInvalidObject;

		/// <summary>
		/// Names the file after the first 16 bytes of FHash in lowercase string form, with ".ocsp"
		/// added. A hash shorter than 16 bytes gives an empty name.
		/// </summary>
		protected internal override string GetFilename()
		{
			string retval;
			if (FHash != null && FHash.Length >= 16)
			{
				retval = SBStrUtils.__Global.StringToLower(SBBufferUtils.__Global.BinaryToString(FHash, 0, 16)) + ".ocsp";
			}
			else
			{
				retval = "";
			}
			return retval;
		}

		public TElOCSPResponseCacheItem()
		{
			FResponse = null;
			FHash = SBUtils.__Global.EmptyArray();
			FNextUpdate = SBDateUtils.__Global.EmptyDateTime();

			FHashAlgorithms = new TElStringList();
			FIssuerNameHashes = new TElByteArrayList();
			FSerialNumbers = new TElByteArrayList();

			FCachedTime = SBDateUtils.__Global.EmptyDateTime();
			FInvalidObject = false;
		}

		/// <summary>
		/// Frees the three lists and releases the hash; the response is only unlinked, not freed.
		/// </summary>
		public override void Destroy()
		{
			FResponse = null;
			object TempObj = FHashAlgorithms;
			SBUtils.__Global.FreeAndNil(ref TempObj);
			FHashAlgorithms = (TElStringList)TempObj;
			TempObj = FIssuerNameHashes;
			SBUtils.__Global.FreeAndNil(ref TempObj);
			FIssuerNameHashes = (TElByteArrayList)TempObj;
			TempObj = FSerialNumbers;
			SBUtils.__Global.FreeAndNil(ref TempObj);
			FSerialNumbers = (TElByteArrayList)TempObj;
			SBUtils.__Global.ReleaseArray(ref FHash);
			base.Destroy();
		}

		/// <summary>
		/// Captures the metadata of AResponse; the loop runs once for each single response, and
		/// with zero responses the lists stay empty and FNextUpdate stays empty.
		/// </summary>
		public void Init(TElOCSPResponse AResponse)
		{
			FResponse = AResponse;
			// LoadObject recomputes this hash with the same arguments, so both calls must stay in
			// step.
			FHash = FResponse.GetOCSPResponseHash(28932, true);
			FNextUpdate = SBDateUtils.__Global.EmptyDateTime();
			int i;
			TElOCSPSingleResponse SingleResponse;
			string StrHashAlg;
			int TempForEndVar2 = AResponse.ResponseCount - 1;
			i = 0;
			if (i <= TempForEndVar2)
			{
				TempForEndVar2++;
				do
				{
					SingleResponse = AResponse[i];
					// Keeps the latest date; for example, single responses with NextUpdate T1 and
					// a later T2 leave FNextUpdate equal to T2 in either order, and empty dates
					// are ignored.
					if (!SBDateUtils.__Global.IsEmptyDateTime(SingleResponse.NextUpdate) && SBDateUtils.__Global.DateTimeAfter(SingleResponse.NextUpdate, FNextUpdate))
					{
						FNextUpdate = SingleResponse.NextUpdate;
					}
					// Stored as a dotted OID string, so the value can be saved as text and turned
					// back with StrToOID in IsMatches.
					StrHashAlg = SBStrUtils.__Global.OIDToStr(SBConstants.__Global.GetOIDByHashAlgorithm(SingleResponse.HashAlgorithm));
					if (FHashAlgorithms.IndexOf(StrHashAlg) < 0)
					{
						FHashAlgorithms.Add(StrHashAlg);
					}
					if (FIssuerNameHashes.IndexOf(SingleResponse.IssuerNameHash) < 0)
					{
						FIssuerNameHashes.Add(SingleResponse.IssuerNameHash);
					}
					if (FSerialNumbers.IndexOf(SingleResponse.SerialNumber) < 0)
					{
						FSerialNumbers.Add(SingleResponse.SerialNumber);
					}
					i++;
				}
				while (i != TempForEndVar2);
			}
		}

		public override bool IsObjectLoaded()
		{
			bool Result = SBUtils.__Global.IsAlive(FResponse);
			return Result;
		}

		public override bool IsInvalidObject()
		{
			bool Result = FInvalidObject;
			return Result;
		}

		/// <summary>
		/// Parses a line of the form "ocsp;hash;algs;issuerHashes;serials;nextUpdate[;cachedTime]"
		/// as written by SaveInfo. It returns false on a missing prefix or separator, or on a hash
		/// field that is not 64 characters long.
		/// </summary>
		public override bool LoadInfo(string Line)
		{
			string SS;
			string Item;
			int P;
			bool Result = false;
			FResponse = null;
			// The response is dropped, so after LoadInfo only the metadata is present until
			// LoadObject runs.
			FCachedTime = SBDateUtils.__Global.EmptyDateTime();
			if (!SBStrUtils.__Global.StringStartsWith(Line, "ocsp;"))
			{
				return Result;
			}
			SS = SBStrUtils.__Global.StringSubstring(Line, 5);
			P = SBStrUtils.__Global.StringIndexOf(SS, ';');
			if (P < 0)
			{
				return Result;
			}
			Item = SBStrUtils.__Global.StringSubstring(SS, 0, P - 0);
			SS = SBStrUtils.__Global.StringSubstring(SS, P + 1);
			if ((Item) == null || Item.Length != 64)
			{
				return Result;
			}
			// FHash and the lists are changed as soon as their fields are read, so a later false
			// return can leave them partly updated.
			FHash = SBEncoding.__Global.Base16DecodeString(Item);
			P = SBStrUtils.__Global.StringIndexOf(SS, ';');
			if (P < 0)
			{
				return Result;
			}
			Item = SBStrUtils.__Global.StringSubstring(SS, 0, P - 0);
			SS = SBStrUtils.__Global.StringSubstring(SS, P + 1);
			ParseHashAlgorithms(Item);
			P = SBStrUtils.__Global.StringIndexOf(SS, ';');
			if (P < 0)
			{
				return Result;
			}
			Item = SBStrUtils.__Global.StringSubstring(SS, 0, P - 0);
			SS = SBStrUtils.__Global.StringSubstring(SS, P + 1);
			ParseIssuerNameHashes(Item);
			P = SBStrUtils.__Global.StringIndexOf(SS, ';');
			if (P < 0)
			{
				return Result;
			}
			Item = SBStrUtils.__Global.StringSubstring(SS, 0, P - 0);
			SS = SBStrUtils.__Global.StringSubstring(SS, P + 1);
			ParseSerialNumbers(Item);
			P = SBStrUtils.__Global.StringIndexOf(SS, ';');
			// The cached time is optional: with no sixth separator, the rest of the line is the
			// next-update time, and FCachedTime stays empty.
			if (P >= 0)
			{
				Item = SBStrUtils.__Global.StringSubstring(SS, 0, P - 0);
				SS = SBStrUtils.__Global.StringSubstring(SS, P + 1);
			}
			else
			{
				Item = SS;
				SS = "";
			}
			FNextUpdate = SBDateUtils.__Global.GeneralizedTimeToDateTime(Item);
			if ((SS != null ? SS.Length : 0) > 0)
			{
				FCachedTime = SBDateUtils.__Global.GeneralizedTimeToDateTime(SS);
			}
			else
			{
				FCachedTime = SBDateUtils.__Global.EmptyDateTime();
			}
			Result = true;
			return Result;
		}

		/// <summary>
		/// Recreates the response from Buf. If the recomputed hash differs from FHash, the response
		/// is freed and the item is marked invalid without throwing. If parsing throws, the item is
		/// also marked invalid and the exception is rethrown.
		/// </summary>
		public override void LoadObject(byte[] Buf)
		{
			object TempObj;
			FInvalidObject = false;

			FResponse = SBOCSPClient.__Global.OCSPResponseObjectFactory().CreateDefaultOCSPResponseObject();
			try
			{
				FResponse.Load(Buf, 0, (Buf != null ? Buf.Length : 0));
				// Verify hash integrity
				if (!SBBufferUtils.__Global.CompareContent(FResponse.GetOCSPResponseHash(28932, true), FHash))
				{
					FInvalidObject = true;
					TempObj = FResponse;
					SBUtils.__Global.FreeAndNil(ref TempObj);
					FResponse = (TElOCSPResponse)TempObj;
				}
			}
			catch (Exception)
			{
				FInvalidObject = true;
				TempObj = FResponse;
				SBUtils.__Global.FreeAndNil(ref TempObj);
				FResponse = (TElOCSPResponse)TempObj;
				throw;
			}
		}

		/// <summary>
		/// The field order must match LoadInfo: hash, algorithms, issuer hashes, serials, next
		/// update, cached time.
		/// </summary>
		public override string SaveInfo()
		{
			string Result = "ocsp;" + SBBufferUtils.__Global.BinaryToString(FHash) + ";" + JoinHashAlgorithms() + ";" + JoinIssuerNameHashes() + ";" + JoinSerialNumbers() + ";" + SBDateUtils.__Global.DateTimeToGeneralizedTime(FNextUpdate) + ";" + SBDateUtils.__Global.DateTimeToGeneralizedTime(FCachedTime);
			return Result;
		}

		/// <summary>
		/// Returns the full encoding of the loaded response through a sizing pass and a writing
		/// pass, or an empty array if no response is loaded.
		/// </summary>
		public override byte[] SaveObject()
		{
			int i;
			byte[] Result;
			if (IsObjectLoaded())
			{
				Result = SBUtils.__Global.EmptyArray();
				i = 0;
				FResponse.SaveFull(ref Result, 0, ref i);
				SBUtils.__Global.SetLength(ref Result, i);
				FResponse.SaveFull(ref Result, 0, ref i);
				SBUtils.__Global.SetLength(ref Result, i);
			}
			else
			{
				Result = SBUtils.__Global.EmptyArray();
			}
			return Result;
		}

		/// <summary>
		/// True when the certificate's serial number matches any stored serial and the hash of its
		/// issuer name matches any stored issuer hash under any stored algorithm; the two tests are
		/// run independently over all stored values.
		/// </summary>
		public bool IsMatches(TElX509Certificate Certificate)
		{
			TElHashFunction Hash;
			TElASN1ConstrainedTag IssuerNameAsn1;
			byte[] Name = null;
			byte[] Digest;
			int i;
			int j;
			int len;
			bool Result = false;
			if (FInvalidObject)
			{
				return Result;
			}
			int TempForEndVar1 = FSerialNumbers.Count - 1;
			i = 0;
			if (i <= TempForEndVar1)
			{
				TempForEndVar1++;
				do
				{
					if (SBX509.__Global.SerialNumberCorresponds(Certificate, FSerialNumbers[i]))
					{
						Result = true;
						break;
					}
					i++;
				}
				while (i != TempForEndVar1);
			}
			if (!Result)
			{
				return Result;
			}
			Result = false;
			int TempForEndVar2 = FHashAlgorithms.Count - 1;
			i = 0;
			if (i <= TempForEndVar2)
			{
				TempForEndVar2++;
				do
				{
					j = SBConstants.__Global.GetHashAlgorithmByOID(SBStrUtils.__Global.StrToOID(FHashAlgorithms[i]));
					// Algorithms that GetHashAlgorithmByOID maps to 32767 are skipped without
					// hashing.
					if (j == 32767)
					{
						i++;
						continue;
					}
					IssuerNameAsn1 = TElASN1ConstrainedTag.CreateInstance();
					object TempObj;
					try
					{
						// The issuer name is DER-encoded into Name with the two-pass SaveToBuffer
						// pattern, then hashed with algorithm j below.
						Certificate.IssuerRDN.SaveToTag(IssuerNameAsn1);
						len = 0;
						IssuerNameAsn1.SaveToBuffer(ref Name, ref len);
						SBUtils.__Global.SetLength(ref Name, len);
						IssuerNameAsn1.SaveToBuffer(ref Name, ref len);
						SBUtils.__Global.SetLength(ref Name, len);
					}
					finally
					{
						TempObj = IssuerNameAsn1;
						SBUtils.__Global.FreeAndNil(ref TempObj);
						IssuerNameAsn1 = (TElASN1ConstrainedTag)TempObj;
					}
					Hash = new TElHashFunction(j, (TElCustomCryptoProvider)null);
					try
					{
						Hash.Update(Name, 0, (Name != null ? Name.Length : 0));
						Digest = Hash.Finish();
					}
					finally
					{
						TempObj = Hash;
						SBUtils.__Global.FreeAndNil(ref TempObj);
						Hash = (TElHashFunction)TempObj;
					}
					if (FIssuerNameHashes.IndexOf(Digest) >= 0)
					{
						Result = true;
						break;
					}
					i++;
				}
				while (i != TempForEndVar2);
			}
			return Result;
		}

		public byte[] Hash => FHash;

		public System.DateTime NextUpdate => FNextUpdate;

		/// <summary>
		/// Splits Value on commas, skips empty items and keeps the first copy of any repeated item;
		/// for example, "a,,b,a" gives [a, b].
		/// </summary>
		internal void ParseHashAlgorithms(string Value)
		{
			string SS;
			string Item;
			int P;

			FHashAlgorithms.Clear();
			SS = Value;
			while (!SBStrUtils.__Global.StringIsEmpty(SS))
			{
				P = SBStrUtils.__Global.StringIndexOf(SS, ',');
				if (P >= 0)
				{
					Item = SBStrUtils.__Global.StringSubstring(SS, 0, P - 0);
					SS = SBStrUtils.__Global.StringSubstring(SS, P + 1);
				}
				else
				{
					Item = SS;
					SS = "";
				}
				if (SBStrUtils.__Global.StringIsEmpty(Item))
				{
					continue;
				}
				SBStrUtils.__Global.StrToOID(Item);
				if (FHashAlgorithms.IndexOf(Item) < 0)
				{
					FHashAlgorithms.Add(Item);
				}
			}
		}

		internal void ParseIssuerNameHashes(string Value)
		{
			string SS;
			string Item;
			int P;
			byte[] ArrayItem;

			FIssuerNameHashes.Clear();
			SS = Value;
			while (!SBStrUtils.__Global.StringIsEmpty(SS))
			{
				P = SBStrUtils.__Global.StringIndexOf(SS, ',');
				if (P >= 0)
				{
					Item = SBStrUtils.__Global.StringSubstring(SS, 0, P - 0);
					SS = SBStrUtils.__Global.StringSubstring(SS, P + 1);
				}
				else
				{
					Item = SS;
					SS = "";
				}
				if (SBStrUtils.__Global.StringIsEmpty(Item))
				{
					continue;
				}
				// Items are Base64 text as written by JoinIssuerNameHashes; the same dedupe
				// applies to the decoded bytes.
				ArrayItem = SBEncoding.__Global.Base64DecodeArray(Item);
				if (FIssuerNameHashes.IndexOf(ArrayItem) < 0)
				{
					FIssuerNameHashes.Add(ArrayItem);
				}
			}
		}

		internal void ParseSerialNumbers(string Value)
		{
			string SS;
			string Item;
			int P;
			byte[] ArrayItem;

			FSerialNumbers.Clear();
			SS = Value;
			while (!SBStrUtils.__Global.StringIsEmpty(SS))
			{
				P = SBStrUtils.__Global.StringIndexOf(SS, ',');
				if (P >= 0)
				{
					Item = SBStrUtils.__Global.StringSubstring(SS, 0, P - 0);
					SS = SBStrUtils.__Global.StringSubstring(SS, P + 1);
				}
				else
				{
					Item = SS;
					SS = "";
				}
				if (SBStrUtils.__Global.StringIsEmpty(Item))
				{
					continue;
				}
				// Decoded from the Base64 text that JoinSerialNumbers writes.
				ArrayItem = SBEncoding.__Global.Base64DecodeArray(Item);
				if (FSerialNumbers.IndexOf(ArrayItem) < 0)
				{
					FSerialNumbers.Add(ArrayItem);
				}
			}
		}

		/// <summary>
		/// Joins the list with commas and no trailing separator; for example, [a, b] gives "a,b",
		/// and an empty list gives "".
		/// </summary>
		internal string JoinHashAlgorithms()
		{
			int i;
			string Result = "";
			int TempForEndVar1 = FHashAlgorithms.Count - 1;
			i = 0;
			if (i <= TempForEndVar1)
			{
				TempForEndVar1++;
				do
				{
					if (!SBStrUtils.__Global.StringIsEmpty(Result))
					{
						Result += ",";
					}
					Result += FHashAlgorithms[i];
					i++;
				}
				while (i != TempForEndVar1);
			}
			return Result;
		}

		internal string JoinIssuerNameHashes()
		{
			int i;
			string Result = "";
			int TempForEndVar1 = FIssuerNameHashes.Count - 1;
			i = 0;
			if (i <= TempForEndVar1)
			{
				TempForEndVar1++;
				do
				{
					if (!SBStrUtils.__Global.StringIsEmpty(Result))
					{
						Result += ",";
					}
					// Base64 output keeps commas and semicolons out of the saved line, so
					// ParseIssuerNameHashes and LoadInfo can split it safely.
					Result += SBEncoding.__Global.Base64EncodeArray(FIssuerNameHashes[i], true);
					i++;
				}
				while (i != TempForEndVar1);
			}
			return Result;
		}

		internal string JoinSerialNumbers()
		{
			int i;
			string Result = "";
			int TempForEndVar1 = FSerialNumbers.Count - 1;
			i = 0;
			if (i <= TempForEndVar1)
			{
				TempForEndVar1++;
				do
				{
					if (!SBStrUtils.__Global.StringIsEmpty(Result))
					{
						Result += ",";
					}
					Result += SBEncoding.__Global.Base64EncodeArray(FSerialNumbers[i], true);
					i++;
				}
				while (i != TempForEndVar1);
			}
			return Result;
		}
	}
}
