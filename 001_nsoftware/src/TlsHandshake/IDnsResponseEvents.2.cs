/*
 * Lookup callbacks: each response gives request id, domain, mail server, precedence, TTL, status
 * and an authoritative flag; errors separately.
 */
namespace TlsHandshake{
public interface IDnsResponseEvents{void FireError(int errorCode ,string description);void FireResponse(int requestId ,string domain ,string mailServer ,int
 precedence ,int timeToLive ,int statusCode ,string description ,bool authoritative);}}
