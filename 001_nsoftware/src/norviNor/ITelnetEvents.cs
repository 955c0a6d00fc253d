/*
 * Declares connection, data, error and readiness callbacks, five callbacks that each take a single
 * int, and a callback for a sub-option buffer.
 */
using System;

namespace norviNor {
  /// <summary>
  /// Option-negotiation event contract that inherits the secure-channel events of ISslClientEvents.
  /// </summary>
  internal interface ITelnetEvents : ISslClientEvents {
    void FireCommand(int command);
    void FireConnected(int statusCode,String Description);
    void FireConnectionStatus(String connectionEvent,int statusCode,String Description);
    void FireDataIn(byte[] buffer);
    void FireDisconnected(int statusCode,String Description);
    void FireDo(int command);
    void FireDont(int command);
    void FireError(int errorCode,String Description);
    void FireReadyToSend();
    /// <summary>
    /// FireSubOption and FireDataIn take a whole byte array with no offset or length, unlike the
    /// slice-taking callbacks elsewhere in this namespace.
    /// </summary>
    void FireSubOption(byte[] buffer);
    void FireWill(int command);
    void FireWont(int command);
  }
}
