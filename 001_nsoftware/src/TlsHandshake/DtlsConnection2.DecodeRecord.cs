/*
 * Decrypts the fragment of one record and returns a copy of the record whose fragment holds the
 * plaintext. When _nBh() is true, the fragment is split into an 8-byte explicit nonce, ciphertext
 * and tag, and authenticated data built from the record header is passed to _32G before _nLI
 * decrypts. Otherwise the whole fragment is decrypted and leading offset bytes, trailing padding
 * and MAC are checked and stripped. Every rejection throws MailException.
 */
using System;

#pragma warning disable 1591

namespace TlsHandshake
{
  internal partial class DtlsConnection2 : ExpectSession, IAsyncSender
  {
    public async System.Threading.Tasks.Task<TlsRecord> DecodeRecordAsync(TlsRecord input)
    {
      TlsRecord output = new TlsRecord(input);

      int length = input.Fragment.Length;

      if (securityContext._fqf._PsG._nBh())
      {
        ByteBuffer2 nonce = new ByteBuffer2();
        ByteBuffer2 additionalData = new ByteBuffer2();

        byte[] ciphertext = LicenseChecker.Empty;
        byte[] tag = LicenseChecker.Empty;

        // The fragment must hold the 8-byte explicit nonce plus the tag, whose length _xcc()
        // gives; a 16-byte tag needs at least 24 bytes.
        if (length < 8 + securityContext._fqf._PsG._xcc())
        {
          await WaitForRetransmitAsync(2, 50).ConfigureAwait(false);
          throw new MailException(286, "AEAD encrypted packet is too short.");
        }

        byte[] explicitNonce = StringUtil._z0j(input.Fragment, 0, 8);
        // Ciphertext is what lies between nonce and tag: a 40-byte fragment with a 16-byte tag
        // leaves 40 - 8 - 16 = 16 bytes.
        int ciphertextLength = length - 8 - securityContext._fqf._PsG._xcc();

        // Nonce is the part from _9ig() followed by the explicit 8 bytes taken from the fragment.
        nonce._IhC(securityContext._fqf._PsG._9ig());
        nonce._IhC(explicitNonce);

        // The authenticated data is the record's epoch, sequence number, content type, version and
        // ciphertext length, written in that order.
        additionalData._AeF(input.Epoch);
        additionalData._44I(input.SequenceNumber);
        additionalData._1Ed(input.ContentType);
        additionalData._AeF(input.Version);
        additionalData._AeF(ciphertextLength);

        ciphertext = StringUtil._z0j(input.Fragment, 8, ciphertextLength);
        tag = StringUtil._z0j(input.Fragment, 8 + ciphertextLength, securityContext._fqf._PsG._xcc());

        try
        {
          securityContext._fqf._PsG._32G(nonce._9RC(), additionalData._9RC(), tag);
          if (readyToSend)
            await _IjB("AEAD decrypt Nonce", nonce._9RC()).ConfigureAwait(false);
          if (readyToSend)
            await _IjB("AEAD decrypt additional_data", additionalData._9RC()).ConfigureAwait(false);
          if (readyToSend)
            await _IjB("AEAD decrypt tag", tag).ConfigureAwait(false);
          if (readyToSend)
            await _IjB("AEAD encrypted data", ciphertext).ConfigureAwait(false);
          byte[] plaintext = securityContext._fqf._PsG._nLI(ciphertext);
          await _IjB("AEAD decrypted plaintext", plaintext).ConfigureAwait(false);
          output.Fragment = plaintext;
        }
        catch (Exception ex)
        {
          if (readyToSend)
            await _07C("AEAD decrypt failed. (" + MailException.GetMessage(ex) + ')').ConfigureAwait(false);
          // The inner exception's message reaches only the _07C call; the thrown exception carries
          // a fixed message.
          throw new MailException(286, "AEAD decrypt failed.");
        }
      }
      else
      {
        byte[] encrypted = input.Fragment;

        await _IjB("Encrypted data", encrypted).ConfigureAwait(false);

        byte[] decrypted = LicenseChecker.Empty;

        try
        {
          decrypted = securityContext._fqf._PsG._nLI(encrypted);
        }
        catch (Exception ex)
        {
          throw new MailException(ex);
        }

        await _IjB("Decrypted data", decrypted).ConfigureAwait(false);

        int decryptedLength = decrypted.Length;

        int padding = 0;
        int offset = 0;
        int bad = 0;

        int macLength = securityContext._fqf._PsG._uQi();

        // When _SAF() is false and _bZh() is true, the first _DBc() bytes of the decrypted data
        // are skipped.
        if (!securityContext._fqf._PsG._SAF() && securityContext._bZh())
          offset += securityContext._fqf._PsG._DBc();

        if (decryptedLength < offset + macLength + (securityContext._fqf._PsG._SAF() ? 0 : 1))
          throw new MailException(286, "Invalid MAC found in encrypted packet");

        if (!securityContext._fqf._PsG._SAF())
        {
          // The last byte gives the padding count; padding + 1 bytes are removed. With 64 bytes,
          // offset 16, MAC 20 and last byte 3, data ends at 64 - 20 - 4 = 40, leaving 24 bytes.
          padding = (int)(decrypted[decryptedLength - 1] & 0xFF);

          if (padding + 1 > decryptedLength - offset - macLength)
          {
            // Padding that would overrun is flagged but reset to zero so the MAC check below still
            // indexes within the buffer.
            bad = 1;
            padding = 0;
          }
        }

        int dataEnd = decryptedLength - macLength - (securityContext._fqf._PsG._SAF() ? 0 : padding + 1);
        // Epoch fills the top 16 bits and the sequence number the low 48.
        long sequence = ((long)input.Epoch << 48) | input.SequenceNumber;
        byte[] mac = _LcD(securityContext._fqf, decrypted, offset, dataEnd - offset, sequence, (byte)input.ContentType);

        if (!securityContext._fqf._PsG._SAF() && securityContext._TNC())
        {
          // When _TNC() is true, each padding byte must equal the padding count.
          for (int i = decryptedLength - 2; i >= decryptedLength - 1 - padding; i--)
            bad |= decrypted[i] ^ (byte)padding;
        }

        // Mismatches are ORed into bad across the whole MAC and checked once at the end.
        if (mac == null || mac.Length < macLength)
          bad |= 1;
        else
          for (int j = 0; j < macLength; j++)
            bad |= decrypted[dataEnd + j] ^ mac[j];

        if (bad != 0)
          throw new MailException(286, "Invalid MAC found in encrypted packet");

        output.Fragment = StringUtil._z0j(decrypted, offset, dataEnd - offset);
      }

      return output;
    }
  }
}
