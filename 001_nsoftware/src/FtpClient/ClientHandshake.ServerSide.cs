/*
 * Server-side TLS handshake steps: parsing a ClientHello and choosing version, cipher suite and
 * group, routing a ClientKeyExchange by key exchange type, summarising and recording the
 * negotiated parameters, and checking a received Finished message. ProcessClientHelloAsync fills
 * currentContext and ends by calling SendServerKeyExchangeAsync. ProcessFinishedAsync stores the
 * peer's verify data in clientKeyShare or serverKeyShare. A later ClientHello's renegotiation-info
 * extension is compared against that stored clientKeyShare, so these methods share state across
 * renegotiations. ProcessNegotiatedParamsAsync reads the context that the earlier steps filled and
 * marks the connection as connected.
 */
using System;
using System.Threading.Tasks;
using FtpLogging;
namespace FtpClient
{
internal partial class ClientHandshake : ISocketClient
{
	/*
	* Description: To process the ClientHello message and set up the secure parameters
	*/
	private async System.Threading.Tasks.Task ProcessClientHelloAsync(ByteBuffer2 reader)
	{
		ClientHelloMessage helloMessage;
		byte[] sessionId;
		int cipherCount;
		int[] cipherIds;
		byte[] compressionMethods;
		int compressionMethod;
		ObjectList extensionTypes;
		ObjectList extensionData;
		ObjectList extensionList;
		ObjectList keyShareList;
		int extensionIndex;
		int index;
		short negotiatedVersion;
		string cipherNames;
		string signatureNames;
		string cipherName;
		SessionState resumedSession;

		// A ClientHello on an already connected link is a renegotiation. When client auth is
		// disabled it is refused with a warning-level alert, and the method returns without
		// throwing, so the existing connection stays up.
		if (connectionState == StateConnected && !GetEnableClientAuth())
		{
			FireStatus("Renegotiate is disabled. Send NO_RENEGOTIATION alert message.");
			await SendAlertAsync(1, 100);
			return;
		}

		// Start an SSL connection with a particular client message
		if (connectionState != StateConnected && connectionState != 2)
			await SetServerNameAsync("ClientHello");
		FireStatus(EnabledVersionsText());
		currentContext = CreateClientHelloState();
		helloMessage = new ClientHelloMessage();
		helloMessage._wq(reader._yYg(), new int[] { reader._Fqg() });
		reader._ccC();  // outdated client version, ignore it
		// The reader is sequential, so the fields below are read in wire order: the version was
		// handled above, then the bytes for _pYC, then the session id, the cipher list and the
		// compression list.
		currentContext._0TC = (short) helloMessage._osB;
		// use client protocol version to select TLS version
		negotiatedVersion = await ProcessHelloMessageAsync(helloMessage, true);
		// For version 0x0303, or any version at or below 0x0302, a fixed constant overwrites the
		// tail of _o2h. For example, with a 32-byte _o2h and an 8-byte constant, the copy starts
		// at offset 24. 0x0304 matches neither branch and leaves _o2h unchanged.
		if (HasProtocolMask())
		{
			byte[] hash = null;
			if (negotiatedVersion == 0x0303)
			{
				hash = TlsConstants._DQ;
			}
			else if (negotiatedVersion <= 0x0302)
			{
				hash = TlsConstants._IAB;
			}
			if (hash != null)
			{
				Array.Copy(hash, 0, currentContext._o2h, currentContext._o2h.Length - hash.Length, hash.Length);
			}
		}
		resumingSession = false;
		currentContext._6pi = negotiatedVersion;
		currentContext._pYC = reader._8Oc(AsciiPrintableStart);
		sessionId = reader._8Oc(reader._J4F());
		resumedSession = LookupSession(sessionId);
		if (resumedSession != null) FireStatus("Resuming previous SSL session.");
		// The length prefix counts bytes and each suite takes two, so a 6-byte list yields 3 ids.
		// Each id is masked to 16 bits so that it cannot be negative.
		cipherCount = reader._ccC() / 2;
		cipherIds = new int[cipherCount];
		for (index = 0; index < cipherCount; index ++)
			cipherIds[index] = (int) (reader._ccC() & 0xFFFF);
		FireStatus(FormatCipherSuites(cipherIds));

		compressionMethods = reader._8Oc(reader._J4F());
		//must be no-compression
		compressionMethod = -1;
		// Only the null method (0) is accepted. For example, {1,0} gives 0 and passes, while {1}
		// leaves -1 and fails below. An empty list also fails.
		for (int i = 0; i < compressionMethods.Length; i++)
		{
			if (compressionMethods[i] == 0)
			{
				compressionMethod = compressionMethods[i];
				break;
			}
		}
		if (compressionMethod != 0)
		{
			await SendAlertAsync(2, 40);
			throw new OAuthException(ErrorCodeHandshake, "Could not agree on a compression method");
		}
		// extensions
		extensionTypes = new ObjectList();
		extensionData = new ObjectList();
		extensionIndex = reader._i9e();
		// Fails when the parsed extension bytes do not add up to the declared total. The call
		// below is not followed by a throw here, so parsing continues with whatever was read.
		if (extensionIndex > 0 && ReadNestedIntList(reader, 2, 2, 2, extensionTypes, extensionData) != extensionIndex)
		{
			await SendChangeCipherAsync(50, "Invalid Extensions.");
		}
		extensionList = new ObjectList();
		keyShareList = new ObjectList();
		for (extensionIndex = 0; extensionIndex < extensionTypes.Count; extensionIndex ++)
		{
			int extensionType = (int) extensionTypes[extensionIndex] & 0xffff;
			byte[] data = (byte[]) extensionData[extensionIndex];
			switch (extensionType)
			{
			case 10 : // supported groups
				var groupList = new ObjectList();
				if (ReadIntList(new ByteBuffer2(data), 2, 2, groupList) != data.Length)
				{
					await SendChangeCipherAsync(50, "Invalid EXT_SUPPORTED_GROUPS");
				}
				// Keeps the client's groups that also appear in the configured namedGroups, in the
				// client's order. For example, if the client sends [29, 23] and only group 23 is
				// configured, extensionList becomes [23]. Its first entry is used later as the
				// group.
				string[] groupNames = StringUtil._ssF(namedGroups, ",", true, false);
				for (index = 0; index < groupList.Count; index ++)
				{
					int groupId = (int) groupList[index];
					for (int j = 0; j < groupNames.Length; j ++)
					{
						if (TlsConstants._23h(groupNames[j]) == groupId)
						{
							extensionList.Add(groupId);
							break;
						}
					}
				}
				break;
			case 13 : // signature algorithms
				// The signature algorithm ids are collected into keyShareList. That list is used
				// only to build signatureNames for the connection request event.
				if (ReadIntList(new ByteBuffer2(data), 2, 2, keyShareList) != data.Length)
				{
					await SendChangeCipherAsync(50, "Invalid EXT_SIG_ALG");
				}
				break;
			case 0xFF01 : // renegotiation info
				var rib = new ByteBuffer2(data);
				int riLen = rib._J4F();
				// An empty value is valid only on the first handshake, where it resets both stored
				// verify values. On a connected link it must carry the verify data that
				// ProcessFinishedAsync stored, so it is compared with clientKeyShare. Any length
				// other than 0, 12 or 36 is rejected.
				if (riLen == 0)
				{
					if (connectionState == StateConnected)
					{
						await SendAlertAsync(2, 40);
						throw new OAuthException(ErrorCodeHandshake, "Invalid EXT_RENEGOTIATION_INFO");
					}
					serverKeyShare = Defaults.Standard;
					clientKeyShare = Defaults.Standard;
				}
				else if (riLen != 12 && riLen != 36 )
				{
					await SendAlertAsync(2, 47);
					throw new OAuthException(ErrorCodeDecode, "Invalid EXT_RENEGOTIATION_INFO");
				}
				else if (!StringUtil._5fH(rib._8Oc(riLen), clientKeyShare))
				{
					await SendAlertAsync(2, 47);
					throw new OAuthException(ErrorCodeDecode, "Invalid EXT_RENEGOTIATION_INFO");
				}
				else if (connectionState == StateConnected)
				{
					isServer = true;
					FireStatus("Rehandshake start");
				}
				allowUnsafeLegacy = true;
				break;
			case 23 : // extended master secret
				if (extensionFlags._JAG)
				{
					extendedMasterSecret = true;
				}
				break;
			default:
				// ignore other extensions
				break;
			}
		}
		// select cipher
		cipherNames = "";
		signatureNames = "";
		for (index = 0; index < cipherIds.Length; index ++)
		{
			// This id is the renegotiation signalling value. It is an error on a connected link;
			// otherwise it has the same effect as an empty renegotiation-info extension.
			if (cipherIds[index] == 0x00FF)
			{
				if (connectionState == StateConnected)
				{
					await SendAlertAsync(2, 40);
					throw new OAuthException(ErrorCodeHandshake, "Invalid renegotiation signalling value");
				}
				allowUnsafeLegacy = true;
				clientKeyShare = Defaults.Standard;
				serverKeyShare = Defaults.Standard;
			}

			// Suites whose name starts with "Unknown" are left out of the comma-separated list
			// passed to the event.
			cipherName = CipherSuiteNames._AEA(cipherIds[index]);
			if (!cipherName.StartsWith("Unknown", StringComparison.Ordinal))
			{
				if (cipherNames.Length > 0)
					cipherNames += ",";
				cipherNames += cipherName;
			}
		}
		for (index = 0; index < keyShareList.Count; index ++)
		{
			var id = TlsConstants._GED((int) keyShareList[index]);
			// _GED falls back to the decimal number for ids it has no name for. Comparing against
			// ToString() drops those unnamed ids.
			if (!id.Equals(((int) keyShareList[index]).ToString()))
			{
				if (signatureNames.Length > 0)
					signatureNames += ",";
				signatureNames += id;
			}
		}
		// Single-element arrays let FireConnectionRequest handlers replace the certificate
		// settings. A new StoredCertificate is built only when all three strings come back
		// non-null and at least one value differs from the current one.
		var storeData = StringUtil._dQC(certificateInfo.GetStoreData());
		var storeTypes = new int[] { certificateInfo.GetStoreType() };
		var stores = new string[]{storeData};
		var passwords = new string[]{certificateInfo.GetStorePassword()};
		var subjects = new string[]{certificateInfo.GetDistinguishedName()};
		FireConnectionRequest(cipherNames, signatureNames, storeTypes, stores, passwords, subjects);
		if (stores[0] != null && passwords[0] != null && subjects[0] != null)
		{
			if (storeTypes[0] != certificateInfo.GetStoreType()
				|| !stores[0].Equals(storeData)
				|| !passwords[0].Equals(certificateInfo.GetStorePassword())
				|| !subjects[0].Equals(certificateInfo.GetDistinguishedName()))
			{
				certificateInfo = new StoredCertificate(storeTypes[0], stores[0], passwords[0], subjects[0]);
				currentContext._Hsh = certificateInfo;
				FireStatus("The certificate is changed in the event SSLConnectionRequest.");
			}
		}
		// Returns null when no suite fits the offered ids, certificate, groups and settings. That
		// is treated as a fatal handshake failure.
		var cipher = CipherSuiteNames._7hH(cipherIds, certificateInfo, extensionList, serverNameIndication, verifyPeer, allowRenegotiation, false, negotiatedVersion);
		if (cipher == null)
		{
			await SendAlertAsync(2, 40);
			throw new OAuthException(ErrorCodeHandshake, "Could not agree on a cipher suite");
		}

		FireStatus(VersionName(negotiatedVersion));
		FireStatus("Selected Cipher Suite: " + cipher);
		if (cipher._YTD())
		{
			int groupId;
			// When _nke is true, the group comes from the certificate's own EC parameters.
			// Otherwise it is the client's first supported group that is also configured, and an
			// empty intersection is fatal.
			if(cipher._nke())
			{
				groupId = EcdheKeyShare._Juh(((EcdsaParams)CertificateHelper._qE(certificateInfo))._cue);
			}
			else
			{
				if (extensionList.Count == 0)
				{
					await SendAlertAsync(2, 40);
					throw new OAuthException(ErrorCodeHandshake, "Could not agree on a group");
				}
				groupId = (int) extensionList[0];
			}
			FireStatus("Selected Group: " + TlsConstants._fcF(groupId));

			SupportedGroup keyEx = SupportedGroup._7Ie();
			((EcdheKeyShare)keyEx)._45B(groupId, false);
			currentContext._ymH = keyEx;
		}

		// Start the handshake protocol here.
		if (!resumingSession && resumedSession == null)
		{
			sessionId = GenerateClientRandom();
		}
		currentContext._P4c = sessionId;
		// The cipher and compression method are set on both _4JI and _8R before _vS, so both sides
		// of the context carry the same settings.
		currentContext._4JI._DKb(cipher);
		currentContext._4JI._0SF(compressionMethod);
		currentContext._8R._DKb(cipher);
		currentContext._8R._0SF(compressionMethod);
		currentContext._vS();

		await SendServerKeyExchangeAsync(resumedSession);
	}

	/*
	* Description: To process the ClientKeyExchange message.
	*/
	private async System.Threading.Tasks.Task ProcessClientKeyExchangeAsync(ByteBuffer2 reader, int keyMode)
	{
		if (connectionState != 8 && connectionState != 4)
			await SetServerNameAsync("ClientKeyExchange");
		// Dispatches on the key exchange type of the selected suite: 1 or 2 takes the RSA path, 11
		// through 15 the ECDH path, and every other value the DH path.
		var keyExchangeType = currentContext._4JI._oXh._ArC();
		if (keyExchangeType == 1 || keyExchangeType == 2)
			ProcessRsaClientKeyExchange(reader, keyMode);
		else if (keyExchangeType >= 11 && keyExchangeType <= 15)
			ProcessEcdhClientKeyExchange(reader);
		else
			ProcessDhClientKeyExchange(reader, keyMode);
	}

	/*
	* Description: To arrange the SSL parameters after the handshake phase.
	*/
	private async System.Threading.Tasks.Task ProcessNegotiatedParamsAsync()
	{
		string st;

		st = "Negotiated SSL parameters:";
		st += " Protocol: ";

		string protocol = "";

		// Versions outside 0x0300–0x0304 produce an empty protocol name in both the status text
		// and handshakeInfo.
		switch (context._6pi)
		{
		case 0x0300:
			protocol = "SSL3";
			break;
		case 0x0301:
			protocol = "TLS1";
			break;
		case 0x0302:
			protocol = "TLS1.1";
			break;
		case 0x0303:
			protocol = "TLS1.2";
			break;
		case 0x0304:
			protocol = "TLS1.3";
			break;
		default:
			protocol = "";
			break;
		}
		st += protocol;

		var cipherInfo = context._4JI._oXh;
		st += " Cipher: " + cipherInfo._Fwg();
		// _1D() is multiplied by 8 to report the key size in bits. For example, 16 becomes 128.
		st += " Cipher strength: " + (cipherInfo._1D() * 8);
		// The hash fields are added only when _JoD() is false.
		if (!cipherInfo._JoD())
		{
			st += " Hash: " + cipherInfo._Pq();
			st += " Hash Strength: " + StringUtil._QGI(cipherInfo._O2c(), 4);
		}

		string keyExchangeName;
		if (resumingSession)
		{
			keyExchangeName = TlsConstants._fcF(context._ymH._2gh());
		}
		else
		{
			keyExchangeName = cipherInfo._w1A();
		}
		st += " Key exchange: " + keyExchangeName;
		st += " Key exchange strength: " + context._7Vf();

		// Without resumption, the signature scheme names come from the psk and crlFile strings,
		// with an empty string shown as "None".
		if(resumingSession)
		{
			st += " Local Signature scheme: " + (context._uXG == 0 ? "None" : TlsConstants._GED(context._uXG));
			st += " Remote Signature scheme: " + (context._7wg == 0 ? "None" : TlsConstants._GED(context._7wg));
		}
		else
		{
			st += " Local Signature scheme: " + (psk.Length == 0 ? "None" : psk);
			st += " Remote Signature scheme: " + (crlFile.Length == 0 ? "None" : crlFile);
		}

		ArrayUtil._oJH(handshakeInfo, "SSLNegotiatedVersion", protocol);
		ArrayUtil._oJH(handshakeInfo, "SSLNegotiatedCipher", cipherInfo._Fwg());
		ArrayUtil._oJH(handshakeInfo, "SSLNegotiatedCipherSuite", cipherInfo._OHB());
		ArrayUtil._oJH(handshakeInfo, "SSLNegotiatedKeySize", (cipherInfo._1D() * 8).ToString());
		ArrayUtil._oJH(handshakeInfo, "SSLNegotiatedKeyExchange", keyExchangeName);
		ArrayUtil._oJH(handshakeInfo, "SSLNegotiatedKeyExchangeSize", context._7Vf().ToString());

		byte[] transcriptHash;
		// On resumption, _GcF is derived from the transcript hash of handshakeBuffer. This must
		// happen before handshakeBuffer is cleared below. Any failure is rethrown as an
		// OAuthException.
		if (resumingSession)
		{
			try
			{
				transcriptHash = context._zmE(handshakeBuffer._uyA());
				context._GcF = CipherSuiteNames._Ish(
						context._4JI._oXh._oui(),
						context._fSi,
						TlsConstants._CUA,
						transcriptHash,
						TlsConstants._8mc);
			}
			catch (Exception e)
			{
				throw new OAuthException(e);
			}

			if (keyExchange == null)
				keyExchange = new SessionState(Defaults.Standard, Defaults.Standard);
		}

		FireStatus(st);
		handshakeBuffer = null;
		// From here the connection counts as established, so a later ClientHello is handled as a
		// renegotiation.
		connectionState = StateConnected;
		context._7n = false;

		// If the _Xmd flag is set but no resumption took place, the handshake ends with error 293.
		// A rehandshake only clears isServer. Otherwise HandleTlsErrorAsync is called with null.
		if (extensionFlags._Xmd && !handshakeDone)
		{
			await HandleTlsErrorAsync(new OAuthException(293, "TLS session is not resumed"));
		}
		else if (isServer)
		{
			isServer = false;
			FireStatus("Rehandshake done");
		}
		else
		{
			await HandleTlsErrorAsync(null);
		}
	}

	/*
	* Handle a SSL 'Finished' message: the verify data of the
	* given length is read from the buffer and checked against
	* the locally computed verify data.
	*/
	private async System.Threading.Tasks.Task ProcessFinishedAsync(ByteBuffer2 reader, int messageLength)
	{
		byte[] theirVerify;
		byte[] label;
		byte[] ourVerify;
		if (alpnEnabled)
			SwitchReadContext();
		if (connectionState != 8)
			await SetServerNameAsync("Finished");

		// The peer's verify data is compared with data computed locally from the context and the
		// _PDe(false) label. A mismatch sends a fatal alert and throws.
		theirVerify = reader._8Oc(messageLength);
		LogHexDump("theirVerify", theirVerify);
		label = context._PDe(false);
		LogHexDump("label", label);
		ourVerify = ComputeVerifyData(context, label, false);
		LogHexDump("ourVerify", ourVerify);
		if (!StringUtil._5fH(ourVerify, theirVerify))
		{
			await SendAlertAsync(2, 40);
			throw new OAuthException(ErrorCodeDecode, "Could not verify the Finished message received");
		}

		// Keeps the verified data from whichever side sent it. The clientKeyShare copy is what a
		// later renegotiation-info extension must match.
		if (IsClientSide())
		{
			serverKeyShare = theirVerify;
		}
		else
		{
			clientKeyShare = theirVerify;
		}
		FireStatus("Finished message received and verified successfully");
	}
}
}
