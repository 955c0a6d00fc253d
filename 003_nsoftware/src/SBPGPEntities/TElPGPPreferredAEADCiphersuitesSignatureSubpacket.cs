/*
 * Keeps an ordered list of symmetric-key and AEAD algorithm pairs for a signature subpacket whose
 * type byte is 39. AddCiphersuite checks both codes before appending a new pair, and the indexer
 * and Count read the list through GetCiphersuite and GetCount. RemoveCiphersuite and Clear dispose
 * the entries they drop, Destroy clears before freeing the list, and Assign fills the list with
 * clones, so two subpackets never share an entry.
 */
using System;

namespace SBPGPEntities
{
	using SBPGPUtils;
	using SBTypes;
	using SBConstants;
	using SBPGPExceptions;
	
	public class TElPGPPreferredAEADCiphersuitesSignatureSubpacket : TElPGPSignatureSubpacket
	{
		internal override byte GetPacketType()
		{
			byte Result = (byte)(39);
			return Result;
		}

		protected internal TElPGPAEADCiphersuite GetCiphersuite(int Index)
		{
			TElPGPAEADCiphersuite Result = FCiphersuites[Index] as TElPGPAEADCiphersuite;
			return Result;
		}

		protected internal int GetCount()
		{
			int Result = FCiphersuites.Count;
			return Result;
		}

		internal SBLists.ArrayList FCiphersuites;
		public TElPGPPreferredAEADCiphersuitesSignatureSubpacket() : base()
		{
			
			FCiphersuites = new SBLists.ArrayList();
		}

		public override void Destroy()
		{
			Clear();
			object tmpObject = FCiphersuites;
			SBUtils.__Global.FreeAndNil(ref tmpObject);
			FCiphersuites = (SBLists.ArrayList)(tmpObject);
			base.Destroy();
		}

		public override void Assign(object Source)
		{
			base.Assign(Source);
			// The type check runs after base.Assign, so a wrong-typed Source has already gone
			// through the base copy when this throws.
			if (!(Source is TElPGPPreferredAEADCiphersuitesSignatureSubpacket))
				throw new EElPGPInvalidTypeCastException("Invalid type cast");
			FCiphersuites.Clear();
			int i = 0;
			// stop is Count - 1, so an empty source skips the loop; otherwise stop becomes Count
			// and i runs from 0 to Count - 1.
			int stop = (Source as TElPGPPreferredAEADCiphersuitesSignatureSubpacket).FCiphersuites.Count - 1;
			if (i <= stop)
			{
				stop++;
				do
				{
					FCiphersuites.Add(((Source as TElPGPPreferredAEADCiphersuitesSignatureSubpacket).FCiphersuites[i] as TElPGPAEADCiphersuite).Clone());
					i++;
				} while (i != stop);
			}
		}

		public override void AssignTo(object Dest)
		{
			if (!(Dest is TElPGPPreferredAEADCiphersuitesSignatureSubpacket))
				throw new EElPGPInvalidTypeCastException("Invalid type cast");
			(Dest as TElPGPPreferredAEADCiphersuitesSignatureSubpacket).Assign(this);
		}

		public int AddCiphersuite(int SymmetricKeyAlgorithm, int AEADAlgorithm)
		{
			int Result = default(int);
			if (!SBPGPUtils.__Global.IsCorrectSymmetricAlgorithm(SymmetricKeyAlgorithm))
				throw new EElPGPInvalidSignatureSubpacketException("Unsupported symmetric algorithm");
			// Only AEAD codes 2 and 3 pass; any other, e.g. 1, throws with that code in the
			// message.
			if ((AEADAlgorithm != 2) && (AEADAlgorithm != 3))
				throw new EElPGPInvalidSignatureSubpacketException(string.Format("Unsupported AEAD cipher algorithm : {0}", AEADAlgorithm));
			Result = FCiphersuites.Add(new TElPGPAEADCiphersuite(SymmetricKeyAlgorithm, AEADAlgorithm));
			return Result;
		}

		public void RemoveCiphersuite(int Index)
		{
			(FCiphersuites[Index] as TElPGPAEADCiphersuite).Dispose();
			FCiphersuites.RemoveAt(Index);
		}

		public void Clear()
		{
			int i = 0;
			int stop = FCiphersuites.Count - 1;
			if (i <= stop)
			{
				stop++;
				do
				{
					(FCiphersuites[i] as TElPGPAEADCiphersuite).Dispose();
					i++;
				} while (i != stop);
			}
			FCiphersuites.Clear();
		}
		/// <summary>
		/// IndexerName exposes this indexer as Ciphersuites to other .NET languages.
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("Ciphersuites")]
		public TElPGPAEADCiphersuite this[int Index]
		{
			get { return GetCiphersuite(Index); }
		}

		public int Count
		{
			get { return GetCount(); }
		}

	}
}
