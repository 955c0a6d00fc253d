/*
 * Base for components that run TLS client connections. It keeps trust lists, CRL and OCSP lists
 * and client certificates, loads them into library storages, pushes settings onto HTTPS,
 * SimpleSSL, SSL and FTPS client objects, and turns the client callbacks into calls to abstract
 * methods that subclasses implement. The setup methods e, EH and s push settings and reset the
 * per-connection state fbh and fbd. The attach methods P, w and c hook the handlers. During a
 * handshake the handlers get the host and address from the nested sV helper, record results in fbf
 * and fbd, and may override a certificate's validity using the accept flag set by m. String-named
 * settings, including static DNS entries, are read through EQ and written through S.
 */
using System;
using System.Collections;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using SBUtils;
using SBCustomCertStorage;
using SBSSHCommon;
using SBConstants;
namespace velsaNo
{
   /// <summary>
   /// Each public list property is backed by a private store: the public field holds either that
   /// store or null, and the setters copy incoming data into the store instead of keeping the
   /// caller's object.
   /// </summary>
   public abstract class Jfw : za
   {
      /// <summary>
      /// Backing store for the list exposed through faj; it is created once in the constructor and
      /// cleared on reinitialisation, and the constructor points faj at it.
      /// </summary>
      protected JJN fai;
      /// <summary>
      /// Public reference for U() and JU: it is either fai or null, never a caller's object.
      /// </summary>
      protected JJN faj;
      /// <summary>
      /// Backing store for fal, with the same pairing rule as fai and faj.
      /// </summary>
      protected JJN fak;
      protected JJN fal;
      /// <summary>
      /// Backing store for fan; e() loads it into fau.
      /// </summary>
      protected JJN fam;
      protected JJN fan;
      /// <summary>
      /// Backing store for fap; e() passes it with the CRL storage fav to JfM.e.
      /// </summary>
      protected JJc fao;
      protected JJc fap;
      /// <summary>
      /// Backing store for far; e() passes it with the OCSP storage faw to JfM.W.
      /// </summary>
      protected JJq faq;
      protected JJq far;
      /// <summary>
      /// Memory storages fas, fat and fau are filled from fai, fak and fam in e(), emptied in s(),
      /// and passed with fav and faw to the validator in U(validator).
      /// </summary>
      protected SBCustomCertStorage.TElMemoryCertStorage fas;
      protected SBCustomCertStorage.TElMemoryCertStorage fat;
      protected SBCustomCertStorage.TElMemoryCertStorage fau;
      protected SBCRLStorage.TElMemoryCRLStorage fav;
      protected SBOCSPStorage.TElOCSPResponseStorage faw;
      /// <summary>
      /// fax, fay and faz are settings objects passed to the client setup helpers; fay also holds
      /// the static DNS mode read by uV and set by bb.
      /// </summary>
      protected XM fax;
      protected Xq fay;
      protected Xa faz;
      /// <summary>
      /// Created from fay, fax and faz in InitializeProperties, and fed each certificate validator
      /// before and after validation in q and b.
      /// </summary>
      protected Jff fba;
      /// <summary>
      /// fbb is the backing store for fbc, which ka() returns; Ep takes client certificates from
      /// it, and e() and the validation handlers load it into fbe.
      /// </summary>
      protected JJN fbb;
      protected JJN fbc;
      /// <summary>
      /// Receives every certificate seen by the validation handlers, and is cleared by each client
      /// setup method so that it holds only the current connection's certificates.
      /// </summary>
      protected JJN fbd;
      /// <summary>
      /// Assigned as ClientCertStorage on every client, and put back by Ed when zq.ka rejects the
      /// client's current storage.
      /// </summary>
      protected SBCustomCertStorage.TElMemoryCertStorage fbe;
      /// <summary>
      /// fbf takes handshake details: the client-auth request flag, the validator log text,
      /// validity and reason values, and the pre-shared identity hint.
      /// </summary>
      protected JUH fbf;
      /// <summary>
      /// fbg decides the remote signing mode through U(), and its Pd() value picks whether Q wraps
      /// the data with JfV.K and JfV.D.
      /// </summary>
      protected  Jfe fbg;
      /// <summary>
      /// Next client certificate index for Ep: -1 means Q has not yet been asked for this
      /// connection, and 0 or more is the next certificate to hand out.
      /// </summary>
      protected int fbh;
      protected string fbi;
      /// <summary>
      /// Property values.
      /// </summary>
      protected  bool fbj;
      /// <summary>
      /// fbk, fbl, fbm, fbn and fbo hold UseSystemCertificates, IgnoreSystemTrust, UseMicrosoftCTL,
      /// UseEnvStorages and EvaluateSystemTrust, as mapped in EQ and S; InitializeProperties sets
      /// fbk and fbo to true and the others to false.
      /// </summary>
      protected  bool fbk;
      protected  bool fbl;
      protected  bool fbm;
      protected  bool fbn;
      protected  bool fbo;
      /// <summary>
      /// Called from the remote-sign handler with an empty operation, the hash name, the parameter
      /// string and the encoded data; the handler then reads the signature back from the signedData
      /// array.
      /// </summary>
      protected abstract void r( String operation, String hashAlgorithm, String signParams, String data, String[] signedData);
      /// <summary>
      /// Called from both validation handlers with the host and IP; the accept array starts as
      /// whether validity was cvOk, and the handler reads it back afterwards to choose cvOk or
      /// cvInvalid.
      /// </summary>
      protected abstract void m( String remoteHost, String remoteIP, bool [] accept);
      /// <summary>
      /// Called by Ep once per connection, before the first client certificate is handed out, with
      /// the address and the CRLF-separated CA names.
      /// </summary>
      protected abstract void Q( String remoteAddress, String caNames);
      /// <summary>
      /// Called from the pre-shared-key handler with the address and the server's identity hint,
      /// before identity and key are read from faz.
      /// </summary>
      protected abstract void l( String remoteAddress, String identityHint);
      protected abstract void F( String remoteAddress, bool [] abort);
      /// <summary>
      /// Called when a session is set up, either with details from sV.L or with the protocol, suite
      /// and session id values stored in fbf.
      /// </summary>
      protected abstract void O( String remoteAddress, String protocol, String cipherSuite, byte [] sessionId, bool [] abort);
      protected abstract void El( String remoteAddress);
      /// <summary>
      /// Receives the address and every OCSP response in the status message, each converted to text
      /// and joined with colons.
      /// </summary>
      protected abstract void i( String remoteAddress, String ocspResponses);

      /// <summary>
      /// This procedure initializes the internal properties.
      /// </summary>
      private void InitializeProperties()
      {
         // Resets the settings objects and replaces the validation helper fba with a new one built
         // from them, then empties every list and storage and restores the default flag values.
         // Both the constructor and xN call it.
         fax.kF();
         fay.ki();
         faz.ki();
         // Any earlier helper is passed through aT.j before being replaced, so repeated resets do
         // not keep the old instance in the field.
         if (fba != null)
         {
            Object tmpObj = fba;
            aT.j(ref tmpObj);
            fba = (Jff) tmpObj;
         }
         fba = new Jff(fay, fax, faz, null);
         fai.Clear();
         fak.Clear();
         fam.Clear();
         fao.Clear();
         faq.Clear();
         fas.Clear();
         fat.Clear();
         fau.Clear();
         fav.Clear();
         faw.Clear();
         fbb.Clear();
         fbd.Clear();
         fbe.Clear();
         fbf.la();
         fbg.I();
         fbi = "";
         // -1 makes the next Ep call ask for certificates again.
         fbh = -1;
         fbj = false;
         fbk = true;
         fbl = false;
         fbm = false;
         fbn = false;
         fbo = true;
      }

      /// <summary>
      /// This procedure configures the certificate validator with the trust settings of the component.
      /// </summary>
      /// <param name="validator">The certificate validator object reference.</param>
      protected void U( SBCertValidator.TElX509CertificateValidator validator)
      {
         // Passes the chain tolerance flag, the system-trust flags and the five storages to JfV.S
         // along with faz's values; UseEnvStorages is set on the validator separately from fbn.
         JfV.S( validator, faz.kZ(), false, fbj, 0, fbk, fbl, fbm, fas, fau, fav, faw, fat, faz.kL(), faz.sN(), faz.sd());
         validator.UseEnvStorages = fbn;
      }

      /// <summary>
      /// Sets up an HTTPS client by running the general SimpleSSL setup e first, and then xu.
      /// </summary>
      protected void f( SBHTTPSClient.TElHTTPSClient client)
      {
         Jfw  self = this;
         self.e((SBSimpleSSL.TElCustomSimpleSSLClient) client);
         xu(client);
      }

      /// <summary>
      /// Applies settings to a SimpleSSL-based client and resets per-connection state. An HTTPS
      /// client gets its settings through bH.W and Jfc.c on its inner Client; any other client goes
      /// through Jfc.p.
      /// </summary>
      protected void e( SBSimpleSSL.TElCustomSimpleSSLClient client)
      {
         Jfw  self = this;
         if (client is SBHTTPSClient.TElHTTPSClient)
         {
            bH.W((((SBHTTPSClient.TElHTTPSClient) (client))), fay, fax, faz);
            Jfc.c((((SBHTTPSClient.TElHTTPSClient) (client))).Client, faz.sr());
         }
         else
            Jfc.p(client, fay, fax, faz);
         // Mode 2 of fbg turns on remote signing: certificate 0 is chosen and Q signs. Any other
         // mode sets index -1 and removes the handler, and removing a delegate that was never
         // added does nothing in .NET.
         if (self.kj().U() == 2)
         {
            client.RemoteSigningParams.CertificateIndex = 0;
            client.OnRemoteSign += new SBSSLCommon.TSBSSLRemoteSignEvent(Q);
         }
         else
         {
            client.RemoteSigningParams.CertificateIndex = -1;
            client.OnRemoteSign -= new SBSSLCommon.TSBSSLRemoteSignEvent(Q);
         }
         // Resetting fbh and fbd here means each connection starts with a new client certificate
         // enumeration and an empty list of seen certificates.
         fbh = -1;
         fbd.Clear();
         client.ClientCertStorage = fbe;
      }

      /// <summary>
      /// The same setup for a plain SSL client paired with its socket: TLS settings go to the
      /// client, network settings go to the socket.
      /// </summary>
      protected void EH( SBSSLClient.TElSSLClient client, SBSocket.TElSocket socket)
      {
         Jfw  self = this;
         Jfc.X(client, faz);
         Jfc.M(socket, fay);
         if (self.kj().U() == 2)
         {
            client.RemoteSigningParams.CertificateIndex = 0;
            client.OnRemoteSign += new SBSSLCommon.TSBSSLRemoteSignEvent(Q);
         }
         else
         {
            client.RemoteSigningParams.CertificateIndex = -1;
            client.OnRemoteSign -= new SBSSLCommon.TSBSSLRemoteSignEvent(Q);
         }
         fbh = -1;
         fbd.Clear();
         client.ClientCertStorage = fbe;
      }

      /// <summary>
      /// The same setup for an FTPS client; the data socket is bound to the same local interface
      /// address as the control connection, taken from fay.kZ().
      /// </summary>
      protected void s( SBSimpleFTPS.TElSimpleFTPSClient client)
      {
         Jfw  self = this;
         Jfc.w(client, faz);
         Jfc.P((SBSocketClient.TElBaseSocketClient) client, fay, fax);
         // The data socket binding is set separately; if it were left out, data connections would
         // not use the configured interface.
         client.DataSocketBinding.LocalIntfAddress = fay.kZ();
         if (self.kj().U() == 2)
         {
            client.RemoteSigningParams.CertificateIndex = 0;
            // FTPS uses its own event type with an isControl flag, so it is routed through k,
            // which drops that flag and calls Q.
            client.OnRemoteSign += new SBSimpleFTPS.TSBFTPSRemoteSignEvent(k);
         }
         else
         {
            client.RemoteSigningParams.CertificateIndex = -1;
            client.OnRemoteSign -= new SBSimpleFTPS.TSBFTPSRemoteSignEvent(k);
         }
         fbh = -1;
         fbd.Clear();
         client.ClientCertStorage = fbe;
      }

      /// <summary>
      /// This procedure attaches the TLS event handlers to the HTTPS client object.
      /// </summary>
      /// <param name="client">HTTPS client object.</param>
      protected void M( SBHTTPSClient.TElHTTPSClient client)
      {
         // An HTTPS client is a SimpleSSL client, so it gets the same handlers as in P.
         Jfw  self = this;
         self.P(client);
      }

      /// <summary>
      /// This procedure attaches the TLS event handlers to the SimpleSSL client object.
      /// </summary>
      /// <param name="client">SimpleSSL client object.</param>
      protected void P( SBSimpleSSL.TElCustomSimpleSSLClient client)
      {
         // Both OnCertificateValidate (U) and OnCertValidatorFinished (b) are hooked; U acts only
         // on the end-entity certificate, and b logs and records every validator result.
         client.OnCertificateValidate += new SBX509.TSBCertificateValidateEvent(U);
         client.OnCertValidatorPrepared += new SBSSLClient.TSBSSLCertValidatorPreparedEvent(q);
         client.OnCertValidatorFinished += new SBSSLClient.TSBSSLCertValidatorFinishedEvent(b);
         client.OnKeyNeeded += new SBSSLClient.TSBClientKeyNeededEvent(f);
         client.OnCertificateNeededEx += new SBSSLClient.TSBCertificateNeededExEvent(Ep);
         client.OnTLSPrepare += new SBSSLClient.TSBTLSPrepareEvent(Y);
         client.OnTLSEstablished += new SBSSLClient.TSBTLSEstablishedEvent(G);
         client.OnTLSShutdown += new SBSSLClient.TSBTLSShutdownEvent(o);
         client.OnCiphersNegotiated += new SBSSLCommon.TSBCiphersNegotiatedEvent(b);
         client.OnCertificateStatus += new SBSSLClient.TSBCertificateStatusEvent(a);
         client.OnExtensionsReceived += new SBSSLCommon.TSBExtensionsReceivedEvent(ES);
      }

      /// <summary>
      /// This procedure attaches the TLS event handlers to the SSL client object.
      /// </summary>
      /// <param name="client">SSL client object.</param>
      protected void w( SBSSLClient.TElSSLClient client)
      {
         // The plain SSL client reports sessions through OnInitSession, OnOpenSession and
         // OnCloseSession instead of the TLS prepare, established and shutdown events that P and c
         // use.
         client.OnCertificateValidate += new SBX509.TSBCertificateValidateEvent(U);
         client.OnCertValidatorPrepared += new SBSSLClient.TSBSSLCertValidatorPreparedEvent(q);
         client.OnCertValidatorFinished += new SBSSLClient.TSBSSLCertValidatorFinishedEvent(b);
         client.OnKeyNeeded += new SBSSLClient.TSBClientKeyNeededEvent(f);
         client.OnCertificateNeededEx += new SBSSLClient.TSBCertificateNeededExEvent(Ep);
         client.OnExtensionsReceived += new SBSSLCommon.TSBExtensionsReceivedEvent(ES);
         client.OnInitSession += new SBSSLClient.TSBSSLInitSessionEvent(EW);
         client.OnOpenSession += new SBSSLClient.TSBSSLOpenSessionEvent(EQ);
         client.OnCloseSession += new SBSSLClient.TSBSSLCloseSessionEvent(El);
         client.OnCiphersNegotiated += new SBSSLCommon.TSBCiphersNegotiatedEvent(b);
         client.OnCertificateStatus += new SBSSLClient.TSBCertificateStatusEvent(a);
      }

      /// <summary>
      /// This procedure attaches the TLS event handlers to the FTPS client object.
      /// </summary>
      /// <param name="client">FTPS client object.</param>
      protected void c( SBSimpleFTPS.TElSimpleFTPSClient client)
      {
         client.OnCertificateValidate += new SBX509.TSBCertificateValidateEvent(U);
         client.OnCertValidatorPrepared += new SBSSLClient.TSBSSLCertValidatorPreparedEvent(q);
         client.OnCertValidatorFinished += new SBSSLClient.TSBSSLCertValidatorFinishedEvent(b);
         client.OnKeyNeeded += new SBSSLClient.TSBClientKeyNeededEvent(f);
         client.OnCertificateNeededEx += new SBSSLClient.TSBCertificateNeededExEvent(Ep);
         client.OnTLSPrepare += new SBSSLClient.TSBTLSPrepareEvent(Y);
         client.OnTLSEstablished += new SBSSLClient.TSBTLSEstablishedEvent(G);
         client.OnTLSShutdown += new SBSSLClient.TSBTLSShutdownEvent(o);
         client.OnCiphersNegotiated += new SBSSLCommon.TSBCiphersNegotiatedEvent(b);
         client.OnCertificateStatus += new SBSSLClient.TSBCertificateStatusEvent(a);
      }

      /// <summary>
      /// Returns a two-element array of remote host and remote IP for any of the three client
      /// kinds, and empty strings for any other sender. When updateClientAuth is set, it also
      /// records whether the server asked for a client certificate and puts fbe back as the client
      /// storage if zq.ka rejects the current one.
      /// </summary>
      protected String[] Ed( Object sender, bool updateClientAuth)
      {
         Jfw  self = this;
         string[] result = default;
         SBUtils.__Global.SetLength(ref result, 2);
         if (sender is SBSimpleSSL.TElCustomSimpleSSLClient)
         {
            SBSimpleSSL.TElCustomSimpleSSLClient  simpleClient = sender as SBSimpleSSL.TElCustomSimpleSSLClient;
            result[0] = simpleClient.RemoteHost;
            result[1] = simpleClient.RemoteIP;
            if (updateClientAuth)
            {
               self.fbf.T = simpleClient.ConnectionInfo.ClientAuthRequested;
               if (!(zq.ka(simpleClient.ClientCertStorage)))
                  simpleClient.ClientCertStorage = self.fbe;
            }
         }
         else
            if (sender is SBSSLClient.TElSSLClient)
            {
               SBSSLClient.TElSSLClient  sslClient = sender as SBSSLClient.TElSSLClient;
               result[0] = sslClient.RemoteHost;
               result[1] = sslClient.RemoteIP;
               if (updateClientAuth)
               {
                  self.fbf.T = sslClient.ConnectionInfo.ClientAuthRequested;
                  if (!(zq.ka(sslClient.ClientCertStorage)))
                     sslClient.ClientCertStorage = self.fbe;
               }
            }
            else
               if (sender is SBSimpleFTPS.TElSimpleFTPSClient)
               {
                  SBSimpleFTPS.TElSimpleFTPSClient  ftpsClient = sender as SBSimpleFTPS.TElSimpleFTPSClient;
                  result[0] = ftpsClient.RemoteHost;
                  result[1] = ftpsClient.RemoteIP;
                  if (updateClientAuth)
                  {
                     // FTPS reports client-auth requests on its control connection info, not on a
                     // ConnectionInfo property.
                     self.fbf.T = ftpsClient.ControlConnectionInfo.ClientAuthRequested;
                     if (!(zq.ka(ftpsClient.ClientCertStorage)))
                        ftpsClient.ClientCertStorage = self.fbe;
                  }
               }
               else
               {
                  result[0] = "";
                  result[1] = "";
               }
         return result;
      }

      /// <summary>
      /// Used by the validation handlers, so every call also updates the client-auth state.
      /// </summary>
      protected String[] q( Object sender)
      {
         Jfw  self = this;
         return (self.Ed( sender, true));
      }

      /// <summary>
      /// This function clears the storage.
      /// </summary>
      protected void s()
      {
         // Empties only the storages; the backing lists stay, so a later e() can fill the storages
         // again.
         fas.Clear();
         fat.Clear();
         fau.Clear();
         fav.Clear();
         faw.Clear();
         fbe.Clear();
      }

      /// <summary>
      /// This function updates the storage.
      /// </summary>
      protected void e()
      {
         // Each list is paired with its storage: fai into fas, fak into fat, fam into fau, fao
         // into fav, faq into faw, and fbb into fbe.
         JfM.f(fai, (SBCustomCertStorage.TElCustomCertStorage) fas, true);
         JfM.f(fak, (SBCustomCertStorage.TElCustomCertStorage) fat, true);
         JfM.f(fam, (SBCustomCertStorage.TElCustomCertStorage) fau, true);
         JfM.e(fao, fav, true);
         JfM.W(faq, faw, true);
         JfM.f(fbb, (SBCustomCertStorage.TElCustomCertStorage) fbe, true);
      }

      /// <summary>
      /// Hooks for subclasses with empty bodies here: Er gets the extension disposition from ES, Ei
      /// gets the sender from b, and Eu gets a setting name and value from the pre-shared-key
      /// handler.
      /// </summary>
      protected virtual  void Er( Object sender, SBSSLCommon.TSBSSLExtensionDisposition disposition)
      {
      }

      protected virtual  void Ei( Object sender)
      {
      }

      protected virtual  void Eu( String name, String value)
      {
      }

      /// <summary>
      /// Certificate validation handler. It gets the host and IP, and only when the certificate has
      /// no chain, or is the chain's first entry, asks m whether to accept it. Every other chain
      /// member is set to cvOk, so the decision depends on the end-entity certificate alone.
      /// </summary>
      protected void U( Object sender, SBX509.TElX509Certificate certificate, ref SBX509.TSBCertificateValidity validity, ref int reason)
      {
         Jfw  self = this;
         string[] addresses = self.q(sender);
         String host = "";
         String ip = "";
         string[] list = addresses;
         int count;
         // Defensive length checks: a missing array or a short array leaves host or ip as an empty
         // string.
         if (addresses != null)
            count = SBUtils.__Global.Length(((Array) list)); else
            count = 0;
         if (count >= 1)
         {
            host = addresses[0];
            string[] list2 = addresses;
            int count2;
            if (addresses != null)
               count2 = SBUtils.__Global.Length(((Array) list2)); else
               count2 = 0;
            if (count2 >= 2)
               ip = addresses[1];
         }
         if (((certificate.Chain != null) ? certificate.Chain[0].Equals(certificate) : true))
         {
            // The certificate is added to fbd before the decision, so it is listed even when it is
            // rejected.
            JfM.d(certificate, fbd, true);
            bool valid = validity == 0;
            bool[] accept = aT.qg(valid);
            self.m(host, ip, accept);
            // Accepting forces cvOk whatever the library found, and reloads fbe from fbc, or
            // clears fbe when fbc is null. Rejecting forces cvInvalid even if validity was already
            // cvOk.
            if (aT.qm(accept))
            {
               validity = SBX509.TSBCertificateValidity.cvOk;
               if (self.fbc != null)
                  JfM.f(self.fbc, (SBCustomCertStorage.TElCustomCertStorage) self.fbe, true); else
                  self.fbe.Clear();
            }
            else
               validity = SBX509.TSBCertificateValidity.cvInvalid;
         }
         else
            validity = SBX509.TSBCertificateValidity.cvOk;
      }

      protected void ES( Object sender, SBSSLCommon.TSBSSLExtensionDisposition disposition)
      {
         Jfw  self = this;
         self.Er(sender, disposition);
      }

      /// <summary>
      /// Runs before validation starts: it applies this component's trust settings to the
      /// validator, then lets fba prepare it.
      /// </summary>
      protected void q( Object sender, ref SBCertValidator.TElX509CertificateValidator validator, SBX509.TElX509Certificate certificate)
      {
         Jfw  self = this;
         self.U(validator);
         self.fba.kJ(validator);
      }

      /// <summary>
      /// Runs after the validator finishes. It appends the validator log to fbf's log, stores the
      /// validity and reason as converted by JfV, and adds the certificate to fbd. If faz's ss() is
      /// true it asks m as U does, and finally hands the validator to fba.
      /// </summary>
      protected void b( Object sender, SBCertValidator.TElX509CertificateValidator validator, SBX509.TElX509Certificate certificate, ref SBX509.TSBCertificateValidity validity, ref int reason)
      {
         Jfw  self = this;
         string[] addresses = self.q(sender);
         String host = "";
         String ip = "";
         string[] list = addresses;
         int count;
         if (addresses != null)
            count = SBUtils.__Global.Length(((Array) list)); else
            count = 0;
         if (count >= 1)
         {
            host = addresses[0];
            string[] list2 = addresses;
            int count2;
            if (addresses != null)
               count2 = SBUtils.__Global.Length(((Array) list2)); else
               count2 = 0;
            if (count2 >= 2)
               ip = addresses[1];
         }
         // The log is built up by appending, so text from earlier validations on the same
         // connection stays in front.
         self.fbf.kz(self.fbf.lb() + validator.InternalLogger.Log.Text);
         self.fbf.aI(JfV.X(validity));
         self.fbf.ak(JfV.M(reason));
         JfM.d(certificate, self.fbd, true);
         // When ss() is false, the library's validity and reason stay as they are and m is not
         // called from this handler.
         if (self.kU().ss())
         {
            bool valid = validity == 0;
            bool[] accept = aT.qg(valid);
            self.m(host, ip, accept);
            if (aT.qm(accept))
            {
               validity = SBX509.TSBCertificateValidity.cvOk;
               if (self.fbc != null)
                  JfM.f(self.fbc, (SBCustomCertStorage.TElCustomCertStorage) self.fbe, true); else
                  self.fbe.Clear();
            }
            else
               validity = SBX509.TSBCertificateValidity.cvInvalid;
         }
         self.fba.kE(validator);
      }

      protected void b( Object sender)
      {
         Jfw  self = this;
         self.Ei(sender);
      }

      /// <summary>
      /// Turns the OCSP responses from a certificate status message into one string. Entries that
      /// are not TElOCSPResponse are skipped; an empty list gives i an empty string.
      /// </summary>
      protected void a( Object sender, SBSSLCommon.TSBCertificateStatusType statusType, System.Collections.ArrayList responses)
      {
         Jfw  self = this;
         byte[] buffer = null;
         String address = ((Jfw.sV) (xT())).a(sender);
         String result = "";
         int last = responses.Count - 1;
         int index = 0;
         // The index check and last++ make the do/while run last+1 times, once per list entry, and
         // not at all for an empty list.
         if (index <= last)
         {
            last++;
            do
            {
               if (responses[index] is SBOCSPClient.TElOCSPResponse)
               {
                  int size = 0;
                  (responses[index] as SBOCSPClient.TElOCSPResponse).SaveFull(ref buffer, 0, ref size);
                  SBUtils.__Global.SetLength(ref buffer, size);
                  (responses[index] as SBOCSPClient.TElOCSPResponse).SaveFull(ref buffer, 0, ref size);
                  string text = SBBufferUtils.__Global.BinaryToString(buffer, 0, size);
                  string current = result;
                  int length;
                  if (((object)result != null))
                     length = result.Length; else
                     length = 0;
                  // Colons only go between entries: with responses A and B the result is "A:B",
                  // and one response gives just its text.
                  if (length == 0)
                     result += text; else
                     result = result + ":" + text;
               }
               index++;
            }
            while (!(index == last));
         }
         self.i(address, result);
      }

      /// <summary>
      /// Pre-shared-key handler. It records the server's hint, reports it through Eu and l, then
      /// answers with the identity from faz as UTF-8, a cloned copy of the key from faz, and the
      /// cipher that Jfc.X maps from faz.kQ().
      /// </summary>
      protected void f( Object sender, String identityHint, ref byte[] identity, ref byte[] key, ref int cipher)
      {
         Jfw  self = this;
         self.fbf.aa(identityHint);
         self.Eu("TLSExtensions.PreSharedIdentityHint", identityHint);
         self.l(((Jfw.sV) (xT())).a(sender), identityHint);
         identity = SBStrUtils.__Global.StrToUTF8(self.faz.kB());
         // Cloning gives the library its own key array, so the library and faz never share one.
         key = SBBufferUtils.__Global.CloneArray(self.faz.kh());
         cipher = Jfc.X(self.faz.kQ());
      }

      /// <summary>
      /// Hands out one client certificate per call. The first call of a connection, with fbh at -1,
      /// asks Q with the server's acceptable CA names and sets fbh to 0. Later calls return the
      /// certificates from ka() in order and then null. With two certificates the calls give
      /// entries 0 and 1, then null.
      /// </summary>
      protected void Ep( Object sender, ref SBX509.TElX509Certificate certificate)
      {
         Jfw  self = this;
         certificate = null;
         if (self.fbh < 0)
         {
            String address = ((Jfw.sV) (xT())).a(sender);
            String caNames = ((Jfw.sV) (xT())).q(sender);
            self.Q(address, caNames);
            self.fbh = 0;
         }
         // ka() returns fbc, which may be null after xC or an empty Js; then certificate stays
         // null.
         if (self.ka() != null && self.fbh < self.ka().get_Count())
         {
            certificate = self.ka().L(self.fbh).sT();
            self.fbh++;
         }
      }

      /// <summary>
      /// Remote-sign handler. It describes the signing request as a hash name and a parameter
      /// string, encodes the data, passes both to r, and decodes what r writes into output as the
      /// signature. Any exception gives an empty signature.
      /// </summary>
      protected void Q( Object sender, SBPublicKeyCrypto.TElPublicKeyMaterial keyMaterial, SBPublicKeyCrypto.TElPublicKeyCrypto crypto, byte[] data, ref byte[] signature)
      {
         Jfw  self = this;
         try
         {
            String signParams = "";
            String hashAlgorithm = "";
            if (crypto != null)
            {
               hashAlgorithm = JfV.kU(crypto.HashAlgorithm);
               if (crypto.InputIsHash)
                  signParams = "InputIsHash=1"; else
                  signParams = "InputIsHash=0";
               // RSA requests add a Scheme item: SSL3, PSS with salt size, trailer field, MGF
               // algorithm and label, or PKCS1 otherwise. Example: a PSS request on a hash gives
               // "InputIsHash=1;Scheme=PSS;SaltSize=..." with the other fields after it.
               if (crypto is SBPublicKeyCrypto.TElRSAPublicKeyCrypto)
                  if ((((SBPublicKeyCrypto.TElRSAPublicKeyCrypto) (crypto)).CryptoType == SBPublicKeyCrypto.TSBRSAPublicKeyCryptoType.rsapktSSL3))
                     signParams += ";Scheme=SSL3"; else
                     if ((((SBPublicKeyCrypto.TElRSAPublicKeyCrypto) (crypto)).CryptoType == SBPublicKeyCrypto.TSBRSAPublicKeyCryptoType.rsapktPSS))
                     signParams = signParams + ";Scheme=PSS;SaltSize=" + aT.qC(((SBPublicKeyCrypto.TElRSAPublicKeyCrypto) (crypto)).SaltSize) + ";TrailerField=" + aT.qC(((SBPublicKeyCrypto.TElRSAPublicKeyCrypto) (crypto)).TrailerField) + ";MGFAlgorithm=" + aT.qC(((SBPublicKeyCrypto.TElRSAPublicKeyCrypto) (crypto)).MGFAlgorithm) + ";StrLabel=" + ((SBPublicKeyCrypto.TElRSAPublicKeyCrypto) (crypto)).StrLabel; else
                     signParams += ";Scheme=PKCS1";
            }
            string  encoded;
            // This condition is true when fbg.Pd() is 3 or 4; only then is the data encoded with
            // fbg's context through JfV.K, and the result of r decoded through JfV.D.
            if ((((long)(self.fbg.Pd())) != 3 ? ((long)(self.fbg.Pd())) == 4 : true))
            {
               Jfe  context = self.fbg;
               string keyId = "";
               string hashName = hashAlgorithm;
               string paramsText = signParams;
               byte[] buffer = data;
               int offset = 0;
               byte[] buffer2 = data;
               int length;
               // Null data counts as length 0, so the encoders get an empty range and not a null
               // error.
               if (data != null)
                  length = SBUtils.__Global.Length(((Array) buffer2)); else
                  length = 0;
               encoded = JfV.K(context, keyId, hashName, paramsText, aT.W(buffer, offset, length));
            }
            else
            {
               byte[] buffer = data;
               int offset = 0;
               byte[] buffer2 = data;
               int length;
               if (data != null)
                  length = SBUtils.__Global.Length(((Array) buffer2)); else
                  length = 0;
               encoded = aT.W(buffer, offset, length);
            }
            string[] output = aT.qF("");
            self.r("", hashAlgorithm, signParams, encoded, output);
            // The same Pd() check must be used here as for encoding, so that the wrapped form is
            // unwrapped only when it was wrapped.
            if ((((long)(self.fbg.Pd())) != 3 ? ((long)(self.fbg.Pd())) == 4 : true))
               signature = aT.qs(JfV.D(self.fbg, aT.qR(output))); else
               signature = aT.qs(aT.qR(output));
         }
         catch (Exception  )
         {
            signature = SBUtils.__Global.EmptyArray();
         }
      }

      protected void k( Object sender, bool isControl, SBPublicKeyCrypto.TElPublicKeyMaterial keyMaterial, SBPublicKeyCrypto.TElPublicKeyCrypto crypto, byte[] data, ref byte[] signature)
      {
         Jfw  self = this;
         self.Q(sender, keyMaterial, crypto, data, ref signature);
      }

      /// <summary>
      /// TLS prepare handler: reports the address to F with an abort array that starts as false.
      /// </summary>
      protected void Y( Object sender)
      {
         Jfw  self = this;
         String address = ((Jfw.sV) (xT())).a(sender);
         bool[] abort = aT.qg(false);
         self.F(address, abort);
      }

      /// <summary>
      /// TLS established handler: fills a JfN with address, protocol, suite and session id through
      /// sV.L and passes them to O. info goes through aT.j in the finally block even if O throws.
      /// </summary>
      protected void G( Object sender)
      {
         Jfw  self = this;
         JfN  info = new JfN();
         try
         {
            ((Jfw.sV) (xT())).L(sender, info);
            bool[] abort = aT.qg(false);
            self.O( info.L, info.J, info.S, info.b, abort);
         }
         finally
         {
            Object  tmp = info;
            aT.j(ref tmp);
            info = (JfN) tmp;
         }
      }

      protected void o( Object sender)
      {
         Jfw  self = this;
         String address = ((Jfw.sV) (xT())).a(sender);
         self.El(address);
      }

      /// <summary>
      /// Session events of the plain SSL client: EW, EQ and El act only when success is true, and
      /// then report to F, O and El in the same way as the TLS events.
      /// </summary>
      protected void EW( Object sender, bool success)
      {
         Jfw  self = this;
         if (success)
         {
            String address = ((Jfw.sV) (xT())).a(sender);
            bool[] abort = aT.qg(false);
            self.F(address, abort);
         }
      }

      protected void EQ( Object sender, bool success)
      {
         Jfw  self = this;
         if (success)
         {
            String address = ((Jfw.sV) (xT())).a(sender);
            bool[] abort = aT.qg(false);
            // Here the protocol, suite and session id come from values stored in fbf, not from
            // sV.L as in G.
            self.O(address, self.fbf.lR(), self.fbf.lX(), self.fbf.lT(), abort);
         }
      }

      protected void El( Object sender, bool success)
      {
         Jfw  self = this;
         if (success)
         {
            String address = ((Jfw.sV) (xT())).a(sender);
            self.El(address);
         }
      }

      /// <summary>
      /// Maps the static DNS mode in fay to its setting text: 0 is none, 1 is local, 2 is global;
      /// any other value gives aT.e().
      /// </summary>
      protected String P()
      {
         Jfw  self = this;
         switch (((int) (self.fay.uV())))
         {
            case 0 :
               return (self.xT().xA("none"));
            case 1 :
               return (self.xT().xA("local"));
            case 2 :
               return (self.xT().xA("global"));
         }
         return aT.e();
      }

      protected void X( String value)
      {
         Jfw  self = this;
         // The value goes through aT.b and xT().L before being compared with the three mode names;
         // anything else goes to aT.Ed with code 1048580.
         string mode = self.xT().L(aT.b(value));
         if (aT.EW(mode, "none"))
            self.fay.bb(0); else
            if (aT.EW(mode, "local"))
            self.fay.bb(1); else
            if (aT.EW(mode, "global"))
            self.fay.bb(2); else
            aT.Ed(1048580, "Unsupported static DNS mode");
      }

      /// <summary>
      /// Reads one static DNS entry. Mode 1 uses fay's own manager and mode 2 the global manager;
      /// mode 0 gives aT.e(). The name must split through aT.P into exactly two parts, and the
      /// second part after aT.b is the key looked up in the manager.
      /// </summary>
      protected String a( String name)
      {
         Jfw  self = this;
         string  result = aT.e();
         SBSocket.TElStaticDNSManager  manager;
         switch (((int) (self.fay.uV())))
         {
            case 1 :
               manager = self.fay.uC();
               break;
            case 2 :
               manager = SBSocket.__Global.StaticDNSManager();
               break;
            default:
               return (result);
         }
         string[]  parts = aT.P(name);
         int count;
         if (parts != null)
            count = SBUtils.__Global.Length(((Array) parts)); else
            count = 0;
         if (count != 2)
            return (result);
         string  domain = aT.b(parts[1]);
         return (self.xT().xA(manager[domain]));
      }

      /// <summary>
      /// Writes one static DNS entry, with the same mode and name rules as a(name), giving codes
      /// 1048578 and 1048577. If the manager rejects the address text, zq.f is called with code
      /// 1048580.
      /// </summary>
      protected void EF( String name, String value)
      {
         Jfw  self = this;
         SBSocket.TElStaticDNSManager  manager = null;
         switch (((int) (self.fay.uV())))
         {
            case 1 :
               manager = self.fay.uC();
               break;
            case 2 :
               manager = SBSocket.__Global.StaticDNSManager();
               break;
            default:
               aT.Ed(1048578, "Static DNS is disabled for this component");
               break;
         }
         string[] parts = aT.P(name);
         int count;
         if (parts != null)
            count = SBUtils.__Global.Length(((Array) parts)); else
            count = 0;
         if (count != 2)
            aT.Ed(1048577, "No domain name specified");
         string  domain = aT.b(parts[1]);
         string  addresses = self.xT().L(aT.b(value));
         try
         {
            manager[domain] = addresses;
         }
         catch (Exception  ex)
         {
            zq.f(ex, 1048580, "Invalid static IP addresses format");
         }
      }

      /// <summary>
      /// Reads all static DNS entries as the manager's Text for mode 1 or 2, and aT.e() for mode 0.
      /// </summary>
      protected String a()
      {
         Jfw  self = this;
         switch (((int) (self.fay.uV())))
         {
            case 1 :
               return (self.xT().xA(self.fay.uC().Text));
            case 2 :
               return (self.xT().xA(SBSocket.__Global.StaticDNSManager().Text));
         }
         return aT.e();
      }

      /// <summary>
      /// Replaces all static DNS entries in the manager picked by the mode; a format error from the
      /// manager is passed to zq.f with code 1048580.
      /// </summary>
      protected void z( String value)
      {
         Jfw  self = this;
         SBSocket.TElStaticDNSManager  manager = null;
         switch (((int) (self.fay.uV())))
         {
            case 1 :
               manager = self.fay.uC();
               break;
            case 2 :
               manager = SBSocket.__Global.StaticDNSManager();
               break;
            default:
               aT.Ed(1048578, "Static DNS is disabled for this component");
               break;
         }
         string  text = self.xT().L(value);
         try
         {
            manager.Text = text;
         }
         catch (Exception  ex)
         {
            zq.f(ex, 1048580, "Invalid static IP addresses format");
         }
      }

      /// <summary>
      /// Subclasses can override ki to supply the peer's extensions; here it is always empty. kB
      /// and xl read and write faz's extension text.
      /// </summary>
      protected virtual String ki()
      {
         Jfw  self = this;
         return ("");
      }

      protected virtual String kB()
      {
         Jfw  self = this;
         return (self.faz.sr());
      }

      protected virtual  void xl( String value)
      {
         Jfw  self = this;
         self.faz.Jn(value);
      }

      public JJN U()
      {
         Jfw  self = this;
         return self.faj;
      }

      /// <summary>
      /// Setter pattern shared by JU, JJ, Jf, Jd, Je and Js. A value equal to the current reference
      /// is ignored. When zq.ka(value) holds, it is loaded into the private store with Ep and the
      /// public field points to that store; otherwise the store is cleared and the field becomes
      /// null.
      /// </summary>
      public void JU( JJN value)
      {
         Jfw  self = this;
         if (value != self.faj)
            if (zq.ka(value))
            {
               self.fai.Ep(value);
               self.faj = self.fai;
            }
            else
            {
               self.fai.Clear();
               self.faj = null;
            }
      }

      public JJN j()
      {
         Jfw  self = this;
         return self.fan;
      }

      public void JJ( JJN value)
      {
         Jfw  self = this;
         if (value != self.fan)
            if (zq.ka(value))
            {
               self.fam.Ep(value);
               self.fan = self.fam;
            }
            else
            {
               self.fam.Clear();
               self.fan = null;
            }
      }

      public JJN M()
      {
         Jfw  self = this;
         return self.fal;
      }

      public void Jf( JJN value)
      {
         Jfw  self = this;
         if (value != self.fal)
            if (zq.ka(value))
            {
               self.fak.Ep(value);
               self.fal = self.fak;
            }
            else
            {
               self.fak.Clear();
               self.fal = null;
            }
      }

      public JJc c()
      {
         Jfw  self = this;
         return self.fap;
      }

      public void Jd( JJc value)
      {
         Jfw  self = this;
         if (value != self.fap)
            if (zq.ka(value))
            {
               self.fao.Ep(value);
               self.fap = self.fao;
            }
            else
            {
               self.fao.Clear();
               self.fap = null;
            }
      }

      public JJq L()
      {
         Jfw  self = this;
         return self.far;
      }

      public void Je( JJq value)
      {
         Jfw  self = this;
         if (value != self.far)
            if (zq.ka(value))
            {
               self.faq.Ep(value);
               self.far = self.faq;
            }
            else
            {
               self.faq.Clear();
               self.far = null;
            }
      }

      public JJN X()
      {
         Jfw  self = this;
         return self.fbc;
      }

      public void Js( JJN value)
      {
         Jfw  self = this;
         if (value != self.fbc)
            if (zq.ka(value))
            {
               self.fbb.Ep(value);
               self.fbc = self.fbb;
            }
            else
            {
               self.fbb.Clear();
               self.fbc = null;
            }
      }

      /// <summary>
      /// fbd has no setter; it holds only what the validation handlers add.
      /// </summary>
      public JJN h()
      {
         Jfw  self = this;
         return self.fbd;
      }

      public XM v()
      {
         Jfw  self = this;
         return self.fax;
      }

      public Xq kf()
      {
         Jfw  self = this;
         return self.fay;
      }

      public Xa ks()
      {
         Jfw  self = this;
         return self.faz;
      }

      public JUH ke()
      {
         Jfw  self = this;
         return self.fbf;
      }

      public Jfe kP()
      {
         Jfw  self = this;
         return self.fbg;
      }

      /// <summary>
      /// Reads a setting by name and converts it to text with xT().xA. Names not listed go to
      /// base.EQ. Names starting with "StaticIPAddress[", ignoring case, are handled by a(name).
      /// </summary>
      protected override String EQ( String name)
      {
         Jfw  self = this;
         if (aT.EW(name, "TolerateMinorChainIssues"))
            return self.xT().xA(self.fbj); else
            if (aT.EW(name, "UseSystemCertificates"))
            return self.xT().xA(self.fbk); else
            if (aT.EW(name, "IgnoreSystemTrust"))
            return self.xT().xA(self.fbl); else
            if (aT.EW(name, "UseMicrosoftCTL"))
            return self.xT().xA(self.fbm); else
            if (aT.EW(name, "UseEnvStorages"))
            return self.xT().xA(self.fbn); else
            if (aT.EW(name, "EvaluateSystemTrust"))
            return self.xT().xA(self.fbo); else
            if (aT.EW(name, "TLSExtensions"))
            return self.kB(); else
            if (aT.EW(name, "TLSPeerExtensions"))
            return self.xT().xA(self.ki()); else
            if (aT.EW(name, "TLSSessionGroup"))
            return self.xT().xA(self.faz.sN()); else
            if (aT.EW(name, "TLSSessionLifetime"))
            return self.xT().xA((long) self.faz.sd()); else
            if (aT.EW(name, "TLSSessionPurgeInterval"))
            return self.xT().xA((long) SBSSLSessionCache.__Global.SSLSessionCache().PurgeInterval); else
            if (aT.EW(name, "StaticDNS"))
            return (self.P()); else
            if (aT.EW(name, "StaticIPAddresses"))
            return (self.a()); else
            if (SBStrUtils.__Global.StringStartsWith(name, "StaticIPAddress[", true))
            return (self.a(name)); else
            return base.EQ(name);
      }

      /// <summary>
      /// Writes a setting by name. Flags go through xT().q, numbers through xT().K and text through
      /// xT().L. TLSPeerExtensions has no branch here, so it is passed to base.S.
      /// </summary>
      protected override void S( String name, String value)
      {
         Jfw  self = this;
         if (aT.EW(name, "TolerateMinorChainIssues"))
            self.fbj = self.xT().q(value); else
            if (aT.EW(name, "UseSystemCertificates"))
            self.fbk = self.xT().q(value); else
            if (aT.EW(name, "IgnoreSystemTrust"))
            self.fbl = self.xT().q(value); else
            if (aT.EW(name, "UseMicrosoftCTL"))
            self.fbm = self.xT().q(value); else
            if (aT.EW(name, "UseEnvStorages"))
            self.fbn = self.xT().q(value); else
            if (aT.EW(name, "EvaluateSystemTrust"))
            self.fbo = self.xT().q(value); else
            if (aT.EW(name, "TLSExtensions"))
            self.xl(self.xT().L(value)); else
            if (aT.EW(name, "TLSSessionGroup"))
            self.faz.JX(self.xT().L(value)); else
            if (aT.EW(name, "TLSSessionLifetime"))
            self.faz.JR(self.xT().K(value)); else
            if (aT.EW(name, "TLSSessionPurgeInterval"))
            SBSSLSessionCache.__Global.SSLSessionCache().PurgeInterval = self.xT().K(value); else
            if (aT.EW(name, "StaticDNS"))
            self.X(value); else
            if (aT.EW(name, "StaticIPAddresses"))
            self.z(value); else
            if (SBStrUtils.__Global.StringStartsWith(name, "StaticIPAddress[", true))
            self.EF(name, value); else
            base.S(name, value);
      }

      /// <summary>
      /// Resets the base class first, then this class's lists, storages and flags.
      /// </summary>
      protected override void xN()
      {
         Jfw  self = this;
         base.xN();
         self.InitializeProperties();
      }

      /// <summary>
      /// Creates every store once and points each public list field at its store, so every getter
      /// starts with an empty but non-null list. fba is left null and InitializeProperties creates
      /// it.
      /// </summary>
      public Jfw(object owner, object parent) : base(owner, parent)
      {
         Jfw  self = this;
         self.fai = new JJN();
         self.fak = new JJN();
         self.fam = new JJN();
         self.fao = new JJc();
         self.faq = new JJq();
         self.faj = self.fai;
         self.fal = self.fak;
         self.fan = self.fam;
         self.fap = self.fao;
         self.far = self.faq;
         self.fas = new SBCustomCertStorage.TElMemoryCertStorage((SBBaseClasses.TSBComponentBase) null);
         self.fat = new SBCustomCertStorage.TElMemoryCertStorage((SBBaseClasses.TSBComponentBase) null);
         self.fau = new SBCustomCertStorage.TElMemoryCertStorage((SBBaseClasses.TSBComponentBase) null);
         self.fav = new SBCRLStorage.TElMemoryCRLStorage();
         self.faw = new SBOCSPStorage.TElOCSPResponseStorage();
         self.fbb = new JJN();
         self.fbc = self.fbb;
         self.fbd = new JJN();
         self.fbe = new SBCustomCertStorage.TElMemoryCertStorage((SBBaseClasses.TSBComponentBase) null);
         self.fbf = new JUH();
         self.fbg = new Jfe();
         self.fax = new XM();
         self.fay = new Xq();
         self.faz = new Xa();
         self.fba = null;
         self.InitializeProperties();
         Jfd.e().X();
      }

      /// <summary>
      /// Releases owned objects. fbc is set to null before fbb is passed through aT.j, and faj,
      /// fal, fan, fap and far are set to null before their stores are, so no public field is left
      /// pointing at a store that has been handed to aT.j. The base class is released last.
      /// </summary>
      public override void xC()
      {
         Jfw  self = this;
         self.fbc = null;
         Object  tmp = self.fbb;
         aT.j(ref tmp);
         self.fbb = (JJN) tmp;
         tmp = self.fbd;
         aT.j(ref tmp);
         self.fbd = (JJN) tmp;
         tmp = self.fbe;
         aT.j(ref tmp);
         self.fbe = (SBCustomCertStorage.TElMemoryCertStorage) tmp;
         tmp = self.fbg;
         aT.j(ref tmp);
         self.fbg = (Jfe) tmp;
         tmp = self.fbf;
         aT.j(ref tmp);
         self.fbf = (JUH) tmp;
         tmp = self.fba;
         aT.j(ref tmp);
         self.fba = (Jff) tmp;
         tmp = self.fas;
         aT.j(ref tmp);
         self.fas = (SBCustomCertStorage.TElMemoryCertStorage) tmp;
         tmp = self.fat;
         aT.j(ref tmp);
         self.fat = (SBCustomCertStorage.TElMemoryCertStorage) tmp;
         tmp = self.fau;
         aT.j(ref tmp);
         self.fau = (SBCustomCertStorage.TElMemoryCertStorage) tmp;
         tmp = self.fav;
         aT.j(ref tmp);
         self.fav = (SBCRLStorage.TElMemoryCRLStorage) tmp;
         tmp = self.faw;
         aT.j(ref tmp);
         self.faw = (SBOCSPStorage.TElOCSPResponseStorage) tmp;
         self.faj = null;
         self.fal = null;
         self.fan = null;
         self.fap = null;
         self.far = null;
         tmp = self.fai;
         aT.j(ref tmp);
         self.fai = (JJN) tmp;
         tmp = self.fak;
         aT.j(ref tmp);
         self.fak = (JJN) tmp;
         tmp = self.fam;
         aT.j(ref tmp);
         self.fam = (JJN) tmp;
         tmp = self.fao;
         aT.j(ref tmp);
         self.fao = (JJc) tmp;
         tmp = self.faq;
         aT.j(ref tmp);
         self.faq = (JJq) tmp;
         tmp = self.fax;
         aT.j(ref tmp);
         self.fax = (XM) tmp;
         tmp = self.fay;
         aT.j(ref tmp);
         self.fay = (Xq) tmp;
         tmp = self.faz;
         aT.j(ref tmp);
         self.faz = (Xa) tmp;
         base.xC();
      }

      /// <summary>
      /// Every instance shares the one static sV helper; the handlers reach sV-only methods such as
      /// a, q and L by casting this result.
      /// </summary>
      public override aN.sd xT()
      {
         Jfw  self = this;
         return Jfw.sV.fbp;
      }

      /// <summary>
      /// ka, kU and kj are aliases of X, ks and kP, so they return fbc, faz and fbg.
      /// </summary>
      [System.Runtime.CompilerServices.SpecialName]
      public JJN ka()
      {
         Jfw  self = this;
         return self.X();
      }

      [System.Runtime.CompilerServices.SpecialName]
      public Xa kU()
      {
         Jfw  self = this;
         return self.ks();
      }

      [System.Runtime.CompilerServices.SpecialName]
      public Jfe kj()
      {
         Jfw  self = this;
         return self.kP();
      }

    
      /// <summary>
      /// Helper holding the sender-inspection routines used by the handlers; there is one shared
      /// instance in fbp.
      /// </summary>
      public class sV : za.se
      {
         internal static readonly Jfw.sV fbp = new Jfw.sV();

         public sV()
         {
         }

         [System.Runtime.CompilerServices.SpecialName]
         public static Jfw.sV U()
         {
            return fbp;
         }

         [System.Runtime.CompilerServices.SpecialName]
         public override System.Type xH()
         {
            return typeof(Jfw);
         }


         public virtual  String a( object sender)
         {
            Jfw.sV  self = this;
            string  result = "";
            string[] addresses = self.R(sender);
            string[] list = addresses;
            int count;
            if (addresses != null)
               count = ((Array) list).Length; else
               count = 0;
            if (count >= 1)
               result = addresses[0];
            string  first = result;
            int length;
            if ((((object) first != null)))
               length = first.Length; else
               length = 0;
            bool useIp;
            if (length == 0)
            {
               string[] list2 = addresses;
               int count2;
               if (addresses != null)
                  count2 = ((Array) list2).Length; else
                  count2 = 0;
               useIp = count2 >= 2;
            }
            else
               useIp = false;
            if (useIp)
               result = addresses[1];
            return (result);
         }

         /// <summary>
         /// Lists the acceptable CA names the server sent, as distinguished names, each followed by
         /// "\r\n", so two names give "A\r\nB\r\n". A count of zero, or an unknown sender, gives
         /// "".
         /// </summary>
         public virtual  String q( object sender)
         {
            Jfw.sV  self = this;
            string  result = "";
            int last;
            if (sender is SBSimpleSSL.TElCustomSimpleSSLClient)
            {
               last = (sender as SBSimpleSSL.TElCustomSimpleSSLClient).Extensions.AcceptableCACount - 1;
               int index = 0;
               if (index <= last)
               {
                  last++;
                  do
                  {
                     result = result + (sender as SBSimpleSSL.TElCustomSimpleSSLClient).Extensions[index].SaveToDNString() + "\r\n";
                     index++;
                  }
                  while (!(index == last));
               }
            }
            else
               if (sender is SBSSLClient.TElSSLClient)
            {
               last = (sender as SBSSLClient.TElSSLClient).Extensions.AcceptableCACount - 1;
               int index = 0;
               if (index <= last)
               {
                  last++;
                  do
                  {
                     result = result + (sender as SBSSLClient.TElSSLClient).Extensions[index].SaveToDNString() + "\r\n";
                     index++;
                  }
                  while (!(index == last));
               }
            }
            else
               if (sender is SBSimpleFTPS.TElSimpleFTPSClient)
            {
               last = (sender as SBSimpleFTPS.TElSimpleFTPSClient).Extensions.AcceptableCACount - 1;
               int index = 0;
               if (index <= last)
               {
                  last++;
                  do
                  {
                     result = result + (sender as SBSimpleFTPS.TElSimpleFTPSClient).Extensions[index].SaveToDNString() + "\r\n";
                     index++;
                  }
                  while (!(index == last));
               }
            }
            return (result);
         }

         /// <summary>
         /// Same host and IP pair as Jfw.Ed, but it has no side effects on client-auth state or
         /// storages.
         /// </summary>
         public virtual  String[] R( object sender)
         {
            Jfw.sV  self = this;
            string[] result = default;
            SBUtils.__Global.SetLength(ref result, 2);
            if (sender is SBSimpleSSL.TElCustomSimpleSSLClient)
            {
               result[0] = (sender as SBSimpleSSL.TElCustomSimpleSSLClient).RemoteHost;
               result[1] = (sender as SBSimpleSSL.TElCustomSimpleSSLClient).RemoteIP;
            }
            else
               if (sender is SBSSLClient.TElSSLClient)
            {
               result[0] = (sender as SBSSLClient.TElSSLClient).RemoteHost;
               result[1] = (sender as SBSSLClient.TElSSLClient).RemoteIP;
            }
            else
               if (sender is SBSimpleFTPS.TElSimpleFTPSClient)
            {
               result[0] = (sender as SBSimpleFTPS.TElSimpleFTPSClient).RemoteHost;
               result[1] = (sender as SBSimpleFTPS.TElSimpleFTPSClient).RemoteIP;
            }
            else
            {
               result[0] = "";
               result[1] = "";
            }
            return (result);
         }

         /// <summary>
         /// Fills info for the established handler. It returns false only when info is null, and
         /// true otherwise, even for an unknown sender, which leaves empty fields. info.L is the
         /// host, or the IP when the host is empty.
         /// </summary>
         public virtual  bool L( object sender, JfN info)
         {
            Jfw.sV  self = this;
            bool  result = false;
            if (info == null)
               return (result);
            info.L = "";
            info.J = "";
            info.S = "";
            info.b = aT.P();
            String host = "";
            String ip = "";
            short version = 1;
            if (sender is SBSimpleSSL.TElCustomSimpleSSLClient)
            {
               host = (sender as SBSimpleSSL.TElCustomSimpleSSLClient).RemoteHost;
               ip = (sender as SBSimpleSSL.TElCustomSimpleSSLClient).RemoteIP;
               version = (sender as SBSimpleSSL.TElCustomSimpleSSLClient).CurrentVersion;
               info.S = SBSSLConstants.__Global.SSLCipherSuiteNames[(int) (sender as SBSimpleSSL.TElCustomSimpleSSLClient).CipherSuite];
               info.b = (sender as SBSimpleSSL.TElCustomSimpleSSLClient).SessionID;
            }
            else
               if (sender is SBSSLClient.TElSSLClient)
            {
               host = (sender as SBSSLClient.TElSSLClient).RemoteHost;
               ip = (sender as SBSSLClient.TElSSLClient).RemoteIP;
               version = (sender as SBSSLClient.TElSSLClient).CurrentVersion;
               info.S = SBSSLConstants.__Global.SSLCipherSuiteNames[(int) (sender as SBSSLClient.TElSSLClient).CipherSuite];
               info.b = (sender as SBSSLClient.TElSSLClient).SessionID;
            }
            else
               if (sender is SBSimpleFTPS.TElSimpleFTPSClient)
            {
               host = (sender as SBSimpleFTPS.TElSimpleFTPSClient).RemoteHost;
               ip = (sender as SBSimpleFTPS.TElSimpleFTPSClient).RemoteIP;
               version = (sender as SBSimpleFTPS.TElSimpleFTPSClient).Version;
               // For FTPS the suite and session id come from its inner SSLClient, and the version
               // from its Version property.
               info.S = SBSSLConstants.__Global.SSLCipherSuiteNames[(int) (sender as SBSimpleFTPS.TElSimpleFTPSClient).SSLClient.CipherSuite];
               info.b = (sender as SBSimpleFTPS.TElSimpleFTPSClient).SSLClient.SessionID;
            }
            String hostText = host;
            int length;
            if ((((object) hostText != null)))
               length = hostText.Length; else
               length = 0;
            if (!(length < 1))
               info.L = host; else
               info.L = ip;
            // The version is a single-bit value: 1, 2, 4, 8, 16 and 32 map to SSL 2, SSL 3, TLS 1,
            // TLS 1.1, TLS 1.2 and TLS 1.3; any other value is reported as "TLS 1.2".
            switch (version)
            {
               case 1 :
                  info.J = "SSL 2";
                  break;
               case 2 :
                  info.J = "SSL 3";
                  break;
               case 4 :
                  info.J = "TLS 1";
                  break;
               case 8 :
                  info.J = "TLS 1.1";
                  break;
               case 16 :
                  info.J = "TLS 1.2";
                  break;
               case 32 :
                  info.J = "TLS 1.3";
                  break;
               default:
                  info.J = "TLS 1.2";
                  break;
            }
            return (true);
         }

         /// <summary>
         /// Always throws; sV does not support this operation.
         /// </summary>
         public override  object p(object source, object target)
         {
            Jfw.sV self = this;
            throw new Exception("abstract method");
         }

         public override  void xd()
         {
            Jfw.sV self = this;
            base.xd();
         }

         public override  void xS()
         {
            Jfw.sV  self = this;
            base.xS();
         }
      }
   }
}
