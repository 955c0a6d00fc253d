/*
 * Shows a dialog listing the given devices and, once it closes, passes the list's selected value
 * back through the serial reference.
 */
using System.Collections.Generic;
using System.Windows;
	
namespace SelveLix.Console
{
	/// <summary>
	/// Window for selecting a device from a list.
	/// </summary>
	public partial class DeviceListWindow : Window
	{
		public DeviceListWindow(Dictionary<string, string> devices)
		{
			InitializeComponent();
			this.listBox_Devices.ItemsSource = devices;
		}

		public bool? ShowDialog(ref string serial)
		{
			bool? dialogResult = base.ShowDialog();
			// Both buttons only close the window, so serial gets the current selection either way,
			// or null when nothing is selected.
			serial = this.listBox_Devices.SelectedValue as string;
			return dialogResult;
		}

		private void btn_OK_Click(object sender, RoutedEventArgs e)
		{
			this.Close();
		}

		private void btn_Close_Click(object sender, RoutedEventArgs e)
		{
			this.Close();
		}
	}
}
