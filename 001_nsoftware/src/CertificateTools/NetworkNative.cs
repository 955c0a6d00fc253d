/*
 * Exposes static wrappers for native Windows calls: ICMP echo, a millisecond timer, SSPI
 * authentication handles, IP helper data, service lookup, certificate stores and chains, CNG keys,
 * QoS and hash signing. Most methods pass straight through to a native wrapper class. The echo and
 * reply readers copy fields between this class's public structs and the native structs, and copy
 * the fields back after the call, so callers see any values the native layer changed. Security
 * handles travel as boxed objects; each call unboxes them to SecHandle and reboxes the updated
 * context and credentials into the caller's ref parameters, which must be passed to the next call.
 * NetworkConfig and AdapterRecord are plain snapshots built from native results, and
 * AdapterRecord's lease methods call back into NetworkNative with its adapter name.
 */
using System;
using System.Collections;
using System.Net;
using System.Net.Sockets;
using System.Net.Security;
using System.Runtime.InteropServices;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;

using nsoftware.Sys.Internal.Public;

#pragma warning disable 1591

namespace CertificateTools
{
   internal static class NetworkNative
   {
      /// <summary>
      /// Holds the state of GetTickCountMs. -1 means the performance frequency has not been queried
      /// yet. 0 means the query failed or the frequency was under 1000 per second; later calls then
      /// return 0 without querying again. A positive value is counter ticks per millisecond.
      /// </summary>
      private static long ticksPerMillisecond = -1;
      /// <summary>
      /// Code carried by the NativeException that FillAdapterList throws when adapter enumeration
      /// fails.
      /// </summary>
      private const int AdapterInfoErrorCode = 310;
      public const int FlagOne = 1;
      public const int FlagTwo = 2;
      public const uint OptionFlag32 = 32;
      public const uint OptionFlag1024 = 1024;
      public const uint OptionFlagHighBit = 2147483648;
      public const uint OptionFlag128 = 128;
      public const uint IcmpDefaultTtl = 45;
      /// <summary>
      /// 15 &lt;&lt; 28 sets the top four bits, 0xF0000000 = 4026531840. That value does not fit in
      /// a signed int, so the shift overflows to a negative int, and unchecked is needed to cast it
      /// to uint in a constant.
      /// </summary>
      public const uint OptionFlagMask = unchecked((uint)(15 << 28));
      public const uint OptionFlag8 = 8;
      public const uint OptionFlag16 = 16;
      public const uint OptionFlagAlt32 = 32;
      public const uint OptionFlag64 = 64;
      /// <summary>
      /// ProviderCreateFlag is bit 16, 65536. ProviderCreateFlagAlt adds 1 to it, giving 65537.
      /// </summary>
      public const int ProviderFlagOne = 1, ProviderCreateFlag = 1 << 16;
      public const int ProviderCreateFlagAlt = (1 << 16) + 1;
      /// <summary>
      /// These delegates are null until the static constructor binds them to the WinSSL functions.
      /// Callers invoke the native routines through these fields.
      /// </summary>
      public static NetworkNative.CryptAcquireContextDelegate CryptAcquireContextFn;
      public static NetworkNative.CryptGetKeyParamDelegate CryptGetKeyParamFn;
      public static NetworkNative.CryptGetProvParamDelegate CryptGetProvParamFn;
      public static NetworkNative.CryptReleaseContextDelegate CryptReleaseContextFn;
      /// <summary>
      /// Each constant is bit 15 (32768) ORed with a small index, giving 32769 through 32773.
      /// StoreCurrentAlias has the same value as StoreCurrentFlag, 32772.
      /// </summary>
      public const int StoreLocationFlag = (1 << 15) | 1, StoreEnumFlag = (1 << 15) | 2, StoreNameFlag = (1 << 15) | 3, StoreCurrentFlag = (1 << 15) | 4, StoreCurrentAlias = (1 << 15) | 4, StoreSystemFlag = (1 << 15) | 5;
      /// <summary>
      /// Gets the handle from CICMPDLL. SendIcmpEchoLegacy and CloseIcmpV4Handle call that same
      /// wrapper.
      /// </summary>
      public static nint CreateIcmpV4Handle()
      {
         return CICMPDLL.IcmpCreateFile();
      }

      /// <summary>
      /// Gets the handle from CIPHLPDLL, the wrapper that SendIcmpEchoV4 and CloseIphlpHandle also
      /// use.
      /// </summary>
      public static nint CreateIphlpV4Handle()
      {
         return CIPHLPDLL.IcmpCreateFile();
      }

      /// <summary>
      /// Gets the ICMPv6 handle from CIPHLPDLL, for use with SendIcmpEchoV6. It is closed through
      /// CloseIphlpHandle, like the IPv4 handle from the same wrapper.
      /// </summary>
      public static nint CreateIphlpV6Handle()
      {
         return CIPHLPDLL.Icmp6CreateFile();
      }

      public static void CloseIcmpV4Handle(nint handle)
      {
         CICMPDLL.IcmpCloseHandle(handle);
      }

      public static void CloseIphlpHandle(nint handle)
      {
         CIPHLPDLL.IcmpCloseHandle(handle);
      }

      public static nint AllocateLocalMemory(int size)
      {
         return NSSystem.AllocHLocal(size);
      }

      /// <summary>
      /// Takes the pointer by ref so the wrapper can update the caller's variable when it frees the
      /// block.
      /// </summary>
      public static void FreeLocalMemory(ref nint memory)
      {
         NSSystem.FreeHLocal(ref memory);
      }

      public static byte[] PtrToBytes(nint pointer, int length)
      {
         return NSSystem.PtrToByteArray(pointer, length);
      }

      public static string GetLastErrorText()
      {
         return NSSystem.FormatLastError();
      }

      public static void ClearLastError()
      {
         NSSystem.ClearLastError();
      }

      public static int GetLastErrorCode()
      {
         return NSSystem.GetLastError();
      }

      /// <summary>
      /// Sends an IPv4 echo through CIPHLPDLL. The native call needs its own ip_option_information,
      /// so the caller's options are copied in field by field before the call. They are copied back
      /// afterward so any values the native call changed reach the caller's ref struct. The result
      /// and reply buffer are returned unchanged; replyBuffer must point to replySize bytes the
      /// caller owns.
      /// </summary>
      public static int SendIcmpEchoV4(nint handle, int destination, byte[] requestData, short requestSize, ref NetworkNative.IpOptionInfo options, nint replyBuffer, int replySize, int timeout)
      {
         ip_option_information nativeOptions;
         nativeOptions = default(ip_option_information);
         nativeOptions.Ttl = options.Ttl;
         nativeOptions.Tos = options.Tos;
         nativeOptions.Flags = options.Flags;
         nativeOptions.OptionsSize = options.OptionsSize;
         nativeOptions.OptionsData = options.OptionsData;
         int result = CIPHLPDLL.IcmpSendEcho(handle, destination, requestData, requestSize, ref nativeOptions, replyBuffer, replySize, timeout);
         // Copy-back step. Without it, changes the native call made to the options would be lost,
         // because the call saw only the local copy.
         options.Ttl = nativeOptions.Ttl;
         options.Tos = nativeOptions.Tos;
         options.Flags = nativeOptions.Flags;
         options.OptionsSize = nativeOptions.OptionsSize;
         options.OptionsData = nativeOptions.OptionsData;
         return result;
      }

      /// <summary>
      /// IPv6 version of the echo send. It also converts source and destination into native
      /// sockaddr_in6 values. The Family field is not passed to the native constructor. After the
      /// call, every field of both addresses, including whatever family the native struct carries,
      /// is written back into the caller's structs along with the options.
      /// </summary>
      public static int SendIcmpEchoV6(nint handle, nint eventHandle, nint apcRoutine, nint apcContext, ref NetworkNative.SockAddrIn6 source, ref NetworkNative.SockAddrIn6 destination, byte[] requestData, short requestSize, ref NetworkNative.IpOptionInfo options, nint replyBuffer, int replySize, int timeout)
      {
         ip_option_information nativeOptions;
         nativeOptions = default(ip_option_information);
         nativeOptions.Ttl = options.Ttl;
         nativeOptions.Tos = options.Tos;
         nativeOptions.Flags = options.Flags;
         nativeOptions.OptionsSize = options.OptionsSize;
         nativeOptions.OptionsData = options.OptionsData;
         // The address byte array is passed as is. Any array the native struct ends up holding is
         // assigned back into In6Address.Bytes.
         sockaddr_in6 nativeSource = new sockaddr_in6(source.Port, source.FlowInfo, source.In6Address.Bytes, source.ScopeId);
         sockaddr_in6 nativeDestination = new sockaddr_in6(destination.Port, destination.FlowInfo, destination.In6Address.Bytes, destination.ScopeId);
         int result = CIPHLPDLL.Icmp6SendEcho2(handle, eventHandle, apcRoutine, apcContext, ref nativeSource, ref nativeDestination, requestData, requestSize, ref nativeOptions, replyBuffer, replySize, timeout);
         options.Ttl = nativeOptions.Ttl;
         options.Tos = nativeOptions.Tos;
         options.Flags = nativeOptions.Flags;
         options.OptionsSize = nativeOptions.OptionsSize;
         options.OptionsData = nativeOptions.OptionsData;
         source.Family = nativeSource.Family;
         source.Port = nativeSource.Port;
         source.FlowInfo = nativeSource.FlowInfo;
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
      /// Same copy-in, call, copy-back sequence as SendIcmpEchoV4, but it calls the CICMPDLL
      /// wrapper, so it goes with handles from CreateIcmpV4Handle.
      /// </summary>
      public static int SendIcmpEchoLegacy(nint handle, int destination, byte[] requestData, short requestSize, ref NetworkNative.IpOptionInfo options, nint replyBuffer, int replySize, int timeout)
      {
         ip_option_information nativeOptions;
         nativeOptions = default(ip_option_information);
         nativeOptions.Ttl = options.Ttl;
         nativeOptions.Tos = options.Tos;
         nativeOptions.Flags = options.Flags;
         nativeOptions.OptionsSize = options.OptionsSize;
         nativeOptions.OptionsData = options.OptionsData;
         int result = CICMPDLL.IcmpSendEcho(handle, destination, requestData, requestSize, ref nativeOptions, replyBuffer, replySize, timeout);
         options.Ttl = nativeOptions.Ttl;
         options.Tos = nativeOptions.Tos;
         options.Flags = nativeOptions.Flags;
         options.OptionsSize = nativeOptions.OptionsSize;
         options.OptionsData = nativeOptions.OptionsData;
         return result;
      }

      /// <summary>
      /// Returns the marshalled size of one native echo reply struct, so a caller can size the
      /// reply buffer it passes to the send methods.
      /// </summary>
      public static long GetIcmpEchoReplySize()
      {
         return Marshal.SizeOf(typeof(icmp_echo_reply));
      }

      /// <summary>
      /// Marshals the native reply at the pointer into a managed copy and moves each field,
      /// including the nested options, into IcmpEchoReplyData. Data is copied as a raw pointer and
      /// is not dereferenced here.
      /// </summary>
      public static NetworkNative.IcmpEchoReplyData ReadIcmpEchoReply(nint pointer)
      {
         icmp_echo_reply reply = (icmp_echo_reply)Marshal.PtrToStructure(pointer, typeof(icmp_echo_reply));
         NetworkNative.IcmpEchoReplyData data;
         data = default(NetworkNative.IcmpEchoReplyData);
         data.Address = reply.Address;
         data.Status = reply.Status;
         data.RoundTripTime = reply.RoundTripTime;
         data.DataSize = reply.DataSize;
         data.Reserved = reply.Reserved;
         data.Data = reply.Data;
         data.Options.Ttl = reply.Options.Ttl;
         data.Options.Tos = reply.Options.Tos;
         data.Options.Flags = reply.Options.Flags;
         data.Options.OptionsSize = reply.Options.OptionsSize;
         data.Options.OptionsData = reply.Options.OptionsData;
         return data;
      }

      /// <summary>
      /// Reads an ICMPv6 reply the same way. The native ScopeID field maps to ScopeId. The address
      /// bytes and the Data pointer are copied as they are.
      /// </summary>
      public static NetworkNative.Icmp6EchoReplyData ReadIcmp6EchoReply(nint pointer)
      {
         icmp6_echo_reply reply = (icmp6_echo_reply)Marshal.PtrToStructure(pointer, typeof(icmp6_echo_reply));
         NetworkNative.Icmp6EchoReplyData data;
         data = default(NetworkNative.Icmp6EchoReplyData);
         data.Address.Address = reply.Address.Address;
         data.Address.ScopeId = reply.Address.ScopeID;
         data.Address.Port = reply.Address.Port;
         data.Address.FlowInfo = reply.Address.FlowInfo;
         data.Status = reply.Status;
         data.RoundTripTime = reply.RoundTripTime;
         data.Data = reply.Data;
         return data;
      }

      /// <summary>
      /// Converts the performance counter to milliseconds. The frequency is read only on the first
      /// call and cached as ticks per millisecond. For example, a frequency of 10,000,000 caches
      /// 10,000, and a counter of 25,000,000 then returns 2500. With integer division, a frequency
      /// below 1000 caches 0, and from then on every call returns 0.
      /// </summary>
      public static long GetTickCountMs()
      {
         long counter = 0L;
         if (ticksPerMillisecond < 0L)
         {
            // A failed frequency query stores 0 rather than -1, so the query is not retried on
            // later calls.
            if (!NSSystem.QueryPerformanceFrequency(ref ticksPerMillisecond))
            {
               ticksPerMillisecond = 0L;
               return 0L;
            }
            ticksPerMillisecond /= 1000L;
         }
         // Returns 0 when no usable frequency is cached or when the counter read fails, so 0 also
         // stands for no time available.
         if (ticksPerMillisecond > 0L && NSSystem.QueryPerformanceCounter(ref counter))
         {
            return counter / ticksPerMillisecond;
         }
         return 0L;
      }

      /// <summary>
      /// Both objects must be boxed SecHandle values; the unboxing casts throw on null or on any
      /// other type. After the free call, the possibly changed handles are boxed back into the
      /// caller's variables.
      /// </summary>
      public static void FreeSecHandles(ref object context, ref object credentials)
      {
         SecHandle contextHandle = (SecHandle)context;
         SecHandle credentialHandle = (SecHandle)credentials;
         SystemNTLM.FreeHandles(ref contextHandle, ref credentialHandle);
         context = contextHandle;
         credentials = credentialHandle;
      }

      /// <summary>
      /// Tries the context attributes first. If that gives null or an empty string, it falls back
      /// to the credentials' attribute names.
      /// </summary>
      public static string GetContextOrCredentialNames(object context, object credentials)
      {
         string names = QueryContextAttrNames(context);
         if (StringUtil.IsNullOrEmpty(names))
         {
            names = QueryCredentialsAttrNames(credentials);
         }
         return names;
      }

      public static string QueryKerberosSpn(object context, object credentials)
      {
         return SystemNTLM.QueryKerberosSPN((SecHandle)context);
      }

      public static byte[] QuerySessionKeyBytes(object context)
      {
         return SystemNTLM.QuerySessionKey((SecHandle)context);
      }

      /// <summary>
      /// Convenience overload that discards the status value the core method reports.
      /// </summary>
      public static byte[] GetAuthenticationToken(string package, string user, string password, string domain, string target, byte[] inputToken, bool flag, ref object context, ref object credentials, object credentialHandle, bool option, int contextFlags, Asn1Support.TextBuffer buffer)
      {
         int status = 0;
         return GetAuthenticationTokenCore(package, user, password, domain, target, inputToken, flag, ref context, ref credentials, credentialHandle, option, contextFlags, buffer, ref status);
      }

      /// <summary>
      /// Unboxes the three handles and passes them by ref to the native token call. Only context
      /// and credentials are reboxed into the caller's variables; the updated inputHandle is not
      /// returned. Callers should pass the returned context and credentials back on the next round
      /// of a multi-step exchange.
      /// </summary>
      public static byte[] GetAuthenticationTokenCore(string package, string user, string password, string domain, string target, byte[] inputToken, bool flag, ref object context, ref object credentials, object credentialHandle, bool option, int contextFlags, Asn1Support.TextBuffer buffer, ref int status)
      {
         SecHandle contextHandle = (SecHandle)context;
         SecHandle credentialsHandle = (SecHandle)credentials;
         SecHandle inputHandle = (SecHandle)credentialHandle;
         byte[] token = SystemNTLM.GetAuthenticationToken(package, user, password, domain, target, inputToken, flag, ref contextHandle, ref credentialsHandle, ref inputHandle, option, contextFlags, ref status);
         context = contextHandle;
         credentials = credentialsHandle;
         return token;
      }

      /// <summary>
      /// The context must be a boxed SecHandle. The flag is passed by ref, so the native call can
      /// report a value through it.
      /// </summary>
      public static byte[] DecryptNtlmMessage(object context, byte[] message, int length, ref bool flag)
      {
         return SystemNTLM.DecryptMessage((SecHandle)context, message, length, ref flag);
      }

      public static byte[] EncryptNtlmMessage(object context, bool flag, byte[] message, int length)
      {
         return SystemNTLM.EncryptMessage((SecHandle)context, flag, message, length);
      }

      public static string QueryContextAttrNames(object context)
      {
         return SystemNTLM.QueryContextAttrNames((SecHandle)context);
      }

      public static string QueryCredentialsAttrNames(object credentials)
      {
         return SystemNTLM.QueryCredentialsAttrNames((SecHandle)credentials);
      }

      public static string GetDefaultDomainController(string[] domains)
      {
         return Kerberos.GetDefaultDC(domains);
      }

      /// <summary>
      /// Wraps the native parameter record in a NetworkConfig snapshot. Later changes to the system
      /// are not reflected in it.
      /// </summary>
      public static NetworkConfig GetNetworkParameters()
      {
         NetworkParameters parameters = SystemIPHlpAPI.GetNetworkParams();
         return new NetworkConfig(parameters);
      }

      /// <summary>
      /// AdapterRecord passes true from RenewLease and false from ReleaseLease.
      /// </summary>
      public static void RenewDhcpLease(string adapterName, bool renew)
      {
         SystemIPHlpAPI.DHCPReleaseRenew(adapterName, renew);
      }

      public static void GetAdapterInfoList(IList adapters, bool flag)
      {
         SystemIPHlpAPI.GetAdapterInfo(adapters, flag);
      }

      /// <summary>
      /// Only CSystemException is translated, into a NativeException with code 700 and the same
      /// message. Any other exception passes through unchanged.
      /// </summary>
      public static string GetMacAddressText(string destination, string source)
      {
         try
         {
            return SystemIPHlpAPI.GetMacAddress(destination, source);
         }
         catch (CSystemException ex)
         {
            throw new NativeException(700, (ex).Message);
         }
      }

      /// <summary>
      /// protocol is both input and output. It is passed to the lookup, then replaced by the
      /// entry's protocol. A null name or protocol in the entry becomes an empty string.
      /// </summary>
      public static void GetServiceByPortInfo(int port, ref string protocol, ref string aliases, ref string name)
      {
         servent service = Ws2_32.GetServiceByPort(port, protocol);
         aliases = Ws2_32.GetAliases(service);
         name = ((service.name == null) ? "" : service.name);
         protocol = ((service.protocol == null) ? "" : service.protocol);
      }

      /// <summary>
      /// As in GetServiceByPortInfo, protocol is passed to the lookup and then overwritten, with
      /// null turned into an empty string. The port is taken from the entry as the wrapper returned
      /// it.
      /// </summary>
      public static void GetServiceByNameInfo(string name, ref string protocol, ref string aliases, ref int port)
      {
         servent service = Ws2_32.GetServiceByName(name, protocol);
         aliases = Ws2_32.GetAliases(service);
         port = service.port;
         protocol = ((service.protocol == null) ? "" : service.protocol);
      }

      /// <summary>
      /// Any exception during enumeration is rethrown as a NativeException with
      /// AdapterInfoErrorCode and the original message. The loop that builds the records is outside
      /// the try, so errors there are not wrapped. The records are appended to the caller's list in
      /// enumeration order.
      /// </summary>
      public static void FillAdapterList(ref Asn1Support.ObjectList list, bool flag)
      {
         IList adapters = new ArrayList();
         try
         {
            GetAdapterInfoList(adapters, flag);
         }
         catch (Exception ex)
         {
            throw new NativeException(AdapterInfoErrorCode, "Adapter information is unavailable. Error: " + (ex).Message);
         }
         foreach (AdapterInfo info in adapters)
         {
            list.Add(new AdapterRecord(info));
         }
      }

      /// <summary>
      /// Runs before any member of the class is first used, so the four Crypt delegates are already
      /// bound when a caller reads them. Each one is built from the Invoke method of the matching
      /// WinSSL function.
      /// </summary>
      static NetworkNative()
      {
         ticksPerMillisecond = -1;
         CryptAcquireContextFn = null;
         CryptGetKeyParamFn = null;
         CryptGetProvParamFn = null;
         CryptReleaseContextFn = null;
         CryptAcquireContextFn = new NetworkNative.CryptAcquireContextDelegate(WinSSL.CryptAcquireContext.Invoke);
         CryptGetKeyParamFn = new NetworkNative.CryptGetKeyParamDelegate(WinSSL.CryptGetKeyParam.Invoke);
         CryptGetProvParamFn = new NetworkNative.CryptGetProvParamDelegate(WinSSL.CryptGetProvParam.Invoke);
         CryptReleaseContextFn = new NetworkNative.CryptReleaseContextDelegate(WinSSL.CryptReleaseContext.Invoke);
      }

      /// <summary>
      /// Wraps the caller's callback in WinSSL's delegate type so the native enumeration can call
      /// it for each store it reports.
      /// </summary>
      public static bool EnumSystemCertStores(int flags, nint location, nint argument, NetworkNative.CertEnumSystemStoreCallback callback)
      {
         WinSSL.StoreEnumCallbackDelegate callbackDelegate = callback.Invoke;
         return WinSSL.CertEnumSystemStore(flags, location, argument, callbackDelegate);
      }

      public static void FreeCertChain(nint chain)
      {
         WinSSL.CertFreeCertificateChain(chain);
      }

      public static string FindOidInfoString(uint keyType, byte[] key, int groupId)
      {
         return WinSSL.CryptFindOIDInfoReturnString(keyType, key, groupId);
      }

      public static bool EnumCngKeys(nint provider, ref nint enumState, uint flags, ref string keyName, ref string algorithm, ref int keySpec, ref int keyFlags)
      {
         return CertLib.CngEnumKeys(provider, ref enumState, flags, ref keyName, ref algorithm, ref keySpec, ref keyFlags);
      }

      public static bool CngKeyExists(string keyName, string provider)
      {
         return CertLib.CngKeyExists(keyName, provider);
      }

      public static void ImportCngKey(string keyName, byte[] keyData, uint flags, int keySpec, string provider, string blobType, string password)
      {
         CertLib.CngImportKey(keyName, keyData, flags, keySpec, provider, blobType, password);
      }

      /// <summary>
      /// Fixed choice of the software key storage provider, the PKCS8 private key blob type and an
      /// empty password. For other combinations, call ExportCngKey directly.
      /// </summary>
      public static byte[] ExportCngPrivateKey(string keyName)
      {
         return ExportCngKey(keyName, "Microsoft Software Key Storage Provider", "PKCS8_PRIVATEKEY", "");
      }

      public static byte[] ExportCngKey(string keyName, string provider, string blobType, string password)
      {
         return CertLib.CngExportKey(keyName, provider, blobType, password);
      }

      public static void DeleteCngKey(string keyName, uint flags, string provider)
      {
         CertLib.CngDeleteKey(keyName, flags, provider);
      }

      public static nint OpenCngStorageProvider(string provider)
      {
         return CertLib.CngOpenStorageProvider(provider);
      }

      public static void CloseCngStorageProvider(nint provider)
      {
         CertLib.CngCloseStorageProvider(provider);
      }

      public static string TranslateAlgorithm(string algorithm)
      {
         return CertLib.TransAlg(algorithm);
      }

      /// <summary>
      /// Translates NSSystemException into NativeException, keeping the original as the first
      /// argument and reusing its message.
      /// </summary>
      public static nint GetCertChainContext(nint certificate)
      {
         try
         {
            return CertMgrLib.GetChainContext(certificate);
         }
         catch (NSSystemException ex)
         {
            throw new NativeException(ex, (ex).Message);
         }
      }

      /// <summary>
      /// Copies only the error and info status words of the chain's trust status into the managed
      /// struct.
      /// </summary>
      public static NetworkNative.CertTrustStatusData GetCertTrustStatus(nint chain)
      {
         NetworkNative.CertTrustStatusData status;
         status = default(NetworkNative.CertTrustStatusData);
         CERT_TRUST_STATUS trustStatus = CertMgrLib.GetTrustStatus(chain);
         status.ErrorStatus = trustStatus.dwErrorStatus;
         status.InfoStatus = trustStatus.dwInfoStatus;
         return status;
      }

      public static bool TranslateCipherName(string cipherName, ref uint algorithmId)
      {
         return CertLib.TransCipherName(cipherName, ref algorithmId);
      }

      public static int[] GetWin32NtVersion()
      {
         return RtlLib.GetWin32NTVersionEx();
      }

      public static bool IsServerOs()
      {
         return RtlLib.IsServerOS();
      }

      /// <summary>
      /// qosHandle and flowId are ref so the values the wrapper stores persist in the caller
      /// between updates. The handle is later passed to CloseQosHandle.
      /// </summary>
      public static void UpdateQosSocket(Socket socket, Socket otherSocket, ref nint qosHandle, short trafficType, ref int flowId)
      {
         NSSystem.UpdateQOS(socket, otherSocket, ref qosHandle, trafficType, ref flowId);
      }

      /// <summary>
      /// Overload that also passes a target endpoint to the QoS update.
      /// </summary>
      public static void UpdateQosEndPoint(Socket socket, Socket otherSocket, EndPoint endPoint, ref nint qosHandle, short trafficType, ref int flowId)
      {
         NSSystem.UpdateQOS(socket, otherSocket, endPoint, ref qosHandle, trafficType, ref flowId);
      }

      /// <summary>
      /// Same as UpdateQosEndPoint, plus a flags value forwarded unchanged.
      /// </summary>
      public static void UpdateQosEndPointWithFlags(Socket socket, Socket otherSocket, EndPoint endPoint, ref nint qosHandle, short trafficType, ref int flowId, int flags)
      {
         NSSystem.UpdateQOS(socket, otherSocket, endPoint, ref qosHandle, trafficType, ref flowId, flags);
      }

      public static bool CloseQosHandle(nint qosHandle)
      {
         return NSSystem.QOSCloseHandle(qosHandle);
      }

      public static byte[] SignHash(byte[] hash, nint key, int algorithm)
      {
         return NCryptNative.SignHash(hash, key, algorithm);
      }

      /// <summary>
      /// Signature that WinSSL.CryptAcquireContext.Invoke must match, since the static constructor
      /// binds it to CryptAcquireContextFn.
      /// </summary>
      public delegate bool CryptAcquireContextDelegate(ref nint phProv, string pszContainer, string pszProvider, uint dwProvType, uint dwFlags);
      /// <summary>
      /// Managed copy of the native IP option fields. The echo methods copy it into the native
      /// struct before a call and back out after it.
      /// </summary>
      public struct IpOptionInfo
      {
         public byte Ttl;
         public byte Tos;
         public byte Flags;
         public byte OptionsSize;
         public nint OptionsData;
      }

      public struct SockAddrIn6
      {
         public short Family;
         public ushort Port;
         public uint FlowInfo;
         public NetworkNative.In6AddressBytes In6Address;
         public uint ScopeId;
         /// <summary>
         /// Family is always set to 23, whatever the arguments. The address array is stored by
         /// reference, not copied.
         /// </summary>
         public SockAddrIn6(ushort port, uint flowInfo, byte[] address, uint scopeId)
         {
            Family = 23;
            Port = port;
            FlowInfo = flowInfo;
            In6Address = default(NetworkNative.In6AddressBytes);
            In6Address.Bytes = address;
            ScopeId = scopeId;
         }
      }

      /// <summary>
      /// Holds the 16 address bytes as an array reference. Copying the enclosing struct shares the
      /// same array.
      /// </summary>
      public struct In6AddressBytes
      {
         public byte[] Bytes;
      }

      public struct Icmp6EchoReplyData
      {
         public NetworkNative.Icmp6SockAddr Address;
         public uint Status;
         public uint RoundTripTime;
         public nint Data;
      }

      public delegate bool CryptGetKeyParamDelegate(nint hProv, uint dwParam, byte[] pbData, ref int dwDataLen, uint dwFlags);
      public delegate bool CertEnumSystemStoreCallback(nint pvSystemStore, uint dwFlags, nint pStoreInfo, nint pvReserved, nint pArg);
      /// <summary>
      /// Each value is a distinct bit, so the values can be tested or combined with bitwise
      /// operators.
      /// </summary>
      public enum NodeTypeFlags
      {
         BROADCAST_NODETYPE = 1,
         PEER_TO_PEER_NODETYPE = 2,
         MIXED_NODETYPE = 4,
         HYBRID_NODETYPE = 8
      }

      /// <summary>
      /// Filled only by ReadIcmp6EchoReply. Its field types differ from SockAddrIn6: the port is
      /// short and the scope id is long.
      /// </summary>
      public struct Icmp6SockAddr
      {
         public short Port;
         public int FlowInfo;
         public byte[] Address;
         public long ScopeId;
      }

      public delegate bool CryptGetProvParamDelegate(nint hProv, uint dwParam, byte[] pbData, ref int dwDataLen, uint dwFlags);
      public delegate bool CryptReleaseContextDelegate(nint phProv, uint dwFlags);
      public struct CertTrustStatusData
      {
         public int ErrorStatus;
         public int InfoStatus;
      }

      public struct IcmpEchoReplyData
      {
         public int Address;
         public int Status;
         public int RoundTripTime;
         public short DataSize;
         public short Reserved;
         public nint Data;
         public NetworkNative.IpOptionInfo Options;
      }
   }

   /// <summary>
   /// One-time snapshot of the native network parameters. The constructor copies each field.
   /// ScopeName takes the native scopeId value.
   /// </summary>
   internal class NetworkConfig
   {
      public string HostName = "";
      public string DomainName = "";
      public string DnsServer = "";
      public string OtherDnsServers = "";
      public int NodeType;
      public string ScopeName = "";
      public bool RoutingEnabled;
      public bool ProxyEnabled;
      public bool DnsEnabled;
      public NetworkConfig(NetworkParameters parameters)
      {
         HostName = parameters.hostName;
         DomainName = parameters.domainName;
         DnsServer = parameters.dnsServer;
         OtherDnsServers = parameters.otherDNSServers;
         NodeType = parameters.nodeType;
         ScopeName = parameters.scopeId;
         RoutingEnabled = parameters.routingEnabled;
         ProxyEnabled = parameters.proxyEnabled;
         DnsEnabled = parameters.dnsEnabled;
      }
   }

   /// <summary>
   /// Snapshot of one adapter built by FillAdapterList. The getters return the copied fields, and
   /// the lease methods act on the live adapter through its name.
   /// </summary>
   internal class AdapterRecord
   {
      public string AdapterName = "";
      public int ComboIndex;
      public string Description = "";
      public string PhysicalAddress = "";
      public int Index;
      public bool DhcpEnabled;
      public string IpAddress = "";
      public string IpV6Address = "";
      public string IpV6LinkLocalAddress = "";
      public string SubnetMask = "";
      public string OtherIpAddresses = "";
      public string Gateways = "";
      public string DhcpServers = "";
      public string DnsServers = "";
      public bool UsesWins;
      public string PrimaryWinsServer = "";
      public string SecondaryWinsServer = "";
      /// <summary>
      /// Placeholder only: the constructor always overwrites both lease fields with the values from
      /// info.
      /// </summary>
      public string LeaseObtained = new DateTime(621355968000000000L).ToString();
      public string LeaseExpires = new DateTime(621355968000000000L).ToString();
      public int ZoneId;
      public string DadState = "";
      public string IpV6DadState = "";
      public string OtherDadStates = "";
      public string AdapterType = "";
      public string OperStatus = "";
      public AdapterRecord(AdapterInfo info)
      {
         OperStatus = info.OperStatus;
         AdapterName = info.AdapterName;
         ComboIndex = info.ComboIndex;
         AdapterType = info.AdapterType;
         Description = info.Description;
         PhysicalAddress = info.PhysicalAddress;
         Index = info.Index;
         DhcpEnabled = info.DhcpEnabled;
         IpAddress = info.IpAddress;
         IpV6Address = info.IpV6Address;
         IpV6LinkLocalAddress = info.IpV6LinkLocalAddress;
         SubnetMask = info.SubnetMask;
         OtherIpAddresses = info.OtherIPAddresses;
         Gateways = info.Gateways;
         DhcpServers = info.DhcpServers;
         DnsServers = info.DnsServers;
         UsesWins = info.UsesWINS;
         // The WINS server fields are copied only when the adapter uses WINS; otherwise they keep
         // their empty-string defaults.
         if (info.UsesWINS)
         {
            PrimaryWinsServer = info.PrimaryWINSServer;
            SecondaryWinsServer = info.SecondaryWINSServer;
         }
         LeaseObtained = info.LeaseObtained;
         LeaseExpires = info.LeaseExpires;
         ZoneId = info.ZoneId;
         DadState = info.DadState;
         IpV6DadState = info.IpV6DadState;
         OtherDadStates = info.OtherDadStates;
      }
      public string GetAdapterType()
      {
         return AdapterType;
      }

      public string GetAdapterName()
      {
         return AdapterName;
      }

      public string GetDescription()
      {
         return Description;
      }

      public string GetPhysicalAddress()
      {
         return PhysicalAddress;
      }

      public int GetIndex()
      {
         return Index;
      }

      public bool IsDhcpEnabled()
      {
         return DhcpEnabled;
      }

      public string GetDhcpServers()
      {
         return DhcpServers;
      }

      public string GetIpAddress()
      {
         return IpAddress;
      }

      public string GetSubnetMask()
      {
         return SubnetMask;
      }

      public string GetOtherIpAddresses()
      {
         return OtherIpAddresses;
      }

      public string GetGateways()
      {
         return Gateways;
      }

      public string GetDnsServers()
      {
         return DnsServers;
      }

      public bool GetUsesWins()
      {
         return UsesWins;
      }

      public string GetPrimaryWinsServer()
      {
         return PrimaryWinsServer;
      }

      public string GetSecondaryWinsServer()
      {
         return SecondaryWinsServer;
      }

      public string GetLeaseObtained()
      {
         return LeaseObtained;
      }

      public string GetLeaseExpires()
      {
         return LeaseExpires;
      }

      public int GetZoneId()
      {
         return ZoneId;
      }

      public string GetDadState()
      {
         return DadState;
      }

      public string GetIpV6DadState()
      {
         return IpV6DadState;
      }

      public string GetOtherDadStates()
      {
         return OtherDadStates;
      }

      public string GetOperStatus()
      {
         return OperStatus;
      }

      /// <summary>
      /// Acts on the adapter through its stored name. The fields of this record are not refreshed
      /// afterward.
      /// </summary>
      public void RenewLease()
      {
         NetworkNative.RenewDhcpLease(AdapterName, true);
      }

      public void ReleaseLease()
      {
         NetworkNative.RenewDhcpLease(AdapterName, false);
      }
   }
}
