/*
 * Single callback reporting an error code and description.
 */
namespace TlsHandshake{
public interface IErrorEvents{void FireError(int errorCode ,string description);}}
