using System;

namespace norviNor {
  /// <summary>
  /// Storage listing contract; it inherits the transfer events of IRestTransferEvents and the secure-channel events
  /// of ISslClientEvents.
  /// </summary>
  internal interface IStorageEvents : IRestTransferEvents, ISslClientEvents {
    void FireBucketList(String status,String errorcode,String bucketname,String creationdate);
    void FireMetadataList(String metaname,String metadata);
    /// <summary>
    /// ismarker and istruncated describe the listing that this entry is part of.
    /// </summary>
    void FireObjectList(String isprefix,String bucket,String key,long size,String etag,String lastmodified,String owner,String ownerID,String storageClass,bool ismarker,bool istruncated);
    void FirePrefixList(String typeOfPrefix,String prefix);
  }
}
