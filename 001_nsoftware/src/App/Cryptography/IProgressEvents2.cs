/*
 * Connection lifecycle and error callbacks plus a progress callback reporting an int percentage.
 */
namespace App.Cryptography{
public interface IProgressEvents2{void FireConnected(int statusCode ,string description);void FireConnectionStatus(string connectionEvent ,int statusCode ,
string description);void FireDisconnected(int statusCode ,string description);void FireError(int errorCode ,string description);void FireProgress
(int percentDone);}}
