/*
 * Builds and parses the ASN.1 messages of a Kerberos client exchange: AS and TGS requests, AP-REQ
 * authenticators, pre-authentication data and GSS-API wrapping, plus decoding of replies, tickets
 * and authenticators. RefreshKdcList fills the KDC lists from the krb5 configuration or DNS SRV
 * lookups. ProcessReferral and the GetCurrent* helpers then pick which realm's KDC the next
 * request goes to. WrapKdcRequest calls BuildKdcReqBody before BuildPaDataSequence, so the TGS
 * pre-auth can checksum the finished body. ProcessKdcReply stores a reply field in realmBuffer,
 * which ProcessReferral parses as a ticket and BuildApRequest embeds. State such as buffer
 * (requested etypes), encryptionType, sessionKey, armorSubkey and handshakeStage is shared across
 * these methods through the partial class.
 */
using System;
using System.Collections.Generic;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Net.NetworkInformation;

namespace KerberosClient {
internal partial class CredentialCache3 : CredentialCacheBase {

    /// <summary>
    /// The token is generated from clientName, realm, ticketBuffer and pacBuffer as text, plus an
    /// empty byte array and null, and the result is handed to clientBuffer.
    /// </summary>
    internal void SendGssApiRequest() {
        NtlmAuthenticator authenticator = new NtlmAuthenticator(false, true, false);
        byte[] token = authenticator.GenerateAuthToken("Kerberos", clientName._M4C(), realm._M4C(), ticketBuffer._M4C(), pacBuffer._M4C(), new byte[0], null);

        clientBuffer._Pw(token);
    }

    /// <summary>
    /// Queries SRV records for _kerberos._udp.&lt;domain&gt;, passing the part of kid before the
    /// first ':' to the resolver. It retries with _kerberos._tcp only when the UDP query yields no
    /// records. Query exceptions are swallowed, so a failed lookup ends like an empty one, in null.
    /// </summary>
    static string[] LookupKdcSrv(string kid, string domain, int dns_port) {
        string[] addr = StringHelper._bLf(kid, ":");
        string srv_name = "_kerberos._udp." + domain;
        DnsResolver resolver = new DnsResolver(null, new object());
        resolver._fZD(dns_port);
        resolver._CzB(addr[0]);
        resolver._eBF(DnsPort);
        resolver._nDi(DnsQueryTimeout);
        resolver._jXi(1);
        resolver._LP(0);
        try {
             resolver._BMC(srv_name);
        }
        catch (System.Exception) {}
        IPWorks.KeyChecks.ObjectList records = resolver._FVE();
        // The resolver settings are changed before the TCP query, so the second attempt does not
        // reuse the UDP settings.
        if(records.Count == 0) {
            srv_name = "_kerberos._tcp." + domain;
            resolver._jXi(2);
            resolver._LP(1);
            try {
                 resolver._BMC(srv_name);
            }
            catch (System.Exception) {}
            records = resolver._FVE();
        }
        if(records.Count > 0) {
            System.Collections.Generic.List<string> result = new System.Collections.Generic.List<string>();
            // Each entry is record field 3, a colon, then field 2, converted to text; callers
            // split entries on ':' and take part 0 as the host and part 1 as the port.
            for (int i=0; i < records.Count; i++) {
                DnsResourceRecord record = (DnsResourceRecord)records[i];
                record.SetFieldIndex(3);
                string entry = StringHelper._YE(record.GetFieldBytes()) + ":";
                record.SetFieldIndex(2);
                entry += StringHelper._YE(record.GetFieldBytes());
                result.Add(entry);
            }
            return result.ToArray();
        }
        return null;
    }

    /// <summary>
    /// /etc/krb5.conf is checked before KRB5_CONFIG, so the fixed path wins when both exist. The
    /// empty string, not null, signals that neither file exists.
    /// </summary>
    static string FindConfigFile() {
        if(new IPWorks.KeyChecks.FilePath("/etc/krb5.conf")._9Yc())
            return "/etc/krb5.conf";
        string krb5_file = System.Environment.GetEnvironmentVariable("KRB5_CONFIG");
        if (!StringHelper._6TA(krb5_file)) {
            if(new IPWorks.KeyChecks.FilePath(krb5_file)._9Yc())
                return krb5_file;
        }
        return "";
    }

    /// <summary>
    /// Auto-load runs only when no config file path is set yet. If still none is set afterwards,
    /// the method returns and every KDC list keeps its previous value.
    /// </summary>
    void RefreshKdcList() {
        if (StringHelper._6TA(config.FilePath) && autoLoadConfig) {
            string krb5_filename = FindConfigFile();
            if (!StringHelper._6TA(krb5_filename))
                config.Load(krb5_filename);
        }
        if (StringHelper._6TA(config.FilePath))
            return;
        // An empty realm takes the configured default realm, so the lookups below always have a
        // realm name.
        if (realm._mkB() == 0)
            realm._Fwd(config.DefaultRealm);
        // Both lists are cleared first, so a realm with no configured KDCs and no SRV answer ends
        // with null lists rather than the previous realm's.
        kdcAddresses = null;
        kdcServerList = null;
        // Static KDC entries take precedence. DNS SRV lookup runs only when there are none,
        // DnsLookupKdc is set and the realm has an admin server entry.
        if (StringHelper._6TA(_8sC())) {
            System.Collections.Generic.List<string> liKDC = config.GetKdcs(realm._M4C());
            if (liKDC.Count > 0) {
                kdcAddresses = liKDC.ToArray();
                kdcServerList = kdcAddresses;
            }
            else if (config.DnsLookupKdc) {
                string kdcdata = config.GetAdminServer(realm._M4C());
                if (kdcdata.Length > 0) {
                    string[] servers = LookupKdcSrv(kdcdata, realm._M4C(), _1DH());
                    kdcAddresses = servers;
                    kdcServerList = kdcAddresses;
                }
            }
        }
        // Sized for the entries already in intermediateTgsRealms plus every configured realm, so
        // each registration below has a slot. Slot i lines up with intermediateTgsRealms,
        // intermediateTgsHosts and intermediateTgsPorts at index i, and GetCurrentKdcList relies
        // on that.
        realmKdcAddresses = new string[intermediateTgsRealms._ogA() + config.Realms.Count][];
        for (int i = 0; i < config.Realms.Count; i++) {
            RealmConfig realmConfig = (RealmConfig)config.Realms[i];
            // Only realms other than the default are registered as referral targets, in the order
            // of config.Realms. A realm with neither KDCs nor a lookup result is
            // skipped.
            if (!realmConfig.Name.Equals(config.DefaultRealm)) {
                string[] hostaddr = null;
                // Only the first configured KDC supplies host and port; the full list is stored in
                // realmKdcAddresses below.
                if (realmConfig.KdcServers.Count > 0)
                    hostaddr = StringHelper._bLf(realmConfig.KdcServers[0], ":");
                else if (config.DnsLookupKdc && realmConfig.AdminServer.Length > 0) {
                    string[] srvEntries = LookupKdcSrv(realmConfig.AdminServer, realmConfig.Name, _1DH());
                    // Only the first SRV answer is used for host and port.
                    hostaddr = srvEntries == null ? null : StringHelper._bLf(srvEntries[0], ":");
                }
                else
                    continue;
                if (hostaddr == null)
                   continue;
                intermediateTgsRealms._Urh(realmConfig.Name);
                intermediateTgsHosts._Urh(hostaddr[0]);
                // Port 88 is used when the entry has no ':port' part: "kdc1" gives host kdc1 and
                // port 88, while "kdc1:750" gives port 750.
                intermediateTgsPorts._Urh(hostaddr.Length == 2 ? hostaddr[1] : "88");

                // After the add, the count minus one is this realm's index. For a realm found only
                // by DNS, KdcServers is empty, so an empty array is stored.
                realmKdcAddresses[intermediateTgsRealms._ogA() - 1] = realmConfig.KdcServers.ToArray();
            }
        }
        // Skipped once fallbackRealm holds a value. It receives the host part of the default
        // realm's first KDC (GetCurrentRealm returns it as a host), and kdcServerList is replaced
        // by that realm's full KDC list.
        if ((defaultRealm._mkB() > 0) && (fallbackRealm._mkB() == 0)) {
            System.Collections.Generic.List<string> kdcs = config.GetKdcs(defaultRealm._M4C());
            if (kdcs.Count > 0) {
                string[] hostPort = StringHelper._bLf(kdcs[0], ":");
                fallbackRealm._Fwd(hostPort[0]);
                if (hostPort.Length > 1)
                    fallbackKdcPort = (int)StringHelper._04D(hostPort[1]);
                kdcServerList = kdcs.ToArray();
            }
        }
    }

    /// <summary>
    /// Joins the names of the etypes in buffer with commas and no spaces, in buffer order: two
    /// entries give "name1,name2", and an empty buffer gives an empty string.
    /// </summary>
    public string GetEtypeListText() {
        ByteBuffer etypes = new ByteBuffer();
        for(int i=0;i<buffer._mkB();i++) {
            int etype = buffer._Vjb(i);
            etypes._QPh(GetEncryptionTypeName(etype));
            if(i!=buffer._mkB()-1)
                etypes._QPh(",");
        }
        return etypes._M4C();
    }

    /// <summary>
    /// "*" installs the fixed list 3, 23, 17 and returns at once, so that path never reaches the
    /// clientBuffer check. Otherwise each comma-separated name goes through GetEncryptionTypeId. An
    /// unknown name throws MailException with InvalidEtypeErrorCode after buffer has already been
    /// cleared and partly refilled.
    /// </summary>
    public void SetEncryptionTypes(string etypeList) {
        // The previous list is kept so the end of the method can detect a change.
        ByteBuffer saveEtype = new ByteBuffer();
        saveEtype._rmB(buffer);
        buffer._vQh();
        if (etypeList.Equals("*")) {
          buffer._CDb(3);
          buffer._CDb(23);
          buffer._CDb(17);
          return;
        }
        ByteBuffer tmpbuf = new ByteBuffer();
        ByteBuffer curetype = new ByteBuffer();
        tmpbuf._Fwd(etypeList);
        int index = tmpbuf._Q1(',');
        // Example "a,b": the first pass takes "a" and drops "a," from tmpbuf. The second pass
        // finds no comma (index -1), takes "b" and leaves the loop.
        while (true) {
          if (index > 0) {
            curetype._BHe(tmpbuf._ZIG(), index);
            tmpbuf._wec(index+1);
          }
          else {
            curetype._BHe(tmpbuf._ZIG(), tmpbuf._mkB());
          }
          int ib = GetEncryptionTypeId(curetype._M4C());
          if (ib == -1)
          {
            ByteBuffer message = new ByteBuffer();
            message._QPh("Invalid encryption type: ");
            message._eMd(curetype._ZIG(), curetype._mkB());
            throw new MailException(InvalidEtypeErrorCode, message._M4C());
          }
          // Each id is cast to a byte, so buffer holds one byte per etype, in the order given.
          buffer._CDb((byte)ib);
          if (index == -1)
            break;
          index = tmpbuf._Q1(',');
        }
        // clientBuffer is cleared only when clearCacheOnChange is set and the old and new byte
        // lists do not compare equal; setting the same list again keeps it.
        if (clearCacheOnChange && (!StringHelper._qsF(saveEtype._ZIG(), buffer._ZIG()))) {
            clientBuffer._vQh();
        }
    }

    /// <summary>
    /// apReq is passed as both output and checksum data. The non-TGS path of BuildApRequest reads
    /// gssChecksum instead of checksumData, and the finished AP-REQ is wrapped into clientBuffer.
    /// </summary>
    void BuildApReqGssToken() {
      ByteBuffer apReq = new ByteBuffer();
      BuildApRequest(apReq, apReq, false);
      WrapGssApiToken(apReq, clientBuffer);
    }

    /// <summary>
    /// Fills the object-model AS request. When settings.Port is 25, the pre-auth element is chosen
    /// in this order: a PKINIT signed message if usePreauthEncTimestamp is set and element 16 is
    /// offered; else a FAST marker (plus PaEncPaDataType if present) if useFast is set and
    /// PaFastRequestType is offered; else an encrypted timestamp.
    /// </summary>
    ApRequest BuildAsRequest(ClientSettings settings) {
        ApRequest request = new ApRequest();
        TicketMessage body = new TicketMessage();
        ElementList nestedMsg = new ElementList();

        request.Options = 10; // AS-REQ
        request.Elements = new ElementList();
        request.Message = body;

        // ApplyKdcOptionMask strips the AS-only cleared bits before the value is stored.
        body.MessageType = ApplyKdcOptionMask(kdcOptionFlags, 10);
        // _EPH() selects the anonymous principal with name type 11; otherwise the client principal
        // uses name type 1.
        if (_EPH())
            body.Addresses = CreatePrincipal("WELLKNOWN/ANONYMOUS", 11);
        else
            body.Addresses = CreatePrincipal(clientName._M4C(), 1); //NT-PRINCIPAL
        body.ClientRealm = realm._M4C();
        body.ExtraValues = CreatePrincipal("krbtgt@" + realm._M4C(), 2); //NT_SRV_INST
        body.ServiceName = "";
        body.ServiceRealm = "19700101000000Z";
        body.Comment = "";

        body.Version = CryptoEngine._AIc();

        for (int i=0; i<buffer._mkB(); i++)
            body.Codes.Add( (int)buffer._Vjb(i));

        // The PAC request flag is added before any pre-auth element, so it comes first in
        // nestedMsg.
        if (includePac) {
            nestedMsg.AddNew().Flag = new Flag(true);
        }
        if (settings != null && settings.Port == 25) {
            if(usePreauthEncTimestamp && settings.HasElement(16)) {
                nestedMsg.AddNew().AuthData = BuildPkinitSignedMessage(body);
            }
            else if (useFast && settings.HasElement(PaFastRequestType)) {
                nestedMsg.Add(new DataElement(PaFastRequestType, new byte[]{}));
                if(settings.HasElement(PaEncPaDataType))
                    nestedMsg.Add(settings.GetElement(PaEncPaDataType));
            }
            else {
            ByteBuffer apreq = new ByteBuffer();
            ByteBuffer key = new ByteBuffer();

            WriteClientName(key);
            EncryptAuthenticator(encryptionType, clientName, realm, key, keyMaterial, keyStore.Realm, apreq);

            nestedMsg.AddNew().Key = new EncryptionKey(encryptionType, apreq._ZIG() );
            }
        }

        // With FAST, nestedMsg goes inside the FAST request, and request.Elements holds only that.
        // If realmBuffer is empty, request.Elements stays the empty list created above, nestedMsg
        // is dropped, and only a log line records it.
        if(useFast) {
            if (realmBuffer._mkB() > 0) {
                request.Elements.AddNew().Session = BuildFastRequest(body, nestedMsg);
            }
            else
                Log(2, "FAST is enabled, but no Ticket is ready for building FAST request", "Info");
        }
        else {
            request.Elements = nestedMsg;
        }

        return request;
    }

    /// <summary>
    /// The server principal is krbtgt@realm with name type 2 when bit 2 of the masked options is
    /// set; otherwise it is pacBuffer's text with name type 0.
    /// </summary>
    ApRequest BuildTgsRequest() {
        ApRequest request = new ApRequest();
        TicketMessage body = new TicketMessage();

        request.Options = 12; // TGS-REQ
        request.Elements = new ElementList();
        request.Message = body;

        body.MessageType = ApplyKdcOptionMask(kdcOptionFlags, 12);
        body.ClientRealm = realm._M4C();
        if ((body.MessageType & 2) != 0)
            body.ExtraValues = CreatePrincipal("krbtgt@" + realm._M4C(), 2); //NT_SRV_INST
        else
            body.ExtraValues = CreatePrincipal(pacBuffer._M4C(), 0);
        body.ServiceName = "";
        body.ServiceRealm = "19700101000000Z";
        body.Comment = "";

        body.Version = CryptoEngine._AIc();

        for (int i=0; i<buffer._mkB(); i++)
            body.Codes.Add( (int)buffer._Vjb(i));

        // The single pre-auth element is an AP-REQ over the encoded body, so every body field must
        // be set before this line.
        request.Elements.AddNew().Parameters = CreateApRequest(EncodeKdcRequestBody(body));

        return request;
    }

    /// <summary>
    /// Encodes [APPLICATION msgType] SEQUENCE { [1] 5, [2] msgType, [3] padata, [4] req-body }, so
    /// the outer tag is 0x6A for 10 and 0x6C for 12. The body is built first because the TGS padata
    /// checksums it. output serves as scratch for the padata and then receives the whole encoding.
    /// </summary>
    void WrapKdcRequest(int msgType, ByteBuffer output, bool omitPaData) {
        Asn1Node asn = new Asn1Node();
        ByteBuffer reqBody = new ByteBuffer();
        asn._iW(0x60 | msgType);
        asn._lRD();
        output._vQh();
        asn._iW(0xA1);
        asn._cEf(5);
        asn._gUB();
        asn._iW(0xA2);
        asn._cEf(msgType);
        asn._gUB();

        BuildKdcReqBody(reqBody, msgType);

        // Padata is always present for 12. For 10 it is omitted only when omitPaData is true and
        // includePac is false. Any other msgType gets none.
        if ((msgType == 10 && (!omitPaData || includePac)) || msgType == 12) {
            BuildPaDataSequence(output, reqBody, msgType);

            asn._iW(0xA3);
            asn._gmh(output._ZIG());
            asn._gUB();
        }

        asn._iW(0xA4);
        asn._gmh(reqBody._ZIG());
        asn._gUB();
        asn._hwD();
        asn._gUB();
        output._Pw(asn._oqD());
    }

    /// <summary>
    /// Writes [0] options, [1] cname (AS only), [2] realm, [3] sname, [5] till, [7] nonce and [8]
    /// etypes; tags [4] and [6] are never written. output is reused as scratch for each field and
    /// finally holds the complete body.
    /// </summary>
    void BuildKdcReqBody(ByteBuffer output, int msgType) {
        Asn1Node asn = new Asn1Node();
        asn._lRD();
        ByteBuffer optionBytes = new ByteBuffer();

        int options = ApplyKdcOptionMask(kdcOptionFlags, msgType);
        Log(2, "KDC Options: " + options.ToString(), "Verbose");

        output._vQh();
        output._nP(1, 0);
        WriteUInt32((uint) options, true, optionBytes);

        output._TMA(optionBytes._M4C(), optionBytes._mkB());
        asn._iW(0xA0);
        asn._KVD(output._ZIG(), 3);
        asn._gUB();

        if (msgType == 10) {
            WritePrincipalName(clientName, output, 1);
            asn._iW(0xA1);
            asn._gmh(output._ZIG());
            asn._gUB();
        }

        asn._iW(0xA2);
        // Realm and every name component use universal tag 27 (GeneralString).
        asn._KVD(realm._ZIG(), 27);
        asn._gUB();

        ByteBuffer serverName = new ByteBuffer();

        // AS targets TgsServiceName@realm with name type 2; WritePrincipalName splits it at the
        // first '/' or else '@'.
        if (msgType == 10) {
            serverName._QPh(TgsServiceName);
            serverName._QPh("@");
            serverName._bxh(realm._ZIG());
            WritePrincipalName(serverName, output, 2);
        }
        else if (msgType == 12) {

            // pacBuffer is used when GetCurrentRealm is empty. In handshake stage 6 the target is
            // krbtgt@ followed by the top of the referral stack, or defaultRealm if the stack is
            // empty. Otherwise pacBuffer is used again. Each form is encoded with name type 0.
            ByteBuffer tgsServer = new ByteBuffer();
            if ( GetCurrentRealm().Length == 0 )
                tgsServer._BHe(pacBuffer._ZIG(), pacBuffer._mkB() );
            else if (handshakeStage == 6)
                tgsServer._Fwd("krbtgt@" + GetLastReferralRealm());
            else
                tgsServer._Fwd(pacBuffer._M4C());

            WritePrincipalName(tgsServer, output, 0);
        }

        asn._iW(0xA3);
        asn._gmh(output._ZIG());
        asn._gUB();

        // till is a fixed GeneralizedTime literal (universal tag 24), the same one the
        // object-model builders use.
        output._Fwd("19700101000000Z");

        asn._iW(0xA5);
        asn._KVD(output._ZIG(), 24);
        asn._gUB();

        ByteBuffer nonce = new ByteBuffer();
        // The nonce is four random bytes whose first byte is masked with SixBitMask before being
        // encoded as an INTEGER (tag 2).
        nonce._bxh(CryptoEngine._1Ec(4));
        SetByteAt(nonce, 0, (byte) ( nonce._Vjb(0) & SixBitMask) );
        asn._iW(0xA7);
        asn._KVD(nonce._ZIG(), 2);
        asn._gUB();

        asn._iW(0xA8);
        asn._lRD();
        Log(2, "etype: " + GetEtypeListText(), "Verbose");
        // Each etype byte becomes one INTEGER, in buffer order.
        for (int i=0; i<buffer._mkB(); i++)
            asn._cEf(buffer._Vjb(i));
        asn._hwD();
        asn._gUB();

        asn._hwD();
        output._Pw(asn._oqD());
    }

    /// <summary>
    /// Builds one PA-DATA: [1] paType and [2] an OCTET STRING (tag 0x04) holding the type-specific
    /// value. Type 1 carries an AP-REQ over apReqData, and AuthDataTypeCode carries a SEQUENCE with
    /// one true boolean under ConstructedTagZero. Any other type yields an empty octet string.
    /// </summary>
    byte[] BuildPreauthPaData(int paType, ByteBuffer apReqData) {
        Asn1Node asn = new Asn1Node();
        asn._lRD();
        asn._b5F(0xA1, paType);
        asn._iW(0xA2);
        asn._iW(0x04);
        switch (paType) {
            case 2: // encrypted-timestamp part
                ByteBuffer encTimestamp = new ByteBuffer();
                ByteBuffer saltKey = new ByteBuffer();

                WriteClientName(saltKey);
                // keyMaterial is passed as the salt and keyStore.Realm as the cached key;
                // EncryptAuthenticator fills an empty salt.
                EncryptAuthenticator(encryptionType, clientName, realm, saltKey, keyMaterial, keyStore.Realm, encTimestamp);

                WriteEncryptedPart(asn, new EncryptionKey(encryptionType, encTimestamp._ZIG() ));
            break;
            case 1:
                ByteBuffer apReq = new ByteBuffer();
                BuildApRequest(apReq, apReqData, true);
                asn._gmh(apReq._ZIG());
            break;
            case AuthDataTypeCode:
                asn._lRD();
                asn._FcE(ConstructedTagZero, true);
                asn._hwD();
            break;
        }
        asn._gUB();
        asn._gUB();
        asn._hwD();
        return asn._oqD();
    }

    /// <summary>
    /// For AS, the encrypted timestamp is added only when encryptionType &gt; 0, followed by the
    /// PAC request. TGS gets only the AP-REQ. An AS request with encryptionType 0 and no includePac
    /// yields an empty SEQUENCE.
    /// </summary>
    void BuildPaDataSequence(ByteBuffer output, ByteBuffer reqBody, int msgType) {
        Asn1Node asn = new Asn1Node();
        asn._lRD();
        if (msgType == 10) {
            if (encryptionType > 0) {
                asn._gmh(BuildPreauthPaData(2, reqBody));
            }
            if(includePac)
                asn._gmh(BuildPreauthPaData(AuthDataTypeCode, reqBody));
        } else if (msgType == 12) {
            asn._gmh(BuildPreauthPaData(1, reqBody));
        }
        asn._hwD();
        output._Pw(asn._oqD());
    }

    /// <summary>
    /// Encodes an AP-REQ (application tag 0x6e, pvno 5, msg-type 14) carrying realmBuffer as the
    /// ticket and an authenticator encrypted with sessionKey. output is overwritten three times:
    /// ap-options, then ciphertext, then the finished AP-REQ. Each value is moved into asn before
    /// the next overwrite.
    /// </summary>
    void BuildApRequest(ByteBuffer output, ByteBuffer checksumData, bool isTgsReq) {
        Asn1Node asn = new Asn1Node();

        asn._iW(0x6e);
        asn._lRD();
        asn._iW(0xa0);
        asn._cEf(5);
        asn._gUB();
        asn._iW(0xa1);
        asn._cEf(14);
        asn._gUB();

        output._vQh();
        // Five zero bytes form the ap-options bit string; for non-TGS requests byte 1 is set to 32
        // (0x20).
        output._nP(5, 0);
        if (!isTgsReq)
            SetByteAt(output, 1, 32);

        asn._iW(0xa2);
        asn._KVD(output._ZIG(), 3);
        asn._gUB();

        asn._iW(0xa3);
        asn._gmh(realmBuffer._ZIG());
        asn._gUB();

        ByteBuffer authenticator = new ByteBuffer();
        BuildApRequestBody(authenticator, checksumData, isTgsReq);
        // The number 7 is passed for the TGS pre-auth authenticator and 11 otherwise.
        // DecryptAuthenticator also decrypts with 11.
        int keyUsage = isTgsReq ? 7 : 11;
        _lZi(encryptionType, authenticator, sessionKey, keyUsage, output);

        asn._iW(0xa4);
        WriteEncryptedPart(asn, new EncryptionKey(encryptionType,output._ZIG()));
        asn._gUB();

        asn._hwD();
        asn._gUB();

        output._Pw(asn._oqD());
    }

    /// <summary>
    /// Encodes an authenticator under application tag 0x62: [0] 5, [1] crealm, [2] cname, optional
    /// [3] checksum, [4] and [5] time, and for non-TGS also [6] subkey and [7] sequence number.
    /// crealm is targetServerName when set, else realm.
    /// </summary>
    void BuildApRequestBody(ByteBuffer output, ByteBuffer checksumData, bool isTgsReq) {
        Asn1Node asn = new Asn1Node();

        asn._iW(0x62);
        asn._lRD();
        asn._iW(0xa0);
        asn._cEf(5);
        asn._gUB();

        asn._iW(0xa1);
        asn._KVD(targetServerName._mkB() > 0 ? targetServerName._ZIG() : realm._ZIG(), 27);
        asn._gUB();

        WritePrincipalName(clientName, output, 1 );

        asn._iW(0xa2);
        asn._gmh(output._ZIG());
        asn._gUB();

        // TGS uses a checksum over checksumData keyed by sessionKey; non-TGS uses gssChecksum as
        // type 32771. BuildPacRequestData already wraps its result in [3], so no tag is opened
        // here, and an empty result adds nothing.
        if (isTgsReq) {
            BuildPacRequestData(encryptionType, sessionKey, checksumData, null, output);

            asn._gmh(output._ZIG());
        }
        else if (gssChecksum._mkB() > 0) {

            BuildPacRequestData(0, null, null, gssChecksum, output);

            asn._gmh(output._ZIG());
        }

        ByteBuffer enc_part = new ByteBuffer();
        // WriteCurrentTime fills enc_part and returns the value written as [4].
        int tag_part = WriteCurrentTime( enc_part );

        asn._iW(0xa4);
        asn._cEf(tag_part);
        asn._gUB();

        asn._iW(0xa5);
        asn._KVD(enc_part._ZIG(), 24);
        asn._gUB();

        if (!isTgsReq) {
            // A fresh random subkey, of the length _1jB gives for the etype, is kept in
            // armorSubkey. ComputeAuthenticatorChecksum depends on it, so this path must run
            // first.
            armorSubkey._Pw(CryptoEngine._1Ec(_1jB((int) encryptionType)));
            KeyBlock subkey = new KeyBlock(encryptionType, armorSubkey._ZIG());
            asn._iW(0xa6);
            WriteEncryptedTimestamp(asn, subkey);
            asn._gUB();
            apReqAuthenticator = new ByteBuffer();
            GenerateNonce(apReqAuthenticator);
            // armorNonce is derived from the generated bytes and sent as [7].
            armorNonce = StringHelper._vcc(apReqAuthenticator._ZIG(), 0, apReqAuthenticator._mkB(), false);
            asn._iW(0xa7);
            asn._cEf(armorNonce);
            asn._gUB();
        }

        asn._hwD();
        asn._gUB();
        output._Pw(asn._oqD());
    }

    /// <summary>
    /// Produces the bytes EncryptAuthenticator receives as its key input: ticketBuffer's text via
    /// WriteUnicodeString for etype 23, otherwise its raw bytes. Any previous content of output is
    /// discarded first.
    /// </summary>
    void WriteClientName(ByteBuffer output) {
        output._vQh();
        if (encryptionType == 23) {
            WriteUnicodeString(ticketBuffer._M4C(), output);
            return;
        }
        output._BHe(ticketBuffer._ZIG(), ticketBuffer._mkB());
    }

    /// <summary>
    /// When the key store has a principal, realm is overwritten with keyStore.Client, so all later
    /// requests use that realm.
    /// </summary>
    void SelectEtype(int etype) {
        encryptionType = etype;
        if (keyStore.Principal._mkB() > 0) {
            realm._rmB(keyStore.Client);
        }
    }

    /// <summary>
    /// Clears option bits for AS requests (msgType 10) only; -1 - x equals ~x, so each line clears
    /// bit x. The two products are 0x20000000 and 0x08000000. Example: 0x4000000B becomes
    /// 0x40000000, while 0x50800000 and all TGS options pass through unchanged.
    /// </summary>
    int ApplyKdcOptionMask(int options, int msgType) {
        if (msgType == 10) {
            options &= -1 - (2097152 * 256);
            options &= -1 - (1048576 * 128);
            options &= -1 - 8;
            options &= -1 - 2;
            options &= -1 - 1;
        }

        return options;
    }

    /// <summary>
    /// Expects "type,data" with exactly two comma-separated parts, or returns "". The type must
    /// parse as an int, or int.Parse throws. The trimmed data is checksummed with armorSubkey,
    /// which BuildApRequestBody's non-TGS path sets.
    /// </summary>
    string ComputeAuthenticatorChecksum(string input) {
        string[] addr = StringHelper._bLf(input, ",");
        if (addr.Length != 2)
            return "";

        int checksumType = int.Parse(addr[0]);
        ByteBuffer data = new ByteBuffer();
        ByteBuffer checksum = new ByteBuffer();
        data._Pw(StringHelper._vMf(8, StringHelper._1bH(addr[1].Trim())));

        _ZVg(encryptionType, checksumType, armorSubkey, data, checksum);
        return StringHelper._m7f(StringHelper._g8c(8, checksum._ZIG()));
    }

    /// <summary>
    /// Splits once, at the first '/' or else the first '@', into at most two GeneralString
    /// components. "krbtgt/R" gives ["krbtgt","R"], "user@R" gives ["user","R"] and "host/a@R"
    /// gives ["host","a@R"]. Work is done on nameCopy.
    /// </summary>
    static void WritePrincipalName(ByteBuffer name, ByteBuffer output, int nameType) {
        ByteBuffer nameCopy = new ByteBuffer();
        Asn1Node asn = new Asn1Node();

        asn._lRD();
        asn._iW(0xA0);
        asn._cEf(nameType);
        asn._gUB();

        asn._iW(0xA1);
        asn._lRD();

        nameCopy._rmB(name);
        int sep = nameCopy._Q1('/');
        if (sep == -1)
            sep = nameCopy._Q1('@');

        if (sep != -1) {
            ByteBuffer second = new ByteBuffer();
            second._bxh(nameCopy._i1C(sep+1));
            nameCopy._k1c( 0 , sep );
            asn._KVD(nameCopy._ZIG(), 27);
            asn._KVD(second._ZIG(), 27);
        }
        else
            asn._KVD(nameCopy._ZIG(), 27);

        asn._hwD();
        asn._gUB();
        asn._hwD();
        output._Pw(asn._oqD());
    }

    /// <summary>
    /// Uses the same single split as WritePrincipalName but fills a StringArray for the
    /// object-model requests.
    /// </summary>
    static StringArray CreatePrincipal(string name, int nameType) {
        StringArray principal = new StringArray();
        principal.Number = nameType;
        int sep = name.IndexOf('/');
        if (sep == -1)
            sep = name.IndexOf('@');
        if (sep != -1) {
            principal.Values = new string[2];
            principal.Values[0] = StringHelper._2QC(name, 0, sep);
            principal.Values[1] = StringHelper._0aD(name, sep + 1);
        }
        else {
            principal.Values = new string[1];
            principal.Values[0] = name;
        }
        return principal;
    }

    /// <summary>
    /// Writes every component in Values, so unlike WritePrincipalName it is not limited to two.
    /// </summary>
    static void EncodePrincipal(Asn1Node asn, StringArray principal) {
        asn._lRD();
        asn._iW(0xA0);
        asn._cEf(principal.Number);
        asn._gUB();

        asn._iW(0xA1);
        asn._lRD();
        for (int i=0; i<principal.Values.Length; i++)
            asn._KVD(StringHelper._1bH(principal.Values[i]), 27);
        asn._hwD();
        asn._gUB();

        asn._hwD();
    }

    /// <summary>
    /// Requires exactly two children (name type and name list) or throws MailException 202; all
    /// listed components are read.
    /// </summary>
    static StringArray DecodePrincipal(byte[] data) {
        StringArray principal = new StringArray();
        Asn1Node asn = new Asn1Node(data);
        asn._D9();

        if (asn._XBI() != 2)
            throw new MailException(202, "Invalid PrincipalName");

        principal.Number = asn._WbC(0)._WbC(0)._phD();

        principal.Values = new string[asn._WbC(1)._WbC(0)._XBI()];
        for (int i=0; i<asn._WbC(1)._WbC(0)._XBI(); i++)
            principal.Values[i] = StringHelper._duH(asn._WbC(1)._WbC(0)._WbC(i)._uHd());
        return principal;
    }

    /// <summary>
    /// The current time is wrapped as [0] GeneralizedTime and encrypted with usage 1; the
    /// microseconds value WriteCurrentTime returns is dropped. A non-empty cachedKey is used as-is;
    /// otherwise a key is derived from key and salt. An empty salt is filled with clientRealm then
    /// client (realm "R", client "u" gives "Ru"), which changes the caller's buffer, so later calls
    /// reuse that salt.
    /// </summary>
    static void EncryptAuthenticator(int etype, ByteBuffer client, ByteBuffer clientRealm, ByteBuffer key, ByteBuffer salt, ByteBuffer cachedKey, ByteBuffer output) {
        ByteBuffer timestamp = new ByteBuffer();
        ByteBuffer authenticator = new ByteBuffer();
        ByteBuffer derivedKey = new ByteBuffer();
        ByteBuffer keyParams = new ByteBuffer();

        WriteCurrentTime(timestamp);

        WriteTimeSequence(timestamp, 0, authenticator);

        if (salt._mkB() == 0) {
            salt._eMd(clientRealm._ZIG(), clientRealm._mkB());
            salt._eMd(client._ZIG(), client._mkB());
        }
        if (cachedKey._mkB() > 0) {
            derivedKey._NeI(cachedKey._M4C(), cachedKey._mkB());
        }
        else {
            _oUg(etype, key, salt, keyParams, derivedKey);
        }

        _lZi(etype, authenticator, derivedKey, 1, output);
    }

    /// <summary>
    /// tag is OR'ed into 0xA0, so 0 gives [0].
    /// </summary>
    static void WriteTimeSequence(ByteBuffer time, int tag, ByteBuffer output) {
        Asn1Node asn = new Asn1Node();
        asn._lRD();
        asn._iW(0xA0 | tag);
        asn._KVD(time._ZIG(), 24);
        asn._gUB();
        asn._hwD();
        output._Pw(asn._oqD());
    }

    /// <summary>
    /// _ZVg's return value becomes the checksum type. A non-empty checksumText replaces both type
    /// and bytes with 32771 and its converted text. With no checksum bytes, output stays cleared,
    /// so callers append nothing.
    /// </summary>
    static void BuildPacRequestData(int etype, ByteBuffer key, ByteBuffer data, ByteBuffer checksumText, ByteBuffer output) {
        Asn1Node asn = new Asn1Node();
        ByteBuffer checksum = new ByteBuffer();
        int checksumType = 0;
        output._vQh();

        checksumType = _ZVg(etype, -1, key, data, checksum);

        if (checksumText != null && checksumText._mkB() > 0) {
            checksumType = 32771;
            checksum._Pw(StringHelper._vMf(8, StringHelper._1bH(checksumText._M4C())));
        }
        if (checksum._mkB() > 0) {
            asn._iW(0xa3);
            asn._lRD();
            asn._iW(0xa0);
            asn._cEf(checksumType);
            asn._gUB();

            asn._iW(0xa1);
            asn._KVD(checksum._ZIG(), 4);
            asn._gUB();

            asn._hwD();
            asn._gUB();

            output._Pw(asn._oqD());
        }
    }

    /// <summary>
    /// Builds [APPLICATION 0] { krb5 mechanism OID, two-byte token id 01 00, token }. The inner
    /// part is encoded first because the outer tag must enclose its final bytes. An empty token
    /// leaves output untouched.
    /// </summary>
    static void WrapGssApiToken(ByteBuffer token, ByteBuffer output) {
        if (token._mkB() > 0) {
            Asn1Node asn = new Asn1Node();
            ByteBuffer inner = new ByteBuffer();

            asn._IMe("1.2.840.113554.1.2.2"); // iso(1) member-body(2) US(840) mit(113554) infosys(1) gssapi(2) krb5(2)
            asn._gmh(new byte[]{0x01, 0x00});
            asn._gmh(token._ZIG());
            inner._Pw(asn._oqD());

            asn = new Asn1Node();
            asn._iW(0x60); // appl [0] , 0x40 | 0x20
            asn._gmh(inner._ZIG());
            asn._gUB();
            output._Pw(asn._oqD());
        }
    }

    /// <summary>
    /// The first reply byte selects the message. AS-REP (0x6b) is accepted only in handshake stage
    /// 1, and TGS-REP (0x6d) only in stages 3 or 6. KRB-ERROR (0x7e) goes to HandleErrorReply in
    /// any stage; anything else throws MailException 1.
    /// </summary>
    void ProcessKdcReply(ByteBuffer reply) {
        ByteBuffer preauthKey = new ByteBuffer();
        Asn1Node field = new Asn1Node();
        Asn1Node asn = new Asn1Node(reply._ZIG());

        int msgTag = reply._Vjb(0);

        if (msgTag == 0x6b  && handshakeStage == 1) { // AS-REP
            LogTraffic(1, "KRB_AS_REP", reply);
        }
        else if (msgTag == 0x6d && (handshakeStage == 3 || handshakeStage == 6)) { // TGS-REP
            LogTraffic(1, "KRB_TGS_REP", reply);
        }
        else if (msgTag == 0x7e) { // error
            LogTraffic(1, "KRB_ERROR", reply);
            HandleErrorReply(reply);
            return;
        }
        else {
            LogTraffic(1, "Error response", reply);
            throw new MailException(1, "Error response");
        }

        asn = CloneState(asn);
        asn = asn._y6f();
        field = CloneState(asn);
        field._phD();
        field = CloneState(asn);
        field._phD();
        field = CloneState(asn);
        // A [2] element carries pre-auth data; ReadPreauthChallenge fills preauthKey, which the
        // decryption below uses.
        if (((byte) asn._DsD()&0xFF) == 0xa2) {
            ReadPreauthChallenge(field, preauthKey);
            field = CloneState(asn);
        }

        field = CloneState(asn);

        field = CloneState(asn);

        // realmBuffer receives this field's raw bytes. ProcessReferral reads it right after, and
        // later AP-REQs send it as their ticket.
        realmBuffer._Pw(field._ioc);
        if (msgTag == 0x6d)  // TGS-REP
           ProcessReferral();

        Log(1, "Decrypting "+(msgTag == 0x6b ? "Encrypted AS Reply Part" : "Encrypted TGS Reply Part"), "Info");
        field = CloneState(asn);

        ByteBuffer decrypted = new ByteBuffer();
        // Stage 1 passes 3 as the usage number; every other stage passes 8.
        BuildEncryptedPayload(field, keyMaterial, preauthKey, (handshakeStage == 1) ? 3 : 8, decrypted);
        Log(1, "Parsing "+(msgTag == 0x6b ? "Decrypted AS Reply Part" : "Decrypted TGS Reply Part"), "Info");
        ApplyEncryptionType(decrypted);
    }

    /// <summary>
    /// Reads the server name of the ticket in realmBuffer to choose the next KDC. The index resets
    /// to -1 (default or fallback) and changes only for TgsServiceName/&lt;realm&gt; where realm is
    /// in intermediateTgsRealms. defaultRealm empties the referral stack, the stack top pops it,
    /// and an unknown realm throws MailException 0. Other shapes return with index -1.
    /// </summary>
    void ProcessReferral() {
        currentRealmIndex = -1;
        Asn1Node ticket = new Asn1Node(realmBuffer._ZIG());
        ticket._D9();
        ticket = ticket._WbC(0);
        if (ticket._XBI() >= 3) {
            Asn1Node serverName = ticket._WbC(2)._WbC(0);
            if (serverName._XBI() == 2) {
                Asn1Node nameParts = serverName._WbC(1)._WbC(0);
                if (nameParts._XBI() != 2)
                    return;
                string component = StringHelper._duH(nameParts._WbC(0)._uHd());
                if (!StringHelper._Ifb(component, TgsServiceName))
                    return;
                component = StringHelper._duH(nameParts._WbC(1)._uHd());
                if (StringHelper._Ifb(component, defaultRealm._M4C())) {
                    realmReferralStack.Clear();
                    return;
                }
                if (realmReferralStack.Count > 0) {
                    if (((ByteBuffer)IPWorks.KeyChecks.ArrayOps._aDA(realmReferralStack))._4ci(component)) {
                        realmReferralStack.RemoveAt(realmReferralStack.Count - 1);
                        return;
                    }
                }
                for (int i = 0; i < intermediateTgsRealms._ogA(); i++) {
                    if (StringHelper._Ifb(component, intermediateTgsRealms._f8g(i))) {
                        ByteBuffer previous = new ByteBuffer();
                        // currentRealmIndex was reset to -1 above, so GetCurrentDomain yields
                        // defaultRealm here, and that is what gets pushed.
                        previous._Fwd(GetCurrentDomain());
                        realmReferralStack.Add(previous);
                        currentRealmIndex = i;
                        return;
                    }
                }
                throw new MailException(0, "Unknown realm: " + component);
            }
        }
    }

    /// <summary>
    /// Returns a KDC host, not a realm name: the fallback host set in RefreshKdcList, or the
    /// referral host at currentRealmIndex.
    /// </summary>
    string GetCurrentRealm() {
        if (currentRealmIndex < 0)
            return fallbackRealm._M4C();
        else
            return intermediateTgsHosts._f8g(currentRealmIndex);
    }

    /// <summary>
    /// Follows the same index rule as GetCurrentRealm, reading from intermediateTgsPorts.
    /// </summary>
    int GetCurrentKdcPort() {
        if (currentRealmIndex < 0)
            return fallbackKdcPort;
        else
            return intermediateTgsPorts._ite(currentRealmIndex);
    }

    /// <summary>
    /// Returns the realm name for the current index; -1 means defaultRealm.
    /// </summary>
    string GetCurrentDomain() {
        if (currentRealmIndex < 0)
            return defaultRealm._M4C();
        else
            return intermediateTgsRealms._f8g(currentRealmIndex);
    }

    /// <summary>
    /// Under a referral, returns null when realmKdcAddresses was never filled. The entry itself is
    /// an empty array for realms found only by DNS.
    /// </summary>
    string[] GetCurrentKdcList() {
        if (currentRealmIndex >= 0)
        {
            if (realmKdcAddresses == null || realmKdcAddresses.Length == 0)
                return null;
            return realmKdcAddresses[currentRealmIndex];
        }
        else
            return kdcServerList;
    }

    /// <summary>
    /// handshakeStage 6 uses this as the krbtgt target; it falls back to defaultRealm when the
    /// stack is empty.
    /// </summary>
    string GetLastReferralRealm() {
        if (realmReferralStack.Count > 0)
            return ((ByteBuffer)IPWorks.KeyChecks.ArrayOps._aDA(realmReferralStack))._M4C();
        else
            return defaultRealm._M4C();
    }

    /// <summary>
    /// Requires four children and tkt-vno 5, or throws MailException 202; without a key store
    /// principal it throws MailException -1. The encrypted part is decrypted with usage 2.
    /// Decrypted children 0 to 5 are read by position; later children are matched by context tags
    /// [6] to [10], and unknown tags are ignored.
    /// </summary>
    KerberosRequest DecodeTicket(byte[] data) {
        KerberosRequest ticket = new KerberosRequest();

        Asn1Node asn = new Asn1Node(data);
        asn._D9();

        if (asn._XBI() != 4)
            throw new MailException(202, "Invalid Ticket");
        if (asn._WbC(0)._WbC(0)._phD() != 5)
            throw new MailException(202, "Invalid Ticket: tkt-vno");

        ticket.ServiceRealm = StringHelper._duH(asn._WbC(1)._WbC(0)._uHd());
        ticket.Addresses = DecodePrincipal(asn._WbC(2)._uHd());

        ByteBuffer decrypted = new ByteBuffer();
        EncryptionKey encPart = DecodeEncryptedData(asn._WbC(3)._uHd());
        ByteBuffer serviceKey = new ByteBuffer();
        if (keyStore.Principal._mkB() > 0) {
            // FindCredential selects by etype, realm and key version; the chosen key is then read
            // from keyStore.Realm.
            keyStore.FindCredential(encPart.KeyType, ticket.ServiceRealm, encPart.KeyVersion);
            serviceKey._NeI(keyStore.Realm._M4C(), keyStore.Realm._mkB());
        }
        else
            throw new MailException(-1, "TODO");

        _SeD(encPart.KeyType, encPart.Data, serviceKey, 2, decrypted);

        asn = new Asn1Node(decrypted._ZIG());
        asn._D9();
        ticket.Padding = asn._WbC(0)._WbC(0)._WbC(0)._Xt();

        // Child [1] holds the key type then the key value. The value stored in Nonce is what
        // DecryptAuthenticator uses as its key.
        Asn1Node keyNode = asn._WbC(0)._WbC(1)._WbC(0);
        ticket.KeyVersion = keyNode._WbC(0)._WbC(0)._phD();
        ticket.Nonce = keyNode._WbC(1)._WbC(0)._uHd();
        ticket.Password = StringHelper._duH(asn._WbC(0)._WbC(2)._WbC(0)._uHd());
        ticket.ExtraData = DecodePrincipal(asn._WbC(0)._WbC(3)._uHd());
        ticket.Ticket = asn._WbC(0)._WbC(4)._uHd();
        ticket.Hostname = StringHelper._duH(asn._WbC(0)._WbC(5)._WbC(0)._uHd());

        for (int i = 6; i< asn._WbC(0)._XBI(); i++)
        {
            int tag = asn._WbC(0)._WbC(i)._DsD();
            if (tag == (ConstructedTagZero|6)) {
                ticket.Domain = StringHelper._duH(asn._WbC(0)._WbC(i)._WbC(0)._uHd());
            }
            else if (tag == (ConstructedTagZero|7)) {
                ticket.PrincipalName = StringHelper._duH(asn._WbC(0)._WbC(i)._WbC(0)._uHd());
            }
            else if (tag == (ConstructedTagZero|8)) {
                ticket.Salt = StringHelper._duH(asn._WbC(0)._WbC(i)._WbC(0)._uHd());
            }
            else if (tag == (ConstructedTagZero|9)) {
                ticket.SessionKeyBytes = asn._WbC(0)._WbC(i)._uHd();
            }
            else if (tag == (ConstructedTagZero|0xa)) {
                ticket.Authenticator = asn._WbC(0)._WbC(i)._uHd();
            }
        }
        return ticket;
    }

    /// <summary>
    /// Decrypts with ticket.Nonce as the key and usage 11, so DecodeTicket must run first.
    /// authenticator-vno must be 5, or MailException 202 is thrown. Children 1 and 2 are read by
    /// position. Later children are matched by decimal tags 163 to 168, which are context tags [3]
    /// to [8]; others are ignored.
    /// </summary>
    AuthenticatorInfo DecryptAuthenticator(byte[] data, KerberosRequest ticket) {
        ByteBuffer decrypted = new ByteBuffer();
        ByteBuffer ticketKey = new ByteBuffer();
        ticketKey._Pw(ticket.Nonce);

        EncryptionKey encPart = DecodeEncryptedData(data);
        _SeD(encPart.KeyType, encPart.Data, ticketKey, 11, decrypted);   // AP-REQ Authenticator

        AuthenticatorInfo info = new AuthenticatorInfo();
        Asn1Node asn = new Asn1Node(decrypted._ZIG() );
        asn._D9();
        if (asn._WbC(0)._WbC(0)._WbC(0)._phD() != 5)
            throw new MailException(202, "Invalid authenticator-vno");
        info.ClientRealm = StringHelper._duH(asn._WbC(0)._WbC(1)._WbC(0)._uHd());
        info.HostAddresses = DecodePrincipal(asn._WbC(0)._WbC(2)._uHd());

        for (int i=3; i< asn._WbC(0)._XBI(); i++)
        {
            int tag = asn._WbC(0)._WbC(i)._DsD();
            if (tag == 163) {
                info.AuthData = asn._WbC(0)._WbC(i)._WbC(0)._uHd();
            } else if (tag == 164) {
                info.Timestamp = asn._WbC(0)._WbC(i)._WbC(0)._phD();
            } else if (tag == 165) {
                info.ServiceName = StringHelper._duH(asn._WbC(0)._WbC(i)._WbC(0)._uHd());
            } else if (tag == 166) {
                // Tag 166 holds a two-field sequence: an integer at [0] and octet bytes at [1].
                Asn1Node checksumNode = asn._WbC(0)._WbC(i)._WbC(0);
                info.Microseconds = checksumNode._WbC(0)._WbC(0)._phD();
                info.CipherText = checksumNode._WbC(1)._WbC(0)._uHd();
            } else if (tag == 167) {
                info.SubkeyTime = asn._WbC(0)._WbC(i)._WbC(0)._phD();
            } else if (tag == 168) {
                info.Checksum = asn._WbC(0)._WbC(i)._uHd();
            }
        }
        return info;
    }

    /// <summary>
    /// Each entry must have [0] and [1]; both lists grow together, so Types[i] and Values[i] belong
    /// to the same entry.
    /// </summary>
    static PreAuthTable DecodeEtypeInfo(byte[] data) {
        Asn1Node asn = new Asn1Node(data);
        asn._D9();
        PreAuthTable table = new PreAuthTable();
        for (int i = 0; i < asn._XBI(); i++) {
            Asn1Node entry = asn._WbC(i);
            table.Types.Add(entry._WbC(0)._WbC(0)._phD());
            table.Values.Add(entry._WbC(1)._WbC(0)._uHd());
        }
        return table;
    }

    /// <summary>
    /// Handles EncryptedData with or without kvno. When the second child's tag is 0xa1, kvno is
    /// present and the cipher is the third child; otherwise the cipher is the second child and
    /// KeyVersion is left unset here.
    /// </summary>
    EncryptionKey DecodeEncryptedData(byte[] data) {
        EncryptionKey encData = new EncryptionKey();
        encData.Key = StringHelper._mif(data);
        Asn1Node asn = new Asn1Node(data);
        asn._D9();
        encData.KeyType = asn._WbC(0)._WbC(0)._phD();
        if (asn._WbC(1)._DsD() == 0xa1) {
            encData.KeyVersion = asn._WbC(1)._WbC(0)._phD();
            encData.Data._Pw(asn._WbC(2)._WbC(0)._uHd());
        }
        else
            encData.Data._Pw(asn._WbC(1)._WbC(0)._uHd());
        return encData;
    }

    /// <summary>
    /// Writes SEQUENCE { [0] keytype, [1] OCTET STRING of the key bytes }, the layout sent as the
    /// authenticator's [6] subkey.
    /// </summary>
    static void WriteEncryptedTimestamp(Asn1Node asn, KeyBlock key) {
        asn._lRD();
        asn._iW(0xa0);
        asn._cEf(key.KeyType);
        asn._gUB();
        asn._iW(0xa1);
        asn._KVD(key.Bytes, 4);
        asn._gUB();
        asn._hwD();
    }

    /// <summary>
    /// Returns WriteEncryptedPart's encoding as standalone bytes.
    /// </summary>
    static byte[] EncodeEncryptedData(EncryptionKey encData) {
        Asn1Node asn = new Asn1Node();
        WriteEncryptedPart(asn, encData);
        return asn._oqD();
    }

    /// <summary>
    /// [1] kvno is written only when KeyVersion &gt;= 0; DecodeEncryptedData reads both forms.
    /// </summary>
    static void WriteEncryptedPart(Asn1Node asn, EncryptionKey encData) {
        asn._lRD();
        asn._iW(0xa0);
        asn._cEf(encData.KeyType);
        asn._gUB();
        if (encData.KeyVersion >= 0) {
            asn._iW(0xa1);
            asn._cEf(encData.KeyVersion);
            asn._gUB();
        }
        asn._iW(0xa2);
        asn._KVD(encData.Data._ZIG(), 4);
        asn._gUB();
        asn._hwD();
    }

    /// <summary>
    /// Requires exactly two children (type and bytes), or throws MailException 202.
    /// </summary>
    KeyBlock DecodeEncryptionData(byte[] data) {
        KeyBlock keyBlock = new KeyBlock();

        Asn1Node asn = new Asn1Node(data);
        asn._D9();
        if (asn._XBI() != 2)
            throw new MailException(202, "Invalid EncryptionData");

        keyBlock.KeyType = asn._WbC(0)._WbC(0)._phD();
        keyBlock.Bytes = asn._WbC(1)._WbC(0)._uHd();

        return keyBlock;
    }

    /// <summary>
    /// Only the first child's inner element is used; its raw bytes are decoded as a key block.
    /// </summary>
    KeyHolder DecodePreauthData(byte[] data) {
        KeyHolder holder = new KeyHolder();
        Asn1Node asn = new Asn1Node(data);
        asn._D9();

        holder.Key = DecodeEncryptionData(asn._WbC(0)._WbC(0)._ioc);

        return holder;
    }
}
}
