/*
 * Dialog whose Continue and Close buttons set DialogResult to true or false before closing, so a
 * caller using ShowDialog gets that answer back.
 */
using System;
using System.Windows;
using SelveLix.Common;

namespace SelveLix.Console
{
	/// <summary>
	/// Interaction logic for AuthenticationWindow.xaml
	/// </summary>
	public partial class AuthenticationWindow : Window
	{
        public AuthenticationWindow()
		{
			this.InitializeComponent();
		}


        private void btn_Continue_Click(object sender, RoutedEventArgs e)
        {
            // WPF only allows DialogResult to be set on a window opened with ShowDialog and throws
            // otherwise.
            this.DialogResult = true;
            this.Close();
        }


        private void btn_Close_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }
	}
}
