/*
 * Runs bucket and object operations for a generic storage client. Each public method checks its
 * inputs, builds a request URL into an IParseLogger buffer, sets query parameters, headers and
 * flags held in shared instance state, and sends the request through SendHttpAsync. Query
 * parameters and per-request flags are cleared in finally blocks, so values set for one call do
 * not carry into the next. Results pass through shared collections such as the object list and
 * metadataEntries, which are then reported through NotifyObjectList and NotifyMetadataList.
 */
using System;
using System.Threading.Tasks;
namespace TlsHandshake {
   internal abstract partial class StorageClientBase<T0,T1,T2> : ClientBase where T0 : FieldBundle where T1 : IRequestBuilder where T2 : ErrorModel {
      public async Task CreateObject(string objectName) {
            EnsureBucketSet();
            RequireArgument(objectName, "ObjectName must be specified when calling this method", true);

            T1 metadata = CreateMetadata();

            await WriteHeadersAsync(objectName, versionId.GetValue(), metadata);

            // The list is cleared before the add, so it holds exactly the one metadata object
            // built for this call.
            GetObjectList().Clear();
            GetObjectList().Add(metadata);

            // metadataEntries is emptied before CopyMetadataHeaders runs, so the loop below sees
            // nothing left over from an earlier call.
            metadataEntries.Clear();
            CopyMetadataHeaders();

            NotifyObjectList(bucket.GetValue(), metadata.GetName(), metadata.GetModified(), metadata.GetETag(), metadata.GetSize(), metadata.GetOwnerId(), metadata.GetOwnerName(), metadata.GetStorageClass(), metadata.GetVersionId(), metadata.IsLatest(), metadata.IsDeleteMarker());
            
            // Each entry is cast to QueryParameter, and one NotifyMetadataList call is made per
            // name/value pair, in list order.
            for (int index = 0; index < metadataEntries.Count; index++) {
               QueryParameter entry = (QueryParameter)metadataEntries[ index];
               NotifyMetadataList( entry.GetName(),  entry.GetValue());
            }
      }
      public async Task DownloadObject(string objectName)
      {
            EnsureBucketSet();
            RequireArgument(objectName, "ObjectName must be specified when calling this method", true);
            IParseLogger request = new IParseLogger();
            BuildRequestUrl(bucket.GetValue(), objectName, request);
            try {
               // The torrent parameter is added only for this request; the finally block clears
               // the query parameters even if the send throws.
               AddQueryParameter("torrent", "");
               SetStreamMode(false);
               await SendHttpAsync( request.GetValue(), 1, "");
            } finally {
               ClearQueryParameters();
            }

            // The response is saved to localFile only when no error was recorded and no output
            // stream was supplied.
            if (errorState.GetCount() == 0 && outputStream == null)
               SaveToFile(localFile);
      }
      public async Task ListObjects()
      {
            // Provider-specific settings are checked before any request is built, and each missing
            // setting throws error code 202.
            if (signatureVersion == CustomProvider && customUrl.GetLength() == 0) {
               throw new HandshakeException(202, "The URL configuration setting must be set when the custom service provider is selected.");
            }
            if (signatureVersion == 8 && oracleNamespace.GetLength() == 0) {
               throw new HandshakeException(202, "The OracleNamespace configuration setting must be set before any requests can be made.");
            }
            if ( signatureVersion == CloudflareProvider && cloudflareAccountId.GetLength() == 0) {
               throw new HandshakeException(202, "The CloudflareAccountID configuration setting must be set before any requests can be made.");
            }

            IParseLogger request = new IParseLogger();
            // For Tencent a fixed service host is used instead of the result of GetServiceUrl.
            if (signatureVersion == TencentProvider) {
               request.SetValue( "service.cos.myqcloud.com");
            } else {
               request.SetValue( GetServiceUrl());
            }

            await SendHttpAsync( request.GetValue(), 1, "");
            GetBucketList().Clear();

            await ProcessErrorAsync();
      }
      public async Task ListObjectVersions()
      {
            EnsureBucketSet();
            // This method, ListMultipartUploads and DeleteBucket each check the bucket and then
            // pass a different code (1, 0 and 2) to WaitBeforeRetryAsync.
            await WaitBeforeRetryAsync( 1);
      }
      public async Task ListMultipartUploads()
      {
            EnsureBucketSet();
            await WaitBeforeRetryAsync( 0);
      }
      public async Task AbortMultipartUpload(string objectName,  string uploadId)
      {
            EnsureBucketSet();
            RequireArgument(objectName, "ObjectName must be specified when calling this method", true);
            RequireValue(uploadId, "UploadId must be specified when calling this method");

            // partNumber, GetUploadData() and uploadRequest come from instance state rather than
            // from the method's parameters.
            await SendRequestAsync( objectName,  uploadId, partNumber, true, GetUploadData(), uploadRequest);
      }
      public async Task DeleteBucket()
      {
            EnsureBucketSet();
            await WaitBeforeRetryAsync( 2);
      }
      public async Task MoveObject(string sourceBucket, string sourceKey, string destinationKey)
      {
            // The copy is awaited to completion before the delete starts, so a copy that throws
            // stops the method before any delete is sent.
            await CopyObjectAsync( sourceBucket, sourceKey, destinationKey);
            await DeleteObjectAsync( sourceBucket);
      }
      public async Task ClearBuffers()
      {
            // Base initialization finishes before the local buffers are reset.
            await InvokeBaseInitAsync();
            ResetBuffers();
      }
      public async Task ResetState()
      {
            // Error state and all three collections are cleared before the base flush is awaited.
            errorState.Clear();

            metadataEntries.Clear();
            headerEntries.Clear();
            responseBuffer.Clear();

            await InvokeBaseFlushAsync();
      }
      public async Task HTTP(string bucketName, string objectName, string contentType)
      {
            int method;

            // Throws 202 when no bucket is set but a non-empty name argument was given.
            if (bucket.GetLength() == 0 && StringLength( bucketName) > 0) {
               throw new HandshakeException(202, "The Bucket property must be set if ObjectName is non-empty.");
            }

            method = ParseHttpMethod( objectName, 1);
            // Only method codes 1, 2, 3, 5 and 6 pass; any other value parsed from objectName
            // throws 202.
            if (method != 1 && method != 3 && method != 2 && method != 5 && method != 6)
               throw new HandshakeException(202, "HttpMethod must be GET, HEAD, POST, PUT, or DELETE.");

            IParseLogger url = new IParseLogger();
            try {
               // With no bucket the request goes to the service URL; otherwise the URL is built
               // from the bucket and the name argument.
               if (bucket.GetLength() == 0) {
                  url.SetValue( GetServiceUrl());
               } else {
                  BuildRequestUrl( bucket.GetValue(),  bucketName, url);
               }

               if (StringLength( bucketName) > 0)
                  SetHostHeader( GetEndpointHost(), versionId.GetValue());

               SetHeader( CustomHeaderName, customHeaderValue.GetValue());
               InvokeBaseSetContentType( contentTypeSetting.GetValue());
               // With contentMd5Enabled, isOpen is set only when checksumEnabled is also true;
               // otherwise isCancelled is set, and the finally block sets it back to false.
               if (contentMd5Enabled) {
                  if (checksumEnabled)
                     isOpen = true;
               } else {
                  isCancelled = true;
               }
               SetContentLengthMode( true, -1, false);

               await SendHttpAsync( url.GetValue(),  method,  contentType);
            } finally {
               isCancelled = false;
               Reset();
            }
            await ProcessResponseDataAsync( localFile, true);

            etag.SetValue( GetResponseHeader( "ETag"));
            contentRange.SetValue( GetResponseHeader( "Content-Range"));
            int position;
            // position + 6 is the index just past the six-character "bytes " prefix; for "bytes
            // 0-99/200" that index is 6, where "0-99/200" begins.
            if (contentRange.GetLength() > 0) {
               position = contentRange.IndexOf( "bytes ");
               if (position >= 0) {
                  contentRange.RemoveBefore(position + 6);
               }
            }

            // When the response carries a location, it is followed with a further awaited request.
            if (HasLocation()) {
               IParseLogger location = new IParseLogger();
               GetLocation(location);
               await FollowLocationAsync( location);
            }
      }
      public async Task<string> StartMultipartUpload(string objectName)
      {
            EnsureBucketSet();
            RequireArgument(objectName, "ObjectName must be specified when calling this method", true);

            IParseLogger url = new IParseLogger();
            BuildRequestUrl( bucket.GetValue(),  objectName, url);

            AddQueryParameter( UploadsParameter, "");

            InvokeBaseSetContentType( contentTypeSetting.GetValue());
            ApplyRequestHeaders();
            // The ACL header is skipped for signature version 4 and for Cloudflare, and the
            // storage class header for version 7 and for Cloudflare.
            if (aclEnabled && signatureVersion != 4 && signatureVersion != CloudflareProvider)
               ApplyAclHeader();

            if (storageClass.GetLength() > 0 && signatureVersion != 7 && signatureVersion != CloudflareProvider)
               AddRequestHeader( StorageClassHeader,  storageClass.GetValue());

            await SendHttpAsync( url.GetValue(), 2, "");

            // The upload ID is read from the XML response, kept in uploadId, and also returned to
            // the caller.
            SelectXPath( "/InitiateMultipartUploadResult/UploadId");
            uploadId.SetValue( GetXPathText());
            return uploadId.GetValue();
      }
   }
}
