using System;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;

namespace nsoftware.Sys.Internal.Public
{
   // Windows interop the CertificateTools core calls (ICMP, Winsock services, QoS, version, DC lookup,
   // certificate chains, SSPI handles, CryptoAPI key blobs). Windows-only; reached only by those jobs.

   [StructLayout(LayoutKind.Sequential)]
   public class SecHandle
   {
      public IntPtr dwLower;
      public IntPtr dwUpper;
   }

   internal class KEYBLOB
   {
      public BLOBHEADER blobheader;
      public RSAPUBKEY rsapubkey;
      public byte[] modulus;
      public byte[] prime1;
      public byte[] prime2;
      public byte[] exponent1;
      public byte[] exponent2;
      public byte[] coefficient;
      public byte[] privateExponent;
   }

   internal class NSSystemException : System.ComponentModel.Win32Exception
   {
      public NSSystemException(int code) : base(code) { }
   }

   [StructLayout(LayoutKind.Sequential)]
   internal struct ip_option_information
   {
      public byte Ttl;
      public byte Tos;
      public byte Flags;
      public byte OptionsSize;
      public IntPtr OptionsData;
   }

   [StructLayout(LayoutKind.Sequential)]
   internal struct icmp_echo_reply
   {
      public int Address;
      public int Status;
      public int RoundTripTime;
      public short DataSize;
      public short Reserved;
      public IntPtr Data;
      public ip_option_information Options;
   }

   [StructLayout(LayoutKind.Sequential)]
   internal struct in6_addr
   {
      [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
      public byte[] Bytes;
   }

   [StructLayout(LayoutKind.Sequential)]
   internal struct sockaddr_in6
   {
      public short Family;
      public ushort Port;
      public uint FlowInfo;
      public in6_addr In6Address;
      public uint ScopeID;

      public sockaddr_in6(ushort port, uint flowInfo, byte[] address, uint scopeId)
      {
         Family = 23; // AF_INET6
         Port = port;
         FlowInfo = flowInfo;
         In6Address.Bytes = new byte[16];
         if (address != null) Array.Copy(address, In6Address.Bytes, Math.Min(16, address.Length));
         ScopeID = scopeId;
      }
   }

   [StructLayout(LayoutKind.Sequential, Pack = 1)]
   internal struct ipv6_address_ex
   {
      public short Port;
      public int FlowInfo;
      [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
      public byte[] Address;
      public int ScopeID;
   }

   [StructLayout(LayoutKind.Sequential)]
   internal struct icmp6_echo_reply
   {
      public ipv6_address_ex Address;
      public uint Status;
      public uint RoundTripTime;
      public IntPtr Data; // the echoed data follows the reply header
   }

   internal static class CICMPDLL
   {
      [DllImport("icmp.dll", SetLastError = true)]
      public static extern IntPtr IcmpCreateFile();
      [DllImport("icmp.dll", SetLastError = true)]
      public static extern bool IcmpCloseHandle(IntPtr handle);
      [DllImport("icmp.dll", SetLastError = true)]
      public static extern int IcmpSendEcho(IntPtr handle, int destination, byte[] requestData, short requestSize, ref ip_option_information options, IntPtr replyBuffer, int replySize, int timeout);
   }

   internal static class CIPHLPDLL
   {
      [DllImport("iphlpapi.dll", SetLastError = true)]
      public static extern IntPtr IcmpCreateFile();
      [DllImport("iphlpapi.dll", SetLastError = true)]
      public static extern IntPtr Icmp6CreateFile();
      [DllImport("iphlpapi.dll", SetLastError = true)]
      public static extern bool IcmpCloseHandle(IntPtr handle);
      [DllImport("iphlpapi.dll", SetLastError = true)]
      public static extern int IcmpSendEcho(IntPtr handle, int destination, byte[] requestData, short requestSize, ref ip_option_information options, IntPtr replyBuffer, int replySize, int timeout);
      [DllImport("iphlpapi.dll", SetLastError = true)]
      public static extern int Icmp6SendEcho2(IntPtr handle, IntPtr eventHandle, IntPtr apcRoutine, IntPtr apcContext, ref sockaddr_in6 source, ref sockaddr_in6 destination, byte[] requestData, short requestSize, ref ip_option_information options, IntPtr replyBuffer, int replySize, int timeout);
   }

   internal class servent
   {
      public string name;
      public string[] aliases;
      public int port;
      public string protocol;
   }

   internal static class Ws2_32
   {
      [DllImport("ws2_32.dll", CharSet = CharSet.Ansi, SetLastError = true)]
      private static extern IntPtr getservbyport(int port, string proto);
      [DllImport("ws2_32.dll", CharSet = CharSet.Ansi, SetLastError = true)]
      private static extern IntPtr getservbyname(string name, string proto);
      [DllImport("ws2_32.dll")]
      private static extern int WSAGetLastError();

      public static servent GetServiceByPort(int port, string protocol)
      {
         new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp).Close(); // WSAStartup
         return Read(getservbyport(IPAddress.HostToNetworkOrder((short)port) & 0xFFFF, string.IsNullOrEmpty(protocol) ? null : protocol));
      }

      public static servent GetServiceByName(string name, string protocol)
      {
         new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp).Close();
         return Read(getservbyname(name, string.IsNullOrEmpty(protocol) ? null : protocol));
      }

      public static string GetAliases(servent service)
      {
         return service.aliases == null ? "" : string.Join(" ", service.aliases);
      }

      // SERVENT: s_name, s_aliases, then s_port/s_proto (x86) or s_proto/s_port (x64).
      private static servent Read(IntPtr p)
      {
         if (p == IntPtr.Zero) throw new SocketException(WSAGetLastError());
         int ps = IntPtr.Size;
         servent s = new servent();
         s.name = Marshal.PtrToStringAnsi(Marshal.ReadIntPtr(p, 0));
         IntPtr list = Marshal.ReadIntPtr(p, ps);
         System.Collections.Generic.List<string> aliases = new System.Collections.Generic.List<string>();
         for (int i = 0; list != IntPtr.Zero; i++)
         {
            IntPtr a = Marshal.ReadIntPtr(list, i * ps);
            if (a == IntPtr.Zero) break;
            aliases.Add(Marshal.PtrToStringAnsi(a));
         }
         s.aliases = aliases.ToArray();
         short port = ps == 8 ? Marshal.ReadInt16(p, 3 * ps) : Marshal.ReadInt16(p, 2 * ps);
         IntPtr proto = ps == 8 ? Marshal.ReadIntPtr(p, 2 * ps) : Marshal.ReadIntPtr(p, 2 * ps + 4);
         s.port = (ushort)IPAddress.NetworkToHostOrder(port);
         s.protocol = Marshal.PtrToStringAnsi(proto);
         return s;
      }
   }

   internal static class NSSystem
   {
      [StructLayout(LayoutKind.Sequential)]
      private struct QOS_VERSION { public ushort MajorVersion; public ushort MinorVersion; }

      [DllImport("qwave.dll", SetLastError = true)]
      private static extern bool QOSCreateHandle(ref QOS_VERSION version, out IntPtr handle);
      [DllImport("qwave.dll", SetLastError = true)]
      private static extern bool QOSAddSocketToFlow(IntPtr handle, IntPtr socket, byte[] destAddr, int trafficType, int flags, ref int flowId);
      [DllImport("qwave.dll", SetLastError = true, EntryPoint = "QOSCloseHandle")]
      private static extern bool CloseQosNative(IntPtr handle);
      [DllImport("kernel32.dll", EntryPoint = "QueryPerformanceCounter")]
      private static extern bool QueryCounter(ref long count);
      [DllImport("kernel32.dll", EntryPoint = "QueryPerformanceFrequency")]
      private static extern bool QueryFrequency(ref long frequency);
      [DllImport("kernel32.dll", EntryPoint = "SetLastError")]
      private static extern void SetLastErrorNative(int code);

      public static IntPtr AllocHLocal(int size) { return Marshal.AllocHGlobal(size); }

      public static void FreeHLocal(ref IntPtr memory)
      {
         if (memory != IntPtr.Zero) Marshal.FreeHGlobal(memory);
         memory = IntPtr.Zero;
      }

      public static byte[] PtrToByteArray(IntPtr pointer, int length)
      {
         byte[] b = new byte[length];
         if (length > 0) Marshal.Copy(pointer, b, 0, length);
         return b;
      }

      public static int GetLastError() { return Marshal.GetLastWin32Error(); }

      public static string FormatLastError() { return new System.ComponentModel.Win32Exception(GetLastError()).Message; }

      public static string FormatMessage(int code) { return new System.ComponentModel.Win32Exception(code).Message; }

      public static void ClearLastError() { SetLastErrorNative(0); }

      public static bool QueryPerformanceCounter(ref long counter) { return QueryCounter(ref counter); }

      public static bool QueryPerformanceFrequency(ref long frequency) { return QueryFrequency(ref frequency); }

      public static void UpdateQOS(Socket socket, Socket otherSocket, ref IntPtr qosHandle, short trafficType, ref int flowId)
      {
         UpdateQOS(socket, otherSocket, null, ref qosHandle, trafficType, ref flowId, 0);
      }

      public static void UpdateQOS(Socket socket, Socket otherSocket, EndPoint endPoint, ref IntPtr qosHandle, short trafficType, ref int flowId)
      {
         UpdateQOS(socket, otherSocket, endPoint, ref qosHandle, trafficType, ref flowId, 0);
      }

      public static void UpdateQOS(Socket socket, Socket otherSocket, EndPoint endPoint, ref IntPtr qosHandle, short trafficType, ref int flowId, int flags)
      {
         Socket s = socket ?? otherSocket;
         if (qosHandle == IntPtr.Zero)
         {
            QOS_VERSION v = new QOS_VERSION { MajorVersion = 1, MinorVersion = 0 };
            if (!QOSCreateHandle(ref v, out qosHandle)) throw new SocketException(Marshal.GetLastWin32Error());
         }
         byte[] dest = null;
         if (endPoint != null)
         {
            SocketAddress sa = endPoint.Serialize();
            dest = new byte[sa.Size];
            for (int i = 0; i < sa.Size; i++) dest[i] = sa[i];
         }
         if (!QOSAddSocketToFlow(qosHandle, s.Handle, dest, trafficType, flags, ref flowId))
            throw new SocketException(Marshal.GetLastWin32Error());
      }

      public static bool QOSCloseHandle(IntPtr qosHandle) { return CloseQosNative(qosHandle); }
   }

   internal static class RtlLib
   {
      [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
      private struct OSVERSIONINFOEXW
      {
         public int dwOSVersionInfoSize, dwMajorVersion, dwMinorVersion, dwBuildNumber, dwPlatformId;
         [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)] public string szCSDVersion;
         public ushort wServicePackMajor, wServicePackMinor, wSuiteMask;
         public byte wProductType, wReserved;
      }

      [DllImport("ntdll.dll")]
      private static extern int RtlGetVersion(ref OSVERSIONINFOEXW info);

      private static OSVERSIONINFOEXW Query()
      {
         OSVERSIONINFOEXW v = new OSVERSIONINFOEXW();
         v.dwOSVersionInfoSize = Marshal.SizeOf(typeof(OSVERSIONINFOEXW));
         RtlGetVersion(ref v);
         return v;
      }

      /// <summary>major, minor, build.</summary>
      public static int[] GetWin32NTVersionEx()
      {
         OSVERSIONINFOEXW v = Query();
         return new int[] { v.dwMajorVersion, v.dwMinorVersion, v.dwBuildNumber };
      }

      /// <summary>Major version in the high 16 bits, minor in the low 16 (6.3 gives 0x00060003).</summary>
      public static int GetWin32NTVersion()
      {
         OSVERSIONINFOEXW v = Query();
         return (v.dwMajorVersion << 16) | (v.dwMinorVersion & 0xffff);
      }

      public static bool IsServerOS() { return Query().wProductType != 1; } // 1 = VER_NT_WORKSTATION
   }

   internal static class Kerberos
   {
      [DllImport("netapi32.dll", CharSet = CharSet.Unicode)]
      private static extern int DsGetDcName(string computerName, string domainName, IntPtr domainGuid, string siteName, int flags, out IntPtr info);
      [DllImport("netapi32.dll")]
      private static extern int NetApiBufferFree(IntPtr buffer);

      /// <summary>The first domain controller found for the given domains (the machine's domain when none), "" otherwise.</summary>
      public static string GetDefaultDC(string[] domains)
      {
         if (domains == null || domains.Length == 0) domains = new string[] { null };
         foreach (string domain in domains)
         {
            IntPtr info;
            if (DsGetDcName(null, domain, IntPtr.Zero, null, 0x40000000 /* DS_RETURN_DNS_NAME */, out info) != 0) continue;
            try { return Marshal.PtrToStringUni(Marshal.ReadIntPtr(info)).TrimStart('\\'); }
            finally { NetApiBufferFree(info); }
         }
         return "";
      }
   }

   internal static class CertMgrLib
   {
      [StructLayout(LayoutKind.Sequential)]
      private struct CERT_CHAIN_PARA { public int cbSize; public int dwType; public int cUsage; public IntPtr rgpszUsage; }

      [DllImport("crypt32.dll", SetLastError = true)]
      private static extern bool CertGetCertificateChain(IntPtr engine, IntPtr cert, IntPtr time, IntPtr store, ref CERT_CHAIN_PARA para, int flags, IntPtr reserved, out IntPtr chain);

      public static IntPtr GetChainContext(IntPtr certificate)
      {
         CERT_CHAIN_PARA para = new CERT_CHAIN_PARA();
         para.cbSize = Marshal.SizeOf(typeof(CERT_CHAIN_PARA));
         IntPtr chain;
         if (!CertGetCertificateChain(IntPtr.Zero, certificate, IntPtr.Zero, IntPtr.Zero, ref para, 0, IntPtr.Zero, out chain))
            throw new NSSystemException(Marshal.GetLastWin32Error());
         return chain;
      }

      // CERT_CHAIN_CONTEXT: DWORD cbSize, then CERT_TRUST_STATUS.
      public static CERT_TRUST_STATUS GetTrustStatus(IntPtr chain)
      {
         return (CERT_TRUST_STATUS)Marshal.PtrToStructure(new IntPtr(chain.ToInt64() + 4), typeof(CERT_TRUST_STATUS));
      }
   }
}

namespace nsoftware.Sys.Internal.Public
{
   // SSPI (secur32): credentials, security contexts, message sealing, context attributes.
   internal static class SecurityBase
   {
      [DllImport("secur32.dll")]
      internal static extern int FreeCredentialsHandle(SecHandle credentials);
      [DllImport("secur32.dll")]
      internal static extern int DeleteSecurityContext(SecHandle context);
      [DllImport("secur32.dll", CharSet = CharSet.Unicode)]
      internal static extern int AcquireCredentialsHandle(string principal, string package, int credentialUse, IntPtr logonId, IntPtr authData, IntPtr getKeyFn, IntPtr getKeyArg, SecHandle credentials, out long expiry);
      [DllImport("secur32.dll", CharSet = CharSet.Unicode)]
      internal static extern int InitializeSecurityContext(SecHandle credentials, SecHandle context, string target, int contextReq, int reserved1, int dataRep, ref SecBufferDesc input, int reserved2, SecHandle newContext, ref SecBufferDesc output, out int contextAttr, out long expiry);
      [DllImport("secur32.dll", CharSet = CharSet.Unicode, EntryPoint = "InitializeSecurityContext")]
      internal static extern int InitializeSecurityContextFirst(SecHandle credentials, IntPtr context, string target, int contextReq, int reserved1, int dataRep, IntPtr input, int reserved2, SecHandle newContext, ref SecBufferDesc output, out int contextAttr, out long expiry);
      [DllImport("secur32.dll", CharSet = CharSet.Unicode)]
      internal static extern int QueryContextAttributes(SecHandle context, int attribute, IntPtr buffer);
      [DllImport("secur32.dll", CharSet = CharSet.Unicode)]
      internal static extern int QueryCredentialsAttributes(SecHandle credentials, int attribute, IntPtr buffer);
      [DllImport("secur32.dll")]
      internal static extern int FreeContextBuffer(IntPtr buffer);
      [DllImport("secur32.dll")]
      internal static extern int EncryptMessage(SecHandle context, int qop, ref SecBufferDesc message, int sequence);
      [DllImport("secur32.dll")]
      internal static extern int DecryptMessage(SecHandle context, ref SecBufferDesc message, int sequence, out int qop);
   }

   [StructLayout(LayoutKind.Sequential)]
   internal struct SecBufferDesc
   {
      public int ulVersion;
      public int cBuffers;
      public IntPtr pBuffers;
   }

   [StructLayout(LayoutKind.Sequential)]
   internal struct SecBufferNative
   {
      public int cbBuffer;
      public int BufferType;
      public IntPtr pvBuffer;
   }

   [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
   internal struct SEC_WINNT_AUTH_IDENTITY
   {
      public string User;
      public int UserLength;
      public string Domain;
      public int DomainLength;
      public string Password;
      public int PasswordLength;
      public int Flags; // 2 = SEC_WINNT_AUTH_IDENTITY_UNICODE
   }

   internal static class SystemNTLM
   {
      private const int SECBUFFER_DATA = 1, SECBUFFER_TOKEN = 2, SECBUFFER_PADDING = 9, SECBUFFER_STREAM = 10;
      private const int SECPKG_CRED_OUTBOUND = 2, SECPKG_ATTR_SIZES = 0, SECPKG_ATTR_NAMES = 1, SECPKG_ATTR_SESSION_KEY = 9, SECPKG_ATTR_NATIVE_NAMES = 13;
      private const int SEC_I_CONTINUE_NEEDED = 0x90312, MaxToken = 48256;

      private static bool IsEmpty(SecHandle h) { return h == null || (h.dwLower == IntPtr.Zero && h.dwUpper == IntPtr.Zero); }

      public static void FreeHandles(ref SecHandle context, ref SecHandle credentials)
      {
         if (!IsEmpty(context)) SecurityBase.DeleteSecurityContext(context);
         if (!IsEmpty(credentials)) SecurityBase.FreeCredentialsHandle(credentials);
         context = new SecHandle();
         credentials = new SecHandle();
      }

      /// <summary>One step of the client handshake of package (NTLM, Negotiate, Kerberos) toward target.
      /// Credentials are acquired on the first step (the logged-on user's when user is empty); the next
      /// output token is returned and status receives the SSPI result (0 done, SEC_I_CONTINUE_NEEDED).</summary>
      public static byte[] GetAuthenticationToken(string package, string user, string password, string domain, string target, byte[] inputToken, bool useIdentity, ref SecHandle context, ref SecHandle credentials, ref SecHandle input, bool delegation, int contextFlags, ref int status)
      {
         if (context == null) context = new SecHandle();
         if (credentials == null) credentials = new SecHandle();
         long expiry;
         if (IsEmpty(credentials))
         {
            IntPtr identity = IntPtr.Zero;
            try
            {
               if (useIdentity && !string.IsNullOrEmpty(user))
               {
                  SEC_WINNT_AUTH_IDENTITY id = new SEC_WINNT_AUTH_IDENTITY { User = user, UserLength = user.Length, Domain = domain ?? "", DomainLength = (domain ?? "").Length, Password = password ?? "", PasswordLength = (password ?? "").Length, Flags = 2 };
                  identity = Marshal.AllocHGlobal(Marshal.SizeOf(id));
                  Marshal.StructureToPtr(id, identity, false);
               }
               status = SecurityBase.AcquireCredentialsHandle(null, package, SECPKG_CRED_OUTBOUND, IntPtr.Zero, identity, IntPtr.Zero, IntPtr.Zero, credentials, out expiry);
            }
            finally { if (identity != IntPtr.Zero) Marshal.FreeHGlobal(identity); }
            if (status != 0) throw new NSSystemException(status);
         }
         if (delegation) contextFlags |= 1; // ISC_REQ_DELEGATE
         IntPtr outBuf = Marshal.AllocHGlobal(MaxToken);
         IntPtr outSec = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(SecBufferNative)));
         IntPtr inBuf = IntPtr.Zero, inSec = IntPtr.Zero;
         try
         {
            Marshal.StructureToPtr(new SecBufferNative { cbBuffer = MaxToken, BufferType = SECBUFFER_TOKEN, pvBuffer = outBuf }, outSec, false);
            SecBufferDesc output = new SecBufferDesc { ulVersion = 0, cBuffers = 1, pBuffers = outSec };
            int attr;
            SecHandle newContext = context;
            if (IsEmpty(context) || inputToken == null || inputToken.Length == 0)
            {
               status = SecurityBase.InitializeSecurityContextFirst(credentials, IntPtr.Zero, target, contextFlags, 0, 16, IntPtr.Zero, 0, newContext, ref output, out attr, out expiry);
            }
            else
            {
               inBuf = Marshal.AllocHGlobal(inputToken.Length);
               Marshal.Copy(inputToken, 0, inBuf, inputToken.Length);
               inSec = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(SecBufferNative)));
               Marshal.StructureToPtr(new SecBufferNative { cbBuffer = inputToken.Length, BufferType = SECBUFFER_TOKEN, pvBuffer = inBuf }, inSec, false);
               SecBufferDesc inDesc = new SecBufferDesc { ulVersion = 0, cBuffers = 1, pBuffers = inSec };
               status = SecurityBase.InitializeSecurityContext(credentials, context, target, contextFlags, 0, 16, ref inDesc, 0, newContext, ref output, out attr, out expiry);
            }
            if (status < 0) throw new NSSystemException(status);
            SecBufferNative result = (SecBufferNative)Marshal.PtrToStructure(outSec, typeof(SecBufferNative));
            byte[] token = new byte[result.cbBuffer];
            Marshal.Copy(outBuf, token, 0, result.cbBuffer);
            context = newContext;
            return token;
         }
         finally
         {
            Marshal.FreeHGlobal(outBuf); Marshal.FreeHGlobal(outSec);
            if (inBuf != IntPtr.Zero) Marshal.FreeHGlobal(inBuf);
            if (inSec != IntPtr.Zero) Marshal.FreeHGlobal(inSec);
         }
      }

      // SecPkgContext_Sizes: cbMaxToken, cbMaxSignature, cbBlockSize, cbSecurityTrailer
      private static int[] Sizes(SecHandle context)
      {
         IntPtr p = Marshal.AllocHGlobal(16);
         try
         {
            int st = SecurityBase.QueryContextAttributes(context, SECPKG_ATTR_SIZES, p);
            if (st != 0) throw new NSSystemException(st);
            return new int[] { Marshal.ReadInt32(p, 0), Marshal.ReadInt32(p, 4), Marshal.ReadInt32(p, 8), Marshal.ReadInt32(p, 12) };
         }
         finally { Marshal.FreeHGlobal(p); }
      }

      /// <summary>Seals (or only signs, when encrypt is false) length bytes of message: trailer || data || padding.</summary>
      public static byte[] EncryptMessage(SecHandle context, bool encrypt, byte[] message, int length)
      {
         int[] sizes = Sizes(context);
         int[] lens = { sizes[3], length, sizes[2] };
         int[] types = { SECBUFFER_TOKEN, SECBUFFER_DATA, SECBUFFER_PADDING };
         IntPtr[] mem = new IntPtr[3];
         IntPtr arr = Marshal.AllocHGlobal(3 * Marshal.SizeOf(typeof(SecBufferNative)));
         try
         {
            for (int i = 0; i < 3; i++)
            {
               mem[i] = Marshal.AllocHGlobal(Math.Max(1, lens[i]));
               if (i == 1) Marshal.Copy(message, 0, mem[i], length);
               Marshal.StructureToPtr(new SecBufferNative { cbBuffer = lens[i], BufferType = types[i], pvBuffer = mem[i] }, arr + i * Marshal.SizeOf(typeof(SecBufferNative)), false);
            }
            SecBufferDesc desc = new SecBufferDesc { ulVersion = 0, cBuffers = 3, pBuffers = arr };
            int st = SecurityBase.EncryptMessage(context, encrypt ? 0 : unchecked((int)0x80000001) /* SECQOP_WRAP_NO_ENCRYPT */, ref desc, 0);
            if (st != 0) throw new NSSystemException(st);
            System.IO.MemoryStream ms = new System.IO.MemoryStream();
            for (int i = 0; i < 3; i++)
            {
               SecBufferNative b = (SecBufferNative)Marshal.PtrToStructure(arr + i * Marshal.SizeOf(typeof(SecBufferNative)), typeof(SecBufferNative));
               byte[] part = new byte[b.cbBuffer];
               Marshal.Copy(b.pvBuffer, part, 0, b.cbBuffer);
               ms.Write(part, 0, part.Length);
            }
            return ms.ToArray();
         }
         finally
         {
            foreach (IntPtr m in mem) if (m != IntPtr.Zero) Marshal.FreeHGlobal(m);
            Marshal.FreeHGlobal(arr);
         }
      }

      /// <summary>Unseals a message made by EncryptMessage; encrypted tells whether it was encrypted (not only signed).</summary>
      public static byte[] DecryptMessage(SecHandle context, byte[] message, int length, ref bool encrypted)
      {
         IntPtr data = Marshal.AllocHGlobal(Math.Max(1, length));
         int size = Marshal.SizeOf(typeof(SecBufferNative));
         IntPtr arr = Marshal.AllocHGlobal(2 * size);
         try
         {
            Marshal.Copy(message, 0, data, length);
            Marshal.StructureToPtr(new SecBufferNative { cbBuffer = length, BufferType = SECBUFFER_STREAM, pvBuffer = data }, arr, false);
            Marshal.StructureToPtr(new SecBufferNative { cbBuffer = 0, BufferType = SECBUFFER_DATA, pvBuffer = IntPtr.Zero }, arr + size, false);
            SecBufferDesc desc = new SecBufferDesc { ulVersion = 0, cBuffers = 2, pBuffers = arr };
            int qop;
            int st = SecurityBase.DecryptMessage(context, ref desc, 0, out qop);
            if (st != 0) throw new NSSystemException(st);
            encrypted = qop != unchecked((int)0x80000001);
            SecBufferNative b = (SecBufferNative)Marshal.PtrToStructure(arr + size, typeof(SecBufferNative));
            byte[] plain = new byte[b.cbBuffer];
            Marshal.Copy(b.pvBuffer, plain, 0, b.cbBuffer);
            return plain;
         }
         finally { Marshal.FreeHGlobal(data); Marshal.FreeHGlobal(arr); }
      }

      private static IntPtr QueryPointer(SecHandle handle, int attribute, bool credentials, int size)
      {
         IntPtr p = Marshal.AllocHGlobal(size);
         int st = credentials ? SecurityBase.QueryCredentialsAttributes(handle, attribute, p) : SecurityBase.QueryContextAttributes(handle, attribute, p);
         if (st != 0) { Marshal.FreeHGlobal(p); throw new NSSystemException(st); }
         return p;
      }

      private static string ReadName(SecHandle handle, int attribute, bool credentials, int index)
      {
         if (IsEmpty(handle)) return "";
         IntPtr p = QueryPointer(handle, attribute, credentials, 2 * IntPtr.Size);
         try
         {
            IntPtr s = Marshal.ReadIntPtr(p, index * IntPtr.Size);
            string name = s == IntPtr.Zero ? "" : Marshal.PtrToStringUni(s);
            for (int i = 0; i < (attribute == SECPKG_ATTR_NATIVE_NAMES ? 2 : 1); i++)
            {
               IntPtr f = Marshal.ReadIntPtr(p, i * IntPtr.Size);
               if (f != IntPtr.Zero) SecurityBase.FreeContextBuffer(f);
            }
            return name;
         }
         finally { Marshal.FreeHGlobal(p); }
      }

      public static string QueryContextAttrNames(SecHandle context) { return ReadName(context, SECPKG_ATTR_NAMES, false, 0); }

      public static string QueryCredentialsAttrNames(SecHandle credentials) { return ReadName(credentials, SECPKG_ATTR_NAMES, true, 0); }

      /// <summary>The server (service principal) name of the context.</summary>
      public static string QueryKerberosSPN(SecHandle context) { return ReadName(context, SECPKG_ATTR_NATIVE_NAMES, false, 1); }

      // SecPkgContext_SessionKey: ULONG SessionKeyLength; unsigned char* SessionKey
      public static byte[] QuerySessionKey(SecHandle context)
      {
         IntPtr p = QueryPointer(context, SECPKG_ATTR_SESSION_KEY, false, 2 * IntPtr.Size);
         try
         {
            int len = Marshal.ReadInt32(p, 0);
            IntPtr key = Marshal.ReadIntPtr(p, IntPtr.Size);
            byte[] k = new byte[len];
            if (len > 0) Marshal.Copy(key, k, 0, len);
            if (key != IntPtr.Zero) SecurityBase.FreeContextBuffer(key);
            return k;
         }
         finally { Marshal.FreeHGlobal(p); }
      }
   }
}

namespace nsoftware.Sys.Internal.Public
{
   // CNG key storage (ncrypt) and the CryptoAPI algorithm ids of the platform TLS stack.
   internal static class CertLib
   {
      [StructLayout(LayoutKind.Sequential)]
      private struct NCryptBuffer { public int cbBuffer; public int BufferType; public IntPtr pvBuffer; }
      [StructLayout(LayoutKind.Sequential)]
      private struct NCryptBufferDesc { public int ulVersion; public int cBuffers; public IntPtr pBuffers; }

      [DllImport("ncrypt.dll", CharSet = CharSet.Unicode)]
      private static extern int NCryptOpenStorageProvider(out IntPtr provider, string providerName, int flags);
      [DllImport("ncrypt.dll", CharSet = CharSet.Unicode)]
      private static extern int NCryptOpenKey(IntPtr provider, out IntPtr key, string keyName, int legacyKeySpec, int flags);
      [DllImport("ncrypt.dll", CharSet = CharSet.Unicode)]
      private static extern int NCryptExportKey(IntPtr key, IntPtr exportKey, string blobType, IntPtr parameterList, byte[] output, int outputSize, out int resultSize, int flags);
      [DllImport("ncrypt.dll", CharSet = CharSet.Unicode)]
      private static extern int NCryptImportKey(IntPtr provider, IntPtr importKey, string blobType, IntPtr parameterList, out IntPtr key, byte[] data, int dataSize, uint flags);
      [DllImport("ncrypt.dll")]
      private static extern int NCryptDeleteKey(IntPtr key, uint flags);
      [DllImport("ncrypt.dll", CharSet = CharSet.Unicode)]
      private static extern int NCryptEnumKeys(IntPtr provider, string scope, out IntPtr keyName, ref IntPtr enumState, uint flags);
      [DllImport("ncrypt.dll")]
      private static extern int NCryptFreeObject(IntPtr obj);
      [DllImport("ncrypt.dll")]
      private static extern int NCryptFreeBuffer(IntPtr buffer);

      private static void Check(int status) { if (status != 0) throw new NSSystemException(status); }

      public static IntPtr CngOpenStorageProvider(string provider)
      {
         IntPtr p;
         Check(NCryptOpenStorageProvider(out p, provider, 0));
         return p;
      }

      public static void CngCloseStorageProvider(IntPtr provider) { if (provider != IntPtr.Zero) NCryptFreeObject(provider); }

      /// <summary>Next key of the provider (NCryptKeyName: name, algorithm, legacy key spec, flags); false at the end.</summary>
      public static bool CngEnumKeys(IntPtr provider, ref IntPtr enumState, uint flags, ref string keyName, ref string algorithm, ref int keySpec, ref int keyFlags)
      {
         IntPtr item;
         int st = NCryptEnumKeys(provider, null, out item, ref enumState, flags);
         if (st != 0) return false;
         try
         {
            keyName = Marshal.PtrToStringUni(Marshal.ReadIntPtr(item, 0));
            algorithm = Marshal.PtrToStringUni(Marshal.ReadIntPtr(item, IntPtr.Size));
            keySpec = Marshal.ReadInt32(item, 2 * IntPtr.Size);
            keyFlags = Marshal.ReadInt32(item, 2 * IntPtr.Size + 4);
            return true;
         }
         finally { NCryptFreeBuffer(item); }
      }

      public static bool CngKeyExists(string keyName, string provider)
      {
         IntPtr p = CngOpenStorageProvider(provider), k;
         try
         {
            if (NCryptOpenKey(p, out k, keyName, 0, 0) != 0) return false;
            NCryptFreeObject(k);
            return true;
         }
         finally { NCryptFreeObject(p); }
      }

      // Parameter list with the key name (NCRYPTBUFFER_PKCS_KEY_NAME) and the password (NCRYPTBUFFER_PKCS_SECRET).
      private static IntPtr Parameters(string keyName, string password, System.Collections.Generic.List<IntPtr> owned)
      {
         System.Collections.Generic.List<NCryptBuffer> list = new System.Collections.Generic.List<NCryptBuffer>();
         if (!string.IsNullOrEmpty(keyName)) { IntPtr s = Marshal.StringToHGlobalUni(keyName); owned.Add(s); list.Add(new NCryptBuffer { cbBuffer = (keyName.Length + 1) * 2, BufferType = 45, pvBuffer = s }); }
         if (!string.IsNullOrEmpty(password)) { IntPtr s = Marshal.StringToHGlobalUni(password); owned.Add(s); list.Add(new NCryptBuffer { cbBuffer = (password.Length + 1) * 2, BufferType = 46, pvBuffer = s }); }
         if (list.Count == 0) return IntPtr.Zero;
         int size = Marshal.SizeOf(typeof(NCryptBuffer));
         IntPtr arr = Marshal.AllocHGlobal(size * list.Count); owned.Add(arr);
         for (int i = 0; i < list.Count; i++) Marshal.StructureToPtr(list[i], arr + i * size, false);
         IntPtr desc = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(NCryptBufferDesc))); owned.Add(desc);
         Marshal.StructureToPtr(new NCryptBufferDesc { ulVersion = 0, cBuffers = list.Count, pBuffers = arr }, desc, false);
         return desc;
      }

      public static void CngImportKey(string keyName, byte[] keyData, uint flags, int keySpec, string provider, string blobType, string password)
      {
         System.Collections.Generic.List<IntPtr> owned = new System.Collections.Generic.List<IntPtr>();
         IntPtr p = CngOpenStorageProvider(provider), k;
         try
         {
            Check(NCryptImportKey(p, IntPtr.Zero, blobType, Parameters(keyName, password, owned), out k, keyData, keyData.Length, flags));
            NCryptFreeObject(k);
         }
         finally { NCryptFreeObject(p); foreach (IntPtr o in owned) Marshal.FreeHGlobal(o); }
      }

      public static byte[] CngExportKey(string keyName, string provider, string blobType, string password)
      {
         System.Collections.Generic.List<IntPtr> owned = new System.Collections.Generic.List<IntPtr>();
         IntPtr p = CngOpenStorageProvider(provider), k;
         try
         {
            Check(NCryptOpenKey(p, out k, keyName, 0, 0));
            try
            {
               IntPtr prm = Parameters(null, password, owned);
               int size;
               Check(NCryptExportKey(k, IntPtr.Zero, blobType, prm, null, 0, out size, 0));
               byte[] blob = new byte[size];
               Check(NCryptExportKey(k, IntPtr.Zero, blobType, prm, blob, size, out size, 0));
               if (size != blob.Length) Array.Resize(ref blob, size);
               return blob;
            }
            finally { NCryptFreeObject(k); }
         }
         finally { NCryptFreeObject(p); foreach (IntPtr o in owned) Marshal.FreeHGlobal(o); }
      }

      public static void CngDeleteKey(string keyName, uint flags, string provider)
      {
         IntPtr p = CngOpenStorageProvider(provider), k;
         try
         {
            Check(NCryptOpenKey(p, out k, keyName, 0, 0));
            Check(NCryptDeleteKey(k, flags)); // frees the key handle
         }
         finally { NCryptFreeObject(p); }
      }

      // SCHANNEL_CRED (version 4) for the platform TLS channel.
      [StructLayout(LayoutKind.Sequential)]
      private struct SCHANNEL_CRED
      {
         public int dwVersion, cCreds;
         public IntPtr paCred, hRootStore;
         public int cMappers;
         public IntPtr aphMappers;
         public int cSupportedAlgs;
         public IntPtr palgSupportedAlgs;
         public int grbitEnabledProtocols, dwMinimumCipherStrength, dwMaximumCipherStrength, dwSessionLifespan, dwFlags, dwCredFormat;
      }
      private const int SCH_CRED_MANUAL_CRED_VALIDATION = 0x8, SCH_CRED_NO_DEFAULT_CREDS = 0x10, SCH_CRED_USE_DEFAULT_CREDS = 0x40;

      /// <summary>
      /// Schannel credentials for a client (outbound) or server (inbound) channel: the enabled
      /// protocols, the minimum cipher strength, the cipher list (comma-separated ALG_ID names, empty
      /// for the system's), the certificate context, if any. The peer certificate is checked by the
      /// channel itself (manual validation); defaultCredentials lets a client pick a certificate on
      /// its own. The provider name is kept for matching only.
      /// </summary>
      public static SecHandle AcquireCredentials(int protocols, bool isClient, bool verifyPeer, bool defaultCredentials, int minimumCipherStrength, string cipherSuites, string providerName, IntPtr certContext, SecHandle unused)
      {
         SCHANNEL_CRED cred = new SCHANNEL_CRED();
         cred.dwVersion = 4;
         cred.grbitEnabledProtocols = protocols;
         cred.dwMinimumCipherStrength = minimumCipherStrength;
         if (isClient) cred.dwFlags = SCH_CRED_MANUAL_CRED_VALIDATION | (defaultCredentials ? SCH_CRED_USE_DEFAULT_CREDS : SCH_CRED_NO_DEFAULT_CREDS);
         System.Collections.Generic.List<int> algs = new System.Collections.Generic.List<int>();
         foreach (string name in (cipherSuites ?? "").Split(','))
         {
            uint id = 0;
            if (name.Trim().Length > 0 && TransCipherName(name, ref id)) algs.Add((int)id);
         }
         IntPtr certArray = IntPtr.Zero, algArray = IntPtr.Zero, credPtr = IntPtr.Zero;
         try
         {
            if (certContext != IntPtr.Zero)
            {
               certArray = Marshal.AllocHGlobal(IntPtr.Size);
               Marshal.WriteIntPtr(certArray, certContext);
               cred.cCreds = 1;
               cred.paCred = certArray;
            }
            if (algs.Count > 0)
            {
               algArray = Marshal.AllocHGlobal(4 * algs.Count);
               Marshal.Copy(algs.ToArray(), 0, algArray, algs.Count);
               cred.cSupportedAlgs = algs.Count;
               cred.palgSupportedAlgs = algArray;
            }
            credPtr = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(SCHANNEL_CRED)));
            Marshal.StructureToPtr(cred, credPtr, false);
            SecHandle handle = new SecHandle();
            long expiry;
            int status = SecurityBase.AcquireCredentialsHandle(null, "Microsoft Unified Security Protocol Provider", isClient ? 2 : 1, IntPtr.Zero, credPtr, IntPtr.Zero, IntPtr.Zero, handle, out expiry);
            if (status != 0) throw new NSSystemException(status);
            return handle;
         }
         finally
         {
            if (certArray != IntPtr.Zero) Marshal.FreeHGlobal(certArray);
            if (algArray != IntPtr.Zero) Marshal.FreeHGlobal(algArray);
            if (credPtr != IntPtr.Zero) Marshal.FreeHGlobal(credPtr);
         }
      }

      /// <summary>The DER encoding a CERT_CONTEXT holds (pbCertEncoded/cbCertEncoded); empty for a null context.</summary>
      public static byte[] GetDEREncoded(IntPtr certContext)
      {
         if (certContext == IntPtr.Zero) return new byte[0];
         IntPtr encoded = Marshal.ReadIntPtr(certContext, IntPtr.Size);
         int length = Marshal.ReadInt32(certContext, 2 * IntPtr.Size);
         byte[] der = new byte[length];
         if (length > 0) Marshal.Copy(encoded, der, 0, length);
         return der;
      }

      /// <summary>CNG algorithm identifier for a key algorithm name (RSA, DSA, ECDSA_P256…).</summary>
      public static string TransAlg(string algorithm)
      {
         string a = (algorithm ?? "").Trim().ToUpperInvariant().Replace('-', '_');
         switch (a)
         {
            case "RSA": case "DSA": case "DH": case "ECDSA": case "ECDH":
            case "ECDSA_P256": case "ECDSA_P384": case "ECDSA_P521":
            case "ECDH_P256": case "ECDH_P384": case "ECDH_P521":
               return a;
            case "EC": return "ECDSA";
            default: throw new NSSystemException(unchecked((int)0x80090009)); // NTE_BAD_FLAGS: unknown algorithm
         }
      }

      /// <summary>CryptoAPI ALG_ID of a cipher/hash/key-exchange name (with or without the CALG_ prefix).</summary>
      public static bool TransCipherName(string cipherName, ref uint algorithmId)
      {
         string n = (cipherName ?? "").Trim().ToUpperInvariant();
         if (n.StartsWith("CALG_", StringComparison.Ordinal)) n = n.Substring(5);
         switch (n)
         {
            case "MD5": algorithmId = 0x8003; return true;
            case "SHA": case "SHA1": algorithmId = 0x8004; return true;
            case "MAC": algorithmId = 0x8005; return true;
            case "SSL3_SHAMD5": algorithmId = 0x8008; return true;
            case "HMAC": algorithmId = 0x8009; return true;
            case "TLS1PRF": algorithmId = 0x800a; return true;
            case "SHA_256": case "SHA256": algorithmId = 0x800c; return true;
            case "SHA_384": case "SHA384": algorithmId = 0x800d; return true;
            case "SHA_512": case "SHA512": algorithmId = 0x800e; return true;
            case "DES": algorithmId = 0x6601; return true;
            case "RC2": algorithmId = 0x6602; return true;
            case "3DES": algorithmId = 0x6603; return true;
            case "3DES_112": algorithmId = 0x6609; return true;
            case "AES_128": algorithmId = 0x660e; return true;
            case "AES_192": algorithmId = 0x660f; return true;
            case "AES_256": algorithmId = 0x6610; return true;
            case "AES": algorithmId = 0x6611; return true;
            case "RC4": algorithmId = 0x6801; return true;
            case "RSA_SIGN": algorithmId = 0x2400; return true;
            case "DSS_SIGN": algorithmId = 0x2200; return true;
            case "ECDSA": algorithmId = 0x2203; return true;
            case "RSA_KEYX": algorithmId = 0xa400; return true;
            case "DH_SF": algorithmId = 0xaa01; return true;
            case "DH_EPHEM": algorithmId = 0xaa02; return true;
            case "ECDH": algorithmId = 0xaa05; return true;
            case "ECDH_EPHEM": algorithmId = 0xae06; return true;
            default: return false;
         }
      }
   }
}
