// Stands in for ZXing.Net.Maui (the camera barcode reader view of MAUI, not served): the event the scan page handles and
// its arguments (the codes found, as ZXing.Net formats), and the builder call that registers the reader. No camera here.
using ZXing;

namespace ZXing.Net.Maui
{
    public class BarcodeDetectionEventArgs : EventArgs
    {
        public BarcodeDetectionEventArgs(BarcodeResult[] results) => Results = results;

        public BarcodeResult[] Results { get; }
    }

    public class BarcodeResult
    {
        public string Value { get; init; }
        public BarcodeFormat Format { get; init; }
    }
}

namespace ZXing.Net.Maui.Controls
{
    public class CameraBarcodeReaderView : View
    {
        public event EventHandler<ZXing.Net.Maui.BarcodeDetectionEventArgs> BarcodesDetected;
    }
}

namespace ZXing.Net.Maui.Controls
{
    public static class AppHostBuilderExtensions
    {
        /// <summary>Registers the camera reader view's platform handler; there is no camera (nor platform view) here.</summary>
        public static MauiAppBuilder UseBarcodeReader(this MauiAppBuilder builder) => builder;
    }
}
