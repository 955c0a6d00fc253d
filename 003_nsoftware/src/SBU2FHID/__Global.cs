/*
 * Frames commands into fixed-size HID reports for U2FHID security-key devices and reassembles
 * their replies. U2FHIDEnumerateDevices picks out matching devices. U2FHIDInit sends a random
 * nonce on the all-ones channel and reads back a 32-bit value plus version and capability bytes.
 * Every command wrapper (message, ping, wink, lock, sync) goes through U2FHIDSendCmd. It writes
 * one initial report and any continuation reports, then reads until a reply for the same channel
 * arrives. Failures are raised as EElU2FHIDError or its protocol-error and transaction-aborted
 * subclasses, which carry the SB_U2FHID_ERROR_* codes.
 */
namespace SBU2FHID {
  using System; 
  using SBHID; 
  using SBRandom; 
  using SBBufferUtils; 
  using SBStrUtils; 
  using SBUtils;

  public class __Global {
    /// <summary>
    /// Each SB_U2FHID_ERROR_* code is this facility plus ERROR_U2FHID_ERROR_FLAG plus a small
    /// index: 155648 + 2048 + 1 = 157697 for DEVICE_NOT_OPEN, up to index 20 for
    /// DEVICE_REPORTED_ERROR.
    /// </summary>
    public const int ERROR_FACILITY_U2FHID = 155648;
    public const int ERROR_U2FHID_ERROR_FLAG = 2048;
    public const int SB_U2FHID_ERROR_DEVICE_NOT_OPEN = 157697;
    public const int SB_U2FHID_ERROR_TRANSACTION_ABORTED = 157698;
    public const int SB_U2FHID_ERROR_INVALID_INPUT_REPORT_SIZE = 157699;
    public const int SB_U2FHID_ERROR_INVALID_OUTPUT_REPORT_SIZE = 157700;
    public const int SB_U2FHID_ERROR_INVALID_DATA = 157701;
    public const int SB_U2FHID_ERROR_INPUT_DATA_TOO_LARGE = 157702;
    public const int SB_U2FHID_ERROR_OUTPUT_DATA_TOO_LARGE = 157703;
    public const int SB_U2FHID_ERROR_READ_FAILED = 157704;
    public const int SB_U2FHID_ERROR_WRITE_FAILED = 157705;
    public const int SB_U2FHID_ERROR_INVALID_CHANNEL_ID = 157706;
    public const int SB_U2FHID_ERROR_INVALID_SEQUENCE_NUMBER = 157707;
    public const int SB_U2FHID_ERROR_INVALID_COMMAND_RECEIVED = 157708;
    public const int SB_U2FHID_ERROR_ERROR_COMMAND_INVALID_DATA_RECEIVED = 157709;
    public const int SB_U2FHID_ERROR_INIT_COMMAND_INVALID_DATA_RECEIVED = 157710;
    public const int SB_U2FHID_ERROR_INIT_COMMAND_INVALID_NONCE_RECEIVED = 157711;
    public const int SB_U2FHID_ERROR_PING_COMMAND_INVALID_DATA_RECEIVED = 157712;
    public const int SB_U2FHID_ERROR_SYNC_COMMAND_INVALID_NONCE_RECEIVED = 157713;
    public const int SB_U2FHID_ERROR_WINK_COMMAND_UNEXPECTED_DATA_RECEIVED = 157714;
    public const int SB_U2FHID_ERROR_LOCK_COMMAND_UNEXPECTED_DATA_RECEIVED = 157715;
    public const int SB_U2FHID_ERROR_DEVICE_REPORTED_ERROR = 157716;
    /// <summary>
    /// U2FHIDEnumerateDevices keeps a device only if both its usage page and its usage match
    /// FIDO_USAGE_PAGE and FIDO_USAGE_U2FHID.
    /// </summary>
    public const ushort FIDO_USAGE_PAGE = 61904;
    public const ushort FIDO_USAGE_U2FHID = 1;
    public const ushort FIDO_USAGE_DATA_IN = 32;
    public const ushort FIDO_USAGE_DATA_OUT = 33;
    public const int U2FHID_CAPFLAG_WINK = 1;
    public const int U2FHID_IF_VERSION = 2;
    public const int U2FHID_TRANS_TIMEOUT = 3000;
    /// <summary>
    /// Error codes a device can return in an error reply; GetErrorDescription's case labels use the
    /// same values.
    /// </summary>
    public const int U2FHID_ERROR_NONE = 0;
    public const int U2FHID_ERROR_INVALID_CMD = 1;
    public const int U2FHID_ERROR_INVALID_PAR = 2;
    public const int U2FHID_ERROR_INVALID_LEN = 3;
    public const int U2FHID_ERROR_INVALID_SEQ = 4;
    public const int U2FHID_ERROR_MSG_TIMEOUT = 5;
    public const int U2FHID_ERROR_CHANNEL_BUSY = 6;
    public const int U2FHID_ERROR_LOCK_REQUIRED = 10;
    public const int U2FHID_ERROR_SYNC_FAIL = 11;
    public const int U2FHID_ERROR_OTHER = 127;

    /// <summary>
    /// Maps a device-reported error byte to text; any code without a case, such as 7, yields the
    /// generic text with its decimal value appended.
    /// </summary>
    internal static string GetErrorDescription(byte code) {
        switch (code) {
          case 0x01: return "The command in the request is invalid";
          case 0x02: return "The parameter(s) in the request is invalid";
          case 0x03: return "The length field (BCNT) is invalid for the request";
          case 0x04: return "The sequence does not match expected value";
          case 0x05: return "The message has timed out";
          case 0x06: return "The device is busy for the requesting channel";
          case 0x0a: return "Command requires channel lock";
          case 0x0b: return "SYNC command failed";
          case U2FHID_ERROR_OTHER: return "Unspecified U2FHID error";
          default: return "U2FHID error, code: " + SBStrUtils.__Global.IntToStr(code);
        }
    }
    public static TElHIDDeviceInfoList U2FHIDEnumerateDevices() {
      TElHIDDeviceInfoList x = SBHID.__Global.HIDEnumerateDevices();
      // The index advances only when an entry is kept, because Delete shifts the following entries
      // down into slot i.
      for(int i = 0; i < x.Count; ) {
        TElHIDDeviceInfo info = x[i] as TElHIDDeviceInfo;
        if((info.UsagePage != FIDO_USAGE_PAGE) || (info.Usage != FIDO_USAGE_U2FHID)) {
          x.Delete(i);
        } else {
          i ++;
        }
      }
      return x;
    }

    /// <summary>
    /// Fills the five ref bytes from the reply and returns the big-endian DWORD at reply offsets 8
    /// to 11.
    /// </summary>
    public static UInt32 U2FHIDInit(TElHIDDevice Device, ref Byte VersionInterface, ref Byte VersionMajor,
      ref Byte VersionMinor, ref Byte VersionBuild, ref Byte CapFlags) {
      Byte[] nonce = null;
      SBUtils.__Global.SetLength(ref nonce, 8);
      SBRandom.__Global.SBRndGenerate(ref nonce, (nonce == null ? 0 : nonce.Length));
      // Sent on channel 0xffffffff with the 8-byte nonce as payload.
      Byte[] res = U2FHIDSendCmd(Device, 0xffffffff, unchecked((Byte)0x86), nonce, 0, (nonce == null ? 0 : nonce.Length));
      // 17 bytes are needed: an 8-byte nonce echo, a 4-byte value, then the interface, major,
      // minor and build version bytes and the capability flags.
      if ((res == null ? 0 : res.Length) < 17) {
        throw new EElU2FHIDError(SB_U2FHID_ERROR_INIT_COMMAND_INVALID_DATA_RECEIVED, "Invalid data received for init command");
      }      
      // The first 8 reply bytes must equal the nonce just sent, which ties the reply to this
      // request.
      if(!SBBufferUtils.__Global.CompareMem(nonce, 0, res, 0, 8)) {
        throw new EElU2FHIDError(SB_U2FHID_ERROR_INIT_COMMAND_INVALID_NONCE_RECEIVED, "Invalid nonce received for init command");
      }
      UInt32 x = SBBufferUtils.__Global.GetDWordFromByteArrayBE(res, 8);
      VersionInterface = res[12]; 
      VersionMajor     = res[13]; 
      VersionMinor     = res[14]; 
      VersionBuild     = res[15];
      CapFlags         = res[16];      
      return x;
    }    
    
    /// <summary>
    /// Sends Count bytes of Data starting at StartIndex as one command on channel CID and returns
    /// the reply payload. Each report starts with report ID 0 at byte 0 and the big-endian CID at
    /// bytes 1 to 4. The first report has the command at byte 5, a big-endian length at 6 to 7 and
    /// up to 57 payload bytes from byte 8. Continuation reports have a sequence number at byte 5
    /// and up to 59 payload bytes from byte 6.
    /// </summary>
    public static Byte[] U2FHIDSendCmd(TElHIDDevice Device, UInt32 CID, Byte Cmd, Byte[] Data, int StartIndex, int Count) {
      Byte[] buffer = null;
      Byte[] x = default(Byte[]);
      SBUtils.__Global.SetLength(ref x, 0);
      if (Device == null) {
        throw new EElU2FHIDError(SB_U2FHID_ERROR_DEVICE_NOT_OPEN, "Device not opened");
      }
      // Both report sizes must hold the report ID plus a 64-byte packet, since the fixed offsets
      // above reach byte 64.
      if(Device.Info.InputReportByteLength < 65) {
        throw new EElU2FHIDError(SB_U2FHID_ERROR_INVALID_INPUT_REPORT_SIZE, "Invalid input report size");
      }
      if(Device.Info.OutputReportByteLength < 65) {
        throw new EElU2FHIDError(SB_U2FHID_ERROR_INVALID_OUTPUT_REPORT_SIZE, "Invalid output report size");
      }
      if(Count > ((Data == null ? 0 : Data.Length) - StartIndex)) {
        throw new EElU2FHIDError(SB_U2FHID_ERROR_INVALID_DATA, "Invalid data");
      }
      // 7609 bytes is the most that fits in one initial report (57) plus 128 continuations (59
      // each), matching sequence numbers 0 to 127.
      if(Count > 57 + 59 * 128) {
        throw new EElU2FHIDError(SB_U2FHID_ERROR_INPUT_DATA_TOO_LARGE, "Input data too large");
      }
      // Write reports are sized from InputReportByteLength and the tail of each is zero-filled, so
      // the device always gets full-length reports.
      SBUtils.__Global.SetLength(ref buffer, (int) Device.Info.InputReportByteLength);
      int idx = 0;
      int cseq = 0;
      int size;
      // A do-while, so an empty payload still sends one initial report with length 0. Example,
      // Count = 100: the first report carries 57 bytes, and continuation 0 carries the remaining
      // 43.
      do {
        buffer[0] = 0;
        SBBufferUtils.__Global.WriteDWordToByteArrayBE(CID, buffer, 1);
        if(idx == 0) {
          buffer[5] = Cmd;
          SBBufferUtils.__Global.WriteWordToByteArrayBE(((UInt16) Count), buffer, 6);
          // 59 - 2 = 57, because the two length bytes take room from the initial report's 59
          // payload bytes.
          size = (int) SBUtils.__Global.Min((long)(Count - idx), 59L - 2);
          SBBufferUtils.__Global.SBMove(Data, StartIndex + idx, buffer, 8, size);
          if((8 + size) < (buffer == null ? 0 : buffer.Length)) {
            SBBufferUtils.__Global.ZeroBytes(buffer, 8 + size, (buffer == null ? 0 : buffer.Length) - 8 - size);
          }
        } else {
          // Sequence numbers start at 0 for the first continuation and rise by one per report.
          buffer[5] = unchecked((Byte)(cseq ++));
          size = (int) SBUtils.__Global.Min((long)(Count - idx), 59L);
          SBBufferUtils.__Global.SBMove(Data, StartIndex + idx, buffer, 6, size);
          if((6 + size) < (buffer == null ? 0 : buffer.Length)) {
            SBBufferUtils.__Global.ZeroBytes(buffer, 6 + size, (buffer == null ? 0 : buffer.Length) - 6 - size);  
          }
        }    
        idx += size;
        // A short write aborts the whole command; reports already written are not undone.
        size = Device.Write(buffer, 0, (buffer == null ? 0 : buffer.Length));
        if(size != (buffer == null ? 0 : buffer.Length)) {
          throw new EElU2FHIDError(SB_U2FHID_ERROR_WRITE_FAILED, "Failed to write data to a device " + SBStrUtils.__Global.IntToStr(size));
        }
      } while(Count > idx);
      // Reply reports reuse the buffer, resized to OutputReportByteLength, and a read must fill it
      // exactly.
      SBUtils.__Global.SetLength(ref buffer, (int) Device.Info.OutputReportByteLength);
      // Reports for other channels are read and dropped until one carries this CID.
      do {
        size = Device.Read(buffer, 0, (buffer == null ? 0 : buffer.Length));
        if(size != (buffer == null ? 0 : buffer.Length)) {
          throw new EElU2FHIDError(SB_U2FHID_ERROR_READ_FAILED, "Failed to read data from a device");
        }  
      } while(SBBufferUtils.__Global.GetDWordFromByteArrayBE(buffer, 1) != CID);
      // A command byte other than the one sent is never treated as payload. An error reply must
      // declare length 1, and its code at byte 8 becomes an EElU2FHIDProtocolError. For
      // U2FHIDSync, whose own command is 0xbc, a matching reply passes this check, so the abort
      // branch does not apply.
      if(buffer[5] != Cmd) {
        if(buffer[5] == 0xbf) {
          size = SBBufferUtils.__Global.GetWordFromByteArrayBE(buffer, 6);
          if(size != 1) {
            throw new EElU2FHIDError(SB_U2FHID_ERROR_ERROR_COMMAND_INVALID_DATA_RECEIVED, "Invalid data received for error command");            
          }          
          throw new EElU2FHIDProtocolError(SB_U2FHID_ERROR_DEVICE_REPORTED_ERROR, buffer[8], GetErrorDescription(buffer[8]));
        } else if(buffer[5] == 0xbc) {          
          throw new EElU2FHIDTransactionAbortedError(SB_U2FHID_ERROR_TRANSACTION_ABORTED, "Transaction aborted");
        }
        throw new EElU2FHIDError(SB_U2FHID_ERROR_INVALID_COMMAND_RECEIVED, "Invalid command received");
      }
      // The declared reply length is capped at the same 7609-byte maximum as requests.
      size = SBBufferUtils.__Global.GetWordFromByteArrayBE(buffer, 6);
      if(size > 57 + 59 * 128) {
        throw new EElU2FHIDError(SB_U2FHID_ERROR_OUTPUT_DATA_TOO_LARGE, "Output data too large");
      }
      SBUtils.__Global.SetLength(ref x, size);      
      // Up to 57 bytes come from the initial reply report. A declared length of 0 returns an empty
      // array without further reads.
      size = (int) SBUtils.__Global.Min((long)(x == null ? 0 : x.Length), 57L);
      SBBufferUtils.__Global.SBMove(buffer, 7 + 1, x, 0, size);
      idx = size;
      cseq = 0;
      while((x == null ? 0 : x.Length) > idx) {
        size = Device.Read(buffer, 0, (buffer == null ? 0 : buffer.Length));
        if(size != (buffer == null ? 0 : buffer.Length)) {
          throw new EElU2FHIDError(SB_U2FHID_ERROR_READ_FAILED, "Failed to read data from a device");
        }          
        // Continuation reports for other channels are skipped and do not advance the expected
        // sequence number.
        if(SBBufferUtils.__Global.GetDWordFromByteArrayBE(buffer, 1) != CID) {
          continue;
        }        
        // Sequence numbers must arrive in order from 0; any gap or repeat fails the command
        // instead of being reordered.
        if(buffer[5] != cseq) {
          throw new EElU2FHIDError(SB_U2FHID_ERROR_INVALID_SEQUENCE_NUMBER, "Invalid sequence number");
        }
        cseq ++;
        size = (int) SBUtils.__Global.Min((long)((x == null ? 0 : x.Length) - idx), 59L);
        SBBufferUtils.__Global.SBMove(buffer, 6, x, idx, size);
        idx += size;
      }
      return x;
    }

    /// <summary>
    /// Sends Data as a message command (0x83) and returns the raw reply payload without further
    /// checks.
    /// </summary>
    public static Byte[] U2FHIDMessage(TElHIDDevice Device, UInt32 CID, Byte[] Data, int StartIndex, int Count) {
      return U2FHIDSendCmd(Device, CID, unchecked((Byte)0x83), Data, StartIndex, Count);
    }
    
    /// <summary>
    /// The device must echo Data byte for byte; a null Data sends an empty payload.
    /// </summary>
    public static void U2FHIDPing(TElHIDDevice Device, UInt32 CID, Byte[] Data) {
      Byte[] res = U2FHIDSendCmd(Device, CID, unchecked((Byte)0x81), Data, 0, (Data == null ? 0 : Data.Length));
      if(!SBBufferUtils.__Global.CompareMem(Data, res)) {
        throw new EElU2FHIDError(SB_U2FHID_ERROR_PING_COMMAND_INVALID_DATA_RECEIVED, "Invalid data received for ping command");
      }      
    }
    
    /// <summary>
    /// Sends no payload, and the reply must also be empty.
    /// </summary>
    public static void U2FHIDWink(TElHIDDevice Device, UInt32 CID) {
      Byte[] res = U2FHIDSendCmd(Device, CID, unchecked((Byte)0x88), SBUtils.__Global.EmptyArray(), 0, 0);      
      if((res == null ? 0 : res.Length) != 0) {
        throw new EElU2FHIDError(SB_U2FHID_ERROR_WINK_COMMAND_UNEXPECTED_DATA_RECEIVED, "Unexpected data received for wink command");
      }      
    }

    public static void U2FHIDLock(TElHIDDevice Device, UInt32 CID, int LockTime) {
      // LockTime is divided by 1000 and truncated to one byte, so 2500 sends 2.
      Byte[] data = SBBufferUtils.__Global.GetByteArrayFromByte(unchecked((Byte)(LockTime / 1000)));      
      Byte[] res = U2FHIDSendCmd(Device, CID, unchecked((Byte)0x84), data, 0, (data == null ? 0 : data.Length));
      if((res == null ? 0 : res.Length) != 0) {
        throw new EElU2FHIDError(SB_U2FHID_ERROR_LOCK_COMMAND_UNEXPECTED_DATA_RECEIVED, "Unexpected data received for lock command");
      }      
    }
    
    /// <summary>
    /// Uses the same echo check as ping, but with a fresh 1-byte random nonce and command 0xbc.
    /// </summary>
    public static void U2FHIDSync(TElHIDDevice Device, UInt32 CID) {
      Byte[] nonce = null;
      SBUtils.__Global.SetLength(ref nonce, 1);
      SBRandom.__Global.SBRndGenerate(ref nonce, (nonce == null ? 0 : nonce.Length));
      Byte[] res = U2FHIDSendCmd(Device, CID, unchecked((Byte)0xbc), nonce, 0, (nonce == null ? 0 : nonce.Length));
      if(!SBBufferUtils.__Global.CompareMem(nonce, res)) {
        throw new EElU2FHIDError(SB_U2FHID_ERROR_SYNC_COMMAND_INVALID_NONCE_RECEIVED, "Invalid nonce received for sync command");
      }      
    }

  }
}
