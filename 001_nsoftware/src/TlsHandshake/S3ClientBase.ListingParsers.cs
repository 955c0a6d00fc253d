/*
 * Reads parsed XML listing responses by path. Bucket and directory-bucket listings are read child
 * by child into new T0 items, and object listings into T1 items, with common-prefix groups handled
 * separately. Each loop moves the navigator with SetText, counts the children, and builds an
 * indexed path for each child in one reused TextBuffer. It then fills the item, adds it to a
 * collection and passes its values on before calling ThrowIfInterrupted. ReadObjectAsync reads one
 * object entry, deciding whether it is a version or a delete marker before copying the optional
 * child nodes it finds.
 */
using System;
using System.Threading.Tasks;

namespace TlsHandshake {
  internal abstract partial class S3ClientBase<T0, T1, T2> : AsyncXPathNavigator where T0 : Credentials where T1 : StorageObject where T2 : ObjectSummary {
    private async Task ReadBucketListAsync() {
      // Owner ID and display name are read once and default to empty when absent, so every bucket
      // in the loop gets the same pair.
      string ownerId = await ExistsNodeAsync("/ListAllMyBucketsResult/Owner/ID").ConfigureAwait(false) ? GetText() : "";
      string ownerDisplayName = await ExistsNodeAsync("/ListAllMyBucketsResult/Owner/DisplayName").ConfigureAwait(false) ? GetText() : "";
      TextBuffer pathBuilder = new TextBuffer();
      SetText("/ListAllMyBucketsResult/Buckets");
      // Child indexes are 1-based, so three buckets give paths [1] to [3]. With zero children the
      // loop body never runs.
      for (int bucketCount = GetChildCount(), bucketIndex = 1; bucketIndex <= bucketCount; bucketIndex++) {
        T0 bucket = CreateRequest();
        pathBuilder._N2H("/ListAllMyBucketsResult/Buckets/[%d]", bucketIndex);
        await CreateAndSendAsync(pathBuilder._3aF(), ownerId, ownerDisplayName, bucket).ConfigureAwait(false);
        GetRequestHeaders().Add(bucket);
        await CopyObjectAsync(bucket.GetAccessKeyId(), bucket.GetSecretAccessKey(), bucket.GetSessionToken(), bucket.GetRefreshToken()).ConfigureAwait(false);
        // Checked once per bucket, so an interruption stops the listing only after the current
        // bucket has been added and passed on.
        ThrowIfInterrupted();
      }

    }

    private async Task ReadDirectoryBucketListAsync() {
      TextBuffer pathBuilder = new TextBuffer();
      SetText("/ListAllMyDirectoryBucketsResult/Buckets");
      for (int bucketCount = GetChildCount(), bucketIndex = 1; bucketIndex <= bucketCount; bucketIndex++) {
        T0 bucket = CreateRequest();
        pathBuilder._N2H("/ListAllMyDirectoryBucketsResult/Buckets/[%d]", bucketIndex);
        // Empty strings are passed in place of the owner ID and display name, since none are read
        // for directory buckets.
        await CreateAndSendAsync(pathBuilder._3aF(), "", "", bucket).ConfigureAwait(false);
        GetRequestHeaders().Add(bucket);
        await CopyObjectAsync(bucket.GetAccessKeyId(), bucket.GetSecretAccessKey(), bucket.GetSessionToken(), bucket.GetRefreshToken()).ConfigureAwait(false);
        ThrowIfInterrupted();
      }

    }

    private async Task ReadObjectAsync(string responsePath, T1 objectInfo) {
      SetText(responsePath);
      // An entry counts as a version when the element test against "Version" returns 0. Otherwise,
      // a nonzero _cEA result for the AmzVersionIdHeader value also marks it as one.
      bool isVersion = _Sbf("Version", GetElement()) == 0;
      string versionId = "";
      if (!isVersion) {
        versionId = FindHeaderValue(AmzVersionIdHeader);
        if (_cEA(versionId) != 0) isVersion = true;
      }

      // DeleteMarker marks deletion only for non-version entries. A version entry is deleted
      // instead when /DeletedTime exists and _cEA of its text is above 0.
      bool isDeleted = !isVersion && _Sbf("DeleteMarker", GetElement()) == 0;
      if (!isDeleted && isVersion) {
        isDeleted = await ExistsPathAsync(responsePath, "/DeletedTime").ConfigureAwait(false) && _cEA(GetText()) > 0;
      }
      // A deleted entry is always treated as a version, so the IsLatest and id reads below also
      // run for it.
      if (isDeleted) {
        isVersion = true;
        objectInfo.SetDeleted(true);
      }

      // Each child is copied only when present, so a missing node leaves that field of the item
      // unchanged.
      if (await ExistsPathAsync(responsePath, "/ETag").ConfigureAwait(false)) objectInfo.SetContentType(GetText());
      if (await ExistsPathAsync(responsePath, "/LastModified").ConfigureAwait(false)) objectInfo.SetKey(GetText());

      if (await ExistsPathAsync(responsePath, "/Key").ConfigureAwait(false)) objectInfo.SetBucketName(GetText());
      if (await ExistsPathAsync(responsePath, "/Owner/DisplayName").ConfigureAwait(false)) objectInfo.SetETag(GetText());

      if (await ExistsPathAsync(responsePath, "/Owner/ID").ConfigureAwait(false)) objectInfo.SetStorageClass(GetText());
      if (await ExistsPathAsync(responsePath, "/Size").ConfigureAwait(false)) objectInfo.SetSize(ReadLong());
      if (await ExistsPathAsync(responsePath, "/StorageClass").ConfigureAwait(false)) objectInfo.SetOwnerId(GetText());
      if (await ExistsPathAsync(responsePath, "/UploadId").ConfigureAwait(false)) objectInfo.SetVersionId(GetText());
      if (isVersion) {
        if (await ExistsPathAsync(responsePath, "/IsLatest").ConfigureAwait(false)) objectInfo.SetActive(IsTrue());
        // Provider index 2 reads /Generation instead of /VersionId. If _cEA of the stored text is
        // 0, the header version id read above is used.
        if (await ExistsPathAsync(responsePath, providerIndex != 2 ? "/VersionId" : "/Generation").ConfigureAwait(false)) objectInfo.SetChecksum(GetText());
        if (_cEA(objectInfo.GetChecksum()) == 0) objectInfo.SetChecksum(versionId);
      }

    }

    private async Task ReadObjectListAsync(string prefix, bool fetchPrefixes) {
      TextBuffer pathBuilder = new TextBuffer();
      SetText(prefix);
      for (int itemCount = GetChildCount(), itemIndex = 1; itemIndex <= itemCount; itemIndex++) {
        // The buffer builds prefix/[n] for each child, and the navigator moves there before the
        // /Key check.
        pathBuilder._N2H("%s/[%d]", prefix, itemIndex);
        SetText(pathBuilder._3aF());
        if (await ExistsConcatAsync(pathBuilder._3aF(), "/Key").ConfigureAwait(false)) {
          T1 item = CreateResponse();
          await SendObjectAsync(pathBuilder._3aF(), item).ConfigureAwait(false);
          GetQueryParameters().Add(item);
          await PostObjectAsync(BucketName._3aF(), item.GetBucketName(), item.GetKey(), item.GetSize(), item.GetContentType(), item.GetStorageClass(), item.GetETag(), item.GetVersionId(), item.GetChecksum(), item.IsActive(), item.IsDeleted()).ConfigureAwait(false);
          ThrowIfInterrupted();
        } else if (fetchPrefixes && _Sbf("CommonPrefixes", GetElement()) == 0) {
          for (int prefixCount = GetChildCount(), prefixIndex = 1; prefixIndex <= prefixCount; prefixIndex++) {
            AppendIndexed(pathBuilder._3aF(), prefixIndex);
            // Each prefix text goes to CompleteMultipartAsync with the bucket name, and also to
            // mapper._QGg when forcePathStyle is set.
            await CompleteMultipartAsync(BucketName._3aF(), GetText()).ConfigureAwait(false);
            if (forcePathStyle) mapper._QGg(GetText());
          }

        }

      }

    }

  }

}
