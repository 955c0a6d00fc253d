namespace SBGoogleDriveDataStorage {
    #pragma warning disable 1573, 1591
    using System;
    using System.ComponentModel;
    
    using SBDataStorage;
    using SBFSDataStorage;
    using SBUIntDynArray;
    using SBHTTPSClient;
    using SBURL;
    using SBHashFunction;
    using SBHTTPCommon;
    using SBBinaryTreeU;
    using SBBinaryTreeUA;
    using SBHTTPDigestAuthentication;
    using SBAuthCommon;
    using SBWebOAuth2;
    using SBJSON;
    using SBSimpleBinaryTreeP;
    using SBSimpleBinaryTreeI;
    using SBQuickSortP;
    using SBGoogleDriveCommon;
    using SBSimpleBinaryTreeU;
    using SBWebDAVCommon;
    using SBWebAuth;
    using SBBinaryTreeUAP;
    using SBTypes;
    using SBGoogleDriveIndexer;
    using SBWebDAVIndexer;
    using SBAzureBlobDataStorage;
    using SBConstants;
    using SBStrUtils;
    using SBMIMEUtils;
    using SBUtilsCore;
    using SBURLUtils;
    using SBUtils;
    using SBDateTime;
    using SBEncoding;
    using SBXMLDefs;
    using SBXMLParser;
    using SBX509;
    using SBDNUtils;
    using SBRDN;
    using SBUTF8;
    using SBPKCS7Utils;
    using SBASN1Tree;
    using SBASN1;
    using SBPEM;
    using SBHex;
    using SBSimpleStrParser;
    using SBDataStorageSEIA;
    using SBStrConv;
    using SBStrConst;
    using SBStrConvUnicode;
    using SBBase64;
    using SBAzureBlobCommon;
    using SBStreams;
    using SBHTTPConnectionPool;
    using SBASN1Indefinite;
    using SBAzureBlobIndexer;
    using SBPublicKeyCrypto;
    using SBSharedResource;
    using SBStringList;
    using SBHTTPSConsts;
    using SBConstantsISO639;
    using SBOID;
    using SBConstantsNames;
    using SBHTTPClient;
    using SBHTTPCustomClient;
    using SBInetConsts;
    using SBPDFCrypt;
    using SBMD;
    using SBMQTT;
    using SBMQTTBuffers;
    using SBHTTPConsts;
    using SBDataStorageCommon;
    using SBTCP6Consts;
    using SBTCP6Lib;
    using SBTCP6Utils;
    using SBMQTTConstants;
    using SBFM;
    using SBConstantsNamesU;
    using SBDLP;
    using SBDLPConstants;
    using SBCustomCertStorage;
    using SBCustomCertVerifier;
    using SBLDAPUtils;
    using SBRDNU;
    using SBUtilsU;
    using SBTCPConnectionPool;
    using SBCloudDataStorage;
    using SBCloudCommon;
    using SBDumper;
    using SBCryptoProv;
    using SBRSA;
    using SBOTPClient;
    using SBSessionPool;
    using SBNTPClient;
    using SBNTPConst;
    using SBSimpleDriveDataStorage;
    using SBSimpleDriveCommon;
    using SBSimpleDriveIndexer;
    using SBPlainTCP;
    using SBImplicitTLS;
    using SBImplicitWebSocket;
    using SBGoogleDriveDataStorageJWTAuth;
    using SBWebOAuth;
    using SBDataStorageGoogleJWT;
    using SBWinCertStorage;
    using SBWebSocket;

    /// <summary>
    /// A cloud-based data storage using the Drive v3 API.
    /// </summary>
    [SBTypes.PopulateAsyncMethods(true)]
    #if !DOTNETCORE
    [ToolboxItem(false)]
    #endif
    public partial class TElGoogleDriveDataStorage : SBDataStorage.TElCustomDataStorage {
        protected internal int PerformPost(string Url, SBJSON.TElJsonObject Info, byte[] Data, bool AllowEmptyResponse, out SBJSON.TElJsonObject Response) {
            TElGoogleDriveDataStorage SELF = this;
            if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlOff) {
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, SELF.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "PerformPost", "Url: " + Url);
                if (Info != null) SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, SELF.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "PerformPost", "Info: " + Info.Text);
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, SELF.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "PerformPost", "Data:");
                SBDumper.__Global.Dumper.WriteBinary(SBDumper.TSBDumperDetailLevel.ddlTrace, SELF.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "PerformPost", Data, 0, (Data != null) ? (Data.Length) : 0);
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, SELF.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "PerformPost", "AllowEmptyResponse: " + SBUtils.__Global.SBBoolToStr(AllowEmptyResponse));
            }
            SELF.CheckTransport();
            Response = null;
            SBStreams.__Global.StreamClear(FHttpOutput);
            System.IO.MemoryStream Prefix = new System.IO.MemoryStream();
            int Result;
            try {
                string Boundary = SBUtils.__Global.GenerateGUID();
                Boundary = SBStrUtils.__Global.StringSubstring(Boundary, 1, ((Boundary) != null ? (Boundary.Length) : 0) - 2);
                SBStreams.__Global.StreamWriteLn(Prefix, SBStrUtils.__Global.EmptyString);
                SBStreams.__Global.StreamWriteLn(Prefix, "--" + Boundary);
                SBStreams.__Global.StreamWriteLn(Prefix, "Content-Type: application/json; charset=utf-8");
                SBStreams.__Global.StreamWriteLn(Prefix, SBStrUtils.__Global.EmptyString);
                Info.Write(Prefix);
                SBStreams.__Global.StreamWriteLn(Prefix, SBStrUtils.__Global.EmptyString);
                SBStreams.__Global.StreamWriteLn(Prefix, "--" + Boundary);
                string ObjectMimeType = Info.GetStringValue("mimeType", SBStrUtils.__Global.EmptyString);
                if (SBStrUtils.__Global.StringIsEmpty(ObjectMimeType)) ObjectMimeType = "application/octet-stream";
                SBStreams.__Global.StreamWriteLn(Prefix, "Content-Type: " + ObjectMimeType);
                SBStreams.__Global.StreamWriteLn(Prefix, SBStrUtils.__Global.EmptyString);
                SBStreams.__Global.StreamWrite(Prefix, Data, 0, (Data != null) ? (Data.Length) : 0);
                SBStreams.__Global.StreamWriteLn(Prefix, SBStrUtils.__Global.EmptyString);
                SBStreams.__Global.StreamWriteLn(Prefix, "--" + Boundary + "--");
                SBStreams.__Global.SetStreamPosition(Prefix, 0);
                FHttpClient.RequestParameters.ContentType = "multipart/related; boundary=\"" + Boundary + "\"";
                Result = FHttpClient.Post(Url, Prefix, false);
            }
            finally{
                FHttpClient.RequestParameters.ContentType = SBStrUtils.__Global.EmptyString;
                FHttpClient.RequestParameters.IfMatch = SBStrUtils.__Global.EmptyString;
                object PrefixObj = Prefix;
                SBUtils.__Global.FreeAndNil(ref PrefixObj);
            }
            if (SBStreams.__Global.StreamSize(FHttpOutput) == 0) {
                if (AllowEmptyResponse) return Result;
                else throw new EElGoogleDriveDataStorageError(129069, "Empty server response received");
            }
            Response = SELF.ParseServerResponse();
            if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlOff) {
                if (Response != null) SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, SELF.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "PerformPost", "Response: " + Response.Text);
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, SELF.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "PerformPost", "Result: " + SBStrUtils.__Global.IntToStr(Result));
            }
            return Result;
        }
        protected internal SBJSON.TElJsonObject AboutGet(string Fields, TElGoogleDriveAccountInfo Info) {
            TElGoogleDriveDataStorage SELF = this;
            if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlOff) {
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, SELF.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "AboutGet", "Fields: " + Fields);
                if (Info != null) {
                    SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, SELF.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "AboutGet", "Info Name: " + Info.Name);
                    SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, SELF.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "AboutGet", "Info PermissionID: " + Info.PermissionID);
                    SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, SELF.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "AboutGet", "Info QuotaLimit: " + SBStrUtils.__Global.IntToStr(Info.QuotaLimit));
                    SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, SELF.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "AboutGet", "Info QuotaUsage: " + SBStrUtils.__Global.IntToStr(Info.QuotaUsage));
                    SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, SELF.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "AboutGet", "Info QuotaUsageInDrive: " + SBStrUtils.__Global.IntToStr(Info.QuotaUsageInDrive));
                }
            }
            string Url = "https://www.googleapis.com/drive/v3/about";
            if (!SBStrUtils.__Global.StringIsEmpty(Fields)) Url = Url + "?fields=" + SBEncoding.__Global.URLEncode(Fields);
            else Url += "?fields=" + "*";
            SBJSON.TElJsonObject Response;
            int Result = SELF.PerformGet(Url, false, out Response);
            if (Result != 200 && Response != null) SELF.RaiseServerError(Result, ref Response);
            if ((Info != null) && Response != null) {
                try {
                    Info.Load(Response, true);
                }
                finally{
                    object ResponseObj = Response;
                    SBUtils.__Global.FreeAndNil(ref ResponseObj);
                    Response = (SBJSON.TElJsonObject)ResponseObj;
                }
            }
            if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlOff) {
                if (Response != null) SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, SELF.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "AboutGet", "Result: " + Response.Text);
                if (Info != null) {
                    SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, SELF.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "AboutGet", "Info Name: " + Info.Name);
                    SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, SELF.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "AboutGet", "Info PermissionID: " + Info.PermissionID);
                    SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, SELF.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "AboutGet", "Info QuotaLimit: " + SBStrUtils.__Global.IntToStr(Info.QuotaLimit));
                    SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, SELF.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "AboutGet", "Info QuotaUsage: " + SBStrUtils.__Global.IntToStr(Info.QuotaUsage));
                    SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, SELF.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "AboutGet", "Info QuotaUsageInDrive: " + SBStrUtils.__Global.IntToStr(Info.QuotaUsageInDrive));
                }
            }
            return Response;
        }
        protected internal string CommentComposeUrl(string FileID, string CommentID, string AdditionalPath, string Fields) {
            TElGoogleDriveDataStorage SELF = this;
            if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlOff) {
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, SELF.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "CommentComposeUrl", "FileID: " + FileID);
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, SELF.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "CommentComposeUrl", "CommentID: " + CommentID);
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, SELF.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "CommentComposeUrl", "AdditionalPath: " + AdditionalPath);
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, SELF.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "CommentComposeUrl", "Fields: " + Fields);
            }
            string Result = SELF.FileComposeUrl(FileID, "/comments/" + SBEncoding.__Global.URLEncode(CommentID) + AdditionalPath, Fields);
            if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlOff) SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, SELF.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "CommentComposeUrl", "Result: " + Result);
            return Result;
        }
        protected internal void CommentDelete(string FileID, string CommentID) {
            TElGoogleDriveDataStorage SELF = this;
            if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlOff) {
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, SELF.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "CommentDelete", "FileID: " + FileID);
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, SELF.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "CommentDelete", "CommentID: " + CommentID);
            }
            string URI = SELF.CommentComposeUrl(FileID, CommentID, SBStrUtils.__Global.EmptyString, SBStrUtils.__Global.EmptyString);
            SBJSON.TElJsonObject Response;
            int Result = SELF.PerformDelete(URI, true, out Response);
            if (Result != 204) SELF.RaiseServerError(Result, ref Response);
            SBUtils.__Global.ReleaseString(ref URI);
        }
        protected internal SBJSON.TElJsonObject CommentGet(string FileID, string CommentID, bool IncludeDeleted, string Fields, TElGoogleDriveComment Obj) {
            TElGoogleDriveDataStorage SELF = this;
            if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlOff) {
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, SELF.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "CommentGet", "FileID: " + FileID);
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, SELF.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "CommentGet", "CommentID: " + CommentID);
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, SELF.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "CommentGet", "IncludeDeleted: " + SBUtils.__Global.SBBoolToStr(IncludeDeleted));
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, SELF.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "CommentGet", "Fields: " + Fields);
            }
            string Url = SELF.CommentComposeUrl(FileID, CommentID, SBStrUtils.__Global.EmptyString, Fields);
            if (IncludeDeleted) Url += "includeDeleted=" + "true";
            SBJSON.TElJsonObject Response;
            int Result = SELF.PerformGet(Url, false, out Response);
            if (Result != 200) SELF.RaiseServerError(Result, ref Response);
            if (Obj != null) {
                try {
                    Obj.Load(Response, false);
                }
                finally{
                    object ResponseObj = Response;
                    SBUtils.__Global.FreeAndNil(ref ResponseObj);
                    Response = (SBJSON.TElJsonObject)ResponseObj;
                }
            }
            if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlOff) {
                if (Response != null) SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, SELF.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "CommentGet", "Result: " + Response.Text);
            }
            return Response;
        }
        protected internal SBJSON.TElJsonObject CommentInsert(string FileID, string Content, string Fields) {
            TElGoogleDriveDataStorage SELF = this;
            if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlOff) {
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, SELF.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "CommentInsert", "FileID: " + FileID);
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, SELF.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "CommentInsert", "Content: " + Content);
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, SELF.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "CommentInsert", "Fields: " + Fields);
            }
            string Url = SELF.FileComposeUrl(FileID, "/comments", Fields);
            SBJSON.TElJsonObject Request = new SBJSON.TElJsonObject();
            SBJSON.TElJsonObject Response;
            try {
                Request.SetStringValue("kind", "drive#comment");
                Request.SetStringValue("content", Content);
                int Result = SELF.PerformPost(Url, Request, false, out Response);
                if (Result != 200) SELF.RaiseServerError(Result, ref Response);
            }
            finally{
                object RequestObj = Request;
                SBUtils.__Global.FreeAndNil(ref RequestObj);
            }
            if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlOff) {
                if (Response != null) SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, SELF.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "CommentInsert", "Result: " + Response.Text);
            }
            return Response;
        }
        protected internal SBJSON.TElJsonObject CommentList(string FileID, bool IncludeDeleted, System.DateTime UpdatedAfter, int MaxResults, string PageToken, string Fields) {
            TElGoogleDriveDataStorage SELF = this;
            if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlOff) {
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, SELF.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "CommentList", "FileID: " + FileID);
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, SELF.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "CommentList", "IncludeDeleted: " + SBUtils.__Global.SBBoolToStr(IncludeDeleted));
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, SELF.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "CommentList", "UpdatedAfter: " + SBDateUtils.__Global.DateTimeToString(UpdatedAfter));
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, SELF.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "CommentList", "MaxResults: " + SBStrUtils.__Global.IntToStr(MaxResults));
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, SELF.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "CommentList", "PageToken: " + PageToken);
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, SELF.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "CommentList", "Fields: " + Fields);
            }
            string Url = SELF.FileComposeUrl(FileID, "/comments", Fields);
            if (IncludeDeleted) Url += "includeDeleted=true" + "&";
            if (!SBDateUtils.__Global.IsEmptyDateTime(UpdatedAfter)) Url += "startModifiedTime=" + SBDateUtils.__Global.DateTimeToRFC3339(UpdatedAfter, false) + "&";
            if (MaxResults != 0) Url += "pageSize=" + SBStrUtils.__Global.IntToStr(MaxResults) + "&";
            if (!SBStrUtils.__Global.StringIsEmpty(PageToken)) Url += "pageToken=" + SBEncoding.__Global.URLEncode(PageToken) + "&";
            SBJSON.TElJsonObject Response;
            int Result = SELF.PerformGet(Url, false, out Response);
            if (Result != 200) SELF.RaiseServerError(Result, ref Response);
            SBUtils.__Global.ReleaseString(ref Url);
            if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlOff) {
                if (Response != null) SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, SELF.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "CommentList", "Result: " + Response.Text);
            }
            return Response;
        }
        protected internal SBJSON.TElJsonObject CommentUpdate(string FileID, string CommentID, string NewContent, string Fields, TElGoogleDriveComment Comment) {
            TElGoogleDriveDataStorage SELF = this;
            if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlOff) {
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, SELF.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "CommentUpdate", "FileID: " + FileID);
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, SELF.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "CommentUpdate", "CommentID: " + CommentID);
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, SELF.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "CommentUpdate", "NewContent: " + NewContent);
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, SELF.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "CommentUpdate", "Fields: " + Fields);
            }
            string Url = SELF.CommentComposeUrl(FileID, CommentID, SBStrUtils.__Global.EmptyString, Fields);
            SBJSON.TElJsonObject Request = new SBJSON.TElJsonObject();
            SBJSON.TElJsonObject Response;
            try {
                Request.SetStringValue("content", NewContent);
                int Result = SELF.PerformPatch(Url, Request, false, out Response);
                if (Result != 200) SELF.RaiseServerError(Result, ref Response);
            }
            finally{
                object RequestObj = Request;
                SBUtils.__Global.FreeAndNil(ref RequestObj);
            }
            if (Comment != null) {
                try {
                    Comment.Load(Response, true);
                }
                finally{
                    object ResponseObj = Response;
                    SBUtils.__Global.FreeAndNil(ref ResponseObj);
                    Response = (SBJSON.TElJsonObject)ResponseObj;
                }
            }
            if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlOff) {
                if (Response != null) SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, SELF.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "CommentUpdate", "Result: " + Response.Text);
            }
            return Response;
        }
        protected internal string FileComposeUrl(string FileID, string AdditionalPath, string Fields) {
            TElGoogleDriveDataStorage SELF = this;
            if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlOff) {
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, SELF.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "FileComposeUrl", "FileID: " + FileID);
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, SELF.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "FileComposeUrl", "AdditionalPath: " + AdditionalPath);
                SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, SELF.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "FileComposeUrl", "Fields: " + Fields);
            }
            string Result;
            if (SBStrUtils.__Global.StringIsEmpty(FileID)) Result = "https://www.googleapis.com/drive/v3/files/root";
            else Result = "https://www.googleapis.com/drive/v3/files/" + SBEncoding.__Global.URLEncode(FileID);
            if (SBStrUtils.__Global.StringIsEmpty(AdditionalPath)) Result += "?";
            else Result = Result + AdditionalPath + "?";
            if (!SBStrUtils.__Global.StringIsEmpty(Fields)) Result = Result + "fields=" + SBEncoding.__Global.URLEncode(Fields) + "&";
            else Result = Result + "fields=" + SBEncoding.__Global.URLEncode("*") + "&";
            if (SBDumper.__Global.Dumper != null && SBDumper.__Global.Dumper.Level != SBDumper.TSBDumperDetailLevel.ddlOff) SBDumper.__Global.Dumper.WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, SELF.InternalObjectID, "Cloud", "SBGoogleDriveDataStorage", "TElGoogleDriveDataStorage", "FileComposeUrl", "Result: " + Result);
            return Result;
        }
    }
}
