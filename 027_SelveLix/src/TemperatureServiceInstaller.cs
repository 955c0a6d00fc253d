/*
 * Tells the install tooling how to register the service. It sets up the service to start
 * automatically under the LocalSystem account and adds an event log source in the Application log.
 * The service name matches the one TemperatureService assigns in its InitializeComponent.
 */
using System.Configuration.Install;
using System.ServiceProcess;
using System.ComponentModel;
using System.Diagnostics;

namespace SelveLix
{
    /// <summary>
    /// RunInstaller(true) lets the .NET installer tooling find this class and run its installers.
    /// </summary>
    [RunInstaller(true)]
    public class TemperatureServiceInstaller : Installer
    {
        private Container components = null;

        public TemperatureServiceInstaller()
        {
            // This call is required by the Designer.
            InitializeComponent();

            // Service Information
            ServiceInstaller serviceInstaller = new ServiceInstaller();
            ServiceProcessInstaller processInstaller = new ServiceProcessInstaller();
            EventLogInstaller logInstaller = new EventLogInstaller();

            serviceInstaller.ServiceName = "Temperature@lert Monitoring Service";
            serviceInstaller.DisplayName = "Temperature@lert Monitoring Service";
            serviceInstaller.StartType = ServiceStartMode.Automatic;

            this.Installers.Add(serviceInstaller);

            // Under the LocalSystem account no credentials are needed, so the username and
            // password stay null.
            processInstaller.Account = ServiceAccount.LocalSystem;
            processInstaller.Password = null;
            processInstaller.Username = null;

            this.Installers.Add(processInstaller);

            // Creates the "Temperature@lert" source under the Application log so entries can be
            // written with that source.
            logInstaller.Source = "Temperature@lert";
            logInstaller.Log = "Application";

            this.Installers.Add(logInstaller);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }
    }
}
