// Minimal declarations: members of the first-commit SSH client TElSSHClient absent from every file of the
// first commit that serve protocols the built client does not run: SSH-1 (its first-commit parsers and senders stay in
// the build and reach these), GSS-API authentication/key exchange (no mechanism exists), host-based authentication, the
// client's own cipher objects (the transport's ciphers are in TElSSHClass), X.509 host keys' certificate blob and
// handshake obfuscation. Each raises "unsupported"; the channel lookups the SSH-2 code shares are in
// TElSSHClient.Transport.cs.
using SBSSHCommon;

namespace SBSSHClient
{
	/// <summary>SSH-1 names the first-commit SSH-1 code uses (their values are not certain; SSH-1 is not run).</summary>
	public enum TSecureBlackboxError { seBadData = SBSSHConstants.__Global.ERROR_SSH_INVALID_PACKET, seAuthenticationFailed = SBSSHConstants.__Global.ERROR_SSH_AUTHENTICATION_FAILED }
	public enum TAuthenticationMethod { amRhosts = 1, amPublicKey = 2, amPassword = 4, amHostBasedPublicKeyAndRhosts = 8 }
	public enum TSSHKeyAlgorithm { ssaRSA = 0, ssaDSS = 1 }

	public static partial class __Global
	{
		public const string SB_SSH_ERROR_SERVER_KEY_NOT_FOUND = "Key not found";
	}

	public partial class TElSSHClient
	{
		const int TS_SHELL = SBSSHConstants.__Global.SSH_CONN_INTERNAL_TYPE_SHELL, TS_SUBSYSTEM = SBSSHConstants.__Global.SSH_CONN_INTERNAL_TYPE_SHELL + 1;

		static EElSSHError Unsupported(string What) { return new EElSSHError(What + " is not supported"); }

		protected internal void SSH1SendOnTransportLayer(int Size) { throw Unsupported("SSH-1"); }
		protected internal void SSH1SendChannelOpenFailure(int Channel) { throw Unsupported("SSH-1"); }
		protected internal int SSH1CreateServerClientChannel(int ServerChannel, int TunnelIndex, ref TElSSHClientTunnelConnection Conn) { throw Unsupported("SSH-1"); }
		protected internal void SSH1CloseChannel(int Channel, bool Confirmation) { throw Unsupported("SSH-1"); }
		protected internal void SSH1SendChannelClose(int Channel) { throw Unsupported("SSH-1"); }
		protected internal void SSH1SendChannelCloseConfirmation(int Channel) { throw Unsupported("SSH-1"); }
		protected internal void SSH1SendSessionKey() { throw Unsupported("SSH-1"); }
		protected internal void SSH1SendDisconnect(byte[] Reason) { throw Unsupported("SSH-1"); }
		protected internal void SSH1GenerateSessionKey() { throw Unsupported("SSH-1"); }
		protected internal uint SSH1ChooseCipher(uint CipherMask) { throw Unsupported("SSH-1"); }
		protected internal int SSH1ChooseAuth(int AuthMask) { throw Unsupported("SSH-1"); }
		protected internal void SSH1SendUser() { throw Unsupported("SSH-1"); }
		protected internal void SSH1SendStdinData(byte[] Buffer, int Offset, int Size) { throw Unsupported("SSH-1"); }
		protected internal void SSH1SendExecCmd(byte[] Command) { throw Unsupported("SSH-1"); }
		protected internal void SSH1SendAuthRhostsRSA(byte[] Modulus, int ModulusSize, byte[] Exponent, int ExponentSize) { throw Unsupported("SSH-1"); }
		protected internal void SSH1SendAuthRSA(byte[] Modulus, int Size) { throw Unsupported("SSH-1"); }
		protected internal void SSH1SendAuthPassword() { throw Unsupported("SSH-1"); }
		protected internal byte[] SSH1EncodePtyModes(SBSSHTerm.TElTerminalInfo TerminalInfo) { throw Unsupported("SSH-1"); }
		protected internal void SSH1ConnectTunnel(TElCustomSSHTunnel Tunnel, object Data) { throw Unsupported("SSH-1"); }
		protected internal byte[] ReadSSH1MPInt(byte[] Buffer, int Offset, int Size) { throw Unsupported("SSH-1"); }

		protected internal void SSH2EstablishAuthGSSAPIWithMic() { throw Unsupported("GSS-API authentication"); }
		protected internal void SSH2EstablishAuthGSSAPIKeyExchange() { throw Unsupported("GSS-API key exchange"); }
		protected internal void SSH2EstablishAuthHostbased(int KeyIndex) { throw Unsupported("Host-based authentication"); }
		protected internal SBSymmetricCrypto.TElSymmetricCrypto SSH2GetSymmetricCrypto(int Algorithm) { throw Unsupported("The client's own cipher objects"); }
		protected internal SBSymmetricCrypto.TElSymmetricCrypto SSH2GetChaCha20SymmetricCrypto() { throw Unsupported("chacha20-poly1305"); }
		protected internal byte[] SaveCertsAndOCSPs(SBSSHKeyStorage.TElSSHKey Key) { throw Unsupported("X.509 user keys"); }
		protected internal void InitializeObfuscation(bool Server) { throw Unsupported("SSH obfuscation"); }
		protected internal void FinalizeObfuscation() { throw Unsupported("SSH obfuscation"); }
	}
}
