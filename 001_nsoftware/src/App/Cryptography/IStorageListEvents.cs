/*
 * Listing callbacks for an object storage client: buckets, metadata name and value pairs, object
 * entries with size, ETag, owner, upload and version details, and prefixes, on top of the
 * inherited transfer and TLS callbacks.
 */
namespace App.Cryptography{
public interface IStorageListEvents:IProgressTransferEvents ,ISslEvents2{void FireBucketList(string bucketName ,string creationDate ,string ownerId ,string ownerName);void FireMetadataList
(string name ,string value);void FireObjectList(string bucketName ,string objectName ,string lastModified ,long size ,string eTag ,string ownerId
,string ownerName ,string uploadId ,string versionId ,bool latestVersion ,bool deleted);void FirePrefixList(string bucketName ,string prefix
);}}
