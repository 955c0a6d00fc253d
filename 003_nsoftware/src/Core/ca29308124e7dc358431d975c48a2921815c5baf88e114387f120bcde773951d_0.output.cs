using SBXMLSAMLCore;
using SBStringList;
using SBSAMLIdentityProvider;
using SBSAMLServiceProvider;

namespace Core {
	/// <summary>
	/// Converts between the toolkit's SAML enums and the plain integer and short codes callers use,
	/// raising coded errors on values outside each mapping.
	/// </summary>
	public class SamlBindingConverters {
		// The other converters moved unchanged to Core/SamlBindingConverters.cs, built for the SAML reader/writer engines.

		// SPSessionStageEnumToStr and SPSessionStageStrToEnum moved unchanged to Core/SamlBindingConverters.Service.cs.

		// IdPSessionStageEnumToStr, IdPSessionStageStrToEnum, ConvertSignaturePolicy and ConvertSignaturePolicyBack moved unchanged to Core/SamlBindingConverters.IdP.cs.
	}
}
