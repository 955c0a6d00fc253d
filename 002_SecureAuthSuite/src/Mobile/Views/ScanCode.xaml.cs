/*
 * Page code-behind that takes an injected view model as its binding context and hands each camera
 * barcode detection to that view model's command.
 */
using Secure.Auth.Suite.Mobile.ViewModel;

namespace Secure.Auth.Suite.Mobile.Views;

public partial class ScanCode : ContentPage
{
    public ScanCode(SecureAuthViewModel sasVM)
    {
        InitializeComponent();
        // The barcode handler below reads the view model back from this binding context.
        BindingContext = sasVM;
    }

    private void CameraBarcodeReaderView_BarcodesDetected(object sender, ZXing.Net.Maui.BarcodeDetectionEventArgs e)
    {
        (BindingContext as SecureAuthViewModel).BarcodeDetectedCommand.Execute(e);
    }
}
