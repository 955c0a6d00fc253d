namespace ibe160C {
  // OFTP events an OFTP server engine (OftpServerEngine) raises on the component that owns it.
  internal interface Pn {
    void FireAcceptConnection(string connectionId, string clientSSIDCode, string clientPassword, int clientVersion, int[] serverVersion, bool[] accept, int[] errorCode, string[] errorDescription);
    void FireAcceptFile(string connectionId, string virtualFileName, string virtualFileDate, string destination, string originator, bool[] accept, string[] filename, bool[] overwrite, int[] errorCode, string[] errorDescription);
    void FireCertificateReceived(string connectionId, string certificateFileName, int certificateExchangeType);
    void FireEndResponse(string connectionId, string virtualFileName, string virtualFileDate, string destination, string originator, string creator, int reasonCode, string reasonText, string[] fileHash, string signature, int direction);
    void FireEndTransfer(string connectionId, int direction, string localFile, string virtualFileName, string virtualFileDate, string destination, string originator, int reasonCode, string reasonText, long fileSize, string fileHash, bool[] sendEndResponse);
    void FirePITrail(string connectionId, int direction, byte[] data, int commandId, string commandDescription);
    void FireReadyToSend(string connectionId);
    void FireStartTransfer(string connectionId, int direction, string[] localFile, string virtualFileName, string virtualFileDate, string destination, string originator);
    void FireTransfer(string connectionId, int direction, string localFile, string virtualFileName, string virtualFileDate, string destination, string originator, long bytesTransferred, byte[] text);
  }
}
