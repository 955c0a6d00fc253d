/*
 * Runs a local HTTPS REST server that lists, imports and deletes signing certificates and signs
 * data that clients post, built on the inherited signing service. Requests arrive through the
 * Fire*Request callbacks, which route by URI to the Handle* methods; these write CORS headers, a
 * status and a JSON body back through Server. Certificates come from a certificate file paired
 * with a password-protected key file, from Windows system stores, from a PKCS#11 token, and from a
 * second instance reached over HTTPS on Port64 when this process can't use a store itself.
 * FCertSharedResource serializes access to the stores, and FSharedResource serializes sign
 * requests because they pass their data through instance fields. Options are read from and written
 * to the host through EventSink2, and the constructor calls ResetSettings, so Server is never null
 * while the object lives.
 */
using SBBaseClasses;
using SBJSON;
using SBStreams;
using SBEncoding;
using SBStrUtils;
using SBStringList;
using SBWinCertStorage;
using SBPKCS11CertStorage;
using SBPKCS11Base;
using SBHTTPSClient;
using SBHTTPSCommon;
using SBHTTPSServer;
using SBX509;
using SBCustomCertStorage;
using SBTypes;
using SBBufferUtils;
using System;
using System.Runtime;
using System.IO;
using SBSharedResource;
namespace Core {
	/// <summary>
	/// Acts both as the signing service and as the event handler of its own REST server, so server
	/// callbacks and signing hooks meet in one object.
	/// </summary>
	public class SigningWebServer : SigningService, IHttpExternalSignEvents {
	/// <summary>
	/// Host event sink, set only by SetEventSink. Every forwarder checks it for null, so with no
	/// sink, events are dropped and LoadOptions keeps the current values.
	/// </summary>
	internal ISecureServerEvents EventSink2;
	protected internal RestHttpsServer Server;
	/// <summary>
	/// SessionToken and ConnectionId are per-request values that HandleSignRequest sets while it
	/// holds the FSharedResource write lock. The event forwarders report ConnectionId, so they name
	/// the connection of the latest sign request.
	/// </summary>
	protected internal string SessionToken;
	protected internal long ConnectionId;
	/// <summary>
	/// Serializes whole sign requests, from copying the criteria into inherited fields until the
	/// output is read back.
	/// </summary>
	protected internal SBSharedResource.TElSharedResource FSharedResource;
	/// <summary>
	/// Guards FCertStorage, FKeyStorage and the other stores: listing takes it for reading, import
	/// and delete take it for writing.
	/// </summary>
	protected internal SBSharedResource.TElSharedResource FCertSharedResource;
	/// <summary>
	/// Certificate file that HandlePostKeys fills without private keys. StartServer2 loads or
	/// creates it, and it is also what EnsureKeyStorage checks to see whether the store is empty.
	/// </summary>
	protected internal SBCustomCertStorage.TElFileCertStorage FCertStorage;
	/// <summary>
	/// Password-protected store holding the same certificates with their private keys. It stays
	/// null until EnsureKeyStorage opens it, which prompts for the master password.
	/// </summary>
	protected internal SBCustomCertStorage.TElFileCertStorage FKeyStorage;
	protected internal string CertStoragePath;
	protected internal string KeyStoragePath;
	protected internal string KeyPassword;
	protected internal string SignEndpoint;
	protected internal string KeysEndpoint;
	protected internal string SettingsEndpoint;
	protected internal string StatusEndpoint;
	protected internal string AllowedOrigin;
	protected internal int Port;
	/// <summary>
	/// Port of the second instance that FetchCertificatesFrom64BitService and PromptExternalSign
	/// call. When Is64BitProcess is set, LoadOptions makes the server listen on this port instead
	/// of Port.
	/// </summary>
	protected internal int Port64;
	/// <summary>
	/// Pre-shared key identity and secret. LoadOptions seeds them from the base class and pushes
	/// them back with SetPskKeyId and SetPskKeySecret.
	/// </summary>
	protected internal string KeyId2;
	protected internal string KeySecret;
	protected internal SBWinCertStorage.TElWinCertStorage FSystemStorage;
	protected internal SBPKCS11CertStorage.TElPKCS11CertStorage FPKCS11Storage;
	protected internal SBPKCS11Base.TElPKCS11SessionInfo FPKCS11Session;
	protected internal string Pkcs11Driver;
	protected internal int Pkcs11SlotSelected;
	protected internal string Pkcs11Pin;
	/// <summary>
	/// Set by SetUsePkcs11Store when the driver DLL can't be loaded by this process's bitness.
	/// HandleGetCertificates then asks the second instance for token certificates.
	/// </summary>
	protected internal bool Pkcs11Unavailable;
	protected internal bool UseSystemStores;
	protected internal SBStringList.TElStringList FSystemStoresSelected;
	protected internal bool UsePkcs11Store;
	protected internal string ServerCertificatePath;
	protected internal string ServerCertificatePassword;
	protected internal bool StorageEnabled;
	/// <summary>
	/// When set, system-store listing and signing go to the second instance, and the local system
	/// store is left out of AssignCertStorageToHandlers.
	/// </summary>
	protected internal bool Use64BitService;
	/// <summary>
	/// Chooses which port field this instance listens on and adds the " (x64)" suffix to store
	/// labels in listings.
	/// </summary>
	protected internal bool Is64BitProcess;
	/// <summary>
	/// When true, the import, list, delete, reset, settings and PKCS#11 test endpoints answer 403,
	/// and no file or memory stores are created at start.
	/// </summary>
	protected internal bool ReadOnlyMode;

	/// <summary>
	/// Restores every setting to its default and builds a new Server. Any existing server is
	/// stopped and disposed first so it no longer holds its port while the new one is set up.
	/// Called by the constructor and by ClearState. FCertStorage and FKeyStorage are not touched
	/// here.
	/// </summary>
	internal void ResetSettings() {
		if (Server != null) {
			if (Server.IsActive()) {
				Server.Stop();
			}
			object oldServer = Server;
			ValueUtilities.DisposeAndNull(ref oldServer);
			Server = (RestHttpsServer)oldServer;
		}
		Server = new RestHttpsServer(this, null);
		Server.SetPort(8888);
		// CORS preflight requests carry no credentials, so OPTIONS must be answered without
		// authentication for browsers to go on to the real request.
		Server.HandleConfig("AllowOptionsResponseWithoutAuth=true");
		// The selection is cleared and the system and PKCS#11 objects are closed before the fields
		// that describe them are reset, so no store is left open under a blanked driver path or
		// slot.
		FSystemStoresSelected.Clear();
		ReleaseSystemStorage();
		ClosePkcs11Session();
		ClosePkcs11Storage();
		Pkcs11Driver = "";
		// -1 means no slot is selected. EnsurePkcs11Session and HandleTestPkcs11 both refuse to
		// open a session while it is negative.
		Pkcs11SlotSelected = -1;
		Pkcs11Pin = "";
		Pkcs11Unavailable = false;
		CertStoragePath = "certstorage.p7m";
		KeyStoragePath = "keystorage.pfx";
		KeyPassword = "";
		SignEndpoint = "/sign";
		KeysEndpoint = "/keys";
		SettingsEndpoint = "/settings";
		StatusEndpoint = "/status";
		AllowedOrigin = "";
		UseSystemStores = false;
		UsePkcs11Store = false;
		Port = 8888;
		Port64 = 8889;
		KeyId2 = "";
		KeySecret = "";
		StorageEnabled = true;
		Use64BitService = false;
		// With this default, only signing, the status page and OPTIONS preflights are served until
		// the host sets ReadOnlyMode to false through SetConfig.
		ReadOnlyMode = true;
		Options.Version = 3;
		Is64BitProcess = false;
	}

	/// <summary>
	/// Resource-access and headers-prepared events are accepted and ignored, leaving the allow and
	/// redirect arrays as the server passed them.
	/// </summary>
	protected internal void OnResourceAccess(long connectionId, string url, string operation, bool[] allow, string[] redirect) {
	}
	void IHttpServerEvents2.FireResourceAccess(long connectionId, string url, string operation, bool[] allow, string[] redirect) {
		this.OnResourceAccess(connectionId, url, operation, allow, redirect);
	}

	protected internal void OnHeadersPrepared(long connectionId) {
	}
	void IHttpServerEvents2.FireHeadersPrepared(long connectionId) {
		this.OnHeadersPrepared(connectionId);
	}

	/// <summary>
	/// With no AllowedOrigin set, every origin gets "*". With one set, that origin is echoed and
	/// "Vary: Origin" is added so caches keep responses for different origins apart.
	/// </summary>
	protected internal void ApplyCorsHeaders(long connectionId) {
		if (SBStrUtils.__Global.StringIsEmpty(AllowedOrigin)) {
			Server.WriteResponseHeader(connectionId, "Access-Control-Allow-Origin", new string('*', 1));
		} else {
			Server.WriteResponseHeader(connectionId, "Access-Control-Allow-Origin", AllowedOrigin);
			Server.WriteResponseHeader(connectionId, "Vary", "Origin");
		}
		Server.WriteResponseHeader(connectionId, "Access-Control-Allow-Methods", "POST, DELETE, GET, OPTIONS");
		Server.WriteResponseHeader(connectionId, "Access-Control-Allow-Headers", "Authorization, Content-Type");
		Server.WriteResponseHeader(connectionId, "Access-Control-Allow-Credentials", "true");
		Server.WriteResponseHeader(connectionId, "Connection", "Keep-Alive");
	}

	/// <summary>
	/// Refreshes the option fields from the host by raising ReadOption once per option name. A
	/// field changes only when the host sets the found flag, so options the host lacks keep their
	/// current values. When apply is true, the result is pushed into the server, the PSK settings
	/// and both store types. Example: if the host returns "abc" for Port, StrToIntDef falls back to
	/// 8888.
	/// </summary>
	protected internal void LoadOptions(long connectionId, bool apply) {
		string[] value;
		bool[] found;
		// Seeding from the current PSK values means a host that answers neither KeyID nor
		// KeySecret leaves them unchanged when they are applied below.
		KeyId2 = GetPskKeyId();
		KeySecret = GetPskKeySecret();
		if (EventSink2 != null) {
			// Fresh one-element in/out arrays are packed before each option, so a value left by
			// one option can't be read as the answer for the next.
			value = ValueUtilities.PackString("");
			found = ValueUtilities.PackBool(false);
			EventSink2.FireReadOption(connectionId, "Port", value, found);
			if (ValueUtilities.UnpackBool(found)) {
				Port = SBStrUtils.__Global.StrToIntDef(ValueUtilities.UnpackString(value), 8888);
			}
			value = ValueUtilities.PackString("");
			found = ValueUtilities.PackBool(false);
			EventSink2.FireReadOption(connectionId, "Port64", value, found);
			if (ValueUtilities.UnpackBool(found)) {
				// In a 32-bit process this option names the second instance's port. In a 64-bit
				// process its value is stored in Port instead.
				if (Is64BitProcess == false) {
					Port64 = SBStrUtils.__Global.StrToIntDef(ValueUtilities.UnpackString(value), 8889);
				} else {
					Port = SBStrUtils.__Global.StrToIntDef(ValueUtilities.UnpackString(value), 8888);
				}
			}
			value = ValueUtilities.PackString("");
			found = ValueUtilities.PackBool(false);
			EventSink2.FireReadOption(connectionId, "KeyID", value, found);
			if (ValueUtilities.UnpackBool(found)) {
				KeyId2 = ValueUtilities.UnpackString(value);
			}
			value = ValueUtilities.PackString("");
			found = ValueUtilities.PackBool(false);
			EventSink2.FireReadOption(connectionId, "KeySecret", value, found);
			if (ValueUtilities.UnpackBool(found)) {
				KeySecret = ValueUtilities.UnpackString(value);
			}
			value = ValueUtilities.PackString("");
			found = ValueUtilities.PackBool(false);
			EventSink2.FireReadOption(connectionId, "UsePKCS11Store", value, found);
			if (ValueUtilities.UnpackBool(found)) {
				string usePkcs11Value = ValueUtilities.UnpackString(value);
				// Only a case-insensitive "true" enables the store; an empty or any other value
				// disables it.
				UsePkcs11Store = SBStrUtils.__Global.StringEqualsIgnoreCase(usePkcs11Value, "true");
			}
			value = ValueUtilities.PackString("");
			found = ValueUtilities.PackBool(false);
			EventSink2.FireReadOption(connectionId, "PKCS11Driver", value, found);
			if (ValueUtilities.UnpackBool(found)) {
				Pkcs11Driver = ValueUtilities.UnpackString(value);
			}
			value = ValueUtilities.PackString("");
			found = ValueUtilities.PackBool(false);
			EventSink2.FireReadOption(connectionId, "PKCS11SlotSelected", value, found);
			if (ValueUtilities.UnpackBool(found)) {
				Pkcs11SlotSelected = SBStrUtils.__Global.StrToIntDef(ValueUtilities.UnpackString(value), -1);
			}
			value = ValueUtilities.PackString("");
			found = ValueUtilities.PackBool(false);
			EventSink2.FireReadOption(connectionId, "PKCS11Pin", value, found);
			if (ValueUtilities.UnpackBool(found)) {
				Pkcs11Pin = ValueUtilities.UnpackString(value);
			}
			value = ValueUtilities.PackString("");
			found = ValueUtilities.PackBool(false);
			EventSink2.FireReadOption(connectionId, "UseSystemStores", value, found);
			if (ValueUtilities.UnpackBool(found)) {
				string useSystemStoresValue = ValueUtilities.UnpackString(value);
				UseSystemStores = SBStrUtils.__Global.StringEqualsIgnoreCase(useSystemStoresValue, "true");
			}
			value = ValueUtilities.PackString("");
			found = ValueUtilities.PackBool(false);
			EventSink2.FireReadOption(connectionId, "SystemStoresSelected", value, found);
			if (ValueUtilities.UnpackBool(found)) {
				string storesValue = ValueUtilities.UnpackString(value);
				// The stored form is a ';'-separated list, for example "MY;CA" gives two entries.
				// The selection is replaced, not merged, and stays empty when the split yields
				// nothing.
				string[] storeNames = ValueUtilities.SplitByChar(storesValue, ';', true);
				FSystemStoresSelected.Clear();
				if (storeNames != null) {
					for (int index = 0; index < storeNames.Length; index++) {
						FSystemStoresSelected.Add(storeNames[index]);
					}
				}
			}
		}
		// Applying reopens the system stores and reloads the PKCS#11 driver. In a 64-bit process
		// this happens on every request through ReloadOptionsIf64Bit.
		if (apply) {
			if (Is64BitProcess == false) {
				// A 32-bit process listens on Port, and a 64-bit process listens on Port64.
				SetPort(Port);
			} else {
				SetPort(Port64);
			}
			SetPskKeyId(KeyId2);
			SetPskKeySecret(KeySecret);
			SetUseSystemStores(UseSystemStores);
			SetUsePkcs11Store(UsePkcs11Store);
		}
	}

	/// <summary>
	/// Renders one certificate as a JSON object with a trailing comma, so callers can concatenate
	/// entries and trim the last comma. The id is the hex SHA-256 hash of the certificate:
	/// HandlePostKeys returns it in Location and HandleDeleteCertificate takes it back from the
	/// URI. For a null serial or hash, the length passed is 0.
	/// </summary>
	protected internal string CertToStr(SBX509.TElX509Certificate Cert, string Store, bool Remote) {
		byte[] hash = SBBufferUtils.__Global.DigestToByteArray256(Cert.GetHashSHA256());
		byte[] serial = Cert.SerialNumber;
		string[] parts = new string[15];
		parts[0] = "{\"serial\": \"";
		parts[1] = ValueUtilities.BinaryToHex(serial, 0, (serial != null) ? serial.Length : 0);
		parts[2] = "\", \"expires\": \"";
		parts[3] = ValueUtilities.FormatDateTime(Cert.ValidTo);
		parts[4] = "\", \"name\": \"";
		parts[5] = Cert.SubjectName.CommonName;
		parts[6] = "\", \"id\": \"";
		parts[7] = ValueUtilities.BinaryToHex(hash, 0, (hash != null) ? hash.Length : 0);
		parts[8] = "\", \"remote\": \"";
		parts[9] = ValueUtilities.BoolToString(Remote);
		parts[10] = "\", \"private_key\": \"";
		parts[11] = ValueUtilities.BoolToString(Cert.PrivateKeyExists);
		parts[12] = "\", \"store\": \"";
		parts[13] = Store;
		parts[14] = "\"},";
		string result = string.Concat(parts);
		return result;
	}

	/// <summary>
	/// Asks the second instance's /keys endpoint for its certificates and returns the inner part of
	/// its JSON array with a trailing comma, ready to append to the caller's half-built array. File
	/// certificates are never requested from it by HandleGetCertificates. Any failure is thrown
	/// with code 17825999, which SendException turns into 500.
	/// </summary>
	protected internal string FetchCertificatesFrom64BitService(long connectionId, bool includeFile, bool includeSystem, bool includeToken) {
		SBHTTPSClient.TElHTTPSClient client;
		System.IO.MemoryStream output;
		int status;
		byte[] data;
		string url = null;
		string result = ValueUtilities.Empty();
		client = new SBHTTPSClient.TElHTTPSClient();
		client.SocketTimeout = 30000;
		client.UseCompression = false;
		// Certificate checking is left to tsbCertificateValidateEventCallback rather than
		// automatic validation.
		client.AutoValidateCertificates = false;
		client.OnCertificateValidate += new SBX509.TSBCertificateValidateEvent(tsbCertificateValidateEventCallback);
		output = new System.IO.MemoryStream();
		try {
			try {
				client.OutputStream = output;
				url = "https://localhost:" + ValueUtilities.IntToString(Port64) + "/keys?src=localsvc";
				if (includeFile || includeSystem || includeToken) {
					url = url + "&";
				}
				if (includeFile == true) {
					url = url + "file=true&";
				}
				if (includeSystem == true) {
					url = url + "system=true&";
				}
				if (includeToken == true) {
					url = url + "token=true&";
				}
				if (SBStrUtils.__Global.StringEndsWith(url, new string('&', 1))) {
					url = SBStrUtils.__Global.StringSubstring(url, ValueUtilities.Zero(), url.Length - 1);
				}
				status = client.Get(url);
				// Any status other than 200 is thrown at once and then rewrapped by the catch
				// below.
				if (status != 200) {
					throw new SecureBlackboxErrorBase(17825999, "Failed to query 64-bit service: " + url + ", " + ValueUtilities.IntToString(status));
				}
				SBStreams.__Global.StreamSetPosition(output, 0L);
				data = SBStreams.__Global.StreamReadAll(output);
				result = SBStrUtils.__Global.UTF8ToStr(data);
				// Example: "[{a},{b}]" becomes "{a},{b}" and then "{a},{b},". For "[]" the result
				// is empty and no comma is added, so an empty remote list contributes nothing.
				if (SBStrUtils.__Global.StringStartsWith(result, new string('[', 1))) {
					result = SBStrUtils.__Global.StringSubstring(result, ValueUtilities.Zero() + 1);
				}
				if (SBStrUtils.__Global.StringEndsWith(result, new string(']', 1))) {
					result = SBStrUtils.__Global.StringSubstring(result, ValueUtilities.Zero(), ((result != null) ? result.Length : 0) - 1);
				}
				if (((result != null) ? result.Length : 0) > 0) {
					result = result + ",";
				}
			} catch (System.Exception error) {
				// The client's validation log is appended so that TLS failures toward the local
				// instance show up in the error message.
				throw new SecureBlackboxErrorBase(17825999, "Failed to query 64-bit service: " + url + ", " + SecureBlackboxErrorBase.MessageOf(error) + "\r\n" + client.ConnectionInfo.ValidationLog);
			}
		} finally {
			// The stream and the client are disposed on every path, including the rethrow above.
			object disposed = output;
			ValueUtilities.DisposeAndNull(ref disposed);
			output = (System.IO.MemoryStream)disposed;
			disposed = client;
			ValueUtilities.DisposeAndNull(ref disposed);
			client = (SBHTTPSClient.TElHTTPSClient)disposed;
		}
		return result;
	}

	/// <summary>
	/// Imports a certificate with its private key from a JSON body with "format", "key" (base64)
	/// and an optional "password", and answers 201 with a Location pointing at /keys/{id}. It needs
	/// the key store, so the first call may prompt for the master password. An already stored
	/// certificate raises code 17825997, which SendException maps to 409, and a malformed body
	/// raises 17825995, which maps to 400.
	/// </summary>
	protected internal void HandlePostKeys(long connectionId) {
		byte[] keyData;
		SBTypes.TMessageDigest256 hash;
		if ((ReadOnlyMode == true) || (StorageEnabled == false)) {
			ApplyCorsHeaders(connectionId);
			Server.WriteResponseStatus(connectionId, 403);
			return;
		}
		try {
			EnsureKeyStorage(false);
			string body = Server.ReadRequestString(connectionId, "");
			string format;
			string password = "";
			SBJSON.TElJsonObject request;
			// The JSON tree is disposed in the finally below before the certificate is built, so
			// only the key bytes and the password outlive parsing.
			SBJSON.TElJsonEntity entity = SBJSON.TElJsonEntity.Read(body);
			try {
				SBJSON.TElJsonEntity node;
				if (!(entity is SBJSON.TElJsonObject)) {
					throw new SecureBlackboxErrorBase(17825995, "Invalid request JSON format");
				}
				request = entity as SBJSON.TElJsonObject;
				node = request.GetValueIfExists("format");
				if (node == null) {
					throw new SecureBlackboxErrorBase(17825995, "Invalid request JSON format (format)");
				}
				format = (node as SBJSON.TElJsonValue).AsString;
				node = request.GetValueIfExists("key");
				if (node == null) {
					throw new SecureBlackboxErrorBase(17825995, "Invalid request JSON format (key)");
				}
				string key = (node as SBJSON.TElJsonValue).AsString;
				keyData = SBEncoding.__Global.Base64DecodeArray(key);
				node = request.GetValueIfExists("password");
				if (node != null) {
					password = (node as SBJSON.TElJsonValue).AsString;
				}
			} finally {
				object disposedEntity = entity;
				ValueUtilities.DisposeAndNull(ref disposedEntity);
				entity = (SBJSON.TElJsonEntity)disposedEntity;
			}
			SBX509.TElX509Certificate cert = new SBX509.TElX509Certificate();
			try {
				// LoadFromBufferAuto is given the whole decoded buffer and the password; a wrong
				// password or bad data throws into the outer catch.
				cert.LoadFromBufferAuto(keyData, 0, (keyData != null) ? keyData.Length : 0, password);
				hash = cert.GetHashSHA256();
				byte[] hashBytes = SBBufferUtils.__Global.DigestToByteArray256(hash);
				string id = ValueUtilities.BinaryToHex(hashBytes, 0, (hashBytes != null) ? hashBytes.Length : 0);
				Server.WriteResponseHeader(connectionId, "Location", KeysEndpoint + "/" + id);
				// The lookup and the add happen under one write lock, so two concurrent uploads of
				// the same certificate can't both pass the duplicate check.
				FCertSharedResource.WaitToWrite();
				try {
					// The duplicate check uses the key store only. A match there means both files
					// already hold the certificate, since they are always added to together.
					if (FKeyStorage.FindByHashSHA256(hash) < 0) {
						FKeyStorage.Add(cert, true);
						FCertStorage.Add(cert, false);
						// Both files are saved together so the certificate file and the key file
						// stay in step on disk.
						SaveStorages();
					} else {
						throw new SecureBlackboxErrorBase(17825997, "Certificate already exists");
					}
				} finally {
					FCertSharedResource.Done();
				}
			} finally {
				object disposedCert = cert;
				ValueUtilities.DisposeAndNull(ref disposedCert);
				cert = (SBX509.TElX509Certificate)disposedCert;
			}
			ApplyCorsHeaders(connectionId);
			Server.WriteResponseStatus(connectionId, 201);
		} catch (System.Exception error) {
			SendException(connectionId, error);
		}
	}

	/// <summary>
	/// Builds a JSON array of certificates from the enabled sources under the read lock. File
	/// entries need StorageEnabled and includeFile, while system and token entries are listed only
	/// when they have a private key. System or token listing that this process can't do locally
	/// goes to the second instance in one combined call. The remote flag is copied into every
	/// entry's "remote" field.
	/// </summary>
	protected internal void HandleGetCertificates(long connectionId, bool includeFile, bool includeSystem, bool includeToken, bool remote) {
		if (ReadOnlyMode) {
			ApplyCorsHeaders(connectionId);
			Server.WriteResponseStatus(connectionId, 403);
			return;
		}
		try {
			SBX509.TElX509Certificate cert;
			string result = new string('[', 1);
			int index;
			bool queryRemote = false;
			bool remoteSystem = false;
			bool remoteToken = false;
			FCertSharedResource.WaitToRead();
			try {
				if ((StorageEnabled == true) && (includeFile == true)) {
					for (index = 0; index <= FCertStorage.Count - 1; index++) {
						cert = FCertStorage[index];
						result = result + CertToStr(cert, "file", remote);
					}
				}
				if (Use64BitService == true) {
					// queryRemote starts out equal to remoteSystem, but the PKCS#11 branch below
					// can set it on its own, so either reason alone triggers the single remote
					// call.
					queryRemote = UseSystemStores && includeSystem;
					remoteSystem = UseSystemStores && includeSystem;
				} else if ((UseSystemStores == true) && (includeSystem == true)) {
					for (index = 0; index <= FSystemStorage.Count - 1; index++) {
						cert = FSystemStorage[index];
						if (cert.PrivateKeyExists == true) {
							result = result + CertToStr(cert, AppendArchSuffix("system"), remote);
						}
					}
				}
				// When the driver's bitness does not match this process, token entries are always
				// requested remotely, whatever includeToken says.
				if (Pkcs11Unavailable == true) {
					queryRemote = true;
					remoteToken = true;
				} else {
					// A logged-in session is needed before token objects can be read. The finally
					// below closes it once the listing ends, so no session is kept between listing
					// requests.
					bool sessionOpened = EnsurePkcs11Session();
					if ((UsePkcs11Store == true) && (includeToken == true) && sessionOpened) {
						try {
							for (index = 0; index <= FPKCS11Storage.Count - 1; index++) {
								cert = FPKCS11Storage[index];
								if (cert.PrivateKeyExists == true) {
									result = result + CertToStr(cert, AppendArchSuffix("token"), remote);
								}
							}
						} finally {
							ClosePkcs11Session();
						}
					}
				}
				if (queryRemote == true) {
					result = result + FetchCertificatesFrom64BitService(connectionId, false, remoteSystem, remoteToken);
				}
			} finally {
				FCertSharedResource.Done();
			}
			// Removes the comma left by the last entry. Example: "[{a}," becomes "[{a}" and then
			// "[{a}]". With no entries the text is just "[", whose last character is not a comma,
			// so the result is "[]".
			if (result[result.Length - ValueUtilities.One()] == ',') {
				result = ValueUtilities.SubstringSafe(result, ValueUtilities.Zero(), result.Length - 1);
			}
			result = result + "]";
			ApplyCorsHeaders(connectionId);
			Server.RespondJson(connectionId, result, "");
			Server.WriteResponseStatus(connectionId, 200);
		} catch (System.Exception error) {
			SendException(connectionId, error);
		}
	}

	/// <summary>
	/// Deletes the certificate whose hex SHA-256 id is given from both the certificate file and the
	/// key file under the write lock. Each store's lookup writes 200 or 404. System and token
	/// stores are only searched, and a match there writes 403 because they are never changed here.
	/// SaveStorages runs in the finally, so a removal from one file is saved even if a later step
	/// throws.
	/// </summary>
	protected internal void HandleDeleteCertificate(long connectionId, string id) {
		byte[] hashBytes;
		SBTypes.TMessageDigest256 hash = default(SBTypes.TMessageDigest256);
		int index;
		if ((ReadOnlyMode == true) || (StorageEnabled == false)) {
			ApplyCorsHeaders(connectionId);
			Server.WriteResponseStatus(connectionId, 403);
			return;
		}
		try {
			// Opening the key store first makes sure both files are present before anything is
			// removed. This may prompt for the master password.
			EnsureKeyStorage(false);
			// FireDeleteRequest has already rejected ids shorter than 64 characters. The decoded
			// bytes are copied into the digest from offset 0.
			hashBytes = ValueUtilities.HexToBinary(id);
			SBBufferUtils.__Global.ByteArrayToDigest256(hashBytes, 0, ref hash);
			FCertSharedResource.WaitToWrite();
			try {
				index = FCertStorage.FindByHashSHA256(hash);
				if (index >= 0) {
					FCertStorage.Remove(index);
					Server.WriteResponseStatus(connectionId, 200);
				} else {
					Server.WriteResponseStatus(connectionId, 404);
				}
				index = FKeyStorage.FindByHashSHA256(hash);
				if (index >= 0) {
					FKeyStorage.Remove(index);
					Server.WriteResponseStatus(connectionId, 200);
				} else {
					Server.WriteResponseStatus(connectionId, 404);
				}
				if ((FSystemStorage != null) && (FSystemStorage.FindByHashSHA256(hash) >= 0)) {
					Server.WriteResponseStatus(connectionId, 403);
				} else if ((FPKCS11Storage != null) && (FPKCS11Storage.FindByHashSHA256(hash) >= 0)) {
					Server.WriteResponseStatus(connectionId, 403);
				}
			} finally {
				SaveStorages();
				FCertSharedResource.Done();
			}
			ApplyCorsHeaders(connectionId);
		} catch (System.Exception error) {
			SendException(connectionId, error);
		}
	}

	/// <summary>
	/// Signs data posted as {"data": ..., "params": ...}. params is optional base64 text from which
	/// the CN, KeyUsage, Fingerprint, KeyID and StoreType selection criteria are read. The criteria
	/// and the data are copied into inherited fields, and ProcessRequest selects a certificate and
	/// signs. The result is returned as {"sign": ...}. Everything from copying the criteria to
	/// reading the output runs under the FSharedResource write lock, because those fields and
	/// ConnectionId are shared by every connection.
	/// </summary>
	protected internal void HandleSignRequest(long connectionId) {
		SBJSON.TElJsonObject request;
		SBJSON.TElJsonEntity entity;
		SBJSON.TElJsonEntity node;
		string body;
		string data;
		string signature;
		string response;
		string commonName = "";
		string parameters = "";
		string keyUsage = "";
		string fingerprint = "";
		string keyId = "";
		string storeType = "";
		SBStringList.TElStringList parameterList;
		try {
			// Outside read-only mode the key store is opened first. Because skipWhenEmpty is true,
			// the password prompt is skipped while the certificate file holds nothing. A failure
			// here is answered at once and ends the request.
			if (!ReadOnlyMode) {
				try {
					EnsureKeyStorage(true);
				} catch (System.Exception keyStorageError) {
					SendException(connectionId, keyStorageError);
					return;
				}
			}
			body = Server.ReadRequestString(connectionId, "");
			entity = SBJSON.TElJsonEntity.Read(body);
			try {
				if (!(entity is SBJSON.TElJsonObject)) {
					throw new SecureBlackboxErrorBase(17825995, "Invalid request JSON format");
				}
				request = entity as SBJSON.TElJsonObject;
				node = request.GetValueIfExists("data");
				if (node == null) {
					throw new SecureBlackboxErrorBase(17825995, "Invalid request JSON format");
				}
				data = (node as SBJSON.TElJsonValue).AsString;
				node = request.GetValueIfExists("params");
				if (node != null) {
					parameters = (node as SBJSON.TElJsonValue).AsString;
					// The decoded text is loaded into a string list, and each criterion is looked
					// up by name in it. The list is disposed in the finally.
					parameters = SBEncoding.__Global.Base64DecodeString(parameters);
					parameterList = new SBStringList.TElStringList(parameters);
					try {
						commonName = parameterList.Value("CN");
						keyUsage = parameterList.Value("KeyUsage");
						fingerprint = parameterList.Value("Fingerprint");
						keyId = parameterList.Value("KeyID");
						storeType = parameterList.Value("StoreType");
					} finally {
						object disposedList = parameterList;
						ValueUtilities.DisposeAndNull(ref disposedList);
						parameterList = (SBStringList.TElStringList)disposedList;
					}
				}
			} finally {
				object disposedEntity = entity;
				ValueUtilities.DisposeAndNull(ref disposedEntity);
				entity = (SBJSON.TElJsonEntity)disposedEntity;
			}
			FSharedResource.WaitToWrite();
			try {
				// The authenticated user name of this request is kept as SessionToken for the
				// duration of the signing.
				SessionToken = Server.ReadRequestUsername(connectionId);
				ConnectionId = connectionId;
				RequestedCommonName = commonName;
				RequestedKeyUsage = keyUsage;
				RequestedFingerprint = fingerprint;
				RequestedKeyId = keyId;
				RequestedStorageType = storeType;
				SetInputData(data);
				SetInputEncoding(2);
				SetOutputEncoding(2);
				try {
					// ProcessRequest, in the base class, calls back into
					// AssignCertStorageToHandlers, the PKCS#11 session and the event forwarders
					// below, all while this lock is held.
					ProcessRequest();
					signature = GetOutputData();
				} finally {
					// FCustomStorage is cleared after every request so certificates gathered for
					// one signing do not carry over to the next. The PKCS#11 session is closed
					// even when signing fails.
					if (!ReadOnlyMode) {
						FCustomStorage.Clear();
					}
					ClosePkcs11Session();
				}
			} finally {
				FSharedResource.Done();
			}
			response = "{\"sign\": \"" + signature + "\"}";
			Server.RespondJson(connectionId, response, "");
			ApplyCorsHeaders(connectionId);
			Server.WriteResponseStatus(connectionId, 200);
		} catch (System.Exception error) {
			SendException(connectionId, error);
		}
	}

	/// <summary>
	/// Returns the current settings as JSON after re-reading them from the host without applying
	/// them. Alongside the scalar fields it adds "systemStores" (available current-user stores),
	/// "systemStoresSelected" and "pkcs11Slots" ("+" or "-" plus the slot description). Each array
	/// is left out when its source is off or empty. The key secret and PIN are included as stored.
	/// </summary>
	protected internal void HandleGetSettings(long connectionId) {
		SBJSON.TElJsonObject settings;
		SBJSON.TElJsonArray array = null;
		if ((ReadOnlyMode == true) || (StorageEnabled == false)) {
			ApplyCorsHeaders(connectionId);
			Server.WriteResponseStatus(connectionId, 403);
			return;
		}
		try {
			LoadOptions(connectionId, false);
			settings = new SBJSON.TElJsonObject();
			SBStringList.TElStringList list;
			string text;
			try {
				settings.SetIntegerValue("port", Port);
				settings.SetIntegerValue("port64", Port64);
				settings.SetStringValue("keyId", KeyId2);
				settings.SetStringValue("keySecret", KeySecret);
				settings.SetBooleanValue("usePKCS11Store", UsePkcs11Store);
				settings.SetStringValue("pkcs11Driver", Pkcs11Driver);
				settings.SetIntegerValue("pkcs11SlotSelected", Pkcs11SlotSelected);
				settings.SetStringValue("pkcs11Pin", Pkcs11Pin);
				settings.SetBooleanValue("useSystemStores", UseSystemStores);
				// ReadSystemStores returns a new list owned by this method, so both the list and
				// the array are disposed. FSystemStoresSelected at the next step is a field, so
				// only the array made from it is disposed.
				list = ReadSystemStores();
				if ((list != null) && (list.Count > 0)) {
					try {
						array = new SBJSON.TElJsonArray(list);
						settings.SetArray("systemStores", array);
					} finally {
						{
							object disposedList = list;
							ValueUtilities.DisposeAndNull(ref disposedList);
							list = (SBStringList.TElStringList)disposedList;
						}
						{
							object disposedArray = array;
							ValueUtilities.DisposeAndNull(ref disposedArray);
							array = (SBJSON.TElJsonArray)disposedArray;
						}
					}
				}
				list = FSystemStoresSelected;
				if ((list != null) && (list.Count > 0)) {
					try {
						array = new SBJSON.TElJsonArray(list);
						settings.SetArray("systemStoresSelected", array);
					} finally {
						{
							object disposedArray = array;
							ValueUtilities.DisposeAndNull(ref disposedArray);
							array = (SBJSON.TElJsonArray)disposedArray;
						}
					}
				}
				// ReadPKCS11Slots returns null unless the PKCS#11 store is open, so the slot array
				// appears only after SetUsePkcs11Store succeeded.
				list = ReadPKCS11Slots();
				if ((list != null) && (list.Count > 0)) {
					try {
						array = new SBJSON.TElJsonArray(list);
						settings.SetArray("pkcs11Slots", array);
					} finally {
						{
							object disposedList = list;
							ValueUtilities.DisposeAndNull(ref disposedList);
							list = (SBStringList.TElStringList)disposedList;
						}
						{
							object disposedArray = array;
							ValueUtilities.DisposeAndNull(ref disposedArray);
							array = (SBJSON.TElJsonArray)disposedArray;
						}
					}
				}
				text = settings.Write();
			} finally {
				object disposedSettings = settings;
				ValueUtilities.DisposeAndNull(ref disposedSettings);
				settings = (SBJSON.TElJsonObject)disposedSettings;
			}
			ApplyCorsHeaders(connectionId);
			Server.RespondJson(connectionId, text, "");
			Server.WriteResponseStatus(connectionId, 200);
		} catch (System.Exception error) {
			SendException(connectionId, error);
		}
	}

	/// <summary>
	/// Replaces all settings from a JSON body. Every field is required, and a missing one raises
	/// code 17825995, which answers 400. Fields take effect as they are parsed, so a failure
	/// partway leaves the earlier ones, such as the port and PSK values, already changed.
	/// Afterwards the new values go to the host through WriteOption, and the answer is produced by
	/// HandleGetSettings.
	/// </summary>
	protected internal void HandlePutSettings(long connectionId) {
		string storesText;
		if ((ReadOnlyMode == true) || (StorageEnabled == false)) {
			ApplyCorsHeaders(connectionId);
			Server.WriteResponseStatus(connectionId, 403);
			return;
		}
		try {
			SBJSON.TElJsonObject request;
			SBJSON.TElJsonEntity entity;
			SBJSON.TElJsonEntity node;
			string body = Server.ReadRequestString(connectionId, "");
			entity = SBJSON.TElJsonEntity.Read(body);
			try {
				if (!(entity is SBJSON.TElJsonObject)) {
					throw new SecureBlackboxErrorBase(17825995, "Invalid request JSON format");
				}
				request = entity as SBJSON.TElJsonObject;
				node = request.GetValueIfExists("port");
				if (node == null) {
					throw new SecureBlackboxErrorBase(17825995, "Invalid request JSON format");
				}
				Port = (int)(node as SBJSON.TElJsonValue).AsInteger;
				SetPort(Port);
				node = request.GetValueIfExists("port64");
				if (node == null) {
					throw new SecureBlackboxErrorBase(17825995, "Invalid request JSON format");
				}
				Port64 = (int)(node as SBJSON.TElJsonValue).AsInteger;
				node = request.GetValueIfExists("keyId");
				if (node == null) {
					throw new SecureBlackboxErrorBase(17825995, "Invalid request JSON format");
				}
				KeyId2 = (node as SBJSON.TElJsonValue).AsString;
				SetPskKeyId(KeyId2);
				node = request.GetValueIfExists("keySecret");
				if (node == null) {
					throw new SecureBlackboxErrorBase(17825995, "Invalid request JSON format");
				}
				KeySecret = (node as SBJSON.TElJsonValue).AsString;
				SetPskKeySecret(KeySecret);
				node = request.GetValueIfExists("useSystemStores");
				if (node == null) {
					throw new SecureBlackboxErrorBase(17825995, "Invalid request JSON format");
				}
				UseSystemStores = (node as SBJSON.TElJsonValue).AsBoolean;
				node = request.GetValueIfExists("systemStoresSelected");
				// systemStoresSelected must be a JSON array. The selection is rebuilt before
				// SetUseSystemStores so the new system store opens with it.
				if ((node == null) || ((node is SBJSON.TElJsonArray) == false)) {
					throw new SecureBlackboxErrorBase(17825995, "Invalid request JSON format");
				}
				FSystemStoresSelected.Clear();
				SBJSON.TElJsonArray stores = node as SBJSON.TElJsonArray;
				for (int index = 0; index <= stores.Length - 1; index++) {
					FSystemStoresSelected.Add(stores.GetStringValue(index));
				}
				SetUseSystemStores(UseSystemStores);
				node = request.GetValueIfExists("usePKCS11Store");
				if (node == null) {
					throw new SecureBlackboxErrorBase(17825995, "Invalid request JSON format");
				}
				UsePkcs11Store = (node as SBJSON.TElJsonValue).AsBoolean;
				node = request.GetValueIfExists("pkcs11Driver");
				if (node == null) {
					throw new SecureBlackboxErrorBase(17825995, "Invalid request JSON format");
				}
				Pkcs11Driver = (node as SBJSON.TElJsonValue).AsString;
				node = request.GetValueIfExists("pkcs11SlotSelected");
				if (node == null) {
					throw new SecureBlackboxErrorBase(17825995, "Invalid request JSON format");
				}
				Pkcs11SlotSelected = (int)(node as SBJSON.TElJsonValue).AsInteger;
				node = request.GetValueIfExists("pkcs11Pin");
				if (node == null) {
					throw new SecureBlackboxErrorBase(17825995, "Invalid request JSON format");
				}
				Pkcs11Pin = (node as SBJSON.TElJsonValue).AsString;
				// Applied last because SetUsePkcs11Store reads Pkcs11Driver, which is set just
				// above.
				SetUsePkcs11Store(UsePkcs11Store);
			} finally {
				object disposedEntity = entity;
				ValueUtilities.DisposeAndNull(ref disposedEntity);
				entity = (SBJSON.TElJsonEntity)disposedEntity;
			}
			if (EventSink2 != null) {
				EventSink2.FireWriteOption(connectionId, "Port", ValueUtilities.IntToString(Port));
				EventSink2.FireWriteOption(connectionId, "KeyID", KeyId2);
				EventSink2.FireWriteOption(connectionId, "KeySecret", KeySecret);
				// The list text has one name per line. Line breaks are replaced with ';' to
				// produce the form LoadOptions splits back apart.
				storesText = FSystemStoresSelected.Text;
				storesText = SBStrUtils.__Global.StringReplace(storesText, "\r\n", new string(';', 1));
				EventSink2.FireWriteOption(connectionId, "SystemStoresSelected", storesText);
				if (UseSystemStores == true) {
					EventSink2.FireWriteOption(connectionId, "UseSystemStores", "true");
				} else {
					EventSink2.FireWriteOption(connectionId, "UseSystemStores", "false");
				}
				if (UsePkcs11Store == true) {
					EventSink2.FireWriteOption(connectionId, "UsePKCS11Store", "true");
				} else {
					EventSink2.FireWriteOption(connectionId, "UsePKCS11Store", "false");
				}
				EventSink2.FireWriteOption(connectionId, "PKCS11Driver", Pkcs11Driver);
				EventSink2.FireWriteOption(connectionId, "PKCS11SlotSelected", ValueUtilities.IntToString(Pkcs11SlotSelected));
				EventSink2.FireWriteOption(connectionId, "PKCS11Pin", Pkcs11Pin);
			}
			// HandleGetSettings calls LoadOptions(false), so the response echoes what the host now
			// stores rather than only the parsed body.
			HandleGetSettings(connectionId);
		} catch (System.Exception error) {
			SendException(connectionId, error);
		}
	}

	/// <summary>
	/// Deletes the key and certificate files and recreates an empty certificate file. Reached
	/// through GET /keys/reset. If neither file exists, it answers 200 at once. Both in-memory
	/// stores are disposed first so their files are released before deletion. FKeyStorage is left
	/// null, so the next EnsureKeyStorage creates a new key store under a newly prompted password.
	/// The answer is 200 only if both deletions succeeded, otherwise 409.
	/// </summary>
	protected internal void HandleResetStorage(long connectionId) {
		bool keyStorageResult;
		bool certStorageResult;
		if ((ReadOnlyMode == true) || (StorageEnabled == false)) {
			ApplyCorsHeaders(connectionId);
			Server.WriteResponseStatus(connectionId, 403);
			return;
		}
		keyStorageResult = System.IO.File.Exists(KeyStoragePath);
		certStorageResult = System.IO.File.Exists(CertStoragePath);
		if ((keyStorageResult == false) && (certStorageResult == false)) {
			ApplyCorsHeaders(connectionId);
			Server.WriteResponseStatus(connectionId, 200);
			return;
		}
		try {
			if (FKeyStorage != null) {
				object disposedKeyStorage = FKeyStorage;
				ValueUtilities.DisposeAndNull(ref disposedKeyStorage);
				FKeyStorage = (SBCustomCertStorage.TElFileCertStorage)disposedKeyStorage;
			}
			if (FCertStorage != null) {
				object disposedCertStorage = FCertStorage;
				ValueUtilities.DisposeAndNull(ref disposedCertStorage);
				FCertStorage = (SBCustomCertStorage.TElFileCertStorage)disposedCertStorage;
			}
			keyStorageResult = ValueUtilities.TryDeleteFile(KeyStoragePath);
			certStorageResult = ValueUtilities.TryDeleteFile(CertStoragePath);
			FCertStorage = new SBCustomCertStorage.TElFileCertStorage();
			FCertStorage.FileName = CertStoragePath;
			FCertStorage.Save();
			ApplyCorsHeaders(connectionId);
			if ((keyStorageResult == true) && (certStorageResult == true)) {
				Server.WriteResponseStatus(connectionId, 200);
			} else {
				Server.WriteResponseStatus(connectionId, 409);
			}
		} catch (System.Exception error) {
			SendException(connectionId, error);
		}
	}

	/// <summary>
	/// Plain HTML page with the bound port and the TLS mode. No mode check and no CORS headers, and
	/// the status is written before the body.
	/// </summary>
	protected internal void HandleStatusPage(long connectionId) {
		string page = "<html><head><title>DCAuthWebServer status</title></head><body>";
		page = page + "<h1>DCAuthWebServer status page</h1>";
		page = page + "The server is running on port " + ValueUtilities.IntToString(GetListenPort());
		page = page + " (TLS mode: " + ValueUtilities.BoolToString(Server.Options.IsModernTlsMode()) + ")<br />";
		page = page + "</body></html>";
		Server.WriteResponseStatus(connectionId, 200);
		Server.WriteResponseString(connectionId, page, "text/html", "");
	}

	/// <summary>
	/// Checks that the configured driver, slot and PIN can log in. It uses a temporary storage and
	/// session, so FPKCS11Storage and FPKCS11Session are not disturbed. Missing driver or slot
	/// answers 400. An empty stored PIN is asked for through PromptForSecret and is not kept. A
	/// failed login goes to SendException. The session and the storage are closed on every path.
	/// </summary>
	protected internal void HandleTestPkcs11(long connectionId) {
		SBPKCS11CertStorage.TElPKCS11CertStorage storage;
		SBPKCS11Base.TElPKCS11SessionInfo session;
		string pin;
		if (ReadOnlyMode) {
			ApplyCorsHeaders(connectionId);
			Server.WriteResponseStatus(connectionId, 403);
			return;
		}
		if (string.IsNullOrEmpty(Pkcs11Driver) || (Pkcs11SlotSelected < 0)) {
			SendJsonError(connectionId, 400, "Not all needed parameters set");
			return;
		}
		try {
			storage = new SBPKCS11CertStorage.TElPKCS11CertStorage((SBBaseClasses.TSBComponentBase)null);
			try {
				storage.DLLName = Pkcs11Driver;
				storage.Open();
				pin = Pkcs11Pin;
				if (string.IsNullOrEmpty(pin)) {
					pin = PromptForSecret("Read PIN for PKCS#11 token", storage.Module.get_Slot(Pkcs11SlotSelected).SlotDescription);
				}
				session = storage.OpenSession(Pkcs11SlotSelected, true);
				try {
					session.Login(1, pin);
					ApplyCorsHeaders(connectionId);
					Server.WriteResponseStatus(connectionId, 200);
				} finally {
					session.Logout();
					session.Close();
				}
			} finally {
				storage.Close();
				object disposedStorage = storage;
				ValueUtilities.DisposeAndNull(ref disposedStorage);
				storage = (SBPKCS11CertStorage.TElPKCS11CertStorage)disposedStorage;
			}
		} catch (System.Exception error) {
			SendException(connectionId, error);
		}
	}

	/// <summary>
	/// Answers with a JSON error holding the exception type, message and full ToString, plus "code"
	/// for library errors. Code 17825995 gives 400, code 17825997 gives 409, the message "Operation
	/// interrupted by user" gives 403, and anything else gives 500.
	/// </summary>
	protected internal void SendException(long connectionId, System.Exception error) {
		int status;
		string response;
		if (error is SBBaseClasses.ESecureBlackboxError) {
			response = "{\"error\": \"" + error.GetType() + " / " + SecureBlackboxErrorBase.MessageOf(error) + ": " + error.ToString() + "\", \"code\": " + ValueUtilities.IntToString((error as SBBaseClasses.ESecureBlackboxError).ErrorCode) + "}";
		} else {
			response = "{\"error\": \"" + error.GetType() + " / " + SecureBlackboxErrorBase.MessageOf(error) + ": " + error.ToString() + "\"}";
		}
		if (SecureBlackboxErrorBase.CodeOf(error) == 17825995) {
			status = 400;
		} else if (SecureBlackboxErrorBase.CodeOf(error) == 17825997) {
			status = 409;
		} else if (SBStrUtils.__Global.StringEquals(SecureBlackboxErrorBase.MessageOf(error), "Operation interrupted by user")) {
			status = 403;
		} else {
			status = 500;
		}
		ApplyCorsHeaders(connectionId);
		Server.RespondJson(connectionId, response, "");
		Server.WriteResponseStatus(connectionId, status);
	}

	/// <summary>
	/// Answers with the given status and a JSON body carrying only the message.
	/// </summary>
	protected internal void SendJsonError(long connectionId, int status, string message) {
		string response;
		response = "{\"error\": \"" + message + "\"}";
		ApplyCorsHeaders(connectionId);
		Server.RespondJson(connectionId, response, "");
		Server.WriteResponseStatus(connectionId, status);
	}

	/// <summary>
	/// Reports a failure to the host as fatal and local, tagged with the connection of the latest
	/// sign request.
	/// </summary>
	protected internal void ReportError(int code, System.Exception error) {
		if (EventSink2 != null) {
			EventSink2.FireError(ConnectionId, code, true, false, error.Message);
		}
	}

	/// <summary>
	/// Opens the key store once and caches it in FKeyStorage. It does nothing when storage is
	/// disabled or the store is already open. With skipWhenEmpty, it also does nothing while the
	/// loaded certificate file is empty; a null certificate file does not count as empty. The
	/// prompt text depends on whether the file exists. An empty answer raises code 17825996.
	/// </summary>
	protected internal void EnsureKeyStorage(bool skipWhenEmpty) {
		if (!StorageEnabled) {
			return;
		}
		if (FKeyStorage != null) {
			return;
		}
		if ((skipWhenEmpty == true) && (FCertStorage != null) && (FCertStorage.Count == 0)) {
			return;
		}
		bool exists;
		SBCustomCertStorage.TElFileCertStorage storage;
		exists = System.IO.File.Exists(KeyStoragePath);
		// Existing file: ask for the password to read it. Missing file: ask for a new password and
		// save an empty store under it below.
		if (exists == true) {
			KeyPassword = PromptForSecret("Read keys storage", KeyStoragePath);
		} else {
			KeyPassword = PromptForSecret("Create keys storage", KeyStoragePath);
		}
		if (string.IsNullOrEmpty(KeyPassword)) {
			throw new SecureBlackboxErrorBase(17825996, "User did not enter master password");
		}
		storage = new SBCustomCertStorage.TElFileCertStorage();
		try {
			storage.FileName = KeyStoragePath;
			storage.Password = KeyPassword;
			if (exists == true) {
				storage.Reload();
			} else {
				storage.Save();
			}
			// FKeyStorage is set only after a successful load or save, so a failed attempt leaves
			// it null.
			FKeyStorage = storage;
			StorageType = "file";
		} catch (System.Exception) {
			object disposedStorage = storage;
			ValueUtilities.DisposeAndNull(ref disposedStorage);
			storage = (SBCustomCertStorage.TElFileCertStorage)disposedStorage;
			KeyPassword = "";
			throw;
		}
	}

	/// <summary>
	/// Writes both files when storage is on and not read-only. The key store is skipped while it
	/// has not been opened.
	/// </summary>
	protected internal void SaveStorages() {
		if ((ReadOnlyMode == true) || (StorageEnabled == false)) {
			return;
		}
		if (FCertStorage != null) {
			FCertStorage.Save();
		}
		if (FKeyStorage != null) {
			FKeyStorage.Save();
		}
	}

	/// <summary>
	/// Adds a certificate entry loaded from ServerCertificatePath and its password to the server's
	/// certificate list, but only when a path is set and the server is in modern TLS mode.
	/// StartServer2 calls it before Server.Start.
	/// </summary>
	protected internal void RegisterServerCertificate() {
		if (string.IsNullOrEmpty(ServerCertificatePath) || (Server.Options.IsModernTlsMode() == false)) {
			return;
		}
		CertificateEntry entry = new CertificateEntry(ServerCertificatePath, ServerCertificatePassword);
		try {
			Server.GetClientCertificates().Add(entry);
		} finally {
			object disposedEntry = entry;
			ValueUtilities.DisposeAndNull(ref disposedEntry);
			entry = (CertificateEntry)disposedEntry;
		}
	}

	/// <summary>
	/// Lists the current user's available system stores into a new list that the caller owns. It
	/// returns null when system stores are off or when listing them throws.
	/// </summary>
	protected internal SBStringList.TElStringList ReadSystemStores() {
		SBStringList.TElStringList stores = null;
		if (UseSystemStores == false) {
			return stores;
		}
		stores = new SBStringList.TElStringList();
		try {
			SBWinCertStorage.TElWinCertStorage.MetaClass.Instance.GetAvailableStores(stores, SBWinCertStorage.TSBStorageAccessType.atCurrentUser);
		} catch (System.Exception) {
			object disposedStores = stores;
			ValueUtilities.DisposeAndNull(ref disposedStores);
			stores = (SBStringList.TElStringList)disposedStores;
			stores = null;
		}
		return stores;
	}

	protected internal void ReleaseSystemStorage() {
		if (FSystemStorage != null) {
			object disposedStorage = FSystemStorage;
			ValueUtilities.DisposeAndNull(ref disposedStorage);
			FSystemStorage = (SBWinCertStorage.TElWinCertStorage)disposedStorage;
		}
	}

	/// <summary>
	/// Always drops the current system store object, then, when enabled, builds a new one over
	/// FSystemStoresSelected and preloads its certificates. The selection must therefore be set
	/// before this call. EndUpdate runs in the finally, so the store list is not left mid-update if
	/// preloading throws.
	/// </summary>
	protected internal void SetUseSystemStores(bool value) {
		UseSystemStores = value;
		ReleaseSystemStorage();
		if (value == true) {
			FSystemStorage = new SBWinCertStorage.TElWinCertStorage();
			FSystemStorage.SystemStores.BeginUpdate();
			try {
				FSystemStorage.SystemStores.Assign(FSystemStoresSelected);
				FSystemStorage.PreloadCertificates();
			} finally {
				FSystemStorage.SystemStores.EndUpdate();
			}
		} else {
			ReleaseSystemStorage();
		}
	}

	/// <summary>
	/// One entry per slot of the open module: "+" before the description when a token is present,
	/// "-" when it is not. Returns null when PKCS#11 is off or no module is open.
	/// </summary>
	protected internal SBStringList.TElStringList ReadPKCS11Slots() {
		SBStringList.TElStringList slots = null;
		if ((UsePkcs11Store == false) || (FPKCS11Storage == null) || (FPKCS11Storage.Module == null)) {
			return slots;
		}
		slots = new SBStringList.TElStringList();
		for (int index = 0; index <= FPKCS11Storage.Module.SlotCount - 1; index++) {
			if (FPKCS11Storage.Module.get_Slot(index).TokenPresent == true) {
				slots.Add("+" + FPKCS11Storage.Module.get_Slot(index).SlotDescription);
			} else {
				slots.Add("-" + FPKCS11Storage.Module.get_Slot(index).SlotDescription);
			}
		}
		return slots;
	}

	/// <summary>
	/// Closes any open PKCS#11 store and, if enabled with a driver set, opens a new one. A driver
	/// whose bitness differs from this process, or can't be read, sets Pkcs11Unavailable and leaves
	/// the store closed, so listings go to the second instance. Example: in a 32-bit process a
	/// 64-bit DLL gives 64, which is not 32, so it is marked unavailable. Open errors are reported
	/// to the host with code 17825998 and not thrown.
	/// </summary>
	protected internal void SetUsePkcs11Store(bool value) {
		bool opened;
		int bitness;
		UsePkcs11Store = value;
		ClosePkcs11Storage();
		opened = false;
		Pkcs11Unavailable = false;
		if ((value == true) && (string.IsNullOrEmpty(Pkcs11Driver) == false)) {
			bitness = DetectDllBitness(Pkcs11Driver);
			if (((Is64BitProcess == true) && (bitness != 64)) || ((Is64BitProcess == false) && (bitness != 32)) || (bitness == 0)) {
				Pkcs11Unavailable = true;
				return;
			}
			FPKCS11Storage = new SBPKCS11CertStorage.TElPKCS11CertStorage((SBBaseClasses.TSBComponentBase)null);
			FPKCS11Storage.DLLName = Pkcs11Driver;
			try {
				FPKCS11Storage.Open();
				opened = true;
			} catch (System.Exception error) {
				// ClosePkcs11Storage disposes the failed instance and sets the field to null; the
				// retry below builds a fresh one.
				ClosePkcs11Storage();
				ReportError(17825998, error);
			}
			if (opened == false) {
				try {
					FPKCS11Storage = new SBPKCS11CertStorage.TElPKCS11CertStorage((SBBaseClasses.TSBComponentBase)null);
					FPKCS11Storage.DLLName = Pkcs11Driver;
					// The retry adds option flag 512 to the options before opening. If this also
					// fails, the store stays null and PKCS#11 is simply absent.
					FPKCS11Storage.PKCS11Options = FPKCS11Storage.PKCS11Options | 512;
					FPKCS11Storage.Open();
				} catch (System.Exception error) {
					ClosePkcs11Storage();
					ReportError(17825998, error);
				}
			}
		} else {
			ClosePkcs11Storage();
		}
	}

	/// <summary>
	/// Returns true when a logged-in session is or becomes available. It needs an open store and a
	/// selected slot, and otherwise returns false. The slot is refreshed so a token inserted or
	/// removed since the last call is seen. A PIN asked for here is kept in Pkcs11Pin for later
	/// sessions. Library errors 224 and 50 give false; any other error is rethrown.
	/// </summary>
	protected internal bool EnsurePkcs11Session() {
		bool result;
		result = (FPKCS11Session != null);
		if (result == true) {
			return result;
		}
		if ((FPKCS11Session == null) && (FPKCS11Storage != null) && (Pkcs11SlotSelected >= 0)) {
			try {
				FPKCS11Storage.Module.get_Slot(Pkcs11SlotSelected).Refresh();
				if (FPKCS11Storage.Module.get_Slot(Pkcs11SlotSelected).TokenPresent == true) {
					if (string.IsNullOrEmpty(Pkcs11Pin)) {
						Pkcs11Pin = PromptForSecret("Read PIN for PKCS#11 token", FPKCS11Storage.Module.get_Slot(Pkcs11SlotSelected).SlotDescription);
					}
					FPKCS11Session = FPKCS11Storage.OpenSession(Pkcs11SlotSelected, true);
					FPKCS11Session.Login(1, Pkcs11Pin);
					result = true;
				} else {
					result = false;
				}
			} catch (SBBaseClasses.ESecureBlackboxError error) {
				if ((error.ErrorCode == 224) || (error.ErrorCode == 50)) {
					result = false;
				} else {
					throw;
				}
			}
		}
		return result;
	}

	/// <summary>
	/// Logs out and closes, then sets the field to null so the next EnsurePkcs11Session opens a new
	/// session.
	/// </summary>
	protected internal void ClosePkcs11Session() {
		if (FPKCS11Session != null) {
			FPKCS11Session.Logout();
			FPKCS11Session.Close();
			FPKCS11Session = null;
		}
	}

	/// <summary>
	/// Returns 64, 32 or 0 for a DLL file. It reads a 32-bit offset stored at byte 60, seeks to it,
	/// checks a 32-bit signature there against a fixed value, and maps the 16-bit field that
	/// follows to a bitness. An unknown value, a wrong signature, or any I/O error such as a
	/// missing or short file gives 0. The early return inside the try still closes both streams
	/// through the finally.
	/// </summary>
	protected internal int DetectDllBitness(string path) {
		int bitness = 0;
		try {
			System.IO.FileStream fs = new System.IO.FileStream(path, System.IO.FileMode.Open, System.IO.FileAccess.Read);
			System.IO.BinaryReader br = new System.IO.BinaryReader(fs);
			try {
				fs.Seek(60, System.IO.SeekOrigin.Begin);
				int i = br.ReadInt32();
				fs.Seek(i, System.IO.SeekOrigin.Begin);
				uint sig = br.ReadUInt32();
				if (sig != 17744) { return 0; }
				ushort machine = br.ReadUInt16();
				if (machine == 34404 || machine == 512) {
					bitness = 64;
				} else if (machine == 332) {
					bitness = 32;
				} else {
					bitness = 0;
				}
			} finally {
				br.Close();
				fs.Close();
			}
		} catch (System.Exception) {
			bitness = 0;
		}
		return bitness;
	}

	/// <summary>
	/// Closes the module and disposes the store; the field ends up null, which other methods use as
	/// "not open".
	/// </summary>
	protected internal void ClosePkcs11Storage() {
		if (FPKCS11Storage != null) {
			FPKCS11Storage.Close();
			object disposedStorage = FPKCS11Storage;
			ValueUtilities.DisposeAndNull(ref disposedStorage);
			FPKCS11Storage = (SBPKCS11CertStorage.TElPKCS11CertStorage)disposedStorage;
		}
	}

	/// <summary>
	/// Rebuilds the memory store that signing picks certificates from: the base storage, the key
	/// store, system certificates with keys (only when not delegated to the second instance), and
	/// token certificates with keys (only when a session can be opened). In read-only mode the base
	/// behavior is used unchanged. The base method runs in the finally, so handlers are set up even
	/// if gathering stops partway. FCustomStorage exists only after StartServer2 has run outside
	/// read-only mode.
	/// </summary>
	protected internal override void AssignCertStorageToHandlers() {
		if (ReadOnlyMode == true) {
			base.AssignCertStorageToHandlers();
			return;
		}
		try {
			FCustomStorage.Clear();
			if (FStorage != null) {
				for (int index = 0; index <= FStorage.Count - 1; index++) {
					FCustomStorage.Add(FStorage[index], true);
				}
			}
			if ((FKeyStorage != null) && (StorageEnabled == true)) {
				for (int index = 0; index <= FKeyStorage.Count - 1; index++) {
					FCustomStorage.Add(FKeyStorage[index], true);
				}
			}
			if ((Use64BitService == false) && (FSystemStorage != null)) {
				for (int index = 0; index <= FSystemStorage.Count - 1; index++) {
					if (FSystemStorage[index].PrivateKeyExists == true) {
						FCustomStorage.Add(FSystemStorage[index], true);
					}
				}
			}
			if ((FPKCS11Storage != null) && (EnsurePkcs11Session() == true)) {
				for (int index = 0; index <= FPKCS11Storage.Count - 1; index++) {
					if (FPKCS11Storage[index].PrivateKeyExists == true) {
						FCustomStorage.Add(FPKCS11Storage[index], true);
					}
				}
			}
		} finally {
			base.AssignCertStorageToHandlers();
		}
	}

	/// <summary>
	/// When Use64BitService is off, it returns an empty signature. Otherwise it posts the data, and
	/// any parameters base64-encoded as the other instance's HandleSignRequest expects, to its
	/// /sign endpoint and returns the "sign" field. A response with "error" or with neither field
	/// throws. Every failure, including those, is rewrapped with code 17825999 and the client's
	/// validation log.
	/// </summary>
	protected internal override void PromptExternalSign(string operationId, string hashAlgorithm, string parameters, string data, string[] signedData) {
		SBHTTPSClient.TElHTTPSClient client;
		System.IO.MemoryStream output;
		int status;
		byte[] responseData;
		string request;
		string url = null;
		if (Use64BitService == false) {
			signedData[0] = "";
			return;
		}
		LogMessage(-1L, 0, "Sending sign request to 64 bit service");
		client = new SBHTTPSClient.TElHTTPSClient();
		output = new System.IO.MemoryStream();
		try {
			try {
				client.OutputStream = output;
				client.SocketTimeout = 30000;
				client.UseCompression = false;
				client.AutoValidateCertificates = false;
				client.OnCertificateValidate += new SBX509.TSBCertificateValidateEvent(tsbCertificateValidateEventCallback);
				url = "https://localhost:" + ValueUtilities.IntToString(Port64) + "/sign";
				if ((parameters != null) && (parameters.Length > 0)) {
					request = "{\"data\": \"" + data + "\", \"params\": \"" + SBEncoding.__Global.Base64EncodeString(parameters, false) + "\"}";
				} else {
					request = "{\"data\": \"" + data + "\"}";
				}
				status = client.Post(url, request);
				LogMessage(-1L, 0, "Result: " + ValueUtilities.IntToString(status));
				if (status != 200) {
					throw new SecureBlackboxErrorBase(17825999, "Failed to query 64-bit service: " + url + ", " + ValueUtilities.IntToString(status));
				}
				SBStreams.__Global.StreamSetPosition(output, 0L);
				responseData = SBStreams.__Global.StreamReadAll(output);
				SBJSON.TElJsonObject response;
				SBJSON.TElJsonEntity entity;
				SBJSON.TElJsonEntity node;
				entity = SBJSON.TElJsonEntity.Read(SBStrUtils.__Global.UTF8ToStr(responseData));
				try {
					if (!(entity is SBJSON.TElJsonObject)) {
						throw new SecureBlackboxErrorBase(17825995, "Invalid response JSON format");
					}
					response = entity as SBJSON.TElJsonObject;
					node = response.GetValueIfExists("sign");
					if (node != null) {
						signedData[0] = (node as SBJSON.TElJsonValue).AsString;
					} else {
						node = response.GetValueIfExists("error");
						if (node != null) {
							throw new SecureBlackboxErrorBase(17825999, "Failed to query 64-bit service: " + url + ", " + (node as SBJSON.TElJsonValue).AsString);
						}
						throw new SecureBlackboxErrorBase(17825995, "Invalid response JSON format");
					}
				} finally {
					object disposedEntity = entity;
					ValueUtilities.DisposeAndNull(ref disposedEntity);
					entity = (SBJSON.TElJsonEntity)disposedEntity;
				}
			} catch (System.Exception error) {
				throw new SecureBlackboxErrorBase(17825999, "Failed to query 64-bit service: " + url + ", " + SecureBlackboxErrorBase.MessageOf(error) + "\r\n" + client.ConnectionInfo.ValidationLog);
			}
		} finally {
			{
				object disposedOutput = output;
				ValueUtilities.DisposeAndNull(ref disposedOutput);
				output = (System.IO.MemoryStream)disposedOutput;
			}
			{
				object disposedClient = client;
				ValueUtilities.DisposeAndNull(ref disposedClient);
				client = (SBHTTPSClient.TElHTTPSClient)disposedClient;
			}
		}
	}

	protected internal void LogMessage(long connectionId, int level, string message) {
		if (EventSink2 != null) {
			EventSink2.FireLog(connectionId, level, message);
		}
	}

	/// <summary>
	/// Sinks that do not implement ISecureServerEvents are ignored, and any previous sink is kept.
	/// </summary>
	protected internal override void SetEventSink(object sink, object context) {
		if (sink is ISecureServerEvents) {
			EventSink2 = (ISecureServerEvents)sink;
		}
	}

	protected internal override void NotifyExternalSign(long connectionId, string operationId, string hashAlgorithm, string parameters, string data, string[] signedData) {
		if (EventSink2 != null) {
			EventSink2.FireExternalSign(connectionId, operationId, hashAlgorithm, parameters, data, signedData);
		}
	}

	/// <summary>
	/// The signing hooks below pass base-class events to the host. Most are tagged with
	/// ConnectionId, which is the connection of the sign request holding FSharedResource.
	/// </summary>
	protected internal override void CollectCertificateInfo(string[] commonName, string[] keyUsage, string[] fingerprint, string[] keyId, string[] storeType) {
		if (EventSink2 != null) {
			EventSink2.FireSelectCert(ConnectionId, commonName, keyUsage, fingerprint, keyId, storeType);
		}
	}

	protected internal override void RaiseKeySecretNeeded(string keyId, string[] keySecret) {
		if (EventSink2 != null) {
			EventSink2.FireKeySecretNeeded(ConnectionId, keyId, keySecret);
		}
	}

	protected internal override void RaiseCustomParametersReceived(string parameters) {
		if (EventSink2 != null) {
			EventSink2.FireCustomParametersReceived(ConnectionId, parameters);
		}
	}

	protected internal override void RaiseParameterReceived(string name, string value) {
		if (EventSink2 != null) {
			EventSink2.FireParameterReceived(ConnectionId, name, value);
		}
	}

	protected internal override void RaiseSignRequest(int requestType, string hashAlgorithm, byte[] hash, string keyId, string certificate, string store, bool[] reject) {
		if (EventSink2 != null) {
			EventSink2.FireSignRequest(ConnectionId, requestType, hashAlgorithm, hash, keyId, certificate, store, reject);
		}
	}

	protected internal override void RaiseSignRequestCompleted(int requestType, string hashAlgorithm, byte[] hash, string keyId, string certificate, string store, byte[] signature) {
		if (EventSink2 != null) {
			EventSink2.FireSignRequestCompleted(ConnectionId, requestType, hashAlgorithm, hash, keyId, certificate, store, signature);
		}
	}

	protected internal override void RequestSecret(string prompt, string description, string[] secret, bool[] cancel) {
		if (EventSink2 != null) {
			EventSink2.FirePasswordNeeded(prompt, description, secret, cancel);
		}
	}

	protected internal override void RaiseError(int code, string message) {
		if (EventSink2 != null) {
			EventSink2.FireError(ConnectionId, code, true, false, message);
		}
	}

	protected internal override void RaiseNotification(string eventId, string eventParam) {
		if (EventSink2 != null) {
			EventSink2.FireNotification(eventId, eventParam);
		}
	}

	/// <summary>
	/// Signs the hash on behalf of the current sign request's connection.
	/// </summary>
	protected internal override void RemoteSign(object sender, byte[] hash, ref byte[] signature) {
		signature = ComputeSignature(ConnectionId, hash);
	}

	public bool IsRunning() {
		return Server.IsActive();
	}

	/// <summary>
	/// The port, host and timeout accessors below read and write settings held by Server; the
	/// endpoint and origin ones use fields of this class.
	/// </summary>
	public int GetPortRangeFrom() {
		return Server.GetPortRangeFrom();
	}

	public void SetPortRangeFrom(int value) {
		Server.SetPortRangeFrom(value);
	}

	public int GetPortRangeTo() {
		return Server.GetPortRangeTo();
	}

	public void SetPortRangeTo(int value) {
		Server.SetPortRangeTo(value);
	}

	/// <summary>
	/// The bound port can differ from the configured one, for example when a port range is in use,
	/// so the status page reports this value.
	/// </summary>
	public int GetListenPort() {
		return Server.GetBoundPort();
	}

	public string GetHost() {
		return Server.GetHost();
	}

	public void SetHost(string value) {
		Server.SetHost(value);
	}

	public int GetConfiguredPort() {
		return Server.GetPort();
	}

	public void SetPort(int value) {
		Server.SetPort(value);
	}

	public string GetSignEndpoint() {
		return SignEndpoint;
	}

	public void SetSignEndpoint(string value) {
		SignEndpoint = value;
	}

	public string GetServerName() {
		return Server.GetAuthRealm();
	}

	public void SetServerName(string value) {
		Server.SetAuthRealm(value);
	}

	public int GetIdleTimeout() {
		return Server.GetAuthDigestExpire();
	}

	public int GetKeepAliveTimeout() {
		return Server.GetAuthMethods();
	}

	public void SetIdleTimeout(int value) {
		Server.SetAuthMethods(value);
	}

	public void SetKeepAliveTimeout(int value) {
		Server.SetAuthDigestExpire(value);
	}

	public string GetAllowedOrigin() {
		return AllowedOrigin;
	}

	public void SetAllowedOrigin(string value) {
		AllowedOrigin = value;
	}

	/// <summary>
	/// Returns the option names, one per line, that LoadOptions reads from the host.
	/// </summary>
	public string GetOptionNames() {
		SBStringList.TElStringList names = new SBStringList.TElStringList();
		try {
			names.Add("Port");
			names.Add("Port64");
			names.Add("KeyID");
			names.Add("KeySecret");
			names.Add("UseSystemStores");
			names.Add("UsePKCS11Store");
			names.Add("PKCS11Driver");
			names.Add("PKCS11SlotSelected");
			names.Add("PKCS11Pin");
			names.Add("SystemStoresSelected");
			return names.Text;
		} finally {
			object disposedNames = names;
			ValueUtilities.DisposeAndNull(ref disposedNames);
			names = (SBStringList.TElStringList)disposedNames;
		}
	}

	public string GetWebsiteName() {
		return Server.GetCommonName();
	}

	public void SetWebsiteName(string value) {
		Server.SetCommonName(value);
	}

	public CertificateList2 GetDefaultHandlers() {
		return Server.ClientCertificates;
	}

	public void SetDefaultHandlers(CertificateList2 value) {
		Server.SetClientCertificates(value);
	}

	public int GetSessionTimeout() {
		return Server.GetSessionTimeout();
	}

	public void SetSessionTimeout(int value) {
		Server.SetSessionTimeout(value);
	}

	public int GetHandshakeTimeout() {
		return Server.GetHandshakeTimeout();
	}

	public void SetHandshakeTimeout(int value) {
		Server.SetHandshakeTimeout(value);
	}

	public TlsSettingsData GetTlsSettings() {
		return Server.Options;
	}

	public SocketSettingsStore GetTransport() {
		return Server.Settings;
	}

	public ConnectionInfoCore GetEndpointInfo() {
		return Server.PinnedClient2;
	}

	public CertificateList2 GetHandlerSet() {
		return Server.PinnedClientCertificates2;
	}

	public UserCollection GetRequestHandler() {
		return Server.ActiveList;
	}

	public void SetRequestHandler(UserCollection value) {
		Server.ActiveList = value;
	}

	/// <summary>
	/// In a 64-bit process, options are re-read and applied on every GET, POST, DELETE and OPTIONS
	/// request, so host changes take effect without a restart. Each call reopens the system and
	/// PKCS#11 stores.
	/// </summary>
	public void ReloadOptionsIf64Bit() {
		if (Is64BitProcess == true) {
			LoadOptions(-1L, true);
		}
	}

	/// <summary>
	/// Requests with any other method are answered 405 and marked as handled.
	/// </summary>
	public void FireCustomRequest(long connectionId, string url, string method, bool[] handled) {
		Server.WriteResponseStatus(connectionId, 405);
		handled[0] = true;
	}

	public void FireFileError(long connectionId, string fileName, int errorCode) {
	}

	public void FireAuthAttempt(long connectionId, string httpMethod, string uri, string authMethod, string username, string password, bool[] allow) {
		if (EventSink2 != null) {
			EventSink2.FireAuthAttempt(connectionId, httpMethod, uri, authMethod, username, password, allow);
		}
	}

	/// <summary>
	/// Routes GET requests: "/keys?query" lists chosen sources, an exact "/keys" lists every local
	/// source, and the settings, status, "/keys/reset" and "/settings/test/pkcs11" URIs have their
	/// own handlers. Anything else is 404. handled is set only when no exception escapes, and an
	/// exception is answered through SendException.
	/// </summary>
	public void FireGetRequest(long connectionId, string uri, bool[] handled) {
		try {
			ReloadOptionsIf64Bit();
			if (SBStrUtils.__Global.StringStartsWith(uri, KeysEndpoint + "?")) {
				string query;
				bool includeFile;
				bool includeSystem;
				bool includeToken;
				bool fromLocalService;
				// Takes everything after the endpoint and its "?". Example:
				// "/keys?file=true&src=localsvc" gives "file=true&src=localsvc". A bare "/keys?"
				// gives an empty query, which is answered 400.
				query = ValueUtilities.SubstringFrom(uri, ((KeysEndpoint != null) ? KeysEndpoint.Length : 0) + ValueUtilities.Zero() + 1);
				includeFile = false;
				includeSystem = false;
				includeToken = false;
				fromLocalService = false;
				if (string.IsNullOrEmpty(query)) {
					Server.WriteResponseStatus(connectionId, 400);
				} else {
					string value;
					SBStringList.TElStringList queryParameters = new SBStringList.TElStringList();
					try {
						SBHTTPSCommon.TElHTTPUtils.ParseHTTPParameters(query, queryParameters);
						value = queryParameters.Value("file");
						includeFile = SBStrUtils.__Global.StringEqualsIgnoreCase(value, "true");
						value = queryParameters.Value("system");
						includeSystem = SBStrUtils.__Global.StringEqualsIgnoreCase(value, "true");
						value = queryParameters.Value("token");
						includeToken = SBStrUtils.__Global.StringEqualsIgnoreCase(value, "true");
						value = queryParameters.Value("src");
						// src=localsvc marks the request as coming from the other instance, so the
						// returned entries are flagged as remote.
						fromLocalService = SBStrUtils.__Global.StringEqualsIgnoreCase(value, "localsvc");
					} finally {
						object disposedParameters = queryParameters;
						ValueUtilities.DisposeAndNull(ref disposedParameters);
						queryParameters = (SBStringList.TElStringList)disposedParameters;
					}
					HandleGetCertificates(connectionId, includeFile, includeSystem, includeToken, fromLocalService);
				}
			} else if (uri == KeysEndpoint) {
				HandleGetCertificates(connectionId, true, true, true, false);
			} else if (uri == SettingsEndpoint) {
				HandleGetSettings(connectionId);
			} else if (uri == StatusEndpoint) {
				HandleStatusPage(connectionId);
			} else if (uri == (KeysEndpoint + "/reset")) {
				HandleResetStorage(connectionId);
			} else if (uri == (SettingsEndpoint + "/test/pkcs11")) {
				HandleTestPkcs11(connectionId);
			} else {
				Server.WriteResponseStatus(connectionId, 404);
			}
			handled[0] = true;
		} catch (System.Exception error) {
			SendException(connectionId, error);
		}
	}

	public void FirePostRequest(long connectionId, string uri, bool[] handled) {
		try {
			ReloadOptionsIf64Bit();
			if (uri == SignEndpoint) {
				HandleSignRequest(connectionId);
			} else if (uri == KeysEndpoint) {
				HandlePostKeys(connectionId);
			} else if (uri == SettingsEndpoint) {
				HandlePutSettings(connectionId);
			} else {
				Server.WriteResponseStatus(connectionId, 404);
			}
			handled[0] = true;
		} catch (System.Exception error) {
			SendException(connectionId, error);
		}
	}

	public void FireHeadRequest(long connectionId, string uri, bool[] handled) {
	}

	public void FirePutRequest(long connectionId, string uri, bool[] handled) {
	}

	/// <summary>
	/// Accepts only "/keys/{id}" where the id is at least 64 characters, the length of the hex
	/// SHA-256 ids that CertToStr produces. Anything shorter, or any other URI, is answered 400.
	/// </summary>
	public void FireDeleteRequest(long connectionId, string uri, bool[] handled) {
		try {
			ReloadOptionsIf64Bit();
			if (SBStrUtils.__Global.StringStartsWith(uri, KeysEndpoint + "/")) {
				string id;
				id = ValueUtilities.SubstringFrom(uri, ((KeysEndpoint != null) ? KeysEndpoint.Length : 0) + ValueUtilities.Zero() + 1);
				if ((id == null) || (id.Length < 64)) {
					Server.WriteResponseStatus(connectionId, 400);
				} else {
					HandleDeleteCertificate(connectionId, id);
				}
			} else {
				Server.WriteResponseStatus(connectionId, 400);
			}
			handled[0] = true;
		} catch (System.Exception error) {
			SendException(connectionId, error);
		}
	}

	/// <summary>
	/// CORS preflight: always 200 with the CORS headers, with no routing or authentication.
	/// </summary>
	public void FireOptionsRequest(long connectionId, string uri, bool[] handled) {
		ReloadOptionsIf64Bit();
		ApplyCorsHeaders(connectionId);
		Server.WriteResponseStatus(connectionId, 200);
		handled[0] = true;
	}

	/// <summary>
	/// TRACE and PATCH, like HEAD and PUT above, are left as the server passes them; settings are
	/// updated through POST.
	/// </summary>
	public void FireTraceRequest(long connectionId, string uri, bool[] handled) {
	}

	public void FirePatchRequest(long connectionId, string uri, bool[] handled) {
	}

	/// <summary>
	/// The connection and TLS events below pass server callbacks to the host unchanged; with no
	/// sink, the out-arrays keep whatever the server put in them.
	/// </summary>
	public void FireAccept(string remoteAddress, int remotePort, bool[] accept) {
		if (EventSink2 != null) {
			EventSink2.FireAccept(remoteAddress, remotePort, accept);
		}
	}

	public void FireError(long connectionId, int errorCode, bool fatal, bool remote, string description) {
		if (EventSink2 != null) {
			EventSink2.FireError(connectionId, errorCode, fatal, remote, description);
		}
	}

	public void FireConnect(long connectionId, string remoteAddress, int remotePort) {
		if (EventSink2 != null) {
			EventSink2.FireConnect(connectionId, remoteAddress, remotePort);
		}
	}

	public void FireDisconnect(long connectionId) {
		if (EventSink2 != null) {
			EventSink2.FireDisconnect(connectionId);
		}
	}

	public void FireTLSEstablished(long connectionId) {
		if (EventSink2 != null) {
			EventSink2.FireTLSEstablished(connectionId);
		}
	}

	public void FireTLSShutdown(long connectionId) {
		if (EventSink2 != null) {
			EventSink2.FireTLSShutdown(connectionId);
		}
	}

	public void FireTLSHandshake(long connectionId, string serverName, bool[] abort) {
		if (EventSink2 != null) {
			EventSink2.FireTLSHandshake(connectionId, serverName, abort);
		}
	}

	public void FireTLSPSK(long connectionId, string identity, string[] psk, string[] ciphersuite) {
		if (EventSink2 != null) {
			EventSink2.FireTLSPSK(connectionId, identity, psk, ciphersuite);
		}
	}

	public void FireTLSCertValidate(long connectionId, bool[] accept) {
		if (EventSink2 != null) {
			EventSink2.FireTLSCertValidate(connectionId, accept);
		}
	}

	public void FireData(long connectionId, byte[] buffer) {
	}

	public void OnExternalSign(long connectionId, string operationId, string hashAlgorithm, string parameters, string data, string[] signedData) {
		if (EventSink2 != null) {
			EventSink2.FireExternalSign(connectionId, operationId, hashAlgorithm, parameters, data, signedData);
		}
	}
	/// <summary>
	/// All three interface versions of the external-sign callback lead to OnExternalSign.
	/// </summary>
	void IConnectionEvents.FireExternalSign(long connectionId, string operationId, string hashAlgorithm, string parameters, string data, string[] signedData) {
		this.OnExternalSign(connectionId, operationId, hashAlgorithm, parameters, data, signedData);
	}
	void IHttpExternalSignEvents.FireExternalSign(long connectionId, string operationId, string hashAlgorithm, string parameters, string data, string[] signedData) {
		this.OnExternalSign(connectionId, operationId, hashAlgorithm, parameters, data, signedData);
	}
	void IHttpServerEvents2.FireExternalSign(long connectionId, string operationId, string hashAlgorithm, string parameters, string data, string[] signedData) {
		this.OnExternalSign(connectionId, operationId, hashAlgorithm, parameters, data, signedData);
	}

	public void ForwardLog(long connectionId, int level, string message) {
		LogMessage(connectionId, level, message);
	}

	public void FireNotification(string eventId, string eventParam) {
		if (EventSink2 != null) {
			EventSink2.FireNotification(eventId, eventParam);
		}
	}

	/// <summary>
	/// Answers the configuration names this class owns, formatted by the shared converter; other
	/// names go to the base class. CertPassword maps to the inherited Password.
	/// </summary>
	protected internal override string GetConfig(string name) {
		string result;
		if (ValueUtilities.EqualsIgnoreCase(name, "Host")) {
			result = GetConverter().FormatString(GetHost());
		} else if (ValueUtilities.EqualsIgnoreCase(name, "WebsiteName")) {
			result = GetConverter().FormatString(GetWebsiteName());
		} else if (ValueUtilities.EqualsIgnoreCase(name, "Port")) {
			result = GetConverter().FormatLong(GetConfiguredPort());
		} else if (ValueUtilities.EqualsIgnoreCase(name, "PortRangeFrom")) {
			result = GetConverter().FormatLong(GetPortRangeFrom());
		} else if (ValueUtilities.EqualsIgnoreCase(name, "PortRangeTo")) {
			result = GetConverter().FormatLong(GetPortRangeTo());
		} else if (ValueUtilities.EqualsIgnoreCase(name, "SessionTimeout")) {
			result = GetConverter().FormatLong(GetSessionTimeout());
		} else if (ValueUtilities.EqualsIgnoreCase(name, "HandshakeTimeout")) {
			result = GetConverter().FormatLong(GetHandshakeTimeout());
		} else if (ValueUtilities.EqualsIgnoreCase(name, "TLSExtensions")) {
			result = GetConverter().FormatString(Server.GetTlsExtensions());
		} else if (ValueUtilities.EqualsIgnoreCase(name, "DualStack")) {
			result = GetConverter().FormatBool(Server.GetDualStack());
		} else if (ValueUtilities.EqualsIgnoreCase(name, "Port64")) {
			result = GetConverter().FormatLong(Port64);
		} else if (ValueUtilities.EqualsIgnoreCase(name, "ReadOnlyMode")) {
			result = GetConverter().FormatBool(ReadOnlyMode);
		} else if (ValueUtilities.EqualsIgnoreCase(name, "CertStoragePath")) {
			result = GetConverter().FormatString(CertStoragePath);
		} else if (ValueUtilities.EqualsIgnoreCase(name, "KeyStoragePath")) {
			result = GetConverter().FormatString(KeyStoragePath);
		} else if (ValueUtilities.EqualsIgnoreCase(name, "CertPassword")) {
			result = GetConverter().FormatString(Password);
		} else if (ValueUtilities.EqualsIgnoreCase(name, "KeysEndpoint")) {
			result = GetConverter().FormatString(KeysEndpoint);
		} else if (ValueUtilities.EqualsIgnoreCase(name, "SettingsEndpoint")) {
			result = GetConverter().FormatString(SettingsEndpoint);
		} else if (ValueUtilities.EqualsIgnoreCase(name, "StatusEndpoint")) {
			result = GetConverter().FormatString(StatusEndpoint);
		} else if (ValueUtilities.EqualsIgnoreCase(name, "ServerCertificatePath")) {
			result = GetConverter().FormatString(ServerCertificatePath);
		} else if (ValueUtilities.EqualsIgnoreCase(name, "ServerCertificatePassword")) {
			result = GetConverter().FormatString(ServerCertificatePassword);
		} else if (ValueUtilities.EqualsIgnoreCase(name, "Use64BitService")) {
			result = GetConverter().FormatBool(Use64BitService);
		} else if (ValueUtilities.EqualsIgnoreCase(name, "Is64BitProcess")) {
			result = GetConverter().FormatBool(Is64BitProcess);
		} else {
			result = base.GetConfig(name);
		}
		return result;
	}

	/// <summary>
	/// Parses and stores configuration values. An unparsable Port falls back to 443 and Port64 to
	/// 8889, and the two bitness flags fall back to false. StartServer2 reads ReadOnlyMode and the
	/// storage paths, so changes to them apply at the next start.
	/// </summary>
	protected internal override void SetConfig(string name, string value) {
		if (ValueUtilities.EqualsIgnoreCase(name, "Host")) {
			SetHost(GetConverter().FormatRaw(value));
		} else if (ValueUtilities.EqualsIgnoreCase(name, "WebsiteName")) {
			SetWebsiteName(GetConverter().FormatRaw(value));
		} else if (ValueUtilities.EqualsIgnoreCase(name, "Port")) {
			SetPort(GetConverter().ParseIntValueOr(value, 443));
		} else if (ValueUtilities.EqualsIgnoreCase(name, "PortRangeFrom")) {
			SetPortRangeFrom(GetConverter().ParseIntValue(value));
		} else if (ValueUtilities.EqualsIgnoreCase(name, "PortRangeTo")) {
			SetPortRangeTo(GetConverter().ParseIntValue(value));
		} else if (ValueUtilities.EqualsIgnoreCase(name, "SessionTimeout")) {
			SetSessionTimeout(GetConverter().ParseIntValue(value));
		} else if (ValueUtilities.EqualsIgnoreCase(name, "HandshakeTimeout")) {
			SetHandshakeTimeout(GetConverter().ParseIntValue(value));
		} else if (ValueUtilities.EqualsIgnoreCase(name, "TLSExtensions")) {
			Server.SetTlsExtensions(GetConverter().FormatRaw(value));
		} else if (ValueUtilities.EqualsIgnoreCase(name, "DualStack")) {
			Server.SetDualStack(GetConverter().ParseBoolValue(value));
		} else if (ValueUtilities.EqualsIgnoreCase(name, "Port64")) {
			Port64 = GetConverter().ParseIntValueOr(value, 8889);
		} else if (ValueUtilities.EqualsIgnoreCase(name, "ReadOnlyMode")) {
			ReadOnlyMode = GetConverter().ParseBoolValue(value);
		} else if (ValueUtilities.EqualsIgnoreCase(name, "CertStoragePath")) {
			CertStoragePath = GetConverter().FormatRaw(value);
		} else if (ValueUtilities.EqualsIgnoreCase(name, "KeyStoragePath")) {
			KeyStoragePath = GetConverter().FormatRaw(value);
		} else if (ValueUtilities.EqualsIgnoreCase(name, "CertPassword")) {
			Password = GetConverter().FormatRaw(value);
		} else if (ValueUtilities.EqualsIgnoreCase(name, "KeysEndpoint")) {
			KeysEndpoint = GetConverter().FormatRaw(value);
		} else if (ValueUtilities.EqualsIgnoreCase(name, "SettingsEndpoint")) {
			SettingsEndpoint = GetConverter().FormatRaw(value);
		} else if (ValueUtilities.EqualsIgnoreCase(name, "StatusEndpoint")) {
			StatusEndpoint = GetConverter().FormatRaw(value);
		} else if (ValueUtilities.EqualsIgnoreCase(name, "ServerCertificatePath")) {
			ServerCertificatePath = GetConverter().FormatRaw(value);
		} else if (ValueUtilities.EqualsIgnoreCase(name, "ServerCertificatePassword")) {
			ServerCertificatePassword = GetConverter().FormatRaw(value);
		} else if (ValueUtilities.EqualsIgnoreCase(name, "Use64BitService")) {
			Use64BitService = GetConverter().ParseBoolValueOr(value, false);
		} else if (ValueUtilities.EqualsIgnoreCase(name, "Is64BitProcess")) {
			Is64BitProcess = GetConverter().ParseBoolValueOr(value, false);
		} else {
			base.SetConfig(name, value);
		}
	}

	/// <summary>
	/// The base state is cleared first, and then ResetSettings rebuilds the server with default
	/// settings.
	/// </summary>
	protected internal override void ClearState() {
		base.ClearState();
		ResetSettings();
	}

	/// <summary>
	/// The locks and FSystemStoresSelected must exist before ResetSettings runs, because it clears
	/// that list and releases the stores.
	/// </summary>
	public SigningWebServer(object owner, object context) : base(owner, context) {
		Server = null;
		FSharedResource = SBSharedResource.__Global.SharedResourcePool().Acquire();
		FCertSharedResource = SBSharedResource.__Global.SharedResourcePool().Acquire();
		FSystemStoresSelected = new SBStringList.TElStringList();
		FSystemStorage = null;
		FPKCS11Storage = null;
		FPKCS11Session = null;
		ResetSettings();
	}

	/// <summary>
	/// Stops the server, saves the stores while they are still open, closes the system and PKCS#11
	/// objects, returns both locks to the pool, and disposes the remaining objects before the base
	/// cleanup.
	/// </summary>
	public override void DisposeManaged() {
		if (Server.IsActive()) {
			Server.Stop();
		}
		SaveStorages();
		ReleaseSystemStorage();
		ClosePkcs11Session();
		ClosePkcs11Storage();
		SBSharedResource.__Global.SharedResourcePool().NeoReleaseAndNil(ref FSharedResource);
		SBSharedResource.__Global.SharedResourcePool().NeoReleaseAndNil(ref FCertSharedResource);
		object disposed = FCustomStorage;
		ValueUtilities.DisposeAndNull(ref disposed);
		FCustomStorage = (SBCustomCertStorage.TElCustomCertStorage)disposed;
		disposed = FCertStorage;
		ValueUtilities.DisposeAndNull(ref disposed);
		FCertStorage = (SBCustomCertStorage.TElFileCertStorage)disposed;
		disposed = FSystemStoresSelected;
		ValueUtilities.DisposeAndNull(ref disposed);
		FSystemStoresSelected = (SBStringList.TElStringList)disposed;
		disposed = Server;
		ValueUtilities.DisposeAndNull(ref disposed);
		Server = (RestHttpsServer)disposed;
		base.DisposeManaged();
	}

	/// <summary>
	/// Starts serving. If the server is already running, it throws code 17825994 to the caller.
	/// Otherwise it loads or creates the certificate file (when storage is on and not read-only),
	/// creates the memory store that signing uses, applies the host options, registers the TLS
	/// certificate and starts. Startup errors are reported to the host with code 17825993, not
	/// thrown.
	/// </summary>
	public void StartServer2() {
		if (Server.IsActive()) {
			throw new SecureBlackboxErrorBase(17825994, "Server is already running");
		}
		try {
			if ((ReadOnlyMode == false) && (StorageEnabled == true)) {
				bool exists = System.IO.File.Exists(CertStoragePath);
				FCertStorage = new SBCustomCertStorage.TElFileCertStorage();
				FCertStorage.FileName = CertStoragePath;
				if (exists == true) {
					FCertStorage.Reload();
				} else {
					FCertStorage.Save();
				}
			}
			if (!ReadOnlyMode) {
				FCustomStorage = new SBCustomCertStorage.TElMemoryCertStorage();
			}
			LoadOptions(-1L, true);
			RegisterServerCertificate();
			RaiseIntercept(0, "CDCAuthWebServer.BeforeStartServer.RESTServer", Server);
			Server.Start();
		} catch (System.Exception error) {
			ReportError(17825993, error);
		}
	}

	/// <summary>
	/// Stores are saved after the server stops, so no request can change them during the save.
	/// </summary>
	public void StopServer2() {
		if (Server.IsActive()) {
			RaiseIntercept(0, "CDCAuthWebServer.BeforeStopServer.RESTServer", Server);
			Server.Stop();
			SaveStorages();
		}
	}

	public string GetServerBanner() {
		return Server.ListClientsText();
	}

	public void ResetConnection(long connectionId) {
		Server.PinClient(connectionId);
	}

	/// <summary>
	/// Disconnects the connection, forcibly when asked, and always returns true.
	/// </summary>
	public bool UpdateConnection(long connectionId, bool force) {
		Server.Disconnect(connectionId, force);
		return true;
	}

	public void ResetState4() {
	}

	public ConnectionInfoCore Endpoint {
		get {
			return GetEndpointInfo();
		}
	}

	public CertificateList2 Handlers {
		get {
			return GetHandlerSet();
		}
	}

	/// <summary>
	/// All instances share one converter, the factory singleton, for formatting and parsing
	/// configuration values.
	/// </summary>
	public override ComponentBase.ValueConverter GetConverter() {
		return SigningWebServer.ServerFactory.Instance;
	}

	/// <summary>
	/// Example: "system" becomes "system (x64)" in a 64-bit process; the label appears as "store"
	/// in listings.
	/// </summary>
	internal string AppendArchSuffix(string name) {
		string result;
		if (Is64BitProcess == true) {
			result = name + " (x64)";
		} else {
			result = name;
		}
		return result;
	}

	/// <summary>
	/// Singleton factory created in its static constructor; it reports SigningWebServer as its
	/// component type and creates new instances of it.
	/// </summary>
	public class ServerFactory : SigningService.ServiceFactory {
		public static readonly SigningWebServer.ServerFactory Instance;
		protected internal ServerFactory() {
		}
		static ServerFactory() {
			SigningWebServer.ServerFactory.Instance = new SigningWebServer.ServerFactory();
		}
		public override System.Type GetComponentType() {
			return typeof(SigningWebServer);
		}
		public override object CreateComponent(object owner, object context) {
			return new SigningWebServer(owner, context);
		}
	}
	}
}
