/*
 * Extends ICryptoTransform and IDisposable with retrieval of a final block and setting of the key.
 */
using System;
using System.Security.Cryptography;
namespace TlsHandshake{
public interface ICryptoStream:ICryptoTransform ,IDisposable{byte[] GetFinalBlock();void SetKey(byte[] key);}}
