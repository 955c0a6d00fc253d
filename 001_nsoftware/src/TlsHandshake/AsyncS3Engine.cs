using System;
using System.Threading.Tasks;

namespace TlsHandshake {
	// The engine the asynchronous S3 client (SmppComponent) calls, written from its calls. The shipped
	// StorageListingHandler stands on S3ClientBase > AsyncXPathNavigator > TransferOperation > HttpConnection, which do
	// not build, so this drives the built CertificateTools.ServiceListHandler (the sync S3 engine; each call below is the
	// one the sync component, LicensedComponent, makes for the same property or method) and relays its events to
	// IFragmentEvents.
	internal class AsyncS3Engine : LicenseChecker, CertificateTools.IFragmentListener {
		private readonly IFragmentEvents component;
		private readonly CertificateTools.ServiceListHandler s3;

		internal AsyncS3Engine(object owner, object context) : base(owner) {
			component = owner as IFragmentEvents;
			s3 = new CertificateTools.ServiceListHandler(this, context);
		}

		public new string GetCharset() { return s3.GetCharset(); }
		public new object GetSyncRoot() { return s3.GetSyncRoot(); }
		public new void SetSyncRoot(object value) { s3.SetSyncRoot(value); }
		public new void SetProductName(string value) { s3.SetProductName(value); }
		public new void SetBuildNumber(string value) { s3.SetBuildNumber(value); }
		// An exception of an event handler ends the running call, as in the sync engine.
		public new void SetEventError(MailException e) { s3.SetEventError(new CertificateTools.NativeException(e, e.GetErrorCode(), e.Message)); }

		// Properties, in the component's order; the comment gives the component's property where the names differ.
		public string GetKey() { return s3.GetAccessKeyId(); }                                      // AccessKey
		public void SetKey(string value) { Run(() => s3.SetAccessKeyId(value)); }
		public int GetRetryCount() { return s3.GetAclMode(); }                                      // AccessPolicy
		public void SetRetryCount(int value) { Run(() => s3.SetAclMode(value)); }
		public string GetBucketName() { return s3.GetBucketName(); }
		public void SetBucketName(string value) { Run(() => s3.SetBucketName(value)); }
		public Asn1Support.ObjectList GetHeaders() { return s3.GetBucketEntries(); }                // Buckets
		public int GetCompressionMethod() { return s3.GetCompressionMethod(); }
		public void SetCompressionMethod(int value) { Run(() => s3.SetCompressionMethod(value)); }
		public string GetSessionToken() { return s3.GetContentDisposition(); }                      // ContentDisposition
		public void SetSessionToken(string value) { Run(() => s3.SetContentDisposition(value)); }
		public string GetServiceName() { return s3.GetContentType2(); }                             // ContentType
		public void SetServiceName(string value) { Run(() => s3.SetContentType2(value)); }
		public int GetEncryptionAlgorithm() { return s3.GetEncryptionAlgorithm(); }
		public void SetEncryptionAlgorithm(int value) { Run(() => s3.SetEncryptionAlgorithm(value)); }
		public string GetEncryptionPassword() { return s3.GetEncryptionPassword(); }
		public void SetEncryptionPassword(string value) { Run(() => s3.SetEncryptionPassword(value)); }
		public CertificateTools.FirewallSettings GetFirewall() { return s3.GetFirewall(); }
		public void SetFirewall(CertificateTools.FirewallSettings value) { Run(() => s3.SetFirewall(value)); }
		public int GetFollowRedirects() { return s3.GetFollowRedirects(); }
		public void SetFollowRedirects(int value) { Run(() => s3.SetFollowRedirects(value)); }
		public bool IsIdle() { return s3.IsIdle(); }
		public string GetLocalFile() { return s3.GetLocalFile(); }
		public void SetLocalFile(string value) { Run(() => s3.SetLocalFile(value)); }
		public string GetLocalHost() { return s3.GetLocalHost(); }
		public void SetLocalHost(string value) { Run(() => s3.SetLocalHost(value)); }
		public Asn1Support.ObjectList GetCustomHeaders() { return s3.GetMetadataHeaders(); }        // Metadata
		public byte[] GetContentBytes() { return s3.GetFileBytes(); }                               // ObjectData, ObjectDataB
		public void SetContentBytes(byte[] value) { Run(() => s3.SetFileBytes(value)); }
		public string GetContentType() { return s3.GetPrefixFilter(); }                             // ObjectDelimiter
		public void SetContentType(string value) { Run(() => s3.SetPrefixFilter(value)); }
		public string GetContentMd5() { return s3.GetContinuationToken(); }                         // ObjectMarker
		public void SetContentMd5(string value) { Run(() => s3.SetContinuationToken(value)); }
		public string GetCacheControl() { return s3.GetDelimiter(); }                               // ObjectPrefix
		public void SetCacheControl(string value) { Run(() => s3.SetDelimiter(value)); }
		public Asn1Support.ObjectList GetQueryParams() { return s3.GetObjectEntries(); }            // Objects
		public string GetAcl() { return s3.GetExtraHeaders(); }                                     // OtherHeaders
		public void SetAcl(string value) { Run(() => s3.SetExtraHeaders(value)); }
		public bool GetOverwrite() { return s3.GetOverwrite(); }
		public void SetOverwrite(bool value) { Run(() => s3.SetOverwrite(value)); }
		public Asn1Support.ObjectList GetParsedHeaders() { return s3.GetRequestHeaders(); }         // ParsedHeaders
		public string GetEncoding() { return s3.GetPartNumberMarker(); }                            // PartMarker
		public void SetEncoding(string value) { Run(() => s3.SetPartNumberMarker(value)); }
		public Asn1Support.ObjectList GetResponseHeaders() { return s3.GetPartEntries(); }          // Parts
		public CertificateTools.ProxyConfiguration GetProxy() { return s3.GetProxySettings(); }     // Proxy
		public void SetProxy(CertificateTools.ProxyConfiguration value) { Run(() => s3.SetProxySettings(value)); }
		public Asn1Support.ObjectList GetMetadataHeaders() { return s3.GetQueryParameters(); }      // QueryParams
		public string GetSignature() { return s3.GetRangeHeader(); }                                // Range
		public void SetSignature(string value) { Run(() => s3.SetRangeHeader(value)); }
		public string GetRegionOverride() { return s3.GetRegion(); }                                // Region
		public void SetRegion(string value) { Run(() => s3.SetRegion(value)); }
		public CertificateTools.Certificate2 GetSslAcceptServerCert() { return s3.GetAcceptServerCert(); }
		public void SetSslAcceptServerCert(CertificateTools.Certificate2 value) { Run(() => s3.SetAcceptServerCert(value)); }
		public CertificateTools.Certificate2 GetSslCert() { return s3.GetSSLCert(); }
		public void SetSslCert(CertificateTools.Certificate2 value) { Run(() => s3.SetSSLCert(value)); }
		public int GetSslProvider() { return s3.GetSSLProvider(); }
		public void SetSslProvider(int value) { Run(() => s3.SetSSLProvider(value)); }
		public CertificateTools.Certificate2 GetSslServerCert() { return s3.GetServerCert(); }
		public string GetSessionId() { return s3.GetSecretAccessKey(); }                            // SecretKey
		public void SetSessionId(string value) { Run(() => s3.SetSecretAccessKey(value)); }
		public int GetProviderIndex() { return s3.GetServiceProvider(); }                           // ServiceProvider
		public void SetProvider(int value) { Run(() => s3.SetServiceProvider(value)); }
		public long GetStartByte() { return s3.GetStartByte(); }
		public void SetStartByte(long value) { Run(() => s3.SetStartByte(value)); }
		public int GetTimeout() { return s3.GetTimeout(); }
		public void SetTimeout(int value) { Run(() => s3.SetTimeout(value)); }
		public bool GetUseHttps() { return s3.GetUseHttps(); }                                      // UseSSL
		public void SetUseHttps(bool value) { Run(() => s3.SetUseHttps(value)); }
		public bool GetAllowSignedUrls() { return s3.GetUseVirtualHosting(); }                      // UseVirtualHosting
		public void SetAllowSignedUrls(bool value) { Run(() => s3.SetUseVirtualHosting(value)); }
		public string GetProfile() { return s3.GetVersionId(); }                                    // VersionId
		public void SetProfile(string value) { Run(() => s3.SetVersionId(value)); }
		public string GetRole() { return s3.GetVersionListMarker(); }                               // VersionMarker
		public void SetRole(string value) { Run(() => s3.SetVersionListMarker(value)); }

		// Methods: each is named as the component calls it; the comment gives the component's method.
		public async Task PutObjectAsync(string objectName, string uploadId) { Run(() => s3.AbortMultipartUpload(objectName, uploadId)); } // AbortMultipartUpload
		public async Task CopyObjectAsync2(string name, string value) { Run(() => s3.AddMetadataHeader(name, value)); } // AddMetadata
		public async Task SetMetadataAsync(string name, string value) { Run(() => s3.AddQueryParameter(name, value)); } // AddQueryParam
		public async Task CreateBucketAsync(string objectName) { Run(() => s3.UploadObject(objectName)); } // AppendObject
		public async Task<bool> IsBucketEmptyAsync() { return Run(() => s3.CheckObjectExists()); }  // BucketExists
		public async Task<bool> CheckBucketExistsAsync2() { return Run(() => s3.GetVersioningEnabled()); } // CheckVersioningEnabled
		public async Task SetAclAsync(string objectName, string uploadId) { Run(() => s3.CompleteMultipartUpload(objectName, uploadId)); } // CompleteMultipartUpload
		public override async Task<string> ConfigAsync(string text) { return Run(() => s3.ApplyConfig(text)); } // Config
		public async Task UploadObjectAsync(string srcObjectName, string destBucket, string destObjectName) { Run(() => s3.CopyObject(srcObjectName, destBucket, destObjectName)); } // CopyObject
		public async Task UploadPartAsync(string srcObjectName, string destBucket, string destObjectName, int destPartNumber, string destUploadId) { Run(() => s3.CopyObjectPart(srcObjectName, destBucket, destObjectName, destPartNumber, destUploadId)); } // CopyPart
		public async Task CheckBucketExistsAsync() { Run(() => s3.CreateBucket()); }               // CreateBucket
		public async Task DeleteBucketAsync(string objectName) { Run(() => s3.PutObject(objectName)); } // CreateObject
		public async Task ListBucketsAsync() { Run(() => s3.DeleteBucket()); }                     // DeleteBucket
		public async Task GetBucketLocationAsync(string objectName) { Run(() => s3.DeleteObjectVersion(objectName)); } // DeleteObject
		public async Task ListObjectsAsync() { Run(() => s3.DeleteObjects()); }                    // DeleteObjects
		public async Task EnsureBucketAsync() { Run(() => s3.DisableVersioning()); }               // DisableVersioning
		public override async Task DoEventsAsync() { Run(() => s3.ProcessEvents()); }              // DoEvents
		public async Task FlushBufferAsync() { Run(() => s3.EnableVersioning()); }                 // EnableVersioning
		public async Task<string> GetBucketPolicyAsync() { return Run(() => s3.GetBucketLocation()); } // GetBucketLocation
		public async Task<string> ReadObjectTextAsync(string objectName, int expires) { return Run(() => s3.GetPresignedUrl(objectName, expires)); } // GetLink
		public async Task DeleteObjectAsync2(string objectName) { Run(() => s3.DownloadObject(objectName)); } // GetObject
		public async Task HeadObjectAsync2(string objectName) { Run(() => s3.FetchObjectMetadata(objectName)); } // GetObjectInfo
		public async Task ListPartsAsync(string objectName, string uploadId) { Run(() => s3.UploadRemainingParts(objectName, uploadId)); } // GetUploadStatus
		public async Task CommitAsync() { Run(() => s3.CancelRequest()); }                         // Interrupt
		public async Task ListMultipartUploadsAsync() { Run(() => s3.ListBuckets()); }             // ListBuckets
		public async Task GetBucketVersioningAsync() { Run(() => s3.ListUploadsPage()); }          // ListMultipartUploads
		public async Task ListVersionsAsync() { Run(() => s3.ListObjectsPage()); }                 // ListObjects
		public async Task CopyObjectAsync(string objectName, string uploadId) { Run(() => s3.ListParts(objectName, uploadId)); } // ListParts
		public async Task GetBucketCorsAsync() { Run(() => s3.ListVersionsPage()); }               // ListVersions
		public async Task FlushAsync() { Run(() => s3.Reset()); }                                  // Reset
		public async Task AbortAsync() { Run(() => s3.Abort2()); }                                 // ResetHeaders
		public async Task PutObjectTaggingAsync(string httpMethod, string objectName, string requestBody) { Run(() => s3.SendRawRequest(httpMethod, objectName, requestBody)); } // SendCustomRequest
		public async Task SetDownloadStreamAsync(Common.StreamAdapter stream) { Run(() => s3.SetDownloadStream2(ToByteStream(stream))); } // SetDownloadStream
		public async Task SetUploadStreamAsync(Common.StreamAdapter stream) { Run(() => s3.SetUploadStream2(ToByteStream(stream))); }   // SetUploadStream
		public async Task<string> GetObjectTextAsync(string objectName) { return Run(() => s3.InitiateMultipartUpload(objectName)); } // StartMultipartUpload
		public async Task GetBucketNotificationAsync() { Run(() => s3.GetBucketAcl()); }           // UpdateBucketACL
		public async Task DeleteBucketPolicyAsync(string objectName) { Run(() => s3.SetObjectAcl(objectName)); } // UpdateObjectACL
		public async Task PutBucketPolicyAsync(string objectName, int partNumber, string uploadId) { Run(() => s3.UploadPart(objectName, partNumber, uploadId)); } // UploadPart
		public override void Dispose(bool disposing) { s3.Dispose(); base.Dispose(disposing); }

		private static Asn1Support.ByteStream ToByteStream(Common.StreamAdapter stream) {
			return Asn1Support.ByteStream.FromStream(Common.StreamAdapter.GetStream(stream));
		}
		// The engine's errors carry its codes; they reach the caller as this engine's own.
		private static void Run(Action action) { Run(() => { action(); return 0; }); }
		private static T Run<T>(Func<T> action) {
			try { return action(); }
			catch (CertificateTools.NativeException e) { throw new MailException(e, e.GetErrorCode(), e.Message); }
		}

		public void FireBucketList(string bucketName, string creationDate, string ownerId, string ownerName) { Relay(component?.FireBucketList(bucketName, creationDate, ownerId, ownerName, Token)); }
		public void FireMetadataList(string name, string value) { Relay(component?.FireMetadataList(name, value, Token)); }
		public void FireObjectList(string bucketName, string objectName, string lastModified, long size, string eTag, string ownerId, string ownerName, string uploadId, string versionId, bool latestVersion, bool deleted) { Relay(component?.FireObjectList(bucketName, objectName, lastModified, size, eTag, ownerId, ownerName, uploadId, versionId, latestVersion, deleted, Token)); }
		public void FirePrefixList(string bucketName, string prefix) { Relay(component?.FirePrefixList(bucketName, prefix, Token)); }
		public void FirePartList(int partNumber, string objectName, string lastModified, long size, string ETag, string ownerId, string ownerName) { Relay(component?.FirePartList(partNumber, objectName, lastModified, size, ETag, ownerId, ownerName, Token)); }
		public void FireFragmentComplete(int fragmentNumber, int fragmentCount, bool[] interrupt) { Relay(component?.FireFragmentComplete(fragmentNumber, fragmentCount, interrupt, Token)); }
		public void FireEndTransfer(int direction) { Relay(component?.FireEndTransfer(direction, Token)); }
		public void FireError(int errorCode, string description) { Relay(component?.FireError(errorCode, description, Token)); }
		public void FireHeader(string field, string value) { Relay(component?.FireHeader(field, value, Token)); }
		public void FireLog(int logLevel, string message, string logType) { Relay(component?.FireLog(logLevel, message, logType, Token)); }
		public void FireProgress(int direction, long bytesTransferred, long totalBytes, int percentDone) { Relay(component?.FireProgress(direction, bytesTransferred, totalBytes, percentDone, Token)); }
		public void FireStartTransfer(int direction) { Relay(component?.FireStartTransfer(direction, Token)); }
		public void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text) { Relay(component?.FireTransfer(direction, bytesTransferred, percentDone, text, Token)); }
		public void FireSSLStatus(string message) { Relay(component?.FireSSLStatus(message, Token)); }
		public void FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept) { Relay(component?.FireSSLServerAuthentication(certEncoded, certSubject, certIssuer, status, accept, Token)); }
		private static void Relay(Task fired) { if (fired != null) fired.GetAwaiter().GetResult(); }
	}
}
