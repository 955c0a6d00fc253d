using SBXMLCore;
using SBXMLDefs;
using SBXMLSec;
using SBX509;
using SBConstants;
using SBXMLSAMLCore;
using SBDumper;
using SBUtils;

namespace SBXMLSAMLProtocol
{
    /* TElSAMLLogoutResponseElement class */
    /// <remarks>
    /// This class represents the LogoutResponse element of the SAML Response.
    /// </remarks>
    public class TElSAMLLogoutResponseElement : TElSAMLStatusResponseType
    {
        /// <summary>
        /// Only the element name differs. Status handling comes from the base type.
        /// </summary>
        public TElSAMLLogoutResponseElement()
            : base()
            {
                FElementName = "LogoutResponse";
            }
        /// <summary>
        /// Holds nothing of its own to release.
        /// </summary>
        public override void Destroy()
        {
            base.Destroy();
        }
    }

} // namespace SBXMLSAMLProtocol
