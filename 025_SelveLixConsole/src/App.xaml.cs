/*
 * Starts the application. It begins an update check whose failures are ignored, then creates the
 * shared SettingsManager that the windows read through Application.Current, and only then runs the
 * normal WPF startup. When the update checker raises its new-version event, the handler queues a
 * Yes/No prompt on the UI dispatcher. A Yes opens the location carried by the event.
 */
using System;
using System.Windows;


using SelveLix.Common;
using SelveLix.Console.Utility;

namespace SelveLix.Console
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            /*
             * Check for a newer version.
             */
            try
            {
                Updater = new VersionTracker();
                Updater.NewVersionAvailable += new VersionTracker.NewVersionEventHandler(
                    Updater_NewVersionAvailable);
                // Any exception while creating, wiring or starting the checker is swallowed, so
                // startup always goes on to create Settings.
                Updater.CheckForUpdates();
            }
            catch {}
            
            Settings = new SettingsManager();

            base.OnStartup(e);
        }

        private delegate void UpdaterDelegate(NewVersionEventArguments nvea);

        private void Updater_NewVersionAvailable(object sender, NewVersionEventArguments nvea)
        {
            // BeginInvoke queues the prompt on the UI thread asynchronously, so the thread that
            // raised the event does not wait for the user's answer.
            this.Dispatcher.BeginInvoke(new UpdaterDelegate(Updater_AskLauncher), nvea);
        }

        private void Updater_AskLauncher(NewVersionEventArguments nvea)
        {
            if (MessageBox.Show(
                "A new version of Temperature@lert is available. Would you like to visit the product page to learn more?", 
                "New Version Available?", MessageBoxButton.YesNo) == MessageBoxResult.Yes)
            {
                try
                {
                    // Process.Start hands the location to its default handler; a failure to launch
                    // is ignored.
                    System.Diagnostics.Process.Start(nvea.NewLocation);
                }
                catch { }
            }
        }
        internal SettingsManager Settings
        {
            get;
            set;
        }

        internal VersionTracker Updater
        {
            get;
            private set;
        }
    }
}
