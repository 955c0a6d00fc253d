/*
 * Declares the SBSASL namespace's Unit class. The class has an empty body, so it only carries what
 * it inherits from the namespace's __Global class.
 */
using SBConstants;
using SBUtils;
using SBCustomCertStorage;
using SBX509;
using SBRandom;
using SBDH;
using SBECCommon;
using SBRSA;
using SBHash;
using SBPGPMessages;
using SBPGPKeys;
using SBPGP;
using SBMD5;
using SBSHA1;
using SBSHA256;
using SBHMAC;
using SBDigestCalculationAPI;
using SBASN1;
using SBASN1Tree;
using SBDHKeyMaterial;
using SBPKCS12;
using SBPEM;
using SBCRLCommon;
using SBCertValidation;
using SBX509Extensions;
using SBOCSPCommon;
using SBSSLCommon;
using SBGOSS;
using SBUR;
using SBGOST;
using SBGOSTCommon;
using SBGOSTHash;

// Unit SBSASL

namespace SBSASL
{
    /// <summary>
    /// No members are declared here; anything reachable through Unit comes from __Global.
    /// </summary>
    public class Unit : __Global
    {

    }

}
