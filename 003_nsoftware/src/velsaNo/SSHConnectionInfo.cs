#region Using directives

using System.Collections;

#endregion

namespace velsaNo
{
  /// <summary>
  /// Allows retrieving information about an established SSH connection.
  /// </summary>
  [aJ("SSHConnectionInfo", 2352, "")]
  public class SSHConnectionInfo : aw
  {
    /// <summary>
    /// Handler queried for the current traffic counters and close reason.
    /// </summary>
    public StatsHandler FStatsHandler;
    /// <summary>
    /// The encryption algorithm for server-to-client data.
    /// </summary>
    public string FEncryptionAlgorithmSC;
    /// <summary>
    /// The encryption algorithm for client-to-server data.
    /// </summary>
    public string FEncryptionAlgorithmCS;
    /// <summary>
    /// The size in bits of the server-to-client encryption key.
    /// </summary>
    public int FEncryptionKeyBitsSC;
    /// <summary>
    /// The size in bits of the client-to-server encryption key.
    /// </summary>
    public int FEncryptionKeyBitsCS;
    /// <summary>
    /// The MAC algorithm for server-to-client data.
    /// </summary>
    public string FMacAlgorithmSC;
    /// <summary>
    /// The MAC algorithm for client-to-server data.
    /// </summary>
    public string FMacAlgorithmCS;
    /// <summary>
    /// The fingerprint of the server's host key.
    /// </summary>
    public string FServerKeyFingerprint;
    /// <summary>
    /// The algorithm of the server's host key.
    /// </summary>
    public string FServerKeyAlgorithm;
    /// <summary>
    /// The size in bits of the server's host key.
    /// </summary>
    public int FServerKeyBits;
    /// <summary>
    /// The fingerprint of the client's public key.
    /// </summary>
    public string FClientKeyFingerprint;
    /// <summary>
    /// The algorithm of the client's public key.
    /// </summary>
    public string FClientKeyAlgorithm;
    /// <summary>
    /// The size in bits of the client's public key.
    /// </summary>
    public int FClientKeyBits;
    /// <summary>
    /// The key exchange algorithm.
    /// </summary>
    public string FKexAlgorithm;
    /// <summary>
    /// The size in bits of the key exchange key.
    /// </summary>
    public int FKexBits;
    /// <summary>
    /// The public key algorithm.
    /// </summary>
    public string FPublicKeyAlgorithm;
    /// <summary>
    /// The compression algorithm for server-to-client data.
    /// </summary>
    public string FCompressionAlgorithmSC;
    /// <summary>
    /// The compression algorithm for client-to-server data.
    /// </summary>
    public string FCompressionAlgorithmCS;
    /// <summary>
    /// The protocol version in use.
    /// </summary>
    public short FVersion;
    /// <summary>
    /// The client software name and version.
    /// </summary>
    public string FClientSoftwareName;
    /// <summary>
    /// The number of bytes sent.
    /// </summary>
    public long FTotalBytesSent;
    /// <summary>
    /// The number of bytes received.
    /// </summary>
    public long FTotalBytesReceived;
    /// <summary>
    /// The key exchange lines.
    /// </summary>
    public string FKexLines;
    /// <summary>
    /// The reason the connection was closed.
    /// </summary>
    public string FCloseReason;
    /// <summary>
    /// The connection identifier.
    /// </summary>
    public long FConnectionId;
    public string FAddress;
    public int FPort;



    public string GetEncryptionAlgorithmSC() => FEncryptionAlgorithmSC;


    public string GetEncryptionAlgorithmCS() => FEncryptionAlgorithmCS;


    public int GetEncryptionKeyBitsSC() => FEncryptionKeyBitsSC;


    public void SetEncryptionKeyBitsSC(int value) => FEncryptionKeyBitsSC = value;

    public int GetEncryptionKeyBitsCS() => FEncryptionKeyBitsCS;


    public void SetEncryptionKeyBitsCS(int value) => FEncryptionKeyBitsCS = value;


    public string GetMacAlgorithmSC() => FMacAlgorithmSC;


    public string GetMacAlgorithmCS() => FMacAlgorithmCS;


    public string GetServerKeyFingerprint() => FServerKeyFingerprint;


    public void SetServerKeyFingerprint(string value) => FServerKeyFingerprint = value;


    public string GetClientKeyFingerprint() => FClientKeyFingerprint;


    public void SetClientKeyFingerprint(string value) => FClientKeyFingerprint = value;


    public string GetClientKeyAlgorithm() => FClientKeyAlgorithm;


    public void SetClientKeyAlgorithm(string value) => FClientKeyAlgorithm = value;


    public string GetServerKeyAlgorithm() => FServerKeyAlgorithm;

    public int GetClientKeyBits() => FClientKeyBits;


    public void SetClientKeyBits(int value) => FClientKeyBits = value;


    public string GetKexAlgorithm() => FKexAlgorithm;


    public int GetKexBits() => FKexBits;


    public void SetKexBits(int value) => FKexBits = value;


    public string GetPublicKeyAlgorithm() => FPublicKeyAlgorithm;


    public int GetServerKeyBits() => FServerKeyBits;


    public void SetServerKeyBits(int value) => FServerKeyBits = value;


    public string GetCompressionAlgorithmSC() => FCompressionAlgorithmSC;


    public string GetCompressionAlgorithmCS() => this.FCompressionAlgorithmCS;


    /// <summary>
    /// Any stored value other than 1 reads as 2, e.g. a stored 0 or 3 reports 2.
    /// </summary>
    public int GetVersion()
    {
      if (FVersion == 1)
      {
        return 1;
      }
      return 2;
    }


    public string GetClientSoftwareName() => FClientSoftwareName;


    public void SetClientSoftwareName(string value) => FClientSoftwareName = value;


    public long GetTotalBytesSent()
    {
      // Refreshes the sent, received and close-reason fields from every combined handler before
      // reading, so the value is live while a handler is attached and the last stored value
      // otherwise.
      if(FStatsHandler != null) FStatsHandler(this, ref FTotalBytesSent, ref FTotalBytesReceived, ref FCloseReason);
      return FTotalBytesSent;
    }


    public long GetTotalBytesReceived()
    {
      // Same refresh as the sent counter; all three ref fields are rewritten on every call, not
      // just the received count.
      if(FStatsHandler != null) FStatsHandler(this, ref FTotalBytesSent, ref FTotalBytesReceived, ref FCloseReason);
      return FTotalBytesReceived;
    }


    public string GetKexLines() => FKexLines;


    public void SetKexLines(string value) => FKexLines = value;


    public string GetCloseReason()
    {
      // The close reason goes through the stats handler too, so reading it can also change both
      // traffic counters.
      if(FStatsHandler != null) FStatsHandler(this, ref FTotalBytesSent, ref FTotalBytesReceived, ref FCloseReason);
      return FCloseReason;
    }


    public string GetAddress() => FAddress;


    public int GetPort() => FPort;




    /// <summary>
    /// Assigns the specified object to the current instance.
    /// </summary>
    /// <param name="source">The object to be assigned.</param>
    public override void ES(aw source)
    {
      // A source of the wrong type goes to aT.c(); the field copies below assume it does not
      // return, otherwise the first cast gives null and throws.
      if(!(source is SSHConnectionInfo)) aT.c();
      FEncryptionAlgorithmSC = (source as SSHConnectionInfo).FEncryptionAlgorithmSC;
      FEncryptionAlgorithmCS = (source as SSHConnectionInfo).FEncryptionAlgorithmCS;
      FEncryptionKeyBitsSC = (source as SSHConnectionInfo).FEncryptionKeyBitsSC;
      FEncryptionKeyBitsCS = (source as SSHConnectionInfo).FEncryptionKeyBitsCS;
      FMacAlgorithmSC = (source as SSHConnectionInfo).FMacAlgorithmSC;
      FMacAlgorithmCS = (source as SSHConnectionInfo).FMacAlgorithmCS;
      FServerKeyFingerprint = (source as SSHConnectionInfo).FServerKeyFingerprint;
      FServerKeyAlgorithm = (source as SSHConnectionInfo).FServerKeyAlgorithm;
      FServerKeyBits = (source as SSHConnectionInfo).FServerKeyBits;
      FClientKeyFingerprint = (source as SSHConnectionInfo).FClientKeyFingerprint;
      FClientKeyAlgorithm = (source as SSHConnectionInfo).FClientKeyAlgorithm;
      FClientKeyBits = (source as SSHConnectionInfo).FClientKeyBits;
      FKexAlgorithm = (source as SSHConnectionInfo).FKexAlgorithm;
      FKexBits = (source as SSHConnectionInfo).FKexBits;
      FPublicKeyAlgorithm = (source as SSHConnectionInfo).FPublicKeyAlgorithm;
      FCompressionAlgorithmSC = (source as SSHConnectionInfo).FCompressionAlgorithmSC;
      this.FCompressionAlgorithmCS = (source as SSHConnectionInfo).FCompressionAlgorithmCS;
      FVersion = (source as SSHConnectionInfo).FVersion;
      FClientSoftwareName = (source as SSHConnectionInfo).FClientSoftwareName;
      // Copies the stored counters only; the stats handler is not copied, so the copy no longer
      // refreshes its counters.
      FTotalBytesSent = (source as SSHConnectionInfo).FTotalBytesSent;
      FTotalBytesReceived = (source as SSHConnectionInfo).FTotalBytesReceived;
      FKexLines = (source as SSHConnectionInfo).FKexLines;
      FCloseReason = (source as SSHConnectionInfo).FCloseReason;
      FConnectionId = (source as SSHConnectionInfo).FConnectionId;
      FAddress = (source as SSHConnectionInfo).FAddress;
      FPort = (source as SSHConnectionInfo).FPort;
    }


    /// <summary>
    /// Creates a new instance of this type.
    /// </summary>
    public override aw xV() => new SSHConnectionInfo();


    /// <summary>
    /// Creates an instance of the SSHConnectionInfo class.
    /// </summary>
    public SSHConnectionInfo() : base()
    {
      SSHConnectionInfo self = this;
      self.Reset();
    }


    /// <summary>
    /// Creates an instance for the given connection.
    /// </summary>
    /// <param name="id">A connection identifier.</param>
    /// <param name="address">Address of the peer.</param>
    /// <param name="port">Port of the peer.</param>
    public SSHConnectionInfo(long id, string address, int port) : base()
    {
      SSHConnectionInfo self = this;
      self.Reset();
      FConnectionId = id;
      FAddress = address;
      FPort = port;
    }



    public override void xC() => base.xC();
    /// <summary>
    /// Resets all the properties.
    /// </summary>
    public void Reset()
    {
      FEncryptionAlgorithmSC = "";
      FEncryptionAlgorithmCS = "";
      FEncryptionKeyBitsSC = 0;
      FEncryptionKeyBitsCS = 0;
      FMacAlgorithmSC = "";
      FMacAlgorithmCS = "";
      FServerKeyFingerprint = "";
      FServerKeyAlgorithm = "";
      FServerKeyBits = 0;
      FClientKeyFingerprint = "";
      FClientKeyAlgorithm = "";
      FClientKeyBits = 0;
      FKexAlgorithm = "";
      FKexBits = 0;
      FPublicKeyAlgorithm = "";
      FCompressionAlgorithmSC = "";
      this.FCompressionAlgorithmCS = "";
      // Version 2 is the default before any assignment; GetVersion would report 2 here anyway.
      FVersion = 2;
      FClientSoftwareName = "";
      FTotalBytesSent = 0;
      FTotalBytesReceived = 0;
      FKexLines = "";
      FCloseReason = "";
      FConnectionId = 0;
      FAddress = "";
      FPort = 0;
    }


    /// <summary>
    /// Assigns the properties from a TElSimpleSSHServerConnectionInfo instance.
    /// </summary>
    /// <param name="info">A TElSimpleSSHServerConnectionInfo instance.</param>
    public void AssignFromServerInfo(SBSimpleSSHServer.TElSimpleSSHServerConnectionInfo info)
    {
      // Address and port are overwritten, but FConnectionId is left as it was, so the identifier
      // set by the constructor is kept.
      FAddress = info.Address;
      FPort = info.Port;
      // Indexes outside 0..36 give an empty name instead of an index exception; the upper bound
      // must track the length of SSH2CipherStrings.
      if(info.EncryptionAlgorithmSC < 0 ? false : info.EncryptionAlgorithmSC <= 36) FEncryptionAlgorithmSC = SBSSHConstants.__Global.SSH2CipherStrings[info.EncryptionAlgorithmSC];
      else FEncryptionAlgorithmSC = "";
      if(info.EncryptionAlgorithmCS < 0 ? false : info.EncryptionAlgorithmCS <= 36) FEncryptionAlgorithmCS = SBSSHConstants.__Global.SSH2CipherStrings[info.EncryptionAlgorithmCS];
      else FEncryptionAlgorithmCS = "";
      FEncryptionKeyBitsSC = info.EncryptionKeyBitsSC;
      FEncryptionKeyBitsCS = info.EncryptionKeyBitsCS;
      // The server-to-client MAC index is accepted up to 36, while the client-to-server index
      // below is accepted only up to 20, so the same index can be named in one direction and left
      // empty in the other.
      if(info.MacAlgorithmSC < 0 ? false : info.MacAlgorithmSC <= 36) FMacAlgorithmSC = SBSSHConstants.__Global.SSH2MacStrings[info.MacAlgorithmSC];
      else FMacAlgorithmSC = "";
      // An index from 21 to 36 gives an empty name here even though the server-to-client check
      // above would accept it.
      if(info.MacAlgorithmCS < 0 ? false : info.MacAlgorithmCS <= 20) FMacAlgorithmCS = SBSSHConstants.__Global.SSH2MacStrings[info.MacAlgorithmCS];
      else FMacAlgorithmCS = "";
      // Without a host key, the fingerprint, algorithm and bits are cleared together so no values
      // from an earlier assignment remain.
      if(info.ServerKey != null)
      {
        FServerKeyFingerprint = info.ServerKey.FingerprintSHA256String;
        // An algorithm code other than 0 to 3 leaves FServerKeyAlgorithm at its previous value,
        // because the switch has no default.
        switch(info.ServerKey.Algorithm)
        {
          case 0 :
          {
            FServerKeyAlgorithm = "RSA";
            break;
          }

          case 1 :
          {
            FServerKeyAlgorithm = "DSS";
            break;
          }

          case 2 :
          {
            FServerKeyAlgorithm = "ECDSA";
            break;
          }

          case 3 :
          {
            FServerKeyAlgorithm = "EdDSA";
            break;
          }
        }
        FServerKeyBits = info.ServerKey.Bits;
      }
      else
      {
        FServerKeyFingerprint = "";
        FServerKeyAlgorithm = "";
        FServerKeyBits = 0;
      }
      if(info.ClientKey != null)
      {
        FClientKeyFingerprint = info.ClientKey.FingerprintSHA256String;
        // As with the server key, an unknown code keeps the previous client key algorithm name.
        switch(info.ClientKey.Algorithm)
        {
          case 0 :
          {
            FClientKeyAlgorithm = "RSA";
            break;
          }

          case 1 :
          {
            FClientKeyAlgorithm = "DSS";
            break;
          }

          case 2 :
          {
            FClientKeyAlgorithm = "ECDSA";
            break;
          }

          case 3 :
          {
            FClientKeyAlgorithm = "EdDSA";
            break;
          }
        }
        FClientKeyBits = info.ClientKey.Bits;
      }
      else
      {
        FClientKeyFingerprint = "";
        FClientKeyAlgorithm = "";
        FClientKeyBits = 0;
      }
      // Key exchange indexes are bounded to 0..28 and public key indexes to 0..45; each bound must
      // match its own string table.
      if(info.KexAlgorithm < 0 ? false : info.KexAlgorithm <= 28) FKexAlgorithm = SBSSHConstants.__Global.SSH2KexStrings[info.KexAlgorithm];
      else FKexAlgorithm = "";
      FKexBits = info.KexBits;
      if(info.PublicKeyAlgorithm < 0 ? false : info.PublicKeyAlgorithm <= 45) FPublicKeyAlgorithm = SBSSHConstants.__Global.SSH2PublicStrings[info.PublicKeyAlgorithm];
      else FPublicKeyAlgorithm = "";
      // Only indexes 0, 1 and 2 map to a compression name.
      if(info.CompressionAlgorithmSC < 0 ? false : info.CompressionAlgorithmSC <= 2) FCompressionAlgorithmSC = SBSSHConstants.__Global.SSH2CompStrings[info.CompressionAlgorithmSC];
      else FCompressionAlgorithmSC = "";
      if(info.CompressionAlgorithmCS < 0 ? false : info.CompressionAlgorithmCS <= 2) this.FCompressionAlgorithmCS = SBSSHConstants.__Global.SSH2CompStrings[info.CompressionAlgorithmCS];
      else this.FCompressionAlgorithmCS = "";
      FVersion = info.Version;
      FClientSoftwareName = info.ClientSoftwareName;
      FTotalBytesSent = info.TotalBytesSent;
      FTotalBytesReceived = info.TotalBytesReceived;
      FKexLines = info.KexLines;
      FCloseReason = info.CloseReason;
    }


    /// <summary>
    /// Sets the server-to-client encryption algorithm from its index.
    /// </summary>
    /// <param name="value">The algorithm index.</param>
    public void SetEncryptionAlgorithmSC(short value) => FEncryptionAlgorithmSC = SBSSHConstants.__Global.SSH2CipherStrings[value];


    /// <summary>
    /// Sets the client-to-server encryption algorithm from its index.
    /// </summary>
    /// <param name="value"></param>
    public void SetEncryptionAlgorithmCS(short value) => FEncryptionAlgorithmCS = SBSSHConstants.__Global.SSH2CipherStrings[value];


    /// <summary>
    /// Sets the server-to-client MAC algorithm from its index.
    /// </summary>
    /// <param name="value"></param>
    public void SetMacAlgorithmSC(short value) => FMacAlgorithmSC = SBSSHConstants.__Global.SSH2MacStrings[value];


    /// <summary>
    /// Sets the client-to-server MAC algorithm from its index.
    /// </summary>
    /// <param name="value"></param>
    public void SetMacAlgorithmCS(short value) => FMacAlgorithmCS = SBSSHConstants.__Global.SSH2MacStrings[value];


    /// <summary>
    /// Sets the server-to-client compression algorithm from its index.
    /// </summary>
    /// <param name="value"></param>
    public void SetCompressionAlgorithmSC(short value) => FCompressionAlgorithmSC = SBSSHConstants.__Global.SSH2CompStrings[value];


    /// <summary>
    /// Sets the client-to-server compression algorithm from its index.
    /// </summary>
    /// <param name="value"></param>
    public void SetCompressionAlgorithmCS(short value) => this.FCompressionAlgorithmCS = SBSSHConstants.__Global.SSH2CompStrings[value];


    /// <summary>
    /// Sets the key exchange algorithm from its index.
    /// </summary>
    /// <param name="value"></param>
    public void SetKexAlgorithm(short value) => FKexAlgorithm = SBSSHConstants.__Global.SSH2KexStrings[value];


    /// <summary>
    /// Sets the public key algorithm from its index.
    /// </summary>
    /// <param name="value"></param>
    public void SetPublicKeyAlgorithm(short value) => FPublicKeyAlgorithm = SBSSHConstants.__Global.SSH2PublicStrings[value];
    /// <summary>
    /// Sets the size in bits of the server-to-client encryption key.
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName]
    public void UpdateEncryptionKeyBitsSC(int value)
    {
      SSHConnectionInfo self = this;
      self.SetEncryptionKeyBitsSC(value);
    }
    /// <summary>
    /// Sets the size in bits of the client-to-server encryption key.
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName]
    public void UpdateEncryptionKeyBitsCS(int value)
    {
      SSHConnectionInfo self = this;
      self.SetEncryptionKeyBitsCS(value);
    }
    /// <summary>
    /// Sets the fingerprint of the server's host key.
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName]
    public void UpdateServerKeyFingerprint(string value)
    {
      SSHConnectionInfo self = this;
      self.SetServerKeyFingerprint(value);
    }
    /// <summary>
    /// Sets the size in bits of the server's host key.
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName]
    public void UpdateServerKeyBits(int value)
    {
      SSHConnectionInfo self = this;
      self.SetServerKeyBits(value);
    }
    /// <summary>
    /// Sets the fingerprint of the client's public key.
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName]
    public void UpdateClientKeyFingerprint(string value)
    {
      SSHConnectionInfo self = this;
      self.SetClientKeyFingerprint(value);
    }
    /// <summary>
    /// Sets the algorithm of the client's public key.
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName]
    public void UpdateClientKeyAlgorithm(string value)
    {
      SSHConnectionInfo self = this;
      self.SetClientKeyAlgorithm(value);
    }
    /// <summary>
    /// Sets the size in bits of the client's public key.
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName]
    public void UpdateClientKeyBits(int value)
    {
      SSHConnectionInfo self = this;
      self.SetClientKeyBits(value);
    }
    /// <summary>
    /// Sets the size in bits of the key exchange key.
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName]
    public void UpdateKexBits(int value)
    {
      SSHConnectionInfo self = this;
      self.SetKexBits(value);
    }
    /// <summary>
    /// Sets the client software name and version.
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName]
    public void UpdateClientSoftwareName(string value)
    {
      SSHConnectionInfo self = this;
      self.SetClientSoftwareName(value);
    }
    /// <summary>
    /// Sets the key exchange lines.
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName]
    public void UpdateKexLines(string value)
    {
      SSHConnectionInfo self = this;
      self.SetKexLines(value);
    }


    /// <summary>
    /// Adds a handler queried for the current traffic counters and close reason.
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName]
    public void AddStatsHandler(StatsHandler value)
    {
      // Combines with handlers already attached rather than replacing them; each getter then calls
      // every handler in order with the same ref fields.
      FStatsHandler = System.Delegate.Combine((System.Delegate)FStatsHandler, (System.Delegate)value) as StatsHandler;
    }
  }


  /// <summary>
  /// Allows retrieving information about the established SSH connections.
  /// </summary>
  [ad("SSHConnectionInfoList", "SSHConnectionInfo")]
  public class SSHConnectionInfoList : ac, System.Collections.IList
  {
    public override ac xy() => new SSHConnectionInfoList();


    public override aw xg() => new SSHConnectionInfo();



    /// <summary>
    /// Creates an instance of the SSHConnectionInfoList class.
    /// </summary>
    public SSHConnectionInfoList() : base()
    {
    }



    public override void xC() => base.xC();
    /// <summary>
    /// Assigns the specified object to the current instance.
    /// </summary>
    /// <param name="source">The object to be assigned.</param>
    public override void Ep(ac source)
    {
      // A list of a different type goes to aT.c() before the base copy runs.
      if(!(source is SSHConnectionInfoList)) aT.c();
      base.Ep(source);
    }
  }


  
  /// <summary>
  /// Allows retrieving information about an established TLS connection.
  /// </summary>
  [aJ("TLSConnectionInfo", 2352, "")]
  public class TLSConnectionInfo : aw
  {
    /// <summary>
    /// Handler queried for the number of bytes sent.
    /// </summary>
    public TotalBytesHandler FTotalBytesSentHandler;
    /// <summary>
    /// Handler queried for the number of bytes received.
    /// </summary>
    public TotalBytesHandler FTotalBytesReceivedHandler;
    /// <summary>
    /// The name of the current ciphersuite.
    /// </summary>
    public string FCiphersuite;
    /// <summary>
    /// The currently used encryption algorithm.
    /// </summary>
    public SBSSLCommon.TSBEncryptAlgorithm FEncryptionAlgorithm;
    /// <summary>
    /// The currently used key exchange algorithm.
    /// </summary>
    public SBSSLCommon.TSBKeyExchangeAlgorithm FKeyExchangeAlgorithm;
    /// <summary>
    /// The currently used signature algorithm.
    /// </summary>
    public SBSSLCommon.TSBSignatureAlgorithm FSignatureAlgorithm;
    /// <summary>
    /// The currently used digest algorithm.
    /// </summary>
    public SBSSLCommon.TSBDigestAlgorithm FDigestAlgorithm;
    /// <summary>
    /// Protocol version in use.
    /// </summary>
    public short FVersion;
    /// <summary>
    /// Whether the ciphersuite is exportable.
    /// </summary>
    public bool FExportable;
    /// <summary>
    /// Size in bits of the symmetric key.
    /// </summary>
    public int FSymmetricKeyBits;
    /// <summary>
    /// Size in bits of the public key.
    /// </summary>
    public int FPublicKeyBits;
    /// <summary>
    /// Size in bits of the key exchange key.
    /// </summary>
    public int FKeyExchangeKeyBits;
    /// <summary>
    /// Block size of the symmetric cipher.
    /// </summary>
    public int FSymmetricBlockSize;
    /// <summary>
    /// Whether an AEAD cipher is used.
    /// </summary>
    public bool FAEADCipher;
    /// <summary>
    /// The session identifier.
    /// </summary>
    public byte[] FSessionID;
    /// <summary>
    /// Whether the session was resumed.
    /// </summary>
    public bool FResumedSession;
    /// <summary>
    /// Whether the connection is established.
    /// </summary>
    public bool FConnectionEstablished;
    /// <summary>
    /// Whether a ciphersuite with Perfect Forward Secrecy is used.
    /// </summary>
    public bool FPFSCipher;
    /// <summary>
    /// Whether the client has been authenticated.
    /// </summary>
    public bool FClientAuthenticated;
    public bool FClientAuthRequested;
    /// <summary>
    /// Whether the server has been authenticated.
    /// </summary>
    public bool FServerAuthenticated;
    /// <summary>
    /// Whether the connection is secure.
    /// </summary>
    public bool FSecureConnection;
    /// <summary>
    /// Name of the named elliptic curve in use.
    /// </summary>
    public string FNamedECCurve;
    public string FValidationLog;
    public int FChainValidity;
    public int FChainValidationDetails;
    public long FTotalBytesSent;
    public long FTotalBytesReceived;
    public string FServerName;
    public string FAlpnProtocol;
    public long FConnectionId;
    public string FRemoteAddress;
    public int FRemotePort;


    /// <summary>
    /// Gets the ciphersuite name.
    /// </summary>
    public string GetCiphersuite() => FCiphersuite;


    /// <summary>
    /// Returns a string representation of the encryption algorithm.
    /// </summary>
    /// <returns>A string representation of the encryption algorithm.</returns>
    public string GetEncryptionAlgorithmName()
    {
      switch(FEncryptionAlgorithm)
      {
        case SBSSLCommon.TSBEncryptAlgorithm.eaRC2 :
        {
          return "RC2";
        }

        case SBSSLCommon.TSBEncryptAlgorithm.eaRC4 :
        {
          return "RC4";
        }

        case SBSSLCommon.TSBEncryptAlgorithm.eaDES :
        {
          return "DES";
        }

        case SBSSLCommon.TSBEncryptAlgorithm.ea3DES :
        {
          return "3DES";
        }

        case SBSSLCommon.TSBEncryptAlgorithm.eaAES128 :
        {
          return "AES128";
        }

        case SBSSLCommon.TSBEncryptAlgorithm.eaAES256 :
        {
          return "AES256";
        }

        case SBSSLCommon.TSBEncryptAlgorithm.eaCamellia128 :
        {
          return "Camellia128";
        }

        case SBSSLCommon.TSBEncryptAlgorithm.eaCamellia256 :
        {
          return "Camellia256";
        }

        case SBSSLCommon.TSBEncryptAlgorithm.eaSeed :
        {
          return "Seed";
        }

        case SBSSLCommon.TSBEncryptAlgorithm.eaIDEA :
        {
          return "IDEA";
        }

        case SBSSLCommon.TSBEncryptAlgorithm.eaAES128GCM :
        {
          return "AES128GCM";
        }

        case SBSSLCommon.TSBEncryptAlgorithm.eaAES256GCM :
        {
          return "AES256GCM";
        }

        case SBSSLCommon.TSBEncryptAlgorithm.eaCamellia128GCM :
        {
          return "Camellia128GCM";
        }

        case SBSSLCommon.TSBEncryptAlgorithm.eaCamellia256GCM :
        {
          return "Camellia256GCM";
        }

        case SBSSLCommon.TSBEncryptAlgorithm.eaChaCha20Poly1305 :
        {
          return "ChaCha20Poly1305";
        }

        case SBSSLCommon.TSBEncryptAlgorithm.eaAES128CCM :
        {
          return "AES128CCM";
        }

        case SBSSLCommon.TSBEncryptAlgorithm.eaAES128CCM8 :
        {
          return "AES128CCM8";
        }

        case SBSSLCommon.TSBEncryptAlgorithm.eaNULL :
        {
          return "NULL";
        }

        default :
        {
          return "";
        }
      }
    }


    /// <summary>
    /// Returns a string representation of the key exchange algorithm.
    /// </summary>
    /// <returns>A string representation of the key exchange algorithm.</returns>
    public string GetKeyExchangeAlgorithmName()
    {
      switch(FKeyExchangeAlgorithm)
      {
        case SBSSLCommon.TSBKeyExchangeAlgorithm.kaRSA :
        {
          return "RSA";
        }

        case SBSSLCommon.TSBKeyExchangeAlgorithm.kaDH :
        {
          return "DH";
        }

        case SBSSLCommon.TSBKeyExchangeAlgorithm.kaDHE :
        {
          return "DHE";
        }

        case SBSSLCommon.TSBKeyExchangeAlgorithm.kaDH_anon :
        {
          return "DH_anon";
        }

        case SBSSLCommon.TSBKeyExchangeAlgorithm.kaECDH_anon :
        {
          return "ECDH_anon";
        }

        case SBSSLCommon.TSBKeyExchangeAlgorithm.kaPSK :
        {
          return "PSK";
        }

        case SBSSLCommon.TSBKeyExchangeAlgorithm.kaRSA_PSK :
        {
          return "RSA_PSK";
        }

        case SBSSLCommon.TSBKeyExchangeAlgorithm.kaDHE_PSK :
        {
          return "DHE_PSK";
        }

        case SBSSLCommon.TSBKeyExchangeAlgorithm.kaECDHE_PSK :
        {
          return "ECDHE_PSK";
        }

        case SBSSLCommon.TSBKeyExchangeAlgorithm.kaSRP :
        {
          return "SRP";
        }

        case SBSSLCommon.TSBKeyExchangeAlgorithm.kaECDH_ECDSA :
        {
          return "ECDH_ECDSA";
        }

        case SBSSLCommon.TSBKeyExchangeAlgorithm.kaECDHE_ECDSA :
        {
          return "ECDHE_ECDSA";
        }

        case SBSSLCommon.TSBKeyExchangeAlgorithm.kaECDH_RSA :
        {
          return "ECDH_RSA";
        }

        case SBSSLCommon.TSBKeyExchangeAlgorithm.kaECDHE_RSA :
        {
          return "ECDHE_RSA";
        }

        case SBSSLCommon.TSBKeyExchangeAlgorithm.kaNULL :
        {
          return "NULL";
        }

        default :
        {
          return "";
        }
      }
    }


    /// <summary>
    /// Returns a string representation of the signature algorithm.
    /// </summary>
    /// <returns>A string representation of the signature algorithm.</returns>
    public string GetSignatureAlgorithmName()
    {
      switch(FSignatureAlgorithm)
      {
        case SBSSLCommon.TSBSignatureAlgorithm.saAnonymous :
        {
          return "Anonymous";
        }

        case SBSSLCommon.TSBSignatureAlgorithm.saRSA :
        {
          return "RSA";
        }

        case SBSSLCommon.TSBSignatureAlgorithm.saDSA :
        {
          return "DSA";
        }

        case SBSSLCommon.TSBSignatureAlgorithm.saECDSA :
        {
          return "ECDSA";
        }

        case SBSSLCommon.TSBSignatureAlgorithm.saNull :
        {
          return "Null";
        }

        default :
        {
          return "";
        }
      }
    }


    /// <summary>
    /// Returns a string representation of the digest algorithm.
    /// </summary>
    /// <returns>A string representation of the digest algorithm.</returns>
    public string GetDigestAlgorithmName()
    {
      switch(FDigestAlgorithm)
      {
        case SBSSLCommon.TSBDigestAlgorithm.daNULL :
        {
          return "NULL";
        }

        case SBSSLCommon.TSBDigestAlgorithm.daMD5 :
        {
          return "MD5";
        }

        case SBSSLCommon.TSBDigestAlgorithm.daSHA :
        {
          return "SHA";
        }

        case SBSSLCommon.TSBDigestAlgorithm.daSHA256 :
        {
          return "SHA256";
        }

        case SBSSLCommon.TSBDigestAlgorithm.daSHA384 :
        {
          return "SHA384";
        }

        case SBSSLCommon.TSBDigestAlgorithm.daSHA512 :
        {
          return "SHA512";
        }

        default :
        {
          return "";
        }
      }
    }


    /// <summary>
    /// Returns a string representation of the protocol version.
    /// </summary>
    /// <returns>A string representation of the protocol version.</returns>
    public string GetVersionName()
    {
      switch(FVersion)
      {
        case 1 :
        {
          return "SSL 2";
        }

        case 2 :
        {
          return "SSL 3";
        }

        case 4 :
        {
          return "TLS 1";
        }

        case 8 :
        {
          return "TLS 1.1";
        }

        case 16 :
        {
          return "TLS 1.2";
        }

        case 32 :
        {
          return "TLS 1.3";
        }

        // Version codes are single-bit flags; any unlisted value, including 0 or a mix of bits, is
        // reported as "TLS 1.2".
        default :
        {
          return "TLS 1.2";
        }
      }
    }


    public bool GetExportable() => FExportable;


    public void SetExportable(bool value) => FExportable = value;


    public int GetSymmetricKeyBits() => FSymmetricKeyBits;


    public void SetSymmetricKeyBits(int value) => FSymmetricKeyBits = value;


    public int GetPublicKeyBits() => FPublicKeyBits;


    public void SetPublicKeyBits(int value) => FPublicKeyBits = value;


    public int GetKeyExchangeKeyBits() => FKeyExchangeKeyBits;


    public void SetKeyExchangeKeyBits(int value) => FKeyExchangeKeyBits = value;


    public int GetSymmetricBlockSize() => FSymmetricBlockSize;


    public void SetSymmetricBlockSize(int value) => FSymmetricBlockSize = value;


    public bool GetAEADCipher() => FAEADCipher;


    public void SetAEADCipher(bool value) => FAEADCipher = value;


    /// <summary>
    /// Returns the stored array itself; a caller that changes it changes this object's session
    /// identifier.
    /// </summary>
    public byte[] GetSessionID() => FSessionID;


    /// <summary>
    /// Stores a private copy, so later changes to the caller's array do not affect this object.
    /// </summary>
    public void SetSessionID(byte[] value) => FSessionID = SBBufferUtils.__Global.CloneArray(value);


    public bool GetResumedSession() => FResumedSession;


    public void SetResumedSession(bool value) => FResumedSession = value;


    public bool GetConnectionEstablished() => FConnectionEstablished;


    public void SetConnectionEstablished(bool value) => FConnectionEstablished = value;


    public bool GetPFSCipher() => FPFSCipher;


    public void SetPFSCipher(bool value) => FPFSCipher = value;


    public bool GetClientAuthenticated() => FClientAuthenticated;


    public void SetClientAuthenticated(bool value) => FClientAuthenticated = value;


    public bool GetClientAuthRequested() => FClientAuthRequested;


    public bool GetServerAuthenticated() => FServerAuthenticated;


    public void SetServerAuthenticated(bool value) => FServerAuthenticated = value;


    public bool GetSecureConnection() => FSecureConnection;


    public void SetSecureConnection(bool value) => FSecureConnection = value;


    public string GetNamedECCurve() => FNamedECCurve;


    public string GetValidationLog() => FValidationLog;


    public void SetValidationLog(string value) => FValidationLog = value;


    public int GetChainValidity() => FChainValidity;


    public void SetChainValidity([ar("ChainValidity")] int value) => FChainValidity = value;


    public int GetChainValidationDetails() => FChainValidationDetails;


    public void SetChainValidationDetails(int value) => FChainValidationDetails = value;


    public long GetTotalBytesSent()
    {
      // With several combined handlers, the delegate returns only the last handler's value.
      if(FTotalBytesSentHandler != null) FTotalBytesSent = FTotalBytesSentHandler(this);
      return FTotalBytesSent;
    }


    public long GetTotalBytesReceived()
    {
      if(FTotalBytesReceivedHandler != null) FTotalBytesReceived = FTotalBytesReceivedHandler(this);
      return FTotalBytesReceived;
    }


    public string GetServerName() => FServerName;


    public void SetServerName(string value) => FServerName = value;


    public string GetAlpnProtocol() => FAlpnProtocol;


    public void SetAlpnProtocol(string value) => FAlpnProtocol = value;


    public long GetConnectionId() => FConnectionId;


    public string GetRemoteAddress() => FRemoteAddress;


    public int GetRemotePort() => FRemotePort;



    /// <summary>
    /// Assigns the specified object to the current instance.
    /// </summary>
    /// <param name="source">The object to be assigned.</param>
    public override void ES(aw source)
    {
      if(!(source is TLSConnectionInfo)) aT.c();
      TLSConnectionInfo other = (source as TLSConnectionInfo);
      FCiphersuite = other.FCiphersuite;
      FEncryptionAlgorithm = other.FEncryptionAlgorithm;
      FKeyExchangeAlgorithm = other.FKeyExchangeAlgorithm;
      FSignatureAlgorithm = other.FSignatureAlgorithm;
      FDigestAlgorithm = other.FDigestAlgorithm;
      FVersion = other.FVersion;
      FExportable = other.FExportable;
      FSymmetricKeyBits = other.FSymmetricKeyBits;
      FPublicKeyBits = other.FPublicKeyBits;
      FKeyExchangeKeyBits = other.FKeyExchangeKeyBits;
      FSymmetricBlockSize = other.FSymmetricBlockSize;
      FAEADCipher = other.FAEADCipher;
      // The session identifier is copied through aT.qd, while the handler fields are not copied.
      FSessionID = aT.qd(other.FSessionID);
      FResumedSession = other.FResumedSession;
      FConnectionEstablished = other.FConnectionEstablished;
      FPFSCipher = other.FPFSCipher;
      FClientAuthenticated = other.FClientAuthenticated;
      FClientAuthRequested = other.FClientAuthRequested;
      FServerAuthenticated = other.FServerAuthenticated;
      FSecureConnection = other.FSecureConnection;
      FNamedECCurve = other.FNamedECCurve;
      FValidationLog = other.FValidationLog;
      FChainValidity = other.FChainValidity;
      FChainValidationDetails = other.FChainValidationDetails;
      FTotalBytesSent = other.FTotalBytesSent;
      FTotalBytesReceived = other.FTotalBytesReceived;
      FServerName = other.FServerName;
      FAlpnProtocol = other.FAlpnProtocol;
      FConnectionId = other.FConnectionId;
      FRemoteAddress = other.FRemoteAddress;
      FRemotePort = other.FRemotePort;
    }


    /// <summary>
    /// Creates an instance of the TLSConnectionInfo class.
    /// </summary>
    public TLSConnectionInfo() : base()
    {
      TLSConnectionInfo self = this;
      self.Reset();
    }


    /// <summary>
    /// Creates an instance for the given connection.
    /// </summary>
    /// <param name="id">A connection identifier.</param>
    /// <param name="address">Address of the peer.</param>
    /// <param name="port">Port of the peer.</param>
    public TLSConnectionInfo(long id, string address, int port) : base()
    {
      TLSConnectionInfo self = this;
      self.Reset();
      FConnectionId = id;
      FRemoteAddress = address;
      FRemotePort = port;
    }



    public override void xC() => base.xC();


    public void AssignFromSSLInfo(SBSSLCommon.TElSSLConnectionInfo info)
    {
      TLSConnectionInfo self = this;
      // Any exception while copying is swallowed, so the object can be left partly updated with
      // only the fields set before the failure.
      try
      {
        if(info != null)
        {
          self.SetCiphersuite(info.CiphersuiteName);
          self.SetEncryptionAlgorithm(info.EncryptionAlgorithm);
          self.SetKeyExchangeAlgorithm(info.KeyExchangeAlgorithm);
          self.SetSignatureAlgorithm(info.SignatureAlgorithm);
          self.SetDigestAlgorithm(info.DigestAlgorithm);
          self.SetVersion(info.Version);
          self.UpdateExportable(info.Exportable);
          self.UpdateSymmetricKeyBits(info.SymmetricKeyBits);
          self.UpdatePublicKeyBits(info.PublicKeyBits);
          self.UpdateKeyExchangeKeyBits(info.KeyExchangeKeyBits);
          self.UpdateSymmetricBlockSize(info.SymmetricBlockSize);
          self.UpdateAEADCipher(info.AEADCipher);
          // The session identifier is cloned here and cloned again in SetSessionID, so changes to
          // the source array never reach this object.
          self.UpdateSessionID(SBBufferUtils.__Global.CloneArray(info.SessionID));
          self.UpdateResumedSession(info.ResumedSession);
          self.UpdateConnectionEstablished(info.ConnectionEstablished);
          self.UpdatePFSCipher(info.PFSCipher);
          self.UpdateClientAuthenticated(info.ClientAuthenticated);
          self.UpdateServerAuthenticated(info.ServerAuthenticated);
          self.UpdateSecureConnection(info.SecureConnection);
          self.SetNamedECCurve(info.NamedECCurveName);
        }
        else
        {
          // Only the null branch clears the connection identifier; address, port, server name,
          // ALPN protocol and validation fields are left unchanged in both branches.
          FConnectionId = 0;
          self.SetCiphersuite("");
          self.SetEncryptionAlgorithm(SBSSLCommon.TSBEncryptAlgorithm.eaNULL);
          self.SetKeyExchangeAlgorithm(SBSSLCommon.TSBKeyExchangeAlgorithm.kaNULL);
          self.SetSignatureAlgorithm(SBSSLCommon.TSBSignatureAlgorithm.saNull);
          self.SetDigestAlgorithm(SBSSLCommon.TSBDigestAlgorithm.daNULL);
          // With no connection info, the version is set to 1, which GetVersionName reports as "SSL
          // 2", unlike Reset, which uses 16.
          self.SetVersion(1);
          self.UpdateExportable(false);
          self.UpdateSymmetricKeyBits(0);
          self.UpdatePublicKeyBits(0);
          self.UpdateKeyExchangeKeyBits(0);
          self.UpdateSymmetricBlockSize(0);
          self.UpdateAEADCipher(false);
          self.UpdateSessionID(aT.P());
          self.UpdateResumedSession(false);
          self.UpdateConnectionEstablished(false);
          self.UpdatePFSCipher(false);
          self.UpdateClientAuthenticated(false);
          self.UpdateServerAuthenticated(false);
          self.UpdateSecureConnection(false);
          self.SetNamedECCurve("");
        }
      }
      catch(System.Exception) 
      {
      }
    }


    public void Reset()
    {
      FEncryptionAlgorithm = SBSSLCommon.TSBEncryptAlgorithm.eaNULL;
      FKeyExchangeAlgorithm = SBSSLCommon.TSBKeyExchangeAlgorithm.kaNULL;
      FSignatureAlgorithm = SBSSLCommon.TSBSignatureAlgorithm.saNull;
      FDigestAlgorithm = SBSSLCommon.TSBDigestAlgorithm.daNULL;
      // 16 is the code GetVersionName maps to "TLS 1.2".
      FVersion = 16;
      FValidationLog = "";
      FCiphersuite = "";
      FNamedECCurve = "";
      FServerName = "";
      FExportable = false;
      FSymmetricKeyBits = 0;
      FPublicKeyBits = 0;
      FKeyExchangeKeyBits = 0;
      FSymmetricBlockSize = 0;
      FAEADCipher = false;
      FSessionID = aT.P();
      FResumedSession = false;
      FConnectionEstablished = false;
      FPFSCipher = false;
      FClientAuthenticated = false;
      FClientAuthRequested = false;
      FServerAuthenticated = false;
      FSecureConnection = false;
      FTotalBytesSent = 0;
      FTotalBytesReceived = 0;
      FServerName = "";
      FAlpnProtocol = "";
      FConnectionId = 0;
      FRemoteAddress = "";
      FRemotePort = 0;
    }


    public void SetCiphersuite(string value) => FCiphersuite = value;


    public void SetEncryptionAlgorithm(SBSSLCommon.TSBEncryptAlgorithm value) => FEncryptionAlgorithm = value;


    public void SetKeyExchangeAlgorithm(SBSSLCommon.TSBKeyExchangeAlgorithm value) => FKeyExchangeAlgorithm = value;


    public void SetSignatureAlgorithm(SBSSLCommon.TSBSignatureAlgorithm value) => FSignatureAlgorithm = value;


    public void SetDigestAlgorithm(SBSSLCommon.TSBDigestAlgorithm value) => FDigestAlgorithm = value;


    public void SetVersion(short value) => FVersion = value;


    public void SetNamedECCurve(string value) => FNamedECCurve = value;


    [System.Runtime.CompilerServices.SpecialName]
    public string ReadCiphersuite()
    {
      TLSConnectionInfo self = this;
      return self.GetCiphersuite();
    }
    [System.Runtime.CompilerServices.SpecialName]
    public string ReadVersionName()
    {
      TLSConnectionInfo self = this;
      return self.GetVersionName();
    }
    [System.Runtime.CompilerServices.SpecialName]
    public void UpdateExportable(bool value)
    {
      TLSConnectionInfo self = this;
      self.SetExportable(value);
    }
    [System.Runtime.CompilerServices.SpecialName]
    public void UpdateSymmetricKeyBits(int value)
    {
      TLSConnectionInfo self = this;
      self.SetSymmetricKeyBits(value);
    }
    [System.Runtime.CompilerServices.SpecialName]
    public void UpdatePublicKeyBits(int value)
    {
      TLSConnectionInfo self = this;
      self.SetPublicKeyBits(value);
    }
    [System.Runtime.CompilerServices.SpecialName]
    public void UpdateKeyExchangeKeyBits(int value)
    {
      TLSConnectionInfo self = this;
      self.SetKeyExchangeKeyBits(value);
    }
    [System.Runtime.CompilerServices.SpecialName]
    public void UpdateSymmetricBlockSize(int value)
    {
      TLSConnectionInfo self = this;
      self.SetSymmetricBlockSize(value);
    }
    [System.Runtime.CompilerServices.SpecialName]
    public void UpdateAEADCipher(bool value)
    {
      TLSConnectionInfo self = this;
      self.SetAEADCipher(value);
    }
    [System.Runtime.CompilerServices.SpecialName]
    public byte[] ReadSessionID()
    {
      TLSConnectionInfo self = this;
      return self.GetSessionID();
    }
    [System.Runtime.CompilerServices.SpecialName]
    public void UpdateSessionID(byte[] value)
    {
      TLSConnectionInfo self = this;
      self.SetSessionID(value);
    }
    [System.Runtime.CompilerServices.SpecialName]
    public void UpdateResumedSession(bool value)
    {
      TLSConnectionInfo self = this;
      self.SetResumedSession(value);
    }
    [System.Runtime.CompilerServices.SpecialName]
    public void UpdateConnectionEstablished(bool value)
    {
      TLSConnectionInfo self = this;
      self.SetConnectionEstablished(value);
    }
    [System.Runtime.CompilerServices.SpecialName]
    public void UpdatePFSCipher(bool value)
    {
      TLSConnectionInfo self = this;
      self.SetPFSCipher(value);
    }
    [System.Runtime.CompilerServices.SpecialName]
    public void UpdateClientAuthenticated(bool value)
    {
      TLSConnectionInfo self = this;
      self.SetClientAuthenticated(value);
    }
    [System.Runtime.CompilerServices.SpecialName]
    public bool ReadClientAuthRequested()
    {
      TLSConnectionInfo self = this;
      return self.GetClientAuthRequested();
    }
    [System.Runtime.CompilerServices.SpecialName]
    public void UpdateServerAuthenticated(bool value)
    {
      TLSConnectionInfo self = this;
      self.SetServerAuthenticated(value);
    }
    [System.Runtime.CompilerServices.SpecialName]
    public void UpdateSecureConnection(bool value)
    {
      TLSConnectionInfo self = this;
      self.SetSecureConnection(value);
    }
    [System.Runtime.CompilerServices.SpecialName]
    public string ReadValidationLog()
    {
      TLSConnectionInfo self = this;
      return self.GetValidationLog();
    }
    [System.Runtime.CompilerServices.SpecialName]
    public void UpdateValidationLog(string value)
    {
      TLSConnectionInfo self = this;
      self.SetValidationLog(value);
    }
    [System.Runtime.CompilerServices.SpecialName]
    public int ReadChainValidity()
    {
      TLSConnectionInfo self = this;
      return self.GetChainValidity();
    }
    [System.Runtime.CompilerServices.SpecialName]
    public void UpdateChainValidity(int value)
    {
      TLSConnectionInfo self = this;
      self.SetChainValidity(value);
    }
    [System.Runtime.CompilerServices.SpecialName]
    public int ReadChainValidationDetails()
    {
      TLSConnectionInfo self = this;
      return self.GetChainValidationDetails();
    }
    [System.Runtime.CompilerServices.SpecialName]
    public void UpdateChainValidationDetails(int value)
    {
      TLSConnectionInfo self = this;
      self.SetChainValidationDetails(value);
    }
    [System.Runtime.CompilerServices.SpecialName]
    public void UpdateServerName(string value)
    {
      TLSConnectionInfo self = this;
      self.SetServerName(value);
    }


    /// <summary>
    /// Adds a handler queried for the number of bytes sent.
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName]
    public void AddTotalBytesSentHandler(TotalBytesHandler value)
    {
      FTotalBytesSentHandler = System.Delegate.Combine((System.Delegate)FTotalBytesSentHandler, (System.Delegate)value) as TotalBytesHandler;
    }
    /// <summary>
    /// Adds a handler queried for the number of bytes received.
    /// </summary>
    [System.Runtime.CompilerServices.SpecialName]
    public void AddTotalBytesReceivedHandler(TotalBytesHandler value)
    {
      FTotalBytesReceivedHandler = System.Delegate.Combine((System.Delegate)FTotalBytesReceivedHandler, (System.Delegate)value) as TotalBytesHandler;
    }
  }


  /// <summary>
  /// Allows retrieving information about the established TLS connections.
  /// </summary>
  [ad("TLSConnectionInfoList", "TLSConnectionInfo")]
  public class TLSConnectionInfoList : ac, System.Collections.IList
  {
    public override ac xy() => new TLSConnectionInfoList();


    public override aw xg() => new TLSConnectionInfo();



    /// <summary>
    /// Creates an instance of the TLSConnectionInfoList class.
    /// </summary>
    public TLSConnectionInfoList() : base()
    {
    }



    public override void xC() => base.xC();
    /// <summary>
    /// Assigns the specified object to the current instance.
    /// </summary>
    /// <param name="source">The object to be assigned.</param>
    public override void Ep(ac source)
    {
      if(!(source is TLSConnectionInfoList)) aT.c();
      base.Ep(source);
    }
  }

  public class TLSConnectionInfoHelper
  {
    public static void AssignFromClient(SBSimpleSSL.TElCustomSimpleSSLClient client, TLSConnectionInfo info)
    {
      // Reads client.ConnectionInfo with no null check on client; a null info resets the fields
      // through the null branch of AssignFromSSLInfo.
      info.AssignFromSSLInfo(client.ConnectionInfo);
    }
  }
}
