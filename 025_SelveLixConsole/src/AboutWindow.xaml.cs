/*
 * Builds the About dialog text: a version line from three literal numbers, then a device ID line
 * when the settings name a monitor serial that the sensor library can resolve. Any exception while
 * filling the text is shown in a message box, and the window still opens.
 */
using System;
using System.Windows;

using SelveLix.Sensors.Temperature;

namespace SelveLix.Console
{
    /// <summary>
    /// Interaction logic for AboutWindow.xaml
    /// </summary>
    public partial class AboutWindow : Window
    {
        public AboutWindow()
        {
            InitializeComponent();
            try
            {
                textBlock_Version.Text =
                    string.Format(
                        "temperature@lert Version {0}.{1}.{2} © 2013 by WelnoTor, LLC. All Rights Reserved.",
                        4, 5, 0);
                // Settings belong to the running App instance, which creates them in OnStartup
                // before any window opens.
                var settings = ((App)System.Windows.Application.Current).Settings;

                // With no monitor or an empty serial, the lookup is skipped and the device ID text
                // keeps its XAML value.
                if ((null != settings.Monitor) &&
                    (!string.IsNullOrEmpty(settings.Monitor.Serial)))
                {
                    var uid = SelveLix.Sensors.Temperature.Devices.GetUniqueID(settings.Monitor.Serial);

                    // A lookup that returns no value also leaves the device ID text unchanged.
                    if (uid.HasValue)
                    {
                        this.textBlock_DeviceID.Text = string.Format("Device ID: {0}", uid.ToString());
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        private void btn_Close_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
