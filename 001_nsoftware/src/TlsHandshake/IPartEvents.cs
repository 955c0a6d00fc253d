/*
 * Multipart processing callbacks: percent progress, errors, and per-part headers with raw byte
 * values.
 */
namespace TlsHandshake{
public interface IPartEvents{void FireProgress(int percentDone);void FireError(int errorCode ,string description);void FireHeader(int partIndex ,
string field ,byte[] value);}}
