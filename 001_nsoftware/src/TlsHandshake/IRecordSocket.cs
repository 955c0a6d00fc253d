namespace TlsHandshake {
  /// <summary>
  /// Marks a component that owns a record-oriented socket channel (TCPClient). Nothing is called
  /// through it; the channel raises its events through ILineEvents and ISslEvents.
  /// </summary>
  public interface IRecordSocket {
  }
}
