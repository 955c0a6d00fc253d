using SBAlgorithmIdentifier;

using SBConstants;
using SBUtils;
namespace SBAlgorithmIdentifier {
	/// <summary>
	/// This enumeration defines the EdDSAAlgorithmVariant entry of the <see cref="TElEdDSASignatureAlgorithmIdentifier"/> class.
	/// </summary>
	public enum TSBEdDSAAlgorithmVariant {
		/// <summary> EdDSA algorithm variant is Ed25519 </summary>
		edvEd25519 = 0,
		/// <summary> EdDSA algorithm variant is Ed448 </summary>
		edvEd448 = 1,
		/// <summary> EdDSA algorithm variant is Ed25519ph </summary>
		edvEd25519ph = 2,
		/// <summary> EdDSA algorithm variant is Ed448ph </summary>
		edvEd448ph = 3
		
	}
}
