namespace nsoftware.DraviNix {
using System;

// Written from their caller (SNMPTCPMgr; absent from the repo): its event arguments, the same as SNMPMgr's, and the
// ConnectionStatus one.
public class SNMPTCPMgrBadPacketEventArgs : EventArgs {
  public byte[] Packet { 
    get { return _PacketB; } 
    set { _PacketB = value; }
  }
  internal byte[] _PacketB;

  public string SourceAddress { 
    get { return _SourceAddress; } 
    set { _SourceAddress = value; }
  }
  internal string _SourceAddress;

  public int SourcePort { 
    get { return _SourcePort; } 
    set { _SourcePort = value; }
  }
  internal int _SourcePort;

  public int ErrorCode { 
    get { return _ErrorCode; } 
    set { _ErrorCode = value; }
  }
  internal int _ErrorCode;

  public string ErrorDescription { 
    get { return _ErrorDescription; } 
    set { _ErrorDescription = value; }
  }
  internal string _ErrorDescription;

  public bool Report { 
    get { return _Report; } 
    set { _Report = value; }
  }
  internal bool _Report;


  private string charset = System.Text.Encoding.Default.WebName;
  public string Charset {
    get { return charset; }
    set { charset = value; }
  }
}

public class SNMPTCPMgrConnectedEventArgs : EventArgs {
  public string RemoteAddress { 
    get { return _RemoteAddress; } 
    set { _RemoteAddress = value; }
  }
  internal string _RemoteAddress;

  public int RemotePort { 
    get { return _RemotePort; } 
    set { _RemotePort = value; }
  }
  internal int _RemotePort;

  public int StatusCode { 
    get { return _StatusCode; } 
    set { _StatusCode = value; }
  }
  internal int _StatusCode;

  public string Description { 
    get { return _Description; } 
    set { _Description = value; }
  }
  internal string _Description;


  private string charset = System.Text.Encoding.Default.WebName;
  public string Charset {
    get { return charset; }
    set { charset = value; }
  }
}

public class SNMPTCPMgrConnectionStatusEventArgs : EventArgs {
  public string ConnectionEvent { 
    get { return _ConnectionEvent; } 
    set { _ConnectionEvent = value; }
  }
  internal string _ConnectionEvent;

  public int StatusCode { 
    get { return _StatusCode; } 
    set { _StatusCode = value; }
  }
  internal int _StatusCode;

  public string Description { 
    get { return _Description; } 
    set { _Description = value; }
  }
  internal string _Description;


  private string charset = System.Text.Encoding.Default.WebName;
  public string Charset {
    get { return charset; }
    set { charset = value; }
  }
}

public class SNMPTCPMgrDisconnectedEventArgs : EventArgs {
  public string RemoteAddress { 
    get { return _RemoteAddress; } 
    set { _RemoteAddress = value; }
  }
  internal string _RemoteAddress;

  public int RemotePort { 
    get { return _RemotePort; } 
    set { _RemotePort = value; }
  }
  internal int _RemotePort;

  public int StatusCode { 
    get { return _StatusCode; } 
    set { _StatusCode = value; }
  }
  internal int _StatusCode;

  public string Description { 
    get { return _Description; } 
    set { _Description = value; }
  }
  internal string _Description;


  private string charset = System.Text.Encoding.Default.WebName;
  public string Charset {
    get { return charset; }
    set { charset = value; }
  }
}

public class SNMPTCPMgrDiscoveryRequestEventArgs : EventArgs {
  public byte[] EngineId { 
    get { return _EngineIdB; } 
    set { _EngineIdB = value; }
  }
  internal byte[] _EngineIdB;

  public int EngineBoots { 
    get { return _EngineBoots; } 
    set { _EngineBoots = value; }
  }
  internal int _EngineBoots;

  public int EngineTime { 
    get { return _EngineTime; } 
    set { _EngineTime = value; }
  }
  internal int _EngineTime;

  public string User { 
    get { return _User; } 
    set { _User = value; }
  }
  internal string _User;

  public int SecurityLevel { 
    get { return _SecurityLevel; } 
    set { _SecurityLevel = value; }
  }
  internal int _SecurityLevel;

  public string SourceAddress { 
    get { return _SourceAddress; } 
    set { _SourceAddress = value; }
  }
  internal string _SourceAddress;

  public int SourcePort { 
    get { return _SourcePort; } 
    set { _SourcePort = value; }
  }
  internal int _SourcePort;

  public bool Respond { 
    get { return _Respond; } 
    set { _Respond = value; }
  }
  internal bool _Respond;


  private string charset = System.Text.Encoding.Default.WebName;
  public string Charset {
    get { return charset; }
    set { charset = value; }
  }
}

public class SNMPTCPMgrDiscoveryResponseEventArgs : EventArgs {
  public byte[] EngineId { 
    get { return _EngineIdB; } 
    set { _EngineIdB = value; }
  }
  internal byte[] _EngineIdB;

  public int EngineBoots { 
    get { return _EngineBoots; } 
    set { _EngineBoots = value; }
  }
  internal int _EngineBoots;

  public int EngineTime { 
    get { return _EngineTime; } 
    set { _EngineTime = value; }
  }
  internal int _EngineTime;

  public string User { 
    get { return _User; } 
    set { _User = value; }
  }
  internal string _User;

  public int SecurityLevel { 
    get { return _SecurityLevel; } 
    set { _SecurityLevel = value; }
  }
  internal int _SecurityLevel;

  public string SourceAddress { 
    get { return _SourceAddress; } 
    set { _SourceAddress = value; }
  }
  internal string _SourceAddress;

  public int SourcePort { 
    get { return _SourcePort; } 
    set { _SourcePort = value; }
  }
  internal int _SourcePort;


  private string charset = System.Text.Encoding.Default.WebName;
  public string Charset {
    get { return charset; }
    set { charset = value; }
  }
}

public class SNMPTCPMgrErrorEventArgs : EventArgs {
  public int ErrorCode { 
    get { return _ErrorCode; } 
    set { _ErrorCode = value; }
  }
  internal int _ErrorCode;

  public string Description { 
    get { return _Description; } 
    set { _Description = value; }
  }
  internal string _Description;


  private string charset = System.Text.Encoding.Default.WebName;
  public string Charset {
    get { return charset; }
    set { charset = value; }
  }
}

public class SNMPTCPMgrHashPasswordEventArgs : EventArgs {
  public string Password { 
    get { return _Password; } 
    set { _Password = value; }
  }
  internal string _Password;

  public int AuthAlgorithm { 
    get { return _AuthAlgorithm; } 
    set { _AuthAlgorithm = value; }
  }
  internal int _AuthAlgorithm;

  public string Hash { 
    get { return _Hash; } 
    set { _Hash = value; }
  }
  internal string _Hash;


  private string charset = System.Text.Encoding.Default.WebName;
  public string Charset {
    get { return charset; }
    set { charset = value; }
  }
}

public class SNMPTCPMgrInformRequestEventArgs : EventArgs {
  public int RequestId { 
    get { return _RequestId; } 
    set { _RequestId = value; }
  }
  internal int _RequestId;

  public int SNMPVersion { 
    get { return _SNMPVersion; } 
    set { _SNMPVersion = value; }
  }
  internal int _SNMPVersion;

  public string Community { 
    get { return _Community; } 
    set { _Community = value; }
  }
  internal string _Community;

  public string User { 
    get { return _User; } 
    set { _User = value; }
  }
  internal string _User;

  public int SecurityLevel { 
    get { return _SecurityLevel; } 
    set { _SecurityLevel = value; }
  }
  internal int _SecurityLevel;

  public string SourceAddress { 
    get { return _SourceAddress; } 
    set { _SourceAddress = value; }
  }
  internal string _SourceAddress;

  public int SourcePort { 
    get { return _SourcePort; } 
    set { _SourcePort = value; }
  }
  internal int _SourcePort;

  public int ErrorIndex { 
    get { return _ErrorIndex; } 
    set { _ErrorIndex = value; }
  }
  internal int _ErrorIndex;

  public int ErrorStatus { 
    get { return _ErrorStatus; } 
    set { _ErrorStatus = value; }
  }
  internal int _ErrorStatus;

  public string ErrorDescription { 
    get { return _ErrorDescription; } 
    set { _ErrorDescription = value; }
  }
  internal string _ErrorDescription;

  public bool Respond { 
    get { return _Respond; } 
    set { _Respond = value; }
  }
  internal bool _Respond;


  private string charset = System.Text.Encoding.Default.WebName;
  public string Charset {
    get { return charset; }
    set { charset = value; }
  }
}

public class SNMPTCPMgrPacketTraceEventArgs : EventArgs {
  public byte[] Packet { 
    get { return _PacketB; } 
    set { _PacketB = value; }
  }
  internal byte[] _PacketB;

  public int Direction { 
    get { return _Direction; } 
    set { _Direction = value; }
  }
  internal int _Direction;

  public string PacketAddress { 
    get { return _PacketAddress; } 
    set { _PacketAddress = value; }
  }
  internal string _PacketAddress;

  public int PacketPort { 
    get { return _PacketPort; } 
    set { _PacketPort = value; }
  }
  internal int _PacketPort;


  private string charset = System.Text.Encoding.Default.WebName;
  public string Charset {
    get { return charset; }
    set { charset = value; }
  }
}

public class SNMPTCPMgrReadyToSendEventArgs : EventArgs {

  private string charset = System.Text.Encoding.Default.WebName;
  public string Charset {
    get { return charset; }
    set { charset = value; }
  }
}

public class SNMPTCPMgrReportEventArgs : EventArgs {
  public int RequestId { 
    get { return _RequestId; } 
    set { _RequestId = value; }
  }
  internal int _RequestId;

  public int SNMPVersion { 
    get { return _SNMPVersion; } 
    set { _SNMPVersion = value; }
  }
  internal int _SNMPVersion;

  public string Community { 
    get { return _Community; } 
    set { _Community = value; }
  }
  internal string _Community;

  public string User { 
    get { return _User; } 
    set { _User = value; }
  }
  internal string _User;

  public int SecurityLevel { 
    get { return _SecurityLevel; } 
    set { _SecurityLevel = value; }
  }
  internal int _SecurityLevel;

  public string SourceAddress { 
    get { return _SourceAddress; } 
    set { _SourceAddress = value; }
  }
  internal string _SourceAddress;

  public int SourcePort { 
    get { return _SourcePort; } 
    set { _SourcePort = value; }
  }
  internal int _SourcePort;

  public int ErrorIndex { 
    get { return _ErrorIndex; } 
    set { _ErrorIndex = value; }
  }
  internal int _ErrorIndex;

  public int ErrorStatus { 
    get { return _ErrorStatus; } 
    set { _ErrorStatus = value; }
  }
  internal int _ErrorStatus;

  public string ErrorDescription { 
    get { return _ErrorDescription; } 
    set { _ErrorDescription = value; }
  }
  internal string _ErrorDescription;


  private string charset = System.Text.Encoding.Default.WebName;
  public string Charset {
    get { return charset; }
    set { charset = value; }
  }
}

public class SNMPTCPMgrResponseEventArgs : EventArgs {
  public int RequestId { 
    get { return _RequestId; } 
    set { _RequestId = value; }
  }
  internal int _RequestId;

  public int SNMPVersion { 
    get { return _SNMPVersion; } 
    set { _SNMPVersion = value; }
  }
  internal int _SNMPVersion;

  public string Community { 
    get { return _Community; } 
    set { _Community = value; }
  }
  internal string _Community;

  public string User { 
    get { return _User; } 
    set { _User = value; }
  }
  internal string _User;

  public int SecurityLevel { 
    get { return _SecurityLevel; } 
    set { _SecurityLevel = value; }
  }
  internal int _SecurityLevel;

  public string SourceAddress { 
    get { return _SourceAddress; } 
    set { _SourceAddress = value; }
  }
  internal string _SourceAddress;

  public int SourcePort { 
    get { return _SourcePort; } 
    set { _SourcePort = value; }
  }
  internal int _SourcePort;

  public int ErrorIndex { 
    get { return _ErrorIndex; } 
    set { _ErrorIndex = value; }
  }
  internal int _ErrorIndex;

  public int ErrorStatus { 
    get { return _ErrorStatus; } 
    set { _ErrorStatus = value; }
  }
  internal int _ErrorStatus;

  public string ErrorDescription { 
    get { return _ErrorDescription; } 
    set { _ErrorDescription = value; }
  }
  internal string _ErrorDescription;


  private string charset = System.Text.Encoding.Default.WebName;
  public string Charset {
    get { return charset; }
    set { charset = value; }
  }
}

public class SNMPTCPMgrSSLClientAuthenticationEventArgs : EventArgs {
  public string RemoteAddress { 
    get { return _RemoteAddress; } 
    set { _RemoteAddress = value; }
  }
  internal string _RemoteAddress;

  public int RemotePort { 
    get { return _RemotePort; } 
    set { _RemotePort = value; }
  }
  internal int _RemotePort;

  public byte[] CertEncoded { 
    get { return _CertEncodedB; } 
    set { _CertEncodedB = value; }
  }
  internal byte[] _CertEncodedB;

  public string CertSubject { 
    get { return _CertSubject; } 
    set { _CertSubject = value; }
  }
  internal string _CertSubject;

  public string CertIssuer { 
    get { return _CertIssuer; } 
    set { _CertIssuer = value; }
  }
  internal string _CertIssuer;

  public string Status { 
    get { return _Status; } 
    set { _Status = value; }
  }
  internal string _Status;

  public bool Accept { 
    get { return _Accept; } 
    set { _Accept = value; }
  }
  internal bool _Accept;


  private string charset = System.Text.Encoding.Default.WebName;
  public string Charset {
    get { return charset; }
    set { charset = value; }
  }
}

public class SNMPTCPMgrSSLServerAuthenticationEventArgs : EventArgs {
  public string RemoteAddress { 
    get { return _RemoteAddress; } 
    set { _RemoteAddress = value; }
  }
  internal string _RemoteAddress;

  public int RemotePort { 
    get { return _RemotePort; } 
    set { _RemotePort = value; }
  }
  internal int _RemotePort;

  public byte[] CertEncoded { 
    get { return _CertEncodedB; } 
    set { _CertEncodedB = value; }
  }
  internal byte[] _CertEncodedB;

  public string CertSubject { 
    get { return _CertSubject; } 
    set { _CertSubject = value; }
  }
  internal string _CertSubject;

  public string CertIssuer { 
    get { return _CertIssuer; } 
    set { _CertIssuer = value; }
  }
  internal string _CertIssuer;

  public string Status { 
    get { return _Status; } 
    set { _Status = value; }
  }
  internal string _Status;

  public bool Accept { 
    get { return _Accept; } 
    set { _Accept = value; }
  }
  internal bool _Accept;


  private string charset = System.Text.Encoding.Default.WebName;
  public string Charset {
    get { return charset; }
    set { charset = value; }
  }
}

public class SNMPTCPMgrSSLStatusEventArgs : EventArgs {
  public string RemoteAddress { 
    get { return _RemoteAddress; } 
    set { _RemoteAddress = value; }
  }
  internal string _RemoteAddress;

  public int RemotePort { 
    get { return _RemotePort; } 
    set { _RemotePort = value; }
  }
  internal int _RemotePort;

  public string Message { 
    get { return _Message; } 
    set { _Message = value; }
  }
  internal string _Message;


  private string charset = System.Text.Encoding.Default.WebName;
  public string Charset {
    get { return charset; }
    set { charset = value; }
  }
}

public class SNMPTCPMgrTrapEventArgs : EventArgs {
  public int RequestId { 
    get { return _RequestId; } 
    set { _RequestId = value; }
  }
  internal int _RequestId;

  public int SNMPVersion { 
    get { return _SNMPVersion; } 
    set { _SNMPVersion = value; }
  }
  internal int _SNMPVersion;

  public string Community { 
    get { return _Community; } 
    set { _Community = value; }
  }
  internal string _Community;

  public string User { 
    get { return _User; } 
    set { _User = value; }
  }
  internal string _User;

  public int SecurityLevel { 
    get { return _SecurityLevel; } 
    set { _SecurityLevel = value; }
  }
  internal int _SecurityLevel;

  public string TrapOID { 
    get { return _TrapOID; } 
    set { _TrapOID = value; }
  }
  internal string _TrapOID;

  public long TimeStamp { 
    get { return _TimeStamp; } 
    set { _TimeStamp = value; }
  }
  internal long _TimeStamp;

  public string SourceAddress { 
    get { return _SourceAddress; } 
    set { _SourceAddress = value; }
  }
  internal string _SourceAddress;

  public int SourcePort { 
    get { return _SourcePort; } 
    set { _SourcePort = value; }
  }
  internal int _SourcePort;


  private string charset = System.Text.Encoding.Default.WebName;
  public string Charset {
    get { return charset; }
    set { charset = value; }
  }
}
}
