#pragma warning disable 1573
namespace SBHTTPSServer
{
    using System;
    using System.Collections;

    using SBEncoding;
    using SBConstants;
    using SBArrayUtils;
    using SBBufferUtils;
    using SBDataCoding;
    using SBStrUtils;
    using SBStringTokenizer;
    using SBHTML;
    using SBHTTPCommon;
    using SBX509;
    using SBHTTPSCommon;
    using SBSocketUtils;
    using SBStringList;
    using SBHTMLUtils;
    using SBUtils;
    using SBSSLCommon;
    using SBSHA2;
    using SBMD;
    using SBHMAC;
    using SBMLAuth;
    using SBMLAuthCommon;
    using SBOAuth2Common;
    using SBPEM;
    using SBDumper;
    using SBHTTPS;
    using SBDateTime;
    using SBWebSocket;
    using SBWebSocketCommon;
    using SBWebSocketServer;
    using SBTypes;
    using SBCrypto;
    using SBRandom;
    using SBSymmetricCrypto;
    using SBAES;

    using SBSSLServer;
    using TSBSSLServerCipherSuites = SBSSLServer.TSBSSLServerCipherSuites;

    using SBAsn1Tree;

#if !CLR11 && !UNMANAGED     
#if !DELPHI__5
    using Array = SBTypes.Array;    
#if !HAS_INT_ENUM_CONVERT
    using SystemEnum = SBUtils.SystemEnum;
#endif
#endif
#endif

    using TObject = System.Object;
    using TStream = System.IO.Stream;
    using TBytes = System.Byte[];    
    using TBits = System.Byte;
    using TGUID = System.Guid;
    using System.IO;
    using SBLDAPUtils;
    
    using ArrayList = SBTypes.ArrayList;
    using DateTime = System.DateTime;
    using HashMD5 = SBMD.TSBMD5Data;
    using BasicAuthCredentials = SBMLAuthCommon.TBasicAuthCredentials;
    using DigestAuthCredentials = SBMLAuthCommon.TDigestAuthCredentials;
    
#if CLR11
    using TMethod = System.Delegate;
#else
#if UNMANAGED
    using TMethod = System.Void;
	using Byte = System.Char;
#else
#if TPHP
    using TMethod = System.String;
#else
    using TMethod = System.Object;
#endif
#endif
#endif

#if VCL
    using SBDelphiConsts;
#else
#if TPHP
    using SBDelphiConsts;
#else
    using SBCustomCertStorage;
#endif
#endif

#if UNMANAGED
    #pragma warning disable 465
    #pragma warning disable 1784
    #pragma warning disable 1786
#endif
	
#pragma warning disable 649
#pragma warning disable 169
#pragma warning disable 219
#pragma warning disable 414
#pragma warning disable 1591

    public partial class TElHTTPSServer : SBBaseClasses.TElTransportControlBase, SBSSLCommon.IElSSLCertificateHandlerContainer
    {
        protected internal bool FAllowKeepAlive;
        protected internal string FAuthRealm;
        protected internal bool FAuthBasic;
        protected internal bool FAuthDigest;
        protected internal int FAuthDigestExpire;
        protected internal bool FAuthBearer;
        protected internal bool FCloseConnectionOnUnauthorizedData;
        protected internal bool FAllowOptionsResponseWithoutAuth;
        protected internal SBSSLServer.TSBServerSrpDbNeededEvent FSRPDbNeeded;
        protected internal SBUtils.TSBDataEvent FOnData;
        protected internal TSBGetUserDigestAuthInfoEvent FOnGetUserDigestAuthInfo;
        protected internal TSBVerifyUserAuthInfoEvent FOnVerifyUserAuthInfo;
        protected internal TSBValidateBearerTokenEvent FOnValidateBearerToken;
        protected internal SBUtils.TSBReceiveEvent FOnReceive;
        protected internal SBUtils.TSBSendEvent FOnSend;
        protected internal SBUtils.TSBOpenConnectionEvent FOnOpenConnection;
        protected internal SBSSLCommon.TSBCiphersNegotiatedEvent FOnCiphersNegotiated;
        protected internal SBUtils.TSBErrorEvent FOnSSLError;
        protected internal SBX509.TSBCertificateValidateEvent FOnCertificateValidate;
        protected internal SBSSLCommon.TSBExtensionsReceivedEvent FOnExtensionsReceived;
        protected internal SBSSLCommon.TSBExtensionsPreparedEvent FOnExtensionsPrepared;
        protected internal SBSSLServer.TSBServerKeyNeededEvent FOnKeyNeeded;
        protected internal SBSSLCommon.TSBRenegotiationStartEvent FOnRenegotiationStart;
        protected internal SBSSLServer.TSBCertificateURLsEvent FOnCertificateURLs;
        protected internal SBUtils.TSBCloseConnectionEvent FOnCloseConnection;
        protected internal TSBHTTPRequestHeadersEvent FOnRequestHeadersReceived;
        protected internal TSBHTTPAfterAuthorizationEvent FOnAfterAuthorization;
        protected internal TSBHTTPRequestBodyEvent FOnRequestBodyReceived;
        protected internal TSBHTTPBeforeWebSocketServerUsedEvent FOnBeforeWebSocketServerUsed;
        protected internal TSBHTTPWebSocketConnectionEstablishedEvent FOnWebSocketConnectionEstablished;
        protected internal SBHTTPSCommon.TSBHTTPHeadersEvent FOnPreparedHeaders;
        protected internal byte[] FInBuffer;
        protected internal TSBHTTPServerConnStage FConnStage;
        protected internal SBSSLServer.TElSSLServer FServer;
        protected internal SBHTTPSCommon.TElHTTPChunkedProcessor FReqChunkedProcessor;
        protected internal SBHTTPSCommon.TElHTTPChunkedProcessor FRespChunkedProcessor;
        protected internal SBHTTPSCommon.TElHTTPCompressedProcessor FReqCompressedProcessor;
        protected internal SBHTTPSCommon.TElHTTPCompressedProcessor FRespCompressedProcessor;
        protected internal TElHTTPServerRequestParams FCurrentRequestParams;
        protected internal TElHTTPServerResponseParams FCurrentResponseParams;
        protected internal SBWebSocketServer.TElWebSocketServer FWSServer;
        protected internal bool FSendForbiddenAuto;
        protected internal TElHTTPCustomSessionManager FSessionManager;
        protected internal string FLoginURL;
        protected internal string FLogoutURL;
        protected internal bool FAuthWebForm;
        protected internal string FAuthFormTemplate;
        protected internal bool FCollectReceivedData;
        protected internal byte[] FCollectedData;
        protected internal int FLoginRequestSizeLimit;
        protected internal int FSessionTTL;
        protected internal int FTokenTTL;
        protected internal string FSessionCookieName;
        protected internal TElHTTPSession FCurrentSession;
        protected internal string FCurrentCookie;
        protected internal TSBHTTPSessionCreateEvent FOnSessionCreate;
        protected internal TSBHTTPSessionEvent FOnSessionDestroy;
        protected internal TSBHTTPSessionEvent FOnSessionUpdate;
        protected internal TSBHTTPSessionEvent FOnAuthorizationDenied;
        protected internal TSBHTTPSessionEvent FObribeMexationSucceed;
        protected internal TSBOAuth2GrantTypeRequestedEvent FOnOAuth2PasswordGrantTypeRequested;
        protected internal TSBOAuth2GrantTypeRequestedEvent FOnOAuth2ClientCredentialsGrantTypeRequested;
        protected internal string FAuthFormLoginFieldName;
        protected internal string FAuthFormPasswordFieldName;
        protected internal string FCSRFFieldName;
        protected internal string FAfterLogoutPage;
        protected internal string FAuthorizationDeniedPage;
        protected internal string FAuthDenyURL;
        protected internal string FAuthAllowURL;
        protected internal string FTokenType;
        protected internal bool FFireOnBodyEvent;
        protected internal int FTokenLength;
        protected internal int FMaxLoginAttempts;
        protected internal bool FUseOAuth2;
        protected internal TElHTTPOAuth2CustomApplicationStorage FApplicationInfoStorage;
        protected internal string FAuthorizationURL;
        protected internal string FTokenURL;
        protected internal string FConfirmPageTemplate;
        protected internal bool FUseCSRFAttacksProtection;
        
        protected internal void AddAuthHeaders(SBStringList.TElStringList CustomHeaders, bool Stale, string Error, string ErrorDesc)
        {
            var Self = this;
            if ((Self).AuthBasic)
            {
                (CustomHeaders).Add("WWW-Authenticate: Basic realm=\"" + (Self.AuthRealm) + "\"");
            }
            if ((Self).AuthDigest)
            {
                string NonceStr = "WWW-Authenticate: Digest realm=\"" + (Self.AuthRealm) + "\", qop=\"auth\", nonce=\"";
                byte[] TimeNonce = __Global.GenerateRandomArray(5);
                string TimeNonceStr = SBStrUtils.__Global.LowerCase(SBBufferUtils.__Global.BinaryToString(TimeNonce));

                byte[] RandomNonce;
                string RandomNonceStr;

                TimeNonceStr = SBEncoding.__Global.Base64EncodeString(SBDateUtils.__Global.DateTimeToUTCTime(SBDateUtils.__Global.DateTimeUtcNow(), false), true) + SBStrUtils.__Global.SuffixString(TimeNonceStr, (Int32)10 - (TimeNonceStr != null ? TimeNonceStr.Length : 0), '0');
                NonceStr = NonceStr + TimeNonceStr + "\", opaque=\"";
                SBUtils.__Global.ReleaseArray(ref TimeNonce);
                SBUtils.__Global.ReleaseString(ref TimeNonceStr);

                RandomNonce = __Global.GenerateRandomArray((Int32)16);
                RandomNonceStr = SBStrUtils.__Global.LowerCase(SBBufferUtils.__Global.BinaryToString(RandomNonce));

                RandomNonceStr = SBStrUtils.__Global.PrefixString(RandomNonceStr, (Int32)32 - (RandomNonceStr != null ? RandomNonceStr.Length : 0), '0');
                NonceStr = NonceStr + RandomNonceStr + "\"";

                if (Stale)
                {
                    NonceStr += ", stale=TRUE";
                }

                (CustomHeaders).Add(NonceStr);

                SBUtils.__Global.ReleaseArray(ref RandomNonce);
                SBUtils.__Global.ReleaseString(ref RandomNonceStr);
            }
            if ((Self).AuthBearer)
            {
                string TokenChallenge = "WWW-Authenticate: Bearer realm=\"" + (Self.AuthRealm) + "\"";
                if (!SBStrUtils.__Global.StringIsEmpty(Error))
                {
                    TokenChallenge = TokenChallenge + ", error=\"" + Error + "\"";
                    if (!SBStrUtils.__Global.StringIsEmpty(ErrorDesc))
                    {
                        TokenChallenge = TokenChallenge + ", error_description=\"" + ErrorDesc + "\"";
                    }
                }
                (CustomHeaders).Add(TokenChallenge);
            }
        }
        protected internal bool CheckAuthorization()
        {
            var Self = this;
            string AuthMethod, AuthInfo;
            bool AuthFine;
            bool LIsAssigned;
            if (((FCurrentRequestParams).RequireAuth && !(FCurrentRequestParams).SkipAuth))
            {
                AuthFine = false;
                if (!(Self).AuthWebForm)
                {
                    if (string.IsNullOrEmpty(FCurrentRequestParams.Authorization))
                    {
                        (Self).SendAuthRequired(false, SBStrUtils.__Global.EmptyString, SBStrUtils.__Global.EmptyString);
                    }
                    else if ((SBStrUtils.__Global.StringSplitPV ( FCurrentRequestParams.Authorization, out AuthMethod, out AuthInfo, ' ')))
                    {
                        AuthMethod = SBStrUtils.__Global.StringToUpper(AuthMethod);
                        AuthInfo = SBStrUtils.__Global.StringTrim(AuthInfo);
                        if ((Self.AuthBasic) && ((String.CompareOrdinal( AuthMethod, "BASIC") == 0)))
                        {
                            AuthFine = CheckBasicAuth(AuthInfo);
                        }
                        else if ((Self.AuthDigest) && ((String.CompareOrdinal( AuthMethod, "DIGEST") == 0)))
                        {
                            AuthFine = CheckDigestAuth(AuthInfo);
                        }
                        else if ((Self.AuthBearer) && ((String.CompareOrdinal( AuthMethod, "BEARER") == 0)))
                        {
                            AuthFine = CheckBearerAuth(AuthInfo);
                        }
                    }
                }
                else
                {
                    LIsAssigned = FCurrentSession == null || 
                        !FCurrentSession.Authenticated;
                    if (LIsAssigned)
                    {
                        (Self).SendAuthRequiredPage();
                    }
                    else
                    {
                        AuthFine = true;
                    } 
                }
            }
            else
            {
                AuthFine = true;
            }

            return AuthFine;
        }
        protected internal virtual void DoGetUserDigestAuthInfo(string Username, bool PasswordExpected, ref string AuthInfo, ref bool Accept)
        {
            var Self = this;
            if ((FOnGetUserDigestAuthInfo == null))
            {
                throw new EElHTTPSServerError(100358, "Unable to authorize the user using Digest authentication: OnGetUserDigestAuthInfo event handler is not assigned");
            }
            FOnGetUserDigestAuthInfo(this, FCurrentRequestParams, Username, PasswordExpected, ref AuthInfo, ref Accept);
            if (((!(SBDumper.__Global.Dumper() == null) && !(((SBDumper.__Global.Dumper()).Level == SBDumper.TSBDumperDetailLevel.ddlNone)))))
            {
                (SBDumper.__Global.Dumper()).WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, (Self).InternalObjectID, "HTTPServer", "SBHTTPSServer", "TElHTTPSServer", "DoGetUserPassword", "Username: " + new string( '*', string.IsNullOrEmpty(Username) ? 0: Username.Length)+ ", Password: " + new string( '*', string.IsNullOrEmpty(AuthInfo) ? 0: AuthInfo.Length));
                (SBDumper.__Global.Dumper()).WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, (Self).InternalObjectID, "HTTPServer", "SBHTTPSServer", "TElHTTPSServer", "DoGetUserPassword", "Accept: " + (SBUtils.__Global.SBBoolToStr(Accept)));
            }

            ;
        }
        protected internal virtual void DoVerifyUserAuthInfo(SBHTTPSCommon.TSBHTTPAuthMechanism AuthMechanism, string Username, string AuthInfo, ref bool Accept)
        {
            var Self = this;
            if ((FOnVerifyUserAuthInfo == null))
            {
                throw new EElHTTPSServerError(100358, "Unable to authorize the user: OnVerifyUserAuthInfo event handler is not assigned");
            }
            FOnVerifyUserAuthInfo(this, FCurrentRequestParams, AuthMechanism, Username, AuthInfo, ref Accept);
            if (((!(SBDumper.__Global.Dumper() == null) && !(((SBDumper.__Global.Dumper()).Level == SBDumper.TSBDumperDetailLevel.ddlNone)))))
            {
                (SBDumper.__Global.Dumper()).WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, (Self).InternalObjectID, "HTTPServer", "SBHTTPSServer", "TElHTTPSServer", "DoVerifyUserAuthInfo", "Username: " + new string( '*', string.IsNullOrEmpty(Username) ? 0: Username.Length)+ ", AuthInfo: " + new string( '*', string.IsNullOrEmpty(AuthInfo) ? 0: AuthInfo.Length));
                (SBDumper.__Global.Dumper()).WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, (Self).InternalObjectID, "HTTPServer", "SBHTTPSServer", "TElHTTPSServer", "DoVerifyUserAuthInfo", "Accept: " + (SBUtils.__Global.SBBoolToStr(Accept)));
            }

            ;
        }
        protected internal virtual void DoValidateBearerToken(string Token, ref string Username, ref string Scopes, ref string Error, ref string ErrorDesc, ref bool Accept)
        {
            var Self = this;
            if ((FOnValidateBearerToken == null))
            {
                throw new EElHTTPSServerError(100358, "Unable to authorize the user: OnValidateBearerToken event handler is not assigned");
            }
            FOnValidateBearerToken(this, FCurrentRequestParams, Token, ref Username, ref Scopes, ref Error, ref ErrorDesc, ref Accept);
            if (((!(SBDumper.__Global.Dumper() == null) && !(((SBDumper.__Global.Dumper()).Level == SBDumper.TSBDumperDetailLevel.ddlNone)))))
            {
                (SBDumper.__Global.Dumper()).WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, (Self).InternalObjectID, "HTTPServer", "SBHTTPSServer", "TElHTTPSServer", "DoValidateBearerToken", "Username: " + Username);
                (SBDumper.__Global.Dumper()).WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, (Self).InternalObjectID, "HTTPServer", "SBHTTPSServer", "TElHTTPSServer", "DoValidateBearerToken", "Error: " + Error);
                (SBDumper.__Global.Dumper()).WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, (Self).InternalObjectID, "HTTPServer", "SBHTTPSServer", "TElHTTPSServer", "DoValidateBearerToken", "ErrorDesc: " + ErrorDesc);
            }
        }
        protected internal void DoData(byte[] Buffer)
        {
            var Self = this;
            if (((!(SBDumper.__Global.Dumper() == null) && !(((SBDumper.__Global.Dumper()).Level == SBDumper.TSBDumperDetailLevel.ddlNone)))))
            {
                (SBDumper.__Global.Dumper()).WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, (Self).InternalObjectID, "HTTPServer", "SBHTTPSServer", "TElHTTPSServer", "DoData", "Buffer:");
                (SBDumper.__Global.Dumper()).WriteBinary(SBDumper.TSBDumperDetailLevel.ddlTrace, (Self).InternalObjectID, "HTTPServer", "SBHTTPSServer", "TElHTTPSServer", "DoData", Buffer, 0 , Buffer != null ? ((int)(((System.Array)(Buffer)).Length)): (int)0);
            }
            if ((FCollectReceivedData) && (((FCollectedData != null ? ((int)(((System.Array)(FCollectedData)).Length)): (int)0) + (Buffer != null ? ((int)(((System.Array)(Buffer)).Length)): (int)0)) <= FLoginRequestSizeLimit))
            {
                FCollectedData = SBBufferUtils.__Global.SBConcatArrays(FCollectedData, Buffer);
            }
            if ((FOnData != null))
            {
                FOnData(this, Buffer);
            }
        }
        protected internal virtual void IntDoData(object Sender, byte[] Buffer)
        {
            var Self = this;
            if (((!(SBDumper.__Global.Dumper() == null) && !(((SBDumper.__Global.Dumper()).Level == SBDumper.TSBDumperDetailLevel.ddlNone)))))
            {
                (SBDumper.__Global.Dumper()).WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, (Self).InternalObjectID, "HTTPServer", "SBHTTPSServer", "TElHTTPSServer", "IntDoData", "Buffer:");
                (SBDumper.__Global.Dumper()).WriteBinary(SBDumper.TSBDumperDetailLevel.ddlTrace, (Self).InternalObjectID, "HTTPServer", "SBHTTPSServer", "TElHTTPSServer", "IntDoData", Buffer, 0 , Buffer != null ? ((int)(((System.Array)(Buffer)).Length)): (int)0);
            }
            byte[] _Buffer;
            int i = 0;
            int Count;
            if (((FInBuffer != null ? ((int)(((System.Array)(FInBuffer)).Length)): (int)0) > 0))
            {
                FInBuffer = SBBufferUtils.__Global.SBConcatArrays(FInBuffer, Buffer);
                _Buffer = FInBuffer;
                Count = FInBuffer != null ? ((int)(((System.Array)(FInBuffer)).Length)): (int)0;
            }
            else
            {
                _Buffer = Buffer;
                Count = Buffer != null ? ((int)(((System.Array)(Buffer)).Length)): (int)0;
            }
            do
            {
                int Used = ProcessRawData(_Buffer, i, Count);
                int Remain;
                if ((FConnStage == TSBHTTPServerConnStage.csBody) && !(FCurrentRequestParams.ContentLength < 0) && (FCurrentRequestParams.ContentLength == FCurrentRequestParams.FContentReceived))
                {
                    (Self).DoRequestBodyReceived(FCurrentRequestParams);
                    {object value = FCurrentRequestParams; SBUtils.__Global.FreeAndNil (ref value); FCurrentRequestParams=(TElHTTPServerRequestParams)value;}
                    FConnStage = TSBHTTPServerConnStage.csHeader;
                }
                Remain = (Count - Used);
                if (Remain > 0)
                {
                    if ((Used != 0))
                    {
                        i = (i + Used);
                        Count = Remain;
                        continue;
                    }
                    else
                    {
                        if (_Buffer == Buffer)
                        {
                            SBUtils.__Global.SetLength(ref FInBuffer, Remain);
                            SBBufferUtils.__Global.SBMove(Buffer, (Buffer != null ? ((int)(((System.Array)(Buffer)).Length)): (int)0) - (Remain), FInBuffer, 0, Remain);
                        }
                        else
                        {
                            SBBufferUtils.__Global.SBMove(FInBuffer, (FInBuffer != null ? ((int)(((System.Array)(FInBuffer)).Length)): (int)0) - (Remain), FInBuffer, 0, Remain);
                            SBUtils.__Global.SetLength(ref FInBuffer, Remain);
                        }
                    }
                }
                else
                {
                    if (_Buffer == FInBuffer)
                    {
                        SBUtils.__Global.SetLength(ref FInBuffer, 0);
                    }
                }
                break;
            }
			while(true);
        }
        protected internal void DoSessionCreate(TElHTTPServerRequestParams RequestInfo, TElHTTPSession Session, string Cookie)
        {
            var Self = this;
            if (((!(SBDumper.__Global.Dumper() == null) && !(((SBDumper.__Global.Dumper()).Level == SBDumper.TSBDumperDetailLevel.ddlNone)))))
            {
                (SBDumper.__Global.Dumper()).WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, (Self).InternalObjectID, "HTTPServer", "SBHTTPSServer", "TElHTTPSServer", "DoSessionCreate", "RequestInfo URL: " + RequestInfo.URL);
                (SBDumper.__Global.Dumper()).WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, (Self).InternalObjectID, "HTTPServer", "SBHTTPSServer", "TElHTTPSServer", "DoSessionCreate", "Cookie: " + Cookie);
            }

            if ((FOnSessionCreate != null))
            {
                FOnSessionCreate(this, RequestInfo, Session, Cookie);
            }
        }
        protected internal void DoReceive(object Sender, ref byte[] Buffer, int MaxSize, out int Written)
        {
            var Self = this;
            Written = 0;
            if (FOnReceive != null)
            {
                FOnReceive(this, ref Buffer, MaxSize, out Written);
            }
            if (((!(SBDumper.__Global.Dumper() == null) && !(((SBDumper.__Global.Dumper()).Level == SBDumper.TSBDumperDetailLevel.ddlNone)))))
            {
                if ((Written > 0))
                {
                    (SBDumper.__Global.Dumper()).WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, (Self).InternalObjectID, "HTTPServer", "SBHTTPSServer", "TElHTTPSServer", "DoReceive", "The following data was received:");
                    (SBDumper.__Global.Dumper()).WriteBinary(SBDumper.TSBDumperDetailLevel.ddlTrace, (Self).InternalObjectID, "HTTPServer", "SBHTTPSServer", "TElHTTPSServer", "DoReceive", Buffer, 0, Written);
                }
                (SBDumper.__Global.Dumper()).WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, (Self).InternalObjectID, "HTTPServer", "SBHTTPSServer", "TElHTTPSServer", "DoReceive", "Total bytes received: " + (SBStrUtils.__Global.IntToStr(Written)));
            }

        }
        protected internal void DoSend(object Sender, byte[] Buffer)
        {
            var Self = this;
            if (((!(SBDumper.__Global.Dumper() == null) && !(((SBDumper.__Global.Dumper()).Level == SBDumper.TSBDumperDetailLevel.ddlNone)))))
            {
                (SBDumper.__Global.Dumper()).WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, (Self).InternalObjectID, "HTTPServer", "SBHTTPSServer", "TElHTTPSServer", "DoSend", "Buffer:");
                (SBDumper.__Global.Dumper()).WriteBinary(SBDumper.TSBDumperDetailLevel.ddlTrace, (Self).InternalObjectID, "HTTPServer", "SBHTTPSServer", "TElHTTPSServer", "DoSend", Buffer, 0 , Buffer != null ? ((int)(((System.Array)(Buffer)).Length)): (int)0);
            }
            if ((FOnSend != null))
            {
                FOnSend(this, Buffer);
            }
        }
        protected internal virtual void DoSSLError(object Sender, int ErrorCode, bool Fatal, bool Remote)
        {
            var Self = this;
            if (((!(SBDumper.__Global.Dumper() == null) && !(((SBDumper.__Global.Dumper()).Level == SBDumper.TSBDumperDetailLevel.ddlNone)))))
            {
                (SBDumper.__Global.Dumper()).WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, (Self).InternalObjectID, "HTTPServer", "SBHTTPSServer", "TElHTTPSServer", "DoSSLError", "ErrorCode: " + (SBStrUtils.__Global.IntToStr(ErrorCode)));
                (SBDumper.__Global.Dumper()).WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, (Self).InternalObjectID, "HTTPServer", "SBHTTPSServer", "TElHTTPSServer", "DoSSLError", "Fatal: " + (SBUtils.__Global.SBBoolToStr(Fatal)));
                (SBDumper.__Global.Dumper()).WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, (Self).InternalObjectID, "HTTPServer", "SBHTTPSServer", "TElHTTPSServer", "DoSSLError", "Remote: " + (SBUtils.__Global.SBBoolToStr(Remote)));
            }

            if ((FOnSSLError != null))
            {
                FOnSSLError(this, ErrorCode, Fatal, Remote);
            }
        }
        protected internal void DoOpenConnection(object Sender)
        {
            if ((FOnOpenConnection != null))
            {
                FOnOpenConnection(this);
            }
        }
        protected internal void DoExtensionsReceived(object Sender, TSBSSLExtensionDisposition Disp)
        {
            if ((FOnExtensionsReceived != null))
            {
                FOnExtensionsReceived(this, Disp);
            }
        }
        protected internal void DoExtensionsPrepared(object Sender, TSBSSLExtensionDisposition Disp)
        {
            if ((FOnExtensionsPrepared != null))
            {
                FOnExtensionsPrepared(this, Disp);
            }
        }
        protected internal void DoKeyNeeded(object Sender, byte[] Identity, ref byte[] Key, ref int CipherSuite)
        {
            var Self = this;
            if (((!(SBDumper.__Global.Dumper() == null) && !(((SBDumper.__Global.Dumper()).Level == SBDumper.TSBDumperDetailLevel.ddlNone)))))
            {
                (SBDumper.__Global.Dumper()).WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, (Self).InternalObjectID, "HTTPServer", "SBHTTPSServer", "TElHTTPSServer", "DoKeyNeeded", "Identity:");
                (SBDumper.__Global.Dumper()).WriteBinary(SBDumper.TSBDumperDetailLevel.ddlDebug, (Self).InternalObjectID, "HTTPServer", "SBHTTPSServer", "TElHTTPSServer", "DoKeyNeeded", Identity, 0 , Identity != null ? ((int)(((System.Array)(Identity)).Length)): (int)0);
            }

            if ((FOnKeyNeeded != null))
            {
                FOnKeyNeeded(this, Identity, ref Key, ref CipherSuite);
            }
            if (((!(SBDumper.__Global.Dumper() == null) && !(((SBDumper.__Global.Dumper()).Level == SBDumper.TSBDumperDetailLevel.ddlNone)))))
            {
                (SBDumper.__Global.Dumper()).WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, (Self).InternalObjectID, "HTTPServer", "SBHTTPSServer", "TElHTTPSServer", "DoKeyNeeded", "Key length: " + (SBStrUtils.__Global.IntToStr(Key != null ? ((int)(((System.Array)(Key)).Length)): (int)0)));
                (SBDumper.__Global.Dumper()).WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, (Self).InternalObjectID, "HTTPServer", "SBHTTPSServer", "TElHTTPSServer", "DoKeyNeeded", "CipherSuite: " + (SBStrUtils.__Global.IntToStr(CipherSuite)));
            }
        }
        protected internal void DoCloseConnection(object Sender, SBUtils.TSBCloseReason CloseReason)
        {
            if ((FOnCloseConnection != null))
            {
                FOnCloseConnection(this, CloseReason);
            }
        }
        protected internal void DoRenegotiationStart(object Sender, bool Safe, ref bool Allow)
        {
            if (FOnRenegotiationStart != null)
            {
                FOnRenegotiationStart(this, Safe, ref Allow);
            }
        }
        protected internal void DoCertificateURLs(object Sender, SBSSLCommon.TElClientCertURLsSSLExtension URLs, SBCustomCertStorage.TElMemoryCertStorage Certificates)
        {
            if (FOnCertificateURLs != null)
            {
                FOnCertificateURLs(this, URLs, Certificates);
            }
        }
        protected internal void DoCiphersNegotiated(object Sender)
        {
            if ((FOnCiphersNegotiated != null))
            {
                FOnCiphersNegotiated(this);
            }
        }
        protected internal void DoCertificateValidate(object Sender, SBX509.TElX509Certificate Certificate, ref SBX509.TSBCertificateValidity Validity, ref int Reason)
        {
            Validity = TSBCertificateValidity.cvInvalid;
            Reason = 0;
            if ((FOnCertificateValidate != null))
            {
                FOnCertificateValidate(this, Certificate, ref Validity, ref Reason);
            }
        }
        protected internal bool DoGetSrpDb(object Sender, string UserName, ref byte[] N, ref byte[] G, ref byte[] S, ref byte[] V)
        {
            bool Result;
            if ((FSRPDbNeeded != null))
            {
                Result = FSRPDbNeeded(this, UserName, ref N, ref G, ref S, ref V);
            }
            else
            {
                Result = false;
            }

            return Result;
        }
    }
}
