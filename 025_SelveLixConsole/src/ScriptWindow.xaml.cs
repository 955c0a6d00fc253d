/*
 * Edits the shutdown script setting so it can be kept or undone. The window binds its canvas to
 * the shared settings and snapshots the script configuration when it opens. OK pushes the text box
 * into its binding and commits only if validation passes, leaving the window open otherwise. Close
 * rolls back to the snapshot. Browse uses the Windows Forms file dialog and writes the chosen path
 * into both the settings and the text box.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

using SelveLix.Common;

namespace SelveLix.Console
{
    using System.Windows.Forms; // Hack building a similar widget

    /// <summary>
    /// Interaction logic for ScriptWindow.xaml
    /// </summary>
    public partial class ScriptWindow : Window
    {

        #region Construction

        /// <summary>
        /// Holds settings.Script as read at construction; Commit and Rollback are called on it.
        /// </summary>
        ScriptConfiguration localScript;

        public ScriptWindow()
        {
            this.InitializeComponent();
            /*
             * Bind to settings, then snapshot
             * in case of Cancel.
             */
            var settings = ((App)System.Windows.Application.Current).Settings;
            this.canvas_Shutdown.DataContext = settings;
            localScript = settings.Script;
            // The snapshot is taken before any edit so that Rollback in btn_Close_Click has a
            // state to return to.
            localScript.Snapshot();

        }
        #endregion


        private void btn_Browse_Click(object sender, RoutedEventArgs e)
        {
            var openFileDialog = new OpenFileDialog();
            openFileDialog.FileName = this.txt_ScriptFile.Text;
            // With CheckFileExists set, the dialog refuses names of files that do not exist.
            openFileDialog.CheckFileExists = true;
            
            if (System.Windows.Forms.DialogResult.OK ==
                openFileDialog.ShowDialog())
            {
                var settings = ((App)System.Windows.Application.Current).Settings;
                settings.Script.ScriptFile = openFileDialog.FileName;
                this.txt_ScriptFile.Text = openFileDialog.FileName;
            }
        }

        private void btn_OK_Click(object sender, RoutedEventArgs e)
        {
            //Commit actual values, don't roll back
            this.txt_ScriptFile.GetBindingExpression(System.Windows.Controls.TextBox.TextProperty).UpdateSource();
            // HasError reflects the binding's validation rules after UpdateSource. When it is set,
            // nothing is committed and the window stays open.
            var result = (!this.txt_ScriptFile.GetBindingExpression(
                System.Windows.Controls.TextBox.TextProperty).HasError);

            if (result == true)
            {
                localScript.Commit();
                this.Close();
            }

        }

        private void btn_Close_Click(object sender, RoutedEventArgs e)
        {
            //Roll back values from snapshot, don't commit
            localScript.Rollback();
            this.Close();
        }
    }
}
