using System;
using FTD2XX_NET;
using SelveLix.Common;

namespace SelveLix.Sensors.Temperature
{
    /// <summary>
    /// The USB sensor, opened by its serial through the FTDI driver: each 'T' written is answered
    /// with two bytes, a signed big-endian count of 1/16 degree Celsius.
    /// </summary>
    public class TemperatureSensor : ISensor
    {
        private const int WAIT_MAX = 2000;

        private readonly string _port;
        private readonly string _serial;
        private FTDI _device;

        public TemperatureSensor(string port, string serial)
        {
            _port = port;
            _serial = serial;
        }

        public object Read()
        {
            lock (this)
            {
                if (_device == null)
                {
                    FTDI device = new FTDI();
                    if (device.OpenBySerialNumber(_serial) != FTDI.FT_STATUS.FT_OK)
                    {
                        throw new InvalidOperationException("Temperature device " + _serial + " not found.");
                    }
                    _device = device;
                }

                uint count = 0;
                _device.Write(new byte[] { (byte)'T' }, 1, ref count);

                byte[] raw = new byte[2];
                DateTime until = DateTime.Now.AddMilliseconds(WAIT_MAX);
                for (uint got = 0; got < raw.Length; got += count)
                {
                    if (DateTime.Now > until) throw new TimeoutException("No reading from temperature device " + _serial + ".");
                    byte[] part = new byte[raw.Length - got];
                    _device.Read(part, (uint)part.Length, ref count);
                    Array.Copy(part, 0, raw, got, count);
                }

                return new TemperatureReading
                {
                    Port = _port,
                    RawBytes = raw,
                    Celcius = (short)((raw[0] << 8) | raw[1]) / 16f,
                    ReadingDate = DateTime.Now
                };
            }
        }

        public void Dispose()
        {
            lock (this)
            {
                if (_device != null) _device.Close();
                _device = null;
            }
        }
    }
}
