/*
 * Lets the user edit the SNMP host, community and port in a dialog bound to the App's Settings
 * object. The constructor binds the canvas and snapshots the Snmp section before editing starts.
 * OK pushes all three text boxes into their sources and commits and closes only when none of the
 * bindings reports an error. Close rolls back to the snapshot.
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
    /// Interaction logic for SnmpWindow.xaml
    /// </summary>
    public partial class SnmpWindow : Window
    {
        private SnmpConfiguration localSnmp;
        public SnmpWindow()
        {
            InitializeComponent();

            SettingsManager _clone = (Application.Current as App).Settings;

            canvas_Snmp.DataContext = _clone;
            localSnmp = _clone.Snmp;

            localSnmp.Snapshot();   
        }

        private void btn_OK_Click(object sender, RoutedEventArgs e)
        {
            // Validations
            txt_LocalSnmpHost.GetBindingExpression(TextBox.TextProperty).UpdateSource();
            // All three boxes are pushed before any HasError is read, so every field is validated
            // and can show its error, not just the first one that fails.
            txt_LocalSnmpCommunity.GetBindingExpression(TextBox.TextProperty).UpdateSource();
            txt_LocalSnmpPort.GetBindingExpression(TextBox.TextProperty).UpdateSource();

            bool _validated = !txt_LocalSnmpHost.GetBindingExpression(TextBox.TextProperty).HasError
                && !txt_LocalSnmpCommunity.GetBindingExpression(TextBox.TextProperty).HasError
                && !txt_LocalSnmpPort.GetBindingExpression(TextBox.TextProperty).HasError;

            // Continue...
            if (_validated)
            {
                // When any field fails, nothing is committed and the window stays open so the user
                // can correct the input.
                localSnmp.Commit();

                Close();
            }
        }

        private void btn_Close_Click(object sender, RoutedEventArgs e)
        {
            // Edits already written by the bindings are undone here, because they were never
            // confirmed.
            localSnmp.Rollback();
            Close();
        }

        private void txt_LocalSnmpPort_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Handled set to true drops the typed text, so the checker's result decides which
            // characters reach the port box.
            e.Handled = DigitChecker.IsValidPositiveWhole(e.Text);
        }
    }
}
