/*
 * These setters store a session setting and, when IsReady is true, execute a matching command.
 * Some execute the command before storing the value, others store it first.
 */
using System.Threading.Tasks;

namespace FtpClient {
internal partial class FtpSession : ImapSessionBase {
  private async Task SetGracefulShutdownAsync(bool enabled = true) {
    this.GracefulShutdown = enabled;
    if (enabled) {
      // Disabling sends no command and only changes the flag.
      await this.SendRawCommandAsync("GracefullyShutDownSSL=true");
    }
  }

  private async Task SetEnabledAsync(bool enabled = false) {
    if (this.IsReady()) {
      await this.ExecuteAsync(enabled ? EnableCommand : 21);
    }

    this.Enabled = enabled;
  }

  private async Task SendStateAsync(int state = 0) {
    this.LastState = state;
    if (this.IsReady()) {
      await this.ExecuteAsync(StateCommand);
    }
  }

  private async Task SetCommandAsync(string command = "") {
    if (this.BusyState != 0) {
      // Changes are rejected while BusyState is nonzero, before anything is stored.
      throw new OAuthException(BusyErrorCode, "Busy performing current action.");
    }

    if (command == null) {
      command = "";
    }

    this.CurrentCommand = command;
    if (this.IsReady()) {
      await this.ExecuteAsync(CommandCommand);
    }
  }

  private async Task SetModeAsync(int mode) {
    if (this.IsReady()) {
      if (mode == 1) {
        await this.ExecuteAsync(ModeOneCommand);
      } else if (mode == 2) {
        await this.ExecuteAsync(ModeTwoCommand);
      }
    }

    // Any mode other than 1 or 2 runs no command but is still stored.
    this.ResultCode = mode;
  }
}
}
