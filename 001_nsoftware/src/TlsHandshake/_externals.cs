/*
 * Wraps native Windows features reached through the nsoftware.Sys.Internal.Public library behind
 * static methods in NativeMethods. These cover certificate stores and chains, CNG keys, QoS flows,
 * ICMP echo, authentication tokens and message encryption through SystemNTLM, IP helper network
 * and adapter data, and service lookups. Most methods forward their arguments unchanged. The ICMP
 * and security methods translate between this namespace's own structs or boxed handles and the
 * library's types, copying values in before each call and back out afterwards. Library exceptions
 * are rethrown as MailException in three places. NetworkParamsInfo and AdapterInfoItem are value
 * snapshots of library results, and NativeMethods keeps static state shared by every caller: a
 * cached counter frequency and four crypto delegates set by its static constructor.
 */
using System;

namespace TlsHandshake {
    
    
    /// <summary>
    /// Static facade over the library; callers in this namespace use these signatures and types, so
    /// the library's own types stay confined to this file.
    /// </summary>
    internal static class NativeMethods {
        
        public static bool EnumSystemStores(int flags, nint systemStore, nint arg, NativeMethods.StoreEnumCallback callback) {
            // The library expects its own delegate type, so the caller's callback is adapted
            // through its Invoke method group; each store the native enumeration reports reaches
            // the caller's callback through this wrapper.
            nsoftware.Sys.Internal.Public.WinSSL.StoreEnumCallbackDelegate enumCallback = new(callback.Invoke);
            return nsoftware.Sys.Internal.Public.WinSSL.CertEnumSystemStore(flags, systemStore, arg, enumCallback);
        }

        public static void FreeCertificateChain(nint chainContext) {
            nsoftware.Sys.Internal.Public.WinSSL.CertFreeCertificateChain(chainContext);
        }

        public static string FindOidInfoString(uint keyType, byte[] key, int groupId) {
            return nsoftware.Sys.Internal.Public.WinSSL.CryptFindOIDInfoReturnString(keyType, key, groupId);
        }

        /// <summary>
        /// enumState is passed by ref so that repeated calls continue one enumeration; keyName,
        /// algorithm, keySpec and legacyKeySpec receive the values the library writes for the
        /// current key.
        /// </summary>
        public static bool EnumCngKeys(nint provider, ref nint enumState, uint flags, ref string keyName, ref string algorithm, ref int keySpec, ref int legacyKeySpec) {
            return nsoftware.Sys.Internal.Public.CertLib.CngEnumKeys(provider, ref enumState, flags, ref keyName, ref algorithm, ref keySpec, ref legacyKeySpec);
        }

        public static bool CngKeyExists(string keyName, string providerName) {
            return nsoftware.Sys.Internal.Public.CertLib.CngKeyExists(keyName, providerName);
        }

        public static void ImportCngKey(string keyName, byte[] keyData, uint flags, int keySpec, string providerName, string blobType, string password) {
            nsoftware.Sys.Internal.Public.CertLib.CngImportKey(keyName, keyData, flags, keySpec, providerName, blobType, password);
        }

        /// <summary>
        /// Shortcut for ExportCngKey with a fixed provider name and blob type and an empty password
        /// string, so it can only export keys held by that one provider.
        /// </summary>
        public static byte[] ExportCngPrivateKey(string keyName) {
            return ExportCngKey(keyName, "Microsoft Software Key Storage Provider", "PKCS8_PRIVATEKEY", "");
        }

        public static byte[] ExportCngKey(string keyName, string providerName, string blobType, string password) {
            return nsoftware.Sys.Internal.Public.CertLib.CngExportKey(keyName, providerName, blobType, password);
        }

        public static void DeleteCngKey(string keyName, uint flags, string providerName) {
            nsoftware.Sys.Internal.Public.CertLib.CngDeleteKey(keyName, flags, providerName);
        }

        public static nint OpenCngStorageProvider(string providerName) {
            return nsoftware.Sys.Internal.Public.CertLib.CngOpenStorageProvider(providerName);
        }

        public static void CloseCngStorageProvider(nint provider) {
            nsoftware.Sys.Internal.Public.CertLib.CngCloseStorageProvider(provider);
        }

        public static string TranslateAlgorithm(string algorithm) {
            return nsoftware.Sys.Internal.Public.CertLib.TransAlg(algorithm);
        }

        /// <summary>
        /// The caller owns the returned chain context and is expected to release it with
        /// FreeCertificateChain.
        /// </summary>
        public static nint GetCertChainContext(nint certContext) {
            try {
                return nsoftware.Sys.Internal.Public.CertMgrLib.GetChainContext(certContext);
            }
            catch (nsoftware.Sys.Internal.Public.NSSystemException ex) {
                // Library failures surface as MailException, with the original exception passed
                // along so its details stay reachable from the new one.
                throw new MailException(ex, ex.Message);
            }
        }

        /// <summary>
        /// Copies only the error and info fields of the library's trust status into the local
        /// CertTrustStatus, so callers never need the library struct type.
        /// </summary>
        public static NativeMethods.CertTrustStatus GetCertTrustStatus(nint chainContext) {
            NativeMethods.CertTrustStatus status = new();
            nsoftware.Sys.Internal.Public.CERT_TRUST_STATUS trustStatus = nsoftware.Sys.Internal.Public.CertMgrLib.GetTrustStatus(chainContext);
            status.ErrorStatus = trustStatus.dwErrorStatus;
            status.InfoStatus = trustStatus.dwInfoStatus;
            return status;
        }

        public static bool TranslateCipherName(string cipherName, ref uint algorithmId) {
            return nsoftware.Sys.Internal.Public.CertLib.TransCipherName(cipherName, ref algorithmId);
        }

        public static int[] GetWin32NtVersion() {
            return nsoftware.Sys.Internal.Public.RtlLib.GetWin32NTVersionEx();
        }

        public static bool IsServerOs() {
            return nsoftware.Sys.Internal.Public.RtlLib.IsServerOS();
        }

        /// <summary>
        /// The three UpdateQos variants differ only in whether an endpoint and a flags value are
        /// forwarded; qosHandle and flowId are ref so the handle and flow created or updated by the
        /// library return to the caller for later calls and for CloseQosHandle.
        /// </summary>
        public static void UpdateQos(System.Net.Sockets.Socket socket, System.Net.Sockets.Socket otherSocket, ref nint qosHandle, short priority, ref int flowId) {
            nsoftware.Sys.Internal.Public.NSSystem.UpdateQOS(socket, otherSocket, ref qosHandle, priority, ref flowId);
        }

        public static void UpdateQosEndpoint(System.Net.Sockets.Socket socket, System.Net.Sockets.Socket otherSocket, System.Net.EndPoint endPoint, ref nint qosHandle, short priority, ref int flowId) {
            nsoftware.Sys.Internal.Public.NSSystem.UpdateQOS(socket, otherSocket, endPoint, ref qosHandle, priority, ref flowId);
        }

        public static void UpdateQosEndpointFlags(System.Net.Sockets.Socket socket, System.Net.Sockets.Socket otherSocket, System.Net.EndPoint endPoint, ref nint qosHandle, short priority, ref int flowId, int flags) {
            nsoftware.Sys.Internal.Public.NSSystem.UpdateQOS(socket, otherSocket, endPoint, ref qosHandle, priority, ref flowId, flags);
        }

        public static bool CloseQosHandle(nint qosHandle) {
            return nsoftware.Sys.Internal.Public.NSSystem.QOSCloseHandle(qosHandle);
        }

        /// <summary>
        /// Delegates to CertificateTools rather than to the library, and returns the signature
        /// bytes it produces for the given hash and key handle.
        /// </summary>
        public static byte[] SignHash(byte[] hash, nint key, int flags) {
            return CertificateTools.NCryptNative.SignHash(hash, key, flags);
        }

        /// <summary>
        /// Counter ticks per millisecond for GetTickCountMs: -1 until first use (set in the static
        /// constructor), 0 after a failed query, otherwise the queried frequency divided by 1000.
        /// </summary>
        private static long PerfFrequency;

        /// <summary>
        /// Error code attached to the MailException that FillAdapterList throws when the adapter
        /// query fails.
        /// </summary>
        private const int AdapterInfoErrorCode = 310;
        
        public const int OneFlag = 1;
        
        public const int TwoFlag = 2;
        
        /// <summary>
        /// Local counterpart of the library's sockaddr_in6, used by SendEcho6WithOptions; fields
        /// are copied one by one in both directions around the native call.
        /// </summary>
        public struct SockAddrIn6 {

            public short Family;

            public ushort Port;
            
            public uint FlowInfo;

            public NativeMethods.In6AddressBytes In6Address;

            public uint ScopeId;
            
            public SockAddrIn6(ushort port, uint flowInfo, byte[] address, uint scopeId) {
                // The constructor always sets Family to this fixed value, whatever address is
                // passed; only SendEcho6WithOptions later overwrites it with the value the library
                // leaves.
                this.Family = 23;
                this.Port = port;
                this.FlowInfo = flowInfo;
                this.In6Address = new NativeMethods.In6AddressBytes();
                // Stores the caller's array reference itself, because arrays are reference types,
                // so later changes to that array are visible through this struct.
                this.In6Address.Bytes = address;
                this.ScopeId = scopeId;
            }
        }
        
        public enum NodeType {
            BROADCAST_NODETYPE = 1,

            PEER_TO_PEER_NODETYPE = 2,

            MIXED_NODETYPE = 4,

            HYBRID_NODETYPE = 8,
        }
        
        /// <summary>
        /// Local counterpart of the library's ip_option_information; the send methods copy all five
        /// fields into the native struct before sending and back out afterwards.
        /// </summary>
        public struct IpOptionInformation {

            public byte Ttl;

            public byte Tos;

            public byte Flags;

            public byte OptionsSize;

            public nint OptionsData;
        }

        /// <summary>
        /// Filled by ReadIcmp6EchoReply; Data is a pointer copied from the reply, not the reply
        /// bytes themselves.
        /// </summary>
        public struct Icmp6EchoReply {

            public NativeMethods.Icmp6Address Address;

            public uint Status;

            public uint RoundTripTime;

            public nint Data;
        }
        
        /// <summary>
        /// Filled by ReadIcmpEchoReply from a native reply buffer, including a copy of the option
        /// fields nested in the reply.
        /// </summary>
        public struct IcmpEchoReply {

            public int Address;

            public int Status;

            public int RoundTripTime;

            public short DataSize;

            public short Reserved;

            public nint Data;

            public NativeMethods.IpOptionInformation Options;
        }

        /// <summary>
        /// Holds the error and info status values returned by GetCertTrustStatus.
        /// </summary>
        public struct CertTrustStatus {

            public int ErrorStatus;

            public int InfoStatus;
        }
        
        public struct Icmp6Address {

            public short Port;

            public int FlowInfo;

            public byte[] Address;
            /// <summary>
            /// Returns the same array reference as Address.
            /// </summary>
            public byte[] _8Cg { get { return Address; } }

            public long ScopeId;
        }
        
        /// <summary>
        /// Wrapper that holds the IPv6 address bytes as an array reference.
        /// </summary>
        public struct In6AddressBytes {

            public byte[] Bytes;
        }
        
        public const uint FlagValue32 = 32u;
        
        public const uint FlagValue1024 = 1024u;
        
        public const uint HighBitFlag = 2147483648u;
        
        public const uint FlagValue128 = 128u;
        
        public const uint FlagValue45 = 45u;
        
        public const uint HighNibbleMask = 4026531840u;
        
        public const uint FlagValue8 = 8u;
        
        public const uint FlagValue16 = 16u;
        
        public const uint FlagValue32Alt = 32u;
        
        public const uint FlagValue64 = 64u;
        
        public const int OneValue = 1;
        
        public const int Value65536 = 65536;
        
        public const int Value65537 = 65537;
        
        /// <summary>
        /// The four crypto delegate types match the library's CryptAcquireContext,
        /// CryptReleaseContext, CryptGetKeyParam and CryptGetProvParam signatures; the static
        /// constructor binds each field to its library function, so they are non-null once the type
        /// is initialised.
        /// </summary>
        public delegate bool CryptAcquireContextFn2(ref nint phProv, string pszContainer, string pszProvider, uint dwProvType, uint dwFlags);

        public static NativeMethods.CryptAcquireContextFn2 CryptAcquireContextFn = null;
        
        public delegate bool CryptReleaseContextFn2(nint phProv, uint dwFlags);

        public static NativeMethods.CryptReleaseContextFn2 CryptReleaseContextFn = null;
        
        public delegate bool CryptGetKeyParamFn2(nint hProv, uint dwParam, byte[] pbData, ref int dwDataLen, uint dwFlags);

        public static NativeMethods.CryptGetKeyParamFn2 CryptGetKeyParamFn = null;
        
        /// <summary>
        /// Signature expected by EnumSystemStores; the return value is handed back to the native
        /// enumeration through the wrapper delegate.
        /// </summary>
        public delegate bool StoreEnumCallback(nint pvSystemStore, uint dwFlags, nint pStoreInfo, nint pvReserved, nint pArg);
        
        public delegate bool CryptGetProvParamFn2(nint hProv, uint dwParam, byte[] pbData, ref int dwDataLen, uint dwFlags);

        public static NativeMethods.CryptGetProvParamFn2 CryptGetProvParamFn = null;
        
        public const int IcmpErrorCodeA = 32769;

        public const int IcmpErrorCodeB = 32770;

        public const int IcmpErrorCodeC = 32771;

        public const int IcmpErrorCodeD = 32772;

        public const int IcmpErrorCodeE = 32772;

        public const int IcmpErrorCodeF = 32773;
        
        /// <summary>
        /// Two ICMP libraries are wrapped: CICMPDLL handles pair with CloseIcmpHandle and
        /// SendEchoV4, CIPHLPDLL handles with CloseIphlpIcmpHandle, SendEchoWithOptions and
        /// SendEcho6WithOptions.
        /// </summary>
        public static nint CreateIcmpHandle() {
            return nsoftware.Sys.Internal.Public.CICMPDLL.IcmpCreateFile();
        }

        public static nint CreateIphlpIcmpHandle() {
            return nsoftware.Sys.Internal.Public.CIPHLPDLL.IcmpCreateFile();
        }

        public static nint CreateIcmp6Handle() {
            return nsoftware.Sys.Internal.Public.CIPHLPDLL.Icmp6CreateFile();
        }

        public static void CloseIcmpHandle(nint icmpHandle) {
            nsoftware.Sys.Internal.Public.CICMPDLL.IcmpCloseHandle(icmpHandle);
        }

        public static void CloseIphlpIcmpHandle(nint icmpHandle) {
            nsoftware.Sys.Internal.Public.CIPHLPDLL.IcmpCloseHandle(icmpHandle);
        }

        /// <summary>
        /// Memory from AllocLocalMemory is released with FreeLocalMemory; the pointer is passed by
        /// ref there so the library can update the caller's variable.
        /// </summary>
        public static nint AllocLocalMemory(int size) {
            return nsoftware.Sys.Internal.Public.NSSystem.AllocHLocal(size);
        }

        public static void FreeLocalMemory(ref nint memory) {
            nsoftware.Sys.Internal.Public.NSSystem.FreeHLocal(ref memory);
        }
        
        public static byte[] PtrToByteArray(nint pointer, int length) {
            return nsoftware.Sys.Internal.Public.NSSystem.PtrToByteArray(pointer, length);
        }

        /// <summary>
        /// GetLastErrorText, ClearLastError and GetLastErrorCode all read or reset the thread's
        /// last native error, so they are only meaningful right after the native call being
        /// checked.
        /// </summary>
        public static string GetLastErrorText() {
            return nsoftware.Sys.Internal.Public.NSSystem.FormatLastError();
        }

        public static void ClearLastError() {
            nsoftware.Sys.Internal.Public.NSSystem.ClearLastError();
        }

        public static int GetLastErrorCode() {
            return nsoftware.Sys.Internal.Public.NSSystem.GetLastError();
        }

        /// <summary>
        /// Sends through the CIPHLPDLL handle; options is copied into the native struct and copied
        /// back afterwards, so the caller's struct ends up holding whatever the library left in it.
        /// </summary>
        public static int SendEchoWithOptions(nint icmpHandle, int destination, byte[] requestData, short requestSize, ref NativeMethods.IpOptionInformation options, nint replyBuffer, int replySize, int timeout) {
            nsoftware.Sys.Internal.Public.ip_option_information nativeOptions = new();
            nativeOptions.Ttl = options.Ttl;
            nativeOptions.Tos = options.Tos;
            nativeOptions.Flags = options.Flags;
            nativeOptions.OptionsSize = options.OptionsSize;
            nativeOptions.OptionsData = options.OptionsData;
            // The int result and the reply written into replyBuffer come straight from the
            // library; the reply can be read with ReadIcmpEchoReply.
            int result = nsoftware.Sys.Internal.Public.CIPHLPDLL.IcmpSendEcho(icmpHandle, destination, requestData, requestSize, ref nativeOptions, replyBuffer, replySize, timeout);
            options.Ttl = nativeOptions.Ttl;
            options.Tos = nativeOptions.Tos;
            options.Flags = nativeOptions.Flags;
            options.OptionsSize = nativeOptions.OptionsSize;
            options.OptionsData = nativeOptions.OptionsData;
            return result;
        }

        /// <summary>
        /// IPv6 variant: options, source and destination all go through the same copy-in, call,
        /// copy-out pattern, so all three ref arguments reflect the native structs after the call.
        /// </summary>
        public static int SendEcho6WithOptions(nint icmpHandle, nint eventHandle, nint apcRoutine, nint apcContext, ref NativeMethods.SockAddrIn6 source, ref NativeMethods.SockAddrIn6 destination, byte[] requestData, short requestSize, ref NativeMethods.IpOptionInformation options, nint replyBuffer, int replySize, int timeout) {
            nsoftware.Sys.Internal.Public.ip_option_information nativeOptions = new();
            nativeOptions.Ttl = options.Ttl;
            nativeOptions.Tos = options.Tos;
            nativeOptions.Flags = options.Flags;
            nativeOptions.OptionsSize = options.OptionsSize;
            nativeOptions.OptionsData = options.OptionsData;
            // Each native sockaddr_in6 is built from port, flow info, address bytes and scope id;
            // the local Family field is not passed in here.
            nsoftware.Sys.Internal.Public.sockaddr_in6 nativeSource = new(source.Port, source.FlowInfo, source.In6Address.Bytes, source.ScopeId);
            nsoftware.Sys.Internal.Public.sockaddr_in6 nativeDestination = new(destination.Port, destination.FlowInfo, destination.In6Address.Bytes, destination.ScopeId);
            int result = nsoftware.Sys.Internal.Public.CIPHLPDLL.Icmp6SendEcho2(icmpHandle, eventHandle, apcRoutine, apcContext, ref nativeSource, ref nativeDestination, requestData, requestSize, ref nativeOptions, replyBuffer, replySize, timeout);
            options.Ttl = nativeOptions.Ttl;
            options.Tos = nativeOptions.Tos;
            options.Flags = nativeOptions.Flags;
            options.OptionsSize = nativeOptions.OptionsSize;
            options.OptionsData = nativeOptions.OptionsData;
            // Family is copied back even though it was never sent, so after the call it holds the
            // value from the library's struct rather than the one set by the SockAddrIn6
            // constructor.
            source.Family = nativeSource.Family;
            source.Port = nativeSource.Port;
            source.FlowInfo = nativeSource.FlowInfo;
            // In6Address is a struct field of a ref parameter, so assigning its Bytes here updates
            // the caller's struct directly.
            source.In6Address.Bytes = nativeSource.In6Address.Bytes;
            source.ScopeId = nativeSource.ScopeID;
            destination.Family = nativeDestination.Family;
            destination.Port = nativeDestination.Port;
            destination.FlowInfo = nativeDestination.FlowInfo;
            destination.In6Address.Bytes = nativeDestination.In6Address.Bytes;
            destination.ScopeId = nativeDestination.ScopeID;
            return result;
        }

        /// <summary>
        /// Same copy-in, call, copy-out as SendEchoWithOptions, but it sends through CICMPDLL and
        /// so needs a handle from CreateIcmpHandle.
        /// </summary>
        public static int SendEchoV4(nint icmpHandle, int destination, byte[] requestData, short requestSize, ref NativeMethods.IpOptionInformation options, nint replyBuffer, int replySize, int timeout) {
            nsoftware.Sys.Internal.Public.ip_option_information nativeOptions = new();
            nativeOptions.Ttl = options.Ttl;
            nativeOptions.Tos = options.Tos;
            nativeOptions.Flags = options.Flags;
            nativeOptions.OptionsSize = options.OptionsSize;
            nativeOptions.OptionsData = options.OptionsData;
            int result = nsoftware.Sys.Internal.Public.CICMPDLL.IcmpSendEcho(icmpHandle, destination, requestData, requestSize, ref nativeOptions, replyBuffer, replySize, timeout);
            options.Ttl = nativeOptions.Ttl;
            options.Tos = nativeOptions.Tos;
            options.Flags = nativeOptions.Flags;
            options.OptionsSize = nativeOptions.OptionsSize;
            options.OptionsData = nativeOptions.OptionsData;
            return result;
        }

        /// <summary>
        /// Unmanaged size in bytes of the library's IPv4 reply struct, widened to long.
        /// </summary>
        public static long GetIcmpEchoReplySize() {
            return System.Runtime.InteropServices.Marshal.SizeOf(typeof(nsoftware.Sys.Internal.Public.icmp_echo_reply));
        }

        /// <summary>
        /// buffer must point to at least GetIcmpEchoReplySize bytes holding a reply;
        /// Marshal.PtrToStructure reads that many bytes from it.
        /// </summary>
        public static NativeMethods.IcmpEchoReply ReadIcmpEchoReply(nint buffer) {
            nsoftware.Sys.Internal.Public.icmp_echo_reply nativeReply = (nsoftware.Sys.Internal.Public.icmp_echo_reply)System.Runtime.InteropServices.Marshal.PtrToStructure(buffer, typeof(nsoftware.Sys.Internal.Public.icmp_echo_reply));
            NativeMethods.IcmpEchoReply reply = new();
            reply.Address = nativeReply.Address;
            reply.Status = nativeReply.Status;
            reply.RoundTripTime = nativeReply.RoundTripTime;
            reply.DataSize = nativeReply.DataSize;
            reply.Reserved = nativeReply.Reserved;
            // Data is copied as a pointer into native memory, so it stays valid only as long as
            // the buffer it points into.
            reply.Data = nativeReply.Data;
            reply.Options.Ttl = nativeReply.Options.Ttl;
            reply.Options.Tos = nativeReply.Options.Tos;
            reply.Options.Flags = nativeReply.Options.Flags;
            reply.Options.OptionsSize = nativeReply.Options.OptionsSize;
            reply.Options.OptionsData = nativeReply.Options.OptionsData;
            return reply;
        }

        /// <summary>
        /// Reads the IPv6 reply from buffer and copies address, scope, port, flow info, status,
        /// round-trip time and data pointer into the local type.
        /// </summary>
        public static NativeMethods.Icmp6EchoReply ReadIcmp6EchoReply(nint buffer) {
            nsoftware.Sys.Internal.Public.icmp6_echo_reply nativeReply = (nsoftware.Sys.Internal.Public.icmp6_echo_reply)System.Runtime.InteropServices.Marshal.PtrToStructure(buffer, typeof(nsoftware.Sys.Internal.Public.icmp6_echo_reply));
            NativeMethods.Icmp6EchoReply reply = new();
            reply.Address.Address = nativeReply.Address.Address;
            reply.Address.ScopeId = nativeReply.Address.ScopeID;
            reply.Address.Port = nativeReply.Address.Port;
            reply.Address.FlowInfo = nativeReply.Address.FlowInfo;
            reply.Status = nativeReply.Status;
            reply.RoundTripTime = nativeReply.RoundTripTime;
            reply.Data = nativeReply.Data;
            return reply;
        }

        /// <summary>
        /// Millisecond timestamp from the performance counter. The frequency is queried on the
        /// first call and cached in PerfFrequency; for example, a frequency of 10,000,000 caches
        /// 10,000 ticks per ms, and a counter of 25,000,000 then returns 2500.
        /// </summary>
        public static long GetTickCountMs() {
            long counter = 0L;
            // A negative value means not yet queried; both the success and failure paths leave it
            // non-negative, so the query runs at most once while it keeps failing or succeeding.
            if (NativeMethods.PerfFrequency < 0L) {
                if (!nsoftware.Sys.Internal.Public.NSSystem.QueryPerformanceFrequency(ref NativeMethods.PerfFrequency)) {
                    // Zero marks the counter as unusable, so this call and every later one return
                    // 0 without querying again.
                    NativeMethods.PerfFrequency = 0L;
                    return 0L;
                }
                // Integer division: a frequency below 1000 becomes 0 here, and every call then
                // returns 0 through the check below.
                NativeMethods.PerfFrequency /= 1000L;
            }
            // The positive check also stops a division by zero when the cached value is 0.
            if (NativeMethods.PerfFrequency > 0L && nsoftware.Sys.Internal.Public.NSSystem.QueryPerformanceCounter(ref counter)) {
                return counter / NativeMethods.PerfFrequency;
            }
            return 0L;
        }
        
        /// <summary>
        /// The library takes SecHandle values by ref, so the boxed handles are unboxed, passed in,
        /// and the results boxed back into the caller's object references.
        /// </summary>
        public static void FreeSecurityHandles(ref object credentialsHandle, ref object contextHandle) {
            nsoftware.Sys.Internal.Public.SecHandle credentials = (nsoftware.Sys.Internal.Public.SecHandle)credentialsHandle;
            nsoftware.Sys.Internal.Public.SecHandle context = (nsoftware.Sys.Internal.Public.SecHandle)contextHandle;
            nsoftware.Sys.Internal.Public.SystemNTLM.FreeHandles(ref credentials, ref context);
            credentialsHandle = credentials;
            contextHandle = context;
        }

        /// <summary>
        /// Asks the context handle first; when StringUtil._Hch returns true for that result, the
        /// credentials handle is asked instead.
        /// </summary>
        public static string GetAttributeNames(object contextHandle, object credentialsHandle) {
            string names = QueryContextAttrNames(contextHandle);
            if (StringUtil._Hch(names)) {
                names = QueryCredentialsAttrNames(credentialsHandle);
            }
            return names;
        }

        /// <summary>
        /// Only contextHandle is passed to the library.
        /// </summary>
        public static string QueryKerberosSpn(object contextHandle, object credentialsHandle) {
            return nsoftware.Sys.Internal.Public.SystemNTLM.QueryKerberosSPN((nsoftware.Sys.Internal.Public.SecHandle)contextHandle);
        }

        public static byte[] QuerySessionKey(object contextHandle) {
            return nsoftware.Sys.Internal.Public.SystemNTLM.QuerySessionKey((nsoftware.Sys.Internal.Public.SecHandle)contextHandle);
        }
        
        /// <summary>
        /// Convenience overload of GetAuthTokenFull that discards the status value.
        /// </summary>
        public static byte[] GetAuthToken(string packageName, string user, string password, string domain, string targetName, byte[] inputToken, bool isServer, ref object credentialsHandle, ref object contextHandle, object channelHandle, bool useDelegation, int contextFlags, Common.TextBuilder log) {
            int status = 0;
            return GetAuthTokenFull(packageName, user, password, domain, targetName, inputToken, isServer, ref credentialsHandle, ref contextHandle, channelHandle, useDelegation, contextFlags, log, ref status);
        }

        /// <summary>
        /// Token step for the given package. inputToken is whatever the peer sent last, and the
        /// returned bytes are the token to send next.
        /// </summary>
        public static byte[] GetAuthTokenFull(string packageName, string user, string password, string domain, string targetName, byte[] inputToken, bool isServer, ref object credentialsHandle, ref object contextHandle, object channelHandle, bool useDelegation, int contextFlags, Common.TextBuilder log, ref int status) {
            nsoftware.Sys.Internal.Public.SecHandle credentials = (nsoftware.Sys.Internal.Public.SecHandle)credentialsHandle;
            nsoftware.Sys.Internal.Public.SecHandle context = (nsoftware.Sys.Internal.Public.SecHandle)contextHandle;
            nsoftware.Sys.Internal.Public.SecHandle channel = (nsoftware.Sys.Internal.Public.SecHandle)channelHandle;
            // credentials, context and channel are all passed by ref, but only credentials and
            // context are written back below; the caller's channelHandle object is not replaced.
            byte[] token = nsoftware.Sys.Internal.Public.SystemNTLM.GetAuthenticationToken(packageName, user, password, domain, targetName, inputToken, isServer, ref credentials, ref context, ref channel, useDelegation, contextFlags, ref status);
            // Boxing the updated handles back into the ref parameters lets the next call continue
            // the same exchange, and lets FreeSecurityHandles release them.
            credentialsHandle = credentials;
            contextHandle = context;
            return token;
        }

        /// <summary>
        /// state is passed by ref so the library can report a flag back to the caller;
        /// contextHandle must hold a SecHandle set up by GetAuthTokenFull.
        /// </summary>
        public static byte[] DecryptMessage(object contextHandle, byte[] message, int length, ref bool state) {
            return nsoftware.Sys.Internal.Public.SystemNTLM.DecryptMessage((nsoftware.Sys.Internal.Public.SecHandle)contextHandle, message, length, ref state);
        }

        /// <summary>
        /// Only the first length bytes of message are meant to be processed, and encrypt is
        /// forwarded unchanged to the library.
        /// </summary>
        public static byte[] EncryptMessage(object contextHandle, bool encrypt, byte[] message, int length) {
            return nsoftware.Sys.Internal.Public.SystemNTLM.EncryptMessage((nsoftware.Sys.Internal.Public.SecHandle)contextHandle, encrypt, message, length);
        }

        public static string QueryContextAttrNames(object contextHandle) {
            return nsoftware.Sys.Internal.Public.SystemNTLM.QueryContextAttrNames((nsoftware.Sys.Internal.Public.SecHandle)contextHandle);
        }

        public static string QueryCredentialsAttrNames(object credentialsHandle) {
            return nsoftware.Sys.Internal.Public.SystemNTLM.QueryCredentialsAttrNames((nsoftware.Sys.Internal.Public.SecHandle)credentialsHandle);
        }

        public static string GetDefaultDomainController(string[] servers) {
            return nsoftware.Sys.Internal.Public.Kerberos.GetDefaultDC(servers);
        }
        
        /// <summary>
        /// Wraps the library's network parameters in a NetworkParamsInfo snapshot, so later changes
        /// on the system are not reflected in it.
        /// </summary>
        public static NetworkParamsInfo GetNetworkParams() {
            return new NetworkParamsInfo(nsoftware.Sys.Internal.Public.SystemIPHlpAPI.GetNetworkParams());
        }

        public static void RenewDhcpLease(string adapterName, bool renew) {
            nsoftware.Sys.Internal.Public.SystemIPHlpAPI.DHCPReleaseRenew(adapterName, renew);
        }

        /// <summary>
        /// Appends library AdapterInfo objects to the list supplied; FillAdapterList relies on each
        /// entry being of that type.
        /// </summary>
        public static void GetAdapterInfoList(System.Collections.IList adapters, bool includeAll) {
            nsoftware.Sys.Internal.Public.SystemIPHlpAPI.GetAdapterInfo(adapters, includeAll);
        }

        /// <summary>
        /// A CSystemException from the library becomes a MailException with code 700 and the same
        /// message; the original exception is not passed along.
        /// </summary>
        public static string GetMacAddress(string host, string localAddress) {
            try {
                return nsoftware.Sys.Internal.Public.SystemIPHlpAPI.GetMacAddress(host, localAddress);
            }
            catch (nsoftware.Sys.Internal.Public.CSystemException ex) {
                throw new MailException(700, ex.Message);
            }
        }

        /// <summary>
        /// protocol is both input and output: it is passed to the lookup as given, then replaced by
        /// the entry's protocol, or "" when that is null. serviceName gets the same null-to-empty
        /// treatment.
        /// </summary>
        public static void GetServiceByPort(int port, ref string protocol, ref string aliases, ref string serviceName) {
            nsoftware.Sys.Internal.Public.servent service = nsoftware.Sys.Internal.Public.Ws2_32.GetServiceByPort(port, protocol);
            // Aliases come from the library's helper that reads them out of the returned entry.
            aliases = nsoftware.Sys.Internal.Public.Ws2_32.GetAliases(service);
            serviceName = ((service.name == null) ? "" : service.name);
            protocol = ((service.protocol == null) ? "" : service.protocol);
        }

        /// <summary>
        /// Reverse lookup: the port and protocol from the found entry are written to the ref
        /// parameters, with a null protocol becoming "".
        /// </summary>
        public static void GetServiceByName(string serviceName, ref string protocol, ref string aliases, ref int port) {
            nsoftware.Sys.Internal.Public.servent service = nsoftware.Sys.Internal.Public.Ws2_32.GetServiceByName(serviceName, protocol);
            aliases = nsoftware.Sys.Internal.Public.Ws2_32.GetAliases(service);
            port = service.port;
            protocol = ((service.protocol == null) ? "" : service.protocol);
        }

        /// <summary>
        /// Appends one AdapterInfoItem per adapter to the caller's list without clearing it first,
        /// so repeated calls on the same list accumulate entries.
        /// </summary>
        public static void FillAdapterList(ref Common.ObjectList adapters, bool includeAll) {
            // Filled first so that a failure during the query leaves the caller's list untouched.
            System.Collections.IList adapterInfos = new System.Collections.ArrayList();
            try {
                GetAdapterInfoList(adapterInfos, includeAll);
            }
            catch (System.Exception ex) {
                // Any exception from the query is turned into a MailException carrying
                // AdapterInfoErrorCode, with the original message added after a fixed prefix.
                throw new MailException(AdapterInfoErrorCode, "Adapter information is unavailable. Error: " + ex.Message);
            }
            // foreach casts each element, so an entry of another type would throw
            // InvalidCastException here.
            foreach (nsoftware.Sys.Internal.Public.AdapterInfo info in adapterInfos) {
                adapters.Add(new AdapterInfoItem(info));
            }
        }
        
        /// <summary>
        /// Runs once before any static member is used, so GetTickCountMs always sees the -1
        /// sentinel on its first call and the crypto delegate fields are already bound to the
        /// library functions.
        /// </summary>
        static NativeMethods() {
            NativeMethods.PerfFrequency = -1L;
            NativeMethods.CryptAcquireContextFn = null;
            NativeMethods.CryptGetKeyParamFn = null;
            NativeMethods.CryptGetProvParamFn = null;
            NativeMethods.CryptReleaseContextFn = null;
            NativeMethods.CryptAcquireContextFn = new NativeMethods.CryptAcquireContextFn2(nsoftware.Sys.Internal.Public.WinSSL.CryptAcquireContext.Invoke);
            NativeMethods.CryptGetKeyParamFn = new NativeMethods.CryptGetKeyParamFn2(nsoftware.Sys.Internal.Public.WinSSL.CryptGetKeyParam.Invoke);
            NativeMethods.CryptGetProvParamFn = new NativeMethods.CryptGetProvParamFn2(nsoftware.Sys.Internal.Public.WinSSL.CryptGetProvParam.Invoke);
            NativeMethods.CryptReleaseContextFn = new NativeMethods.CryptReleaseContextFn2(nsoftware.Sys.Internal.Public.WinSSL.CryptReleaseContext.Invoke);
        }
    }
    
    /// <summary>
    /// Snapshot of system network parameters; the constructor overwrites every field from the
    /// library object, including the empty-string defaults.
    /// </summary>
    internal class NetworkParamsInfo {
        
        public int NodeType;
        
        public string HostName = "";

        public string DomainName = "";

        public string DnsServer = "";

        public string OtherDnsServers = "";

        public string ScopeId = "";
        
        public bool RoutingEnabled;

        public bool ProxyEnabled;

        public bool DnsEnabled;
        
        /// <summary>
        /// Copies fields one for one from the library object; NodeType keeps the library's int
        /// rather than the local NodeType enum.
        /// </summary>
        public NetworkParamsInfo(nsoftware.Sys.Internal.Public.NetworkParameters parameters) {
            this.HostName = parameters.hostName;
            this.DomainName = parameters.domainName;
            this.DnsServer = parameters.dnsServer;
            this.OtherDnsServers = parameters.otherDNSServers;
            this.NodeType = parameters.nodeType;
            this.ScopeId = parameters.scopeId;
            this.RoutingEnabled = parameters.routingEnabled;
            this.ProxyEnabled = parameters.proxyEnabled;
            this.DnsEnabled = parameters.dnsEnabled;
        }
    }
    
    /// <summary>
    /// Snapshot of one network adapter built by FillAdapterList; the getters return the copied
    /// fields, and RenewDhcp and ReleaseDhcp act on the live adapter by name.
    /// </summary>
    internal class AdapterInfoItem {
        
        public int ComboIndex;

        public int Index;
        
        public bool DhcpEnabled;

        public bool UsesWins;
        
        public int ZoneId;
        
        public string AdapterName = "";

        public string Description = "";

        public string PhysicalAddress = "";

        public string AdapterType = "";

        public string IpAddress = "";

        public string IpV6Address = "";

        public string IpV6LinkLocalAddress = "";

        public string SubnetMask = "";

        public string OtherIpAddresses = "";

        public string Gateways = "";

        public string DhcpServers = "";

        public string DnsServers = "";

        public string PrimaryWins = "";

        public string SecondaryWins = "";

        /// <summary>
        /// The lease defaults are overwritten by the constructor with the library's values.
        /// </summary>
        public string LeaseObtained = new System.DateTime(621355968000000000L).ToString();

        public string LeaseExpires = new System.DateTime(621355968000000000L).ToString();

        public string DadState = "";

        public string IpV6DadState = "";

        public string OtherDadStates = "";

        public string OperStatus = "";
        
        public AdapterInfoItem(nsoftware.Sys.Internal.Public.AdapterInfo info) {
            this.OperStatus = info.OperStatus;
            this.AdapterName = info.AdapterName;
            this.ComboIndex = info.ComboIndex;
            this.AdapterType = info.AdapterType;
            this.Description = info.Description;
            this.PhysicalAddress = info.PhysicalAddress;
            this.Index = info.Index;
            this.DhcpEnabled = info.DhcpEnabled;
            this.IpAddress = info.IpAddress;
            this.IpV6Address = info.IpV6Address;
            this.IpV6LinkLocalAddress = info.IpV6LinkLocalAddress;
            this.SubnetMask = info.SubnetMask;
            this.OtherIpAddresses = info.OtherIPAddresses;
            this.Gateways = info.Gateways;
            this.DhcpServers = info.DhcpServers;
            this.DnsServers = info.DnsServers;
            this.UsesWins = info.UsesWINS;
            // WINS server fields are copied only when the adapter uses WINS; otherwise they keep
            // their empty-string defaults.
            if (info.UsesWINS) {
                this.PrimaryWins = info.PrimaryWINSServer;
                this.SecondaryWins = info.SecondaryWINSServer;
            }
            this.LeaseObtained = info.LeaseObtained;
            this.LeaseExpires = info.LeaseExpires;
            this.ZoneId = info.ZoneId;
            this.DadState = info.DadState;
            this.IpV6DadState = info.IpV6DadState;
            this.OtherDadStates = info.OtherDadStates;
        }
        
        /// <summary>
        /// These getters only return the values copied in the constructor and do not query the
        /// adapter again.
        /// </summary>
        public string GetAdapterType() {
            return this.AdapterType;
        }

        public string GetAdapterName() {
            return this.AdapterName;
        }

        public string GetDescription() {
            return this.Description;
        }

        public string GetPhysicalAddress() {
            return this.PhysicalAddress;
        }

        public int GetIndex() {
            return this.Index;
        }

        public bool IsDhcpEnabled() {
            return this.DhcpEnabled;
        }

        public string GetDhcpServers() {
            return this.DhcpServers;
        }

        public string GetIpAddress() {
            return this.IpAddress;
        }

        public string GetSubnetMask() {
            return this.SubnetMask;
        }

        public string GetOtherIpAddresses() {
            return this.OtherIpAddresses;
        }

        public string GetGateways() {
            return this.Gateways;
        }

        public string GetDnsServers() {
            return this.DnsServers;
        }

        public bool IsUsingWins() {
            return this.UsesWins;
        }

        public string GetPrimaryWins() {
            return this.PrimaryWins;
        }

        public string GetSecondaryWins() {
            return this.SecondaryWins;
        }

        public string GetLeaseObtained() {
            return this.LeaseObtained;
        }

        public string GetLeaseExpires() {
            return this.LeaseExpires;
        }

        public int GetZoneId() {
            return this.ZoneId;
        }

        public string GetDadState() {
            return this.DadState;
        }

        public string GetIpV6DadState() {
            return this.IpV6DadState;
        }

        public string GetOtherDadStates() {
            return this.OtherDadStates;
        }

        public string GetOperStatus() {
            return this.OperStatus;
        }
        
        /// <summary>
        /// Calls the library with renew set to true for the stored adapter name; ReleaseDhcp makes
        /// the same call with false.
        /// </summary>
        public void RenewDhcp() {
            NativeMethods.RenewDhcpLease(this.AdapterName, true);
        }

        public void ReleaseDhcp() {
            NativeMethods.RenewDhcpLease(this.AdapterName, false);
        }
    }
}
