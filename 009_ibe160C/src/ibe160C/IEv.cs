/*
 * Imports a trust-service status list given as a file, literal XML text or a URL. Each service's
 * X509 certificates are wrapped as CertificateObject entries and appended both to the service and
 * to a caller's list. The class also checks a certificate's expiry and chain against trusted CAs,
 * and writes a certificate's bytes to a temporary file. The static entry i resolves the source
 * text, creates an instance, sets the source with T and then calls C, which records providers on
 * that instance.
 */
using System;
using System.IO;
using System.Security.Cryptography.X509Certificates;

namespace ibe160C {
	internal sealed class IEv {
		/// <summary>
		/// Source handed to the XML reader by C; empty after b().
		/// </summary>
		private String pathOrLocation;
		/// <summary>
		/// Providers collected by C; never cleared except through b().
		/// </summary>
		private EngineArrayList trustedTSPs;

		public IEv() {
			this.b();
		}

		/// <summary>
		/// Resets both fields. The constructor calls it, so a reused instance can be emptied the
		/// same way.
		/// </summary>
		public void b() {
			this.pathOrLocation = "";
			this.trustedTSPs = new EngineArrayList();
		}

		public void T(string pathOrLocation) {
			this.pathOrLocation = pathOrLocation;
		}

		public void b(IEf tsp) {
			this.trustedTSPs.Add(tsp);
		}

		/// <summary>
		/// The walk uses 1-based positions in the path strings, nesting provider, service and
		/// certificate. allCAList only grows, so calling this twice appends every certificate again
		/// and duplicates are kept.
		/// </summary>
		public void C(EngineArrayList allCAList) {
			XmlDocumentReader xmlElem = new XmlDocumentReader(null, new object());
			xmlElem.Qr(true);
			xmlElem.Qe(this.pathOrLocation);
			String tspListPath = "/TrustServiceStatusList/TrustServiceProviderList/";
			xmlElem.QD(tspListPath);
			int tspCount = xmlElem.oR();
			int tspPos = 1;
			while (tspPos <= tspCount) {
				String tspPath = tspListPath + "[" + tspPos + "]/";
				IEf tsp = new IEf();
				tsp.A(xmlElem.QJ(tspPath + "TSPInformation/TSPName/Name").QX());
				tsp.w(xmlElem.QJ(tspPath + "TSPInformation/TSPTradeName/Name").QX());
				tsp.m(xmlElem.QJ(tspPath + "TSPInformation/TSPAddress/ElectronicAddress/URI").QX());

				String tspServicesPath = tspPath + "TSPServices/";
				xmlElem.QD(tspServicesPath);
				int tspServiceCount = xmlElem.oR();
				int tspServicePos = 1;
				while (tspServicePos <= tspServiceCount) {
					String tspServicePath = tspServicesPath + "[" + tspServicePos + "]/";
					IEA tspService = new IEA();
					tspService.P(xmlElem.QJ(tspServicePath + "ServiceInformation/ServiceName/Name").QX());
					String certPath = tspServicePath + "ServiceInformation/ServiceDigitalIdentity/";
					xmlElem.QD(certPath);
					int count = xmlElem.oR();
					int certPos = 1;
					while (certPos <= count) {
						String identityPath = certPath + "[" + certPos + "]/";
						String certData = xmlElem.QJ(identityPath + "X509Certificate").QX();
						// The XML holds bare certificate text, so PEM header and footer lines are
						// added around it before the CertificateObject is built.
						certData = "-----BEGIN CERTIFICATE-----\r\n" + certData + "\r\n-----END CERTIFICATE-----";
						CertificateObject cert = new CertificateObject(9, certData, "", "*");
						tspService.y(cert);
						allCAList.Add(cert);
						certPos++;
					}
					tsp.d(tspService);
					tspServicePos++;
				}
				this.b(tsp);
				tspPos++;
			}
		}

		/// <summary>
		/// A null certificate or an empty trusted list skips every check and returns silently. A
		/// nonzero pC result raises 690 before the chain is examined.
		/// </summary>
		public static void U(CertificateObject cert, EngineArrayList trustedCAs) {
			if (cert == null) {
				return;
			} else {
				if (trustedCAs.j() == 0) {
					return;
				}
			}

			if (cert.pC() != 0) {
				throw new EdiEngineException(690, "The certificate is expired.");
			}
			isTrustedAuthority(cert, trustedCAs);
		}

		/// <summary>
		/// Blank input returns at once, and the charset defaults to ISO-8859-1. An existing file is
		/// read as text. Every failure, including the 303 and empty-data errors raised here, is
		/// rewrapped as 691.
		/// </summary>
		public static void i(string filenameOrLocation, EngineArrayList allCAList, string charset, int revocationCheck) {
			if (filenameOrLocation == null || filenameOrLocation.Trim().Length == 0) {
				return;
			}

			if (charset == null || charset.Trim().Length == 0) {
				charset = "ISO-8859-1";
			}

			try {
				if (new FilePath(filenameOrLocation).v()) {
					filenameOrLocation = readFileAsText(filenameOrLocation, charset);
				} else {
					// A missing file is only an error when the text looks like a plain path:
					// "C:\certs\tl.xml" throws 303, but a URL or XML text containing "<" passes
					// through.
					if (isPathValid(filenameOrLocation)) {
						throw new EdiEngineException(303, "Could not find file '" + filenameOrLocation + "'.");
					}
				}

				if (Pb.Dp(filenameOrLocation)) {
					throw new EdiEngineException(0, "The trusted certificates data is empty.");
				}

				String text = Pb.W(filenameOrLocation, 0, 10).ToLower();
				if (text.StartsWith("http://") || text.StartsWith("https://")) {
					filenameOrLocation = downloadFileAsText(filenameOrLocation, charset, revocationCheck);
				}

				IEv trustedList = new IEv();
				trustedList.T(filenameOrLocation);
				trustedList.C(allCAList);
			} catch (Exception e) {
				throw new EdiEngineException(e, 691, "Failed to import trusted certificates : " + EdiEngineException.G(e));
			}
		}

		/// <summary>
		/// A blank requestedBy becomes "*". For type 8 the cert string doubles as the requested
		/// name, so the file is named after its last path part. Other types get a generated path
		/// with a unique suffix.
		/// </summary>
		public static string M(string cert, int certType, string requestedBy, string tmpPath, Object tmpDirMutex) {
			if (requestedBy == null || requestedBy.Trim().Length == 0) {
				requestedBy = "*";
			}

			CertificateObject x509 = new CertificateObject(certType, cert, "", requestedBy);
			byte[] certBytes = x509.pm();
			string filename = "";
			if (certType == 8) {
				filename = IEl.o(tmpPath, cert, tmpDirMutex);
			} else {
				filename = IEl.o(tmpPath, "", tmpDirMutex);
			}

			FileOutputStream fileStream = null;
			try {
				fileStream = new FileOutputStream(filename);
				fileStream.cz(certBytes);
				fileStream.EX();
			} catch (IOException e) {
				throw new EdiEngineException((Exception)e);
			} finally {
				if (fileStream != null) {
					try {
						fileStream.EV();
					} catch (IOException e) {
					}
				}
			}

			return filename;
		}

		/// <summary>
		/// The charset from i decides how the raw bytes become text.
		/// </summary>
		private static string readFileAsText(string filename, string charset) {
			FileInputStream fis = null;
			try {
				FilePath file = new FilePath(filename);
				fis = new FileInputStream(filename);
				Byte[] data = new Byte[file.b()];
				fis.ca(data);
				return System.Text.Encoding.GetEncoding(charset).GetString(data, 0, data.Length);
			} finally {
				if (fis != null) {
					try {
						fis.EV();
					} catch (IOException e) {
					}
				}
			}
		}

		/// <summary>
		/// revocationCheck is passed on unchanged to the HTTP client before the request.
		/// </summary>
		private static string downloadFileAsText(string url, string charset, int revocationCheck) {
			HttpClientBase smartFxr = new HttpClientBase(null, new object());
			smartFxr.kQ(revocationCheck);
			smartFxr.C(url);
			Byte[] data = smartFxr.jA();
			return System.Text.Encoding.GetEncoding(charset).GetString(data, 0, data.Length);
		}

		/// <summary>
		/// Returns false for text over 256 characters, for a URL scheme, or for any wildcard or
		/// reserved character. i uses the result only to decide whether a missing file is an error.
		/// </summary>
		private static bool isPathValid(String path) {
			if (path.Length > 256) {
				return false;
			} else {
				String[] patterns = {
						"http://",
						"https://",
						"*",
						"?",
						"\"",
						"<",
						">",
						"|"
				};
				for (int i = 0; i < patterns.Length; i++) {
					if (path.Contains(patterns[i])) {
						return false;
					}
				}
				return true;
			}
		}

		/// <summary>
		/// The trusted CAs go only into ExtraStore, so Build can succeed through them or through
		/// the machine store. The chain's certificates are then matched against the trusted CAs'
		/// thumbprints as a separate step. Every failure, including the ones thrown here, is
		/// rewrapped as error 690 with only the message kept.
		/// </summary>
		private static void isTrustedAuthority(CertificateObject cert, EngineArrayList trustedCAs) {
			try {
				X509Certificate2 cert2 = getX509Cert(cert);
				X509Chain chain = new X509Chain(false);
				EngineArrayList allCAList = new EngineArrayList();
				for (int i = 0; i < trustedCAs.Count; i++) {
					X509Certificate2 tc = getX509Cert((CertificateObject)trustedCAs.T(i));
					chain.ChainPolicy.ExtraStore.Add(tc);
					allCAList.Add(tc.Thumbprint);
				}

				// Revocation is checked online for the end certificate only, and an unknown status
				// is ignored. AllowUnknownCertificateAuthority keeps an untrusted root from
				// failing Build, leaving the thumbprint match to decide.
				chain.ChainPolicy.RevocationMode = X509RevocationMode.Online;
				chain.ChainPolicy.RevocationFlag = X509RevocationFlag.EndCertificateOnly;
				chain.ChainPolicy.VerificationFlags = X509VerificationFlags.AllowUnknownCertificateAuthority | X509VerificationFlags.IgnoreEndRevocationUnknown;
				if (!chain.Build(cert2)) {
					throw new EdiEngineException(690, "Failed to build certificate chain.");
				}

				// A match with any chain element counts, not only the root; the root is used only
				// in the error text.
				if (chain.ChainElements.Count > 0) {
					X509Certificate2 root = chain.ChainElements[chain.ChainElements.Count - 1].Certificate;
					bool isTrusted = false;
					for (int i = 0; i < allCAList.Count && !isTrusted; i++) {
						String tc = (String)allCAList.T(i);
						foreach (X509ChainElement element in chain.ChainElements) {
							if (String.Equals(element.Certificate.Thumbprint, tc, StringComparison.OrdinalIgnoreCase)) {
								isTrusted = true;
								break;
							}
						}
					}

					if (!isTrusted) {
						throw new EdiEngineException(690, "Certificate chain verification failed. The root certificate is not trusted: \"" + root.Issuer + "\"");
					}
				}

				return;
			} catch (Exception e) {
				throw new EdiEngineException(690, e.Message);
			}
		}

		/// <summary>
		/// A native handle is preferred, and exceptions while fetching it are ignored. Without one,
		/// types 2, 11, 6, 8 and 13 pass their bytes through Pb.Dj before loading, and other types
		/// load the bytes directly.
		/// </summary>
		private static X509Certificate2 getX509Cert(CertificateObject cert) {
			IntPtr handle = IntPtr.Zero;
			try {
				handle = cert.xI();
			} catch (Exception e) {
				// ignore
			}

			if (handle != IntPtr.Zero) {
				return new X509Certificate2(handle);
			}

			byte[] certData = cert.T();
			int certType = cert.r();
			String password = cert.b();
			if (certType == 2 ||
					certType == 11 ||
					certType == 6 ||
					certType == 8 ||
					certType == 13) {
				return new X509Certificate2(Pb.Dj(certData), password);
			} else {
				return new X509Certificate2(certData, password);
			}
		}
	}
}
