// Written from its callers: the delegate ConnectionInfoData.UpdateCallback is (absent from every file); its
// handlers refresh the byte totals and the close reason in place.
namespace Core {
    public delegate void ConnectionStatsEvent(object sender, ref long bytesSent, ref long bytesReceived, ref string closeReason);
}
