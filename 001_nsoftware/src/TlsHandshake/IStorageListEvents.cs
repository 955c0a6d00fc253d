/*
 * Listing callbacks on top of IBaseEventSink and ISslEvents for buckets, metadata name-value
 * pairs, objects, prefixes and parts, each returning a Task and taking a CancellationToken.
 */
using System.Threading;
using System.Threading.Tasks;

namespace TlsHandshake {
public interface IStorageListEvents : IBaseEventSink, ISslEvents {
	Task FireBucketList(string bucketName, string creationDate, string ownerId, string ownerName, CancellationToken cancellationToken);
	Task FireMetadataList(string name, string value, CancellationToken cancellationToken);
	/// <summary>
	/// size is a long; latestVersion and deleted are separate flags, while dates and IDs arrive as
	/// strings.
	/// </summary>
	Task FireObjectList(string bucketName, string objectName, string lastModified, long size, string eTag, string ownerId, string ownerName, string uploadId, string versionId, bool latestVersion, bool deleted, CancellationToken cancellationToken);
	Task FirePrefixList(string bucketName, string prefix, CancellationToken cancellationToken);
	/// <summary>
	/// Parts are numbered with an int partNumber and carry their own size and ETag.
	/// </summary>
	Task FirePartList(int partNumber, string objectName, string lastModified, long size, string ETag, string ownerId, string ownerName, CancellationToken cancellationToken);
}
}
