/*
 * Route trace callbacks: each hop with address and duration, its resolved host name with status,
 * and errors.
 */
namespace TlsHandshake{
internal interface ITraceEvents{void FireError(int errorCode ,string description);void FireHop(int hopNumber ,string hostAddress ,int duration);void FireHopResolved
(int hopNumber ,int statusCode ,string hopHostName);}}
