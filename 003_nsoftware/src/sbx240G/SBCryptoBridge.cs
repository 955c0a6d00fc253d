/*
 * Three near-identical sealed subclasses of hTr, each bound to one key type: Is builds a new
 * instance of that type from W and S, and GetKey casts the inherited p to it.
 */
namespace sbx240G
{
	internal sealed class SKeyContainer : hTr
	{
		[System.Runtime.CompilerServices.SpecialName]
		public hTS GetKey()
		{
			return AsTypedKey();
		}

		protected internal override hKY Is()
		{
			return new hTS(W, this.S);
		}

		protected internal hTS AsTypedKey()
		{
			// The as cast yields null instead of throwing when p is null or holds another type, so
			// GetKey callers must handle null.
			return this.p as hTS;
		}

		public SKeyContainer(SBCryptoProv.TElCustomCryptoProvider provider, hKz parameters) : base(provider, parameters)
		{
		}
	}

	internal sealed class AKeyContainer : hTr
	{
		[System.Runtime.CompilerServices.SpecialName]
		public hTA GetKey()
		{
			return AsTypedKey();
		}

		protected internal override hKY Is()
		{
			return new hTA(W, this.S);
		}

		protected internal hTA AsTypedKey()
		{
			// The cast behaves the same way as in SKeyContainer, here targeting hTA.
			return this.p as hTA;
		}

		public AKeyContainer(SBCryptoProv.TElCustomCryptoProvider provider, hKz parameters) : base(provider, parameters)
		{
		}
	}

	internal sealed class QKeyContainer : hTr
	{
		[System.Runtime.CompilerServices.SpecialName]
		public hTq GetKey()
		{
			return AsTypedKey();
		}

		protected internal override hKY Is()
		{
			return new hTq(W, this.S);
		}

		protected internal hTq AsTypedKey()
		{
			return this.p as hTq;
		}

		/// <summary>
		/// Both arguments go straight to the hTr constructor, and nothing is stored here.
		/// </summary>
		public QKeyContainer(SBCryptoProv.TElCustomCryptoProvider provider, hKz parameters) : base(provider, parameters)
		{
		}
	}
}
