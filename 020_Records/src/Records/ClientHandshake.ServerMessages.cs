/*
 * Builds and sends the server's handshake messages on this record channel: ServerHelloDone,
 * CertificateRequest, Certificate, ServerKeyExchange, ChangeCipherSpec and Finished, plus alerts.
 * Most methods start a buffer with CreateTicketBuffer, passing the TLS handshake type, append
 * fields, and pass it to wJ. ChangeCipherSpec and alerts instead go straight to q with record
 * content types 20 and 21. The pending context biq supplies the version, the cipher suite and the
 * key exchange state that these messages share. SendServerKeyExchange dispatches to the RSA, DH or
 * ECDH builder. SendChangeCipherSpec switches the write context, so messages meant for the old
 * context have to be sent before it.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Threading.Tasks;

namespace Records
{
    internal sealed partial class ClientHandshake : IRecordChannel
    {
        public async Task SendServerHelloDone()
        {
            // Handshake type 14 with no body: the message is only its header.
            ByteBuffer buffer = this.CreateTicketBuffer(14);
            await this.wJ(buffer);

            this.LogInfo("ServerHelloDone message sent");
        }
        public async Task SendCertificateRequest()
        {
            ByteBuffer buffer = this.CreateTicketBuffer(13);
            // Certificate type list: a count of 2, then TLS type values 1 and 2 (RSA and DSS
            // signing).
            buffer.r(2);
            buffer.r(1);
            buffer.r(2);
            // When biq.F() holds, a length-prefixed signature algorithm list is inserted between
            // the certificate types and the CA names.
            if (biq.F())
            {
                byte[] sigAlgBytes = SM("sha256-rsa,sha1-dsa");
                buffer.kM(sigAlgBytes.Length);
                buffer.U(sigAlgBytes);
            }
            List<CertificateData> caCertificates = CertificateUtil.Fo("/etc/ssl/ca-bundle.pem;/etc/pki/tls/certs/ca-bundle.crt;/etc/ssl/certs/ca-certificates.crt;/etc/pki/tls/cacert.pem", true);

            int lengthPosition = buffer.s();
            buffer.kM(0);
            int caListLength = 0;
            for (int y = 0; y < caCertificates.Count; y++)
            {
                byte[] certBytes = Rv.Q(caCertificates[y].it());
                // The 2 counts the per-certificate length prefix. Example: at position 40, a
                // 1200-byte name gives 1242, which fits, so caListLength grows by 1202. Once a
                // name would pass 16384, that name and every later one are dropped.
                if (buffer.s() + certBytes.Length + 2 > 16384) // 16K, CA list sometimes become unbearingly large
                {
                    this.LogInfo("CA certificates list exceeds 16K. The list will be truncated.");
                    break;
                }
                buffer.kM(certBytes.Length);
                buffer.U(certBytes);
                caListLength = caListLength + certBytes.Length + 2;
            }
            // An empty or fully skipped CA bundle leaves the length at 0.
            buffer.M(lengthPosition, (long)caListLength);
            await this.wJ(buffer);
            this.RecordVersion = 3;
            this.LogInfo("CertificateRequest message sent");
        }
        public async Task SendCertificateRequestWithSignatures()
        {
            ByteBuffer buffer = this.CreateTicketBuffer(13);
            jR certRequest = new jR();
            // A null biq.daw becomes the shared empty array, so the serialized request always has
            // a value there.
            certRequest.M = (biq.daw != null) ? biq.daw : EmptyArrays.ContentLength;

            HelloExtension extension = new HelloExtension();
            extension.U(bjs);
            certRequest.p.B(extension);

            buffer.U(certRequest.d());
            await this.wJ(buffer);
            this.LogInfo("CertificateRequest message sent");
        }
        public async Task SendChangeCipherSpec()
        {
            ByteBuffer buffer = new ByteBuffer();
            // The ChangeCipherSpec body is the single byte 1, sent as record type 20 under biq's
            // version rather than as a handshake message.
            buffer.r(1);
            await this.q(20, biq.q, buffer);
            // When N is set, the new credentials are kept in biu and given biy. Otherwise they are
            // handed to Sd.
            if (N)
            {
                biu = new TlsCredentials(biq.dai, biq.P);
                biu.s(biy);
            }
            else
            {
                Sd(new TlsCredentials(biq.dai, biq.P));
            }
            // If N is set and a context is already active, that context stays in place and only
            // takes over biq's dap below. Otherwise biq becomes the active context.
            if (N == false || ActiveSecurityContext == null)
            {
                ActiveSecurityContext = biq;
            }
            ActiveSecurityContext.dap = biq.dap;
            ActiveSecurityContext.dap.p();
            this.LogInfo("ChangeCipherSpec message sent. Switching write context");
        }
        public async Task SendFinished(HelloParameters finishedInfo)
        {
            // The verify data is computed once. Which field keeps the resulting message body
            // depends on E(): bki or bkj.
            byte[] verifyData = finishedInfo.E(true);
            ByteBuffer buffer = this.CreateTicketBuffer(20);
            if (E())
            {
                bki = B(finishedInfo, verifyData, true);
                buffer.U(bki);
            }
            else
            {
                bkj = B(finishedInfo, verifyData, true);
                buffer.U(bkj);
            }
            await this.wJ(buffer);
            this.LogInfo("Finished message sent");
        }
        public async Task SendAlert(int level, int description)
        {
            ByteBuffer buffer = new ByteBuffer(2);
            buffer.r(level);
            buffer.r(description);
            // Uses the pending context's version when one exists, otherwise the active context's
            // version, so alerts can go out before or after the switch.
            short recordVersion = (biq != null) ? biq.q : ActiveSecurityContext.q;
            await this.q(21, recordVersion, buffer);
        }
        public async Task SendServerCertificate()
        {
            ByteBuffer buffer = this.CreateTicketBuffer(11);

            // With no local certificate, an empty certificate list is sent.
            if (v == null)
            {
                buffer.kv(0);

                if (biq.H && biq.y)
                {
                    this.LogInfo("Client certificate is not specified.");
                }
            }
            else
            {
                ByteBuffer certBuffer = new ByteBuffer();
                CertificateData[] certChain = null;

                try
                {
                    CertificateCollection certList;

                    certList = new CertificateCollection();

                    // Extra certificates decoded from bjk, when it is non-empty, are offered to
                    // v.O as chain candidates.
                    if (!TextHelper.NN(bjk))
                    {
                        CertificateDecoder certParser = new CertificateDecoder();

                        certParser.X(bjk);
                        CertificateCollection certificateList = certParser.WM();

                        for (int y = 0; y < certificateList.Count; y++)
                            certList.Add(new CertificateData(((CertificateEntry)certificateList[y]).p()));
                    }

                    certChain = v.O(certList);

                    // If no chain was built, or its last element fails pY, the chain is rechecked
                    // with FY against the system CA bundles plus the extra certificates. A failure
                    // is reported as code 279, but the chain from v.O is still sent.
                    if (certChain.Length == 0 || !certChain[certChain.Length - 1].pY())
                    {
                        List<CertificateData> chainList = new List<CertificateData>();

                        List<CertificateData> caList = CertificateUtil.Fo("/etc/ssl/ca-bundle.pem;/etc/pki/tls/certs/ca-bundle.crt;/etc/ssl/certs/ca-certificates.crt;/etc/pki/tls/cacert.pem", true);

                        for (int y = 0; y < caList.Count; y++)
                            chainList.Add(caList[y]);

                        for (int y = 0; y < certList.Count; y++)
                            chainList.Add((CertificateData)certList[y]);

                        List<CertificateData> chainFromCerts = new List<CertificateData>();

                        for (int y = 0; y < certChain.Length; y++)
                            chainFromCerts.Add(certChain[y]);

                        if (!CertificateUtil.FY(chainFromCerts, chainList))
                            this.ReadExtensionField(279, "Could not get certificate chain for our certificate");
                    }

                }
                catch (TlsException)
                {
                    this.ReadExtensionField(279, "Could not get certificate chain for our certificate");

                    // On a TlsException while building the chain, the error is reported and only v
                    // itself is sent.
                    certChain = new CertificateData[1] { v }; // We only serve the end-entity
                }

                for (int y = 0; certChain != null && y < certChain.Length; y++)
                {
                    // The last element is left out whenever the chain has more than one. Example:
                    // a three-certificate chain sends elements 0 and 1, while a one-certificate
                    // chain sends that certificate.
                    if (y == (certChain.Length - 1) && y > 0)
                        break;

                    byte[] certData = certChain[y].ii();

                    // Certificates with no encoded data are skipped instead of being sent as
                    // zero-length entries.
                    if (certData == null || certData.Length == 0)
                        continue;

                    certBuffer.kv(certData.Length);
                    certBuffer.U(certData);
                }

                // Writes the outer list length, then copies the accumulated entries behind it.
                buffer.kv(certBuffer.X());
                buffer.s(certBuffer.B(), 0, certBuffer.X());

                // bjo is taken from the local certificate whenever one is sent.
                bjo = v.pV();
                certBuffer = null;
                certChain = null; // Release reference to certificate (so the source may be freed, if needed)
            }

            await this.wJ(buffer);
            if (v != null)
                this.LogInfo("Certificate sent to peer");
        }
        public async Task SendCertificateChain()
        {
            ByteBuffer buffer = this.CreateTicketBuffer(11);
            jQ certMessage = new jQ(true);

            // A null biq.daw is replaced with the shared empty array before serialization.
            certMessage.v = (biq.daw == null) ? EmptyArrays.ContentLength : biq.daw;

            if (v == null)
            {
                if (biq.H && biq.y)
                {
                    this.LogInfo("Client certificate is not specified.");
                }
            }
            else
            {
                CertificateData[] certChain = null;

                try
                {
                    CertificateCollection certList = new CertificateCollection();

                    if (!TextHelper.NN(bjk))
                    {
                        CertificateDecoder certParser = new CertificateDecoder();

                        certParser.X(bjk);
                        CertificateCollection certificateList = certParser.WM();

                        for (int y = 0; y < certificateList.Count; y++)
                            certList.Add(new CertificateData(((CertificateEntry)certificateList[y]).p()));
                    }

                    certChain = v.O(certList);

                    if (certChain.Length == 0 || !certChain[certChain.Length - 1].pY())
                    {
                        List<CertificateData> chainList = new List<CertificateData>();
                        List<CertificateData> caList = CertificateUtil.Fo("/etc/ssl/ca-bundle.pem;/etc/pki/tls/certs/ca-bundle.crt;/etc/ssl/certs/ca-certificates.crt;/etc/pki/tls/cacert.pem", true);

                        for (int y = 0; y < caList.Count; y++)
                            chainList.Add(caList[y]);

                        for (int y = 0; y < certList.Count; y++)
                            chainList.Add((CertificateData)certList[y]);

                        List<CertificateData> chainFromCerts = new List<CertificateData>();

                        for (int y = 0; y < certChain.Length; y++)
                            chainFromCerts.Add(certChain[y]);

                        if (!CertificateUtil.FY(chainFromCerts, chainList))
                            this.ReadExtensionField(279, "Could not get certificate chain for our certificate");
                    }
                }
                catch (TlsException)
                {
                    this.ReadExtensionField(279, "Could not get certificate chain for our certificate");

                    certChain = new CertificateData[1] { v }; // We only serve the end-entity
                }

                // Uses the same trimming as SendServerCertificate: the last element of a
                // multi-certificate chain is not added. Unlike that method, entries are added
                // without checking for empty data.
                for (int y = 0; certChain != null && y < certChain.Length; y++)
                {
                    if (y == (certChain.Length - 1) && y > 0)
                        break;

                    certMessage.P.Add(certChain[y].ii());
                }

                bjo = v.pV();
                certChain = null; // Release reference to certificate (so the source may be freed, if needed)
            }

            buffer.U(certMessage.E());
            await this.wJ(buffer);
            if (v != null)
                this.LogInfo("Certificate sent to peer");
        }
        public async Task SendServerKeyExchange()
        {
            // The cipher suite's key exchange kind selects the builder. Kinds not listed here send
            // no ServerKeyExchange at all.
            int keyExchangeKind = biq.v.W.E();

            switch (keyExchangeKind)
            {
                case 2:
                    // For kind 2, the message is sent only when biq.n() holds.
                    if (biq.n())
                        await this.SendRsaServerKeyExchange();
                    break;
                case 5:
                case 6:
                case 7:
                case 8:
                case 9:
                case 10:
                    await this.SendDhServerKeyExchange();
                    break;
                case 11:
                case 12:
                case 15:
                    await this.SendEcdhServerKeyExchange();
                    break;
            }
        }
        public async Task SendRsaServerKeyExchange()
        {
            RSAParameters rsaParams;
            try
            {
                rsaParams = HelloParameters.X(); // new ephemeral key
                byte[] modulus = HelloParameters.s(rsaParams.Modulus);
                byte[] exponent = HelloParameters.s(rsaParams.Exponent);

                // The generated key is stored in the pending context before the parameters are
                // written.
                biq.A(rsaParams);

                // The capacity allows 4 extra bytes for the two length prefixes written by kM.
                ByteBuffer writer = new ByteBuffer(modulus.Length + exponent.Length + 4);
                writer.kM(modulus.Length);
                writer.U(modulus);
                writer.kM(exponent.Length);
                writer.U(exponent);

                byte[] encodedParams = writer.g();

                ByteBuffer buffer = this.CreateTicketBuffer(12);
                buffer.U(encodedParams);

                // The encoded modulus and exponent are signed with the combined MD5/SHA-1 hash.
                // The signature follows them with its own length prefix.
                byte[] signature = GY(encodedParams, "MD5SHA1");
                buffer.kM(signature.Length);
                buffer.U(signature);

                await this.wJ(buffer);
                LogInfo("ServerKeyExchange message with ephemeral RSA keys sent");
                // bjo is set only after the send completes.
                bjo = P(biq.dam, "MD5SHA1", false);
            }
            finally
            {
                // Runs whether or not building or sending failed, and replaces the local
                // parameters with an empty struct.
                rsaParams = new RSAParameters();
            }
        }
        public async Task SendEcdhServerKeyExchange()
        {
            // The curve state comes from biq.dao. It is cast through object, and r() runs before
            // the public point is read.
            DheKeyExchange ecdh = (DheKeyExchange)(object)biq.dao;
            ecdh.r();
            byte[] point = ecdh.cR();

            ByteBuffer writer = new ByteBuffer();
            writer.r(3); // namedcurve
            writer.kM(ecdh.p());
            // The point length is written with r, unlike the curve value, which is written with
            // kM.
            writer.r(point.Length);
            writer.U(point);

            byte[] paramsBytes = writer.g();
            ByteBuffer buffer = this.CreateTicketBuffer(12);
            buffer.U(paramsBytes);

            // Signing is skipped when the suite's Kh() holds. The message then carries only the
            // curve parameters.
            if (!biq.v.W.Kh())
            {
                string hashName = "MD5SHA1";
                int hashAlgId, sigAlgId;

                // With biq.F(), the hash follows biq.dal, using TLS hash ids: 1 gives sha256 (4),
                // 2 gives sha384 (5), anything else gives sha1 (2). Without F(), MD5SHA1 is used
                // and no algorithm bytes are written.
                if (biq.F())
                {
                    if (biq.dal == 1)
                    {
                        hashAlgId = 4;
                        hashName = "sha256";
                    }
                    else if (biq.dal == 2)
                    {
                        hashAlgId = 5;
                        hashName = "sha384";
                    }
                    else
                    {
                        hashAlgId = 2;
                        hashName = "sha1";
                    }

                    // Kind 11 is signed as TLS signature algorithm 3 (ECDSA), and kinds 12 and 15
                    // as RSA.
                    if (biq.v.W.E() == 11)
                        sigAlgId = 3;
                    else
                        sigAlgId = 1; // RSA
                    buffer.r(hashAlgId);
                    buffer.r(sigAlgId);
                }

                byte[] signatureBytes = GY(paramsBytes, hashName);
                buffer.kM(signatureBytes.Length);
                buffer.U(signatureBytes);
                bjo = P(biq.dam, hashName, false);
            }
            await this.wJ(buffer);
            LogInfo("ServerKeyExchange message with Elliptic Curve Diffie-Hellman keys sent");
        }
        public async Task SendDhServerKeyExchange()
        {
            KeyExchange2 dh = KeyExchange2.Q();

            // The DH key pair is set up from the suite's KG() value and bjh.
            dh.V(biq.v.W.KG(), bjh, false);

            byte[] prime = HelloParameters.s(dh.p());
            byte[] generator = dh.i();
            byte[] publicKey = HelloParameters.s(dh.cR());

            // The capacity allows 6 extra bytes for the three length prefixes.
            ByteBuffer writer = new ByteBuffer(prime.Length + generator.Length + publicKey.Length + 6);
            writer.kM(prime.Length);
            writer.U(prime);
            writer.kM(generator.Length);
            writer.U(generator);
            writer.kM(publicKey.Length);
            writer.U(publicKey);

            byte[] paramsBytes = writer.g();

            ByteBuffer buffer = this.CreateTicketBuffer(12);
            buffer.U(paramsBytes);

            if (!biq.v.W.Kh())
            {
                bool useMd5Sha1;
                // KW() decides both the default hash (MD5SHA1 or SHA1) and whether the named
                // signature algorithm ends in -rsa or -dsa.
                useMd5Sha1 = biq.v.W.KW();
                string hashName = useMd5Sha1 ? "MD5SHA1" : "SHA1";

                // With biq.F(), the hash defaults to SHA1 and is upgraded only when KW() holds and
                // biq.dal is 1 or 2. Example: KW true and dal 2 give "sha384-rsa" with SHA384,
                // while KW false gives "sha1-dsa" with SHA1.
                if (biq.F())
                {
                    string sigName = "sha1";
                    hashName = "SHA1";

                    if (useMd5Sha1 && biq.dal == 1)
                    {
                        sigName = "sha256";
                        hashName = "SHA256";
                    }

                    if (useMd5Sha1 && biq.dal == 2)
                    {
                        sigName = "sha384";
                        hashName = "SHA384";
                    }

                    buffer.U(SM(sigName + (useMd5Sha1 ? "-rsa" : "-dsa")));
                }

                byte[] signatureBytes = GY(paramsBytes, hashName);

                buffer.kM(signatureBytes.Length);
                buffer.U(signatureBytes);

                bjo = P(biq.dam, hashName, false);
            }

            // The DH object is stored in biq.dao before sending, whether or not the parameters
            // were signed.
            biq.dao = dh; // save the key for later key computation
            await this.wJ(buffer);

            this.LogInfo("ServerKeyExchange message with Diffie-Hellman keys sent");
        }
    }
}
