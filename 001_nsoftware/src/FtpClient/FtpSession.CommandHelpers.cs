/*
 * Sends FTP commands for the session and handles login, directory changes and connecting.
 * SendCommandAsync joins a command and its parameter, logs the line, writes it with CRLF and reads
 * the reply only when asked. Directory changes put the target in a field and then run a stored
 * command code.
 */
namespace FtpClient;

internal partial class FtpSession : ImapSessionBase
{
    private async global::System.Threading.Tasks.Task LoginAsync(string userName, string password, bool useSsl)
    {
        await _Ctf(userName, password, useSsl, true);
    }

    private async global::System.Threading.Tasks.Task SendCommandAsync(string command, string parameter, bool readReply, bool multiline)
    {
        string line = command;
        // A null or empty parameter sends the bare command with no trailing space.
        if (parameter != null && parameter.Length > 0)
        {
            line = string.Concat(line, " ", parameter);
        }
        string logged = line;
        // Only the logged copy hides the PASS argument, and only when _yvb() is true; the sent
        // line keeps the password.
        if (_yvb() && command.Equals("PASS"))
        {
            logged = string.Concat(command, " ******");
        }
        _zYc(0, logged);
        _RvF = false;
        _ZKf = global::FtpLogging.Clock._6eB();
        await _Led(string.Concat(line, "\r\n"));
        if (readReply)
        {
            await _V3A(multiline);
        }
    }

    private async global::System.Threading.Tasks.Task SendCodeAsync(int code)
    {
        await ExecuteAsync(code);
    }

    private async global::System.Threading.Tasks.Task ChangeDirectoryAsync(string directory)
    {
        // A null directory is stored as an empty string.
        _PFH = directory != null ? directory : "";
        await ExecuteAsync(_QXD);
    }

    internal async global::System.Threading.Tasks.Task ConnectAsync(bool secure)
    {
        if (secure)
        {
            // If the session is already ready, it returns without logging or reconnecting.
            if (IsReady())
            {
                return;
            }
            _zYc(2, string.Concat("Connecting to FTP server at ", _RJe(), ":", _U2h().ToString(), "."));
            _yRg(true);
            await _aXB();
        }
        else
        {
            await _uRB(secure);
            await _UWg._44D(false, false);
        }
    }
}
