/*
 * Callbacks for a child process wrapper: connection-style lifecycle and errors, plus standard
 * output and standard error chunks, each with an end-of-line flag.
 */
namespace App.Cryptography{
public interface IProcessEvents2{void FireConnected(int statusCode ,string description);void FireConnectionStatus(string connectionEvent ,int statusCode ,
string description);void FireDisconnected(int statusCode ,string description);void FireError(int errorCode ,string description);void FireStderr
(byte[] text ,bool EOL);void FireStdout(byte[] text ,bool EOL);}}
