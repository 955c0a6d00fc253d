/*
 * Message dialog whose title, body and close-button visibility are read and written straight
 * through named controls. ErrorMode and ErrorLog, by contrast, are only stored. ErrorMode reaches
 * the display through RefreshDisplay, which runs on Loaded and can be called again later. In error
 * mode the support text is visible, and its hyperlink opens a mail message whose body carries
 * ErrorLog.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Diagnostics;
using System.Web;

namespace SelveLix.Console
{
    /// <summary>
    /// Interaction logic for ModalWindow.xaml
    /// </summary>
    /// 
    public partial class ModalWindow : Window
    {
        #region Properties

        public Boolean ErrorMode
        {
            get; set;
        }

        public string ErrorLog
        {
            get;
            set;
        }

        public Boolean ShowCloseButton
        {
            get
            {
                return (btn_Close.Visibility == Visibility.Visible);
            }
            set
            {
                // Hidden rather than Collapsed, so the button keeps its place in the layout.
                Visibility v = (value) ? Visibility.Visible : Visibility.Hidden;
                btn_Close.Visibility = v;
            }
        }


        /// <summary>
        /// Writes go straight to the text control, so unlike ErrorMode they take effect without
        /// RefreshDisplay.
        /// </summary>
        public string ModalTitle
        {
            get
            {
                return txt_Caption.Text;
            }
            set
            {
                txt_Caption.Text = value;
            }
        }

        public string ModalContent
        {
            get
            {
                return txt_Content.Text;
            }
            set
            {
                txt_Content.Text = value;
            }
        }

        #endregion
        #region Construction

        public ModalWindow()
        {
            InitializeComponent();
        }
        #endregion

        #region GUI handlers

        void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Applies ErrorMode once the window is loaded; changing ErrorMode afterwards needs
            // another RefreshDisplay call.
            RefreshDisplay();
        }

        /// <summary>
        /// Call this to pass changes to GUI once it is loaded
        /// </summary>
        public void RefreshDisplay()
        {
            if (ErrorMode)
            {
                txt_Support.Visibility = Visibility.Visible;
            }
            else
            {
                // Hidden keeps the support text's layout space, so the dialog does not resize
                // between modes.
                txt_Support.Visibility = Visibility.Hidden;
            }
        }

        void btn_Close_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
        #endregion

        private void Hyperlink_SupportRequest_Click(object sender, RoutedEventArgs e)
        {
            string mailStr = "";

            // ErrorLog is URL-encoded, then HTML-encoded, before it goes into the mailto body.
            mailStr = string.Format(
                "mailto:support@monitorvendor.example?subject=USB Support Request&body={0}",
                HttpUtility.HtmlEncode(
                HttpUtility.UrlEncode(ErrorLog)));

            // Process.Start passes the mailto URI to the system's default mail handler.
            Process.Start(mailStr);
        }
    }
}
