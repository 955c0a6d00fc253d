/*
 * Holds SFTP-wide settings: fixed message texts and block-size limits, plus static fields that
 * every caller in the process shares. The flag and the outbound block size are public and
 * writable, so a change applies to all later users. The counter changes only through TickCounter.
 */
using System;

namespace SBSftp
{  
  public static class __Global
  {
    /// <summary>
    /// Per its message text, a new size smaller than the current one is refused.
    /// </summary>
    public const String SResizeNotSupported = "New file size must be greater or equal than its current size";
    public const Int32 SFTP_OPTIMAL_UPLOAD_BLOCK_SIZE      = 32512;
    public const Int32 SFTP_MAX_DOWNLOAD_BLOCK_SIZE        = 8388352;
    /// <summary>
    /// The optimal download size, 2096896, stays below the 8388352 maximum.
    /// </summary>
    public const Int32 SFTP_OPTIMAL_DOWNLOAD_BLOCK_SIZE    = 2096896;
    public const String SErrorUnsupportedVersion = "Unsupported Protocol Version";
    public const String SErrorInvalidPacket = "Invalid Packet";
    public const String SErrorTunnelError = "Tunnel Error";
    public const String SErrorConnectionClosed = "Connection closed by lower level protocol";
    public const String SErrorInvalidRequestID = "Invalid request id";
    public const String SNotInSyncMode = "SFTP Client is not in synchronous mode";
    public const String SNotConnected = "SFTP component not connected";
    public const String SRemovalAlreadyInProgress = "Removal is already in progress";
    public const String SFailedToRemoveFiles = "Failed to remove files:\r\n";
    public const String SNotATextHandle = "The supplied handle is not a text file handle";

    //Set to true to disable SFTP packet fragmentation
    public static bool G_DisablePacketFragmentation = true;

    /// <summary>
    /// Allows to control the size of outbound data packets.
    /// </summary>
    public static Int32 G_DefOutboundBlockSize = 65536;

    /// <summary>
    /// Starts at zero and rises by one on each TickCounter call.
    /// </summary>
    internal static long G_TickCounter = 0;
    internal static void TickCounter() { G_TickCounter++; }
  }
}
