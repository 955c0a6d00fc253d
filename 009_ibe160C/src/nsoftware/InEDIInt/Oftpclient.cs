using System;
using System.IO;
using System.Text;

namespace nsoftware.InEDIInt {
  /// <summary>
  /// OFTP 2.0 client (initiator) over TCP, optionally TLS: every command goes in a Stream
  /// Transmission Header (0x10 and a 3-byte length that counts the header). Logon exchanges SSRM
  /// and SSID; SendFile sends SFID, DATA (subrecords of up to 63 octets, credit counted against
  /// CDT) and EFID; ReceiveFiles hands the turn to the server (CD) and takes its files, end
  /// responses and the turn back; Logoff sends ESID. File encryption, signing, signed receipts
  /// and secure authentication are not carried out: asking for them is an error.
  /// </summary>
  internal sealed class Oftpclient {
    private const int Sent = 0, Received = 1;
    private readonly IEventSink sink;
    private object syncRoot;
    private string clientPassword = "", clientSFIDCode = "", clientSSIDCode = "";
    private string serverPassword = "", serverSFIDCode = "", serverSSIDCode = "";
    private string downloadDirectory = "./", localHost = "", remoteHost = "", virtualFileDate = "";
    private int remotePort = 3305, maxRecordSize, timeout = 60, version = 3, encryptionAlgorithm;
    private int virtualFileFormat = 2, virtualFileSecurityLevel;
    private bool compress, overwrite, secureAuthentication, signedReceipt, useSSL;
    private ibe160C.CertificateObject certificate, recipientCert, sslAcceptServerCert, sslCert;
    private Firewall firewall;
    private ibe160C.EngineArrayList trustedCerts = new ibe160C.EngineArrayList();
    private Stream uploadStream;
    private System.Net.Sockets.TcpClient client;
    private Stream stream;
    private bool speaker;
    private int bufferSize = 2048, credit = 99, creditLeft = 99;
    private readonly ibe160C.EngineArrayList pendingResponses = new ibe160C.EngineArrayList();

    public Oftpclient(object owner, object syncRoot) {
      sink = owner as IEventSink;
      this.syncRoot = syncRoot;
    }

    public string get_Charset() { return "UTF-8"; }
    public string get_ClientPassword() { return clientPassword; }
    public void set_ClientPassword(string value) { clientPassword = value ?? ""; }
    public string get_ClientSFIDCode() { return clientSFIDCode; }
    public void set_ClientSFIDCode(string value) { clientSFIDCode = value ?? ""; }
    public string get_ClientSSIDCode() { return clientSSIDCode; }
    public void set_ClientSSIDCode(string value) { clientSSIDCode = value ?? ""; }
    public string get_ServerPassword() { return serverPassword; }
    public void set_ServerPassword(string value) { serverPassword = value ?? ""; }
    public string get_ServerSFIDCode() { return serverSFIDCode; }
    public void set_ServerSFIDCode(string value) { serverSFIDCode = value ?? ""; }
    public string get_ServerSSIDCode() { return serverSSIDCode; }
    public void set_ServerSSIDCode(string value) { serverSSIDCode = value ?? ""; }
    public bool get_Compress() { return compress; }
    public void set_Compress(bool value) { compress = value; }
    public bool get_Connected() { return client != null && client.Connected; }
    public void set_Connected(bool value) { if (value && !get_Connected()) Logon(); else if (!value && get_Connected()) Logoff(); }
    public string get_DownloadDirectory() { return downloadDirectory; }
    public void set_DownloadDirectory(string value) { downloadDirectory = value ?? ""; }
    public int get_EncryptionAlgorithm() { return encryptionAlgorithm; }
    public void set_EncryptionAlgorithm(int value) { encryptionAlgorithm = value; }
    public Firewall get_Firewall() { return firewall; }
    public void set_Firewall(ibe160C.FirewallSettings value) { firewall = value as Firewall; }
    public string get_LocalHost() { return localHost; }
    public void set_LocalHost(string value) { localHost = value ?? ""; }
    public int get_MaxRecordSize() { return maxRecordSize; }
    public void set_MaxRecordSize(int value) { maxRecordSize = value; }
    public bool get_Overwrite() { return overwrite; }
    public void set_Overwrite(bool value) { overwrite = value; }
    public string get_RemoteHost() { return remoteHost; }
    public void set_RemoteHost(string value) { remoteHost = value ?? ""; }
    public int get_RemotePort() { return remotePort; }
    public void set_RemotePort(int value) { remotePort = value; }
    public bool get_SecureAuthentication() { return secureAuthentication; }
    public void set_SecureAuthentication(bool value) { secureAuthentication = value; }
    public bool get_SignedReceipt() { return signedReceipt; }
    public void set_SignedReceipt(bool value) { signedReceipt = value; }
    public object get_SyncRoot() { return syncRoot; }
    public void set_SyncRoot(object value) { syncRoot = value; }
    public int get_Timeout() { return timeout; }
    public void set_Timeout(int value) { timeout = value; }
    public bool get_UseSSL() { return useSSL; }
    public void set_UseSSL(bool value) { useSSL = value; }
    public int get_Version() { return version; }
    public void set_Version(int value) { version = value; }
    public string get_VirtualFileDate() { return virtualFileDate; }
    public void set_VirtualFileDate(string value) { virtualFileDate = value ?? ""; }
    public int get_VirtualFileFormat() { return virtualFileFormat; }
    public void set_VirtualFileFormat(int value) { virtualFileFormat = value; }
    public int get_VirtualFileSecurityLevel() { return virtualFileSecurityLevel; }
    public void set_VirtualFileSecurityLevel(int value) { virtualFileSecurityLevel = value; }
    public Certificate get_Certificate() { return Certificate.To(certificate); }
    public void set_Certificate(ibe160C.CertificateObject value) { certificate = Certificate.Of(value); }
    public Certificate get_RecipientCert() { return Certificate.To(recipientCert); }
    public void set_RecipientCert(ibe160C.CertificateObject value) { recipientCert = Certificate.Of(value); }
    public Certificate get_SSLAcceptServerCert() { return Certificate.To(sslAcceptServerCert); }
    public void set_SSLAcceptServerCert(ibe160C.CertificateObject value) { sslAcceptServerCert = Certificate.Of(value); }
    public Certificate get_SSLCert() { return Certificate.To(sslCert); }
    public void set_SSLCert(ibe160C.CertificateObject value) { sslCert = Certificate.Of(value); }
    public ibe160C.EngineArrayList get_TrustedCerts() { return trustedCerts; }

    /// <summary>No settings are known besides the component's NodeID.</summary>
    public string Config(string setting) {
      throw new InEDIException(101, "Unknown configuration setting: " + setting);
    }

    /// <summary>Every operation runs to its end on the caller's thread, so there is nothing queued.</summary>
    public void DoEvents() {
      System.Threading.Thread.Sleep(0);
    }

    public void ExchangeCertificate(string certificateStore, int certificateExchangeType) {
      throw new InEDIException(800, "Certificate exchange (OFTP 2.0 security) is not supported.");
    }

    public void ImportTrustedCerts() {
      throw new InEDIException(800, "Importing trusted certificates (OFTP 2.0 security) is not supported.");
    }

    /// <summary>Ends the current operation by closing the connection.</summary>
    public void Interrupt() { Close(); }

    public void FireError(InEDIException error) {
      if (sink != null) sink.FireError(error.get_ErrorCode(), error.get_Message());
    }

    public void Reset() {
      Close();
      Oftpclient fresh = new Oftpclient(null, syncRoot);
      clientPassword = clientSFIDCode = clientSSIDCode = serverPassword = serverSFIDCode = serverSSIDCode = "";
      downloadDirectory = "./"; localHost = remoteHost = virtualFileDate = "";
      remotePort = fresh.remotePort; maxRecordSize = 0; timeout = fresh.timeout; version = fresh.version;
      encryptionAlgorithm = 0; virtualFileFormat = fresh.virtualFileFormat; virtualFileSecurityLevel = 0;
      compress = overwrite = secureAuthentication = signedReceipt = useSSL = false;
      certificate = recipientCert = sslAcceptServerCert = sslCert = null;
      firewall = null; uploadStream = null;
      trustedCerts.Clear();
      pendingResponses.Clear();
    }

    /// <summary>The next SendFile reads the file from this stream.</summary>
    public void SetUploadStream(Stream value) { uploadStream = value; }

    public void Logon() {
      if (version != 3) throw new InEDIException(800, "Only OFTP 2.0 (version 3) is supported.");
      if (secureAuthentication) throw new InEDIException(800, "Secure authentication (OFTP 2.0 security) is not supported.");
      if (get_Connected()) throw new InEDIException(801, "Already connected.");
      client = new System.Net.Sockets.TcpClient();
      try {
        client.ReceiveTimeout = client.SendTimeout = timeout > 0 ? timeout * 1000 : 0;
        IAsyncResult pending = client.BeginConnect(remoteHost, remotePort, null, null);
        if (timeout > 0 && !pending.AsyncWaitHandle.WaitOne(timeout * 1000)) throw new InEDIException(301, "Timeout connecting to " + remoteHost + ".");
        client.EndConnect(pending);
        stream = client.GetStream();
        if (useSSL) {
          System.Net.Security.SslStream tls = new System.Net.Security.SslStream(stream, false, Check);
          System.Security.Cryptography.X509Certificates.X509CertificateCollection mine = new System.Security.Cryptography.X509Certificates.X509CertificateCollection();
          if (sslCert != null && sslCert.Cert() != null) mine.Add(sslCert.Cert());
          tls.AuthenticateAsClient(remoteHost, mine, System.Security.Authentication.SslProtocols.Tls12 | System.Security.Authentication.SslProtocols.Tls11 | System.Security.Authentication.SslProtocols.Tls, false);
          if (sink != null) sink.FireSSLStatus("Negotiated SSL parameters: " + tls.SslProtocol + ", " + tls.CipherAlgorithm + " " + tls.CipherStrength);
          stream = tls;
        }
        string ready = Text(Expect('I', "Start Session Ready Message"), 1, 17);
        if (ready.Trim() != "ODETTE FTP READY") throw new InEDIException(802, "Unexpected ready message: " + ready);
        Send("X5" + Field(clientSSIDCode, 25) + Field(clientPassword, 8) + Number(bufferSize, 5) + "B" + (compress ? "Y" : "N") + "N" + "N" + Number(credit, 3) + "N" + Field("", 4) + Field("", 8) + "\r");
        byte[] ssid = Expect('X', "Start Session");
        string code = Text(ssid, 2, 25).Trim(), password = Text(ssid, 27, 8).Trim();
        if (serverSSIDCode.Length > 0 && code != serverSSIDCode) throw new InEDIException(803, "The server identified itself as \"" + code + "\", not \"" + serverSSIDCode + "\".");
        if (serverPassword.Length > 0 && password != serverPassword) throw new InEDIException(804, "The server's password is not the one expected.");
        bufferSize = Math.Min(bufferSize, int.Parse(Text(ssid, 35, 5)));
        credit = Math.Min(credit, int.Parse(Text(ssid, 44, 3)));
        speaker = true;
      } catch (InEDIException) {
        Close();
        throw;
      } catch (Exception ex) {
        Close();
        throw new InEDIException(ex, 302, "OFTP connection error: " + ex.Message);
      }
    }

    public void Logoff() {
      if (!get_Connected()) return;
      try {
        if (speaker) Send("F00" + "000" + "\r");
      } catch (IOException) {
      } finally {
        Close();
      }
    }

    public void SendFile(string localFile, string virtualFileName) {
      if (virtualFileSecurityLevel != 0 || signedReceipt) throw new InEDIException(800, "File encryption, signing and signed receipts (OFTP 2.0 security) are not supported.");
      Speaker();
      byte[] data;
      if (uploadStream != null) {
        MemoryStream all = new MemoryStream();
        uploadStream.CopyTo(all);
        data = all.ToArray();
        uploadStream = null;
      } else {
        try {
          data = File.ReadAllBytes(localFile);
        } catch (Exception ex) {
          throw new InEDIException(ex, 1000, "Cannot read the local file: " + ex.Message);
        }
      }
      string name = virtualFileName != null && virtualFileName.Length > 0 ? virtualFileName : Path.GetFileName(localFile);
      string date = VirtualDate();
      string format = "FVUT".Substring(virtualFileFormat, 1);
      string[] local = { localFile };
      if (sink != null) sink.FireStartTransfer(Sent, local, name, date, serverSFIDCode, clientSFIDCode);
      long kilobytes = (data.Length + 1023) / 1024;
      Send("H" + Field(name, 26) + Field("", 3) + date.Substring(0, 8) + date.Substring(8, 10) + Field("", 8) + Field(serverSFIDCode, 25) + Field(clientSFIDCode, 25)
        + format + Number(maxRecordSize, 5) + Number(kilobytes, 13) + Number(kilobytes, 13) + Number(0, 17) + "00" + "00" + "0" + "0" + "N" + Number(0, 3));
      byte[] answer = Read();
      if (answer[0] == '3') {
        int reason = int.Parse(Text(answer, 1, 2));
        throw new InEDIException(reason, "The server refused the file (SFNA " + reason + "): " + Text(answer, 7, answer.Length - 7));
      }
      if (answer[0] != '2') throw Unexpected(answer, "Start File Positive Answer");
      int left = credit;
      int offset = 0;
      while (offset < data.Length) {
        MemoryStream buffer = new MemoryStream();
        buffer.WriteByte((byte)'D');
        while (offset < data.Length && buffer.Length + 64 <= bufferSize) {
          int count = Math.Min(63, data.Length - offset);
          buffer.WriteByte((byte)count);
          buffer.Write(data, offset, count);
          offset += count;
        }
        if (left == 0) {
          Expect('C', "Set Credit");
          left = credit;
        }
        Write(buffer.ToArray(), "Data");
        left--;
        if (sink != null) sink.FireTransfer(Sent, localFile, name, date, serverSFIDCode, clientSFIDCode, offset, buffer.ToArray());
      }
      // The server answers a used-up credit window with Set Credit, also after the last buffer.
      if (left == 0) Expect('C', "Set Credit");
      Send("T" + Number(0, 17) + Number(data.Length, 17));
      answer = Read();
      if (answer[0] == '5') {
        int reason = int.Parse(Text(answer, 1, 2));
        throw new InEDIException(reason, "The server refused the end of the file (EFNA " + reason + "): " + Text(answer, 6, answer.Length - 6));
      }
      if (answer[0] != '4') throw Unexpected(answer, "End File Positive Answer");
      bool[] respond = { false };
      if (sink != null) sink.FireEndTransfer(Sent, localFile, name, date, serverSFIDCode, clientSFIDCode, 0, "", data.Length, "", respond);
    }

    /// <summary>Hands the turn to the server and takes its files and end responses until it hands the turn back or ends the session.</summary>
    public void ReceiveFiles() {
      Speaker();
      Send("R");
      speaker = false;
      creditLeft = credit;
      Stream file = null;
      try {
      string localFile = "", name = "", date = "", destination = "", originator = "";
      long received = 0;
      while (true) {
        byte[] command = Read();
        switch ((char)command[0]) {
          case 'H': {
            name = Text(command, 1, 26).Trim();
            date = Text(command, 30, 18);
            destination = Text(command, 56, 25).Trim();
            originator = Text(command, 81, 25).Trim();
            bool[] accept = { true };
            string[] target = { Path.Combine(downloadDirectory, name) };
            bool[] replace = { overwrite };
            int[] error = { 0 };
            string[] description = { "" };
            if (sink != null) sink.FireAcceptFile(name, date, destination, originator, accept, target, replace, error, description);
            if (accept[0] && File.Exists(target[0]) && !replace[0]) {
              accept[0] = false;
              error[0] = 3;
              description[0] = "The file already exists.";
            }
            if (!accept[0]) {
              Send("3" + Number(error[0] == 0 ? 99 : error[0], 2) + "N" + Number(Encoding.UTF8.GetByteCount(description[0]), 3) + description[0]);
              break;
            }
            localFile = target[0];
            string[] local = { localFile };
            if (sink != null) sink.FireStartTransfer(Received, local, name, date, destination, originator);
            localFile = local[0];
            file = File.Create(localFile);
            received = 0;
            Send("2" + Number(0, 17));
            break;
          }
          case 'D': {
            MemoryStream block = new MemoryStream();
            for (int i = 1; i < command.Length;) {
              int header = command[i++];
              int count = header & 0x3f;
              if ((header & 0x40) != 0) {
                for (int k = 0; k < count; k++) block.WriteByte(command[i]);
                i++;
              } else {
                block.Write(command, i, count);
                i += count;
              }
            }
            byte[] bytes = block.ToArray();
            file.Write(bytes, 0, bytes.Length);
            received += bytes.Length;
            if (sink != null) sink.FireTransfer(Received, localFile, name, date, destination, originator, received, bytes);
            if (--creditLeft <= 0) {
              Send("C" + Field("", 2));
              creditLeft = credit;
            }
            break;
          }
          case 'T': {
            file.Close();
            file = null;
            creditLeft = credit;
            bool[] respond = { true };
            if (sink != null) sink.FireEndTransfer(Received, localFile, name, date, destination, originator, 0, "", received, "", respond);
            Send("4N");
            if (respond[0]) pendingResponses.Add(new string[] { name, date, originator, destination });
            break;
          }
          case 'E':
          case 'N': {
            bool positive = command[0] == 'E';
            string responseName = Text(command, 1, 26).Trim();
            string responseDate = Text(command, positive ? 30 : 33, 18);
            string to = Text(command, positive ? 56 : 51, 25).Trim();
            string from = Text(command, positive ? 81 : 76, 25).Trim();
            string creator = positive ? "" : Text(command, 101, 25).Trim();
            int reason = positive ? 0 : int.Parse(Text(command, 126, 2));
            string reasonText = positive ? "" : Text(command, 131, int.Parse(Text(command, 128, 3)));
            string[] hash = { "" };
            if (sink != null) sink.FireEndResponse(responseName, responseDate, to, from, creator, reason, reasonText, hash, "", Received);
            Send("P");
            break;
          }
          case 'R': {
            speaker = true;
            while (pendingResponses.j() > 0) {
              string[] response = (string[])pendingResponses.q(0);
              pendingResponses.RemoveAt(0);
              SendEndResponse(response[0], response[1], response[2], response[3], "", 0, "", "", "");
            }
            return;
          }
          case 'F': {
            int reason = int.Parse(Text(command, 1, 2));
            Close();
            if (reason != 0) throw new InEDIException(reason, "The server ended the session (ESID " + reason + "): " + Text(command, 6, command.Length - 7));
            return;
          }
          default:
            throw Unexpected(command, "a command of the receiving side");
        }
      }
      } finally {
        if (file != null) file.Close();
      }
    }


    /// <summary>Sends an end response (EERP when reasonCode is 0, otherwise NERP) and waits for the ready-to-receive answer.</summary>
    public void SendEndResponse(string virtualFileName, string virtualFileDate, string destination, string originator, string creator, int reasonCode, string reasonText, string fileHash, string signature) {
      Speaker();
      string date = (virtualFileDate ?? "").PadRight(18, '0').Substring(0, 18);
      if (reasonCode == 0) {
        Send("E" + Field(virtualFileName, 26) + Field("", 3) + date + Field("", 8) + Field(destination, 25) + Field(originator, 25), new byte[] { 0, 0, 0, 0 });
      } else {
        Send("N" + Field(virtualFileName, 26) + Field("", 6) + date + Field(destination, 25) + Field(originator, 25) + Field(creator, 25) + Number(reasonCode, 2) + Number(Encoding.UTF8.GetByteCount(reasonText ?? ""), 3) + (reasonText ?? ""), new byte[] { 0, 0, 0, 0 });
      }
      Expect('P', "Ready To Receive");
      string[] hash = { fileHash ?? "" };
      if (sink != null) sink.FireEndResponse(virtualFileName, date, destination, originator, creator, reasonCode, reasonText ?? "", hash, signature ?? "", Sent);
    }

    private void Speaker() {
      if (!get_Connected()) throw new InEDIException(805, "Not logged on.");
      if (!speaker) throw new InEDIException(806, "The server has the turn to speak.");
    }

    private string VirtualDate() {
      string date = virtualFileDate.Length > 0 ? virtualFileDate : DateTime.Now.ToString("yyyyMMddHHmmss") + "0000";
      return date.PadRight(18, '0').Substring(0, 18);
    }

    private static string Field(string value, int size) {
      value = (value ?? "").ToUpperInvariant();
      return value.Length >= size ? value.Substring(0, size) : value.PadRight(size);
    }

    private static string Number(long value, int size) { return value.ToString().PadLeft(size, '0'); }

    private static string Text(byte[] command, int offset, int length) {
      return offset >= command.Length ? "" : Encoding.UTF8.GetString(command, offset, Math.Min(length, command.Length - offset));
    }

    private void Send(string text, params byte[] tail) {
      MemoryStream command = new MemoryStream();
      byte[] head = Encoding.UTF8.GetBytes(text);
      command.Write(head, 0, head.Length);
      command.Write(tail, 0, tail.Length);
      Write(command.ToArray(), Describe((char)head[0]));
    }

    private void Write(byte[] command, string description) {
      int length = command.Length + 4;
      byte[] frame = new byte[length];
      frame[0] = 0x10;
      frame[1] = (byte)(length >> 16);
      frame[2] = (byte)(length >> 8);
      frame[3] = (byte)length;
      Array.Copy(command, 0, frame, 4, command.Length);
      stream.Write(frame, 0, frame.Length);
      stream.Flush();
      if (sink != null) sink.FirePITrail(Sent, command, command[0], description);
    }

    private byte[] Read() {
      if (stream == null) throw new InEDIException(805, "Not logged on.");
      byte[] header = Fill(4);
      if (header[0] != 0x10) throw new InEDIException(807, "Invalid stream transmission header.");
      byte[] command = Fill(((header[1] << 16) | (header[2] << 8) | header[3]) - 4);
      if (command.Length == 0) throw new InEDIException(807, "Empty OFTP command.");
      if (sink != null) sink.FirePITrail(Received, command, command[0], Describe((char)command[0]));
      return command;
    }

    private byte[] Fill(int count) {
      byte[] data = new byte[Math.Max(0, count)];
      for (int read = 0; read < data.Length;) {
        int n = stream.Read(data, read, data.Length - read);
        if (n <= 0) throw new InEDIException(808, "The server closed the connection.");
        read += n;
      }
      return data;
    }

    private byte[] Expect(char id, string name) {
      byte[] command = Read();
      if (command[0] == 'F') {
        Close();
        throw new InEDIException(int.Parse(Text(command, 1, 2)), "The server ended the session: " + Text(command, 6, command.Length - 7));
      }
      if (command[0] != id) throw Unexpected(command, name);
      return command;
    }

    private static InEDIException Unexpected(byte[] command, string wanted) {
      return new InEDIException(809, "Expected " + wanted + ", received " + Describe((char)command[0]) + ".");
    }

    private static string Describe(char id) {
      switch (id) {
        case 'I': return "Start Session Ready Message";
        case 'X': return "Start Session";
        case 'H': return "Start File";
        case '2': return "Start File Positive Answer";
        case '3': return "Start File Negative Answer";
        case 'D': return "Data";
        case 'C': return "Set Credit";
        case 'T': return "End File";
        case '4': return "End File Positive Answer";
        case '5': return "End File Negative Answer";
        case 'E': return "End to End Response";
        case 'N': return "Negative End Response";
        case 'P': return "Ready To Receive";
        case 'R': return "Change Direction";
        case 'F': return "End Session";
        default: return "command '" + id + "'";
      }
    }

    private bool Check(object sender, System.Security.Cryptography.X509Certificates.X509Certificate cert, System.Security.Cryptography.X509Certificates.X509Chain chain, System.Net.Security.SslPolicyErrors errors) {
      byte[] presented = cert == null ? ibe160C.um.X : cert.GetRawCertData();
      bool[] accept = { errors == System.Net.Security.SslPolicyErrors.None || (sslAcceptServerCert != null && ibe160C.Pb.fx(presented, sslAcceptServerCert.pm())) };
      if (sink != null && cert != null) sink.FireSSLServerAuthentication(presented, cert.Subject, cert.Issuer, errors.ToString(), accept);
      return accept[0];
    }

    private void Close() {
      if (client != null) client.Close();
      client = null;
      stream = null;
      speaker = false;
    }

    public void Dispose() { Close(); }
  }
}
