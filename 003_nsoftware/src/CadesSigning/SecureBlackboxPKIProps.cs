/*
 * Holds the results of signature and timestamp checks as settings items that can be copied, reset
 * and listed. SignatureInfo is filled from a TTalveLixSignature by AssignSignature or from another
 * item by CopyFrom. It exposes its fields through getters and returns its times as text.
 * SignatureInfoList is a KeyListBase whose factory overrides make the base list create this list
 * type and SignatureInfo items. TimestampInfo is filled from a TSP client result by AssignTSPInfo
 * or through setters, maps native timestamp types to integer codes, and can search a certificate
 * storage for its signer. Both item classes take fixed defaults in their constructors, and Reset
 * restores those defaults.
 */
using System;
using System.Security;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace CadesSigning
{
  /// <summary>
  /// Snapshot of one checked signature. It owns an FSigner object, which the constructor creates.
  /// FSigner must exist before Reset, CopyFrom or AssignSignature runs, because each of them calls
  /// into it.
  /// </summary>
  public class SignatureInfo : SettingsItem
  {
      #region Properties
      
  
      /// <summary>
      /// Reset sets this to 0 and CopyFrom carries it over. AssignSignature leaves it unchanged.
      /// </summary>
      protected internal int resultCode;
  
      /// <summary>
      /// Reset sets this to 3. AssignSignature does not touch it, so it keeps its value when a new
      /// signature is assigned.
      /// </summary>
      protected internal int maxChainLength;
  
      /// <summary>
      /// Kept as a DateTime and turned into text only when read through GetSigningTime.
      /// </summary>
      protected internal System.DateTime signingTime;
      // SigningTime Source
  
      protected internal string description;
      // Description Source
  
      protected internal int errorCode;
      // ErrorCode Source
  
      protected internal string errorMessage;
      // ErrorMessage Source
  
      protected internal string fileDigestAlgorithm;
      // FileDigestAlgorithm Source
  
      protected internal string signatureDigestAlgorithm;
      // SignatureDigestAlgorithm Source
  
      protected internal byte[] signatureValue;
      // SignatureValue Source
  
      protected internal int validity;
      // Validity Source
  
      protected internal SBPKCS7Utils.TElPKCS7Issuer FSigner;
      // Signer Source
  
      protected internal int statementType;
      // StatementType Source
  
      protected internal string url;
      // URL Source
  
      protected internal System.DateTime timestampTime;
      // Timestamp Source
  
      protected internal string comment;
  
      
      
      
      /// <summary>
      /// Copies one signature's results into this item. resultCode, maxChainLength, timestampTime
      /// and comment are not assigned here and keep their current values. Validity goes through
      /// ValidityToValidationResult rather than being stored as the native value.
      /// </summary>
      protected internal void AssignSignature(SBAuthenticode.TTalveLixSignature Source)
      {
          // The signing time and the signature value both go through clone helpers rather than
          // being assigned straight from the source.
          signingTime = SBDateUtils.__Global.DateTimeClone(Source.SigningTime);
          description = Source.Description;
          errorCode = Source.ErrorCode;
          errorMessage = Source.ErrorMessage;
          // The file digest passes through GetDigestAlgorithm before it is mapped to a name. The
          // signature digest on the next line is mapped directly.
          fileDigestAlgorithm = AlgorithmMapper.GetAlgorithmName(SBAuthenticode.__Global.GetDigestAlgorithm(Source.FileDigestAlgorithm));
          signatureDigestAlgorithm = AlgorithmMapper.GetAlgorithmName(Source.SignatureDigestAlgorithm);
          signatureValue = SBBufferUtils.__Global.CloneArray(Source.SignatureValue);
          validity = SecureBlackboxConstants.ValidityToValidationResult(Source.Validity);
          // The native statement type is stored as its plain integer value.
          statementType = (int) Source.StatementType;
          url = Source.URL;
          // Signer details are assigned into the existing FSigner object rather than replacing it,
          // so FSigner must still be allocated at this point.
          this.FSigner.Assign(Source.Signer);
      }
      
      
      
      #endregion
  
      /// <summary>
      /// Restores defaults: codes and statementType 0, empty strings, bytes and times from
      /// ErrorUtils, maxChainLength 3 and validity 1. FSigner is cleared in place rather than
      /// recreated. The constructor calls this once FSigner exists.
      /// </summary>
      protected internal void Reset( )
      {
          resultCode = 0;
          maxChainLength = 3;
          comment = "";
          signingTime = ErrorUtils.EmptyDateTime();
          description = ErrorUtils.EmptyString();
          errorCode = 0;
          errorMessage = ErrorUtils.EmptyString();
          fileDigestAlgorithm = ErrorUtils.EmptyString();
          signatureDigestAlgorithm = ErrorUtils.EmptyString();
          signatureValue = ErrorUtils.EmptyBytes();
          validity = 1;
          statementType = 0;
          url = ErrorUtils.EmptyString();
          timestampTime = ErrorUtils.EmptyDateTime();
          comment = ErrorUtils.EmptyString();
          this.FSigner.Reset();
      }
  
  
      
      /// <summary>
      /// Copies another SignatureInfo into this one. A null source resets this item instead of
      /// copying. A source of any other SettingsItem type goes to ErrorUtils.RaiseException before
      /// any field is touched. Otherwise the base class copies its own state first, then each field
      /// follows. Times and signature bytes go through clone helpers, and FSigner is assigned into
      /// the existing signer object.
      /// </summary>
      public override void CopyFrom( SettingsItem a)
      {
          SignatureInfo _ = this;
          if (a == null)
          {
              _.Reset( );
              return;
          }
          if (! (a is SignatureInfo) )
          {              
              ErrorUtils.RaiseException( );
          }
          base.CopyFrom( a);
  
          resultCode = ((SignatureInfo) a).resultCode;
          maxChainLength = ((SignatureInfo) a).maxChainLength;
          signingTime = SBDateUtils.__Global.DateTimeClone(((SignatureInfo) a).signingTime);
          description = ((SignatureInfo) a).description;
          errorCode = ((SignatureInfo) a).errorCode;
          errorMessage = ((SignatureInfo) a).errorMessage;
          fileDigestAlgorithm = ((SignatureInfo) a).fileDigestAlgorithm;
          signatureDigestAlgorithm = ((SignatureInfo) a).signatureDigestAlgorithm;
          signatureValue = ErrorUtils.CloneBytes(((SignatureInfo) a).signatureValue);
          validity = ((SignatureInfo) a).validity;
          statementType = ((SignatureInfo) a).statementType;
          url = ((SignatureInfo) a).url;
          timestampTime = SBDateUtils.__Global.DateTimeClone(((SignatureInfo) a).timestampTime);
          comment = ((SignatureInfo) a).comment;
  
          this.FSigner.Assign(((SignatureInfo) a).FSigner);
      }
  
      /// <summary>
      /// Factory override: code holding only a SettingsItem can get a fresh SignatureInfo with the
      /// Reset defaults.
      /// </summary>
      public override SettingsItem CreateEmpty( )
      {
          SettingsItem result;
          result = new SignatureInfo( );
          return result;
      }
      
      
      /// <summary>
      /// FSigner is created before Reset because Reset calls FSigner.Reset and would fail on a
      /// missing signer.
      /// </summary>
      public SignatureInfo( ) : base( )
      {
          SignatureInfo _ = this;
          this.FSigner = new SBPKCS7Utils.TElPKCS7Issuer( );
          _.Reset( );
      }
      
      /// <summary>
      /// FreeAndNil takes an object by ref, so FSigner is passed through a local and the result is
      /// cast back into the field. The base class releases its resources afterwards. Methods that
      /// use FSigner rely on it still being allocated.
      /// </summary>
      public override void ReleaseResources( )
      {
          object signer = FSigner;
          ErrorUtils.FreeAndNil(ref signer);
          FSigner = (SBPKCS7Utils.TElPKCS7Issuer) signer;
          base.ReleaseResources( );
      }
      
      
      public int GetResultCode( )
      {
          int _ = this.resultCode;
          return _;
      }
      
      public int GetMaxChainLength( )
      {
          int _ = this.maxChainLength;
          return _;
      }
      
      /// <summary>
      /// Returns the signing time as text formatted by ErrorUtils.DateTimeToString, not as a
      /// DateTime.
      /// </summary>
      public string GetSigningTime( )
      {
          string _ = ErrorUtils.DateTimeToString(this.signingTime);
          return _;
      }
      
      public string GetDescription( )
      {
          string _ = this.description;
          return _;
      }
      
      public int GetErrorCode( )
      {
          int _ = this.errorCode;
          return _;
      }
      
      public string GetErrorMessage( )
      {
          string _ = this.errorMessage;
          return _;
      }
      
      public string GetFileDigestAlgorithm( )
      {
          string _ = this.fileDigestAlgorithm;
          return _;
      }
      
      public string GetSignatureDigestAlgorithm( )
      {
          string _ = this.signatureDigestAlgorithm;
          return _;
      }
      
      /// <summary>
      /// Returns the stored array itself, not a copy, so a caller that writes into it changes this
      /// item's value.
      /// </summary>
      public byte[] GetSignatureValue( )
      {
          byte[] _ = this.signatureValue;
          return _;
      }
      
      public int GetValidity( )
      {
          int _ = this.validity;
          return _;
      }
      
      public int GetStatementType( )
      {
          int _ = this.statementType;
          return _;
      }
      
      public string GetUrl( )
      {
          string _ = this.url;
          return _;
      }
      
      /// <summary>
      /// timestampTime is set only by Reset and CopyFrom in this class. This getter returns it as
      /// text.
      /// </summary>
      public string GetTimestampTime( )
      {
          string _ = ErrorUtils.DateTimeToString(this.timestampTime);
          return _;
      }
      
      public string GetComment( )
      {
          string _ = this.comment;
          return _;
      }
  }

  
  /// <summary>
  /// List of SignatureInfo items built on KeyListBase. Its two factory overrides decide which list
  /// and item types the base class produces.
  /// </summary>
  public class SignatureInfoList : KeyListBase, System.Collections.IList
  {
      #region Implementation
      
      public override KeyListBase CreateList( )
      {
          KeyListBase result;
          result = new SignatureInfoList( );
          return result;
      }
      
      /// <summary>
      /// Every item made through this override is a SignatureInfo, which the cast in GetSignature
      /// depends on.
      /// </summary>
      public override SettingsItem CreateItem( )
      {
          SettingsItem result;
          result = new SignatureInfo( );
          return result;
      }
  
      
      #endregion
  
      
      /// <summary>
      /// Fetches the item at the given position through GetItem and casts it to SignatureInfo. A
      /// non-null item of another type would make the cast throw InvalidCastException.
      /// </summary>
      public SignatureInfo GetSignature(  int a)
      {
          SignatureInfo result;
          result = (SignatureInfo) GetItem(a);
          return result;
      }
      /// <summary>
      /// IndexerName makes this indexer appear as SignatureItem instead of Item to other .NET
      /// languages and to reflection. C# callers still write list[i].
      /// </summary>
      [System.Runtime.CompilerServices.IndexerName("SignatureItem")]
      public SignatureInfo this[int a]
      {
          get { return this.GetSignature(a); }
      }
      
      
      
      public SignatureInfoList( ) : base( )
      {
      }
      
      public override void ReleaseResources( )
      {
          base.ReleaseResources( );
      }
      
  }

  
  /// <summary>
  /// Details of one timestamp: its CMS bytes, hash algorithm name, serial number, time, TSA name,
  /// accuracy and signer identifiers. It also holds validity, type, status, flags and policy values
  /// that are set through setters. signerIndex and chainIndex use -1 for no known position.
  /// </summary>
  [ElementInfo("TimestampInfo", 1798, "")]
  public class TimestampInfo : SettingsItem
  {
      #region Properties
      
  
      protected internal byte[] cms;
      // CMS Source
  
      protected internal string hashAlgorithm;
      // HashAlgorithm Source
  
      protected internal byte[] serialNumber;
      // SerialNumber Source
  
      protected internal System.DateTime time;
      // Time Source
  
      protected internal string tsaName;
      // TSAName Source
  
      protected internal long accuracy;
      // Accuracy Source
  
      protected internal int chainValidity;
      // ChainValidity Source
  
      protected internal int flags;
  
      /// <summary>
      /// qualifiedStatus, timestampType, signatureValidity, chainValidity, flags and policy are not
      /// filled by AssignTSPInfo. They change only through setters, CopyFrom, the constructor and
      /// Reset.
      /// </summary>
      protected internal int qualifiedStatus;
      // QualifiedStatus Source
  
      protected internal int timestampType;
      // TimestampTypeEnum Source
  
      protected internal int signatureValidity;
  
      protected internal string policy;
  
      /// <summary>
      /// issuerRdn, signerSerialNumber and subjectKeyIdentifier identify the signer certificate.
      /// AssignTSPInfo and CopyFrom fill them, and FindNativeSignerCertificate and the read-only
      /// properties read them.
      /// </summary>
      protected internal string issuerRdn;
      // SignerIssuerRDN Source
  
      protected internal byte[] signerSerialNumber;
      // SignerSerialNumber Source
  
      protected internal byte[] subjectKeyIdentifier;
      // SignersKeyIdentifier Source
  
      protected internal int signerIndex;
  
      /// <summary>
      /// Defaults to -1 in the constructor and in Reset, as signerIndex does.
      /// </summary>
      protected internal int chainIndex;
  
      
      
      
      /// <summary>
      /// Follows the same null and type rules as SignatureInfo.CopyFrom: a null source resets, and
      /// another type goes to RaiseException. Fields are assigned directly from the source.
      /// signerIndex is set to -1 rather than copied, so the copy starts with no certificate
      /// position.
      /// </summary>
      public override void CopyFrom( SettingsItem a)
      {
          TimestampInfo _ = this;
          if (a == null)
          {
              _.Reset( );
              return;
          }
          if (! (a is TimestampInfo) )
          {
              ErrorUtils.RaiseException( );
          }
          base.CopyFrom( a);
  
          cms = ((TimestampInfo) a).cms;
          hashAlgorithm = ((TimestampInfo) a).hashAlgorithm;
          serialNumber = ((TimestampInfo) a).serialNumber;
          time = ((TimestampInfo) a).time;
          tsaName = ((TimestampInfo) a).tsaName;
          accuracy = ((TimestampInfo) a).accuracy;
          flags = ((TimestampInfo) a).flags;
          chainValidity = ((TimestampInfo) a).chainValidity;
          qualifiedStatus = ((TimestampInfo) a).qualifiedStatus;
          timestampType = ((TimestampInfo) a).timestampType;
          signatureValidity = ((TimestampInfo) a).signatureValidity;
          policy = ((TimestampInfo) a).policy;
          issuerRdn = ((TimestampInfo) a).issuerRdn;
          signerSerialNumber = ((TimestampInfo) a).signerSerialNumber;
          subjectKeyIdentifier = ((TimestampInfo) a).subjectKeyIdentifier;
          signerIndex = -1;
      }
  
      public override SettingsItem CreateEmpty( )
      {
          SettingsItem result;
          result = new TimestampInfo( );
          return result;
      }
      
      public byte[] GetCms( )
      {
          byte[] result;
          result = this.cms;
          return result;
      }
      
      /// <summary>
      /// The setter stores the array through ErrorUtils.CloneBytes, while GetCms returns the stored
      /// field as it is. SetSerialNumber follows the same pattern.
      /// </summary>
      public void SetCms( byte[] a )
      {
          this.cms = ErrorUtils.CloneBytes(a);
      }
      
      public string GetHashAlgorithm( )
      {
          string result;
          result = this.hashAlgorithm;
          return result;
      }
      
      public void SetHashAlgorithm( string a )
      {
          this.hashAlgorithm = a;
      }
      
      public byte[] GetSerialNumber( )
      {
          byte[] result;
          result = this.serialNumber;
          return result;
      }
      
      public void SetSerialNumber( byte[] a )
      {
          this.serialNumber = ErrorUtils.CloneBytes(a);
      }
      
      /// <summary>
      /// The time is exposed as text. The getter formats it through DateTimeToString, and
      /// SetTimeFromText parses it through StringToDateTime. SetTime takes a DateTime directly.
      /// </summary>
      public string GetTimeText( )
      {
          string result;
          result = ErrorUtils.DateTimeToString(this.time);
          return result;
      }
      
      public void SetTimeFromText( string a )
      {
          this.time = ErrorUtils.StringToDateTime(a);
      }
      
      public string GetTsaName( )
      {
          string result;
          result = this.tsaName;
          return result;
      }
      
      public void SetTsaName( string a )
      {
          this.tsaName = a;
      }
      
      public long GetAccuracy( )
      {
          long result;
          result = this.accuracy;
          return result;
      }
      
      public void SetAccuracy( long a )
      {
          this.accuracy = a;
      }
      
      public int GetQualifiedStatus( )
      {
          int result;
          result = this.qualifiedStatus;
          return result;
      }
      
      public void SetQualifiedStatus( int a )
      {
          this.qualifiedStatus = a;
      }
      
      public int GetTimestampType( )
      {
          int result;
          result = this.timestampType;
          return result;
      }
      
      public void SetTimestampType( [ ElementName("TimestampTypeEnum") ] int a )
      {
          this.timestampType = a;
      }
      
      public int GetSignatureValidity( )
      {
          int result;
          result = this.signatureValidity;
          return result;
      }
      
      public void SetSignatureValidity( [ ElementName("SignatureValidity") ] int a )
      {
          this.signatureValidity = a;
      }
      
      public int GetChainValidity( )
      {
          int result;
          result = this.chainValidity;
          return result;
      }
      
      public void SetChainValidity( [ ElementName("ChainValidity") ] int a)
      {
          this.chainValidity = a;
      }
      
      public int GetFlags( )
      {
          int result;
          result = this.flags;
          return result;
      }
      
      public void SetFlags( int a )
      {
          this.flags = a;
      }
      
      public string GetPolicy( )
      {
          string result;
          result = this.policy;
          return result;
      }
      
      public void SetPolicy( string a )
      {
          this.policy = a;
      }
      
      /// <summary>
      /// CertificateIndex reads and writes signerIndex. The value -1 is both the default and what
      /// CopyFrom and AssignTSPInfo store.
      /// </summary>
      public int GetCertificateIndex( )
      {
          int result;
          result = this.signerIndex;
          return result;
      }
      
      public void SetCertificateIndex( int a )
      {
          this.signerIndex = a;
      }
      
      public int GetChainIndex( )
      {
          int result;
          result = this.chainIndex;
          return result;
      }
      
      public void SetChainIndex( int a )
      {
          this.chainIndex = a;
      }
      
      #endregion
  
      
      
      /// <summary>
      /// Sets the same defaults as Reset: empty bytes and strings, accuracy 0, chainValidity 3,
      /// signatureValidity 1, type, status and flags 0, and both indexes -1. A change to one list
      /// of defaults needs the same change in the other.
      /// </summary>
      public TimestampInfo( ) : base( )
      {
          this.cms = ErrorUtils.EmptyBytes();
          this.hashAlgorithm = "";
          this.serialNumber = ErrorUtils.EmptyBytes();
          this.time = ErrorUtils.EmptyDateTime();
          this.tsaName = "";
          this.accuracy = 0L;
          this.chainValidity = 3;
          this.flags = 0;
          this.timestampType = 0;
          this.qualifiedStatus = 0;
          this.signatureValidity = 1;
          this.policy = "";
          this.issuerRdn = "";
          this.signerSerialNumber = ErrorUtils.EmptyBytes();
          this.subjectKeyIdentifier = ErrorUtils.EmptyBytes();
          this.signerIndex = -1;
          this.chainIndex = -1;
      }
      
      public override void ReleaseResources( )
      {
          base.ReleaseResources( );
      }
      
      
      
      
      /// <summary>
      /// Puts every field back to the constructor defaults. CopyFrom calls this when given a null
      /// source.
      /// </summary>
      public void Reset( )
      {
          this.cms = ErrorUtils.EmptyBytes();
          this.hashAlgorithm = "";
          this.serialNumber = ErrorUtils.EmptyBytes();
          this.time = ErrorUtils.EmptyDateTime();
          this.tsaName = "";
          this.accuracy = 0L;
          this.chainValidity = 3;
          this.flags = 0;
          this.timestampType = 0;
          this.qualifiedStatus = 0;
          this.signatureValidity = 1;
          this.policy = "";
          this.issuerRdn = "";
          this.signerSerialNumber = ErrorUtils.EmptyBytes();
          this.subjectKeyIdentifier = ErrorUtils.EmptyBytes();
          this.signerIndex = -1;
          this.chainIndex = -1;
      }
  
      /// <summary>
      /// Fills this item from a TSP client result. A null Info returns with nothing changed. The
      /// CMS and serial number arrays are assigned as Info supplies them, and the hash algorithm is
      /// cast to int and mapped to a name. Validity, flags, type, status and policy are left
      /// untouched.
      /// </summary>
      public void AssignTSPInfo(SBTSPClient.TElClientTSPInfo Info)
      { 
          if (Info == null) 
              return;
          this.cms = Info.CMS;
          this.hashAlgorithm = AlgorithmMapper.GetAlgorithmName((int)Info.HashAlgorithm);
          this.serialNumber = Info.SerialNumber;
          this.time = Info.Time;
  
          // The TSA name is kept only when it is set, non-empty and of URI type. Any other
          // general-name form yields an empty string, as does an unset or empty name.
          if (Info.TSANameSet && !Info.TSAName.IsEmpty)
          {
              if (Info.TSAName.NameType == SBX509Ext.TSBGeneralName.gnUniformResourceIdentifier)
                  this.tsaName = Info.TSAName.UniformResourceIdentifier;
              else
                  this.tsaName = "";
          }
          else
              this.tsaName = "";
          
          // Accuracy is stored as a single count in microseconds. With AccuracySec 1,
          // AccuracyMilli 250 and AccuracyMicro 5, it is 1*1000000 + 250*1000 + 5 = 1250005. When
          // no accuracy is set it is 0.
          if (Info.AccuracySet)
              this.accuracy = Info.AccuracySec * 1000000 + Info.AccuracyMilli * 1000 + Info.AccuracyMicro;
          else
              this.accuracy = 0;
  
          this.issuerRdn = Info.GetSignerIssuerRDN();
          this.signerSerialNumber = Info.GetSignerSerialNumber();
          this.subjectKeyIdentifier = Info.GetSignerSubjectKeyIdentifier();
          // Both indexes return to -1, the value that means no position.
          this.signerIndex = -1;
          this.chainIndex = -1;
      }
  
      
      public void SetTime( System.DateTime  a)
      {
          this.time = a;
      }
      
      /// <summary>
      /// Maps the native CMS timestamp type to this class's integer codes. For example, cmttReceipt
      /// gives 4 and cmttObject gives 5. Any value not listed in the switch gives 0.
      /// </summary>
      public void SetNativeTimestampType(SBCMS.TSBCMSTimestampType NativeValue)
      {
          SBCMS.TSBCMSTimestampType _ = NativeValue;
          switch (_)
          {
              case SBCMS.TSBCMSTimestampType.cmttElectronicFiling:
                  this.timestampType = 3;
                  break;
              case SBCMS.TSBCMSTimestampType.cmttReceipt:
                  this.timestampType = 4;
                  break;
              case SBCMS.TSBCMSTimestampType.cmttValidation:
                  this.timestampType = 6;
                  break;
              case SBCMS.TSBCMSTimestampType.cmttContentReference:
                  this.timestampType = 7;
                  break;
              case SBCMS.TSBCMSTimestampType.cmttContentDigest:
                  this.timestampType = 8;
                  break;
              case SBCMS.TSBCMSTimestampType.cmttProof:
                  this.timestampType = 9;
                  break;
              case SBCMS.TSBCMSTimestampType.cmttObject:
                  this.timestampType = 5;
                  break;
              default:
                  this.timestampType = 0;
                  break;
          }
      }
      
      
      /// <summary>
      /// Searches KnownCerts for the signer certificate and returns the entry found, or null when
      /// FindFirst returns -1. The lookup object is freed in the finally block, so it is released
      /// even if parsing the RDN or the search throws.
      /// </summary>
      public SBX509.TElX509Certificate FindNativeSignerCertificate(SBCustomCertStorage.TElCustomCertStorage KnownCerts)
      {
          SBCustomCertStorage.TElCertificateLookup _;
          int i = 0;
          SBX509.TElX509Certificate result = null;
          _ = new SBCustomCertStorage.TElCertificateLookup( );
          try
          {
              _.Criteria = 0;
              _.Options = 0;
              // A non-empty subject key identifier is used for the search. A null or zero-length
              // identifier falls back to issuer RDN plus serial number. The two branches set
              // different Criteria and Options values.
              if ((this.subjectKeyIdentifier != null ? ((System.Array) this.subjectKeyIdentifier).Length : 0) > 0)
              {                  
                  _.SubjectKeyIdentifier = this.subjectKeyIdentifier;
                  _.Criteria = 128;
              }
              else
              {                  
                  // The stored issuer RDN string is parsed into the lookup's IssuerRDN by
                  // LoadFromDNString before the search runs.
                  _.IssuerRDN.LoadFromDNString(this.issuerRdn, true);
                  _.SerialNumber = this.signerSerialNumber;
                  _.Criteria = 1025;
                  _.Options = 3;
              }
              i = KnownCerts.FindFirst(_);
              if (i != -1)
              {                  
                  result = KnownCerts[i];
              }
          }
          finally
          {              
              object lookup = _;
              ErrorUtils.FreeAndNil(ref lookup);
              _ = (SBCustomCertStorage.TElCertificateLookup) lookup;
          }
          return result;
      }
      
      /// <summary>
      /// Two timestamps count as the same when their CMS bytes compare equal through CompareMem. No
      /// other field is checked.
      /// </summary>
      public bool SameTimestamp(SBTSPClient.TElClientTSPInfo Info)
      {
          bool result;          
          result = SBBufferUtils.__Global.CompareMem(Info.CMS, this.cms);
          return result;
      }
      
      /// <summary>
      /// These public properties wrap the getters and setters. Setting Cms or SerialNumber
      /// therefore goes through CloneBytes, and Time goes through the text conversion.
      /// </summary>
      public int ChainIndex
      {
          get { return this.GetChainIndex();}
          set { SetChainIndex(value);}
      }
      public int CertificateIndex
      {
          get { return this.GetCertificateIndex();}
          set { SetCertificateIndex(value);}
      }
      public byte[] Cms
      {
          get { return this.GetCms();}
          set { SetCms(value);}
      }
      public string HashAlgorithm
      {
          get { return this.GetHashAlgorithm();}
          set { SetHashAlgorithm(value);}
      }
      public byte[] SerialNumber
      {
          get { return this.GetSerialNumber();}
          set { SetSerialNumber(value);}
      }
      public string Time
      {
          get { return this.GetTimeText();}
          set { SetTimeFromText(value);}
      }
      public string TsaName
      {
          get { return this.GetTsaName();}
          set { SetTsaName(value);}
      }
      public long Accuracy
      {
          get { return this.GetAccuracy();}
          set { SetAccuracy(value);}
      }
      /// <summary>
      /// These three properties have getters only and return the stored fields. The fields are
      /// filled only by AssignTSPInfo, CopyFrom, the constructor and Reset.
      /// </summary>
      public string IssuerRdn
      {
          get { return this.issuerRdn; }
      }
      public byte[] SignerSerialNumber
      {
          get { return this.signerSerialNumber; }
      }      
      public byte[] SubjectKeyIdentifier
      {
          get { return this.subjectKeyIdentifier; }
      }
      [ElementName("QualifiedStatus")]
      public int QualifiedStatus 
      { 
          get { return this.GetQualifiedStatus();}
          set { SetQualifiedStatus(value);}
  
      }
  
      [ElementName("TimestampTypeEnum")]
      public int TimestampType
      { 
          get { return this.GetTimestampType();}
          set { SetTimestampType(value);}
  
      }
      
      [ ElementName("SignatureValidity") ]
      public int SignatureValidity 
      { 
          get { return this.GetSignatureValidity();}
          set { SetSignatureValidity(value);}
  
      }
  
      [ElementName("ChainValidity")]
      public int ChainValidity
      { 
          get { return this.GetChainValidity();}
          set { SetChainValidity(value);}
  
      }
  
      
      public int Flags 
      { 
          get { return this.GetFlags();}
          set { SetFlags(value);}
  
      }
      
      
      
      public string Policy 
      { 
          get { return this.GetPolicy();}
          set { SetPolicy(value);}
  
      }
  }
}
