/*
 * Holds the details of one Office document signature and of each part it signs, as flat fields
 * that getters and read-only properties expose. Load and the three part loaders each start with
 * Reset and then copy only the fields their source type supplies, so any field the source lacks
 * keeps its Reset default. The validity codes, validation details, flags, qualified status and
 * part index keep their Reset values after loading, and only direct field writes or tG change
 * them. oG gives a blank instance and tG copies every field from another one; the two list classes
 * create and cast these items.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using SBConstants;
using SBStrUtils;
using SBUtils;

using SBXMLSec;
using SBALDAP;
using SBCryptoProv;
using SBPEM;
using SBCryptoKeyStorages;
using SBPKIStorages;
using SBPKCS12;
using SBASN1;
using SBASN1Tree;
using SBASN1Templates;
using SBConstants;
using SBHash;
using SBX509;
using SBCRL;
using SBCMSStructs;
using SBCMSUtils;
using SBPublicKeyCrypto;
using SBHTTPUtils;
using SBOCSP;
using SBLDAPUtils;
using SBTSPClient;
using SBCryptoObjProvider;
using SBSMIMEProvider;
using SBKeychainStorage;
using SBCAPICrypto;
using SBWinCrypt;
using SBCNGCrypto;
using SBCNGNative;
using SBXMLUtils;
using SBXMLDefs;
using SBXMLCore;
using SBXMLEnc;
using SBXMLSig;
using SBLDIF;
using SBStrUtils;
using SBOfficeUtils;
using SBOffice;
using SBOfficeSecurity;
using SBOfficeCrypt;
using SBXPath;
namespace sbx200N
{
  #region OfficeSignature
  /// <summary>
  /// One signature's details, filled by Load from a signature handler and read back through the
  /// getters and the DX-tagged properties.
  /// </summary>
  [ff("OfficeSignature", 4353, "")]
  public class OfficeSignature : Dy
  {
    /// <summary>
    /// Load sets this from the handler type. Both binary handler kinds give 1, binary XML gives 2,
    /// Open XML and invalid Open XML give 3, XPS gives 4 and OpenOffice gives 5. It stays 0 when no
    /// branch matches.
    /// </summary>
    public int signatureType;
    public System.DateTime signatureTime;
    public short digestMethod;
    public bool documentSigned;
    public bool signatureOriginSigned;
    public bool corePropertiesSigned;
    public bool signatureInfoIncluded;
    public string signatureText = "";
    public string signatureComments = "";
    public System.DateTime expireTime;
    public System.DateTime signTime;
    public string validationDetails = "";
    /// <summary>
    /// Reset sets 1. Load changes it only for the two invalid-handler kinds, which set 4.
    /// </summary>
    public int signatureValidity;
    /// <summary>
    /// Reset sets 3, and no loader here changes it.
    /// </summary>
    public int chainValidity;
    public int validationFlags = 0;
    public string errorMessage = "";
    public int qualifiedStatus = 0;
    #region Public Methods
    /// <summary>
    /// Fills the fields from a handler by testing its runtime type. Reset runs first, so values
    /// left over from an earlier Load never survive into the new result.
    /// </summary>
    public void Load(SBOffice.TElOfficeCustomSignatureHandler a)
    {
      OfficeSignature d = this;
      d.Reset();
      // The first matching test wins, so the order of these type checks decides the branch. A
      // handler that passes the Open XML base test never reaches the binary or OpenOffice tests
      // below.
      if ((a) is (SBOffice.TElOfficeOpenXMLInvalidSignatureHandler))
      {
        this.signatureType = 3;
        signatureValidity = 4;
        errorMessage = ((SBOffice.TElOfficeOpenXMLInvalidSignatureHandler)(a)).ErrorMessage;
      }
      else
        if ((a) is (SBOffice.TElOfficeBinaryInvalidSignatureHandler))
        {
          this.signatureType = 1;
          signatureValidity = 4;
          errorMessage = ((SBOffice.TElOfficeBinaryInvalidSignatureHandler)(a)).ErrorMessage;
        }
        else
          if ((a) is (SBOfficeSecurity.TElOfficeOpenXMLBaseSignatureHandler))
          {
            // The time is read before the subtype test, so Open XML and XPS handlers both get it.
            // A base handler of neither subtype ends with only this time set and signatureType
            // still 0.
            signatureTime = ((SBOfficeSecurity.TElOfficeOpenXMLBaseSignatureHandler)(a)).SignatureTime.ValueUTC;
            if ((a) is (SBOfficeSecurity.TElOfficeOpenXMLSignatureHandler))
            {
              this.signatureType = 3;
              digestMethod = ((SBOfficeSecurity.TElOfficeOpenXMLSignatureHandler)(a)).DigestMethod;
              signatureInfoIncluded = ((SBOfficeSecurity.TElOfficeOpenXMLSignatureHandler)(a)).SignatureInfoV1.Included;
              signatureText = ((SBOfficeSecurity.TElOfficeOpenXMLSignatureHandler)(a)).SignatureInfoV1.SignatureText;
              signatureComments = ((SBOfficeSecurity.TElOfficeOpenXMLSignatureHandler)(a)).SignatureInfoV1.SignatureComments;
              this.documentSigned = ((SBOfficeSecurity.TElOfficeOpenXMLSignatureHandler)(a)).IsDocumentSigned();
              corePropertiesSigned = ((SBOfficeSecurity.TElOfficeOpenXMLSignatureHandler)(a)).IsCorePropertiesSigned();
            }
            else
              if ((a) is (SBOfficeSecurity.TElOfficeOpenXPSSignatureHandler))
              {
                this.signatureType = 4;
                digestMethod = ((SBOfficeSecurity.TElOfficeOpenXPSSignatureHandler)(a)).DigestMethod;
                corePropertiesSigned = ((SBOfficeSecurity.TElOfficeOpenXPSSignatureHandler)(a)).IsCorePropertiesSigned();
                this.documentSigned = ((SBOfficeSecurity.TElOfficeOpenXPSSignatureHandler)(a)).IsDocumentSigned();
                signatureOriginSigned = ((SBOfficeSecurity.TElOfficeOpenXPSSignatureHandler)(a)).IsSignatureOriginSigned();
              }
          }
          else
            if ((a) is (SBOfficeSecurity.TElOfficeBinaryCryptoAPISignatureHandler))
            {
              // CryptoAPI binary signatures fill signTime and expireTime instead of signatureTime,
              // which keeps its empty Reset value. Digest and text fields also stay at their
              // defaults.
              this.signatureType = 1;
              signTime = ((SBOfficeSecurity.TElOfficeBinaryCryptoAPISignatureHandler)(a)).SignTime;
              expireTime = ((SBOfficeSecurity.TElOfficeBinaryCryptoAPISignatureHandler)(a)).ExpireTime;
            }
            else
              if ((a) is (SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler))
              {
                this.signatureType = 2;
                signatureTime = ((SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler)(a)).SignatureTime.ValueUTC;
                digestMethod = ((SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler)(a)).DigestMethod;
                signatureInfoIncluded = ((SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler)(a)).SignatureInfoV1.Included;
                signatureText = ((SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler)(a)).SignatureInfoV1.SignatureText;
                signatureComments = ((SBOfficeSecurity.TElOfficeBinaryXMLSignatureHandler)(a)).SignatureInfoV1.SignatureComments;
              }
              else
                if ((a) is (SBOfficeSecurity.TElOpenOfficeSignatureHandler))
                {
                  this.signatureType = 5;
                  signatureTime = ((SBOfficeSecurity.TElOpenOfficeSignatureHandler)(a)).SignatureTime.ValueUTC;
                  digestMethod = ((SBOfficeSecurity.TElOpenOfficeSignatureHandler)(a)).DigestMethod;
                  this.documentSigned = ((SBOfficeSecurity.TElOpenOfficeSignatureHandler)(a)).IsDocumentSigned();
                }
    }

    /// <summary>
    /// Puts every field back to its default. Load and the constructor both call this, and it also
    /// sets a signature that matches no handler type.
    /// </summary>
    public void Reset()
    {
      this.signatureType = 0;
      signatureTime = SBUtils.__Global.EmptyDateTime();
      // Default digest code. Signatures whose handler supplies none, such as the invalid and
      // CryptoAPI kinds, still report GetHashAlgorithm from this value.
      digestMethod = 3;
      this.documentSigned = false;
      signatureOriginSigned = false;
      corePropertiesSigned = false;
      signatureInfoIncluded = false;
      signatureText = "";
      signatureComments = "";
      expireTime = SBUtils.__Global.EmptyDateTime();
      signTime = SBUtils.__Global.EmptyDateTime();
      validationDetails = "";
      signatureValidity = 1;
      chainValidity = 3;
      this.validationFlags = 0;
      errorMessage = "";
      qualifiedStatus = 0;
    }

    /// <summary>
    /// Returns a new blank instance, which the constructor has already reset.
    /// </summary>
    public override Dy oG()
    {
      OfficeSignature d = this;
      return new OfficeSignature();
    }
    
    /// <summary>
    /// Copies all seventeen fields from another OfficeSignature. The type check runs before the
    /// casts that follow it. Strings and DateTimes are assigned directly, so after the call the two
    /// objects hold the same values.
    /// </summary>
    public override void tG(Dy a)
    {
      OfficeSignature d = this;
      if (!((a) is (OfficeSignature)))
        Di.D();
      this.signatureType = ((OfficeSignature)(a)).signatureType;
      d.signatureTime = ((OfficeSignature)(a)).signatureTime;
      d.digestMethod = ((OfficeSignature)(a)).digestMethod;
      this.documentSigned = ((OfficeSignature)(a)).documentSigned;
      d.signatureOriginSigned = ((OfficeSignature)(a)).signatureOriginSigned;
      d.corePropertiesSigned = ((OfficeSignature)(a)).corePropertiesSigned;
      d.signatureInfoIncluded = ((OfficeSignature)(a)).signatureInfoIncluded;
      d.signatureText = ((OfficeSignature)(a)).signatureText;
      d.signatureComments = ((OfficeSignature)(a)).signatureComments;
      d.expireTime = ((OfficeSignature)(a)).expireTime;
      d.signTime = ((OfficeSignature)(a)).signTime;
      d.validationDetails = ((OfficeSignature)(a)).validationDetails;
      d.signatureValidity = ((OfficeSignature)(a)).signatureValidity;
      d.chainValidity = ((OfficeSignature)(a)).chainValidity;
      this.validationFlags = ((OfficeSignature)(a)).validationFlags;
      d.errorMessage = ((OfficeSignature)(a)).errorMessage;
      d.qualifiedStatus = ((OfficeSignature)(a)).qualifiedStatus;
    }

    public int GetSignatureType()
    {
      OfficeSignature d = this;
      return this.signatureType;
    }

    public string GetSignatureTime()
    {
      OfficeSignature d = this;
      // The stored DateTime goes through Di.g. After Reset or a CryptoAPI load, that is the
      // EmptyDateTime value.
      return Di.g(signatureTime);
    }

    public string GetHashAlgorithm()
    {
      OfficeSignature d = this;
      string result = default(string);
      // The short digest code is first mapped by the SBXMLSec DigestMethodToHashAlgorithm
      // function, and that result is then passed through ZX.xj.
      result = ZX.xj(SBXMLSec.__Global.DigestMethodToHashAlgorithm(digestMethod));
      return result;
    }

    public bool GetDocumentSigned()
    {
      OfficeSignature d = this;
      return this.documentSigned;
    }

    public bool GetSignatureOriginSigned()
    {
      OfficeSignature d = this;
      return signatureOriginSigned;
    }

    public bool GetCorePropertiesSigned()
    {
      OfficeSignature d = this;
      return corePropertiesSigned;
    }

    public bool GetSignatureInfoIncluded()
    {
      OfficeSignature d = this;
      return signatureInfoIncluded;
    }

    public string GetSignatureText()
    {
      OfficeSignature d = this;
      return signatureText;
    }

    public string GetSignatureComments()
    {
      OfficeSignature d = this;
      return signatureComments;
    }

    /// <summary>
    /// Only a CryptoAPI binary signature fills signTime and expireTime. For every other handler
    /// kind these getters format the empty Reset value.
    /// </summary>
    public string GetSignTime()
    {
      OfficeSignature d = this;
      return Di.g(signTime);
    }

    public string GetExpireTime()
    {
      OfficeSignature d = this;
      return Di.g(expireTime);
    }

    public string GetValidationDetails()
    {
      OfficeSignature d = this;
      return validationDetails;
    }

    public int GetSignatureValidity()
    {
      OfficeSignature d = this;
      return signatureValidity;
    }

    public int GetChainValidity()
    {
      OfficeSignature d = this;
      return chainValidity;
    }

    public int GetValidationFlags()
    {
      OfficeSignature d = this;
      return this.validationFlags;
    }

    public string GetErrorMessage()
    {
      OfficeSignature d = this;
      return errorMessage;
    }

    public int GetQualifiedStatus()
    {
      OfficeSignature d = this;
      return qualifiedStatus;
    }

    #endregion
    public OfficeSignature()
    {
      OfficeSignature a = this;
      a.Reset();
    }

    public override void oh()
    {
      OfficeSignature d = this;
      base.oh();
    }

    /// <summary>
    /// Read-only. It goes through GetSignatureType, so it gives the same code that Load stored.
    /// </summary>
    [DX("OfficeSignatureType")]
    public int OfficeSignatureType
    {
      get
      {
        OfficeSignature a = this;
        return a.GetSignatureType();
      }

    }

    /// <summary>
    /// Read-only. Nothing shown sets qualifiedStatus apart from Reset and tG, so it reads 0 unless
    /// a caller writes the field.
    /// </summary>
    [DX("QualifiedStatus")]
    public int QualifiedStatus
    {
      get
      {
        OfficeSignature a = this;
        return a.GetQualifiedStatus();
      }

    }

    [DX("SignatureValidity")]
    public int SignatureValidity
    {
      get
      {
        OfficeSignature a = this;
        return a.GetSignatureValidity();
      }

    }

    [DX("ChainValidity")]
    public int ChainValidity
    {
      get
      {
        OfficeSignature a = this;
        return a.GetChainValidity();
      }

    }
  }

  #endregion

  #region OfficeSignatureList
  /// <summary>
  /// List whose new elements, made by oJ, are OfficeSignature objects. GetItem gives typed access
  /// to them.
  /// </summary>
  [fA("OfficeSignatureList", "OfficeSignature")]
  public class OfficeSignatureList : DQ, System.Collections.IList
  {
    public override DQ oW()
    {
      OfficeSignatureList d = this;
      return new OfficeSignatureList();
    }
    
    public override Dy oJ()
    {
      OfficeSignatureList d = this;
      return new OfficeSignature();
    }
    
    /// <summary>
    /// Casts the element returned by O to OfficeSignature. An element of another type raises
    /// InvalidCastException.
    /// </summary>
    public OfficeSignature GetItem(int a)
    {
      OfficeSignatureList d = this;
      return (OfficeSignature)(d.O(a));
    }

    public OfficeSignatureList()
    {
    }

    public override void oh()
    {
      OfficeSignatureList d = this;
      base.oh();
    }

    /// <summary>
    /// Accepts only another OfficeSignatureList. After the type check, the base tW does the copy.
    /// </summary>
    public override void tW(DQ a)
    {
      if (!((a) is (OfficeSignatureList)))
        Di.D();
      base.tW(a);
    }
  }

  #endregion

  #region OfficeSignedPart
  /// <summary>
  /// One signed part or entry of a signature, with its digest, location and validity code.
  /// </summary>
  [ff("OfficeSignedPart", 4354, "")]
  public class OfficeSignedPart : Dy
  {
    /// <summary>
    /// Reset sets 0 and no loader sets it. IndexValue and GetIndex report whatever a caller has
    /// written.
    /// </summary>
    public int index;
    public short canonicalizationMethod;
    public short digestMethod;
    /// <summary>
    /// Starts null from the initializer, but the constructor's Reset replaces it with EmptyArray
    /// before any use.
    /// </summary>
    public byte[] digestValue = null;
    public string uri = "";
    public string contentType = "";
    public bool isRelationshipPart;
    public int signatureValidity;
    #region Public Methods
    /// <summary>
    /// The only loader that sets canonicalizationMethod and isRelationshipPart. The binary and
    /// OpenOffice loaders leave them at 0 and false.
    /// </summary>
    public void LoadOpenXMLPart(SBOfficeSecurity.TElOfficeOpenXMLSignedPart a)
    {
      OfficeSignedPart d = this;
      d.Reset();
      canonicalizationMethod = a.CanonicalizationMethod;
      this.digestMethod = a.DigestMethod;
      // The handler's digest bytes are passed through CloneArray before they are stored.
      digestValue = SBUtils.__Global.CloneArray(a.DigestValue);
      uri = a.URI;
      contentType = a.ContentType;
      isRelationshipPart = a.IsRelationshipPart;
    }

    /// <summary>
    /// For binary entries, the entry Path is stored in uri, so GetURI returns a path here rather
    /// than a package URI.
    /// </summary>
    public void LoadBinaryEntry(SBOfficeSecurity.TElOfficeBinarySignedEntry a)
    {
      OfficeSignedPart d = this;
      d.Reset();
      this.digestMethod = a.DigestMethod;
      digestValue = SBUtils.__Global.CloneArray(a.DigestValue);
      uri = a.Path;
      contentType = a.ContentType;
    }

    /// <summary>
    /// OpenOffice entries give only a digest and a path. contentType stays empty and the
    /// canonicalization method stays 0.
    /// </summary>
    public void LoadOpenOfficeEntry(SBOfficeSecurity.TElOpenOfficeSignedEntry a)
    {
      OfficeSignedPart d = this;
      d.Reset();
      this.digestMethod = a.DigestMethod;
      digestValue = SBUtils.__Global.CloneArray(a.DigestValue);
      uri = a.Path;
    }

    /// <summary>
    /// Gives defaults for every field: digest code 3, an empty digest array, empty strings and
    /// signatureValidity 1.
    /// </summary>
    public void Reset()
    {
      index = 0;
      canonicalizationMethod = 0;
      this.digestMethod = 3;
      digestValue = SBUtils.__Global.EmptyArray();
      uri = "";
      contentType = "";
      isRelationshipPart = false;
      signatureValidity = 1;
    }

    public override Dy oG()
    {
      OfficeSignedPart d = this;
      return new OfficeSignedPart();
    }
    
    /// <summary>
    /// Copies all eight fields from another OfficeSignedPart after the type check. The digest array
    /// is assigned, not passed through CloneArray as in the loaders.
    /// </summary>
    public override void tG(Dy a)
    {
      OfficeSignedPart d = this;
      if (!((a) is (OfficeSignedPart)))
        Di.D();
      index = ((OfficeSignedPart)(a)).index;
      canonicalizationMethod = ((OfficeSignedPart)(a)).canonicalizationMethod;
      this.digestMethod = ((OfficeSignedPart)(a)).digestMethod;
      digestValue = ((OfficeSignedPart)(a)).digestValue;
      uri = ((OfficeSignedPart)(a)).uri;
      contentType = ((OfficeSignedPart)(a)).contentType;
      isRelationshipPart = ((OfficeSignedPart)(a)).isRelationshipPart;
      signatureValidity = ((OfficeSignedPart)(a)).signatureValidity;
    }

    public int GetIndex()
    {
      OfficeSignedPart d = this;
      return index;
    }

    /// <summary>
    /// Passes stored codes 0 through 7 unchanged and folds any other short value to 0. For example,
    /// a stored 9 or -1 both return 0.
    /// </summary>
    public int GetCanonicalizationMethod()
    {
      OfficeSignedPart d = this;
      switch (canonicalizationMethod)
      {
      case 0:
        return 0;
      case 1:
        return 1;
      case 2:
        return 2;
      case 3:
        return 3;
      case 4:
        return 4;
      case 5:
        return 5;
      case 6:
        return 6;
      case 7:
        return 7;
      default:
        return 0;
      }
    }

    public string GetHashAlgorithm()
    {
      OfficeSignedPart d = this;
      string result = default(string);
      // Uses the same digest-to-hash mapping as OfficeSignature.GetHashAlgorithm, so both report
      // the same text for the same code.
      result = ZX.xj(SBXMLSec.__Global.DigestMethodToHashAlgorithm(this.digestMethod));
      return result;
    }

    public byte[] GetDigestValue()
    {
      OfficeSignedPart d = this;
      return digestValue;
    }

    public string GetURI()
    {
      OfficeSignedPart d = this;
      return uri;
    }

    public string GetContentType()
    {
      OfficeSignedPart d = this;
      return contentType;
    }

    public bool GetIsRelationshipPart()
    {
      OfficeSignedPart d = this;
      return isRelationshipPart;
    }

    public int GetSignatureValidity()
    {
      OfficeSignedPart d = this;
      return signatureValidity;
    }

    #endregion
    public OfficeSignedPart()
    {
      OfficeSignedPart a = this;
      a.Reset();
    }

    public override void oh()
    {
      OfficeSignedPart d = this;
      base.oh();
    }


    /// <summary>
    /// Plain method carrying SpecialName that returns the index through GetIndex.
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName]
    public int IndexValue()
    {
      OfficeSignedPart a = this;
      return a.GetIndex();
    }

    /// <summary>
    /// Read-only. It gives the folded 0–7 code from GetCanonicalizationMethod.
    /// </summary>
    [DX("XMLCanonicalizationMethod")]
    public int XMLCanonicalizationMethod
    {
      get
      {
        OfficeSignedPart a = this;
        return a.GetCanonicalizationMethod();
      }

    }

    [DX("SignatureValidity")]
    public int SignatureValidity
    {
      get
      {
        OfficeSignedPart a = this;
        return a.GetSignatureValidity();
      }

    }
  }

  #endregion

  #region OfficeSignedPartList
  /// <summary>
  /// List whose new elements, made by oJ, are OfficeSignedPart objects.
  /// </summary>
  [fA("OfficeSignedPartList", "OfficeSignedPart")]
  public class OfficeSignedPartList : DQ, System.Collections.IList
  {
    public override DQ oW()
    {
      OfficeSignedPartList d = this;
      return new OfficeSignedPartList();
    }
    
    public override Dy oJ()
    {
      OfficeSignedPartList d = this;
      return new OfficeSignedPart();
    }
    
    /// <summary>
    /// Casts the element from O to OfficeSignedPart. An element of another type raises
    /// InvalidCastException.
    /// </summary>
    public OfficeSignedPart GetItem(int a)
    {
      OfficeSignedPartList d = this;
      return (OfficeSignedPart)(d.O(a));
    }

    public OfficeSignedPartList()
    {
    }

    public override void oh()
    {
      OfficeSignedPartList d = this;
      base.oh();
    }

    /// <summary>
    /// Accepts only another OfficeSignedPartList before delegating to the base tW.
    /// </summary>
    public override void tW(DQ a)
    {
      if (!((a) is (OfficeSignedPartList)))
        Di.D();
      base.tW(a);
    }
  }

  #endregion
}
