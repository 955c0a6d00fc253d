/*
 * Holds one pairing of a symmetric key algorithm code with an AEAD algorithm code as two plain
 * integers, with no checks in the constructor or the setters. Clone builds a new instance from
 * both fields and then calls Assign, which copies the same two fields again.
 */
using System.Runtime.CompilerServices;

namespace SBPGPEntities
{
	using SBPGPUtils;
	using SBTypes;
	using SBConstants;
	using SBPGPExceptions;
	using SBBaseClasses;

	public class TElPGPAEADCiphersuite : TSBDisposableBase
	{
		protected internal int FSymmetricKeyAlgorithm;
		protected internal int FAEADAlgorithm;
		public TElPGPAEADCiphersuite(int SymmetricKeyAlgorithm, int AEADAlgorithm) : base()
		{
			FSymmetricKeyAlgorithm = SymmetricKeyAlgorithm;
			FAEADAlgorithm = AEADAlgorithm;
		}

		public TElPGPAEADCiphersuite Clone()
		{
			TElPGPAEADCiphersuite Result = new TElPGPAEADCiphersuite(FSymmetricKeyAlgorithm, FAEADAlgorithm);
			Result.Assign(this);
			return Result;
		}

		/// <summary>
		/// Copies both codes from Source; a null Source throws on the first field access.
		/// </summary>
		public void Assign(TElPGPAEADCiphersuite Source)
		{
			FSymmetricKeyAlgorithm = Source.FSymmetricKeyAlgorithm;
			FAEADAlgorithm = Source.FAEADAlgorithm;
		}
		public int SymmetricKeyAlgorithm
		{
			get { return FSymmetricKeyAlgorithm; }
			set { FSymmetricKeyAlgorithm = value; }
		}

		public int AEADAlgorithm
		{
			get { return FAEADAlgorithm; }
			set { FAEADAlgorithm = value; }
		}

	}
}
