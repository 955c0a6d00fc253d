/*
 * Declares transfer, header, log, progress and error callbacks over ISslClientEvents.
 * IStorageEvents and IFragmentedStorageEvents both build on this contract.
 */
using System;

namespace norviNor {
  /// <summary>
  /// Transfer event contract that inherits ISslClientEvents.
  /// </summary>
  internal interface IRestTransferEvents : ISslClientEvents {
    void FireEndTransfer(int direction);
    void FireError(int errorCode,String Description);
    void FireHeader(String field,String value);
    void FireLog(int logLevel,String message,String logType);
    /// <summary>
    /// Byte counts are longs, so totals above int.MaxValue fit without overflow.
    /// </summary>
    void FireProgress(int param1,long bytesTransferred,long totalBytes,int percentDone);
    void FireStartTransfer(int direction);
    void FireTransfer(int direction,long bytesTransferred,int percentDone,byte[] text);
  }
}
