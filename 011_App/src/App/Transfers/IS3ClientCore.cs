using System;

namespace App.Transfers
{
  /// <summary>
  /// Events the S3 engine raises on its owner (the S3client component implements it).
  /// </summary>
  public interface IS3ClientCore
  {
    void FireBucketList(String bucketName, String creationDate, String ownerId, String ownerName);
    void FireFragmentComplete(int fragmentNumber, int fragmentCount, bool[] interrupt);
    void FireMetadataList(String name, String value);
    void FireObjectList(String bucketName, String objectName, String lastModified, long size, String ETag, String ownerId, String ownerName, String uploadId, String versionId, bool latestVersion, bool deleted);
    void FirePartList(int partNumber, String objectName, String lastModified, long size, String ETag, String ownerId, String ownerName);
    void FirePrefixList(String bucketName, String prefix);
  }
}
