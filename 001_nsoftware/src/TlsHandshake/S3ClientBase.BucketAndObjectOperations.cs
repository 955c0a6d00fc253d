/*
 * Implements bucket and object operations for an S3-style storage client: copying a part into a
 * multipart upload, creating and deleting buckets, finding a bucket's region, uploading and
 * deleting objects, deleting in batches, and building presigned URLs. Each operation validates its
 * inputs and builds a URL into a local TextBuffer. It then stages parameters with SetExtraHeader
 * and SetRequestHeader and sends the request through DownloadFileAsync or WriteChunkAsync. Results
 * are read back by selecting a path with SetText and then reading GetText, or from response
 * headers. Behaviour branches on providerIndex, and several methods share TempBuffer as scratch
 * space, so its content holds only until the next method that overwrites it.
 */
using System;
using System.Threading.Tasks;

namespace TlsHandshake {

	internal abstract partial class S3ClientBase<T0, T1, T2> : AsyncXPathNavigator where T0 : Credentials where T1 : StorageObject where T2 : ObjectSummary {

		#region Multipart

		/// <summary>
		/// Copies srcObjectName from the current BucketName into part partNumber of upload
		/// destUploadId on destBucket/destObjectName, then stores "partNumber;etag" with quotes
		/// stripped in defaultBucket; for example, part 3 with ETag "abc" gives 3;abc.
		/// </summary>
		internal async Task CopyPartAsync(string srcObjectName, string destBucket, string destObjectName, string destUploadId, int partNumber) {
			ThrowIfNotSupported(2);
			EnsureBucketSet();
			ValidateArgument(srcObjectName, "SrcObjectName must be specified when calling this method.", true);
			ValidateArgument(destBucket, "DestBucket must be specified when calling this method.", true);
			ValidateArgument(destObjectName, "DestObjectName must be specified when calling this method.", true);
			ValidateNonEmpty(destUploadId, "DestUploadId must be specified when calling this method.");
			TextBuffer url = new TextBuffer();
			TextBuffer copySource = new TextBuffer();
			BuildBaseUrl(destBucket, destObjectName, url);
			SetExtraHeaderInt(PartNumberParam, partNumber);
			SetExtraHeader(UploadIdParam, destUploadId);
			// The copy source is always /BucketName/srcObjectName, so the source bucket is the
			// client's BucketName, not destBucket.
			copySource.Set("/");
			copySource.AppendSegment(BucketName.GetString());
			copySource.AppendChar('/');
			copySource.AppendSegment(srcObjectName);
			SetRequestHeader(CopySourceHeader, copySource.GetString());
			// A non-empty signingBuffer is sent as a source byte range: content 0-99 becomes the
			// header value bytes=0-99.
			if (signingBuffer.Length() > 0) {
				copySource.Set("bytes=");
				copySource.Append(signingBuffer.GetString());
				SetRequestHeader(CopySourceRangeHeader, copySource.GetString());
			}
			// When any custom header is set, the metadata directive is REPLACE.
			if (customHeaders.Count > 0) {
				SetRequestHeader(MetadataDirectiveHeader, "REPLACE");
			}
			await DownloadFileAsync(url.GetString(), 5, "").ConfigureAwait(false);
			SetText("/CopyPartResult/ETag");
			defaultBucket = string.Concat(partNumber.ToString(), ";", StringUtil.TrimChars(GetText(), new char[] { '"' }));
			// For these two provider modes the part record is also appended to resumeParts.
			if (providerIndex == OperationSync || providerIndex == OperationArchive) {
				resumeParts.Add(defaultBucket);
			}
		}

		#endregion

		#region Buckets

		/// <summary>
		/// Creates BucketName; the request body stays empty unless a location or directory
		/// configuration applies.
		/// </summary>
		internal async Task CreateBucketAsync() {
			EnsureBucketSet();
			ResetExpressMode();
			TextBuffer url = new TextBuffer();
			TextBuffer body = new TextBuffer();
			BuildUrl(BucketName.GetString(), "", false, url);
			if (providerIndex != OperationSync) {
				ApplyCannedAcl();
			}
			// Provider 7 sends a location body only when headerBuffer is set: the region drops
			// everything up to and including its first dot, then gets '-' and headerBuffer
			// appended, so region a.b with headerBuffer c yields b-c.
			if (providerIndex == 7) {
				if (headerBuffer.Length() > 0) {
					TempBuffer.Set(RegionName.GetString());
					int dot = TempBuffer.IndexOf('.');
					if (dot >= 0) {
						TempBuffer.DropFirst(dot + 1);
					}
					TempBuffer.AppendChar('-');
					TempBuffer.Append(headerBuffer.GetString());
					body.AppendFormat(CreateBucketLocationXml, new object[] { TempBuffer.GetString() });
				}
			} else if (providerIndex != 1 && RegionName.Length() > 0 && !RegionName.EqualsText(GetDefaultRegion())) {
				// Providers other than 1 send a location body only when RegionName is set and
				// differs from GetDefaultRegion().
				body.AppendFormat(CreateBucketLocationXml, new object[] { RegionName.GetString() });
			} else if (IsExpressMode()) {
				body.AppendFormat(CreateBucketDirectoryXml, new object[] { GetExpressZone(BucketName) });
			}
			await DownloadFileAsync(url.GetString(), 5, body.GetString()).ConfigureAwait(false);
		}

		internal async Task DeleteBucketAsync() {
			EnsureBucketSet();
			ResetExpressMode();
			TextBuffer url = new TextBuffer();
			BuildUrl(BucketName.GetString(), "", false, url);
			// Provider 3 with path-style addressing adds force_delete=true.
			if (providerIndex == 3 && usePathStyle) {
				SetExtraHeader("force_delete", "true");
			}
			await DownloadFileAsync(url.GetString(), 6, "").ConfigureAwait(false);
		}

		/// <summary>
		/// Provider OperationSync returns "auto" without sending any request.
		/// </summary>
		internal async Task<string> GetBucketLocationAsync() {
			if (providerIndex == OperationSync) {
				return "auto";
			}
			EnsureBucketSet();
			ThrowIfDirectoryBucket();
			// Provider 7 lists all buckets and returns the LocationConstraint of the entry whose
			// Name matches, cut at its first hyphen (x-y returns x); with no match it throws error
			// 600.
			if (providerIndex == 7) {
				SetExtraHeader("extended", "");
				TextBuffer listUrl = new TextBuffer();
				BuildBaseUrl("", "", listUrl);
				await DownloadFileAsync(listUrl.GetString(), 1, "").ConfigureAwait(false);
				SetText("/ListAllMyBucketsResult/Buckets");
				// Bucket children are indexed from 1 through GetChildCount() inclusive.
				for (int count = GetChildCount(), i = 1; i <= count; i++) {
					AppendIndexedSuffix("/ListAllMyBucketsResult/Buckets", i, "/Name");
					if (BucketName.EqualsText(GetText())) {
						AppendIndexedSuffix("/ListAllMyBucketsResult/Buckets", i, "/LocationConstraint");
						TempBuffer.Set(GetText());
						int hyphen = TempBuffer.IndexOf('-');
						if (hyphen >= 0) {
							TempBuffer.Slice(0, hyphen);
						}
						return TempBuffer.GetString();
					}
				}
				throw new MailException(600, "NoSuchBucket: The specified bucket does not exist.");
			}
			TextBuffer url = new TextBuffer();
			BuildBaseUrl(BucketName.GetString(), "", url);
			SetExtraHeader(LocationSubresource, "");
			await DownloadFileAsync(url.GetString(), 1, "").ConfigureAwait(false);
			// Provider 5 reads the constraint from a different element path than the others.
			SetText(providerIndex != 5 ? "/LocationConstraint" : "/CreateBucketConfiguration/LocationConstraint");
			TempBuffer.Set(GetText());
			TempBuffer.Trim();
			// Provider 0 maps an empty constraint to DefaultRegion.
			if (providerIndex == 0 && TempBuffer.Length() == 0) {
				TempBuffer.Set(DefaultRegion);
			}
			// Provider 9 treats an empty constraint as a missing bucket, and otherwise returns the
			// configured RegionName rather than the response value.
			if (providerIndex == 9) {
				if (TempBuffer.Length() == 0) {
					throw new MailException(600, "NoSuchBucket: The specified bucket does not exist.");
				}
				TempBuffer.Set(RegionName.GetString());
			}
			return TempBuffer.GetString();
		}

		#endregion

		#region Objects

		internal async Task PutObjectAsync(string objectName) {
			EnsureBucketSet();
			ValidateArgument(objectName, "ObjectName must be specified when calling this method", true);
			// With a limit set (not -1), content longer than the limit, or any non-empty content
			// when AllowEmptyUpload is true, goes through GetByteRangeAsync instead and the method
			// returns early.
			if (simpleUploadLimit != -1L) {
				EnsureSourceReadable();
				long length = GetRemainingLength(contentBytes);
				if (length > simpleUploadLimit || (AllowEmptyUpload && length > 0L)) {
					await GetByteRangeAsync(objectName, length).ConfigureAwait(false);
					return;
				}
			}
			TextBuffer url = new TextBuffer();
			BuildBaseUrl(BucketName.GetString(), objectName, url);
			SetBaseKey(serviceNameBuffer.GetString());
			ApplyObjectHeaders();
			// The canned ACL is applied only when enableMd5 is set and the provider is neither 4
			// nor OperationSync.
			if (enableMd5 && providerIndex != 4 && providerIndex != OperationSync) {
				ApplyCannedAcl();
			}
			// headerBuffer becomes the storage-class header, except for provider 7, where
			// CreateBucketAsync uses it in the location body.
			if (headerBuffer.Length() > 0 && providerIndex != 7) {
				SetRequestHeader(AmzStorageClassHeader, headerBuffer.GetString());
			}
			// If-None-Match: * makes the upload conditional on no object already existing under
			// that name.
			if (!resumeEnabled && providerIndex == 0) {
				SetRequestHeader(IfNoneMatchHeader, "*");
			}
			await WriteChunkAsync(url.GetString(), 5, allowRedirect).ConfigureAwait(false);
			// The response ETag is kept in deviceIdBuffer.
			deviceIdBuffer.Set(FindHeaderValue("ETag"));
		}

		internal async Task DeleteObjectAsync(string objectName) {
			EnsureBucketSet();
			ValidateArgument(objectName, "ObjectName must be specified when calling this method", true);
			TextBuffer url = new TextBuffer();
			BuildBaseUrl(BucketName.GetString(), objectName, url);
			// A non-empty ownerBuffer is sent under the name returned by GetVersionParamName.
			SetHeaderIfNotEmpty(GetVersionParamName(), ownerBuffer.GetString());
			await DownloadFileAsync(url.GetString(), 6, "").ConfigureAwait(false);
		}

		internal async Task DeleteObjectListAsync() {
			EnsureBucketSet();
			// If SupportsMultipartUpload is false, ThrowIfNotSupported is called with the current
			// provider index.
			if (!SupportsMultipartUpload()) {
				ThrowIfNotSupported(providerIndex);
			}
			int objectCount = GetQueryParameters().Count;
			if (objectCount == 0) {
				throw new MailException(202, "The Objects collection must contain at least one object when calling this method.");
			}
			// The arrays are reused across batches, and only the first batchSize entries are
			// passed each time; with 5 objects and a batch size of 2, the batches hold 2, 2 and 1.
			string[] batchKeys = new string[MaxRetryMillis];
			string[] batchVersionIds = new string[MaxRetryMillis];
			TextBuffer batchErrors = new TextBuffer();
			for (int batchOffset = 0; batchOffset < objectCount; batchOffset += MaxRetryMillis) {
				int batchSize = objectCount - batchOffset < MaxRetryMillis ? objectCount - batchOffset : MaxRetryMillis;
				for (int i = 0; i < batchSize; i++) {
					T1 item = (T1)GetQueryParameters()[batchOffset + i];
					// The key comes from GetBucketName and the version id from GetChecksum.
					batchKeys[i] = item.GetBucketName();
					batchVersionIds[i] = item.GetChecksum();
				}
				// A failing batch does not stop later batches; each message is collected, and all
				// of them are thrown together as error 600 at the end.
				try {
					await DeleteObjectsAsync(batchKeys, batchVersionIds, batchSize).ConfigureAwait(false);
				} catch (MailException ex) {
					batchErrors.Append(ex.GetErrorMessage());
					batchErrors.Append("\n");
				}
			}
			if (batchErrors.Length() > 0) {
				throw new MailException(600, batchErrors.GetString());
			}
		}

		/// <summary>
		/// Builds a presigned GET URL for objectName that is valid for expirySeconds, without
		/// sending any request.
		/// </summary>
		internal async Task<string> GetPresignedUrlAsync(string objectName, int expirySeconds) {
			ThrowIfNotSupported(2);
			ThrowIfNotSupported(8);
			EnsureBucketSet();
			ValidateArgument(objectName, "ObjectName must be specified when calling this method", true);
			TempBuffer.Clear();
			TextBuffer url = new TextBuffer();
			BuildBaseUrl(BucketName.GetString(), objectName, url);
			try {
				TextBuffer region = new TextBuffer();
				// Each override is added only when its buffer is non-empty.
				SetHeaderIfNotEmpty(GetVersionParamName(), ownerBuffer.GetString());
				SetHeaderIfNotEmpty("response-cache-control", policyBuffer.GetString());
				SetHeaderIfNotEmpty("response-content-disposition", conditionBuffer.GetString());
				SetHeaderIfNotEmpty("response-content-encoding", expiryBuffer.GetString());
				SetHeaderIfNotEmpty("response-content-language", lockBuffer.GetString());
				SetHeaderIfNotEmpty("response-content-type", responseContentType.GetString());
				SetHeaderIfNotEmpty("response-expires", responseExpires.GetString());
				CopyHeaders(true);
				ResolveRegion(url.GetString(), region);
				ConfigureSigner();
				requestBuilder.SetExpiry(expirySeconds);
				// The payload is marked UNSIGNED-PAYLOAD and the signing output goes into
				// TempBuffer, which is then passed with the URL to ParseQueryString.
				requestBuilder.SignRequest(true, "GET", region.GetString(), url.GetString(), ExtraHeaders, RequestHeaders, "UNSIGNED-PAYLOAD", TempBuffer);
				ParseQueryString(url.GetString(), TempBuffer);
			} finally {
				// ClearState runs whether or not signing throws, before TempBuffer is returned.
				ClearState();
			}
			return TempBuffer.GetString();
		}

		#endregion

		#region Session

		internal async Task EnsureSessionAsync() {
			// Passes false, while ForceSessionAsync passes true.
			await SetAutoRetryAsync(false).ConfigureAwait(false);
		}

		internal async Task ForceSessionAsync() {
			await SetAutoRetryAsync(true).ConfigureAwait(false);
		}

		#endregion
	}
}
