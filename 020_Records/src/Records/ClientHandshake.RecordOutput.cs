/*
 * Sends outgoing data over a client record channel: it splits application data into fragments,
 * frames records, protects them on either an AEAD path or a block-cipher path, and routes failures
 * to handlers. WriteFragmentsAsync and SendRecordAsync pass data to r, while SendPlainRecordAsync
 * builds a record and hands it to wp when the active security context's M() is true, or to wF
 * otherwise. The field biz is shared state: HashAndAppendAsync appends to it while it is non-null,
 * and ProcessQueuedAsync drains it. Errors from the send steps are passed to wS and rethrown as
 * TlsException.
 */
using System;
using System.Threading.Tasks;

namespace Records {

    internal sealed partial class ClientHandshake : IRecordChannel
    {
        private async Task AppendAndFlushAsync(byte[] data, int offset, int count)
        {
            // A zero count returns before the lock, so no buffer is built and no send or
            // completion step runs.
            if (count == 0)
            {
                return;
            }
            Exception exception = null;
            ByteBuffer buffer = null;
            // The new buffer is sized and filled under the lock on y, so bio and the new data are
            // combined as one snapshot; for example, 10 pending bytes plus count 5 gives a 15-byte
            // buffer.
            lock (this.y)
            {
                int length = this.bio != null ? this.bio.Length : 0;
                buffer = new ByteBuffer(length + count);
                if (length > 0)
                {
                    buffer.U(this.bio);
                }
                buffer.s(data, offset, count);
            }
            try
            {
                await this.wV(buffer);
            }
            catch (Exception exception_0)
            {
                exception = exception_0;
            }
            // The failure goes to wS first, then is rethrown; an existing TlsException is thrown
            // as it is, and any other exception is wrapped.
            if (exception != null)
            {
                await this.wS(exception);
                if (exception is TlsException)
                {
                    throw exception;
                }
                throw new TlsException(exception);
            }
            // The completion call only happens after a send that did not fail.
            if (this.RecordVersion == 20 && this.bkl != null)
            {
                this.bkl.yH(true);
            }
        }

        private async Task EncryptAndSendAsync(byte[] data, int offset, int count, int length)
        {
            // When RecordVersion is 20 and bkl is present, the data goes to bkl.e and the waiting
            // and encryption steps below are skipped.
            if (this.RecordVersion == 20 && this.bkl != null)
            {
                await this.bkl.e(data, offset, count, length, count);
                return;
            }
            // Waits by awaiting V() for as long as A() is true and o is false, before anything is
            // written.
            while (this.A() && !this.o)
            {
                await this.V();
            }
            try
            {
                await this.C(data, offset, count, length);
            }
            catch (Exception exception)
            {
                await this.wS(exception);
                if (exception is TlsException)
                {
                    throw;
                }
                throw new TlsException(exception);
            }
        }

        private async Task RaiseErrorAsync(int code, string message)
        {
            // Alert level 2 is the fatal level in TLS. The method always ends by throwing; if
            // SendAlert itself fails, that exception propagates instead.
            await this.SendAlert(2, code);
            throw new TlsException(message);
        }

        private async Task NotifyHandlerAsync(TlsException error)
        {
            ChatSession chatSession = null;
            if (this.bkm != null)
            {
                // Only a ChatSession handler gets the error, stored first in bkk, while bkl.yw
                // runs whether or not a handler matched.
                if (this.bkm is ChatSession)
                {
                    chatSession = (ChatSession)this.bkm;
                    this.bkk = error;
                    chatSession.OnHandshakeComplete(error);
                }
            }
            if (this.bkl != null)
            {
                await this.bkl.yw();
            }
        }

        private async Task FlushOutputAsync()
        {
            if (this.bkl != null)
            {
                await this.bkl.yx();
            }
        }

        private async Task ReportErrorAsync(Exception error)
        {
            TlsException tlsException;
            // Non-TLS errors are wrapped so bkl.yc and K() always work on a TlsException, while
            // the message given to the sink comes from the original error.
            if (error is TlsException)
            {
                tlsException = (TlsException)error;
            }
            else
            {
                tlsException = new TlsException(error);
            }

            if (this.bkl != null)
            {
                this.bkl.yc(tlsException);
            }
            if (this.bkm != null)
            {
                EmptyArrays sink = this.bkm as EmptyArrays;
                if (sink != null)
                {
                    sink.o(tlsException.K(), error.Message);
                }
            }
            // When RecordVersion is 10, the error is reported to listeners but wu is not awaited.
            if (this.RecordVersion != 10)
            {
                await this.wu(tlsException);
            }
        }

        private async Task ProcessQueuedAsync()
        {
            ByteBuffer buffer = this.biz;
            // biz is cleared before the await, so later HashAndAppendAsync calls stop appending to
            // the queue that is being handed to wF; if biz was already null, wF receives null.
            this.biz = null;
            await this.wF(buffer);
        }

        private async Task WriteFragmentsAsync(byte[] data, int offset, int length, int mode)
        {
            int remaining = length;
            while (remaining > 0)
            {
                // 16384 is the TLS maximum plaintext fragment size; for example, 40000 bytes are
                // sent as 16384, 16384 and 7232. A length of zero or less sends nothing.
                int chunk = Math.Min(16384, remaining);
                while (this.A() && !this.o)
                {
                    await this.V();
                }
                // Content type 23 is TLS application data, and each fragment uses the active
                // security context's version q.
                await this.r((byte)23, this.ActiveSecurityContext.q, data, offset, chunk);
                // Mode 2 passes the encoded chunk to bkl.yy, and mode 3 passes null; any other
                // mode passes nothing.
                if (mode == 2 && this.bkl != null)
                {
                    byte[] encoded = TextHelper.M(data, offset, chunk);
                    this.bkl.yy(encoded);
                }
                else if (mode == 3 && this.bkl != null)
                {
                    this.bkl.yy(null);
                }
                offset += chunk;
                remaining -= chunk;
            }
        }

        private async Task SendRecordAsync(byte recordType, short version, ByteBuffer payload)
        {
            // When bkp is set, the payload goes straight to wF without going through r.
            if (this.bkp)
            {
                await this.wF(payload);
                if (this.IsCompressionEnabled)
                {
                    this.SendExtensionMessage(payload, (ByteBuffer)null, true);
                }
                return;
            }
            await this.r(recordType, version, payload.B(), 0, payload.X());
        }

        private async Task SendPlainRecordAsync(byte recordType, short version, byte[] data, int offset, int length)
        {
            if (this.IsMultiplexedRecords)
            {
                // 771 is 0x0303, the legacy record version written in record headers when
                // IsMultiplexedRecords is true.
                version = 771;
            }
            ByteBuffer packet = this.B(recordType, version);
            packet.kM(length);
            packet.s(data, offset, length);
            // With an active security context reporting M(), the framed packet is protected
            // through wp; otherwise it is written as plaintext.
            if (this.ActiveSecurityContext != null && this.ActiveSecurityContext.M())
            {
                packet.A();
                await this.wp(packet);
                return;
            }
            await this.wF(packet);
            if (this.IsCompressionEnabled)
            {
                this.SendExtensionMessage(packet, (ByteBuffer)null, true);
            }
        }

        private async Task WriteBufferAsync(ByteBuffer buffer)
        {
            this.SendHandshakeMessage(buffer);
            this.bis.U(buffer.B());
            // Content type 22 is TLS handshake. The buffer goes to SendHandshakeMessage and bis
            // before the record is sent.
            await this.q(22, this.biq.q, buffer);
        }

        private async Task EncryptRecordAsync(ByteBuffer record)
        {
            // The header fields are read in order (type, version, length) before the body, so this
            // order must match how B frames records.
            byte contentType = record.V();
            // The real content type is kept because, for multiplexed records, the outer header
            // always says 23 and the real type is placed inside the encrypted data.
            byte contentTypeCopy = contentType;
            short version = record.l();
            if (this.IsMultiplexedRecords)
            {
                contentType = 23;
            }
            int plainLength = record.l();
            ByteBuffer body = new ByteBuffer();
            int blockSize = this.ActiveSecurityContext.dap.W.F();
            byte[] plaintext = record.kN(plainLength);
            if (this.IsMultiplexedRecords)
            {
                this.LogBytes("AEAD plainText", plaintext);
                int paddingLength = 0;
                // paddingLength is 0, so the inner plaintext is the data plus one content-type
                // byte; for example, 100 bytes become 101.
                byte[] paddedPlaintext = new byte[plaintext.Length + 1 + paddingLength];
                Array.Copy(plaintext, 0, paddedPlaintext, 0, plaintext.Length);
                paddedPlaintext[plaintext.Length] = contentTypeCopy;
                for (int padIndex = 0; padIndex < paddingLength; padIndex++)
                {
                    paddedPlaintext[plaintext.Length + padIndex + 1] = 0;
                }
                plaintext = paddedPlaintext;
                this.LogBytes("AEAD plainTextWithPadding", paddedPlaintext);
            }
            ByteBuffer output = this.B(contentType, version);
            if (this.ActiveSecurityContext.dap.W.KV())
            {
                ByteBuffer nonce = new ByteBuffer();
                ByteBuffer additionalData = new ByteBuffer();
                long sequenceNumber = this.ActiveSecurityContext.dap.A();
                // In multiplexed mode, the nonce comes from ComputeAeadNonce with the seed and
                // sequence number, and the additional data is the outer header (type, version and
                // a length).
                if (this.IsMultiplexedRecords)
                {
                    byte[] nonceSeed = this.ActiveSecurityContext.dap.B();
                    nonce.U(this.ComputeAeadNonce(nonceSeed, sequenceNumber));
                    additionalData.j(contentType);
                    additionalData.kk(version);
                    additionalData.kM(plaintext.Length + this.ActiveSecurityContext.dap.W.Kd());
                }
                else
                {
                    // Otherwise the sequence number is used in the nonce, in the additional data
                    // and, below, in the record itself, and the additional data carries the
                    // plaintext length.
                    nonce.U(this.ActiveSecurityContext.dap.B());
                    nonce.kP(sequenceNumber);
                    additionalData.kP(sequenceNumber);
                    additionalData.j(contentType);
                    additionalData.kk(version);
                    additionalData.kM(plainLength);
                }
                this.ActiveSecurityContext.dap.W.Y(nonce.g(), additionalData.g(), null);
                if (this.IsDebugEnabled)
                {
                    this.LogBytes("AEAD encrypt Nonce", nonce.g());
                    this.LogBytes("AEAD encrypt additional_data", additionalData.g());
                }
                byte[] sealedData = this.ActiveSecurityContext.dap.W.l(plaintext);
                this.LogBytes("AEAD encrypted data+tag", sealedData);
                if (this.IsMultiplexedRecords)
                {
                    output.kM(sealedData.Length);
                    output.U(sealedData);
                }
                else
                {
                    // The 8 added to the length accounts for the long sequence number written
                    // before the sealed data.
                    output.kM(8 + sealedData.Length);
                    output.kP(sequenceNumber);
                    output.U(sealedData);
                }
                await this.wF(output);
            }
            else
            {
                // When Kc() is false and p() is true, a block-sized value from HmacHelper.wt is
                // placed before the plaintext.
                if (!this.ActiveSecurityContext.dap.W.Kc() && this.ActiveSecurityContext.p())
                {
                    byte[] filler = HmacHelper.wt(blockSize);
                    body.U(filler);
                }
                body.U(plaintext);
                long plainSequence = this.ActiveSecurityContext.dap.A();
                this.ComputeAeadNonce(plaintext, body, plainSequence, contentType);
                if (!this.ActiveSecurityContext.dap.W.Kc())
                {
                    int remainder = body.X();
                    // For a 16-byte block and 37 body bytes, (37 + 1) % 16 is 6, so fillCount is
                    // 10; the loop and the final call make 11 entries, for 48 bytes. When the sum
                    // is already a multiple of the block size, the formula gives the block size,
                    // which is reset to 0.
                    int fillCount = blockSize - (remainder + 1) % blockSize;
                    if (fillCount == blockSize)
                    {
                        fillCount = 0;
                    }
                    for (int fillIndex = 0; fillIndex < fillCount; fillIndex++)
                    {
                        body.r(fillCount);
                    }
                    body.r(fillCount);
                }
                byte[] plain = body.g();
                this.LogBytes("Plain", plain);
                byte[] encrypted = this.ActiveSecurityContext.dap.W.l(plain);
                this.LogBytes("Encrypted", encrypted);
                output.kM(encrypted.Length);
                output.U(encrypted);
                await this.wF(output);
            }
            if (this.IsCompressionEnabled)
            {
                this.SendExtensionMessage(record, output, true);
            }
        }

        private async Task HashAndAppendAsync(ByteBuffer packet)
        {
            byte[] data = packet.B();
            int length = packet.X();
            // While biz is non-null, packets are appended to it instead of going to bkl.e;
            // ProcessQueuedAsync later drains this queue.
            if (this.biz != null)
            {
                this.biz.s(data, 0, length);
                return;
            }
            if (this.bkl != null)
            {
                await this.bkl.e(data, 0, length, 1, length);
            }
        }

    }

}
