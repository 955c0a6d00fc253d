/*
 * Adds fragment completion with a writable interrupt flag and part list entries to the storage,
 * transfer and TLS callbacks.
 */
namespace TlsHandshake{
public interface IFragmentEvents:IS3StorageEvents ,IProgressTransferEvents ,ISslEvents{void FireFragmentComplete(int fragmentNumber ,int fragmentCount ,bool[] interrupt);void FirePartList
(int partNumber ,string objectName ,string lastModified ,long size ,string ETag ,string ownerId ,string ownerName);}}
