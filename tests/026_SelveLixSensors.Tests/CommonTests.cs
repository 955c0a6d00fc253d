using SelveLix.Common;
using Xunit;

namespace SelveLix.Sensors.Tests
{
    public class CommonTests
    {
        public CommonTests() { Env.Init(); }

        [Fact]
        public void RollbackRestoresTheSnapshotAndCommitKeepsEdits()
        {
            SettingsManager settings = new SettingsManager();
            settings.Email.Snapshot();
            settings.Email.Port = 2525;
            Assert.Equal(2525, settings.Email.SmtpPort);
            settings.Email.Rollback();
            Assert.Equal(25, settings.Email.SmtpPort);

            settings.Monitor.Snapshot();
            settings.Monitor.Units = "C";
            settings.Monitor.Commit();
            settings.Monitor.Rollback();
            Assert.Equal("C", settings.Monitor.Units);
        }

        [Fact]
        public void SettingsFileGivesTheServiceItsValues()
        {
            Assert.Equal("TA1234", SettingsWrapper.Monitor.Serial);
            Assert.Equal(0.5m, SettingsWrapper.Monitor.Offset);
            Assert.Equal(60u, SettingsWrapper.Monitor.Interval);
        }

        [Fact]
        public void FormatterFillsReadingAndLimits()
        {
            Assert.Equal("35.5 (20-30)", EmailFormatter.Format("{Current} ({Low}-{High})", 35.5f, 20, 30));
        }
    }
}
