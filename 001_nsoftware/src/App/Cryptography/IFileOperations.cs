/*
 * Remote session setup: setters for user, password, host and path, plus Connect and Disconnect.
 */
namespace App.Cryptography{
public interface IFileOperations{void SetUser(string user);void SetPassword(string password);void SetHost(string host);void SetPath(string path);void Connect();void Disconnect();}}
