using System.Runtime.InteropServices;
using System;
using System.ComponentModel;
using nsoftware.Sys.Internal.Public;
namespace NativeWinApi {
/// <summary>
/// Sequential layout with an explicit Size of 512 pads the native image to 512 bytes whatever the
/// fields add up to, so adding fields must stay within that size or the declared size has to grow
/// with them.
/// </summary>
[StructLayout(LayoutKind.Sequential, Size = 512)]
internal struct WideStringBuffer
{
  public unsafe char* Title;
  public unsafe char* ClassName;
  public uint X;
  public uint Y;
  public uint Width;
  public unsafe void* Parent;
  public uint Style;
}

internal struct ConnectionStrings
{
  public unsafe char* Name;
  public int NameLength;
  public unsafe char* AlgId;
  public int AlgIdLength;
  public unsafe char* Value;
  public int ValueLength;
  public int Flags;
}

internal struct SizePair
{
  internal int Width;
  internal int Height;
}

internal struct AdapterDescriptor
{
  [MarshalAs(UnmanagedType.LPWStr)]
  public string FriendlyName;
  [MarshalAs(UnmanagedType.LPWStr)]
  public string Description;
  /// <summary>
  /// Marshaled strings are read from native wide-string pointers; a null pointer in the native
  /// struct becomes a null string here.
  /// </summary>
  public uint Index;
  public Guid Id;
  [MarshalAs(UnmanagedType.LPWStr)]
  public string Manufacturer;
  [MarshalAs(UnmanagedType.LPWStr)]
  public string Version;
  public uint Mode;
  [MarshalAs(UnmanagedType.LPWStr)]
  public string Path;
  [MarshalAs(UnmanagedType.LPWStr)]
  public string Caption;
}

internal struct EncodedBlobInfo
{
  public int Version;
  public unsafe sbyte* Data;
  public unsafe char* Text;
  public int Offset;
  public int Length;
  public CRYPT_BLOB Blob;
}

internal struct AdapterAddressRow
{
  internal int Index;
  internal int Flags;
  internal nint Handle;
  internal CRYPT_ALGORITHM_IDENTIFIER Algorithm;
  internal unsafe void* Parameters;
  internal int Size;
  internal int Status;
}

internal struct ReservedHandle
{
  public nint Handle;
}

internal struct HandlePair
{
  public nint Start;
  public nint End;
}

internal struct SizedHandleBlock
{
  public uint Flags;
  public nint Handle;
}

internal struct HandleHolder
{
  public nint Pointer;
}

internal struct CertChainElement
{
  public int Index;
  public unsafe CERT_CONTEXT* CertContext;
  public CERT_TRUST_STATUS TrustStatus;
  public nint Reserved;
  public unsafe StringArray* FirstChild;
  public unsafe StringArray* NextSibling;
  public unsafe char* ErrorText;
}

internal struct AttributeEntry
{
  /// <summary>
  /// Count gives the number of values in Info.
  /// </summary>
  public uint Count;
  public StringArray Info;
}

internal struct ContextInfo
{
  public int Left;
  public int Right;
  public unsafe void* Data;
}

internal struct TrustChainInfo
{
  public int Length;
  public CERT_TRUST_STATUS TrustStatus;
  public int ElementCount;
  /// <summary>
  /// Elements points to ElementCount entries, one per chain.
  /// </summary>
  public unsafe CertChainContext** Elements;
}

[EditorBrowsable(EditorBrowsableState.Never)]
internal enum InterfaceTypes
{
  /// <summary>
  /// Values are fixed interface type numbers, not a dense range; unknown types reported by the
  /// system can fall outside this list.
  /// </summary>
  MIB_IF_TYPE_OTHER = 1,
  MIB_IF_TYPE_ETHERNET = 6,
  MIB_IF_TYPE_TOKENRING = 9,
  MIB_IF_TYPE_FDDI = 15,
  MIB_IF_TYPE_PPP = 23,
  MIB_IF_TYPE_LOOPBACK = 24,
  MIB_IF_TYPE_SLIP = 28,
}

internal struct CertChainContext
{
  public int Count;
  public CERT_TRUST_STATUS ChainStatus;
  public int Flags;
  /// <summary>
  /// Elements points to Count element pointers, ordered along the chain.
  /// </summary>
  public unsafe CertChainElement** Elements;
  public unsafe void* Context;
}

[EditorBrowsable(EditorBrowsableState.Never)]
internal enum TunnelType
{
  TUNNEL_TYPE_NONE = 0,
  TUNNEL_TYPE_OTHER = 1,
  TUNNEL_TYPE_DIRECT = 2,
  /// <summary>
  /// Values match the native tunnel type numbers and are not contiguous.
  /// </summary>
  TUNNEL_TYPE_6TO4 = 11,
  TUNNEL_TYPE_ISATAP = 13,
  TUNNEL_TYPE_TEREDO = 14,
}

internal struct AddressRecord
{
  public int Type;
  public uint Lifetime;
  public uint Preferred;
  public unsafe char* Prefix;
}

[EditorBrowsable(EditorBrowsableState.Never)]
internal enum PrefixOrigin
{
  IpPrefixOriginOther = 0,
  IpPrefixOriginManual = 1,
  IpPrefixOriginWellKnown = 2,
  IpPrefixOriginDhcp = 3,
  IpPrefixOriginRouterAdvertisement = 4,
  /// <summary>
  /// Unchanged is 16, not the next number after 4, so code must not treat these values as a dense
  /// range.
  /// </summary>
  IpPrefixOriginUnchanged = 16,
}

[EditorBrowsable(EditorBrowsableState.Never)]
internal enum DuplicateAddressState
{
  /// <summary>
  /// Ordered from invalid to preferred; only Preferred marks an address that is fully usable.
  /// </summary>
  IpDadStateInvalid = 0,
  IpDadStateTentative = 1,
  IpDadStateDuplicate = 2,
  IpDadStateDeprecated = 3,
  IpDadStatePreferred = 4,
}

internal struct ByteBufferInfo
{
  internal unsafe byte* Data;
  internal int Length;
  internal unsafe CRYPT_BLOB* Blobs;
}

[EditorBrowsable(EditorBrowsableState.Never)]
internal enum SuffixOrigin
{
  IpSuffixOriginOther = 0,
  IpSuffixOriginManual = 1,
  IpSuffixOriginWellKnown = 2,
  IpSuffixOriginDhcp = 3,
  IpSuffixOriginLinkLayerAddress = 4,
  IpSuffixOriginRandom = 5,
  IpSuffixOriginUnchanged = 16,
}

/// <summary>
/// Count gives how many entries Values points to; an empty array has Count 0.
/// </summary>
internal struct StringArray
{
  public uint Count;
  public unsafe sbyte** Values;
}

internal struct CertStoreInfo
{
  public uint Flags;
  public uint Count;
  /// <summary>
  /// Certificates points to Count certificate context pointers.
  /// </summary>
  public unsafe CERT_CONTEXT** Certificates;
  public unsafe void* Store;
  public uint Size;
  public unsafe void** Objects;
  public uint Capacity;
  public unsafe uint* Indexes;
  public int Mode;
  public int Status;
  public int Options;
  public uint Reserved1;
  public uint Reserved2;
  public uint Timeout;
}

internal struct CertStoreDetails
{
  public uint Flags;
  public uint Count;
  public uint Capacity;
  public unsafe CERT_CONTEXT** Certificates;
  public unsafe void* Store;
  public uint Size;
  public unsafe void** Objects;
  public uint Mode;
  public uint Status;
  public uint Options;
  public unsafe OpaqueDetailsBlock* Details;
}

[EditorBrowsable(EditorBrowsableState.Never)]
internal enum Win32ErrorCodes
{
  ERROR_SUCCESS = 0,
  ERROR_NOT_ENOUGH_MEMORY = 8,
  ERROR_GEN_FAILURE = 31,
  /// <summary>
  /// ERROR_BUFFER_OVERFLOW and ERROR_INSUFFICIENT_BUFFER both mean the caller should retry with a
  /// larger buffer, using the size the call reported back.
  /// </summary>
  ERROR_BUFFER_OVERFLOW = 111,
  ERROR_INSUFFICIENT_BUFFER = 122,
  ERROR_MOD_NOT_FOUND = 126,
}
}
namespace nsoftware.Sys.Internal.Public {
  [StructLayout(LayoutKind.Sequential)]
  [EditorBrowsable(EditorBrowsableState.Never)]
  public struct BCryptBuffer {
    /// <summary>
    /// cbBuffer is the byte length of the memory at pvBuffer and must not exceed it.
    /// </summary>
    public uint cbBuffer;
    public uint BufferType;
    public nint pvBuffer;
  }

  [StructLayout(LayoutKind.Sequential)]
  [EditorBrowsable(EditorBrowsableState.Never)]
  public struct BLOBHEADER {
    /// <summary>
    /// Header bytes that come before the key data in a key blob; the short reserved field keeps
    /// aiKeyAlg at a 4-byte offset.
    /// </summary>
    internal byte bType;

    internal byte bVersion;

    internal short reserved;

    internal int aiKeyAlg;
  }

  [StructLayout(LayoutKind.Sequential)]
  [EditorBrowsable(EditorBrowsableState.Never)]
  public struct CERT_CHAIN_POLICY_STATUS {
    /// <summary>
    /// cbSize must be set to the marshaled size of this struct before the call, since native code
    /// reads it to decide which fields it may fill.
    /// </summary>
    public int cbSize;
    public uint dwError;
    public uint lChainIndex;
    public uint lElementIndex;
    public unsafe void* pvExtraPolicyStatus;
  }

  [StructLayout(LayoutKind.Sequential)]
  public struct CERT_CONTEXT {
    public int dwCertEncodingType;

    public unsafe byte* pbCertEncoded;

    public uint cbCertEncoded;

    public unsafe CERT_INFO* pCertInfo;

    public unsafe void* hCertStore;
  }

  [StructLayout(LayoutKind.Sequential)]
  [EditorBrowsable(EditorBrowsableState.Never)]
  public struct CERT_EXTENSION {
    public unsafe byte* pszObjId;
    /// <summary>
    /// A C# bool marshals as a 4-byte value here, which matches the native BOOL field width;
    /// changing the type to byte would shift every field after it.
    /// </summary>
    public bool fCritical;
    public CRYPT_BLOB Value;
  }

  [StructLayout(LayoutKind.Sequential)]
  [EditorBrowsable(EditorBrowsableState.Never)]
  public struct CERT_INFO {
    public uint dwVersion;
    public CRYPT_BLOB SerialNumber;
    public CRYPT_ALGORITHM_IDENTIFIER SignatureAlgorithm;
    public CRYPT_BLOB Issuer;
    public MYFILETIME NotBefore;
    public MYFILETIME NotAfter;
    public CRYPT_BLOB Subject;
    public CERT_PUBLIC_KEY_INFO SubjectPublicKeyInfo;
    public CRYPT_BIT_BLOB IssuerUniqueId;
    public CRYPT_BIT_BLOB SubjectUniqueId;
    public uint cExtension;
    public unsafe CERT_EXTENSION* rgExtension;
  }

  [StructLayout(LayoutKind.Sequential)]
  [EditorBrowsable(EditorBrowsableState.Never)]
  public struct CERT_PUBLIC_KEY_INFO {
    public CRYPT_ALGORITHM_IDENTIFIER Algorithm;
    public CRYPT_BIT_BLOB PublicKey;
  }

  [StructLayout(LayoutKind.Sequential)]
  [EditorBrowsable(EditorBrowsableState.Never)]
  public struct CERT_REQUEST_INFO {
    public int dwVersion;
    public CRYPT_BLOB Subject;
    public CERT_PUBLIC_KEY_INFO SubjectPublicKeyInfo;
    public int cAttribute;
    public unsafe void* rgAttribute;
  }

  [StructLayout(LayoutKind.Sequential)]
  public struct CERT_TRUST_STATUS {
    public int dwErrorStatus;

    public int dwInfoStatus;
  }

  [StructLayout(LayoutKind.Sequential)]
  [EditorBrowsable(EditorBrowsableState.Never)]
  public struct CRYPT_ALGORITHM_IDENTIFIER {
    public unsafe byte* pszObjId;
    public CRYPT_BLOB Parameters;
  }

  [StructLayout(LayoutKind.Sequential)]
  [EditorBrowsable(EditorBrowsableState.Never)]
  public struct CRYPT_BIT_BLOB {
    /// <summary>
    /// cbData counts whole bytes and cUnusedBits counts the unused low bits of the last byte, so a
    /// 1023-bit key is 128 bytes with 1 unused bit.
    /// </summary>
    public int cbData;
    public unsafe byte* pbData;
    public int cUnusedBits;
  }

  [StructLayout(LayoutKind.Sequential)]
  [EditorBrowsable(EditorBrowsableState.Never)]
  public struct CRYPT_BLOB {
    public int cbData;
    /// <summary>
    /// The length and the data pointer are separate, so cbData must always describe the memory
    /// pbData points to; a zero length with a zero pointer stands for an empty blob.
    /// </summary>
    public nint pbData;
  }

  [StructLayout(LayoutKind.Sequential)]
  public struct CRYPT_SIGN_MESSAGE_PARA {
    /// <summary>
    /// cbSize must hold the marshaled size of this struct; native code checks it before reading the
    /// rest.
    /// </summary>
    public int cbSize;
    public int dwMsgEncodingType;
    public unsafe CERT_CONTEXT* pSigningCert;
    public CRYPT_ALGORITHM_IDENTIFIER HashAlgorithm;
    public unsafe void* pvHashAuxInfo;
    public int cMsgCert;
    public unsafe CERT_CONTEXT** rgpMsgCert;
    public int cMsgCrl;
    public unsafe void** rgpMsgCrl;
    public int cAuthAttr;
    public unsafe void* rgAuthAttr;
    public int cUnauthAttr;
    public unsafe void* rgUnauthAttr;
    public int dwFlags;
    public int dwInnerContentType;
  }

  [StructLayout(LayoutKind.Sequential)]
  public struct CRYPT_VERIFY_MESSAGE_PARA {
    /// <summary>
    /// cbSize must hold the marshaled size of this struct before the call.
    /// </summary>
    public int cbSize;
    public int dwMsgAndCertEncodingType;
    public nint hCryptProv;
    /// <summary>
    /// The delegate is marshaled as a native function pointer; the delegate instance must stay
    /// referenced for as long as native code may call it, or the collector can reclaim it and the
    /// callback will fault.
    /// </summary>
    public SystemCrypto.CryptGetSignerCertificateCallbackDelegate pfnGetSignerCertificate;
    public nint pvGetArg;
  }

  [EditorBrowsable(EditorBrowsableState.Never)]
  internal enum EncryptionTypes {
    /// <summary>
    /// Encryption is disabled.
    /// </summary>
    ET_None = 0,
    /// <summary>
    /// Encryption is required.
    /// </summary>
    ET_Require = 1,
    /// <summary>
    /// Value 2 sits between Require and Optional, so the numbers do not rank strictness.
    /// </summary>
    ET_RequireMax = 2,
    /// <summary>
    /// Encryption is optional.
    /// </summary>
    ET_Optional = 3,
  }

  [EditorBrowsable(EditorBrowsableState.Never)]
  public enum EntryFramingProtocols {
    /// <summary>
    /// Bit flags; values are powers of two so they can be combined.
    /// </summary>
    RASFP_Ppp = 1,
    RASFP_Slip = 2,
    RASFP_Ras = 4,
  }

  /// <summary>
  /// Used with RasSetEntryProperties and RasSetSubEntryProperties, specifies one or more of several items to set.  Corresponds to the RASENTRY dwOptions member.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public enum EntryOptions {
    /// <summary>
    /// Each option is one bit; combine with bitwise OR and test with bitwise AND.
    /// </summary>
    RASEO_UseCountryAndAreaCodes = 1,
    RASEO_SpecificIpAddr = 2,
    RASEO_SpecificNameServers = 4,
    RASEO_IpHeaderCompression = 8,
    RASEO_RemoteDefaultGateway = 16,
    RASEO_DisableLcpExtensions = 32,
    RASEO_TerminalBeforeDial = 64,
    RASEO_TerminalAfterDial = 128,
    RASEO_ModemLights = 256,
    RASEO_SwCompression = 512,
    RASEO_RequireEncryptedPw = 1024,
    RASEO_RequireMsEncryptedPw = 2048,
    RASEO_RequireDataEncryption = 4096,
    RASEO_NetworkLogon = 8192,
    RASEO_UseLogonCredentials = 16384,
    RASEO_PromoteAlternates = 32768,
    RASEO_SecureLocalFiles = 65536,
  }

  /// <summary>
  /// Used with RasSetEntryProperties and RasSetSubEntryProperties, specifies one or more of several items to set. Corresponds to the RASENTRY dwfNetProtocols member.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public enum EntryProtocols {
    /// <summary>
    /// Bit flags that may be combined; 4 | 1 selects IP and NetBEUI together.
    /// </summary>
    RASNP_NetBEUI = 1,
    RASNP_Ipx = 2,
    RASNP_Ip = 4,
  }

  /// <summary>
  /// Used with RasSetEntryProperties and RasSetSubEntryProperties, specifies one or more of several items to set. Corresponds to the RASENTRY dwType member.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  internal enum EntryTypes {
    RASET_Phone = 1,
    RASET_Vpn = 2,
    RASET_Direct = 3,
    RASET_Internet = 4,
  }

  /// <summary>
  /// Structure corresponding to GUID, represents a unique identifier (alphanumeric string used to uniquely identify a given instance).
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  internal struct GUID {
    /// <summary>
    /// First 8 hexadecimal digits of identifier.
    /// </summary>
    public int Data1;
    /// <summary>
    /// Second group of 4 hexadecimal digits of identifier.
    /// </summary>
    public short Data2;
    /// <summary>
    /// Third group of 4 hexadecimal digits of identifier.
    /// </summary>
    public short Data3;
    /// <summary>
    /// Remaining 16 hexadecimal digits of identifier.
    /// </summary>
    public GUIDData Data8;
  }

  [EditorBrowsable(EditorBrowsableState.Never)]
  internal struct LUID {
    /// <summary>
    /// Low and high halves of a 64-bit locally unique identifier; the fields are private, so the
    /// value is only written by native code and compared or passed back as a whole.
    /// </summary>
    private int LowPart;

    private int HighPart;
  }

  [StructLayout(LayoutKind.Sequential)]
  [EditorBrowsable(EditorBrowsableState.Never)]
  public struct MYFILETIME {
    /// <summary>
    /// Two 32-bit halves of one 64-bit count of 100-nanosecond intervals; combine as
    /// ((ulong)dwHighDateTime &lt;&lt; 32) | dwLowDateTime, so high 1 and low 0 give 4294967296
    /// intervals, about 429.5 seconds.
    /// </summary>
    public uint dwLowDateTime;
    public uint dwHighDateTime;
  }

  [StructLayout(LayoutKind.Sequential)]
  [EditorBrowsable(EditorBrowsableState.Never)]
  public struct MY_RASDIALDLG {
    /// <summary>
    /// dwSize must be set to the marshaled size of this struct before it is passed to native code.
    /// </summary>
    public int dwSize;
    /// <summary>
    /// The owner window handle is held in a 32-bit int, so on a 64-bit process only the low half of
    /// a handle fits here.
    /// </summary>
    public int hwndOwnder;
    public int dwFlags;
    public int xDlg;
    public int yDlg;
    public int dwSubEntry;
    public int dwError;
    public nint reserved1;
    public nint reserved2;
  }

  [StructLayout(LayoutKind.Sequential)]
  [EditorBrowsable(EditorBrowsableState.Never)]
  public struct NCRYPT_PROTECT_STREAM_INFO {
    /// <summary>
    /// Marshaled as a native function pointer, so the delegate assigned here must be kept alive by
    /// the caller until the protect or unprotect stream is finished.
    /// </summary>
    public WinSSL.PFNCryptStreamOutputCallbackDelegate pfnStreamOutput;

    public nint pvCallbackCtxt;
  }

  [StructLayout(LayoutKind.Sequential)]
  [EditorBrowsable(EditorBrowsableState.Never)]
  public struct NCryptBufferDesc {
    /// <summary>
    /// cBuffers gives how many BCryptBuffer entries pBuffers points to; zero is valid and then
    /// pBuffers is not read.
    /// </summary>
    public uint ulVersion;

    public uint cBuffers;

    /// <summary>
    /// Pointer to the list of zero or more NCryptBuffer structures.
    /// </summary>
    public unsafe BCryptBuffer* pBuffers;
  }

  [StructLayout(LayoutKind.Sequential)]
  [EditorBrowsable(EditorBrowsableState.Never)]
  public struct NCryptKeyName {
    /// <summary>
    /// Pointer to a Unicode, null-terminated string containing the stored key name.
    /// </summary>
    [MarshalAs(UnmanagedType.LPWStr)]
    public string pszName;
    /// <summary>
    /// Pointer to a Unicode, null-terminated string containing the cryptographic algorithm name.
    /// </summary>
    [MarshalAs(UnmanagedType.LPWStr)]
    public string pszAlgid;
    /// <summary>
    /// Legacy key specification associated with the key.
    /// </summary>
    public uint dwLegacyKeySpec;
    /// <summary>
    /// A set of bit flags.
    /// <para>If this member contains the NCRYPT_MACHINE_KEY_FLAG flag, the key is stored as a machine key. Otherwise, it is stored as a user key.</para>
    /// <para>This member might also contain a zero or more of the following values:</para>
    /// | **Value** | **Meaning** |
    /// | --- | --- |
    /// | NCRYPT_MACHINE_KEY_FLAG  <br> 0x00000020 | Indicates the key is stored as a machine key. If this flag is not present, the key is stored as a user key. |
    /// | NCRYPT_SILENT_FLAG  <br> 0x00000040 | Indicates that the CSPs do not display any user interface while the application performs the requested operation. If this flag is set and the calling application needs to display the user interface, the operation fails. Also, if this flag is set, and the application uses symmetric keys in smart card, then set this flag. |
    /// </summary>
    public uint dwFlags;
  }

  [EditorBrowsable(EditorBrowsableState.Never)]
  public enum NodeTypes {
    /// <summary>
    /// A broadcast node (b-node) uses broadcast NetBIOS name queries for name registration and resolution.
    /// </summary>
    BROADCAST_NODETYPE = 1,
    /// <summary>
    /// A peer-to-peer node (p-node) uses NetBIOS name server (NBNS) queries for name registration and resolution.
    /// </summary>
    PEER_TO_PEER_NODETYPE = 2,
    /// <summary>
    /// A mixed node (m-node) uses broadcast NetBIOS name queries, and then, if not successful, NBNS queries for name registration and resolution.
    /// </summary>
    MIXED_NODETYPE = 4,
    /// <summary>
    /// A hybrid node (h-node) uses an NBNS query, and then, if not successful, a broadcast NetBIOS name query for name registration and resolution.
    /// </summary>
    HYBRID_NODETYPE = 8,
  }

  [EditorBrowsable(EditorBrowsableState.Never)]
  public enum RASCREDMASK {
    /// <summary>
    /// Bit mask stating which credential fields are valid; 1 | 2 marks user name and password only.
    /// </summary>
    RASCM_UserName = 1,
    RASCM_Password = 2,
    RASCM_Domain = 4,
  }

  [StructLayout(LayoutKind.Sequential)]
  [EditorBrowsable(EditorBrowsableState.Never)]
  internal struct RASIPADDR {
    public byte FirstOctet;
    public byte SecondOctet;
    public byte ThirdOctet;
    public byte FourthOctet;
  }

  /// <summary>
  /// Used with RasConnectionNotification, specifies notification events for which to be signaled.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  internal enum RASNOTIFICATION {
    RASCN_Connection = 1,
    RASCN_Disconnection = 2,
    RASCN_BandwidthAdded = 4,
    RASCN_BandwidthRemoved = 8,
    /// <summary>
    /// RASCN_All is 15, the OR of the four single-event bits 1, 2, 4 and 8.
    /// </summary>
    RASCN_All = 15,
  }

  [EditorBrowsable(EditorBrowsableState.Never)]
  public enum RDEOptions {
    /// <summary>
    /// Bit flags that combine with bitwise OR; the Ignore and Set pairs work together, where the
    /// Set bit only counts when the matching Ignore bit is clear.
    /// </summary>
    RDEOPT_UsePrefixSuffix = 1,
    RDEOPT_PausedStates = 2,
    RDEOPT_IgnoreModemSpeaker = 4,
    RDEOPT_SetModemSpeaker = 8,
    RDEOPT_IgnoreSoftwareCompression = 16,
    RDEOPT_SetSoftwareCompression = 32,
    RDEOPT_DisableConnectedUI = 64,
    RDEOPT_DisableReconnectUI = 128,
    RDEOPT_DisableReconnect = 256,
    RDEOPT_NoUser = 512,
    RDEOPT_PauseOnScript = 1024,
    RDEOPT_Router = 2048,
    RDEOPT_CustomDial = 4096,
    RDEOPT_UseCustomScripting = 8192,
  }

  [StructLayout(LayoutKind.Sequential)]
  [EditorBrowsable(EditorBrowsableState.Never)]
  public struct RSAPUBKEY {
    /// <summary>
    /// magic identifies the key blob kind, bitlen gives the modulus size in bits, and pubexp holds
    /// the public exponent; a 2048-bit key has bitlen 2048 and a modulus of 256 bytes.
    /// </summary>
    public int magic;
    public int bitlen;
    public int pubexp;
  }

  /// <summary>
  /// Callback for RasDial.
  /// </summary>
  /// <param name="unMsg">Status message describing the completed operation. This can be one of the following system-defined constants.  WM_RASDIALEVENT Indicates the completion of the RasDial function. The task is related to a connection that is a part of a multiple-link connection. This message might be sent multiple times during the connection task. The rasconnstate parameter contains the current state of the connection being dialed.  WM_RASDIALEVENT + 1 Indicates the completion of the RasDial function. The task is related to a link in a multiple-link connection. This message is sent repeatedly until the final status of the connection task is reported to the window identified by hwnd. The rasconnstate parameter contains the current state of the connection being dialed.  WM_RASDIALEVENT + 2 Indicates the start of a subentry connection attempt. This message is sent repeatedly when an application makes multiple calls to RasDial and indicates the start of dialing for each subentry. The rasconnstate parameter contains the current state of the connection being dialed.</param>
  /// <param name="rasconnstate">State of the RAS connection. This parameter can be one of the following  predefined constants. The comment following each constant indicates the action taken when a message with this state is received.  RASCS_OpenPort Starts dialing. RASCS_PortOpened Notifies that the port was opened successfully. RASCS_ConnectDevice Notifies that the connection is in progress. RASCS_DeviceConnected Notifies that the device is connected. RASCS_AllDevicesConnected Notifies that all devices in the connection are connected. RASCS_Authenticate Notifies that a new device is being authenticated. RASCS_AuthNotify Notifies that the authentication status has changed. RASCS_AuthAck Notifies that the authentication response has been acknowledged. RASCS_ReAuthenticate Notifies that reauthentication is in progress. RASCS_Authenticated Notifies that the user has been authenticated successfully. RASCS_PrepareForCallback Notifies that the remote access server is calling back. RASCS_WaitForModemReset Notifies that the server is preparing for a modem reset. RASCS_WaitForCallback Notifies that the server is waiting for the modem to reset. RASCS_Projected Notifies that a projection is being made. RASCS_Disconnected Notifies that the line was hung up. This is the final result.</param>
  /// <param name="dwError">Error value for the operation.</param>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public delegate void RasDialFunc(int unMsg, int rasconnstate, int dwError);

}
