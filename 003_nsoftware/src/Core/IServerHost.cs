// Absent from the first commit: the two interfaces the FTPServer component declares, written from their use:
// Core.FtpServerHost takes the component as its IFtpServerEvents sink, and the component raises the supercore hook.
namespace Core
{
	public interface IServerHost : IFtpServerEvents
	{
	}

	public interface IEngineHost : ISupercoreEvents
	{
	}
}
