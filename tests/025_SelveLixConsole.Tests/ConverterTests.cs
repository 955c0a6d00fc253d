using System;
using System.IO;
using System.Windows;
using SelveLix.Console.Binding;
using Xunit;

public class ConverterTests
{
    [Fact]
    public void UnitsRadiosMapToMonitorUnits()
    {
        var converter = new StringBooleanConverter();
        Assert.Equal(true, converter.Convert("C", typeof(bool?), "C", null));
        Assert.Equal(false, converter.Convert("F", typeof(bool?), "C", null));
        // Checking a radio gives its unit; unchecking gives the other one.
        Assert.Equal("F", converter.ConvertBack(true, typeof(string), "F", null));
        Assert.Equal("C", converter.ConvertBack(false, typeof(string), "F", null));
        Assert.Equal("F", converter.ConvertBack(false, typeof(string), "C", null));
    }

    [Fact]
    public void PanelsMapToOnlineMode()
    {
        var converter = new VisibilityBooleanConverter();
        Assert.Equal(Visibility.Visible, converter.Convert(true, typeof(Visibility), "O", null));
        Assert.Equal(Visibility.Hidden, converter.Convert(true, typeof(Visibility), "D", null));
        Assert.Equal(Visibility.Visible, converter.Convert(false, typeof(Visibility), "D", null));
        // Switching to the cloud hides the desktop panel: EnableOnline becomes true.
        Assert.Equal(true, converter.ConvertBack(Visibility.Hidden, typeof(bool), "D", null));
        Assert.Equal(false, converter.ConvertBack(Visibility.Collapsed, typeof(bool), "O", null));
    }

    [Fact]
    public void SerialIsShownAsItsComPort()
    {
        string devices = Path.GetTempFileName();
        File.WriteAllText(devices, "TA1234 1A2B COM3 21.5");
        Environment.SetEnvironmentVariable("FTDI_DEVICES", devices);
        try
        {
            Assert.Equal("COM3", new COMPortConverter().Convert("TA1234", typeof(string), null, null));
        }
        finally
        {
            Environment.SetEnvironmentVariable("FTDI_DEVICES", null);
            File.Delete(devices);
        }
    }
}
