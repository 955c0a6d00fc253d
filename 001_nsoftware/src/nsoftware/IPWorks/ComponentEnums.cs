/*
 * Declares the option sets that the library's components use for configuration and reporting, as
 * int-backed enums whose explicit values tie each name to a fixed number. The first namespace
 * holds the sets from the TCP server through XMPP. The async namespace repeats those sets and adds
 * the rest, from calendar alarm actions and certificate stores to DNS, mail, LDAP, S3 and SMPP. No
 * enum carries a Flags attribute, so each value is a single choice rather than a combinable bit.
 * Many layouts are copied once per component, such as the SSL provider, SSL start mode, auth
 * scheme and follow-redirect sets, and members they share keep the same number in every copy. Only
 * declarations appear here, and nothing is executed.
 */
using System.Runtime.CompilerServices;
using System.ComponentModel.Design.Serialization;
using nsoftware.IPWorks;
using nsoftware.@async.IPWorks;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Web;


namespace nsoftware.IPWorks
{
  /// <summary>
  /// Zero is sslpAutomatic, so a field of this type that is never assigned holds the automatic
  /// provider choice. Every SSLProviders enum in both namespaces repeats this 0 to 2 numbering.
  /// </summary>
  public enum TCPServerSSLProviders {sslpAutomatic = 0, sslpPlatform = 1, sslpInternal = 2};


/// <summary>
/// sslNone is 3 rather than 0, so an unassigned value of this type equals sslAutomatic, not the
/// no-SSL choice. Each SSLStartModes enum below has the same layout.
/// </summary>
public enum TCPServerSSLStartModes {sslAutomatic = 0, sslImplicit = 1, sslExplicit = 2, sslNone = 3};
/// <summary>
/// The six element kinds run from 0 to 5 with no gaps. JSONXElementTypes in the async namespace
/// uses the same names and numbers, so an int cast converts one to the other without changing its
/// meaning.
/// </summary>
public enum TXElementTypes {etObject = 0, etArray = 1, etString = 2, etNumber = 3, etBool = 4, etNull = 5};


  public enum TelnetSSLProviders {sslpAutomatic = 0, sslpPlatform = 1, sslpInternal = 2};


public enum TelnetSSLStartModes {sslAutomatic = 0, sslImplicit = 1, sslExplicit = 2, sslNone = 3};
/// <summary>
/// vtAll (4) comes after the four single kinds. CalDAVEventTypes numbers the same four kinds 0 to 3
/// but has no member at 4, so casting vtAll to it gives an unnamed value.
/// </summary>
public enum VEventTypes {vtEvent = 0, vtTodo = 1, vtJournal = 2, vtFreeBusy = 3, vtAll = 4};


  /// <summary>
  /// The zero member is authBasic, not authNone (3), so a default-initialized field of this type
  /// equals authBasic. The component AuthSchemes enums that include authOAuth repeat this
  /// seven-member layout.
  /// </summary>
  public enum WSClientAuthSchemes {authBasic = 0, authDigest = 1, authProprietary = 2, authNone = 3, authNtlm = 4, authNegotiate = 5, authOAuth = 6};


public enum WSClientCompressionMethods {cmtdNone = 0, cmtdDeflate = 1};
/// <summary>
/// dfText 1, dfBinary 2, dfPing 9 and dfPong 10 equal the WebSocket frame opcodes for those frame
/// kinds. 3 to 8 have no names, but casting an int in that range still compiles and yields an
/// unnamed value.
/// </summary>
public enum WSClientDataFormats {dfAutomatic = 0, dfText = 1, dfBinary = 2, dfPing = 9, dfPong = 10};
/// <summary>
/// frNever is zero, so an unassigned value is frNever. Every FollowRedirects enum in the document
/// uses these three numbers.
/// </summary>
public enum WSClientFollowRedirects {frNever = 0, frAlways = 1, frSameScheme = 2};
public enum WSClientSSLProviders {sslpAutomatic = 0, sslpPlatform = 1, sslpInternal = 2};


public enum WSServerSSLProviders {sslpAutomatic = 0, sslpPlatform = 1, sslpInternal = 2};


  public enum WebDAVAuthSchemes {authBasic = 0, authDigest = 1, authProprietary = 2, authNone = 3, authNtlm = 4, authNegotiate = 5, authOAuth = 6};


/// <summary>
/// dpUnspecified takes 0, so the three explicit depths start at 1, and an unassigned value names no
/// depth at all.
/// </summary>
public enum WebDAVDepths {dpUnspecified = 0, dpResourceOnly = 1, dpImmediateChildren = 2, dpInfinity = 3};
public enum WebDAVFollowRedirects {frNever = 0, frAlways = 1, frSameScheme = 2};
public enum WebDAVSSLProviders {sslpAutomatic = 0, sslpPlatform = 1, sslpInternal = 2};


  public enum WebFormAuthSchemes {authBasic = 0, authDigest = 1, authProprietary = 2, authNone = 3, authNtlm = 4, authNegotiate = 5, authOAuth = 6};


/// <summary>
/// encURLEncoding is the zero value, and the three encodings run from 0 to 2 with no gaps.
/// </summary>
public enum WebFormEncodings {encURLEncoding = 0, encMultipartFormData = 1, encQueryString = 2};
public enum WebFormFollowRedirects {frNever = 0, frAlways = 1, frSameScheme = 2};
public enum WebFormSSLProviders {sslpAutomatic = 0, sslpPlatform = 1, sslpInternal = 2};


  public enum WebUploadAuthSchemes {authBasic = 0, authDigest = 1, authProprietary = 2, authNone = 3, authNtlm = 4, authNegotiate = 5, authOAuth = 6};


public enum WebUploadFollowRedirects {frNever = 0, frAlways = 1, frSameScheme = 2};
public enum WebUploadSSLProviders {sslpAutomatic = 0, sslpPlatform = 1, sslpInternal = 2};


  /// <summary>
  /// stRemove (4) follows the four subscription states, which occupy 0 to 3.
  /// </summary>
  public enum XMPPBuddySubscriptions {stNone = 0, stTo = 1, stFrom = 2, stBoth = 3, stRemove = 4};


public enum XMPPMessageTypes {jmtNormal = 0, jmtChat = 1, jmtGroupChat = 2, jmtHeadline = 3, jmtError = 4};
/// <summary>
/// pcOffline is 0, so an unassigned presence equals offline rather than an available state.
/// </summary>
public enum XMPPPresences {pcOffline = 0, pcChat = 1, pcAway = 2, pcXA = 3, pcDND = 4};
public enum XMPPSSLProviders {sslpAutomatic = 0, sslpPlatform = 1, sslpInternal = 2};
public enum XMPPSSLStartModes {sslAutomatic = 0, sslImplicit = 1, sslExplicit = 2, sslNone = 3};
}

namespace nsoftware.@async.IPWorks
{
  /// <summary>
  /// aNoAlarm holds 0, so an unassigned action means no alarm, and the three alarm kinds start at
  /// 1.
  /// </summary>
  public enum Actions {aNoAlarm = 0, aAudio = 1, aDisplay = 2, aEmail = 3};


/// <summary>
/// daNone is the zero value, so an association without an explicit delete action equals daNone.
/// </summary>
public enum AssociationDeleteActions {daNone = 0, daCascade = 1, daSetNull = 2, daSetDefault = 3};


  /// <summary>
  /// nmZeroOne, not nmOne, is the zero value and therefore the default multiplicity.
  /// </summary>
  public enum AssociationMultiplicities {nmZeroOne = 0, nmOne = 1, nmMany = 2};


public enum CalDAVAuthSchemes {authBasic = 0, authDigest = 1, authProprietary = 2, authNone = 3, authNtlm = 4, authNegotiate = 5, authOAuth = 6};


/// <summary>
/// These four kinds have the same numbers as the first four VEventTypes members, but this enum has
/// no all value.
/// </summary>
public enum CalDAVEventTypes {vEvent = 0, vTodo = 1, vJournal = 2, vFreeBusy = 3};


public enum CalDAVFollowRedirects {frNever = 0, frAlways = 1, frSameScheme = 2};


public enum CalDAVSSLProviders {sslpAutomatic = 0, sslpPlatform = 1, sslpInternal = 2};


  public enum CardDAVAuthSchemes {authBasic = 0, authDigest = 1, authProprietary = 2, authNone = 3, authNtlm = 4, authNegotiate = 5, authOAuth = 6};


public enum CardDAVFollowRedirects {frNever = 0, frAlways = 1, frSameScheme = 2};
public enum CardDAVSSLProviders {sslpAutomatic = 0, sslpPlatform = 1, sslpInternal = 2};


  /// <summary>
  /// Values run from 0 to 23 without gaps, then cstAuto jumps to 99. An int from 24 to 98 casts to
  /// an unnamed store type. Most kinds come as File/Blob pairs on neighbouring numbers.
  /// </summary>
  public enum CertStoreTypes {cstUser = 0, cstMachine = 1, cstPFXFile = 2, cstPFXBlob = 3, cstJKSFile = 4, cstJKSBlob = 5, cstPEMKeyFile = 6, cstPEMKeyBlob = 7, cstPublicKeyFile = 8, cstPublicKeyBlob = 9, cstSSHPublicKeyBlob = 10, cstP7BFile = 11, cstP7BBlob = 12, cstSSHPublicKeyFile = 13, cstPPKFile = 14, cstPPKBlob = 15, cstXMLFile = 16, cstXMLBlob = 17, cstJWKFile = 18, cstJWKBlob = 19, cstSecurityKey = 20, cstBCFKSFile = 21, cstBCFKSBlob = 22, cstPKCS11 = 23, cstAuto = 99};

  /// <summary>
  /// The three text-type enums share names and numbers, with ttText at 0 as the default.
  /// </summary>
  public enum ChannelRightsTextTypes {ttText = 0, ttHTML = 1, ttXHTML = 2};
  public enum ChannelSubtitleTextTypes {ttText = 0, ttHTML = 1, ttXHTML = 2};
  public enum ChannelTitleTextTypes {ttText = 0, ttHTML = 1, ttXHTML = 2};
  public enum DAVPropertyOperations {opNone = 0, opSet = 1, opDelete = 2};
  /// <summary>
  /// The four transports run from 0 to 3, so an unassigned protocol equals ptUDP.
  /// </summary>
  public enum DNSProtocols {ptUDP = 0, ptTCP = 1, ptTLS = 2, ptHTTPS = 3};
  /// <summary>
  /// The numbers equal the type codes carried in DNS messages (qtAddress 1, qtAAAA 28, qtSRV 33)
  /// rather than a running count, so gaps such as 22 to 27 have no names. No member is 0, so
  /// default(DNSQueryTypes) is an unnamed value.
  /// </summary>
  public enum DNSQueryTypes {qtAddress = 1, qtNS = 2, qtMD = 3, qtMF = 4, qtCName = 5, qtSOA = 6, qtMailBox = 7, qtMailGroup = 8, qtMR = 9, qtNULL = 10, qtWKS = 11, qtPointer = 12, qtHostInfo = 13, qtMailInfo = 14, qtMX = 15, qtText = 16, qtRP = 17, qtAFSDB = 18, qtX25 = 19, qtISDN = 20, qtRT = 21, qtAAAA = 28, qtSRV = 33, qtNAPTR = 35, qtCERT = 37, qtRevLookup = 100};

  public enum DNSRecordSources {rsAnswerSection = 0, rsNameServerSection = 1, rsAdditionalRecordsSection = 2};

  /// <summary>
  /// Each record type shares its number with the query type of the same kind, so an int cast maps
  /// between them. qtCERT (37) and qtRevLookup (100) have no record-type counterpart, and there is
  /// no zero member here either.
  /// </summary>
  public enum DNSRecordTypes {rtAddress = 1, rtNS = 2, rtMD = 3, rtMF = 4, rtCName = 5, rtSOA = 6, rtMailBox = 7, rtMailGroup = 8, rtMR = 9, rtNULL = 10, rtWKS = 11, rtPointer = 12, rtHostInfo = 13, rtMailInfo = 14, rtMX = 15, rtText = 16, rtRP = 17, rtAFSDB = 18, rtX25 = 19, rtISDN = 20, rtRT = 21, rtAAAA = 28, rtSRV = 33, rtNAPTR = 35};

  /// <summary>
  /// This is the same layout as WSClientDataFormats, with the same gap between 2 and 9.
  /// </summary>
  public enum DataFormats {dfAutomatic = 0, dfText = 1, dfBinary = 2, dfPing = 9, dfPong = 10};
  /// <summary>
  /// rtTo is 0, so a recipient without an explicit type equals a To recipient.
  /// </summary>
  public enum EmailRecipientTypes {rtTo = 0, rtCc = 1, rtBCc = 2};

  public enum FTPSSLProviders {sslpAutomatic = 0, sslpPlatform = 1, sslpInternal = 2};


public enum FTPSSLStartModes {sslAutomatic = 0, sslImplicit = 1, sslExplicit = 2, sslNone = 3};
public enum FTPTransferModes {tmDefault = 0, tmASCII = 1, tmBinary = 2};
/// <summary>
/// The eight mechanisms run from 0 to 7, with amUserPassword as the default. The FileMailer,
/// HTMLMailer, IMAP, POP and SMTP copies use identical numbers.
/// </summary>
public enum FileMailerAuthMechanisms {amUserPassword = 0, amCRAMMD5 = 1, amNTLM = 2, amAPOP = 3, amSASLPlain = 4, amSASLDigestMD5 = 5, amKerberos = 6, amXOAUTH2 = 7};
/// <summary>
/// Importances and Priorities both reserve 0 for unspecified, but the same number means different
/// levels: 1 is miHigh here but epNormal in the next enum. An int cast between these enums
/// therefore does not keep the level.
/// </summary>
public enum FileMailerImportances {miUnspecified = 0, miHigh = 1, miNormal = 2, miLow = 3};
public enum FileMailerPriorities {epUnspecified = 0, epNormal = 1, epUrgent = 2, epNonUrgent = 3};
public enum FileMailerSSLProviders {sslpAutomatic = 0, sslpPlatform = 1, sslpInternal = 2};


public enum FileMailerSSLStartModes {sslAutomatic = 0, sslImplicit = 1, sslExplicit = 2, sslNone = 3};
/// <summary>
/// esUnspecified holds 0, so an unassigned sensitivity carries no marking.
/// </summary>
public enum FileMailerSensitivities {esUnspecified = 0, esPersonal = 1, esPrivate = 2, esCompanyConfidential = 3};


  /// <summary>
  /// fwSOCKS4A is 10, not 4, so 4 to 9 have no names. fwNone at 0 makes an unassigned value equal
  /// to no firewall.
  /// </summary>
  public enum FirewallTypes {fwNone = 0, fwTunnel = 1, fwSOCKS4 = 2, fwSOCKS5 = 3, fwSOCKS4A = 10};


public enum GRPCFollowRedirects {frNever = 0, frAlways = 1, frSameScheme = 2};


  public enum GRPCSSLProviders {sslpAutomatic = 0, sslpPlatform = 1, sslpInternal = 2};


public enum HTMLMailerAuthMechanisms {amUserPassword = 0, amCRAMMD5 = 1, amNTLM = 2, amAPOP = 3, amSASLPlain = 4, amSASLDigestMD5 = 5, amKerberos = 6, amXOAUTH2 = 7};
public enum HTMLMailerImportances {miUnspecified = 0, miHigh = 1, miNormal = 2, miLow = 3};
public enum HTMLMailerPriorities {epUnspecified = 0, epNormal = 1, epUrgent = 2, epNonUrgent = 3};
public enum HTMLMailerSSLProviders {sslpAutomatic = 0, sslpPlatform = 1, sslpInternal = 2};


public enum HTMLMailerSSLStartModes {sslAutomatic = 0, sslImplicit = 1, sslExplicit = 2, sslNone = 3};
public enum HTMLMailerSensitivities {esUnspecified = 0, esPersonal = 1, esPrivate = 2, esCompanyConfidential = 3};


  public enum HTTPAuthSchemes {authBasic = 0, authDigest = 1, authProprietary = 2, authNone = 3, authNtlm = 4, authNegotiate = 5, authOAuth = 6};


public enum HTTPFollowRedirects {frNever = 0, frAlways = 1, frSameScheme = 2};
public enum HTTPSSLProviders {sslpAutomatic = 0, sslpPlatform = 1, sslpInternal = 2};


  public enum IMAPAuthMechanisms {amUserPassword = 0, amCRAMMD5 = 1, amNTLM = 2, amAPOP = 3, amSASLPlain = 4, amSASLDigestMD5 = 5, amKerberos = 6, amXOAUTH2 = 7};


public enum IMAPSSLProviders {sslpAutomatic = 0, sslpPlatform = 1, sslpInternal = 2};


public enum IMAPSSLStartModes {sslAutomatic = 0, sslImplicit = 1, sslExplicit = 2, sslNone = 3};
/// <summary>
/// JSONXElementTypes matches TXElementTypes name for name and value for value.
/// </summary>
public enum JSONXElementTypes {etObject = 0, etArray = 1, etString = 2, etNumber = 3, etBool = 4, etNull = 5};


  /// <summary>
  /// amoAdd is 0, so an unassigned operation equals an add.
  /// </summary>
  public enum LDAPAttributeModOps {amoAdd = 0, amoDelete = 1, amoReplace = 2};


/// <summary>
/// lamKerberos sits at 6, leaving 3 to 5 unnamed. Kerberos is the only mechanism that has the same
/// number here as in the mail AuthMechanisms enums, so casting between these sets is not
/// meaningful.
/// </summary>
public enum LDAPAuthMechanisms {lamSimple = 0, lamDigestMD5 = 1, lamNegotiate = 2, lamKerberos = 6, lamSASLExternal = 7};
public enum LDAPSSLProviders {sslpAutomatic = 0, sslpPlatform = 1, sslpInternal = 2};
public enum LDAPSSLStartModes {sslAutomatic = 0, sslImplicit = 1, sslExplicit = 2, sslNone = 3};
/// <summary>
/// The four alias options and the three scopes below follow the numbering of the LDAP search
/// request's derefAliases and scope fields.
/// </summary>
public enum LDAPSearchDerefAliases {sdaNever = 0, sdaInSearching = 1, sdaFindingBaseObject = 2, sdaAlways = 3};
public enum LDAPSearchScopes {ssBaseObject = 0, ssSingleLevel = 1, ssWholeSubtree = 2};

  /// <summary>
  /// pe7Bit is 0, and pe8Bit comes at 3, after the two transfer encodings.
  /// </summary>
  public enum MIMEPartEncodings {pe7Bit = 0, peQuotedPrintable = 1, peBase64 = 2, pe8Bit = 3, peBinary = 4, peUUEncode = 5};
  public enum NetClockProtocols {tpTime = 0, tpSNTP = 1};
  /// <summary>
  /// The seventeen formats run from 0 to 16 with no gaps, so fmtUUEncode is the default.
  /// </summary>
  public enum NetCodeFormats {fmtUUEncode = 0, fmtBase64 = 1, fmtQP = 2, fmtURL = 3, fmtJIS = 4, fmtYEncode = 5, fmtMD5Hash = 6, fmtSHA1Hash = 7, fmtHex = 8, fmtHTML = 9, fmtHMAC = 10, fmtUTF8 = 11, fmtUTF7 = 12, fmtBase32 = 13, fmtBase64URL = 14, fmtSHA256Hash = 15, fmtPunycode = 16};
  public enum OAuthClientProfiles {ocpApplication = 0, ocpWeb = 1, ocpDevice = 2, ocpMobile = 3, ocpJWT = 4};
  public enum OAuthFollowRedirects {frNever = 0, frAlways = 1, frSameScheme = 2};
  /// <summary>
  /// ogtAuthorizationCode is 0 and therefore the default grant type.
  /// </summary>
  public enum OAuthGrantTypes {ogtAuthorizationCode = 0, ogtImplicit = 1, ogtPassword = 2, ogtClientCredentials = 3, ogtAdminConsent = 4};
  public enum OAuthSSLProviders {sslpAutomatic = 0, sslpPlatform = 1, sslpInternal = 2};

  public enum ODataAuthSchemes {authBasic = 0, authDigest = 1, authProprietary = 2, authNone = 3, authNtlm = 4, authNegotiate = 5, authOAuth = 6};


/// <summary>
/// odAuto is 3, after the three fixed versions, so an unassigned value equals odV2 rather than
/// odAuto.
/// </summary>
public enum ODataODataVersions {odV2 = 0, odV3 = 1, odV4 = 2, odAuto = 3};
public enum ODataSSLProviders {sslpAutomatic = 0, sslpPlatform = 1, sslpInternal = 2};


  public enum POPAuthMechanisms {amUserPassword = 0, amCRAMMD5 = 1, amNTLM = 2, amAPOP = 3, amSASLPlain = 4, amSASLDigestMD5 = 5, amKerberos = 6, amXOAUTH2 = 7};


public enum POPSSLProviders {sslpAutomatic = 0, sslpPlatform = 1, sslpInternal = 2};


public enum POPSSLStartModes {sslAutomatic = 0, sslImplicit = 1, sslExplicit = 2, sslNone = 3};
/// <summary>
/// This enum stops at authNegotiate (5), while the other AuthSchemes enums add authOAuth at 6.
/// Casting that value here yields an unnamed value.
/// </summary>
public enum ProxyAuthSchemes {authBasic = 0, authDigest = 1, authProprietary = 2, authNone = 3, authNtlm = 4, authNegotiate = 5};
/// <summary>
/// psAutomatic is the zero value, and psTunnel comes last at 3.
/// </summary>
public enum ProxySSLTypes {psAutomatic = 0, psAlways = 1, psNever = 2, psTunnel = 3};
public enum RCPProtocols {protRexec = 0, protRshell = 1};
public enum RESTAuthSchemes {authBasic = 0, authDigest = 1, authProprietary = 2, authNone = 3, authNtlm = 4, authNegotiate = 5, authOAuth = 6};
public enum RESTFollowRedirects {frNever = 0, frAlways = 1, frSameScheme = 2};
public enum RESTSSLProviders {sslpAutomatic = 0, sslpPlatform = 1, sslpInternal = 2};
public enum RSSAuthSchemes {authBasic = 0, authDigest = 1, authProprietary = 2, authNone = 3, authNtlm = 4, authNegotiate = 5, authOAuth = 6};
public enum RSSFollowRedirects {frNever = 0, frAlways = 1, frSameScheme = 2};
/// <summary>
/// rssVersionUndefined is 0, so an unassigned version is the undefined one.
/// </summary>
public enum RSSRSSVersions {rssVersionUndefined = 0, rssVersion091 = 1, rssVersion092 = 2, rssVersion200 = 3};
public enum RSSSSLProviders {sslpAutomatic = 0, sslpPlatform = 1, sslpInternal = 2};


  /// <summary>
  /// ptNone is 6, the last member, so an unassigned policy equals ptPrivate.
  /// </summary>
  public enum S3AccessPolicies {ptPrivate = 0, ptPublicRead = 1, ptPublicReadWrite = 2, ptAuthenticatedRead = 3, ptBucketOwnerRead = 4, ptBucketOwnerFullControl = 5, ptNone = 6};


/// <summary>
/// cmNone 0 and cmDeflate 1 have the same numbers as cmtdNone and cmtdDeflate in
/// WSClientCompressionMethods.
/// </summary>
public enum S3CompressionMethods {cmNone = 0, cmDeflate = 1, cmZlib = 2, cmGzip = 3};


  /// <summary>
  /// The thirteen algorithms run from 0 to 12 with no gaps, so eaAES is the default.
  /// </summary>
  public enum S3EncryptionAlgorithms {eaAES = 0, eaBlowfish = 1, eaCAST = 2, eaDES = 3, eaIDEA = 4, eaRC2 = 5, eaRC4 = 6, eaTEA = 7, eaTripleDES = 8, eaTwofish = 9, eaRijndael = 10, eaChaCha = 11, eaXSalsa20 = 12};


public enum S3FollowRedirects {frNever = 0, frAlways = 1, frSameScheme = 2};
public enum S3SSLProviders {sslpAutomatic = 0, sslpPlatform = 1, sslpInternal = 2};


  /// <summary>
  /// Named providers run from 0 to 14 with no gaps, then spCustom jumps to 255. Any int from 15 to
  /// 254 casts to an unnamed provider.
  /// </summary>
  public enum S3ServiceProviders {spAmazonS3 = 0, spDigitalOcean = 1, spGoogleStorage = 2, spWasabi = 3, spBackblazeB2 = 4, spHuawei = 5, spAlibaba = 6, spIBM = 7, spOracle = 8, spLinode = 9, spCloudflareR2 = 10, spSeagateLyveCloud = 11, spOortDSS = 12, spTencent = 13, spSupabase = 14, spCustom = 255};


/// <summary>
/// The lowest priority holds 0, so an unassigned priority equals smppMessagePriorityLow, not
/// Normal.
/// </summary>
public enum SMPPMessagePriorities {smppMessagePriorityLow = 0, smppMessagePriorityNormal = 1, smppMessagePriorityHigh = 2, smppMessagePriorityUrgent = 3};
public enum SMPPProtocols {smppSMPP = 0, smppCIMD2 = 1};


  public enum SMPPRecipientTypes {smppRecipientTypeNormal = 0, smppRecipientTypeList = 1};


/// <summary>
/// smppVersion50 takes 0, smppVersion34 takes 1 and smppVersion33 takes 2, so the numbers rise as
/// the name suffixes fall, and the default is smppVersion50.
/// </summary>
public enum SMPPSMPPVersions {smppVersion50 = 0, smppVersion34 = 1, smppVersion33 = 2};
public enum SMPPSSLProviders {sslpAutomatic = 0, sslpPlatform = 1, sslpInternal = 2};


public enum SMPPSSLStartModes {sslAutomatic = 0, sslImplicit = 1, sslExplicit = 2, sslNone = 3};
/// <summary>
/// smppServiceDefault is 0, and the seven named services take 1 to 7.
/// </summary>
public enum SMPPServiceTypes {smppServiceDefault = 0, smppServiceCMT = 1, smppServiceCPT = 2, smppServiceVMN = 3, smppServiceVMA = 4, smppServiceWAP = 5, smppServiceUSSD = 6, smppServiceCBS = 7};
public enum SMTPAuthMechanisms {amUserPassword = 0, amCRAMMD5 = 1, amNTLM = 2, amAPOP = 3, amSASLPlain = 4, amSASLDigestMD5 = 5, amKerberos = 6, amXOAUTH2 = 7};
public enum SMTPImportances {miUnspecified = 0, miHigh = 1, miNormal = 2, miLow = 3};
public enum SMTPPriorities {epUnspecified = 0, epNormal = 1, epUrgent = 2, epNonUrgent = 3};
public enum SMTPSSLProviders {sslpAutomatic = 0, sslpPlatform = 1, sslpInternal = 2};


public enum SMTPSSLStartModes {sslAutomatic = 0, sslImplicit = 1, sslExplicit = 2, sslNone = 3};
public enum SMTPSensitivities {esUnspecified = 0, esPersonal = 1, esPrivate = 2, esCompanyConfidential = 3};


  public enum SOAPAuthSchemes {authBasic = 0, authDigest = 1, authProprietary = 2, authNone = 3, authNtlm = 4, authNegotiate = 5, authOAuth = 6};


public enum SOAPFollowRedirects {frNever = 0, frAlways = 1, frSameScheme = 2};
public enum SOAPSSLProviders {sslpAutomatic = 0, sslpPlatform = 1, sslpInternal = 2};


  /// <summary>
  /// vfText is 0, so an unassigned format equals plain text.
  /// </summary>
  public enum SOAPValueFormats {vfText = 0, vfXML = 1, vfFullXML = 2};


public enum TCPClientSSLProviders {sslpAutomatic = 0, sslpPlatform = 1, sslpInternal = 2};


public enum TCPClientSSLStartModes {sslAutomatic = 0, sslImplicit = 1, sslExplicit = 2, sslNone = 3};


  /// <summary>
  /// From here to the end, each enum repeats one from the first namespace, name for name and value
  /// for value. Because they sit in separate namespaces they are distinct types, so converting
  /// between them needs a cast through int.
  /// </summary>
  public enum TCPServerSSLProviders {sslpAutomatic = 0, sslpPlatform = 1, sslpInternal = 2};


public enum TCPServerSSLStartModes {sslAutomatic = 0, sslImplicit = 1, sslExplicit = 2, sslNone = 3};
/// <summary>
/// This is the same six-kind layout as JSONXElementTypes above and TXElementTypes in the first
/// namespace.
/// </summary>
public enum TXElementTypes {etObject = 0, etArray = 1, etString = 2, etNumber = 3, etBool = 4, etNull = 5};


  public enum TelnetSSLProviders {sslpAutomatic = 0, sslpPlatform = 1, sslpInternal = 2};


public enum TelnetSSLStartModes {sslAutomatic = 0, sslImplicit = 1, sslExplicit = 2, sslNone = 3};
public enum VEventTypes {vtEvent = 0, vtTodo = 1, vtJournal = 2, vtFreeBusy = 3, vtAll = 4};


  public enum WSClientAuthSchemes {authBasic = 0, authDigest = 1, authProprietary = 2, authNone = 3, authNtlm = 4, authNegotiate = 5, authOAuth = 6};


public enum WSClientCompressionMethods {cmtdNone = 0, cmtdDeflate = 1};
/// <summary>
/// WSClientDataFormats matches DataFormats in this namespace, including the unnamed 3 to 8 range.
/// </summary>
public enum WSClientDataFormats {dfAutomatic = 0, dfText = 1, dfBinary = 2, dfPing = 9, dfPong = 10};
public enum WSClientFollowRedirects {frNever = 0, frAlways = 1, frSameScheme = 2};
public enum WSClientSSLProviders {sslpAutomatic = 0, sslpPlatform = 1, sslpInternal = 2};


public enum WSServerSSLProviders {sslpAutomatic = 0, sslpPlatform = 1, sslpInternal = 2};


  public enum WebDAVAuthSchemes {authBasic = 0, authDigest = 1, authProprietary = 2, authNone = 3, authNtlm = 4, authNegotiate = 5, authOAuth = 6};


/// <summary>
/// As in the first namespace, dpUnspecified takes 0, so an unassigned depth names none of the three
/// explicit depths.
/// </summary>
public enum WebDAVDepths {dpUnspecified = 0, dpResourceOnly = 1, dpImmediateChildren = 2, dpInfinity = 3};
public enum WebDAVFollowRedirects {frNever = 0, frAlways = 1, frSameScheme = 2};
public enum WebDAVSSLProviders {sslpAutomatic = 0, sslpPlatform = 1, sslpInternal = 2};


  public enum WebFormAuthSchemes {authBasic = 0, authDigest = 1, authProprietary = 2, authNone = 3, authNtlm = 4, authNegotiate = 5, authOAuth = 6};


public enum WebFormEncodings {encURLEncoding = 0, encMultipartFormData = 1, encQueryString = 2};
public enum WebFormFollowRedirects {frNever = 0, frAlways = 1, frSameScheme = 2};
public enum WebFormSSLProviders {sslpAutomatic = 0, sslpPlatform = 1, sslpInternal = 2};


  public enum WebUploadAuthSchemes {authBasic = 0, authDigest = 1, authProprietary = 2, authNone = 3, authNtlm = 4, authNegotiate = 5, authOAuth = 6};


public enum WebUploadFollowRedirects {frNever = 0, frAlways = 1, frSameScheme = 2};
public enum WebUploadSSLProviders {sslpAutomatic = 0, sslpPlatform = 1, sslpInternal = 2};


  public enum XMPPBuddySubscriptions {stNone = 0, stTo = 1, stFrom = 2, stBoth = 3, stRemove = 4};


public enum XMPPMessageTypes {jmtNormal = 0, jmtChat = 1, jmtGroupChat = 2, jmtHeadline = 3, jmtError = 4};
/// <summary>
/// pcOffline is 0 here as well, so an unassigned presence in either namespace equals offline.
/// </summary>
public enum XMPPPresences {pcOffline = 0, pcChat = 1, pcAway = 2, pcXA = 3, pcDND = 4};
public enum XMPPSSLProviders {sslpAutomatic = 0, sslpPlatform = 1, sslpInternal = 2};
/// <summary>
/// The last start-mode copy keeps sslNone at 3, so here too an unassigned value equals
/// sslAutomatic.
/// </summary>
public enum XMPPSSLStartModes {sslAutomatic = 0, sslImplicit = 1, sslExplicit = 2, sslNone = 3};
}
