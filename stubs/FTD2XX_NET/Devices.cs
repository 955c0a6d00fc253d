// Stand-in for the FTDI USB driver libraries (FTD2XX_NET.FTDI and FTChipID.ChipID), which no registry serves.
// The attached devices are the lines of the file named by the FTDI_DEVICES environment variable:
//     SERIAL CHIPID COMPORT CELSIUS[,CELSIUS...]
// An opened device answers each 'T' written to it with its next reading (the last one repeats) as a signed
// 16-bit big-endian count of 1/16 degree C. The file is re-read on every answer, so a test may change the
// readings while the service runs.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace FTD2XX_NET
{
    internal static class StandInDevices
    {
        private static readonly Dictionary<string, int> _answered = new Dictionary<string, int>();

        public static List<string[]> List()
        {
            string file = Environment.GetEnvironmentVariable("FTDI_DEVICES");
            if (string.IsNullOrEmpty(file) || !File.Exists(file)) return new List<string[]>();
            return File.ReadAllLines(file)
                .Select(l => l.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries))
                .Where(f => f.Length >= 4).ToList();
        }

        public static byte[] Answer(string serial)
        {
            string[] device = List().FirstOrDefault(f => f[0] == serial);
            if (device == null) return new byte[0];
            string[] readings = device[3].Split(',');
            int count;
            lock (_answered)
            {
                _answered.TryGetValue(serial, out count);
                _answered[serial] = count + 1;
            }
            float celsius = float.Parse(readings[Math.Min(count, readings.Length - 1)], CultureInfo.InvariantCulture);
            short raw = (short)Math.Round(celsius * 16);
            return new[] { (byte)(raw >> 8), (byte)raw };
        }
    }

    public class FTDI
    {
        public enum FT_STATUS { FT_OK = 0, FT_DEVICE_NOT_FOUND = 2, FT_DEVICE_NOT_OPENED = 3 }

        public class FT_DEVICE_INFO_NODE
        {
            public string SerialNumber;
        }

        private string _serial;
        private readonly Queue<byte> _input = new Queue<byte>();

        public FT_STATUS GetNumberOfDevices(ref uint devcount)
        {
            devcount = (uint)StandInDevices.List().Count;
            return FT_STATUS.FT_OK;
        }

        public FT_STATUS GetDeviceList(FT_DEVICE_INFO_NODE[] devicelist)
        {
            List<string[]> devices = StandInDevices.List();
            for (int i = 0; i < devicelist.Length && i < devices.Count; i++)
            {
                devicelist[i] = new FT_DEVICE_INFO_NODE { SerialNumber = devices[i][0] };
            }
            return FT_STATUS.FT_OK;
        }

        public FT_STATUS OpenBySerialNumber(string serialnumber)
        {
            _serial = StandInDevices.List().Any(f => f[0] == serialnumber) ? serialnumber : null;
            return _serial != null ? FT_STATUS.FT_OK : FT_STATUS.FT_DEVICE_NOT_FOUND;
        }

        public FT_STATUS GetCOMPort(out string ComPortName)
        {
            ComPortName = _serial != null ? StandInDevices.List().First(f => f[0] == _serial)[2] : null;
            return ComPortName != null ? FT_STATUS.FT_OK : FT_STATUS.FT_DEVICE_NOT_FOUND;
        }

        public FT_STATUS Write(byte[] dataBuffer, int numBytesToWrite, ref uint numBytesWritten)
        {
            if (_serial == null) return FT_STATUS.FT_DEVICE_NOT_OPENED;
            for (int i = 0; i < numBytesToWrite; i++)
            {
                if (dataBuffer[i] == (byte)'T') foreach (byte b in StandInDevices.Answer(_serial)) _input.Enqueue(b);
            }
            numBytesWritten = (uint)numBytesToWrite;
            return FT_STATUS.FT_OK;
        }

        public FT_STATUS Read(byte[] dataBuffer, uint numBytesToRead, ref uint numBytesRead)
        {
            if (_serial == null) return FT_STATUS.FT_DEVICE_NOT_OPENED;
            for (numBytesRead = 0; numBytesRead < numBytesToRead && _input.Count > 0; numBytesRead++)
            {
                dataBuffer[numBytesRead] = _input.Dequeue();
            }
            return FT_STATUS.FT_OK;
        }

        public FT_STATUS Close()
        {
            _serial = null;
            return FT_STATUS.FT_OK;
        }
    }
}

namespace FTChipID
{
    using FTD2XX_NET;

    public static class ChipID
    {
        public static void GetNumDevices(ref int NumDevices)
        {
            NumDevices = StandInDevices.List().Count;
        }

        public static void GetDeviceSerialNumber(int DeviceIndex, ref string Buffer, int DeviceBufferLength)
        {
            string serial = StandInDevices.List()[DeviceIndex][0];
            Buffer = serial.Length > DeviceBufferLength ? serial.Substring(0, DeviceBufferLength) : serial;
        }

        public static void GetDeviceChipID(int DeviceIndex, ref int ChipIDBuffer)
        {
            ChipIDBuffer = int.Parse(StandInDevices.List()[DeviceIndex][1], NumberStyles.HexNumber);
        }
    }
}
