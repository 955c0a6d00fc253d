/*
 * Sends S3-style bucket and object requests: starting, uploading parts to and completing a
 * multipart upload, setting bucket and object ACLs, and a general object request whose response
 * headers and body are read back. Most methods first check that the bucket is set and validate
 * their arguments. They then build the URL into a TextBuffer with BuildBaseUrl and add
 * subresources through SetExtraHeader. The request goes out through DownloadFileAsync, or
 * WriteChunkAsync for parts. In the multipart flow, the upload ID returned by
 * CreateMultipartUploadAsync is passed to UploadPartAsync for each part and then to
 * CompleteMultipartUploadAsync.
 */
using System;
using System.Security;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;

#pragma warning disable 1573, 1591
namespace TlsHandshake {
	internal abstract partial class S3ClientBase<T0, T1, T2> : AsyncXPathNavigator
		where T0 : Credentials
		where T1 : StorageObject
		where T2 : ObjectSummary
	{
		private async Task CompleteMultipartUploadAsync(string objectName, string uploadId)
		{
			EnsureBucketSet();
			ValidateArgument(objectName, "ObjectName must be specified when calling this method", true);
			ValidateNonEmpty(uploadId, "UploadId must be specified when calling this method");

			// The part list is not passed in. It comes from the shared partNumberCursor and
			// encodingBuffer fields.
			await SendWithRetryAsync(objectName, uploadId, partNumberCursor, true, GetResponseHeaders2(), encodingBuffer).ConfigureAwait(false);
		}

		private async Task RetryBucketRequestAsync()
		{
			EnsureBucketSet();
			ThrowIfDirectoryBucket();

			await WaitForRetryAsync(2).ConfigureAwait(false);
		}

		private async Task SendObjectRequestAsync(string objectName, string httpMethod, string data)
		{
			// An object name needs a bucket, but a request with neither a bucket nor an object is
			// allowed through.
			if ((BucketName._0gC() == 0) && (_cEA(objectName) > 0))
				throw new MailException(202, "The Bucket property must be set if ObjectName is non-empty.");

			int method = ParseHttpMethod(httpMethod, 1);

			// Only the five codes named in the message are accepted from ParseHttpMethod.
			if ((method != 1) && (method != 2) && (method != 3) && (method != 5) && (method != 6))
				throw new MailException(202, "HttpMethod must be GET, HEAD, POST, PUT, or DELETE.");

			TextBuffer url = new TextBuffer();

			try {
				BuildBaseUrl(BucketName._3aF(), objectName, url);

				if (_cEA(objectName) > 0) {
					// The version parameter is added only for object requests, and only if
					// ownerBuffer has text.
					SetHeaderIfNotEmpty(GetVersionParamName(), ownerBuffer._3aF());
				}
				SetRequestHeaderIfNotEmpty(ContentDispositionHeader, contentDisposition._3aF());
				SetBaseKey(serviceNameBuffer._3aF());

				// If verifySsl is false, isUnsigned is set. If verifySsl is true, isCompleted is
				// set only when verifyChecksum is also true.
				if (verifySsl) {
					if (verifyChecksum) isCompleted = true;
				} else
					isUnsigned = true;

				BeginTransferCore(true, -1, false);

				await DownloadFileAsync(url._3aF(), method, data).ConfigureAwait(false);
			} finally {
				isUnsigned = false;
				ClearState();
			}

			await ProcessPendingAsync(contentBytes, true).ConfigureAwait(false);

			deviceIdBuffer._kFd(FindHeaderValue("ETag"));
			endpointBuffer._kFd(FindHeaderValue("Content-Range"));
			if (endpointBuffer._0gC() > 0) {
				// For "bytes 0-99/200", p is 0 and p + 6 is the index just past "bytes ", which is
				// passed to _02g.
				int p = endpointBuffer._bQj("bytes ");
				if (p >= 0) endpointBuffer._02g(p + 6);
			}
			// The response body is read and applied only when Validate returns true.
			if (Validate()) {
				TextBuffer body = new TextBuffer();
				ReadResponseBody(body);
				await ApplyAsync(body).ConfigureAwait(false);
			}
		}

		private async Task UploadAndGetLocationAsync(string bucketName, string parameter, string value)
		{
			await UploadObjectAsync(bucketName, parameter, value).ConfigureAwait(false);
			await GetBucketLocationAsync(bucketName).ConfigureAwait(false);
		}

		private async Task ReinitializeAsync()
		{
			// The three calls run one after another in this order, each awaited before the next
			// starts.
			await ReadBaseAsync().ConfigureAwait(false);
			await RunInitializeAsync().ConfigureAwait(false);
			await AbortAsync().ConfigureAwait(false);
		}

		private async Task ResetClientAsync()
		{
			// The source, custom headers, metadata headers and aclBuffer are cleared before
			// FlushBaseAsync runs.
			Source._I7D();
			customHeaders.Clear();
			metadataHeaders.Clear();
			aclBuffer._KXf();

			await FlushBaseAsync().ConfigureAwait(false);
		}

		private async Task<string> CreateMultipartUploadAsync(string objectName)
		{
			EnsureBucketSet();
			ValidateArgument(objectName, "ObjectName must be specified when calling this method", true);

			TextBuffer body = new TextBuffer();
			BuildBaseUrl(BucketName._3aF(), objectName, body);

			SetExtraHeader(UploadsSubresource, "");
			SetBaseKey(serviceNameBuffer._3aF());

			ApplyObjectHeaders();
			// The canned ACL is skipped when providerIndex is 4 or OperationSync, even if
			// enableMd5 is set.
			if ((enableMd5) && (providerIndex != 4) && (providerIndex != OperationSync))
				ApplyCannedAcl();

			// The storage class header is sent only when headerBuffer has text and providerIndex
			// is neither 7 nor OperationSync.
			if ((headerBuffer._0gC() > 0) && (providerIndex != 7) && (providerIndex != OperationSync))
				SetRequestHeader(AmzStorageClassHeader, headerBuffer._3aF());

			await DownloadFileAsync(body._3aF(), 2, "").ConfigureAwait(false);
			// The upload ID is taken from the response at this XML path and kept in roleArnBuffer.
			// Callers need it for each later part and for completion.
			SetText("/InitiateMultipartUploadResult/UploadId");
			roleArnBuffer._kFd(GetText());
			return roleArnBuffer._3aF();
		}

		private async Task SetBucketAclAsync()
		{
			EnsureBucketSet();
			ThrowIfNotSupported(OperationRestore);
			ThrowIfDirectoryBucket();

			TextBuffer url = new TextBuffer();
			TextBuffer content = new TextBuffer();
			BuildBaseUrl(BucketName._3aF(), "", url);

			SetExtraHeader(AclSubresource, "");

			// Text in bucketBuffer becomes the request body. Otherwise a canned ACL header is
			// applied and the body stays as created.
			if (bucketBuffer._0gC() > 0)
				content._kFd(bucketBuffer._3aF());
			else
				ApplyCannedAcl();

			await DownloadFileAsync(url._3aF(), 5, content._3aF()).ConfigureAwait(false); ;
		}

		private async Task SetObjectAclAsync(string objectName)
		{
			EnsureBucketSet();
			ValidateArgument(objectName, "ObjectName must be specified when calling this method", true);
			ThrowIfNotSupported(OperationRestore);
			ThrowIfDirectoryBucket();

			TextBuffer url = new TextBuffer();
			TextBuffer content = new TextBuffer();
			BuildBaseUrl(BucketName._3aF(), objectName, url);

			// Unlike the bucket variant, this can target a specific version through ownerBuffer.
			SetHeaderIfNotEmpty(GetVersionParamName(), ownerBuffer._3aF());

			SetExtraHeader(AclSubresource, "");

			if (bucketBuffer._0gC() > 0)
				content._kFd(bucketBuffer._3aF());
			else
				ApplyCannedAcl();

			await DownloadFileAsync(url._3aF(), 5, content._3aF()).ConfigureAwait(false); ;
		}

		private async Task UploadPartAsync(string objectName, string uploadId, int partNumber)
		{
			EnsureBucketSet();
			ValidateArgument(objectName, "ObjectName must be specified when calling this method", true);
			ValidateNonEmpty(uploadId, "UploadId must be specified when calling this method");

			// Encrypted or compressed transfers are rejected before any request is sent.
			if (HasEncryptionSettings())
				throw new MailException(601, "Encryption is not supported for multipart uploads.");
			if (IsCompressed())
				throw new MailException(601, "Compress is not supported for multipart uploads.");

			TextBuffer url = new TextBuffer();

			BuildBaseUrl(BucketName._3aF(), objectName, url);

			SetExtraHeaderInt(PartNumberParam, partNumber);
			SetExtraHeader(UploadIdParam, uploadId);

			await WriteChunkAsync(url._3aF(), 5, logRequests).ConfigureAwait(false);

			// Part 3 gives "3;" followed by the ETag after StringUtil._bPj is applied with the
			// double-quote character. The result is added to resumeParts only for OperationSync or
			// OperationArchive.
			defaultBucket = partNumber.ToString() + ";" + StringUtil._bPj(FindHeaderValue("ETag"), new char[] { '\"' });
			if ((providerIndex == OperationSync) || (providerIndex == OperationArchive))
				resumeParts._QGg(defaultBucket);
		}
	}
}
#pragma warning restore 1573, 1591
