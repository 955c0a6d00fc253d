/*
 * Wraps one HID device handle and moves whole report-sized blocks of bytes through it. Open gets a
 * handle from SBHIDWin and fills the device info, whose input, output and feature report lengths
 * then govern every transfer. Read, Write, GetFeature and SetFeature each require an open handle.
 * When the caller's buffer holds at least one full report they pass it straight through; otherwise
 * they stage the data in a private buffer sized to the report. Close releases the handle, and
 * Destroy calls Close before freeing the info object.
 */
using System;
using SBBaseClasses;
using SBHIDWin;
using SBUtils;
using SBBufferUtils;

namespace SBHID
{
    using int64 = System.Int64;


    //Device class
    public class TElHIDDevice : TSBDisposableBase
    {
		/// <summary>
		/// Null until Open succeeds and set back to null by Close; every method tests it with
		/// HIDIsInvalidDevice rather than comparing with null.
		/// </summary>
		private object m_Handle;
		private TElHIDDeviceInfo m_DeviceInfo;
        /// <summary>
        /// Staging buffers are grown to the report length on first short transfer and reused
        /// afterwards; m_Featurebuf is shared by GetFeature and SetFeature.
        /// </summary>
        private byte[] m_Writebuf;
        private byte[] m_Readbuf;
        private byte[] m_Featurebuf;
        private int m_Timeout;

        public TElHIDDevice()
        {
            m_Handle = null;
            m_DeviceInfo = new TElHIDDeviceInfo();
            SBUtils.__Global.SetLength(ref m_Writebuf, 0);
            SBUtils.__Global.SetLength(ref m_Readbuf, 0);
            // Passed unchanged to HIDReadTimeout and HIDWriteTimeout; the feature calls take no
            // timeout.
            m_Timeout = 10000;
        }


        public override void Destroy()
        {
            TElHIDDevice self = this;

            self.Close();
            // FreeAndNil takes a ref object, so the field goes through an object local and the nil
            // result is written back.
            object deviceInfo = m_DeviceInfo;
            SBUtils.__Global.FreeAndNil(ref deviceInfo);
            m_DeviceInfo = (TElHIDDeviceInfo)deviceInfo;
            base.Destroy();
        }

        // Opens device
        public void Open(string ADevicePath)
        {
            TElHIDDevice self = this;

            SBUtils.__Global.CheckLicenseKey();
            if ((SBUtils.__Global.SwSLicenseKeySet() && (!SBUtils.__Global.SwSPackageIncluded(1))))
                throw new EElLicenseError("Your SecureBlackbox license key doesn't enable the requested functionality. Please check if you have a license for the components that you are trying to use.");
            // Closing first means reopening with another path does not leave the earlier handle
            // open.
            self.Close();
            m_Handle = SBHIDWin.__Global.HIDOpenDevice(ADevicePath, true);
            if (SBHIDWin.__Global.HIDIsInvalidDevice(m_Handle))
                throw new EElHIDError(149505, "Failed to open device");
            // Init runs only after the handle is known valid, and the report lengths it sets are
            // what the transfer methods check before any I/O.
            m_DeviceInfo.Init(ADevicePath, m_Handle);
        }

        // Closes the device
        public void Close()
        {
            SBUtils.__Global.SetLength(ref m_Readbuf, 0);
            SBUtils.__Global.SetLength(ref m_Writebuf, 0);
            // An invalid handle is left alone, so calling Close twice or before Open only empties
            // the buffers.
            if (!SBHIDWin.__Global.HIDIsInvalidDevice(m_Handle))
            {
                SBHIDWin.__Global.HIDCloseDevice(m_Handle);
                m_Handle = null;
            }
        }


        // Reads bytes from HID device
        public int Read(byte[] Buffer, int StartIndex, int Count)
        {
            if (SBHIDWin.__Global.HIDIsInvalidDevice(m_Handle))
                throw new EElHIDError(149505, "Device not opened");
            if ((m_DeviceInfo.InputReportByteLength <= 0))
                throw new EElHIDError(149506, "HID device does not support reading");
            // Count is clamped to the room left after StartIndex, with a null Buffer counted as
            // length 0; e.g. a 20-byte Buffer, StartIndex 15 and Count 64 gives Count 5.
            Count = (int)SBUtils.__Global.Min((int64)Count, (int64)((Buffer != null ? Buffer.Length : 0) - StartIndex));
            int Result;
            // At least one full report fits, so exactly InputReportByteLength bytes are requested
            // into the caller's buffer even if Count is larger; e.g. report 65, Count 100 reads 65
            // bytes.
            if ((((long)(Count) >= (long)(m_DeviceInfo.InputReportByteLength)) && (Count >= 0)))
                Result = SBHIDWin.__Global.HIDReadTimeout(m_Handle, Buffer, StartIndex, m_DeviceInfo.InputReportByteLength, m_Timeout);
            else
            {
                if (((m_Readbuf != null ? m_Readbuf.Length : 0) < m_DeviceInfo.InputReportByteLength))
                    SBUtils.__Global.SetLength(ref m_Readbuf, (int)m_DeviceInfo.InputReportByteLength);
                // The whole report is read into m_Readbuf and only up to Count bytes are copied
                // out, so the rest of that report is dropped; e.g. report 65, Count 10 copies and
                // returns 10.
                Result = SBHIDWin.__Global.HIDReadTimeout(m_Handle, m_Readbuf, 0, (m_Readbuf != null ? m_Readbuf.Length : 0), m_Timeout);
                if ((Result > Count))
                    Result = Count;
                SBBufferUtils.__Global.SBMove(m_Readbuf, 0, Buffer, StartIndex, Result);
            }
            return Result;
        }


        // Writes bytes to HID device
        public int Write(byte[] Buffer, int StartIndex, int Count)
        {
            if (SBHIDWin.__Global.HIDIsInvalidDevice(m_Handle))
                throw new EElHIDError(149505, "Device not opened");
            if ((m_DeviceInfo.OutputReportByteLength <= 0))
                throw new EElHIDError(149507, "HID device does not support writing");
            Count = (int)SBUtils.__Global.Min((int64)Count, (int64)((Buffer != null ? Buffer.Length : 0) - StartIndex));
            // Same choice as Read: with room for a full report, only OutputReportByteLength bytes
            // are sent from Buffer and any extra Count is ignored.
            if ((((long)(Count) >= (long)(m_DeviceInfo.OutputReportByteLength)) && (Count >= 0)))
                return SBHIDWin.__Global.HIDWriteTimeout(m_Handle, Buffer, StartIndex, m_DeviceInfo.OutputReportByteLength, m_Timeout);
            else
            {
                if (((m_Writebuf != null ? m_Writebuf.Length : 0) < m_DeviceInfo.OutputReportByteLength))
                    SBUtils.__Global.SetLength(ref m_Writebuf, (int)m_DeviceInfo.OutputReportByteLength);
                // Copy the short input, then zero the tail so the device gets a full report; e.g.
                // Count 10, report 65 zeroes bytes 10 to 64 and sends 65 bytes.
                SBBufferUtils.__Global.SBMove(Buffer, StartIndex, m_Writebuf, 0, Count);
                SBBufferUtils.__Global.ZeroBytes(m_Writebuf, Count, (m_Writebuf != null ? m_Writebuf.Length : 0) - Count);
                // The result comes from HIDWriteTimeout for the padded report, so it can exceed
                // the Count the caller asked for.
                return SBHIDWin.__Global.HIDWriteTimeout(m_Handle, m_Writebuf, 0, (m_Writebuf != null ? m_Writebuf.Length : 0), m_Timeout);
            }
        }


        // Gets a feature from HID device
        public int GetFeature(byte[] Buffer, int StartIndex, int Count)
        {
            if (SBHIDWin.__Global.HIDIsInvalidDevice(m_Handle))
                throw new EElHIDError(149505, "Device not opened");
            if ((m_DeviceInfo.FeatureReportByteLength <= 0))
                throw new EElHIDError(149510, "HID device does not support feature reports");
            Count = (int)SBUtils.__Global.Min((int64)Count, (int64)((Buffer != null ? Buffer.Length : 0) - StartIndex));
            int Result;
            // Same direct-or-staged choice as Read, sized by FeatureReportByteLength.
            if ((((long)(Count) >= (long)(m_DeviceInfo.FeatureReportByteLength)) && (Count >= 0)))
                Result = SBHIDWin.__Global.HIDGetDeviceFeature(m_Handle, Buffer, StartIndex, m_DeviceInfo.FeatureReportByteLength);
            else
            {
                if (((m_Featurebuf != null ? m_Featurebuf.Length : 0) < m_DeviceInfo.FeatureReportByteLength))
                    SBUtils.__Global.SetLength(ref m_Featurebuf, (int)m_DeviceInfo.FeatureReportByteLength);
                // The full feature report lands in m_Featurebuf and is trimmed to Count before
                // copying out, so a short Buffer receives only its leading bytes.
                Result = SBHIDWin.__Global.HIDGetDeviceFeature(m_Handle, m_Featurebuf, 0, (m_Featurebuf != null ? m_Featurebuf.Length : 0));
                if ((Result > Count))
                    Result = Count;
                SBBufferUtils.__Global.SBMove(m_Featurebuf, 0, Buffer, StartIndex, Result);
            }
            return Result;
        }

        // Sets a feature on HID device
        public int SetFeature(byte[] Buffer, int StartIndex, int Count)
        {
            if (SBHIDWin.__Global.HIDIsInvalidDevice(m_Handle))
                throw new EElHIDError(149505, "Device not opened");
            if ((m_DeviceInfo.FeatureReportByteLength <= 0))
                throw new EElHIDError(149510, "HID device does not support feature reports");
            Count = (int)SBUtils.__Global.Min((int64)Count, (int64)((Buffer != null ? Buffer.Length : 0) - StartIndex));
            if ((((long)(Count) >= (long)(m_DeviceInfo.FeatureReportByteLength)) && (Count >= 0)))
                return SBHIDWin.__Global.HIDSetDeviceFeature(m_Handle, Buffer, StartIndex, m_DeviceInfo.FeatureReportByteLength);
            else
            {
                if (((m_Featurebuf != null ? m_Featurebuf.Length : 0) < m_DeviceInfo.FeatureReportByteLength))
                    SBUtils.__Global.SetLength(ref m_Featurebuf, (int)m_DeviceInfo.FeatureReportByteLength);
                SBBufferUtils.__Global.SBMove(Buffer, StartIndex, m_Featurebuf, 0, Count);
                // Zero-fill also clears bytes left in the shared m_Featurebuf by an earlier
                // GetFeature, so only the caller's Count bytes carry data.
                SBBufferUtils.__Global.ZeroBytes(m_Featurebuf, Count, (m_Featurebuf != null ? m_Featurebuf.Length : 0) - Count);
                return SBHIDWin.__Global.HIDSetDeviceFeature(m_Handle, m_Featurebuf, 0, (m_Featurebuf != null ? m_Featurebuf.Length : 0));
            }
        }
        public TElHIDDeviceInfo Info
        {
            get
            {
                return m_DeviceInfo;
            }
        }

        /// <summary>
        /// Read on each transfer call, so a change applies from the next Read or Write on.
        /// </summary>
        public int Timeout
        {
            get
            {
                return m_Timeout;
            }
            set
            {
                m_Timeout = value;
            }
        }
    }
}
