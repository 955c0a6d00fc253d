using SBWebDAVVersionsStringUtils;
using SBWebDAVCommon;
using SBWebDAVUtils;
using SBWebDAVRequest;
using SBWebDAVResponse;
using SBUtils;
using SBSimpleServer;
using SBSimpleCGIExecutor;
using SBSimpleWebDAVServerConstants;
using SBHTTPSServer;
using SBStringList;
using SBASN1;
using SBWebDAVLocker;
using SBHTTPServer;
using SBHTTPCommon;
using SBSimpleHTTP;
using SBWebDAVVolume;
using SBWebDAVHTTPVolume;
using SBSymmetricCrypto;
using SBConstants;
using SBXMLParser;
using SBXMLDefs;
using SBXMLWriter;
using SBSearch;
using SBUtilityTypes;
using SBUtils57;
using SBArrayBuilder;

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
