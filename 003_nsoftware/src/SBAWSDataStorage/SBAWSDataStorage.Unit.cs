/*
 * Declares an empty public Unit class deriving from __Global in the SBAWSDataStorage namespace. It
 * adds no members of its own, so anything it offers comes from __Global. The using directives only
 * bring those units' names into scope.
 */
using SBCustomDataStorage;
using SBDataStorage;
using SBUtils;
using SBStrUtils;
using SBX509;
using SBASN1Tree;
using SBASN1;
using SBConstants;
using SBHTTP2Common;
using SBHTTP2Client;
using SBMime;
using SBMessages;
using SBJSON;
using SBDateUtils;
using SBMD5;
using SBHMAC;
using SBWinCrypt;
using SBSHA;
using SBXMLDefs;
using SBXML;
using SBCustomCertStorage;
using SBXMLUtils;
using SBEncoding;
using SBEncodingCommon;
using SBBaseClasses;
using SBCryptoProv;
using SBSHAHLW;
using SBRandom;
using SBRandomHLW;
using SBPGPKeys;
using SBPGPKeyUtils;
using SBVCard;
using SBURLStreaming;
using SBURIUtils;
using SBSymmetricCrypto;
using SBStringList;
using SBMD5_HLW;
using SBSHA1_HLW;
using SBSimpleFTPS;
using SBMath;
using SBAzureConstants;
using SBSharedResource;
using SBAWSConstants;
using SBEC;
using SBAWSCommon;

namespace SBAWSDataStorage 
{
  public class Unit : __Global
  {
  }
}
