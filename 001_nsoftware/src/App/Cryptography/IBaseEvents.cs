/*
 * Minimal connection callback set: connected, status changes, disconnected and errors, each with a
 * numeric code and text.
 */
namespace App.Cryptography{
public interface IBaseEvents{void FireConnected(int statusCode ,string description);void FireConnectionStatus(string connectionEvent ,int statusCode
,string description);void FireDisconnected(int statusCode ,string description);void FireError(int errorCode ,string description);}}
