/*
 * Loads NLog's configuration from an XML file embedded as a resource in the given assembly.
 * Initialize throws when that resource is missing.
 */
using NLog.Config;
using Secure.Auth.Suite.Mobile.Services;
using Secure.Auth.Suite.Mobile.Utils;
using System.Reflection;
using System.Xml;
using Secure.Auth.Suite.Mobile.Resx;

namespace Secure.Auth.Suite.Mobile.Managers
{
    public class Log
    {
        public void Initialize(Assembly assembly, string assemblyName)
        {
            // The resource name is always the Android platform path; assemblyName is not used.
            var logFilePath = string.Concat("Secure.Auth.Suite.Mobile.Platforms.Android", ".NLog.config");
            var logConfigStream = assembly.GetManifestResourceStream(logFilePath);

            if (logConfigStream == null)
            {
                throw new Exception(string.Format(AppResources.UnableToFindLogResource, logFilePath));
            }

            // Replacing LogManager.Configuration applies the new targets and rules to loggers
            // already obtained.
            NLog.LogManager.Configuration = new XmlLoggingConfiguration(new StreamReader(logConfigStream), null);
        }
    }
}
