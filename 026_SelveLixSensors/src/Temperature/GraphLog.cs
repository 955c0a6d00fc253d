using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using SelveLix.Common;

namespace SelveLix.Sensors.Temperature
{
    /// <summary>
    /// Redraws a line graph of the last day's readings (GraphFile in LogDirectory) on each reading.
    /// </summary>
    public class GraphLog
    {
        private readonly List<KeyValuePair<DateTime, float>> _points = new List<KeyValuePair<DateTime, float>>();

        public string LogDirectory { get; set; }
        public string GraphFile { get; set; }
        public string Units { get; set; }

        public void Monitor_TemperatureRead(object sender, DeviceEventArgs ea)
        {
            TemperatureData data = (ea as TemperatureReadEventArgs).Data;
            try
            {
                lock (_points)
                {
                    _points.Add(new KeyValuePair<DateTime, float>(data.Reading.ReadingDate, data.TemperatureInConfiguredUnits));
                    _points.RemoveAll(p => p.Key < DateTime.Now.AddDays(-1));
                    Draw(Path.Combine(LogDirectory, GraphFile));
                }
            }
            catch (Exception e)
            {
                ExceptionHandler.Write(e.ToString());
            }
        }

        private void Draw(string file)
        {
            const int width = 600, height = 300, margin = 40;
            float min = _points.Min(p => p.Value) - 1, max = _points.Max(p => p.Value) + 1;
            double start = _points[0].Key.ToOADate(), span = Math.Max(_points[_points.Count - 1].Key.ToOADate() - start, 1e-9);

            using (Bitmap bitmap = new Bitmap(width, height))
            using (Graphics g = Graphics.FromImage(bitmap))
            using (Font font = new Font(FontFamily.GenericSansSerif, 8))
            {
                g.Clear(Color.White);
                g.DrawRectangle(Pens.Gray, margin, margin / 2, width - margin * 3 / 2, height - margin * 3 / 2);
                g.DrawString(max.ToString("N1") + Units, font, Brushes.Black, 0, margin / 2);
                g.DrawString(min.ToString("N1") + Units, font, Brushes.Black, 0, height - margin);
                PointF[] line = _points.Select(p => new PointF(
                    margin + (float)((p.Key.ToOADate() - start) / span) * (width - margin * 3 / 2),
                    margin / 2 + (max - p.Value) / (max - min) * (height - margin * 3 / 2))).ToArray();
                if (line.Length > 1) g.DrawLines(Pens.Red, line);
                bitmap.Save(file, ImageFormat.Png);
            }
        }
    }
}
