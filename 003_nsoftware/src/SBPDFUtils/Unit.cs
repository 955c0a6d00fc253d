/*
 * Declares SBPDFUtils.Unit, a class with no members of its own that derives from
 * SBPDFUtils.__Global.
 */
using System.Resources;
using SBConstants;
using SBBaseClasses;
using SBUtils;

using SBPDFCore;




using SBTypes;
using SBX509;
using SBCustomCrypto;
using SBSSLCommon;





using SBX509Ext;

using SBASN1;
using SBASN1Tree;


using SBPKCS12;


using SBSharedResource;



using SBMessages;
using SBMIME;
















using SBPGPKeys;









































using SBCRLStorage;
using SBCustomCertStorage;






















using SBOCSPCommon;

using SBRandom;



using SBSSLConstants;
using SBTSPCommon;


using __Types = SBTypes.__Global;
using __Strs = SBStrUtils.__Global;
using __Utils = SBUtils.__Global;

using __Base = SBBaseClasses.__Global;

namespace SBPDFUtils {
        /// <summary>
        /// Any member reached through Unit comes from __Global by inheritance.
        /// </summary>
        public class Unit : SBPDFUtils.__Global {
        }
}  // namespace SBPDFUtils
