namespace ipw240T
{
	/// <summary>
	/// This class represents the actual KeyData of the key describing the algorithm the key will belong to and the key material
	/// </summary>
	internal sealed class UvX : Uaq, Uag
	{
		private byte[] keyBytes;
		private Ubt algorithm;

		public UvX(byte[] k, Ubt ai)
		{
			this.algorithm = ai;
			this.keyBytes = k;
		}

		public int o()
		{
			// Size is in bits: a 16-byte key reports 128, and a null key reports 0.
			return this.keyBytes == null ? 0 : this.keyBytes.Length * 8;
		}

		public byte[] Pf()
		{
			// The container pairs the encoded algorithm identifier with the raw key bytes.
			Uqv kcontainer = new Uqv();
			kcontainer.d = UbZ.V(algorithm.F());
			kcontainer.w = this.keyBytes;

			return kcontainer.V();
		}

		public Ubt l()
		{
			return this.algorithm;
		}

		public byte[] p()
		{
			return this.keyBytes;
		}

		/// <summary>
		/// Only the key bytes are compared; the algorithm is ignored.
		/// </summary>
		public override bool Equals(object o)
		{
			if (!(o is UvX))
				return false;
			UvX to = (UvX)o;
			return XXX.E(this.p(), to.p());
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}
	}
}
