/*
 * Drives a U2F authenticator over HID on behalf of the base device class. OpenHID opens a device
 * path, obtains a channel ID plus version and capability bytes, and requires the device to report
 * the version string U2F_V2. Registration, authentication and key-recognition requests are built
 * as U2F message frames and exchanged through U2FHIDMessage on the stored channel. The status read
 * from each response decides between success, retry and failure. The open HID device and its
 * channel ID are state shared by every command, so the public commands throw when no device is
 * open. Close releases the device and is also called by Destroy and at the start of OpenHID.
 */
using System;
using System.ComponentModel;

namespace SBU2FClient
{
	[ToolboxItem(false)]
	public class TElU2FHIDDevice : TElU2FDevice
	{
		protected internal SBHID.TElHIDDevice FHIDDevice;
		/// <summary>
		/// Channel ID returned by U2FHIDInit in OpenHID and passed with every later HID call.
		/// </summary>
		protected internal uint FCID;
		protected internal string FU2FVersion;
		/// <summary>
		/// Capability bits from init; bit 0x01 gates both Wink and automatic winking.
		/// </summary>
		protected internal byte FCapFlags;
		protected internal byte FVersionInterface;
		protected internal byte FVersionMajor;
		protected internal byte FVersionMinor;
		protected internal byte FVersionBuild;
		protected internal bool FAutoWink;
		/// <summary>
		/// Sends the key handle with empty client data and returns true only when the response
		/// status is 27013; any other status, 0x9000 included, yields false.
		/// </summary>
		protected internal override bool RecognizesKey(byte[] KeyHandle, string ApplicationID)
		{
			bool result = false;
			var Request = SBU2FCommon.__Global.U2FFormatAuthRequestMessage(SBUtils.__Global.EmptyArray(), SBStrUtils.__Global.StrToUTF8(ApplicationID), KeyHandle);
			var RequestFrame = SBU2FCommon.__Global.U2FFormatRequestMessageFrame(2, 7, 0, Request, 0, Request is null ? 0 : Request.Length);
			var ResponceMessage = SBU2FHID.__Global.U2FHIDMessage(FHIDDevice, FCID, RequestFrame, 0, RequestFrame is null ? 0 : RequestFrame.Length);
			var Status = SBU2FCommon.__Global.U2FGetStatusCodeFromResponseMessageFrame(ResponceMessage, 0, ResponceMessage is null ? 0 : ResponceMessage.Length);
			if (Status == 27013)
				result = true;
			else
				result = false;
			return result;
		}

		protected internal override byte[] RegisterUser(string JSONClientData, string ApplicationID, int RetryIterations, int RetryInterval)
		{
			byte[] result = null;
			SBUtils.__Global.CheckLicenseKey();
			// Registration is refused when a license key is set but package 1 is not included in
			// it.
			if ((SBUtils.__Global.SwSLicenseKeySet() && SBUtils.__Global.SwSPackageIncluded(1) != true))
				throw new SBBaseClasses.EElLicenseError("Your SecureBlackbox license key doesn't enable the requested functionality. Please check if you have a license for the components that you are trying to use.");
			var @params = SBU2FCommon.__Global.U2FFormatRegistrationRequestMessage(SBStrUtils.__Global.StrToUTF8(JSONClientData), SBStrUtils.__Global.StrToUTF8(ApplicationID));
			var requestFrame = SBU2FCommon.__Global.U2FFormatRequestMessageFrame(1, 0, 0, @params, 0, @params is null ? 0 : @params.Length);
			// Winks only if AutoWink is on and the capability bit is set, so Wink's own capability
			// check cannot throw here.
			if (FAutoWink && (FCapFlags & 0x01) != 0)
				Wink();
			int attempts = 0;
			ushort status;
			// Resends until the status is 0x9000. Status 27013 is retried after sleeping
			// RetryInterval ms, and any other status throws. With RetryIterations = 2, three 27013
			// replies mean three sends, and the third one throws, so at most RetryIterations + 1
			// requests are sent; a negative count allows no retry.
			while (true)
			{
				result = SBU2FHID.__Global.U2FHIDMessage(FHIDDevice, FCID, requestFrame, 0, requestFrame is null ? 0 : requestFrame.Length);
				status = SBU2FCommon.__Global.U2FGetStatusCodeFromResponseMessageFrame(result, 0, result is null ? 0 : result.Length);
				if (status == 0x9000)
					break;
				attempts++;
				if (status == 27013 && attempts <= RetryIterations)
				{
					System.Threading.Thread.Sleep(RetryInterval);
				}
				else
					throw new SBU2FCommon.EElU2FProtocolError(141828, status, SBU2FCommon.__Global.U2FStatusCodeToMessage(status));
			}
			byte[] resp = default;
			// Returns the response without its last two bytes, so a 75-byte reply yields 73 bytes.
			SBUtils.__Global.SetLength(ref resp, (result is null ? 0 : result.Length) - 2);
			SBBufferUtils.__Global.SBMove(result, 0, resp, 0, resp is null ? 0 : resp.Length);
			return resp;
		}

		protected internal override byte[] AuthenticateUser(string JSONClientData, string ApplicationID, byte[] KeyHandle, int RetryIterations, int RetryInterval)
		{
			byte[] result = null;
			// Follows the same send, retry and trim flow as RegisterUser, but the frame also
			// carries KeyHandle and no license check is made.
			var @params = SBU2FCommon.__Global.U2FFormatAuthRequestMessage(SBStrUtils.__Global.StrToUTF8(JSONClientData), SBStrUtils.__Global.StrToUTF8(ApplicationID), KeyHandle);
			var requestFrame = SBU2FCommon.__Global.U2FFormatRequestMessageFrame(2, 3, 0, @params, 0, @params is null ? 0 : @params.Length);
			if (FAutoWink && (FCapFlags & 0x01) != 0)
				Wink();
			int attempts = 0;
			ushort status;
			while (true)
			{
				result = SBU2FHID.__Global.U2FHIDMessage(FHIDDevice, FCID, requestFrame, 0, requestFrame is null ? 0 : requestFrame.Length);
				status = SBU2FCommon.__Global.U2FGetStatusCodeFromResponseMessageFrame(result, 0, result is null ? 0 : result.Length);
				if (status == 0x9000)
					break;
				attempts++;
				if (status == 27013 && attempts <= RetryIterations)
				{
					System.Threading.Thread.Sleep(RetryInterval);
				}
				else
					throw new SBU2FCommon.EElU2FProtocolError(141828, status, SBU2FCommon.__Global.U2FStatusCodeToMessage(status));
			}
			byte[] resp = default;
			SBUtils.__Global.SetLength(ref resp, (result is null ? 0 : result.Length) - 2);
			SBBufferUtils.__Global.SBMove(result, 0, resp, 0, resp is null ? 0 : resp.Length);
			return resp;
		}

		protected internal void OpenHID(string DevicePath)
		{
			// Any device already open is released before a new one replaces the field.
			Close();
			FHIDDevice = new SBHID.TElHIDDevice();
			try
			{
				FHIDDevice.Open(DevicePath);
				// Fills the version and capability fields by ref; they keep these values even if a
				// later step in the try block throws.
				FCID = SBU2FHID.__Global.U2FHIDInit(FHIDDevice, ref FVersionInterface, ref FVersionMajor, ref FVersionMinor, ref FVersionBuild, ref FCapFlags);
				var ver = SBU2FCommon.__Global.U2FFormatRequestMessageFrame(3, 0, 0, SBUtils.__Global.EmptyArray(), 0, 0);
				var respMsg = SBU2FHID.__Global.U2FHIDMessage(FHIDDevice, FCID, ver, 0, ver is null ? 0 : ver.Length);
				ushort version = SBU2FCommon.__Global.U2FGetStatusCodeFromResponseMessageFrame(respMsg, 0, respMsg is null ? 0 : respMsg.Length);
				if (version != 0x9000)
					throw new SBU2FCommon.EElU2FProtocolError(141828, version, SBU2FCommon.__Global.U2FStatusCodeToMessage(version));
				// The version text is the response minus its two trailing bytes.
				FU2FVersion = SBUtils.__Global.StringOfBytes(respMsg, 0, (respMsg is null ? 0 : respMsg.Length) - 2);
				if (FU2FVersion != "U2F_V2")
					throw new SBU2FCommon.EElU2FError(141832, "Unsupported U2F protocol version: {0}", FU2FVersion);
			}
			catch (Exception)
			{
				// FreeAndNil takes a ref object, so the field is routed through a local and
				// written back before the exception is rethrown.
				object device = FHIDDevice;
				SBUtils.__Global.FreeAndNil(ref device);
				FHIDDevice = (SBHID.TElHIDDevice)device;
				throw;
			}
		}

		protected internal override void Close()
		{
			if (FHIDDevice != null)
			{
				// Same ref-object round trip as in OpenHID; when no device is open, Close does
				// nothing.
				object device = FHIDDevice;
				SBUtils.__Global.FreeAndNil(ref device);
				FHIDDevice = (SBHID.TElHIDDevice)device;
			}
		}

		public TElU2FHIDDevice() : base()
		{
			FHIDDevice = null;
			FAutoWink = true;
		}

		public override void Destroy()
		{
			Close();
			base.Destroy();
		}

		public void Lock(int TimePeriod)
		{
			if (FHIDDevice is null)
				throw new SBU2FCommon.EElU2FError(141825, "Device not opened");
			// Lock time must lie in 0 to 30000 inclusive; Unlock passes 0.
			if (TimePeriod < 0 || TimePeriod > 30000)
				throw new SBU2FCommon.EElU2FError(141827, "Invalid lock time");
			SBU2FHID.__Global.U2FHIDLock(FHIDDevice, FCID, TimePeriod);
		}

		public void Unlock()
		{
			Lock(0);
		}

		public void Ping(byte[] Data)
		{
			if (FHIDDevice is null)
				throw new SBU2FCommon.EElU2FError(141825, "Device not opened");
			SBU2FHID.__Global.U2FHIDPing(FHIDDevice, FCID, Data);
		}

		public void Sync()
		{
			if (FHIDDevice is null)
				throw new SBU2FCommon.EElU2FError(141825, "Device not opened");
			SBU2FHID.__Global.U2FHIDSync(FHIDDevice, FCID);
		}

		public void Wink()
		{
			if (FHIDDevice is null)
				throw new SBU2FCommon.EElU2FError(141825, "Device not opened");
			// Wink requires capability bit 0x01 and throws otherwise, even when called directly.
			if ((FCapFlags & 0x01) == 0)
				throw new SBU2FCommon.EElU2FError(141826, "Wink command not supported by the device");
			SBU2FHID.__Global.U2FHIDWink(FHIDDevice, FCID);
		}

		/// <summary>
		/// Passes caller bytes on the current channel as given, without building a frame or
		/// checking a status.
		/// </summary>
		public byte[] SendMessage(byte[] Data, int StartIndex, int Count)
		{
			if (FHIDDevice is null)
				throw new SBU2FCommon.EElU2FError(141825, "Device not opened");
			return SBU2FHID.__Global.U2FHIDMessage(FHIDDevice, FCID, Data, StartIndex, Count);
		}

		public byte[] SendVendorCommand(byte Command, byte[] Data, int StartIndex, int Count)
		{
			if (FHIDDevice is null)
				throw new SBU2FCommon.EElU2FError(141825, "Device not opened");
			// Sends an arbitrary command byte on the open channel and returns the device's reply
			// as-is.
			return SBU2FHID.__Global.U2FHIDSendCmd(FHIDDevice, FCID, Command, Data, StartIndex, Count);
		}

		protected internal uint ChannelID
		{
			get
			{
				return FCID;
			}
		}

		public bool AutoWink
		{
			get
			{
				return FAutoWink;
			}

			set
			{
				FAutoWink = value;
			}
		}

		public byte CapabilitiesFlags
		{
			get
			{
				return FCapFlags;
			}
		}

		public byte VersionInterface
		{
			get
			{
				return FVersionInterface;
			}
		}

		public byte VersionMajor
		{
			get
			{
				return FVersionMajor;
			}
		}

		public byte VersionMinor
		{
			get
			{
				return FVersionMinor;
			}
		}

		public byte VersionBuild
		{
			get
			{
				return FVersionBuild;
			}
		}

		public string U2FVersion
		{
			get
			{
				return FU2FVersion;
			}
		}

		public SBHID.TElHIDDevice HIDDevice
		{
			get
			{
				return FHIDDevice;
			}
		}
	}
}
