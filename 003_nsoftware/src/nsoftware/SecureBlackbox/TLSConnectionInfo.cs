/*
 * Exposes the negotiated parameters of one TLS connection through the public TLSConnectionInfo
 * wrapper, which forwards each property to a ConnectionInfoCore and rethrows library errors as
 * SecureBlackboxException. ConnectionInfoCore holds a snapshot of the connection. Load fills it
 * from a TElSSLConnectionInfo, the setters and properties change it, and CopyFrom duplicates it
 * for cloning. Algorithm enums and a version code are turned into display names each time they are
 * read. The sent and received byte totals can be pulled live from attached handler delegates;
 * otherwise the stored numbers are returned.
 */
using System;
using Core;
using System.ComponentModel;

namespace nsoftware.SecureBlackbox {
	public class TLSConnectionInfo : System.ICloneable, System.IDisposable, IDesignerProperties {
		/// <summary>
		/// Dispose sets this to null, and the members dereference it without a check, so the
		/// wrapper must not be used after Dispose.
		/// </summary>
		private ConnectionInfoCore obj;

		/// <summary>
		/// The new core starts with the defaults from Initialize.
		/// </summary>
		public TLSConnectionInfo() {
			obj = new ConnectionInfoCore();
		}
		
		/// <summary>
		/// Wraps an existing core without copying it, so changes are seen through both references,
		/// and Dispose on this wrapper disposes the shared core.
		/// </summary>
		internal TLSConnectionInfo(ConnectionInfoCore obj) {
			this.obj = obj;
		}

		internal ConnectionInfoCore Unwrap() {
			return obj;
		}

		/// <summary>
		/// Each getter here forwards to the core and rewraps only SecureBlackboxErrorBase; any
		/// other exception passes through unchanged.
		/// </summary>
		[DefaultValue(false)]
		public bool AEADCipher {
			get {
				try {
					return this.obj.GetAEADCipher();
				}
				catch (SecureBlackboxErrorBase ex) {
					throw new SecureBlackboxException((SecureBlackboxErrorBase) ex);
				}
			}
		}
		
		[DefaultValue(0)]
		public int ChainValidationDetails {
			get {
				try {
					return this.obj.GetChainValidationDetails();
				}
				catch (SecureBlackboxErrorBase ex) {
					throw new SecureBlackboxException((SecureBlackboxErrorBase) ex);
				}
			}
		}
		
		/// <summary>
		/// The stored int is cast without a range check, so a value with no named member comes back
		/// as an unnamed ChainValidities value.
		/// </summary>
		[DefaultValue(ChainValidities.cvtValid)]
		public ChainValidities ChainValidationResult {
			get {
				try {
					return (ChainValidities) this.obj.GetChainValidationResult();
				}
				catch (SecureBlackboxErrorBase ex) {
					throw new SecureBlackboxException((SecureBlackboxErrorBase) ex);
				}
			}
		}
		
		[DefaultValue("")]
		public string Ciphersuite {
			get {
				try {
					return this.obj.GetCiphersuite();
				}
				catch (SecureBlackboxErrorBase ex) {
					throw new SecureBlackboxException((SecureBlackboxErrorBase) ex);
				}
			}
		}
		
		[DefaultValue(false)]
		public bool ClientAuthenticated {
			get {
				try {
					return this.obj.GetClientAuthenticated();
				}
				catch (SecureBlackboxErrorBase ex) {
					throw new SecureBlackboxException((SecureBlackboxErrorBase) ex);
				}
			}
		}
		
		[DefaultValue(false)]
		public bool ClientAuthRequested {
			get {
				try {
					return this.obj.GetClientAuthRequested();
				}
				catch (SecureBlackboxErrorBase ex) {
					throw new SecureBlackboxException((SecureBlackboxErrorBase) ex);
				}
			}
		}
		
		[DefaultValue(false)]
		public bool ConnectionEstablished {
			get {
				try {
					return this.obj.GetConnectionEstablished();
				}
				catch (SecureBlackboxErrorBase ex) {
					throw new SecureBlackboxException((SecureBlackboxErrorBase) ex);
				}
			}
		}
		
		/// <summary>
		/// Returns the core's own array rather than a copy, so writing into it changes the stored
		/// connection id.
		/// </summary>
		public byte[] ConnectionID {
			get {
				try {
					return this.obj.GetConnectionId();
				}
				catch (SecureBlackboxErrorBase ex) {
					throw new SecureBlackboxException((SecureBlackboxErrorBase) ex);
				}
			}
		}
		
		[DefaultValue("")]
		public string DigestAlgorithm {
			get {
				try {
					return this.obj.GetDigestAlgorithmName();
				}
				catch (SecureBlackboxErrorBase ex) {
					throw new SecureBlackboxException((SecureBlackboxErrorBase) ex);
				}
			}
		}
		
		[DefaultValue("")]
		public string EncryptionAlgorithm {
			get {
				try {
					return this.obj.GetEncryptionAlgorithmName();
				}
				catch (SecureBlackboxErrorBase ex) {
					throw new SecureBlackboxException((SecureBlackboxErrorBase) ex);
				}
			}
		}
		
		[DefaultValue(false)]
		public bool Exportable {
			get {
				try {
					return this.obj.GetExportable();
				}
				catch (SecureBlackboxErrorBase ex) {
					throw new SecureBlackboxException((SecureBlackboxErrorBase) ex);
				}
			}
		}
		
		[DefaultValue(-1)]
		public long ID {
			get {
				try {
					return this.obj.GetId();
				}
				catch (SecureBlackboxErrorBase ex) {
					throw new SecureBlackboxException((SecureBlackboxErrorBase) ex);
				}
			}
		}
		
		[DefaultValue("")]
		public string KeyExchangeAlgorithm {
			get {
				try {
					return this.obj.GetKeyExchangeAlgorithmName();
				}
				catch (SecureBlackboxErrorBase ex) {
					throw new SecureBlackboxException((SecureBlackboxErrorBase) ex);
				}
			}
		}
		
		[DefaultValue(0)]
		public int KeyExchangeKeyBits {
			get {
				try {
					return this.obj.GetKeyExchangeKeyBits();
				}
				catch (SecureBlackboxErrorBase ex) {
					throw new SecureBlackboxException((SecureBlackboxErrorBase) ex);
				}
			}
		}

		[DefaultValue("")]
		public string NamedECCurve {
			get {
				try {
					return this.obj.GetNamedECCurve();
				}
				catch (SecureBlackboxErrorBase ex) {
					throw new SecureBlackboxException((SecureBlackboxErrorBase) ex);
				}
			}
		}
		
		[DefaultValue(false)]
		public bool PFSCipher {
			get {
				try {
					return this.obj.GetPFSCipher();
				}
				catch (SecureBlackboxErrorBase ex) {
					throw new SecureBlackboxException((SecureBlackboxErrorBase) ex);
				}
			}
		}
		
		/// <summary>
		/// The only property with a setter; it writes straight through to the core.
		/// </summary>
		[DefaultValue("")]
		public string PreSharedIdentity {
			get {
				try {
					return this.obj.GetPreSharedIdentity();
				}
				catch (SecureBlackboxErrorBase ex) {
					throw new SecureBlackboxException((SecureBlackboxErrorBase) ex);
				}
			}
			set {
				try {
					this.obj.SetPreSharedIdentity(value);
				}
				catch (SecureBlackboxErrorBase ex) {
					throw new SecureBlackboxException((SecureBlackboxErrorBase) ex);
				}
			}
		}
		
		[DefaultValue("")]
		public string PreSharedIdentityHint {
			get {
				try {
					return this.obj.GetPreSharedIdentityHint();
				}
				catch (SecureBlackboxErrorBase ex) {
					throw new SecureBlackboxException((SecureBlackboxErrorBase) ex);
				}
			}
		}
		
		[DefaultValue(0)]
		public int PublicKeyBits {
			get {
				try {
					return this.obj.GetPublicKeyBits();
				}
				catch (SecureBlackboxErrorBase ex) {
					throw new SecureBlackboxException((SecureBlackboxErrorBase) ex);
				}
			}
		}
		
		[DefaultValue("")]
		public string RemoteAddress {
			get {
				try {
					return this.obj.GetRemoteAddress();
				}
				catch (SecureBlackboxErrorBase ex) {
					throw new SecureBlackboxException((SecureBlackboxErrorBase) ex);
				}
			}
		}
		
		[DefaultValue(0)]
		public int RemotePort {
			get {
				try {
					return this.obj.GetRemotePort();
				}
				catch (SecureBlackboxErrorBase ex) {
					throw new SecureBlackboxException((SecureBlackboxErrorBase) ex);
				}
			}
		}
		
		[DefaultValue(false)]
		public bool ResumedSession {
			get {
				try {
					return this.obj.GetResumedSession();
				}
				catch (SecureBlackboxErrorBase ex) {
					throw new SecureBlackboxException((SecureBlackboxErrorBase) ex);
				}
			}
		}
		
		[DefaultValue(false)]
		public bool SecureConnection {
			get {
				try {
					return this.obj.GetSecureConnection();
				}
				catch (SecureBlackboxErrorBase ex) {
					throw new SecureBlackboxException((SecureBlackboxErrorBase) ex);
				}
			}
		}
		
		[DefaultValue(false)]
		public bool ServerAuthenticated {
			get {
				try {
					return this.obj.GetServerAuthenticated();
				}
				catch (SecureBlackboxErrorBase ex) {
					throw new SecureBlackboxException((SecureBlackboxErrorBase) ex);
				}
			}
		}
		
		[DefaultValue("")]
		public string SignatureAlgorithm {
			get {
				try {
					return this.obj.GetSignatureAlgorithmName();
				}
				catch (SecureBlackboxErrorBase ex) {
					throw new SecureBlackboxException((SecureBlackboxErrorBase) ex);
				}
			}
		}
		
		[DefaultValue(0)]
		public int SymmetricBlockSize {
			get {
				try {
					return this.obj.GetSymmetricBlockSize();
				}
				catch (SecureBlackboxErrorBase ex) {
					throw new SecureBlackboxException((SecureBlackboxErrorBase) ex);
				}
			}
		}
		
		[DefaultValue(0)]
		public int SymmetricKeyBits {
			get {
				try {
					return this.obj.GetSymmetricKeyBits();
				}
				catch (SecureBlackboxErrorBase ex) {
					throw new SecureBlackboxException((SecureBlackboxErrorBase) ex);
				}
			}
		}
		
		/// <summary>
		/// The core refreshes this total from its received-bytes handler on every read when one is
		/// attached.
		/// </summary>
		[DefaultValue(0)]
		public long TotalBytesReceived {
			get {
				try {
					return this.obj.GetTotalBytesReceived();
				}
				catch (SecureBlackboxErrorBase ex) {
					throw new SecureBlackboxException((SecureBlackboxErrorBase) ex);
				}
			}
		}
		
		[DefaultValue(0)]
		public long TotalBytesSent {
			get {
				try {
					return this.obj.GetTotalBytesSent();
				}
				catch (SecureBlackboxErrorBase ex) {
					throw new SecureBlackboxException((SecureBlackboxErrorBase) ex);
				}
			}
		}
		
		[DefaultValue("")]
		public string ValidationLog {
			get {
				try {
					return this.obj.GetValidationLog();
				}
				catch (SecureBlackboxErrorBase ex) {
					throw new SecureBlackboxException((SecureBlackboxErrorBase) ex);
				}
			}
		}
		
		/// <summary>
		/// Built from the core's version code; codes it does not recognise read as "TLS 1.2".
		/// </summary>
		[DefaultValue("")]
		public string Version {
			get {
				try {
					return this.obj.GetVersionName();
				}
				catch (SecureBlackboxErrorBase ex) {
					throw new SecureBlackboxException((SecureBlackboxErrorBase) ex);
				}
			}
		}
		
		/// <summary>
		/// A second call finds obj already null and does nothing.
		/// </summary>
		public void Dispose() {
			if (this.obj != null && this.obj is System.IDisposable) {
				((System.IDisposable) (this.obj)).Dispose();
			}
			this.obj = null;
		}
		
		/// <summary>
		/// The clone wraps the core returned by CloneObject, so it does not share this wrapper's
		/// core.
		/// </summary>
		public Object Clone() {
			return new TLSConnectionInfo((ConnectionInfoCore) this.obj.CloneObject());
		}

		/// <summary>
		/// Returns an empty array when the core does not implement IDesignerProperties.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public string[] GetDescriptiveProps() {
			if (this.obj is IDesignerProperties) {
				return ((IDesignerProperties)this.obj).GetDescriptiveProps();
			}
			else {
				return new string[0];
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool GetShouldSerialize() {
			return (this.obj is IDesignerProperties) && ((IDesignerProperties)this.obj).GetShouldSerialize();
		}
	}
}
namespace Core {
	using System;
	using System.Runtime.Remoting;
	
	/// <summary>
	/// Fields and wrapping properties often differ only by a trailing 2, and the suffix sits on the
	/// field for some values (KeyExchangeKeyBits2) and on the property for others (Exportable2).
	/// Check which member is which before assigning.
	/// </summary>
	[ParamInfoAttribute("TLSConnectionInfo", 2352, "")]
	public class ConnectionInfoCore : CloneableItem {
		
		/// <summary>
		/// When non-null, GetTotalBytesSent calls it with this core and stores its result in
		/// TotalBytesSent. SentBytesCounter adds and removes delegates here.
		/// </summary>
		public SenderLengthHandler SentBytesHandler;
		

		public SenderLengthHandler ReceivedBytesHandler;
		

		/// <summary>
		/// Stored as given by Load or SetCiphersuite; Initialize sets it to "".
		/// </summary>
		public string CiphersuiteName;
		

		/// <summary>
		/// This field and the three after it are read by the Get...AlgorithmName methods;
		/// Initialize sets each to its NULL member.
		/// </summary>
		public SBSSLCommon.TSBEncryptAlgorithm FEncryptionAlgorithm;
		

		public SBSSLCommon.TSBKeyExchangeAlgorithm FKeyExchangeAlgorithm;
		

		public SBSSLCommon.TSBSignatureAlgorithm FSignatureAlgorithm;
		

		public SBSSLCommon.TSBDigestAlgorithm FDigestAlgorithm;
		

		/// <summary>
		/// Bit-style code read by GetVersionName: 1, 2, 4, 8, 16 and 32 map to SSL 2 through TLS
		/// 1.3. Initialize sets 16.
		/// </summary>
		public short VersionCode;
		

		public bool Exportable;
		

		public int SymmetricKeyBits;
		

		public int PublicKeyBits;
		

		public int KeyExchangeKeyBits2;
		

		public int SymmetricBlockSize2;
		

		public bool AEADCipher2;
		

		/// <summary>
		/// Each setter stores a copy, so later changes to the caller's array do not reach it.
		/// </summary>
		public byte[] ConnectionIdBytes;
		

		public bool ResumedSession2;
		

		public bool ConnectionEstablished;
		

		public bool PFSCipher;
		

		public bool ClientAuthenticated2;
		

		public bool ClientAuthRequested2;
		

		public bool ServerAuthenticated2;
		

		public bool SecureConnection;
		

		public string NamedECCurve;
		

		public string ValidationLog;
		

		/// <summary>
		/// A plain int here; the public wrapper casts it to ChainValidities.
		/// </summary>
		public int ChainValidationResult;
		

		public int ChainValidationDetails;
		

		/// <summary>
		/// Overwritten on each read of GetTotalBytesSent while SentBytesHandler is attached.
		/// </summary>
		public long TotalBytesSent;
		

		public long TotalBytesReceived;
		

		public string PreSharedIdentityHint;
		

		public string PreSharedIdentity;
		

		/// <summary>
		/// Set by the three-argument constructor; the null branch of Load resets it to 0.
		/// </summary>
		public long Id;
		

		/// <summary>
		/// Has no setter method, so it changes only through the constructor, Initialize, CopyFrom
		/// or direct field access. The same holds for RemotePort.
		/// </summary>
		public string RemoteAddress;
		

		public int RemotePort;
		
		public string GetCiphersuite()
		{
			string result = this.CiphersuiteName;
			return result;
		}
		
		/// <summary>
		/// Maps each listed enum member to a fixed name, for example eaAES128GCM to "AES128GCM".
		/// Any member without a case yields "", so a new algorithm needs its own case.
		/// </summary>
		public string GetEncryptionAlgorithmName()
		{
			string result;

			switch (this.FEncryptionAlgorithm) {
				case SBSSLCommon.TSBEncryptAlgorithm.eaRC2: {
					result = "RC2";
					break;
				}
				case SBSSLCommon.TSBEncryptAlgorithm.eaRC4: {
					result = "RC4";
					break;
				}
				case SBSSLCommon.TSBEncryptAlgorithm.eaDES: {
					result = "DES";
					break;
				}
				case SBSSLCommon.TSBEncryptAlgorithm.ea3DES: {
					result = "3DES";
					break;
				}
				case SBSSLCommon.TSBEncryptAlgorithm.eaAES128: {
					result = "AES128";
					break;
				}
				case SBSSLCommon.TSBEncryptAlgorithm.eaAES256: {
					result = "AES256";
					break;
				}
				case SBSSLCommon.TSBEncryptAlgorithm.eaCamellia128: {
					result = "Camellia128";
					break;
				}
				case SBSSLCommon.TSBEncryptAlgorithm.eaCamellia256: {
					result = "Camellia256";
					break;
				}
				case SBSSLCommon.TSBEncryptAlgorithm.eaSeed: {
					result = "Seed";
					break;
				}
				case SBSSLCommon.TSBEncryptAlgorithm.eaIDEA: {
					result = "IDEA";
					break;
				}
				case SBSSLCommon.TSBEncryptAlgorithm.eaAES128GCM: {
					result = "AES128GCM";
					break;
				}
				case SBSSLCommon.TSBEncryptAlgorithm.eaAES256GCM: {
					result = "AES256GCM";
					break;
				}
				case SBSSLCommon.TSBEncryptAlgorithm.eaCamellia128GCM: {
					result = "Camellia128GCM";
					break;
				}
				case SBSSLCommon.TSBEncryptAlgorithm.eaCamellia256GCM: {
					result = "Camellia256GCM";
					break;
				}
				case SBSSLCommon.TSBEncryptAlgorithm.eaChaCha20Poly1305: {
					result = "ChaCha20Poly1305";
					break;
				}
				case SBSSLCommon.TSBEncryptAlgorithm.eaAES128CCM: {
					result = "AES128CCM";
					break;
				}
				case SBSSLCommon.TSBEncryptAlgorithm.eaAES128CCM8: {
					result = "AES128CCM8";
					break;
				}
				case SBSSLCommon.TSBEncryptAlgorithm.eaNULL: {
					result = "NULL";
					break;
				}
				default: {
					result = "";
					break;
				}
			}
			return result;
		}
		
		/// <summary>
		/// The names are written out, not taken from the identifiers: kaDHA gives "DH_anon",
		/// kaSRP_SHA gives "SRP", and kaECDHE gives "ECDHE_ECDSA". Unlisted members give "".
		/// </summary>
		public string GetKeyExchangeAlgorithmName()
		{
			string result;

			switch (this.FKeyExchangeAlgorithm) {
				case SBSSLCommon.TSBKeyExchangeAlgorithm.kaRSA: {
					result = "RSA";
					break;
				}
				case SBSSLCommon.TSBKeyExchangeAlgorithm.kaDH: {
					result = "DH";
					break;
				}
				case SBSSLCommon.TSBKeyExchangeAlgorithm.kaDHE: {
					result = "DHE";
					break;
				}
				case SBSSLCommon.TSBKeyExchangeAlgorithm.kaDHA: {
					result = "DH_anon";
					break;
				}
				case SBSSLCommon.TSBKeyExchangeAlgorithm.kaECDHA: {
					result = "ECDH_anon";
					break;
				}
				case SBSSLCommon.TSBKeyExchangeAlgorithm.kaPSK: {
					result = "PSK";
					break;
				}
				case SBSSLCommon.TSBKeyExchangeAlgorithm.kaRSA_PSK: {
					result = "RSA_PSK";
					break;
				}
				case SBSSLCommon.TSBKeyExchangeAlgorithm.kaDHE_PSK: {
					result = "DHE_PSK";
					break;
				}
				case SBSSLCommon.TSBKeyExchangeAlgorithm.kaECDHE_PSK: {
					result = "ECDHE_PSK";
					break;
				}
				case SBSSLCommon.TSBKeyExchangeAlgorithm.kaSRP_SHA: {
					result = "SRP";
					break;
				}
				case SBSSLCommon.TSBKeyExchangeAlgorithm.kaECDH: {
					result = "ECDH_ECDSA";
					break;
				}
				case SBSSLCommon.TSBKeyExchangeAlgorithm.kaECDHE: {
					result = "ECDHE_ECDSA";
					break;
				}
				case SBSSLCommon.TSBKeyExchangeAlgorithm.kaECDH_RSA: {
					result = "ECDH_RSA";
					break;
				}
				case SBSSLCommon.TSBKeyExchangeAlgorithm.kaECDHE_RSA: {
					result = "ECDHE_RSA";
					break;
				}
				case SBSSLCommon.TSBKeyExchangeAlgorithm.kaNULL: {
					result = "NULL";
					break;
				}
				case SBSSLCommon.TSBKeyExchangeAlgorithm.kaPQChybrid: {
					result = "PQ/C";
					break;
				}
				case SBSSLCommon.TSBKeyExchangeAlgorithm.kaPQTnative: {
					result = "PQ/T";
					break;
				}
				default: {
					result = "";
					break;
				}
			}
			return result;
		}
		
		/// <summary>
		/// saNull yields "Null" in this casing, whereas the other mappers use "NULL".
		/// </summary>
		public string GetSignatureAlgorithmName()
		{
			string result;

			switch (this.FSignatureAlgorithm) {
				case SBSSLCommon.TSBSignatureAlgorithm.saAnonymous: {
					result = "Anonymous";
					break;
				}
				case SBSSLCommon.TSBSignatureAlgorithm.saRSA: {
					result = "RSA";
					break;
				}
				case SBSSLCommon.TSBSignatureAlgorithm.saDSA: {
					result = "DSA";
					break;
				}
				case SBSSLCommon.TSBSignatureAlgorithm.saECDSA: {
					result = "ECDSA";
					break;
				}
				case SBSSLCommon.TSBSignatureAlgorithm.saNull: {
					result = "Null";
					break;
				}
				default: {
					result = "";
					break;
				}
			}
			return result;
		}
		
		public string GetDigestAlgorithmName()
		{
			string result;
			switch (this.FDigestAlgorithm) {
				case SBSSLCommon.TSBDigestAlgorithm.daNULL: {
					result = "NULL";
					break;
				}
				case SBSSLCommon.TSBDigestAlgorithm.daMD5: {
					result = "MD5";
					break;
				}
				case SBSSLCommon.TSBDigestAlgorithm.daSHA: {
					result = "SHA";
					break;
				}
				case SBSSLCommon.TSBDigestAlgorithm.daSHA256: {
					result = "SHA256";
					break;
				}
				case SBSSLCommon.TSBDigestAlgorithm.daSHA384: {
					result = "SHA384";
					break;
				}
				case SBSSLCommon.TSBDigestAlgorithm.daSHA512: {
					result = "SHA512";
					break;
				}
				default: {
					result = "";
					break;
				}
			}
			return result;
		}
		
		/// <summary>
		/// Matches whole values only. 32 gives "TLS 1.3", while 0, 64 or a combined value such as
		/// 48 fall to the default "TLS 1.2", the same text as a real code of 16.
		/// </summary>
		public string GetVersionName()
		{
			string result;

			switch (this.VersionCode) {
				case 1: {
					result = "SSL 2";
					break;
				}
				case 2: {
					result = "SSL 3";
					break;
				}
				case 4: {
					result = "TLS 1";
					break;
				}
				case 8: {
					result = "TLS 1.1";
					break;
				}
				case 16: {
					result = "TLS 1.2";
					break;
				}
				case 32: {
					result = "TLS 1.3";
					break;
				}
				default: {
					result = "TLS 1.2";
					break;
				}
			}
			return result;
		}
		
		public bool GetExportable()
		{
			bool result = this.Exportable;
			return result;
		}
		
		public void SetExportable(bool value)
		{
			this.Exportable = value;
		}
		
		public int GetSymmetricKeyBits()
		{
			int result = this.SymmetricKeyBits;
			return result;
		}
		
		public void SetSymmetricKeyBits(int value)
		{
			this.SymmetricKeyBits = value;
		}
		
		public int GetPublicKeyBits()
		{
			int result = this.PublicKeyBits;
			return result;
		}
		
		public void SetPublicKeyBits(int value)
		{
			this.PublicKeyBits = value;
		}
		
		public int GetKeyExchangeKeyBits()
		{
			int result = this.KeyExchangeKeyBits2;
			return result;
		}
		
		public void SetKeyExchangeKeyBits(int value)
		{
			this.KeyExchangeKeyBits2 = value;
		}
		
		public int GetSymmetricBlockSize()
		{
			int result = this.SymmetricBlockSize2;
			return result;
		}
		
		public void SetSymmetricBlockSize(int value)
		{
			this.SymmetricBlockSize2 = value;
		}
		
		public bool GetAEADCipher()
		{
			bool result = this.AEADCipher2;
			return result;
		}
		
		public void SetAEADCipher(bool value)
		{
			this.AEADCipher2 = value;
		}
		
		public byte[] GetConnectionId()
		{
			byte[] result = this.ConnectionIdBytes;
			return result;
		}
		
		/// <summary>
		/// Stores a copy so that later edits to the argument do not change the connection id.
		/// </summary>
		public void SetConnectionId(byte[] value)
		{
			this.ConnectionIdBytes = SBBufferUtils.__Global.CloneArray(value);
		}
		
		/// <summary>
		/// Copies count bytes starting at startIndex of value.
		/// </summary>
		public void SetConnectionIdSegment(byte[] value, int startIndex, int count)
		{
			this.ConnectionIdBytes = SBBufferUtils.__Global.CloneArray(value, startIndex, count);
		}
		
		public bool GetResumedSession()
		{
			bool result = this.ResumedSession2;
			return result;
		}
		
		public void SetResumedSession(bool value)
		{
			this.ResumedSession2 = value;
		}
		
		public bool GetConnectionEstablished()
		{
			bool result = this.ConnectionEstablished;
			return result;
		}
		
		public void SetConnectionEstablished(bool value)
		{
			this.ConnectionEstablished = value;
		}
		
		public bool GetPFSCipher()
		{
			bool result = this.PFSCipher;
			return result;
		}
		
		public void SetPFSCipher(bool value)
		{
			this.PFSCipher = value;
		}
		
		public bool GetClientAuthenticated()
		{
			bool result = this.ClientAuthenticated2;
			return result;
		}
		
		public void SetClientAuthenticated(bool value)
		{
			this.ClientAuthenticated2 = value;
		}
		
		/// <summary>
		/// There is no setter, so Initialize and CopyFrom are the only methods here that change
		/// this value; Load does not.
		/// </summary>
		public bool GetClientAuthRequested()
		{
			bool result = this.ClientAuthRequested2;
			return result;
		}
		
		public bool GetServerAuthenticated()
		{
			bool result = this.ServerAuthenticated2;
			return result;
		}
		
		public void SetServerAuthenticated(bool value)
		{
			this.ServerAuthenticated2 = value;
		}
		
		public bool GetSecureConnection()
		{
			bool result = this.SecureConnection;
			return result;
		}
		
		public void SetSecureConnection(bool value)
		{
			this.SecureConnection = value;
		}
		
		public string GetNamedECCurve()
		{
			string result = this.NamedECCurve;
			return result;
		}
		
		public string GetValidationLog()
		{
			string result = this.ValidationLog;
			return result;
		}
		
		public void SetValidationLog(string value)
		{
			this.ValidationLog = value;
		}
		
		public int GetChainValidationResult()
		{
			int result = this.ChainValidationResult;
			return result;
		}
		
		public void SetChainValidationResult([LabelAttribute("ChainValidity")] int value)
		{
			this.ChainValidationResult = value;
		}
		
		public int GetChainValidationDetails()
		{
			int result = this.ChainValidationDetails;
			return result;
		}
		
		public void SetChainValidationDetails(int value)
		{
			this.ChainValidationDetails = value;
		}
		
		/// <summary>
		/// A combined delegate invokes every target, but only the last target's return value is
		/// kept. While a handler is attached, a value given to SetTotalBytesSent lasts only until
		/// the next read.
		/// </summary>
		public long GetTotalBytesSent()
		{
			if (this.SentBytesHandler != null) {
				this.TotalBytesSent = this.SentBytesHandler(this);
			}
			long result = this.TotalBytesSent;
			return result;
		}
		
		public void SetTotalBytesSent(long value)
		{
			this.TotalBytesSent = value;
		}
		
		/// <summary>
		/// Works like GetTotalBytesSent, using ReceivedBytesHandler and TotalBytesReceived.
		/// </summary>
		public long GetTotalBytesReceived()
		{
			if (this.ReceivedBytesHandler != null) {
				this.TotalBytesReceived = this.ReceivedBytesHandler(this);
			}
			long result = this.TotalBytesReceived;
			return result;
		}
		
		public void SetTotalBytesReceived(long value)
		{
			this.TotalBytesReceived = value;
		}
		
		public string GetPreSharedIdentityHint()
		{
			string result = this.PreSharedIdentityHint;
			return result;
		}
		
		public void SetPreSharedIdentityHint(string value)
		{
			this.PreSharedIdentityHint = value;
		}
		
		public string GetPreSharedIdentity()
		{
			string result = this.PreSharedIdentity;
			return result;
		}
		
		public void SetPreSharedIdentity(string value)
		{
			this.PreSharedIdentity = value;
		}
		
		public long GetId()
		{
			long result = this.Id;
			return result;
		}
		
		public void SetId(long value)
		{
			this.Id = value;
		}
		
		public string GetRemoteAddress()
		{
			string result = this.RemoteAddress;
			return result;
		}
		
		public int GetRemotePort()
		{
			int result = this.RemotePort;
			return result;
		}
		
		/// <summary>
		/// Any item that is not a ConnectionInfoCore, null included, is passed to
		/// ThrowInvalidObjectType. Every data field is copied, and the id bytes are cloned. The two
		/// handler delegates are not copied, so the copy reports the byte totals fixed at copy
		/// time.
		/// </summary>
		public override void CopyFrom(CloneableItem item)
		{
			if (!(item is ConnectionInfoCore)) {
				ValueUtilities.ThrowInvalidObjectType();
			}
			ConnectionInfoCore Source = item as ConnectionInfoCore;
			
			this.CiphersuiteName = Source.CiphersuiteName;
			this.FEncryptionAlgorithm = Source.FEncryptionAlgorithm;
			this.FKeyExchangeAlgorithm = Source.FKeyExchangeAlgorithm;
			this.FSignatureAlgorithm = Source.FSignatureAlgorithm;
			this.FDigestAlgorithm = Source.FDigestAlgorithm;
			this.VersionCode = Source.VersionCode;
			this.Exportable = Source.Exportable;
			this.SymmetricKeyBits = Source.SymmetricKeyBits;
			this.PublicKeyBits = Source.PublicKeyBits;
			this.KeyExchangeKeyBits2 = Source.KeyExchangeKeyBits2;
			this.SymmetricBlockSize2 = Source.SymmetricBlockSize2;
			this.AEADCipher2 = Source.AEADCipher2;
			this.ConnectionIdBytes = ValueUtilities.CloneBytes(Source.ConnectionIdBytes);
			this.ResumedSession2 = Source.ResumedSession2;
			this.ConnectionEstablished = Source.ConnectionEstablished;
			this.PFSCipher = Source.PFSCipher;
			this.ClientAuthenticated2 = Source.ClientAuthenticated2;
			this.ClientAuthRequested2 = Source.ClientAuthRequested2;
			this.ServerAuthenticated2 = Source.ServerAuthenticated2;
			this.SecureConnection = Source.SecureConnection;
			this.NamedECCurve = Source.NamedECCurve;
			this.ValidationLog = Source.ValidationLog;
			this.ChainValidationResult = Source.ChainValidationResult;
			this.ChainValidationDetails = Source.ChainValidationDetails;
			this.TotalBytesSent = Source.TotalBytesSent;
			this.TotalBytesReceived = Source.TotalBytesReceived;
			this.PreSharedIdentityHint = Source.PreSharedIdentityHint;
			this.PreSharedIdentity = Source.PreSharedIdentity;
			this.Id = Source.Id;
			this.RemoteAddress = Source.RemoteAddress;
			this.RemotePort = Source.RemotePort;
		}
		
		public ConnectionInfoCore()
		{
			ConnectionInfoCore Self = this;

			Self.Initialize();
		}
		
		/// <summary>
		/// Initialize runs first because it would otherwise reset id, address and port back to 0
		/// and "".
		/// </summary>
		public ConnectionInfoCore(long id, string ip, int port)
		{
			ConnectionInfoCore Self = this;

			Self.Initialize();
			this.Id = id;
			this.RemoteAddress = ip;
			this.RemotePort = port;
		}
		
		/// <summary>
		/// Only the base is disposed; this class owns nothing disposable of its own.
		/// </summary>
		public override void DisposeManaged()
		{

			base.DisposeManaged();
		}
		
		/// <summary>
		/// A non-null source sets only the negotiated fields. Chain validation, validation log,
		/// byte counters, PSK values, Id, address and ClientAuthRequested keep their prior values.
		/// Any exception is caught and dropped, so the fields assigned before the failure keep
		/// their new values.
		/// </summary>
		public void Load(SBSSLCommon.TElSSLConnectionInfo ConnInfo)
		{
			ConnectionInfoCore Self = this;

			try {
				if (ConnInfo != null) {
					Self.SetCiphersuite(ConnInfo.CiphersuiteName);
					Self.SetEncryptionAlgorithmValue(ConnInfo.EncryptionAlgorithm);
					Self.SetKeyExchangeAlgorithmValue(ConnInfo.KeyExchangeAlgorithm);
					Self.SetSignatureAlgorithmValue(ConnInfo.SignatureAlgorithm);
					Self.SetDigestAlgorithmValue(ConnInfo.DigestAlgorithm);
					Self.SetVersionCode(ConnInfo.Version);
					Self.Exportable2 = ConnInfo.Exportable;
					Self.SymmetricKeyBits2 = ConnInfo.SymmetricKeyBits;
					Self.PublicKeyBits2 = ConnInfo.PublicKeyBits;
					Self.KeyExchangeKeyBits = ConnInfo.KeyExchangeKeyBits;
					Self.SymmetricBlockSize = ConnInfo.SymmetricBlockSize;
					Self.AEADCipher = ConnInfo.AEADCipher;
					// SessionID supplies the connection id; the stored array is independent of the
					// source.
					Self.ConnectionId = SBBufferUtils.__Global.CloneArray(ConnInfo.SessionID);
					Self.ResumedSession = ConnInfo.ResumedSession;
					Self.ConnectionEstablished2 = ConnInfo.ConnectionEstablished;
					Self.PFSCipher2 = ConnInfo.PFSCipher;
					Self.ClientAuthenticated = ConnInfo.ClientAuthenticated;
					Self.ServerAuthenticated = ConnInfo.ServerAuthenticated;
					Self.SecureConnection2 = ConnInfo.SecureConnection;
					Self.SetNamedECCurve(ConnInfo.NamedECCurveName);
				} else {
					// A null source resets the fields to empty values, although not exactly to the
					// Initialize defaults.
					this.Id = 0;
					Self.SetCiphersuite("");
					Self.SetEncryptionAlgorithmValue(SBSSLCommon.TSBEncryptAlgorithm.eaNULL);
					Self.SetKeyExchangeAlgorithmValue(SBSSLCommon.TSBKeyExchangeAlgorithm.kaNULL);
					Self.SetSignatureAlgorithmValue(SBSSLCommon.TSBSignatureAlgorithm.saNull);
					Self.SetDigestAlgorithmValue(SBSSLCommon.TSBDigestAlgorithm.daNULL);
					// Version code 1 reads back as "SSL 2", unlike the 16 ("TLS 1.2") set by
					// Initialize.
					Self.SetVersionCode(1);
					Self.Exportable2 = false;
					Self.SymmetricKeyBits2 = 0;
					Self.PublicKeyBits2 = 0;
					Self.KeyExchangeKeyBits = 0;
					Self.SymmetricBlockSize = 0;
					Self.AEADCipher = false;
					Self.ConnectionId = ValueUtilities.EmptyBytes();
					Self.ResumedSession = false;
					Self.ConnectionEstablished2 = false;
					Self.PFSCipher2 = false;
					Self.ClientAuthenticated = false;
					Self.ServerAuthenticated = false;
					Self.SecureConnection2 = false;
					Self.SetNamedECCurve("");
				}
			} catch (Exception) {
			}
		}
		
		/// <summary>
		/// Both constructors call this before anything else. It assigns every data field, and with
		/// VersionCode 16 a fresh instance reports "TLS 1.2".
		/// </summary>
		public void Initialize()
		{
			this.FEncryptionAlgorithm = SBSSLCommon.TSBEncryptAlgorithm.eaNULL;
			this.FKeyExchangeAlgorithm = SBSSLCommon.TSBKeyExchangeAlgorithm.kaNULL;
			this.FSignatureAlgorithm = SBSSLCommon.TSBSignatureAlgorithm.saNull;
			this.FDigestAlgorithm = SBSSLCommon.TSBDigestAlgorithm.daNULL;
			this.VersionCode = 16;
			this.ValidationLog = "";
			this.CiphersuiteName = "";
			this.NamedECCurve = "";
			this.PreSharedIdentityHint = "";
			this.Exportable = false;
			this.SymmetricKeyBits = 0;
			this.PublicKeyBits = 0;
			this.KeyExchangeKeyBits2 = 0;
			this.SymmetricBlockSize2 = 0;
			this.AEADCipher2 = false;
			this.ConnectionIdBytes = ValueUtilities.EmptyBytes();
			this.ResumedSession2 = false;
			this.ConnectionEstablished = false;
			this.PFSCipher = false;
			this.ClientAuthenticated2 = false;
			this.ClientAuthRequested2 = false;
			this.ServerAuthenticated2 = false;
			this.SecureConnection = false;
			this.TotalBytesSent = 0;
			this.TotalBytesReceived = 0;
			this.PreSharedIdentityHint = "";
			this.PreSharedIdentity = "";
			this.Id = 0;
			this.RemoteAddress = "";
			this.RemotePort = 0;
		}
		
		public void SetCiphersuite(string value)
		{
			this.CiphersuiteName = value;
		}
		
		public void SetEncryptionAlgorithmValue(SBSSLCommon.TSBEncryptAlgorithm Value)
		{
			this.FEncryptionAlgorithm = Value;
		}
		
		public void SetKeyExchangeAlgorithmValue(SBSSLCommon.TSBKeyExchangeAlgorithm Value)
		{
			this.FKeyExchangeAlgorithm = Value;
		}
		
		public void SetSignatureAlgorithmValue(SBSSLCommon.TSBSignatureAlgorithm Value)
		{
			this.FSignatureAlgorithm = Value;
		}
		
		public void SetDigestAlgorithmValue(SBSSLCommon.TSBDigestAlgorithm Value)
		{
			this.FDigestAlgorithm = Value;
		}
		
		public void SetVersionCode(short value)
		{
			this.VersionCode = value;
		}
		
		public void SetNamedECCurve(string value)
		{
			this.NamedECCurve = value;
		}
		
		/// <summary>
		/// The name properties below have only getters and recompute the text from the stored enum
		/// or code on each read.
		/// </summary>
		public string Ciphersuite
		{
			get {
				ConnectionInfoCore Self = this;

				return Self.GetCiphersuite();
			}
		}

		public string EncryptionAlgorithm
		{
			get {
				ConnectionInfoCore Self = this;

				return Self.GetEncryptionAlgorithmName();
			}
		}

		public string KeyExchangeAlgorithm
		{
			get {
				ConnectionInfoCore Self = this;

				return Self.GetKeyExchangeAlgorithmName();
			}
		}

		public string SignatureAlgorithm
		{
			get {
				ConnectionInfoCore Self = this;

				return Self.GetSignatureAlgorithmName();
			}
		}

		public string DigestAlgorithm
		{
			get {
				ConnectionInfoCore Self = this;

				return Self.GetDigestAlgorithmName();
			}
		}

		public string Version
		{
			get {
				ConnectionInfoCore Self = this;

				return Self.GetVersionName();
			}
		}

		public bool Exportable2
		{
			get {
				ConnectionInfoCore Self = this;

				return Self.GetExportable();
			}
			set {
				ConnectionInfoCore Self = this;

				Self.SetExportable(value);
			}
		}

		public int SymmetricKeyBits2
		{
			get {
				ConnectionInfoCore Self = this;

				return Self.GetSymmetricKeyBits();
			}
			set {
				ConnectionInfoCore Self = this;

				Self.SetSymmetricKeyBits(value);
			}
		}

		public int PublicKeyBits2
		{
			get {
				ConnectionInfoCore Self = this;

				return Self.GetPublicKeyBits();
			}
			set {
				ConnectionInfoCore Self = this;

				Self.SetPublicKeyBits(value);
			}
		}

		public int KeyExchangeKeyBits
		{
			get {
				ConnectionInfoCore Self = this;

				return Self.GetKeyExchangeKeyBits();
			}
			set {
				ConnectionInfoCore Self = this;

				Self.SetKeyExchangeKeyBits(value);
			}
		}

		public int SymmetricBlockSize
		{
			get {
				ConnectionInfoCore Self = this;

				return Self.GetSymmetricBlockSize();
			}
			set {
				ConnectionInfoCore Self = this;

				Self.SetSymmetricBlockSize(value);
			}
		}

		public bool AEADCipher
		{
			get {
				ConnectionInfoCore Self = this;

				return Self.GetAEADCipher();
			}
			set {
				ConnectionInfoCore Self = this;

				Self.SetAEADCipher(value);
			}
		}

		/// <summary>
		/// The setter goes through SetConnectionId and stores a copy; the getter returns the stored
		/// array itself.
		/// </summary>
		public byte[] ConnectionId
		{
			get {
				ConnectionInfoCore Self = this;

				return Self.GetConnectionId();
			}
			set {
				ConnectionInfoCore Self = this;

				Self.SetConnectionId(value);
			}
		}

		public bool ResumedSession
		{
			get {
				ConnectionInfoCore Self = this;

				return Self.GetResumedSession();
			}
			set {
				ConnectionInfoCore Self = this;

				Self.SetResumedSession(value);
			}
		}

		public bool ConnectionEstablished2
		{
			get {
				ConnectionInfoCore Self = this;

				return Self.GetConnectionEstablished();
			}
			set {
				ConnectionInfoCore Self = this;

				Self.SetConnectionEstablished(value);
			}
		}

		public bool PFSCipher2
		{
			get {
				ConnectionInfoCore Self = this;

				return Self.GetPFSCipher();
			}
			set {
				ConnectionInfoCore Self = this;

				Self.SetPFSCipher(value);
			}
		}

		public bool ClientAuthenticated
		{
			get {
				ConnectionInfoCore Self = this;

				return Self.GetClientAuthenticated();
			}
			set {
				ConnectionInfoCore Self = this;

				Self.SetClientAuthenticated(value);
			}
		}

		public bool ClientAuthRequested
		{
			get {
				ConnectionInfoCore Self = this;

				return Self.GetClientAuthRequested();
			}
		}

		public bool ServerAuthenticated
		{
			get {
				ConnectionInfoCore Self = this;

				return Self.GetServerAuthenticated();
			}
			set {
				ConnectionInfoCore Self = this;

				Self.SetServerAuthenticated(value);
			}
		}

		public bool SecureConnection2
		{
			get {
				ConnectionInfoCore Self = this;

				return Self.GetSecureConnection();
			}
			set {
				ConnectionInfoCore Self = this;

				Self.SetSecureConnection(value);
			}
		}

		public string NamedECCurveName
		{
			get {
				ConnectionInfoCore Self = this;

				return Self.GetNamedECCurve();
			}
		}

		public string ValidationLog2
		{
			get {
				ConnectionInfoCore Self = this;

				return Self.GetValidationLog();
			}
			set {
				ConnectionInfoCore Self = this;

				Self.SetValidationLog(value);
			}
		}

		public int ChainValidationResultValue
		{
			get {
				ConnectionInfoCore Self = this;

				return Self.GetChainValidationResult();
			}
			set {
				ConnectionInfoCore Self = this;

				Self.SetChainValidationResult((int) value);
			}
		}

		public int ChainValidationDetailsValue
		{
			get {
				ConnectionInfoCore Self = this;

				return Self.GetChainValidationDetails();
			}
			set {
				ConnectionInfoCore Self = this;

				Self.SetChainValidationDetails(value);
			}
		}

		/// <summary>
		/// Reading goes through GetTotalBytesSent, so it triggers the handler refresh.
		/// </summary>
		public long TotalBytesSentValue
		{
			get {
				ConnectionInfoCore Self = this;

				return Self.GetTotalBytesSent();
			}
			set {
				ConnectionInfoCore Self = this;

				Self.SetTotalBytesSent(value);
			}
		}

		public long TotalBytesReceivedValue
		{
			get {
				ConnectionInfoCore Self = this;

				return Self.GetTotalBytesReceived();
			}
			set {
				ConnectionInfoCore Self = this;

				Self.SetTotalBytesReceived(value);
			}
		}

		public string PreSharedIdentityHintValue
		{
			get {
				ConnectionInfoCore Self = this;

				return Self.GetPreSharedIdentityHint();
			}
			set {
				ConnectionInfoCore Self = this;

				Self.SetPreSharedIdentityHint(value);
			}
		}

		/// <summary>
		/// Combine and Remove act directly on the public field. Removing the last delegate leaves
		/// null, and the getter then returns the stored total. ReceivedBytesCounter works the same
		/// way on ReceivedBytesHandler.
		/// </summary>
		public event SenderLengthHandler SentBytesCounter
		{
			add {
				this.SentBytesHandler = (SenderLengthHandler) Delegate.Combine(this.SentBytesHandler, value);
			}
			remove {
				this.SentBytesHandler = (SenderLengthHandler) Delegate.Remove(this.SentBytesHandler, value);
			}
		}

		public event SenderLengthHandler ReceivedBytesCounter
		{
			add {
				this.ReceivedBytesHandler = (SenderLengthHandler) Delegate.Combine(this.ReceivedBytesHandler, value);
			}
			remove {
				this.ReceivedBytesHandler = (SenderLengthHandler) Delegate.Remove(this.ReceivedBytesHandler, value);
			}
		}
	}
}
