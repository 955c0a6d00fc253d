/*
 * Runs a signing server for distributed-cryptography requests. It takes request text in D (XML,
 * JSON or base64), opens a certificate storage chosen by configuration (memory, file, OS system
 * store or PKCS#11 token), and lets the X.509 and CMS operation handlers find a signing
 * certificate and produce the response text in ekn. Callbacks from the DC server, the two
 * request-signature handlers, the two operation handlers and the TSP and HTTPS clients are routed
 * to protected members. Those members either record values in shared fields or forward them to
 * eventSink, so the host can supply passwords, key secrets, search criteria, external signatures,
 * timestamps and TLS decisions. rK resets the per-request state, calls BeginProcess, then t(),
 * DU() and A(), then one or more EndProcess passes, and releases the storage through r() whatever
 * the outcome.
 */
using System;
using System.IO;
using System.Security;

namespace sbx220k
{
	/// <summary>
	/// Derives from Hu. It overrides aF and m for named configuration values, DG for teardown and
	/// DS for the shared Kx.G descriptor.
	/// </summary>
	public class bRW : Hu
	{
		/// <summary>
		/// Assigned only in w, and only when the owner is a bRT. Every call on it in this class is
		/// guarded by a null check, so without a sink the events are skipped and their by-reference
		/// defaults stay as they are.
		/// </summary>
		private bRT eventSink;
		/// <summary>
		/// Parses each request and dispatches it to the PKCS#1 and PSK request-signature handlers
		/// and the X.509 and CMS operation handlers registered in the constructor.
		/// </summary>
		protected SBDCServer.TElDCStandardServer ejp;
		protected SBDCServer.TElDCServerPKCS1RequestSignatureHandler ejq;
		protected SBDCServer.TElDCServerPSKRequestSignatureHandler ejr;
		protected SBDCPKI.TElDCX509SignOperationHandler ejs;
		protected SBDCCMS.TElDCCMSSignOperationHandler ejt;
		/// <summary>
		/// rK, n and t(Stream) compare eju.r() with 1, 2, 3 and 4 to pick the output encoding (4
		/// gives JSON), the remote-signing start mode and how data is wrapped for external signing.
		/// eju.k() feeds ExternalHashCalculation.
		/// </summary>
		protected ZG eju;
		/// <summary>
		/// Request handle returned by BeginProcess. It is reused by every EndProcess pass in rK and
		/// released in rK's outer finally.
		/// </summary>
		protected SBDCServer.TElDCServerRequest ejv;
		/// <summary>
		/// Storage opened by t(), by way of J(path), h(location), A(location) or b(cert). r()
		/// releases it and sets it to null.
		/// </summary>
		protected SBCustomCertStorage.TElCustomCertStorage ejw;
		/// <summary>
		/// When non-null, DU and X use it in place of ejw, and t() returns at once without loading
		/// anything.
		/// </summary>
		protected SBCustomCertStorage.TElCustomCertStorage ejx;
		/// <summary>
		/// Copied to RequireDefinedSignCert on both operation handlers by A(). It can be read and
		/// written under the name "RequireDefinedSignCert".
		/// </summary>
		protected bool ejy;
		/// <summary>
		/// Format code from DetectCertFileFormat, set only after a file storage loads without
		/// error.
		/// </summary>
		protected int ejz;
		/// <summary>
		/// Created together with a PKCS#11 storage and always released and nulled together with
		/// ejw.
		/// </summary>
		protected SBCryptoProvPKCS11.TElPKCS11CryptoProvider eka;
		/// <summary>
		/// Storage type used by the last t() call: "memory", or the prefix text taken from j.
		/// </summary>
		protected string ekb;
		protected string j;
		/// <summary>
		/// ekc, ekd, s, eke and i receive the DataURL, GoURL, SessionID, Token and PKCS11Libraries
		/// request parameters, and aF exposes them.
		/// </summary>
		protected string ekc;
		protected string ekd;
		protected string s;
		protected string eke;
		protected string i;
		/// <summary>
		/// When it holds a certificate, t() builds a memory storage from it instead of parsing j.
		/// </summary>
		protected ZR ekf;
		/// <summary>
		/// ekg is the owned list. ekh is either ekg or null, and its certificates are added to a
		/// memory storage built by b(cert).
		/// </summary>
		protected ZL ekg;
		protected ZL ekh;
		/// <summary>
		/// Preset password. When non-empty, J(purpose, source) returns it without raising U.
		/// </summary>
		protected string eki;
		/// <summary>
		/// Storage permission flags. All start true and are overwritten by the Allow*Storage
		/// request parameters. t() checks ekj for "system", ekm for "file" and ekl for "pkcs11".
		/// </summary>
		protected bool ekj;
		protected bool ekk;
		protected bool ekl;
		protected bool ekm;
		/// <summary>
		/// Request text that rK processes. rK rejects an empty value before doing anything else.
		/// </summary>
		protected string D;
		/// <summary>
		/// Response text, filled by t(Stream) or, on the external path, by the T hook.
		/// </summary>
		protected string ekn;
		/// <summary>
		/// eko set to 2 means D is base64-decoded before parsing. ekp set to 2 means the response
		/// is base64-encoded.
		/// </summary>
		protected int eko;
		protected int ekp;
		protected string ekq;
		/// <summary>
		/// Working search criteria. ekr is the common name, eks the key ID, eku the key usage and
		/// ekv the fingerprint. ekt holds the key ID reported by the PSK handler, which takes
		/// precedence over eks in K and x.
		/// </summary>
		protected string ekr;
		protected string eks;
		protected string ekt;
		protected string eku;
		/// <summary>
		/// ekw to elb are preset criteria. rK copies each non-empty preset over the working value
		/// at the start of every request.
		/// </summary>
		protected string ekv;
		protected string ekw;
		protected string ekx;
		protected string eky;
		protected string ekz;
		/// <summary>
		/// Store type label. It only feeds the criteria text built by BuildSearchCriteriaText.
		/// </summary>
		protected string ela;
		protected string elb;
		protected string elc;
		/// <summary>
		/// Scheme parameters ("SchemeParams"). Zm.oS(eld) in K can force PSS or PKCS1 for CMS
		/// requests.
		/// </summary>
		protected string eld;
		/// <summary>
		/// ele, elf, jG and jj are the signature policy OID, policy hash algorithm, policy hash and
		/// policy URI that b applies to the CMS signature.
		/// </summary>
		protected string ele;
		protected string elf;
		/// <summary>
		/// jK holds the request hash algorithm name. jV holds "InputIsHash=...;Scheme=..." and js
		/// holds a PSS parameter suffix. jV and js are always passed concatenated as pars.
		/// </summary>
		protected string jG;
		protected string jj;
		protected string jK;
		protected string jV;
		protected string js;
		/// <summary>
		/// elg means PSS was chosen, elh means the request fixed the PSS parameters, and eli means
		/// the handlers run in remote signing mode.
		/// </summary>
		protected bool elg;
		protected bool elh;
		protected bool eli;
		/// <summary>
		/// jo is the CMS fingerprint algorithm. ji is the timestamp hash algorithm and jx the
		/// timestamp request policy OID.
		/// </summary>
		protected string jo;
		protected string ji;
		protected string jx;
		/// <summary>
		/// Option bit mask. 1 drops the request-signature requirement, 2 refuses X.509 operations,
		/// 4 refuses CMS operations, 8 forces jD as the timestamp URL, 16 ignores the request
		/// signing time, 32 ignores the request PKCS#7 settings and 64 always timestamps.
		/// </summary>
		protected int elj;
		/// <summary>
		/// Default timestamp URL. It is also the URL reported with virtual timestamp requests in L.
		/// </summary>
		protected string jD;
		protected SBHTTPTSPClient.TElHTTPTSPClient elk;
		protected SBTSPClient.TElFileTSPClient ell;
		protected SBHTTPSClient.TElHTTPSClient elm;
		/// <summary>
		/// Passed to bqT.J together with elm before each HTTP timestamp client is returned, and to
		/// the Ze constructor.
		/// </summary>
		protected IS eln;
		protected IC elo;
		protected IG elp;
		protected Ze elq;
		/// <summary>
		/// elr is the owned list. els is either elr or null, and its contents are loaded into elt
		/// when a TLS server certificate is accepted.
		/// </summary>
		protected ZL elr;
		protected ZL els;
		/// <summary>
		/// List passed to bqR.e with the TLS server certificate being validated.
		/// </summary>
		protected ZL v;
		/// <summary>
		/// Client certificate storage handed to the TLS client after a server certificate is
		/// accepted.
		/// </summary>
		protected SBCustomCertStorage.TElMemoryCertStorage elt;
		/// <summary>
		/// Records whether the TLS server asked for a client certificate. aF reads the TLS* values
		/// from it.
		/// </summary>
		protected Hm elu;

		/// <summary>
		/// Loads a certificate file into a new memory storage, chosen by DetectCertFileFormat.
		/// Format 1 loads one certificate, 2 PEM, 3 PFX and 4 PKCS#7. PEM and PFX ask for a
		/// password through J(purpose, source), and any other format goes to jV.n with 0x1100004.
		/// </summary>
		protected void J(string path)
		{
			ejw = new SBCustomCertStorage.TElMemoryCertStorage(null);
			try
			{
				int format = SBX509.TElX509Certificate.MetaClass.Instance.DetectCertFileFormat(path);
				int result = 0;
				switch (format)
				{
					case 1:
					{
						SBX509.TElX509Certificate cert = new SBX509.TElX509Certificate(null);
						try
						{
							// An empty password is passed here, so password-protected single files
							// cannot be opened on this path.
							result = cert.LoadFromFileAuto(path, "");
							if (result == 0)
								ejw.Add(cert, false);
							else
								sbx220k.jV.n(0x1100004, "Unsupported certificate storage format");
						}
						finally
						{
								// The local certificate object is handed to jV.p after the Add,
								// whether or not loading succeeded.
								object obj = cert;
								sbx220k.jV.p(ref obj);
								cert = (SBX509.TElX509Certificate)(obj);
						}
						break;
					}
					case 2:
					{
						string password = J("Read password for PEM file", path);
						{
							Stream stream = sbx220k.jV.jD(path);
							try
							{
								result = ejw.LoadFromStreamPEM(stream, password, 0);
							}
							finally
							{
									object obj = stream;
									sbx220k.jV.p(ref obj);
									stream = (Stream)(obj);
							}
						}
						break;
					}
					case 3:
					{
						string password = J("Read password for PFX file", path);
						{
							Stream stream = sbx220k.jV.jD(path);
							try
							{
								result = ejw.LoadFromStreamPFX(stream, password, 0);
							}
							finally
							{
									object obj = stream;
									sbx220k.jV.p(ref obj);
									stream = (Stream)(obj);
							}
						}
						break;
					}
					case 4:
					{
						{
							Stream stream = sbx220k.jV.jD(path);
							try
							{
								result = ejw.LoadFromStreamPKCS7(stream, 0);
							}
							finally
							{
									object obj = stream;
									sbx220k.jV.p(ref obj);
									stream = (Stream)(obj);
							}
						}
						break;
					}
					default:
					{
						sbx220k.jV.n(0x1100004, "Unsupported certificate storage format");
						break;
					}
				}
				// A nonzero load result goes to jV.n with the loader's code, so ejz and ela are
				// assigned only when it is zero.
				if (result != 0)
					sbx220k.jV.n(result, "Failed to load the certificate storage");
				ejz = format;
				ela = "file";
			}
			catch (jP)
			{
				{
					// On failure the half-built storage goes to jV.p and ejw takes back whatever
					// the ref holds. jP is rethrown as is, and any other exception goes to Hf.b
					// with the storage message.
					object storage = ejw;
					sbx220k.jV.p(ref storage);
					ejw = (SBCustomCertStorage.TElCustomCertStorage)(storage);
				}
				throw;
			}
			catch (Exception ex)
			{
				{
					object storage = ejw;
					sbx220k.jV.p(ref storage);
					ejw = (SBCustomCertStorage.TElCustomCertStorage)(storage);
				}
				Hf.b(ex, "Failed to load the certificate storage");
			}
		}

		/// <summary>
		/// Opens an OS certificate store. The URL user part picks the access type: empty or
		/// "currentuser", "localmachine" or "currentservice". Any other user goes to jV.n with
		/// 0x1100006. Query keys store, cn, keyid, keyusage and fingerprint set the store name and
		/// the URL-decoded search criteria.
		/// </summary>
		protected void h(string location)
		{
			string protocol = null;
			string user = null;
			string password = null;
			string host = null;
			string path = null;
			string anchor = null;
			string parameters = null;
			ushort port = 0;
			// The scheme is prefixed so that ParseURL can split user, host, path and parameters
			// out of the bare location.
			SBStrUtils.__Global.ParseURL("system://" + location, true, ref protocol, ref user, ref password, ref host, ref port, ref path, ref anchor, ref parameters);
			SBWinCertStorage.TSBStorageAccessType accessType = SBWinCertStorage.TSBStorageAccessType.atCurrentUser;
			if ((user == "") || (user == "currentuser"))
				accessType = SBWinCertStorage.TSBStorageAccessType.atCurrentUser;
			else
				if (user == "localmachine")
					accessType = SBWinCertStorage.TSBStorageAccessType.atLocalMachine;
				else
					if (user == "currentservice")
						accessType = SBWinCertStorage.TSBStorageAccessType.atCurrentService;
					else
						sbx220k.jV.n(0x1100006, "Unsupported user: " + (user));
			string storeName = "";
			{
				// A part without '=' becomes a key with an empty value. Unknown keys are ignored,
				// and a repeated key keeps its last value.
				string[] parts = SBStrUtils.__Global.StringSplit(parameters, '&', true);
				for (int index = 0, last = ((parts != null) ? parts.Length : 0) - 1;index <= last;index++)
				{
					string key;string value;
					if (!SBStrUtils.__Global.StringSplitPV(parts[index], out key, out value, '='))
					{
						key = parts[index];
						value = "";
					}
					if (key == "store")
						storeName = value;
					else
						if (key == "cn")
							ekr = SBEncoding.__Global.URLDecode(value, false);
						else
							if (key == "keyid")
								eks = SBEncoding.__Global.URLDecode(value, false);
							else
								if (key == "keyusage")
									eku = SBEncoding.__Global.URLDecode(value, false);
								else
									if (key == "fingerprint")
										ekv = SBEncoding.__Global.URLDecode(value, false);
				}
			}
			// With no store key, or an empty one, the "MY" store is used.
			if ((storeName == null) || (storeName.Length == 0))
				storeName = "MY";
			// The store object is created before the try, so the catch blocks always have a
			// storage to release.
			ejw = new SBWinCertStorage.TElWinCertStorage(null);
			try
			{
				((SBWinCertStorage.TElWinCertStorage)ejw).AccessType = accessType;
				((SBWinCertStorage.TElWinCertStorage)ejw).SystemStores.Add(storeName);
				ela = "system";
			}
			catch (jP)
			{
				{
					object storage = ejw;
					sbx220k.jV.p(ref storage);
					ejw = (SBCustomCertStorage.TElCustomCertStorage)(storage);
				}
				throw;
			}
			catch (Exception ex)
			{
				{
					object storage = ejw;
					sbx220k.jV.p(ref storage);
					ejw = (SBCustomCertStorage.TElCustomCertStorage)(storage);
				}
				Hf.b(ex, "Failed to load the certificate storage");
			}
		}

		/// <summary>
		/// Opens a PKCS#11 token. User "" or "user" gives login type 1, and "so" or "admin" gives
		/// 0. Query keys are slot, readonly, deepkeylookup and the four criteria. The URL path
		/// names the module library, and the URL password, or else J, supplies the PIN.
		/// </summary>
		protected void A(string location)
		{
			string protocol = null;
			string user = null;
			string password = null;
			string host = null;
			string path = null;
			string anchor = null;
			string parameters = null;
			ushort port = 0;
			string url = "pkcs11://" + location;
			SBStrUtils.__Global.ParseURL(url, true, ref protocol, ref user, ref password, ref host, ref port, ref path, ref anchor, ref parameters);
			int userType = 1;
			if ((user == "") || (user == "user"))
				userType = 1;
			else
				if ((user == "so") || (user == "admin"))
					userType = 0;
				else
					sbx220k.jV.n(0x1100006, "Unsupported user: " + user);
			int slotIndex = -1;
			bool readOnly = true;
			bool deepKeyLookup = false;
			string query = parameters;
			// A leading '?' is removed, so the first key still matches.
			if (SBStrUtils.__Global.StringStartsWith(query, "?"))
				query = SBStrUtils.__Global.StringSubstring(query, 1);
			{
				string[] parts = SBStrUtils.__Global.StringSplit(query, '&', true);
				for (int index = 0, last = ((parts != null) ? parts.Length : 0) - 1;index <= last;index++)
				{
					string key;string value;
					if (!SBStrUtils.__Global.StringSplitPV(parts[index], out key, out value, '='))
					{
						key = parts[index];
						value = "";
					}
					// Without a slot key, or with one that does not parse, slotIndex stays -1,
					// meaning the first slot with a token present. readonly and deepkeylookup
					// default to true through StrToIntDef(value, 1), so only a value parsing to 0
					// turns them off.
					if (key == "slot")
						slotIndex = SBStrUtils.__Global.StrToIntDef(value, -1);
					else
						if (key == "readonly")
							readOnly = !(SBStrUtils.__Global.StrToIntDef(value, 1) == 0);
						else
							if (key == "cn")
								ekr = SBEncoding.__Global.URLDecode(value, false);
							else
								if (key == "keyid")
									eks = SBEncoding.__Global.URLDecode(value, false);
								else
									if (key == "keyusage")
										eku = SBEncoding.__Global.URLDecode(value, false);
									else
										if (key == "fingerprint")
											ekv = SBEncoding.__Global.URLDecode(value, false);
										else
											if (key == "deepkeylookup")
												deepKeyLookup = !(SBStrUtils.__Global.StrToIntDef(value, 1) == 0);
				}
			}
			// If reading the platform throws, isWindows stays false and the path keeps its leading
			// slash.
			bool isWindows = false;
			try
			{
				isWindows = (System.Environment.OSVersion.Platform == PlatformID.Win32NT) || (System.Environment.OSVersion.Platform == PlatformID.Win32S) || (System.Environment.OSVersion.Platform == PlatformID.Win32Windows) || (System.Environment.OSVersion.Platform == PlatformID.WinCE);
			}
			catch (Exception)
			{
			}
			string dllName;
			// On Windows the path is slash-normalized and one leading separator is removed before
			// the library name is used.
			if (isWindows)
			{
				dllName = path;
				if ((dllName != null) && (dllName.Length > 0))
				{
					dllName = SBStrUtils.__Global.PathNormalizeSlashes(dllName);
					if ((dllName[sbx220k.jV.t()] == '/') || (dllName[sbx220k.jV.t()] == '\\'))
						dllName = SBStrUtils.__Global.StringSubstring(dllName, 1);
				}
			}
			else
				dllName = path;
			// One trailing '/' or '\' is removed from the library name.
			if (((dllName != null) && (dllName.Length > 0)) && ((dllName[dllName.Length - sbx220k.jV.r()] == '/') || (dllName[dllName.Length - sbx220k.jV.r()] == '\\')))
				dllName = SBStrUtils.__Global.StringSubstring(dllName, 0, dllName.Length - 1);
			if (!sbx220k.jV.jh(dllName))
				dllName = SBEncoding.__Global.URLDecode(dllName, false);
			eka = new SBCryptoProvPKCS11.TElPKCS11CryptoProvider();
			ejw = new SBPKCS11CertStorage.TElPKCS11CertStorage(null);
			try
			{
				((SBPKCS11CertStorage.TElPKCS11CertStorage)ejw).CryptoProvider = eka;
				((SBPKCS11CertStorage.TElPKCS11CertStorage)ejw).DLLName = dllName;
				// deepkeylookup ORs bit 2048 into PKCS11Options before Open.
				if (deepKeyLookup)
					((SBPKCS11CertStorage.TElPKCS11CertStorage)ejw).PKCS11Options = ((SBPKCS11CertStorage.TElPKCS11CertStorage)ejw).PKCS11Options | 2048;
				((SBPKCS11CertStorage.TElPKCS11CertStorage)ejw).Open();
				// Example: slotIndex -1 with slot 0 empty and slot 1 holding a token gives slot 1.
				// slotIndex 3 on a two-slot module never matches, so slot stays -1 and the error
				// below is raised.
				int slot = -1;
				for (int index = 0, last = ((SBPKCS11CertStorage.TElPKCS11CertStorage)ejw).Module.SlotCount - 1;index <= last;index++)
				{
					if (((slotIndex == -1) && (((SBPKCS11CertStorage.TElPKCS11CertStorage)ejw).Module.get_Slot(index)).TokenPresent) || (slotIndex == index))
					{
						slot = index;
						break;
					}
				}
				// An explicitly chosen slot must also contain a token, or jV.n gets 0x1100005.
				if ((slot == -1) || (!(((SBPKCS11CertStorage.TElPKCS11CertStorage)ejw).Module.get_Slot(slot)).TokenPresent))
					sbx220k.jV.n(0x1100005, "The slot has not been found or is empty");
				SBPKCS11Base.TElPKCS11SessionInfo session = ((SBPKCS11CertStorage.TElPKCS11CertStorage)ejw).OpenSession(slot, readOnly);
				if ((password == null) || (password.Length == 0))
					password = J("PKCS#11 session", url);
				session.Login(userType, password);
				ela = "pkcs11";
			}
			catch (jP)
			{
				{
					// Both the storage and the provider created for it are released, in that
					// order, before the exception is handled.
					object obj = ejw;
					sbx220k.jV.p(ref obj);
					ejw = (SBCustomCertStorage.TElCustomCertStorage)(obj);
				}
				{
					object obj = eka;
					sbx220k.jV.p(ref obj);
					eka = (SBCryptoProvPKCS11.TElPKCS11CryptoProvider)(obj);
				}
				throw;
			}
			catch (Exception ex)
			{
				{
					object obj = ejw;
					sbx220k.jV.p(ref obj);
					ejw = (SBCustomCertStorage.TElCustomCertStorage)(obj);
				}
				{
					object obj = eka;
					sbx220k.jV.p(ref obj);
					eka = (SBCryptoProvPKCS11.TElPKCS11CryptoProvider)(obj);
				}
				Hf.b(ex, "Failed to load the certificate storage");
			}
		}

		/// <summary>
		/// Wraps one certificate in a new memory storage, then adds each non-null H from ekh. The
		/// ekh certificates are added after the try block, outside the cleanup.
		/// </summary>
		protected void b(SBX509.TElX509Certificate cert)
		{
			ejw = new SBCustomCertStorage.TElMemoryCertStorage(null);
			try
			{
				ejw.Add(cert, true);
				ela = "memory";
			}
			catch (jP)
			{
				{
					object storage = ejw;
					sbx220k.jV.p(ref storage);
					ejw = (SBCustomCertStorage.TElCustomCertStorage)(storage);
				}
				throw;
			}
			catch (Exception ex)
			{
				{
					object storage = ejw;
					sbx220k.jV.p(ref storage);
					ejw = (SBCustomCertStorage.TElCustomCertStorage)(storage);
				}
				Hf.b(ex, "Failed to load the certificate storage");
			}
			if (ekh != null)
			{
				for (int index = 0, last = ekh.get_Count() - 1;index <= last;index++)
					if (ekh.J(index).H != null)
						ejw.Add(ekh.J(index).H, true);
			}
		}

		/// <summary>
		/// Chooses and opens the signing storage. ejx, if set, wins outright; otherwise a
		/// certificate in ekf wins over j.
		/// </summary>
		protected void t()
		{
			if (ejx != null)
				return;
			if ((ekf != null) && (ekf.H != null))
			{
				ekb = "memory";
				b((SBX509.TElX509Certificate)ekf.H);
				return;
			}
			int separator = SBStrUtils.__Global.StringIndexOf(j, "://");
			string storageType;
			string location;
			if (separator >= 0)
			{
				storageType = SBStrUtils.__Global.StringSubstring(j, 0, separator - 0);
				location = SBStrUtils.__Global.StringSubstring(j, separator + 3);
			}
			else
			{
				storageType = "file";
				location = j;
				if ((location == null) || (location.Length == 0))
					storageType = "unspecified";
			}
			// With nothing configured, no storage is opened and ekb keeps its previous value.
			if (SBStrUtils.__Global.StringCompareIgnoreCase(storageType, "unspecified") == 0)
				return;
			// Type names are matched case-insensitively. A type whose permission flag is false is
			// rejected with 0x1100003, the same as an unknown type.
			if ((SBStrUtils.__Global.StringCompareIgnoreCase(storageType, "system") == 0) && (ekj))
				h(location);
			else
				if ((SBStrUtils.__Global.StringCompareIgnoreCase(storageType, "file") == 0) && (ekm))
					J(location);
				else
					if ((SBStrUtils.__Global.StringCompareIgnoreCase(storageType, "pkcs11") == 0) && (ekl))
						A(location);
					else
						sbx220k.jV.n(0x1100003, "Unsupported storage location");
			// ekb keeps the prefix exactly as written in j.
			ekb = storageType;
		}

		/// <summary>
		/// Releases the PKCS#11 storage before its provider. The finally nulls both even if a
		/// release throws, so t() always starts from a clean state.
		/// </summary>
		protected void r()
		{
			try
			{
				if (ejw != null)
				{
					object obj = ejw;
					sbx220k.jV.p(ref obj);
					ejw = (SBCustomCertStorage.TElCustomCertStorage)(obj);
				}
				if (eka != null)
				{
					object obj = eka;
					sbx220k.jV.p(ref obj);
					eka = (SBCryptoProvPKCS11.TElPKCS11CryptoProvider)(obj);
				}
			}
			finally
			{
				ejw = null;
				eka = null;
			}
		}

		/// <summary>
		/// Releases ejx the same way and always leaves it null.
		/// </summary>
		protected void g()
		{
			try
			{
				if (ejx != null)
				{
					object obj = ejx;
					sbx220k.jV.p(ref obj);
					ejx = (SBCustomCertStorage.TElCustomCertStorage)(obj);
				}
			}
			finally
			{
				ejx = null;
			}
		}

		/// <summary>
		/// Both operation handlers always get the same storage, so X.509 and CMS requests search
		/// the same certificates.
		/// </summary>
		protected virtual void DU()
		{
			if (ejx != null)
			{
				ejs.CertStorage = ejx;
				ejt.CertStorage = ejx;
				return;
			}
			ejs.CertStorage = ejw;
			ejt.CertStorage = ejw;
		}

		/// <summary>
		/// Pushes the working criteria to both handlers. It must run after any change to ekr, eks,
		/// eku, ekv or ejy, which is why rK calls it again after R.
		/// </summary>
		protected virtual void A()
		{
			ejs.CertSearchCriteria.CommonName = ekr;
			ejs.CertSearchCriteria.KeyID = eks;
			ejs.CertSearchCriteria.KeyUsage = eku;
			ejs.CertSearchCriteria.Fingerprint = ekv;
			ejs.RequireDefinedSignCert = ejy;
			ejt.CertSearchCriteria.CommonName = ekr;
			ejt.CertSearchCriteria.KeyID = eks;
			ejt.CertSearchCriteria.KeyUsage = eku;
			ejt.CertSearchCriteria.Fingerprint = ekv;
			ejt.RequireDefinedSignCert = ejy;
		}

		/// <summary>
		/// Reports whether some certificate with a private key matches any one criterion; the
		/// criteria are ORed, not ANDed. Checks run in order: common name against ekr, then
		/// fingerprint as an MD5, SHA-1 or SHA-256 string against ekv, then the
		/// SubjectKeyIdentifier bytes against eks, then CheckKeyUsage with eku. With no storage it
		/// returns false.
		/// </summary>
		protected bool X()
		{
			bool found = false;
			SBCustomCertStorage.TElCustomCertStorage storage;
			if (ejx != null)
				storage = ejx;
			else
				storage = ejw;
			if (storage == null)
				return found;
			for (int index = 0, last = storage.Count - 1;index <= last;index++)
			{
				SBX509.TElX509Certificate cert = storage[index];
				if (!cert.PrivateKeyExists)
					continue;
				// Certificates with an empty common name skip this check, and a non-empty one only
				// matches an equal ekr.
				if (!found && !SBStrUtils.__Global.StringIsEmpty(cert.SubjectName.CommonName))
					found = SBStrUtils.__Global.StringEquals(cert.SubjectName.CommonName, ekr);
				if (!found && !SBStrUtils.__Global.StringIsEmpty(ekv))
				{
					// Any of the three digest strings may match. The comparison ignores case.
					string md5 = SBBufferUtils.__Global.DigestToStr128(cert.GetHashMD5(), true);
					string sha1 = SBBufferUtils.__Global.DigestToStr160(cert.GetHashSHA1(), true);
					string sha256 = SBBufferUtils.__Global.DigestToStr256(cert.GetHashSHA256(), true);
					found = SBStrUtils.__Global.StringEquals(md5, ekv, true) || SBStrUtils.__Global.StringEquals(sha1, ekv, true) || SBStrUtils.__Global.StringEquals(sha256, ekv, true);
				}
				if (!found && !SBStrUtils.__Global.StringIsEmpty(eks))
					found = SBStrUtils.__Global.StringEquals(SBBufferUtils.__Global.BinaryToString(cert.Extensions.SubjectKeyIdentifier.Value), eks, true);
				if (!found && !SBStrUtils.__Global.StringIsEmpty(eku))
					found = SBDCServer.__Global.CheckKeyUsage(cert, eku);
				if (found)
					break;
			}
			return found;
		}

		/// <summary>
		/// Returns a password for the given purpose. The eki preset wins; otherwise U is given
		/// one-element arrays to fill. A cancel, no sink, or an empty U yields "".
		/// </summary>
		protected string J(string purpose, string source)
		{
			string password = "";
			bool cancel = false;
			if ((eki != null) && (eki.Length > 0))
				password = eki;
			else
				if (eventSink != null)
				{
					// The one-element arrays stand in for by-reference arguments and are read back
					// after U returns.
					string[] passwordRef = sbx220k.jV.ji(password);
					bool[] cancelRef = sbx220k.jV.js(cancel);
					U(purpose, source, passwordRef, cancelRef);
					password = sbx220k.jV.jx(passwordRef);
					cancel = sbx220k.jV.jo(cancelRef);
				}
			if (cancel)
				password = "";
			return password;
		}

		protected SBTSPClient.TElCustomTSPClient n(string url)
		{
			if ((SBStrUtils.__Global.StringStartsWith(url, "http://", true)) || (SBStrUtils.__Global.StringStartsWith(url, "https://", true)))
			{
				elk.URL = url;
				// Hash algorithm and policy are assigned only when set, so values from an earlier
				// call remain on the shared client.
				if ((ji != null) && (ji.Length > 0))
					elk.HashAlgorithm = Zm.oX(ji);
				if ((jx != null) && (jx.Length > 0))
					elk.ReqPolicy = SBStrUtils.__Global.StrToOID(jx);
				// The HTTPS transport is prepared again on every HTTP request, just before elk is
				// returned.
				bqT.J((SBSimpleSSL.TElCustomSimpleSSLClient)elm, elo, eln, elp);
				az(elm);
				return elk;
			}
			else
				if (SBStrUtils.__Global.StringStartsWith(url, "virtual://", true))
				{
					if ((jx != null) && (jx.Length > 0))
						ell.ReqPolicy = SBStrUtils.__Global.StrToOID(jx);
					if ((ji != null) && (ji.Length > 0))
						Zm.h(ell, url, ji);
					return ell;
				}
				else
					return null;
		}

		/// <summary>
		/// Validates a request-signing certificate against the given storage at the current UTC
		/// time. Only cvOk counts as valid, and the reason code is ignored. The validator is
		/// released even if Validate throws, and valid is then left unassigned.
		/// </summary>
		protected void f(object sender, SBX509.TElX509Certificate cert, SBCustomCertStorage.TElMemoryCertStorage storage, ref bool valid)
		{
			SBCertValidator.TElX509CertificateValidator validator = new SBCertValidator.TElX509CertificateValidator();
			SBX509.TSBCertificateValidity validity = SBX509.TSBCertificateValidity.cvInvalid;
			int reason = 0;
			try
			{
				validator.Validate(cert, storage, true, System.DateTime.UtcNow, ref validity, ref reason);
			}
			finally
			{
				object obj = validator;
				sbx220k.jV.p(ref obj);
			}
			valid = validity == SBX509.TSBCertificateValidity.cvOk;
		}

		/// <summary>
		/// Asks for a PSK key secret through e, which also records keyId in ekt. Without a sink,
		/// keySecret is left unchanged.
		/// </summary>
		protected void B(object sender, string keyId, ref string keySecret)
		{
			if (eventSink != null)
			{
				string[] secretRef = sbx220k.jV.ji(keySecret);
				this.e(keyId, secretRef);
				keySecret = sbx220k.jV.jx(secretRef);
			}
		}

		/// <summary>
		/// The PSK handler reports the matched key ID. K and x then prefer it over eks.
		/// </summary>
		protected void h(object sender, string keyId)
		{
			ekt = keyId;
		}

		/// <summary>
		/// Handles request parameters by comparing each OID's bytes with the UTF-8 bytes of known
		/// names. "neocps" goes only to aP. Every other entry, known or not, is stored when known
		/// and then passed to B with its name and value.
		/// </summary>
		protected void A(object sender, SBRDN.TElRelativeDistinguishedName parameters)
		{
			for (int index = 0, last = parameters.Count - 1;index <= last;index++)
			{
				string value = SBStrUtils.__Global.UTF8ToStr(parameters[index]);
				if (SBBufferUtils.__Global.CompareContent(parameters.get_OIDs(index), SBStrUtils.__Global.StrToUTF8("neocps")))
				{
					if (eventSink != null)
						aP(value);
				}
				else
				{
					if (SBBufferUtils.__Global.CompareContent(parameters.get_OIDs(index), SBStrUtils.__Global.StrToUTF8("SessionID")))
						s = value;
					else
						if (SBBufferUtils.__Global.CompareContent(parameters.get_OIDs(index), SBStrUtils.__Global.StrToUTF8("DataURL")))
							ekc = value;
						else
							if (SBBufferUtils.__Global.CompareContent(parameters.get_OIDs(index), SBStrUtils.__Global.StrToUTF8("GoURL")))
								ekd = value;
							else
								if (SBBufferUtils.__Global.CompareContent(parameters.get_OIDs(index), SBStrUtils.__Global.StrToUTF8("Token")))
									eke = value;
								else
									if (SBBufferUtils.__Global.CompareContent(parameters.get_OIDs(index), SBStrUtils.__Global.StrToUTF8("PKCS11Libraries")))
										i = value;
									else
										if (SBBufferUtils.__Global.CompareContent(parameters.get_OIDs(index), SBStrUtils.__Global.StrToUTF8("AllowFileStorage")))
											ekm = SBStrUtils.__Global.StringEquals(value, "true") || SBStrUtils.__Global.StringEquals(value, "yes");
										else
											if (SBBufferUtils.__Global.CompareContent(parameters.get_OIDs(index), SBStrUtils.__Global.StrToUTF8("AllowTokenStorage")))
												ekl = SBStrUtils.__Global.StringEquals(value, "true") || SBStrUtils.__Global.StringEquals(value, "yes");
											else
												if (SBBufferUtils.__Global.CompareContent(parameters.get_OIDs(index), SBStrUtils.__Global.StrToUTF8("AllowWindowsStorage")))
													ekk = SBStrUtils.__Global.StringEquals(value, "true") || SBStrUtils.__Global.StringEquals(value, "yes");
												else
													if (SBBufferUtils.__Global.CompareContent(parameters.get_OIDs(index), SBStrUtils.__Global.StrToUTF8("AllowOSStorage")))
														ekj = SBStrUtils.__Global.StringEquals(value, "true") || SBStrUtils.__Global.StringEquals(value, "yes");
					if (eventSink != null)
						B(SBStrUtils.__Global.UTF8ToStr(parameters.get_OIDs(index)), value);
				}
			}
		}

		/// <summary>
		/// Runs before each sign operation. It computes jK, refuses operations barred by elj,
		/// builds jV and js for the chosen scheme, then lets FireSignRequest change allow.
		/// </summary>
		protected void K(object sender, byte[] hash, byte[] hashAlgorithm, SBDC.TSBDCRequestedCertificatesOption certificatesOption, SBRDN.TElRelativeDistinguishedName attributes, SBRDN.TElRelativeDistinguishedName signParameters, SBRDN.TElRelativeDistinguishedName customAttributes, SBRDN.TElRelativeDistinguishedName extraAttributes, ref bool allow)
		{
			try
			{
				// If the algorithm lookup throws, the exception is rethrown only when
				// DefaultExceptionHandler returns true; otherwise jK keeps its reset value.
				jK = Zm.oW(SBConstants.__Global.GetAlgorithmByOID(hashAlgorithm, false));
			}
			catch (Exception ex)
			{
				if (SBBaseClasses.__Global.DefaultExceptionHandler(ex, ""))
					throw;
			}
			int operation = -1;
			if (sender is SBDCCMS.TElDCCMSSignOperationHandler)
			{
				// Bit 4 of elj refuses every CMS operation before any state changes or events
				// fire.
				if ((elj & 4) == 4)
				{
					allow = false;
					return;
				}
				operation = 1;
				SBDCDef.TElDCPKCS7SignParameters cmsParams = new SBDCDef.TElDCPKCS7SignParameters();
				try
				{
					cmsParams.LoadFromRDN(signParameters);
					// With external hash calculation the client sends raw data, so InputIsHash=0;
					// otherwise the input is already a hash.
					if (((SBDCCMS.TElDCCMSSignOperationHandler)sender).RemoteSigningParams.ExternalHashCalculation)
						jV = "InputIsHash=0";
					else
						jV = "InputIsHash=1";
					// Example: elj = 0x50 (16 + 64) sets IgnoreRequestSigningTime and
					// AlwaysTimestampSigs and leaves IgnoreRequestPKCS7Settings untouched. Bits 32
					// and 16 only ever set true here. AlwaysTimestampSigs is assigned on every CMS
					// request.
					if ((elj & 32) == 32)
						((SBDCCMS.TElDCCMSSignOperationHandler)sender).IgnoreRequestPKCS7Settings = true;
					if ((elj & 16) == 16)
						((SBDCCMS.TElDCCMSSignOperationHandler)sender).IgnoreRequestSigningTime = true;
					ejt.AlwaysTimestampSigs = (elj & 64) == 64;
					if ((ji != null) && (ji.Length > 0))
						ejt.TspHashAlgorithm = Zm.oX(ji);
					if ((ekq != null) && (ekq.Length > 0))
						((SBDCCMS.TElDCCMSSignOperationHandler)sender).SigningTime = sbx220k.jV.W(ekq);
					// A scheme forced by eld overrides the request. With neither "PSS" nor "PKCS1"
					// there, the request's UsePSS decides.
					string scheme = Zm.oS(eld);
					if (SBStrUtils.__Global.StringEquals(scheme, "PSS", true))
					{
						elg = true;
						jV += ";Scheme=PSS";
					}
					else
						if (SBStrUtils.__Global.StringEquals(scheme, "PKCS1", true))
							jV += ";Scheme=PKCS1";
						else
							if (cmsParams.UsePSS)
							{
								jV += ";Scheme=PSS";
								elg = true;
							}
							else
								jV += ";Scheme=PKCS1";
				}
				finally
				{
						object obj = cmsParams;
						sbx220k.jV.p(ref obj);
						cmsParams = (SBDCDef.TElDCPKCS7SignParameters)(obj);
				}
			}
			else
				if (sender is SBDCPKI.TElDCX509SignOperationHandler)
				{
					// Bit 2 of elj refuses every X.509 operation.
					if ((elj & 2) == 2)
					{
						allow = false;
						return;
					}
					operation = 0;
					SBDCDef.TElDCX509SignParameters x509Params = new SBDCDef.TElDCX509SignParameters();
					try
					{
						x509Params.LoadFromRDN(signParameters);
						jV = "InputIsHash=1";
						// Example: PSS with SaltSize 32, TrailerField 1 and MGFAlgorithm 0 gives
						// js ";SaltSize=32;TrailerField=1". Zero values are left out, and so is
						// MGFAlgorithm 32767.
						if (x509Params.UsePSS)
						{
							jV += ";Scheme=PSS";
							elg = true;
							elh = x509Params.FixedPSSParams;
							js = "";
							if (x509Params.SaltSize > 0)
								js = js + (";SaltSize=" + sbx220k.jV.jE(x509Params.SaltSize));
							if (x509Params.TrailerField > 0)
								js = js + (";TrailerField=" + sbx220k.jV.jE(x509Params.TrailerField));
							if ((x509Params.MGFAlgorithm > 0) && (x509Params.MGFAlgorithm != 32767))
								js = js + (";MGFAlgorithm=" + sbx220k.jV.jE(x509Params.MGFAlgorithm));
						}
						else
							jV += ";Scheme=PKCS1";
					}
					finally
					{
							object obj = x509Params;
							sbx220k.jV.p(ref obj);
							x509Params = (SBDCDef.TElDCX509SignParameters)(obj);
					}
				}
			// For a sender of any other type, operation stays -1 and jV and js keep their current
			// values. The key ID reported by PSK wins over the criteria key ID.
			if (eventSink != null)
			{
				bool[] allowRef = sbx220k.jV.js(allow);
				string foundKeyId = ekt;
				string keyId;
				if ((foundKeyId != null) && (foundKeyId.Length > 0))
					keyId = ekt;
				else
					keyId = eks;
				N(operation, jK, hash, keyId, jV + js, "", allowRef);
				allow = sbx220k.jV.jo(allowRef);
			}
			if (!allow)
				return;
		}

		/// <summary>
		/// Reports a completed signature with the same operation code, key ID choice and pars
		/// string used in K. The data argument is always empty.
		/// </summary>
		protected void x(object sender, byte[] hash, byte[] hashAlgorithm, SBDC.TSBDCRequestedCertificatesOption certificatesOption, SBRDN.TElRelativeDistinguishedName attributes, SBRDN.TElRelativeDistinguishedName signParameters, SBRDN.TElRelativeDistinguishedName customAttributes, SBRDN.TElRelativeDistinguishedName extraAttributes, byte[] signature)
		{
			int operation;
			if (sender is SBDCCMS.TElDCCMSSignOperationHandler)
				operation = 1;
			else
				operation = 0;
			string foundKeyId = ekt;
			string keyId;
			if ((foundKeyId != null) && (foundKeyId.Length > 0))
				keyId = ekt;
			else
				keyId = eks;
			a(operation, jK, hash, keyId, jV + js, "", signature);
		}

		/// <summary>
		/// Remote signing on either handler goes through n with operation -1.
		/// </summary>
		protected virtual void S(object sender, byte[] data, ref byte[] signature)
		{
			signature = n(-1L, data);
		}

		/// <summary>
		/// Runs once the signing certificate is found. Only when PSS was chosen does it derive PSS
		/// settings from the certificate. In remote mode js is replaced from the certificate unless
		/// the request fixed the parameters and supplied a non-empty js.
		/// </summary>
		protected void c(object sender, SBX509.TElX509Certificate cert, SBCustomCertStorage.TElCustomCertStorage storage)
		{
			if (cert == null)
				return;
			if (elg)
			{
				if (!elh)
					Zm.J(cert, eld, jK);
				if (eli && (!elh || ((js == null) || (js.Length == 0))))
					js = Zm.od(cert);
			}
		}

		/// <summary>
		/// Adjusts only the first signature of the prepared CMS message. A message with no
		/// signatures is left untouched.
		/// </summary>
		protected void b(object sender, SBCMS.TElSignedCMSMessage message)
		{
			if (message.SignatureCount <= 0)
				return;
			SBCMS.TElCMSSignature signature = message[0];
			signature.UsePSS = elg;
			if ((jo != null) && (jo.Length > 0))
				signature.FingerprintAlgorithm = Zm.oX(jo);
			// The policy block applies only when a policy OID is set. The hash algorithm is set
			// only together with a hash, and a URI adds a qualifier written at index 0.
			if ((ele != null) && (ele.Length > 0))
			{
				signature.SignaturePolicy.PolicyIdentifier = SBStrUtils.__Global.StrToOID(ele);
				if ((jG != null) && (jG.Length > 0))
				{
					signature.SignaturePolicy.PolicyHash.HashValue = sbx220k.jV.jf(jG);
					if ((elf != null) && (elf.Length > 0))
						signature.SignaturePolicy.PolicyHash.HashAlgorithm = Zm.oX(elf);
				}
				if ((jj != null) && (jj.Length > 0))
				{
					signature.SignaturePolicy.AddQualifier();
					signature.SignaturePolicy[0].QualifierType = SBCMS.TSBSigPolicyQualifierType.spqtURI;
					signature.SignaturePolicy[0].URI = jj;
				}
				signature.SignaturePolicy.Included = true;
			}
		}

		/// <summary>
		/// Picks the timestamp client for CMS. Bit 8 of elj, or an empty URL in the request, uses
		/// jD. handled is set true even when n returns null.
		/// </summary>
		protected void r(object sender, byte[] tspUrl, ref SBTSPClient.TElCustomTSPClient client, ref bool handled)
		{
			string url;
			if (((elj & 8) == 8) || ((tspUrl == null) || (tspUrl.Length == 0)))
				url = jD;
			else
				url = SBStrUtils.__Global.UTF8ToStr(tspUrl);
			client = n(url);
			handled = true;
		}

		protected void L(object sender, Stream request, Stream response, ref bool success)
		{
			byte[] buffer = null;
			string reply = null;
			success = false;
			SBUtils.__Global.SetLength(ref buffer, (int)request.Length);
			request.Position = 0;
			request.Read(buffer, 0, SBUtils.__Global.Length(buffer));
			string requestText = sbx220k.jV.f(buffer, 0, SBUtils.__Global.Length(buffer));
			if (eventSink != null)
			{
				string[] replyRef = sbx220k.jV.ji("");
				bool[] allowRef = sbx220k.jV.js(true);
				eventSink.FireTimestampRequest(jD, requestText, replyRef, allowRef);
				reply = sbx220k.jV.jx(replyRef);
			}
			if ((reply != null) && (reply.Length > 0))
			{
				try
				{
					byte[] replyBytes = sbx220k.jV.jf(reply);
					response.Write(replyBytes, 0, SBUtils.__Global.Length(replyBytes));
					success = true;
				}
				catch (Exception)
				{
				}
			}
		}

		/// <summary>
		/// Validates the TLS server certificate for HTTPS timestamping. Only the leaf, meaning a
		/// certificate with no chain or one equal to its chain's first element, goes through bqR.e
		/// and the host decision. Any other certificate gets cvOk, so acceptance rests on the leaf.
		/// The reason code is not changed.
		/// </summary>
		protected void A(object sender, SBX509.TElX509Certificate cert, ref SBX509.TSBCertificateValidity validity, ref int reason)
		{
			if (!(sender is SBSimpleSSL.TElCustomSimpleSSLClient))
				return;
			SBSimpleSSL.TElCustomSimpleSSLClient client = (SBSimpleSSL.TElCustomSimpleSSLClient)sender;
			elu.eaf = client.ConnectionInfo.ClientAuthRequested;
			if ((cert.Chain != null) ? (cert.Chain[0].Equals(cert)) : (true))
			{
				bqR.e(cert, v, true);
				// The library's verdict is the default, and FireTLSCertValidate can flip it either
				// way.
				bool accept = (validity == SBX509.TSBCertificateValidity.cvOk);
				bool[] acceptRef = sbx220k.jV.js(accept);
				if (eventSink != null)
					eventSink.FireTLSCertValidate(client.RemoteHost, client.RemoteIP, acceptRef);
				if (sbx220k.jV.jo(acceptRef))
				{
					validity = SBX509.TSBCertificateValidity.cvOk;
					// On acceptance elt is refilled from els, or emptied when els is null, and
					// then offered as the client certificate storage.
					if (els != null)
						bqR.y(els, elt, true);
					else
						elt.Clear();
					client.ClientCertStorage = elt;
				}
				else
					validity = SBX509.TSBCertificateValidity.cvInvalid;
			}
			else
				validity = SBX509.TSBCertificateValidity.cvOk;
		}

		/// <summary>
		/// Reads the whole output stream from its start, decodes it as UTF-8, hands it to bqq.ae
		/// with the JSON flag, then stores it in ekn, base64-encoded when ekp is 2.
		/// </summary>
		protected void t(Stream output)
		{
			byte[] buffer = null;
			output.Position = 0;
			buffer = sbx220k.jV.M(buffer, (int)output.Length);
			output.Read(buffer, 0, buffer.Length);
			string response = SBStrUtils.__Global.UTF8ToStr(buffer);
			bqq.ae(response, eju.r() == 4);
			if (ekp == 2)
				ekn = SBEncoding.__Global.Base64EncodeString(response, false);
			else
				ekn = response;
		}

		/// <summary>
		/// Produces a remote signature through FireExternalSign. With no sink, or when eju.r() is
		/// 1, it returns jV.A() without raising the event. For modes 3 and 4 the data is wrapped by
		/// Zm.J and the reply unwrapped by Zm.n. Any exception also yields jV.A().
		/// </summary>
		protected byte[] n(long operation, byte[] data)
		{
			byte[] signature;
			if ((eventSink == null) || (eju.r() == 1))
			{
				signature = sbx220k.jV.A();
				return signature;
			}
			try
			{
				string dataText;
				if ((eju.r() == 3) || (eju.r() == 4))
					dataText = Zm.J(eju, "", jK, jV + js, sbx220k.jV.f(data, 0, SBUtils.__Global.Length(data)));
				else
					dataText = sbx220k.jV.f(data, 0, SBUtils.__Global.Length(data));
				string[] signedRef = sbx220k.jV.ji("");
				a(operation, "", jK, jV + js, dataText, signedRef);
				if ((eju.r() == 3) || (eju.r() == 4))
					signature = sbx220k.jV.jf(Zm.n(eju, sbx220k.jV.jx(signedRef)));
				else
					signature = sbx220k.jV.jf(sbx220k.jV.jx(signedRef));
			}
			catch (Exception)
			{
				signature = sbx220k.jV.A();
			}
			return signature;
		}

		/// <summary>
		/// Empty hook. The response stays "" unless a subclass overrides it, so rK goes on to the
		/// remote-signing pass.
		/// </summary>
		protected virtual void T(string operation, string details, string searchCriteria, string request, string[] response)
		{
		}

		/// <summary>
		/// The numeric operation is not forwarded. The event receives operationId, which n passes
		/// as "".
		/// </summary>
		protected virtual void a(long operation, string operationId, string hashAlgorithm, string pars, string data, string[] signedData)
		{
			if (eventSink != null)
				eventSink.FireExternalSign(operationId, hashAlgorithm, pars, "", data, signedData);
		}

		/// <summary>
		/// Empty hook. Without an override all five values come back "", which clears the working
		/// criteria in rK.
		/// </summary>
		protected virtual void R(string[] commonName, string[] keyId, string[] keyUsage, string[] fingerprint, string[] storeType)
		{
		}

		/// <summary>
		/// ekt is set before the event, so it holds the key ID even when no sink exists.
		/// </summary>
		protected virtual void e(string keyId, string[] keySecret)
		{
			ekt = keyId;
			if (eventSink != null)
				eventSink.FireKeySecretNeeded(keyId, keySecret);
		}

		protected virtual void aP(string parameters)
		{
			if (eventSink != null)
				eventSink.FireCustomParametersReceived(parameters);
		}

		protected virtual void B(string name, string value)
		{
			if (eventSink != null)
				eventSink.FireParameterReceived(name, value);
		}

		protected virtual void N(int operation, string hashAlgorithm, byte[] hash, string keyId, string pars, string data, bool[] allow)
		{
			if (eventSink != null)
				eventSink.FireSignRequest(operation, hashAlgorithm, hash, keyId, pars, data, allow);
		}

		protected virtual void a(int operation, string hashAlgorithm, byte[] hash, string keyId, string pars, string data, byte[] signature)
		{
			if (eventSink != null)
				eventSink.FireSignRequestCompleted(operation, hashAlgorithm, hash, keyId, pars, data, signature);
		}

		/// <summary>
		/// Empty hook. Without an override J returns "" whenever no eki preset exists.
		/// </summary>
		protected virtual void U(string purpose, string source, string[] password, bool[] cancel)
		{
		}

		protected virtual void l(int errorCode, string description)
		{
			if (eventSink != null)
				eventSink.FireError(errorCode, description);
		}

		protected virtual void H(string eventId, string message)
		{
			if (eventSink != null)
				eventSink.FireNotification(eventId, message);
		}

		/// <summary>
		/// Runs first in the constructor, so handlers wired afterwards already see the sink.
		/// </summary>
		protected virtual void w(object owner, object extra)
		{
			if (owner is bRT)
				eventSink = (bRT)owner;
		}

		/// <summary>
		/// Reads named settings, matching names with jV.Y and converting through DS(). The TLS*
		/// names read from elu, with the two validation values cast to long. Unknown names go to
		/// the base class.
		/// </summary>
		protected override string aF(string name)
		{
			if (sbx220k.jV.Y(name, "DataURL"))
				return DS().Dx(ekc);
			else
				if (sbx220k.jV.Y(name, "GoURL"))
					return DS().Dx(ekd);
				else
					if (sbx220k.jV.Y(name, "SessionID"))
						return DS().Dx(s);
					else
						if (sbx220k.jV.Y(name, "TokenName"))
							return DS().Dx(eke);
						else
							if (sbx220k.jV.Y(name, "TokensLibraries"))
								return DS().Dx(i);
							else
								if (sbx220k.jV.Y(name, "RequireDefinedSignCert"))
									return DS().Dx(ejy);
								else
									if (sbx220k.jV.Y(name, "SchemeParams"))
										return DS().Dx(eld);
									else
										if (sbx220k.jV.Y(name, "FingerprintAlgorithm"))
											return DS().Dx(jo);
										else
											if (sbx220k.jV.Y(name, "TspHashAlgorithm"))
												return DS().Dx(ji);
											else
												if (sbx220k.jV.Y(name, "TspReqPolicy"))
													return DS().Dx(jx);
												else
													if (sbx220k.jV.Y(name, "PolicyID"))
														return DS().Dx(ele);
													else
														if (sbx220k.jV.Y(name, "PolicyHash"))
															return DS().Dx(jG);
														else
															if (sbx220k.jV.Y(name, "PolicyHashAlgorithm"))
																return DS().Dx(elf);
															else
																if (sbx220k.jV.Y(name, "PolicyURI"))
																	return DS().Dx(jj);
																else
																	if (sbx220k.jV.Y(name, "TLSClientAuthRequested"))
																		return DS().Dx(elu.tK());
																	else
																		if (sbx220k.jV.Y(name, "TLSValidationLog"))
																			return DS().Dx(elu.ts());
																		else
																			if (sbx220k.jV.Y(name, "TLSChainValidationResult"))
																				return DS().Dx((long)elu.tM());
																			else
																				if (sbx220k.jV.Y(name, "TLSChainValidationDetails"))
																					return DS().Dx((long)elu.tx());
																				else
																					return base.aF(name);
		}

		/// <summary>
		/// Writes named settings. Only the scheme, fingerprint, TSP and policy values and
		/// RequireDefinedSignCert can be written here. The request-derived values, such as DataURL,
		/// fall through to the base class.
		/// </summary>
		protected override void m(string name, string value)
		{
			if (sbx220k.jV.Y(name, "RequireDefinedSignCert"))
				ejy = DS().d(value, false);
			else
				if (sbx220k.jV.Y(name, "SchemeParams"))
					eld = DS().Dj(value);
				else
					if (sbx220k.jV.Y(name, "FingerprintAlgorithm"))
						jo = DS().Dj(value);
					else
						if (sbx220k.jV.Y(name, "TspHashAlgorithm"))
							ji = DS().Dj(value);
						else
							if (sbx220k.jV.Y(name, "TspReqPolicy"))
								jx = DS().Dj(value);
							else
								if (sbx220k.jV.Y(name, "PolicyID"))
									ele = DS().Dj(value);
								else
									if (sbx220k.jV.Y(name, "PolicyHash"))
										jG = DS().Dj(value);
									else
										if (sbx220k.jV.Y(name, "PolicyHashAlgorithm"))
											elf = DS().Dj(value);
										else
											if (sbx220k.jV.Y(name, "PolicyURI"))
												jj = DS().Dj(value);
											else
												base.m(name, value);
		}

		/// <summary>
		/// The PSK key ID and secret live on ejr itself, not in fields of this class.
		/// </summary>
		public string E()
		{
			return ejr.KeyID;
		}

		public void X(string value)
		{
			ejr.KeyID = value;
		}

		public string p()
		{
			return ejr.KeySecret;
		}

		public void W(string value)
		{
			ejr.KeySecret = value;
		}

		public string d()
		{
			return j;
		}

		public void Y(string value)
		{
			j = value;
		}

		public string M()
		{
			return D;
		}

		public void g(string value)
		{
			D = value;
		}

		public string V()
		{
			return ekn;
		}

		public int u()
		{
			return eko;
		}

		public void M(int value)
		{
			eko = value;
		}

		public int f()
		{
			return ekp;
		}

		public void d(int value)
		{
			ekp = value;
		}

		public ZR Y()
		{
			return ekf;
		}

		/// <summary>
		/// Releases the current ekf, then stores a new ZR holding a clone of value's certificate,
		/// so the caller keeps its own object. Passing null leaves ekf as jV.p returned it.
		/// </summary>
		public void k(ZR value)
		{
			{
				object obj = ekf;
				sbx220k.jV.p(ref obj);
				ekf = (ZR)(obj);
			}
			if (value != null)
			{
				ekf = new ZR();
				value.H.Clone((SBX509.TElX509Certificate)ekf.H, true);
			}
		}

		public ZL Z()
		{
			return ekh;
		}

		/// <summary>
		/// Copies value into the owned ekg through aC instead of keeping the caller's list. Passing
		/// ekh or ekg itself does nothing. Passing null clears ekg and sets ekh to null.
		/// </summary>
		public void I(ZL value)
		{
			if ((ReferenceEquals(value, ekh) == false) && (ReferenceEquals(value, ekg) == false))
			{
				if (value != null)
				{
					ekg.aC(value);
					ekh = ekg;
				}
				else
				{
					ekg.Clear();
					ekh = null;
				}
			}
		}

		public ZG rt()
		{
			return eju;
		}

		public string rr()
		{
			return elc;
		}

		public void V(string value)
		{
			elc = value;
		}

		public int rN()
		{
			return elj;
		}

		public void oJ(int value)
		{
			elj = value;
		}

		public string rg()
		{
			return jD;
		}

		public void oo(string value)
		{
			jD = value;
		}

		public string rA()
		{
			return ekq;
		}

		public void oh(string value)
		{
			ekq = value;
		}

		public IS rw()
		{
			return eln;
		}

		public IC rH()
		{
			return elo;
		}

		public IG rX()
		{
			return elp;
		}

		public ZL rE()
		{
			return els;
		}

		/// <summary>
		/// Same copy-into-owned-list pattern for els and elr.
		/// </summary>
		public void oR(ZL value)
		{
			if (ReferenceEquals(value, els) == false)
			{
				if (value != null)
				{
					elr.aC(value);
					els = elr;
				}
				else
				{
					elr.Clear();
					els = null;
				}
			}
		}

		public ZL rS()
		{
			return v;
		}

		/// <summary>
		/// Wires handlers and creates the owned objects. Both operation handlers share K, x, S and
		/// c, but only the CMS handler gets OnCMSPrepared and OnTSPClientNeeded. RequireSignature
		/// starts true, and rK recomputes it from elj on every request.
		/// </summary>
		public bRW(object owner, object extra)
			: base(owner, extra)
		{
			w(owner, extra);
			ejp = new SBDCServer.TElDCStandardServer();
			ejp.SecurityParameters.RequireSignature = true;
			ejp.OnParametersReceived += this.A;
			ejq = new SBDCServer.TElDCServerPKCS1RequestSignatureHandler();
			ejq.OnCertificateValidate += f;
			ejp.AddRequestSignatureHandler(ejq);
			ejr = new SBDCServer.TElDCServerPSKRequestSignatureHandler();
			ejr.OnKeySecretNeeded += B;
			ejr.OnKeySecretFound += h;
			ejp.AddRequestSignatureHandler(ejr);
			ejs = new SBDCPKI.TElDCX509SignOperationHandler();
			ejp.AddOperationHandler(ejs);
			ejt = new SBDCCMS.TElDCCMSSignOperationHandler();
			ejp.AddOperationHandler(ejt);
			ekg = new ZL();
			ekh = ekg;
			eju = new ZG();
			ejt.OnBeforeSignRequest += K;
			ejt.OnSignRequestComplete += x;
			ejt.OnRemoteSign += S;
			ejt.OnCertificatesFound += c;
			ejt.OnCMSPrepared += this.b;
			ejt.OnTSPClientNeeded += r;
			ejs.OnBeforeSignRequest += K;
			ejs.OnSignRequestComplete += x;
			ejs.OnRemoteSign += S;
			ejs.OnCertificatesFound += c;
			// The HTTPS client is created and prepared before the HTTP timestamp client that uses
			// it.
			elm = new SBHTTPSClient.TElHTTPSClient();
			elm.AutoValidateCertificates = true;
			az(elm);
			elk = new SBHTTPTSPClient.TElHTTPTSPClient();
			elk.HTTPClient = elm;
			ell = new SBTSPClient.TElFileTSPClient(null);
			ell.OnTimestampNeeded += L;
			eln = new IS();
			elo = new IC();
			elp = new IG();
			elq = new Ze(elo, eln, elp, null);
			elr = new ZL();
			els = elr;
			v = new ZL();
			elt = new SBCustomCertStorage.TElMemoryCertStorage(null);
			elu = new Hm();
			D = SBStrUtils.__Global.EmptyString;
			ekn = SBStrUtils.__Global.EmptyString;
			eko = 0;
			ekp = 0;
			ekj = true;
			ekk = true;
			ekl = true;
			ekm = true;
			ekb = SBStrUtils.__Global.EmptyString;
			j = SBStrUtils.__Global.EmptyString;
			ekc = SBStrUtils.__Global.EmptyString;
			ekd = SBStrUtils.__Global.EmptyString;
			s = SBStrUtils.__Global.EmptyString;
			eke = SBStrUtils.__Global.EmptyString;
			i = SBStrUtils.__Global.EmptyString;
			ekf = null;
			eki = SBStrUtils.__Global.EmptyString;
			ele = "";
			elf = "";
			jG = "";
			jj = "";
			ekr = SBStrUtils.__Global.EmptyString;
			eks = SBStrUtils.__Global.EmptyString;
			eku = SBStrUtils.__Global.EmptyString;
			ekv = SBStrUtils.__Global.EmptyString;
			ela = SBStrUtils.__Global.EmptyString;
			ekw = SBStrUtils.__Global.EmptyString;
			ekx = SBStrUtils.__Global.EmptyString;
			eky = SBStrUtils.__Global.EmptyString;
			ekz = SBStrUtils.__Global.EmptyString;
			elb = SBStrUtils.__Global.EmptyString;
			eld = SBStrUtils.__Global.EmptyString;
			ejw = null;
			ejx = null;
			ejy = false;
			ejv = null;
			eli = false;
			jK = "";
			jV = "";
			js = "";
			elg = false;
			elh = false;
			ji = "";
			jx = "";
			elc = "";
			elj = 0;
		}

		/// <summary>
		/// Releases the handlers before the server that holds them, then the owned objects. r() and
		/// g() then drop any open storages, and the base teardown runs last.
		/// </summary>
		public override void DG()
		{
			{
				object obj = ejq;
				sbx220k.jV.p(ref obj);
				ejq = (SBDCServer.TElDCServerPKCS1RequestSignatureHandler)(obj);
			}
			{
				object obj = ejr;
				sbx220k.jV.p(ref obj);
				ejr = (SBDCServer.TElDCServerPSKRequestSignatureHandler)(obj);
			}
			{
				object obj = ejs;
				sbx220k.jV.p(ref obj);
				ejs = (SBDCPKI.TElDCX509SignOperationHandler)(obj);
			}
			{
				object obj = ejt;
				sbx220k.jV.p(ref obj);
				ejt = (SBDCCMS.TElDCCMSSignOperationHandler)(obj);
			}
			{
				object obj = ejp;
				sbx220k.jV.p(ref obj);
				ejp = (SBDCServer.TElDCStandardServer)(obj);
			}
			{
				object obj = ekf;
				sbx220k.jV.p(ref obj);
				ekf = (ZR)(obj);
			}
			{
				object obj = ekg;
				sbx220k.jV.p(ref obj);
				ekg = (ZL)(obj);
			}
			{
				object obj = eju;
				sbx220k.jV.p(ref obj);
				eju = (ZG)(obj);
			}
			{
				object obj = elk;
				sbx220k.jV.p(ref obj);
				elk = (SBHTTPTSPClient.TElHTTPTSPClient)(obj);
			}
			{
				object obj = ell;
				sbx220k.jV.p(ref obj);
				ell = (SBTSPClient.TElFileTSPClient)(obj);
			}
			{
				object obj = elm;
				sbx220k.jV.p(ref obj);
				elm = (SBHTTPSClient.TElHTTPSClient)(obj);
			}
			{
				object obj = elq;
				sbx220k.jV.p(ref obj);
				elq = (Ze)(obj);
			}
			{
				object obj = elr;
				sbx220k.jV.p(ref obj);
				elr = (ZL)(obj);
			}
			{
				object obj = v;
				sbx220k.jV.p(ref obj);
				v = (ZL)(obj);
			}
			{
				object obj = elt;
				sbx220k.jV.p(ref obj);
				elt = (SBCustomCertStorage.TElMemoryCertStorage)(obj);
			}
			{
				object obj = elu;
				sbx220k.jV.p(ref obj);
				elu = (Hm)(obj);
			}
			{
				object obj = eln;
				sbx220k.jV.p(ref obj);
				eln = (IS)(obj);
			}
			{
				object obj = elo;
				sbx220k.jV.p(ref obj);
				elo = (IC)(obj);
			}
			{
				object obj = elp;
				sbx220k.jV.p(ref obj);
				elp = (IG)(obj);
			}
			r();
			g();
			base.DG();
		}

		/// <summary>
		/// Processes one request from D and leaves the response in ekn. Any exception ends up in
		/// Hf.b with a request-level message.
		/// </summary>
		public void rK()
		{
			if (SBStrUtils.__Global.StringIsEmpty(D))
				sbx220k.jV.n(0x1100001, "No input data");
			// Clears the key ID from any earlier PSK request so that it cannot be used as keyId
			// here.
			ekt = "";
			try
			{
				string request;
				if (eko == 2)
					request = SBStrUtils.__Global.StringTrim(SBEncoding.__Global.Base64DecodeString(D));
				else
					request = SBStrUtils.__Global.StringTrim(D);
				// A request starting with '{' is parsed as JSON; anything else as XML.
				bool isJson = false;
				if (SBStrUtils.__Global.StringStartsWith(request, "{"))
					isJson = true;
				request = bqq.aB(request, isJson);
				byte[] requestBytes = SBStrUtils.__Global.StrToUTF8(request);
				// Per-request signing state is reset, because K, c and b accumulate into these
				// fields.
				jK = "";
				jV = "";
				js = "";
				elg = false;
				elh = false;
				eli = false;
				ejs.RemoteSigningMode = false;
				ejt.RemoteSigningMode = false;
				// When eju.r() is 2, both handlers sign remotely from the first pass.
				if (eju.r() == 2)
				{
					eli = true;
					ejs.RemoteSigningMode = true;
					ejt.RemoteSigningMode = true;
				}
				// Example: elj = 1 sets RequireSignature false, and elj = 0 sets it true.
				ejp.SecurityParameters.RequireSignature = !((elj & 1) == 1);
				Stream input = new MemoryStream();
				Stream output = new MemoryStream();
				try
				{
					input.Write(requestBytes, 0, SBUtils.__Global.Length(requestBytes));
					input.Position = 0;
					if (isJson)
						ejv = ejp.BeginProcess(input, SBDCJSONEnc.__Global.DCJSONEncoding());
					else
						ejv = ejp.BeginProcess(input, SBDCXMLEnc.__Global.DCXMLEncoding());
					// Working criteria are cleared, then each non-empty preset is copied in,
					// before the storage is opened.
					ekr = SBStrUtils.__Global.EmptyString;
					eku = SBStrUtils.__Global.EmptyString;
					eks = SBStrUtils.__Global.EmptyString;
					ekv = SBStrUtils.__Global.EmptyString;
					ela = SBStrUtils.__Global.EmptyString;
					if (!SBStrUtils.__Global.StringIsEmpty(ekw))
						ekr = ekw;
					if (!SBStrUtils.__Global.StringIsEmpty(eky))
						eku = eky;
					if (!SBStrUtils.__Global.StringIsEmpty(ekx))
						eks = ekx;
					if (!SBStrUtils.__Global.StringIsEmpty(ekz))
						ekv = ekz;
					if (!SBStrUtils.__Global.StringIsEmpty(elb))
						ela = elb;
					// The storage is opened only after BeginProcess and the criteria reset. r() in
					// the finally below releases it whatever the outcome.
					t();
					try
					{
						DU();
						this.A();
						// The output is JSON only when eju.r() is 4, regardless of the input
						// format.
						if (eju.r() == 4)
							ejp.EndProcess(ejv, output, SBDCJSONEnc.__Global.DCJSONEncoding());
						else
							ejp.EndProcess(ejv, output, SBDCXMLEnc.__Global.DCXMLEncoding());
						// Preset criteria that match nothing are fatal at once. Without a sink the
						// first-pass output is returned unchanged.
						bool noSigningCertificate = (ejs.NoSigningCertificate) || (ejt.NoSigningCertificate);
						if ((HasPresetSearchCriteria()) && (noSigningCertificate))
							sbx220k.jV.n(0x110000A, "Signing certificate not found");
						if ((noSigningCertificate) && (eventSink != null))
						{
							{
								// The first-pass output is discarded and a fresh stream is used
								// for the retry on the same ejv.
								object obj = output;
								sbx220k.jV.p(ref obj);
								output = (Stream)(obj);
							}
							output = new MemoryStream();
							string[] commonName = sbx220k.jV.ji("");
							string[] keyId = sbx220k.jV.ji("");
							string[] keyUsage = sbx220k.jV.ji("");
							string[] fingerprint = sbx220k.jV.ji("");
							string[] storeType = sbx220k.jV.ji("");
							// The host supplies new criteria. DU and A reapply them to the same
							// storage; the store type only feeds the criteria text.
							R(commonName, keyId, keyUsage, fingerprint, storeType);
							ekr = sbx220k.jV.jx(commonName);
							eku = sbx220k.jV.jx(keyUsage);
							eks = sbx220k.jV.jx(keyId);
							ekv = sbx220k.jV.jx(fingerprint);
							ela = sbx220k.jV.jx(storeType);
							DU();
							this.A();
							if (X())
							{
								if (eju.r() == 4)
									ejp.EndProcess(ejv, output, SBDCJSONEnc.__Global.DCJSONEncoding());
								else
									ejp.EndProcess(ejv, output, SBDCXMLEnc.__Global.DCXMLEncoding());
								t(output);
							}
							else
							{
								// When eju.r() is 0 or 1, a failed lookup is fatal. Other modes
								// fall back to T and then to remote signing.
								if ((eju.r() == 0) || (eju.r() == 1))
									sbx220k.jV.n(0x110000A, "Signing certificate not found");
								string criteria = BuildSearchCriteriaText();
								string[] response = sbx220k.jV.ji("");
								T("DC sign", "", criteria, D, response);
								ekn = sbx220k.jV.jx(response);
								if ((ekn == null) || (ekn.Length == 0))
								{
									// Remote-pass reset. eli is true, so c derives PSS settings
									// from the certificate, and the external hash setting comes
									// from eju.k().
									jK = "";
									jV = "";
									js = "";
									elg = false;
									elh = false;
									eli = true;
									ejs.RemoteSigningMode = true;
									ejt.RemoteSigningMode = true;
									ejt.RemoteSigningParams.ExternalHashCalculation = eju.k();
									if (eju.r() == 4)
										ejp.EndProcess(ejv, output, SBDCJSONEnc.__Global.DCJSONEncoding());
									else
										ejp.EndProcess(ejv, output, SBDCXMLEnc.__Global.DCXMLEncoding());
									t(output);
								}
								// The remote pass must produce response text; otherwise 0x110000A
								// is reported.
								if ((ekn == null) || (ekn.Length == 0))
									sbx220k.jV.n(0x110000A, "External signing failed");
							}
						}
						else
							t(output);
					}
					finally
					{
						// Runs on success and failure alike, so storages never outlive a request.
						r();
					}
				}
				finally
				{
						// Streams and the request handle are released on every path. After the
						// retry, output refers to the replacement stream, because the first one
						// was already released.
						object obj = input;
						sbx220k.jV.p(ref obj);
						input = (Stream)(obj);
						obj = output;
						sbx220k.jV.p(ref obj);
						output = (Stream)(obj);
						obj = ejv;
						sbx220k.jV.p(ref obj);
						ejv = (SBDCServer.TElDCServerRequest)(obj);
				}
			}
			catch (Exception ex)
			{
				Hf.b(ex, "Failed to process the request");
			}
		}

		/// <summary>
		/// Returns the shared Kx.G descriptor that aF and m use for value conversion.
		/// </summary>
		public override jW.CJ DS()
		{
			return bRW.Kx.G;
		}

		/// <summary>
		/// Builds five "Name=value" lines in a fixed order. Example: ekr "Signer" with the other
		/// values empty gives "CN=Signer", "KeyUsage=", "KeyID=", "Fingerprint=", "StoreType=".
		/// Text is read before the finally releases the list.
		/// </summary>
		private string BuildSearchCriteriaText()
		{
			SBStringList.TElStringList lines = new SBStringList.TElStringList();
			try
			{
				lines.Add("CN=" + (ekr));
				lines.Add("KeyUsage=" + (eku));
				lines.Add("KeyID=" + (eks));
				lines.Add("Fingerprint=" + (ekv));
				lines.Add("StoreType=" + (ela));
				return lines.Text;
			}
			finally
			{
					object obj = lines;
					sbx220k.jV.p(ref obj);
					lines = (SBStringList.TElStringList)(obj);
			}
		}

		/// <summary>
		/// True when any one of the five preset criteria is non-empty.
		/// </summary>
		private bool HasPresetSearchCriteria()
		{
			return !(SBStrUtils.__Global.StringIsEmpty(ekw) && SBStrUtils.__Global.StringIsEmpty(eky) && SBStrUtils.__Global.StringIsEmpty(ekx) && SBStrUtils.__Global.StringIsEmpty(ekz) && SBStrUtils.__Global.StringIsEmpty(elb));
		}

		/// <summary>
		/// Descriptor for bRW: Dv reports the type and i creates instances.
		/// </summary>
		public class Kx : Hu.Cp
		{
			/// <summary>
			/// Single shared instance, returned by DS.
			/// </summary>
			internal static readonly bRW.Kx G = new bRW.Kx();


			public Kx() : base()
			{
			}

			public override System.Type Dv()
			{
				return typeof(bRW);
			}

			/// <summary>
			/// Builds a bRW with the given owner and extra values, so the owner becomes eventSink
			/// when it is a bRT.
			/// </summary>
			public override object i(object owner, object extra)
			{
				return new bRW(owner, extra);
			}

			public override void DC()
			{
				base.DC();
			}

			public override void Dy()
			{
				base.Dy();
			}

		}



	}
}
