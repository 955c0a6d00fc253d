/*
 * Specializes kof so that its factory method builds koD objects and its entity can be read as a
 * koD.
 */
using System.Security.Cryptography.X509Certificates;
using SBUtils;

namespace sbx220a {
	internal sealed class SpecializedCryptoContext : kof {
		protected internal override kLq kP() { return new koD(i, X); }

		/// <summary>
		/// Yields null, rather than throwing, when E is not a koD.
		/// </summary>
		protected internal koD CastEntity() { return E as koD; }

		public koD GetEntity() {
			return CastEntity();
		}

		public SpecializedCryptoContext(SBCryptoProv.TElCustomCryptoProvider provider, kLx parameters) : base(provider, parameters) {}
	}
}
