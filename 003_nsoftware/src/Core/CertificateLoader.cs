/*
 * Loads X.509 certificates, private keys, certificate requests, CRLs and OCSP responses into
 * caller-supplied objects from files, byte ranges, streams or, for CRLs, HTTP(S) URLs. Most
 * loaders turn a nonzero return code from the underlying library into an exception through
 * ValueUtilities. The LoadCertificateOrRequest methods try a certificate first and fall back to
 * LoadCSR, recording the outcome on the entry with SetKind. Nothing is kept in static state, so
 * each call works only on the objects passed to it.
 */
using System;
using System.IO;

using SBCRL;
using SBCryptoProv;
using SBCustomCertStorage;
using SBStrUtils;
using SBConstants;
using SBTSPCommon;
using SBTSPClient;
using SBX509;
using SBPEM;
using SBPKCS5;
using SBPKCS10;
using SBASN1;
using SBASN1Tree;
using SBOCSPClient;
using SBOCSPCommon;
using System.Net.Sockets;
using SBHTTPSClient;
using SBSocket;
using SBSSLCommon;

namespace Core {
	public class CertificateLoader {
		public static void LoadCertificate(TElX509Certificate Cert, string URL, string Password) {
			int ret;
			ret = Cert.LoadFromFileAuto(URL, Password);
			// Any nonzero library code becomes an exception that carries that same code.
			if (ret!=0) ValueUtilities.ThrowWithCode(ret,"Failed to load the certificate");
		}

		public static void LoadCertificate(TElX509Certificate Cert, byte[] Bytes, int StartIndex, int Count, string Password) {
			int ret;
			ret = Cert.LoadFromBufferAuto(Bytes,StartIndex,Count,Password);
			if (ret!=0) ValueUtilities.ThrowWithCode(ret,"Failed to load the certificate");
		}

		public static void LoadCertificate(TElX509Certificate Cert, byte[] CertBytes, int CertStartIndex, int CertCount, byte[] KeyBytes, int KeyStartIndex, int KeyCount, string Password) {
			int ret;

			ret = Cert.LoadFromBufferAuto(CertBytes,CertStartIndex,CertCount,Password);
			if (ret!=0) ValueUtilities.ThrowWithCode(ret,"Failed to load the certificate");
			// The key is read only when a nonempty key range is given, so a zero KeyCount loads
			// just the certificate.
			if (KeyCount>0) {
				ret = Cert.LoadKeyFromBufferAuto(KeyBytes,KeyStartIndex,KeyCount,Password);
				if (ret!=0) ValueUtilities.ThrowWithCode(ret,"Failed to load the private key");
			}
		}

		public static void LoadCertificate(TElX509Certificate Cert, string CertPath, string KeyPath, string Password) {
			int ret;

			ret = Cert.LoadFromFileAuto(CertPath,Password);
			if (ret!=0) ValueUtilities.ThrowWithCode(ret,"Failed to load the certificate");
			// A null or empty KeyPath skips key loading rather than failing.
			if (KeyPath!=null && KeyPath.Length>0) {
				ret = Cert.LoadKeyFromFileAuto(KeyPath,Password);
				if (ret!=0) ValueUtilities.ThrowWithCode(ret,"Failed to load the private key");
			}
		}

		public static void LoadCertificate(TElX509Certificate Cert, Stream CertStream, string Password) {
			int ret;
			ret = Cert.LoadFromStreamAuto(CertStream,Password,0);
			if (ret!=0) ValueUtilities.ThrowWithCode(ret,"Failed to load the certificate");

		}

		public static void LoadCertificate(TElX509Certificate Cert, Stream CertStream, Stream KeyStream, string Password) {
			int ret;

			ret = Cert.LoadFromStreamAuto(CertStream,Password,0);
			if (ret!=0) ValueUtilities.ThrowWithCode(ret,"Failed to load the certificate");
			// A null KeyStream means the certificate is loaded without a private key.
			if (KeyStream!=null) {
				ret = Cert.LoadKeyFromStreamAuto(KeyStream,Password,0);
				if (ret!=0) ValueUtilities.ThrowWithCode(ret,"Failed to load the private key");
			}
		}

		public static void LoadCertificateOrRequestFromFile(CertificateEntry entry, string FFile, string FPwd) {
			// Kind 0 marks an entry with nothing loaded; it becomes 1 for a certificate and 2 for
			// a request.
			entry.SetKind(0);
			try {
				CertificateLoader.LoadCertificate(((TElX509Certificate)entry.FCertificate), FFile, FPwd);
				entry.SetKind(1);
			} catch (Exception ) {
				try {
					LoadCSR(entry.FRequest,FFile);
					entry.SetKind(2);
				} catch (Exception ) {
				}
				// The request failure is swallowed, so if neither load worked, the bare throw
				// rethrows the original certificate exception rather than the CSR one.
				if ((entry.GetKind()==0)) throw;
			}
		}

		public static void LoadCertificateOrRequestFromStream(CertificateEntry entry, Stream FStream, string FPwd) {
			byte[] buffer = null;
			// The stream is read in 16384-byte chunks until it is exhausted, so the loaders see
			// the whole input.
			using (MemoryStream collected = new MemoryStream()) {
				byte[] chunk = new byte[16384];
				int chunkRead;
				while ((chunkRead = FStream.Read(chunk,0,chunk.Length))>0)
					collected.Write(chunk,0,chunkRead);
				buffer = collected.ToArray();
			}
			int bytesRead;
			bytesRead = buffer.Length;
			entry.SetKind(0);
			try {
				CertificateLoader.LoadCertificate(((TElX509Certificate)entry.FCertificate), buffer, 0, bytesRead, FPwd);
				entry.SetKind(1);
			} catch (Exception ) {
				try {
					LoadCSR(entry.FRequest,buffer,0,bytesRead);
					entry.SetKind(2);
				} catch (Exception ) {
				}
				// Kind is still 0 only when both attempts failed; the certificate exception is
				// rethrown then.
				if ((entry.GetKind()==0)) throw;
			}
		}

		public static void LoadCertificateOrRequestFromBuffer(CertificateEntry entry, byte[] FBytes, int FStartIndex, int FCount, string FPwd) {
			entry.SetKind(0);
			try {
				CertificateLoader.LoadCertificate(((TElX509Certificate)entry.FCertificate), FBytes, FStartIndex, FCount, FPwd);
				entry.SetKind(1);
			} catch (Exception ) {
				try {
					LoadCSR(entry.FRequest,FBytes,FStartIndex,FCount);
					entry.SetKind(2);
				} catch (Exception ) {
				}
				if ((entry.GetKind()==0)) throw;
			}
		}

		public static void LoadCRL(TElCertificateRevocationList Crl, string URL, SocketSettingsStore SocketSettings, ProxyOptions ProxySettings, TlsSettingsData TLSSettings) {
			// Any string containing "://" is treated as a URL; everything else is opened as a
			// local file path.
			if (SBStrUtils.__Global.StringIndexOf(URL,"://")>=0) {
				//HTTP or HTTPS url, probably
				string lowerUrl;
				lowerUrl = SBStrUtils.__Global.StringToLower(URL);

				if (!(SBStrUtils.__Global.StringStartsWith(lowerUrl,"http")))
					ValueUtilities.ThrowWithCode(1048577,"Only HTTP and HTTPS CRL endpoints are supported");
				try {
					using (TElHTTPSClient client = new TElHTTPSClient(null)) {
						HttpProxyConfigurator.ApplySettings(client, SocketSettings, ProxySettings, TLSSettings);

						using (MemoryStream output = new MemoryStream()) {
							client.OutputStream = output;
							int status;
							status = client.Get(URL);
							// Only statuses 200 to 210 count as success; for example, a 404 raises
							// an error whose message includes the status.
							if ((status>=200) && (status<=210)) {
								// Writing the body left the position at the end, so it is rewound
								// before the CRL is parsed from the same stream.
								output.Position = 0;
								status = Crl.LoadFromStream(client.OutputStream);
								if (status!=0) ValueUtilities.ThrowWithCode(status,"Failed to load the CRL");
							}
							else
								ValueUtilities.ThrowError("Failed to load the CRL: HTTP request returned " + ValueUtilities.IntToString(status));
						} //using
					} //using
				}
				catch(Exception ex) {
					// Every failure inside the try, including the load and status errors above, is
					// rethrown with this wrapping message.
					StreamUtils.ThrowWithMessage(ex,"Failed to download or process the CRL");
				}
			}
			else {
				bool loaded;
				loaded = false;
				// The file is first parsed as binary; a failure only clears the flag so that PEM
				// can be tried next.
				using (Stream stream = ValueUtilities.OpenFileRead(URL)) {
					if (Crl.LoadFromStream(stream)==0)
						loaded = true;
				}

				if (!(loaded)) {
					// A fresh stream is opened so that the PEM parse starts at the beginning of
					// the file, not where the binary attempt stopped.
					using (Stream pemStream = ValueUtilities.OpenFileRead(URL)) {
						if (Crl.LoadFromStreamPEM(pemStream,"")==0)
							loaded = true;
					}

					if (!(loaded))
						ValueUtilities.ThrowWithCode(28311564,"Unsupported CRL format");
				}
			}
		}

		public static void LoadCRL(TElCertificateRevocationList Crl, byte[] Bytes, int StartIndex, int Count) {
			int format = 0;
			// Format 1 is loaded as binary with the original offsets and format 2 as PEM from a
			// copied slice. Any other value forces a nonzero result.
			format = TElCertificateRevocationList.DetectCRLFileFormat(ByteArrayHelper.Slice(Bytes,StartIndex,Count));
			int result;
			if (format==1)
				result = Crl.LoadFromBuffer(Bytes,StartIndex,Count);
			else 
				if (format==2)
					result = Crl.LoadFromBufferPEM(ByteArrayHelper.Slice(Bytes,StartIndex,Count),"");
				else
					result = 8705;
			// Every nonzero result, including a code from the loader itself, is reported under the
			// same unsupported-format code.
			if (result!=0) ValueUtilities.ThrowWithCode(28311564,"Unsupported CRL format");
		}

		public static void LoadCRL(TElCertificateRevocationList Crl, Stream Stream) {
			int format;
			// Detection and loading use the same stream object, so both work from its current
			// position.
			format = TElCertificateRevocationList.DetectCRLFileFormat(Stream);
			
			int result;
			if (format==1)
				result = Crl.LoadFromStream(Stream);
			else 
				if (format==2)
					result = Crl.LoadFromStreamPEM(Stream,"");
				else
					result = 8705;
			if (result!=0) ValueUtilities.ThrowWithCode(28311564,"Unsupported CRL format");
		}

		public static void LoadOCSP(TElOCSPResponse Ocsp, string URL) {
			// Only local files are handled; any "://" address raises a not-supported error.
			if (SBStrUtils.__Global.StringIndexOf(URL,"://")>=0)
				//HTTP or HTTPS url, probably
				ValueUtilities.ThrowNotSupported();
			else {
				byte[] data = null;
				using (Stream fileStream = ValueUtilities.OpenFileRead(URL)) {
					// The array is sized to the whole file length and filled by one Read call
					// before being parsed as a buffer.
					data = ValueUtilities.ResizeBytes(data,(int)fileStream.Length);
					((System.IO.Stream)fileStream).Read(data,0,(data!=null) ? data.Length : 0);
				}
				LoadOCSP(Ocsp,data,0,(data!=null) ? data.Length : 0);
			}
		}

		public static void LoadOCSP(TElOCSPResponse Ocsp, byte[] Bytes, int StartIndex, int Count) {
			// No return code is checked here, so only exceptions from Load reach the caller.
			Ocsp.Load(Bytes,StartIndex,Count);
		}

		public static void LoadOCSP(TElOCSPResponse Ocsp, Stream Stream) {
			byte[] data = null;
			// Stream.Length must be available, so the stream has to support seeking. The data is
			// read from its current position.
			data = ValueUtilities.ResizeBytes(data,(int)Stream.Length);
			Stream.Read(data,0,(data!=null) ? data.Length : 0);
			LoadOCSP(Ocsp,data,0,(data!=null) ? data.Length : 0);
		}

		public static void LoadCSR(TElCertificateRequest Req, string Path) {
			int format = 0;
			// The format is detected from the path before the file is opened again for reading.
			// Format 1 is read as binary and format 2 as PEM.
			format = TElCertificateRequest.DetectCertReqFileFormat(Path);
			using (Stream requestStream = StreamUtils.OpenReadStream(Path)) {
				switch (format) {
					case 1:
						Req.LoadFromStream(requestStream);
						break;
					case 2:
						Req.LoadFromStreamPEM(requestStream);
						break;
					default:
						ValueUtilities.ThrowWithCode(28311573,"Unsupported certificate or certificate request format");
						break;
				} //switch
			} //using
		}

		public static void LoadCSR(TElCertificateRequest Req, byte[] Bytes, int StartIndex, int Count) {
			// The range is first parsed as binary. If that throws, it is parsed as PEM, and a PEM
			// failure propagates to the caller.
			try {
				Req.LoadFromBuffer( ByteArrayHelper.Slice(Bytes,StartIndex,Count));
			} catch (Exception ) {
				Req.LoadFromBufferPEM( ByteArrayHelper.Slice(Bytes,StartIndex,Count));
			}
		}
		public static void LoadCSR(TElCertificateRequest Req, Stream Stream) {
			// Unlike the buffer overload, this one picks the parser by detection instead of trying
			// binary first. An undetected format raises the unsupported-format error.
			switch (TElCertificateRequest.DetectCertReqFileFormat(Stream)) {
				case 1:
					Req.LoadFromStream(Stream);
					break;
				case 2:
					Req.LoadFromStreamPEM(Stream);
					break;
				default:
					ValueUtilities.ThrowWithCode(28311573,"Unsupported certificate or certificate request format");
					break;
			} //switch
		}

		public static void LoadPrivateKey(TElX509Certificate Cert, byte[] KeyBytes, int KeyStartIndex, int KeyCount, string Password) {
			int ret;
			// Only the key is loaded into the existing certificate object, with the same
			// code-to-exception rule as the certificate loaders.
			ret = Cert.LoadKeyFromBufferAuto(KeyBytes,KeyStartIndex,KeyCount,Password);
			if (ret!=0) ValueUtilities.ThrowWithCode(ret,"Failed to load the private key");
		}
		public static void LoadPrivateKey(TElX509Certificate Cert, string KeyFile, string Password) {
			int ret;
			ret = Cert.LoadKeyFromFileAuto(KeyFile,Password);
			if (ret!=0) ValueUtilities.ThrowWithCode(ret,"Failed to load the private key");
		}
		public static void LoadPrivateKey(TElX509Certificate Cert, Stream KeyStream, string Password) {
			int ret;
			ret = Cert.LoadKeyFromStreamAuto(KeyStream,Password,0);
			if (ret!=0) ValueUtilities.ThrowWithCode(ret,"Failed to load the private key");
		}

	}
}
