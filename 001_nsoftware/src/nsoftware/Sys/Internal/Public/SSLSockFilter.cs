using System;
using System.Runtime.InteropServices;

namespace nsoftware.Sys.Internal.Public
{
   // Schannel (secur32) calls of the platform TLS channel (CertificateTools.SslChannel): handshake
   // steps, record sealing/unsealing, control tokens and context attributes. Windows-only.

   /// <summary>
   /// An SSPI buffer as the channel sees it. After DecryptData, pvBuffer holds the buffer's offset in
   /// the caller's receive buffer (not a native pointer); after a handshake step it is the native
   /// token SSPI allocated (freed with FreeContextBuffer).
   /// </summary>
   [StructLayout(LayoutKind.Sequential)]
   internal struct SecBuffer
   {
      public int cbBuffer;
      public uint BufferType;
      public IntPtr pvBuffer;
   }

   [StructLayout(LayoutKind.Sequential)]
   internal struct SecPkgContext_StreamSizes
   {
      public int cbHeader, cbTrailer, cbMaximumMessage, cBuffers, cbBlockSize;
   }

   [StructLayout(LayoutKind.Sequential)]
   internal struct SecPkgContext_ConnectionInfo
   {
      public uint dwProtocol, aiCipher, dwCipherStrength, aiHash, dwHashStrength, aiExch, dwExchStrength;
   }

   internal static class SSLSockFilter
   {
      private const int SECBUFFER_EMPTY = 0, SECBUFFER_DATA = 1, SECBUFFER_TOKEN = 2, SECBUFFER_EXTRA = 5;
      private const int SECBUFFER_STREAM_TRAILER = 6, SECBUFFER_STREAM_HEADER = 7, SECBUFFER_APPLICATION_PROTOCOLS = 18;
      private const int SECPKG_ATTR_STREAM_SIZES = 4, SECPKG_ATTR_REMOTE_CERT_CONTEXT = 0x53, SECPKG_ATTR_CONNECTION_INFO = 0x5a;
      private const int SCHANNEL_SHUTDOWN = 1, SCHANNEL_ALERT = 2;

      [DllImport("secur32.dll", EntryPoint = "AcceptSecurityContext")]
      private static extern int AcceptSecurityContextFirst(SecHandle credentials, IntPtr context, ref SecBufferDesc input, int contextReq, int dataRep, SecHandle newContext, ref SecBufferDesc output, out int contextAttr, out long expiry);
      [DllImport("secur32.dll")]
      private static extern int AcceptSecurityContext(SecHandle credentials, SecHandle context, ref SecBufferDesc input, int contextReq, int dataRep, SecHandle newContext, ref SecBufferDesc output, out int contextAttr, out long expiry);
      [DllImport("secur32.dll", CharSet = CharSet.Unicode, EntryPoint = "InitializeSecurityContext")]
      private static extern int InitializeSecurityContextNoInput(SecHandle credentials, SecHandle context, string target, int contextReq, int reserved1, int dataRep, IntPtr input, int reserved2, SecHandle newContext, ref SecBufferDesc output, out int contextAttr, out long expiry);
      [DllImport("secur32.dll")]
      private static extern int ApplyControlToken(SecHandle context, ref SecBufferDesc input);
      [DllImport("crypt32.dll")]
      private static extern bool CertFreeCertificateContext(IntPtr certContext);

      private static readonly int Size = Marshal.SizeOf(typeof(SecBufferNative));

      private static IntPtr Buffers(SecBufferNative[] buffers)
      {
         IntPtr array = Marshal.AllocHGlobal(Size * buffers.Length);
         for (int i = 0; i < buffers.Length; i++) Marshal.StructureToPtr(buffers[i], array + i * Size, false);
         return array;
      }

      private static SecBufferNative Read(IntPtr array, int index)
      {
         return (SecBufferNative)Marshal.PtrToStructure(array + index * Size, typeof(SecBufferNative));
      }

      private static IntPtr Copy(byte[] data, int offset, int count)
      {
         IntPtr p = Marshal.AllocHGlobal(Math.Max(1, count));
         if (count > 0) Marshal.Copy(data, offset, p, count);
         return p;
      }

      /// <summary>
      /// One handshake step: a client's InitializeSecurityContext (the first call takes no input but
      /// the optional ALPN list), a server's AcceptSecurityContext. count bytes of handshake records
      /// from offset are the input; extra receives how many trailing input bytes were not consumed.
      /// output is the token to send (SSPI memory).
      /// </summary>
      public static int HandshakeStep(SecHandle credentials, string target, bool server, int contextReq, byte[] input, int offset, int count, byte[] applicationProtocols, ref SecHandle context, out SecBuffer output, out int extra, out int attributes)
      {
         bool first = context == null;
         SecHandle newContext = first ? new SecHandle() : context;
         IntPtr outArray = Buffers(new SecBufferNative[] { new SecBufferNative { BufferType = SECBUFFER_TOKEN } });
         SecBufferDesc outDesc = new SecBufferDesc { ulVersion = 0, cBuffers = 1, pBuffers = outArray };
         IntPtr data = IntPtr.Zero, alpn = IntPtr.Zero, inArray = IntPtr.Zero, inDescPtr = IntPtr.Zero;
         long expiry;
         int status;
         extra = 0;
         try
         {
            System.Collections.Generic.List<SecBufferNative> inBuffers = new System.Collections.Generic.List<SecBufferNative>();
            if (!(first && !server))
            {
               data = Copy(input, offset, count);
               inBuffers.Add(new SecBufferNative { cbBuffer = count, BufferType = SECBUFFER_TOKEN, pvBuffer = data });
               inBuffers.Add(new SecBufferNative { BufferType = SECBUFFER_EMPTY });
            }
            if (applicationProtocols != null)
            {
               alpn = Copy(applicationProtocols, 0, applicationProtocols.Length);
               inBuffers.Add(new SecBufferNative { cbBuffer = applicationProtocols.Length, BufferType = SECBUFFER_APPLICATION_PROTOCOLS, pvBuffer = alpn });
            }
            SecBufferDesc inDesc = new SecBufferDesc { ulVersion = 0, cBuffers = inBuffers.Count };
            if (inBuffers.Count > 0)
            {
               inArray = Buffers(inBuffers.ToArray());
               inDesc.pBuffers = inArray;
            }
            if (server)
            {
               status = first
                  ? AcceptSecurityContextFirst(credentials, IntPtr.Zero, ref inDesc, contextReq, 0, newContext, ref outDesc, out attributes, out expiry)
                  : AcceptSecurityContext(credentials, context, ref inDesc, contextReq, 0, newContext, ref outDesc, out attributes, out expiry);
            }
            else if (first)
            {
               if (inBuffers.Count > 0)
               {
                  inDescPtr = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(SecBufferDesc)));
                  Marshal.StructureToPtr(inDesc, inDescPtr, false);
               }
               status = SecurityBase.InitializeSecurityContextFirst(credentials, IntPtr.Zero, target, contextReq, 0, 0, inDescPtr, 0, newContext, ref outDesc, out attributes, out expiry);
            }
            else
            {
               status = SecurityBase.InitializeSecurityContext(credentials, context, target, contextReq, 0, 0, ref inDesc, 0, newContext, ref outDesc, out attributes, out expiry);
            }
            if (inBuffers.Count > 1)
            {
               SecBufferNative rest = Read(inArray, 1);
               if (rest.BufferType == SECBUFFER_EXTRA) extra = rest.cbBuffer;
            }
            if (first && (status >= 0 || newContext.dwLower != IntPtr.Zero || newContext.dwUpper != IntPtr.Zero)) context = newContext;
            SecBufferNative token = Read(outArray, 0);
            output = new SecBuffer { cbBuffer = token.cbBuffer, BufferType = (uint)token.BufferType, pvBuffer = token.pvBuffer };
            return status;
         }
         finally
         {
            Marshal.FreeHGlobal(outArray);
            if (data != IntPtr.Zero) Marshal.FreeHGlobal(data);
            if (alpn != IntPtr.Zero) Marshal.FreeHGlobal(alpn);
            if (inArray != IntPtr.Zero) Marshal.FreeHGlobal(inArray);
            if (inDescPtr != IntPtr.Zero) Marshal.FreeHGlobal(inDescPtr);
         }
      }

      /// <summary>
      /// Applies a shutdown (alertType 0) or alert token to the context and returns the record the
      /// next handshake step produces for it (close_notify or the alert).
      /// </summary>
      public static byte[] ControlRecord(SecHandle credentials, SecHandle context, bool server, int contextReq, int alertType, int alertNumber)
      {
         int[] token = alertType == 0 ? new int[] { SCHANNEL_SHUTDOWN } : new int[] { SCHANNEL_ALERT, alertType, alertNumber };
         IntPtr tokenData = Marshal.AllocHGlobal(4 * token.Length);
         IntPtr array = IntPtr.Zero;
         try
         {
            Marshal.Copy(token, 0, tokenData, token.Length);
            array = Buffers(new SecBufferNative[] { new SecBufferNative { cbBuffer = 4 * token.Length, BufferType = SECBUFFER_TOKEN, pvBuffer = tokenData } });
            SecBufferDesc desc = new SecBufferDesc { ulVersion = 0, cBuffers = 1, pBuffers = array };
            int status = ApplyControlToken(context, ref desc);
            if (status != 0) throw new NSSystemException(status);
         }
         finally
         {
            Marshal.FreeHGlobal(tokenData);
            if (array != IntPtr.Zero) Marshal.FreeHGlobal(array);
         }
         IntPtr outArray = Buffers(new SecBufferNative[] { new SecBufferNative { BufferType = SECBUFFER_TOKEN } });
         try
         {
            SecBufferDesc outDesc = new SecBufferDesc { ulVersion = 0, cBuffers = 1, pBuffers = outArray };
            int attributes, status;
            long expiry;
            if (server)
            {
               SecBufferDesc empty = new SecBufferDesc();
               status = AcceptSecurityContext(credentials, context, ref empty, contextReq, 0, context, ref outDesc, out attributes, out expiry);
            }
            else
            {
               status = InitializeSecurityContextNoInput(credentials, context, null, contextReq, 0, 0, IntPtr.Zero, 0, context, ref outDesc, out attributes, out expiry);
            }
            if (status < 0) throw new NSSystemException(status);
            SecBufferNative t = Read(outArray, 0);
            SecBuffer result = new SecBuffer { cbBuffer = t.cbBuffer, BufferType = (uint)t.BufferType, pvBuffer = t.pvBuffer };
            byte[] record = GetBuffer(result);
            FreeContextBuffer(result);
            return record;
         }
         finally { Marshal.FreeHGlobal(outArray); }
      }

      public static byte[] GetBuffer(SecBuffer buffer)
      {
         byte[] data = new byte[buffer.cbBuffer];
         if (buffer.cbBuffer > 0 && buffer.pvBuffer != IntPtr.Zero) Marshal.Copy(buffer.pvBuffer, data, 0, buffer.cbBuffer);
         return data;
      }

      public static void FreeContextBuffer(SecBuffer buffer)
      {
         if (buffer.pvBuffer != IntPtr.Zero) SecurityBase.FreeContextBuffer(buffer.pvBuffer);
      }

      /// <summary>
      /// Seals length bytes placed at buffer[headerSize] in place: header, data and trailer; returns
      /// the record length.
      /// </summary>
      public static int Encrypt(byte[] buffer, int headerSize, int trailerSize, int length, SecHandle context)
      {
         IntPtr data = Copy(buffer, 0, headerSize + length + trailerSize);
         IntPtr array = Buffers(new SecBufferNative[] {
            new SecBufferNative { cbBuffer = headerSize, BufferType = SECBUFFER_STREAM_HEADER, pvBuffer = data },
            new SecBufferNative { cbBuffer = length, BufferType = SECBUFFER_DATA, pvBuffer = data + headerSize },
            new SecBufferNative { cbBuffer = trailerSize, BufferType = SECBUFFER_STREAM_TRAILER, pvBuffer = data + headerSize + length },
            new SecBufferNative { BufferType = SECBUFFER_EMPTY } });
         try
         {
            SecBufferDesc desc = new SecBufferDesc { ulVersion = 0, cBuffers = 4, pBuffers = array };
            int status = SecurityBase.EncryptMessage(context, 0, ref desc, 0);
            if (status != 0) throw new NSSystemException(status);
            int total = Read(array, 0).cbBuffer + Read(array, 1).cbBuffer + Read(array, 2).cbBuffer;
            Marshal.Copy(data, buffer, 0, total);
            return total;
         }
         finally
         {
            Marshal.FreeHGlobal(data);
            Marshal.FreeHGlobal(array);
         }
      }

      /// <summary>
      /// Unseals the records in receiveBuffer[start, end). The plaintext replaces the record in the
      /// receive buffer; buffers receives the four SSPI buffers with pvBuffer as offsets into it.
      /// Returns the SSPI status (SEC_E_INCOMPLETE_MESSAGE leaves everything unchanged).
      /// </summary>
      public static int DecryptData(SecBuffer[] buffers, SecHandle context, byte[] receiveBuffer, int start, int end)
      {
         int count = end - start;
         IntPtr data = Copy(receiveBuffer, start, count);
         IntPtr array = Buffers(new SecBufferNative[] {
            new SecBufferNative { cbBuffer = count, BufferType = SECBUFFER_DATA, pvBuffer = data },
            new SecBufferNative { BufferType = SECBUFFER_EMPTY }, new SecBufferNative { BufferType = SECBUFFER_EMPTY }, new SecBufferNative { BufferType = SECBUFFER_EMPTY } });
         try
         {
            SecBufferDesc desc = new SecBufferDesc { ulVersion = 0, cBuffers = 4, pBuffers = array };
            int qop;
            int status = SecurityBase.DecryptMessage(context, ref desc, 0, out qop);
            if (status == unchecked((int)0x80090318)) return status;
            Marshal.Copy(data, receiveBuffer, start, count);
            for (int i = 0; i < 4 && i < buffers.Length; i++)
            {
               SecBufferNative b = Read(array, i);
               long at = b.pvBuffer == IntPtr.Zero ? start : start + (b.pvBuffer.ToInt64() - data.ToInt64());
               buffers[i] = new SecBuffer { cbBuffer = b.cbBuffer, BufferType = (uint)b.BufferType, pvBuffer = new IntPtr(at) };
            }
            return status;
         }
         finally
         {
            Marshal.FreeHGlobal(data);
            Marshal.FreeHGlobal(array);
         }
      }

      /// <summary>
      /// After DecryptData: moves the plaintext to receiveBuffer[decrypted] and the undecrypted rest
      /// (the EXTRA buffer) right after it, and advances both counts.
      /// </summary>
      public static void LocateData(byte[] receiveBuffer, SecBuffer[] buffers, ref int decrypted, ref int received)
      {
         int plain = 0, extra = 0, extraAt = 0;
         foreach (SecBuffer b in buffers)
         {
            if (b.BufferType == SECBUFFER_DATA && plain == 0 && b.cbBuffer > 0)
            {
               Array.Copy(receiveBuffer, (int)b.pvBuffer.ToInt64(), receiveBuffer, decrypted, b.cbBuffer);
               plain = b.cbBuffer;
            }
            else if (b.BufferType == SECBUFFER_EXTRA)
            {
               extra = b.cbBuffer;
               extraAt = received - extra;
            }
         }
         if (extra > 0) Array.Copy(receiveBuffer, extraAt, receiveBuffer, decrypted + plain, extra);
         decrypted += plain;
         received = decrypted + extra;
      }

      public static int QueryContextAttributes(SecHandle context, ref SecPkgContext_StreamSizes sizes)
      {
         IntPtr p = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(SecPkgContext_StreamSizes)));
         try
         {
            int status = SecurityBase.QueryContextAttributes(context, SECPKG_ATTR_STREAM_SIZES, p);
            if (status == 0) sizes = (SecPkgContext_StreamSizes)Marshal.PtrToStructure(p, typeof(SecPkgContext_StreamSizes));
            return status;
         }
         finally { Marshal.FreeHGlobal(p); }
      }

      public static int QueryContextAttributes(SecHandle context, ref SecPkgContext_ConnectionInfo info)
      {
         IntPtr p = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(SecPkgContext_ConnectionInfo)));
         try
         {
            int status = SecurityBase.QueryContextAttributes(context, SECPKG_ATTR_CONNECTION_INFO, p);
            if (status == 0) info = (SecPkgContext_ConnectionInfo)Marshal.PtrToStructure(p, typeof(SecPkgContext_ConnectionInfo));
            return status;
         }
         finally { Marshal.FreeHGlobal(p); }
      }

      /// <summary>The peer's certificate context (free with FreeCertificate); zero when there is none.</summary>
      public static IntPtr GetRemoteCertificate(SecHandle context)
      {
         IntPtr p = Marshal.AllocHGlobal(IntPtr.Size);
         try
         {
            Marshal.WriteIntPtr(p, IntPtr.Zero);
            return SecurityBase.QueryContextAttributes(context, SECPKG_ATTR_REMOTE_CERT_CONTEXT, p) == 0 ? Marshal.ReadIntPtr(p) : IntPtr.Zero;
         }
         finally { Marshal.FreeHGlobal(p); }
      }

      public static void FreeCertificate(IntPtr certContext)
      {
         if (certContext != IntPtr.Zero) CertFreeCertificateContext(certContext);
      }
   }
}
