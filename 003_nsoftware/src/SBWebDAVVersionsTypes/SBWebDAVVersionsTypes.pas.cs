using SBWebDAVCommon;
using SBUtils;
using SBHTTPSServer;
using SBStringList;
using SBASN1;
using SBSymmetricCrypto;
using SBConstants;
using SBXMLDefs;

namespace SBWebDAVVersionsTypes
{
#if XCOMP
	public
#endif
	enum TSBWebDAVAutoVersioning
    {
		wvaVersioned,
		wvaCheckedOut,
		wvaCheckedIn
    }
} //namespace SBWebDAVVersionsTypes
