/*
 * Checks the peer certificate chain and the key-exchange signature during a handshake.
 * VerifyCertificateChainAsync joins each chain entry, converted by StringUtil helpers, into one
 * newline-separated string and gets a validation code from CertificateHelper._oiC. When that code
 * is TlsConstants._2Pb, it retries once with a certificate fetched from the last entry's CA
 * issuers URL. It then runs extra client-side checks, reports the outcome, and leaves the final
 * decision to the Server- or ClientAuthentication event. A rejection sends an alert and throws, so
 * the method only ever returns true.
 */
using System;
using System.Security;
using System.Security.Cryptography;
using System.Threading.Tasks;
namespace FtpClient
{
	internal partial class ClientHandshake
	: ISocketClient
	{
		public virtual async Task<bool> VerifyCertificateChainAsync(CredentialTypes.ObjectList Chain, StoredCertificate Certificate)
		{
			// Names[0] and Errors[0] are read back after the helper calls.
			string[] Names = new string[1];
			string[] Errors = new string[1];
			uint ValidationResult = 0u;
			string Host = "";
			for (int index = 0; index < Chain.Count; index++)
			{
				Host += StringUtil._9wE(StringUtil._l6C((byte[]) Chain[index], "CERTIFICATE"));
				Host += "\r\n";
			}
			int Count = this.extensionFlags._YbC();
			ValidationResult = await CertificateHelper._oiC(Certificate, Host, this.clientCertPath, this.extensionFlags._bPB, this.sessionKey, this.protocolVersion, Names, Errors, Count, this.useDefaultCertStore, "");
			if (ValidationResult == TlsConstants._2Pb)
			{
				StoredCertificate issuerCandidate = new StoredCertificate((byte[]) Chain[Chain.Count - 1]);
				string issuersUrl = issuerCandidate.GetCaIssuersUrl();
				if (!StringUtil.IsBlank(issuersUrl))
				{
					string downloaded = await this.GetSessionNameAsync(issuerCandidate, issuersUrl);
					if (!StringUtil.IsBlank(downloaded))
					{
						string extendedChain = Host + "\r\n" + downloaded;
						ValidationResult = await CertificateHelper._oiC(Certificate, extendedChain, this.clientCertPath, this.extensionFlags._bPB, this.sessionKey, this.protocolVersion, Names, Errors, Count, this.useDefaultCertStore, "");
					}
				}
			}
			// Further checks run only on the client side and only while the result still equals
			// TlsConstants._fMf; the serverName check is skipped when bit 31 of protocolVersion is
			// set.
			if (ValidationResult == TlsConstants._fMf && this.isClientSide && this.currentContext._seb())
			{
				ValidationResult = CertificateHelper._Dnd(this.signatureAlgorithms, Certificate, Errors);
			}
			if (ValidationResult == TlsConstants._fMf && this.isClientSide && (this.protocolVersion & 2147483648L) == 0L)
			{
				ValidationResult = CertificateHelper._8fh(this.serverName, Certificate, Errors);
			}
			if (Count != 0 && ValidationResult == TlsConstants._fMf)
			{
				this.FireStatus("OCSP/CRL check OK.");
			}
			if (!StringUtil.IsBlank(Names[0]))
			{
				this.RaiseError(ErrorCodeInternal, Names[0]);
			}
			// Code 280 throws before the authentication event can override it.
			if (ValidationResult == 280u)
			{
				this.FireStatus(Errors[0]);
				throw new OAuthException(ErrorCodeInternal, Errors[0]);
			}

			string Label = this.isClientSide ? "Server" : "Client";
			// Other failures are reported but not fatal here: the event still receives
			// ValidationResult and Errors[0] and may accept.
			if (ValidationResult != TlsConstants._fMf)
			{
				string message = "Error verifying " + Label + " certificate: " + StringUtil._YcG(ValidationResult, 4, true) + " " + Errors[0];
				this.FireStatus(message);
				this.RaiseError(ErrorCodeInternal, message);
			}
			bool accepted = false;
			if (this.isClientSide)
			{
				accepted = this.FireServerAuthentication(StringUtil._1Xg(Host), Certificate, ValidationResult, Errors[0]);
			}
			else
			{
				accepted = this.FireClientAuthentication(StringUtil._1Xg(Host), Certificate, ValidationResult, Errors[0]);
			}
			if (!accepted)
			{
				await this.SendAlertAsync(2, 46);
				this.FireStatus(Label + " certificate verification failed. Aborting connection...");
				throw new OAuthException(ErrorCodeInternal, Label + " certificate verification failed. Connection aborted.");
			}
			return accepted;
		}
		public virtual async Task VerifyKeyExchangeSignatureAsync(byte[] Payload, ByteBuffer2 Signer, string Algorithm, bool VerifyFlag)
		{
			// The signed bytes are built from two currentContext values followed by Payload; a
			// failed check sends alert (1, 40) and throws ErrorCodeInvalidPacket.
			byte[] signedData = TlsConstants._egB(this.currentContext._pYC, this.currentContext._o2h, Payload);
			byte[] signature = Signer._8Oc(Signer._ccC());
			if (!this.currentContext._t7G(signedData, signature, Algorithm, VerifyFlag))
			{
				await this.SendAlertAsync(1, 40);
				throw new OAuthException(ErrorCodeInvalidPacket, "Failed to verify key exchange signature");
			}
		}
	}
}
