/*
 * Holds two algorithm identifiers, a private key and an attribute string, and serializes them by
 * rewriting the parsed attributes with both identifiers, then wrapping the original string and the
 * rewritten bytes in a Uqb.
 */
using System;

namespace ipw240T
{
	internal sealed class UvI : UIE, Uaq, Uag, UIK
	{
		private UIj algorithms;
		private UID privateKey;
		private string attributes;

		public UvI(IjY keyAlgorithmidentifier, IjY privatekeyalgorithmidentifier, UID priv, string attributes)
		{
			this.algorithms = new UIj(keyAlgorithmidentifier, privatekeyalgorithmidentifier);
			this.privateKey = priv;
			this.attributes = attributes;
		}

		public UIj cj()
		{
			return algorithms;
		}

		public byte[] Pf()
		{
			ILt attrs = new ILt();
			attrs.E(this.attributes);

			// Q takes the first identifier (x) and O the second (F), each combined with q() of the
			// freshly parsed attributes.
			attrs.Q = ILt.F(algorithms.x().m(), attrs.q());
			attrs.O = ILt.F(algorithms.F().m(), attrs.q());
			byte[] updatedAttrs = attrs.y(false);

			Uqb metaBlob = new Uqb();
			metaBlob.N = attributes;
			metaBlob.w = updatedAttrs;

			byte[] retBytes = metaBlob.V();
			return retBytes;
		}

		public UID cY()
		{
			return privateKey;
		}

		public override bool Equals(object o)
		{
			if (!(o is UvI))
				return false;
			UvI to = (UvI)o;

			// Equality ignores the private key and compares only both identifiers and the
			// attribute string.
			return this.algorithms.x().Equals(to.algorithms.x())
				&& this.algorithms.F().Equals(to.algorithms.F())
				&& this.attributes.Equals(to.attributes);
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}
	}
}
