/*
 * Declares one callback whose ref TElCustomCertStorage lets a handler supply or replace the
 * signing certificate store.
 */
using System.Security;
using SBASN1;
using SBASN1Tree;
using SBCustomCertStorage;
using SBEncoding;
using SBOCSPCommon;
using SBOCSPServer;
using SBUtils;
using SBX509;

namespace SBOCSPServer
{
    public delegate void TSBOCSPSigningCertificatesNeededEvent(object Sender, ref SBCustomCertStorage.TElCustomCertStorage Certificates);
}
