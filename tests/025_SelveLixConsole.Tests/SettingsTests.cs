using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using SelveLix.Common;
using Xunit;

public class SettingsTests : IDisposable
{
    private readonly string _file = Path.Combine(Path.GetTempPath(), "selvelix-025-" + Guid.NewGuid().ToString("N") + ".xml");

    public SettingsTests() { Environment.SetEnvironmentVariable("SELVELIX_SETTINGS", _file); }

    public void Dispose()
    {
        Environment.SetEnvironmentVariable("SELVELIX_SETTINGS", null);
        File.Delete(_file);
    }

    // The windows whose DataContext is the SettingsManager, and the paths their XAML binds.
    private static IEnumerable<string> BindingPaths(string window)
    {
        string xaml = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "xaml", window + ".xaml"));
        return Regex.Matches(xaml, @"Binding\s+(?:Path=)?""?([A-Z]\w*\.\w+)").Cast<Match>().Select(m => m.Groups[1].Value);
    }

    private static PropertyInfo Resolve(object settings, string path, out object group)
    {
        string[] parts = path.Split('.');
        group = settings.GetType().GetProperty(parts[0]).GetValue(settings, null);
        return group.GetType().GetProperty(parts[1]);
    }

    [Fact]
    public void EveryDialogBindingIsSavedAndReadBackUnderItsName()
    {
        var settings = new SettingsManager();
        var expected = new Dictionary<string, object>();
        foreach (string window in new[] { "MainWindow", "LoggingWindow", "ScriptWindow", "ShutdownWindow", "SnmpWindow" })
        {
            List<string> paths = BindingPaths(window).ToList();
            Assert.NotEmpty(paths);
            foreach (string path in paths.Where(p => !expected.ContainsKey(p)))
            {
                PropertyInfo property = Resolve(settings, path, out object group);
                Assert.True(property != null && property.CanWrite, window + " binds " + path + ", which the settings lack");
                object value = property.PropertyType == typeof(string) ? "v" + path
                    : property.PropertyType == typeof(bool) ? (object)!(bool)property.GetValue(group, null)
                    : Convert.ChangeType(Convert.ToDecimal(property.GetValue(group, null)) + 7, property.PropertyType);
                property.SetValue(group, value, null);
                expected[path] = value;
            }
        }
        settings.Save();

        var reread = new SettingsManager();
        foreach (var pair in expected)
        {
            Assert.Equal(pair.Value, Resolve(reread, pair.Key, out object group).GetValue(group, null));
        }
        Assert.Equal("vEmail.From", reread.Email.EmailFrom);
        Assert.Equal(expected["Logging.LogToEventLog"], reread.Logging.EnableEventLog);
    }

    [Fact]
    public void DialogCancelRollsBackAndOkCommitsForTheService()
    {
        // LoggingWindow: Snapshot in the constructor, the check boxes write through the XAML names, Close rolls back, OK commits; MainWindow then saves.
        var settings = new SettingsManager();
        LoggingConfiguration logging = settings.Logging;
        logging.Snapshot();
        logging.LogToEventLog = true;
        logging.LogDirectory = "/tmp/cancelled";
        logging.Rollback();
        Assert.False(logging.EnableEventLog);
        Assert.Equal(string.Empty, logging.LogDirectory);

        logging.Snapshot();
        logging.LogToEventLog = true;
        logging.EnableTextLogFile = false;
        logging.Commit();
        settings.Shutdown.Snapshot();
        settings.Shutdown.ShutdownMinutes = 12;
        settings.Shutdown.Commit();
        settings.Save();

        // The service's view of the same file.
        Assert.True(SettingsWrapper.Logging.EnableEventLog);
        Assert.False(SettingsWrapper.Logging.EnableFileLog);
        Assert.Equal(12, SettingsWrapper.Shutdown.ShutdownMinutes);
    }
}
