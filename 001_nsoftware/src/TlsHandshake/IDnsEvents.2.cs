/*
 * DNS callbacks: completion of a request by id with status, cache entries with name, type, TTL,
 * length, section, value and info, and errors.
 */
namespace TlsHandshake{
public interface IDnsEvents{void FireError(int errorCode ,string description);void FireRequestComplete(int requestId ,int statusCode ,string description
);void FireDNSCacheEntry(string recordName ,int recordType ,int timeToLive ,int dataLength ,string section ,string recordValue ,string recordInfo
);}}
