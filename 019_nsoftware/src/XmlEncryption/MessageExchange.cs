/*
 * Exposes the inherited symmetric cipher's buffer operations: one method encrypts a byte array,
 * the other decrypts one.
 */
using System;
using System.Threading.Tasks;
#pragma warning disable 1591

namespace XmlEncryption
{
  internal sealed class MessageExchange : SymmetricCipher
  {
    public async Task<byte[]> ExchangeAsync(byte[] e)
    {
      return await this.EncryptBufferAsync(e, false);
    }

    public async Task<byte[]> ExchangeFrameAsync(byte[] e)
    {
      // Mirrors ExchangeAsync but decrypts, passing the same false flag.
      return await this.DecryptBufferAsync(e, false);
    }
  }
}
