/*
 * Declares interface contracts with no implementations: two path-based boolean checks, a byte
 * writer, a status getter, a composite host interface and a dialog result enum.
 */
using nsoftware.IPWorks;
using IPWorks.KeyChecks;
using FtpLogging;
using KerberosClient;
namespace IPWorks.KeyChecks
{
    internal interface IKeyMatcher
    {
        bool Matches(FilePath p0, string p1);
    }
    internal interface IKeyCheck
    {
        bool IsUsable(FilePath p0);
    }
}
namespace KerberosClient
{
    public interface IDataWriter
    {
        void Write(byte[] p0, int p1, int p2);
    }
    internal interface IStatusReporter
    {
        int GetStatus();
    }
    /// <summary>
    /// Combines three other interfaces, so an implementer must supply all their members as well as
    /// GetSession.
    /// </summary>
    internal interface IConnectionHost : IDataEvents, AsymmetricKeyBase, IAuthEvents
    {
        AsnInteger GetSession();
    }
    public enum DialogResult
    {
        None = 0,
        OK = 1,
        Cancel = 2,
        Abort = 3,
        Retry = 4,
        Ignore = 5,
        Yes = 6,
        No = 7
    }
}
