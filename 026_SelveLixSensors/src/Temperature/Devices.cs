using System;
using System.Collections.Generic;
using FTD2XX_NET;

namespace SelveLix.Sensors.Temperature
{
    public static class Devices
    {
        /// <summary>
        /// Gets the devices unique identifiable number.
        /// </summary>
        /// <param name="serial">The device serial.</param>
        /// <returns>A unqiue reference to the temperature device.</returns>
        public static ulong? GetUniqueID(string serial)
        {
            ulong? retVal;
            retVal = null;
            // Pre-sized to 50 characters to match the length passed to GetDeviceSerialNumber. The
            // value is trimmed before comparing.
            string desc = new string(' ', 50);
            int cnt = 0;
            FTChipID.ChipID.GetNumDevices(ref cnt);
            // Stops at the first serial match. Returns null when no device matches or none are
            // attached.
            for (int n = 0; retVal == null && n < cnt; n++)
            {
                FTChipID.ChipID.GetDeviceSerialNumber(n, ref desc, 50);
                if (serial == desc.Trim())
                {
                    int val = 0;
                    FTChipID.ChipID.GetDeviceChipID(n, ref val);
                    // "X" formats the chip ID's 32-bit pattern, so it is added as unsigned: -1
                    // gives FFFFFFFF, which adds 4294967295. Even the largest sum stays below
                    // ulong.MaxValue.
                    retVal = (ulong)(11555000000000000000) + ulong.Parse(val.ToString("X"), System.Globalization.NumberStyles.HexNumber);
                }
            }
            return retVal;
        }

        /// <summary>
        /// Gets the port a device is bound to.
        /// </summary>
        /// <param name="serial">The device serial.</param>
        /// <returns>The friendly name of the porting being used i.e. COM2</returns>
        public static string GetPort(string serial)
        {
            string retVal = null;

            FTDI device = new FTDI();
            device.OpenBySerialNumber(serial);
            device.GetCOMPort(out retVal);
            device.Close();

            return retVal;
        }

        /// <summary>
        /// Gets the avalible ports.
        /// </summary>
        /// <returns>The device serials mapped to their COM ports.</returns>
        public static Dictionary<string, string> GetAvailablePorts()
        {
            UInt32 numDevices = 0;
            FTDI device = new FTDI();
            device.GetNumberOfDevices(ref numDevices);

            Dictionary<string, string> retVal = new Dictionary<string, string>();


            // Allocate storage for device info list
            FTDI.FT_DEVICE_INFO_NODE[] devices = new FTDI.FT_DEVICE_INFO_NODE[numDevices];

            // Populate our device list
            device.GetDeviceList(devices);

            string comPort;
            // With zero devices the array is empty and an empty dictionary is returned.
            foreach (FTDI.FT_DEVICE_INFO_NODE info in devices)
            {
                comPort = null;

                device.OpenBySerialNumber(info.SerialNumber);
                device.GetCOMPort(out comPort);
                device.Close();

                // Add throws if two devices report the same serial number.
                retVal.Add(info.SerialNumber, comPort);
            }


            return retVal;
        }
    }
}
