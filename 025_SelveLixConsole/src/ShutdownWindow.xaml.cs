/*
 * Lets the user edit the shutdown section of the application's settings in a dialog that can be
 * confirmed or cancelled. The constructor binds the canvas to the App's Settings object and
 * snapshots its Shutdown section before any bound control can change it. OK pushes the minutes
 * text box into its source and commits and closes only when that binding reports no validation
 * error. Close rolls back to the snapshot and closes.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using SelveLix.Console.Utility;
using SelveLix.Common;
namespace SelveLix.Console
{
    /// <summary>
    /// Interaction logic for ShutdownWindow.xaml
    /// </summary>
    public partial class ShutdownWindow : Window
    {
        private ShutdownConfiguration localShutdown;

        public ShutdownWindow()
        {
            InitializeComponent();

            SettingsManager _clone = (Application.Current as App).Settings;

            canvas_Shutdown.DataContext = _clone;
            localShutdown = _clone.Shutdown;

            localShutdown.Snapshot();
        }

        private void btn_OK_Click(object sender, RoutedEventArgs e)
        {
            //Validations
            txt_LocalShutdownMinutes.GetBindingExpression(TextBox.TextProperty).UpdateSource();

            // UpdateSource forces the text into its source now, so the binding's validation runs
            // and HasError reflects the current text rather than an earlier value.
            bool _validated = !txt_LocalShutdownMinutes.GetBindingExpression(TextBox.TextProperty).HasError;

            //Continue...
            if (_validated)
            {
                localShutdown.Commit();
                Close();
            }
        }

        private void btn_Close_Click(object sender, RoutedEventArgs e)
        {
            // Rolling back before closing undoes edits that the bindings already wrote, since they
            // were never confirmed with OK.
            localShutdown.Rollback();
            Close();
        }

        private void txt_LocalShutdownMinutes_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Setting Handled to true drops the typed text before it reaches the box, so the
            // checker's result decides what is kept.
            e.Handled = DigitChecker.IsValidPositiveWhole(e.Text);
        }
    }
}
