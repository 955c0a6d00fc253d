/*
 * Builds and sends the IMAP SORT command, ends an IDLE session, and reads server responses that
 * carry literals announced by a trailing {N}. FetchLiteralAsync pulls each literal in chunks from
 * Transport and Buffer and appends it to one text, which finally replaces Response. EndIdleAsync
 * and FetchLiteralAsync both read and change IdleState, which also decides whether progress and
 * literal events are reported.
 */
using System;
using System.Text;
using System.Threading.Tasks;
#pragma warning disable 1591

namespace FtpClient {
  internal partial class ImapClient : ImapSessionBase {
    private async Task SortAsync() {
      // Nothing is sent when SearchCriteria is empty; the charset falls back to UTF-8, and the
      // criteria fall back to Filter and then to ALL.
      if (this.SearchCriteria.Length > 0) {
        this.ResetState();
        this.StatusText = "";
        var sortKeys = new StringBuilder();
        sortKeys.Append((this.SortKeys().StartsWith("(", StringComparison.Ordinal) ? "" : "(") + this.SearchCriteria + (this.SortKeys().EndsWith(")", StringComparison.Ordinal) ? "" : ")"));
        string charset;
        string criteria;
        charset = this.Charset().Length > 0 ? this.Charset() : "UTF-8";
        criteria = this.SortSource().Length > 0 ? this.Criteria : (this.Filter.Length > 0 ? this.Filter : "ALL");
        this.Progress = Sorting;
        // Progress holds Sorting only while the command runs and goes back to 0 afterwards.
        await this.SendCommandAsync(this.UseUid ? "UID SORT" : "SORT", sortKeys + " " + charset + " " + criteria);
        this.Progress = 0;
      }
    }

    #region EndIdleAsync
    private async Task EndIdleAsync(bool continuous) {
      await this.ReadResponseAsync(false);
      this.IdleState = _XeF;
      await this.SendLineAsync("DONE" + ResponseParser.LineEnd);
      this.Log(0, "DONE");

      // Some servers send unsolicited data between the DONE and the OK, so loop until OK.
      await this.ReadResponseAsync(true);
      // With continuous set, polling goes on until IdleState reaches 0; if the session is still
      // idling after that, it is disconnected and an OAuthException from that disconnect is
      // ignored.
      while (this.IdleState != 0 && continuous) {
        await this.PollAsync();
      }
      if (this.IsIdling && continuous) {
        try {
          await this.DisconnectAsync(false, false);
        } catch (OAuthException) { }
      }
    }
    #endregion

    #region FetchLiteralAsync
    private async Task FetchLiteralAsync() {
      try {
        this.Transport._dbI(true);
        if (this.IdleState == _Oyf || this.IdleState == _umD) {
          await this.ReceiveLineAsync();
          return;
        }

        var literalText = new FtpLogging.TextBuilder();
        // Each line ending in "}" announces a literal, so after the literal is read the loop reads
        // another line, and it stops at the first line that doesn't end in "}".
        while (true) {
          await this.ReceiveLineAsync();
          literalText._jvF(this.Response);
          if (!this.Response.EndsWith("}", StringComparison.Ordinal)) {
            break;
          }

          int FLiteralEnd;
          int FLiteralLength;

          // Read the literal in chunks to assure messages are received even if they are appended with data
          // after the literal such as FLAGS, UID, etc.  (This is fairly common for clients to include)
          FLiteralEnd = this.Response.LastIndexOf("{", StringComparison.Ordinal) + 1;

          // For a line such as "* 1 FETCH (BODY[] {342}", the text between the last "{" and the
          // final "}" is "342", which is parsed as the byte count.
          FLiteralLength = Int32.Parse(StringUtil._q0h(this.Response, FLiteralEnd, this.Response.Length - 1));

          literalText._jvF(ResponseParser.LineEnd);

          this.Parts[1]._ZCi = FLiteralLength;
          if (FLiteralLength > 0) {
            if (this.IdleState != (_NXg)) {
              this.ReportProgress(1);
            }

            this.Send(Defaults._fJg);

            int chunksize;
            int FReadSoFar = 0;
            while (FReadSoFar < FLiteralLength) {
              chunksize = FLiteralLength - FReadSoFar;
              // Each chunk is capped by both the bytes still owed and BufferedCount(); with 342
              // owed and 100 buffered, 100 bytes are taken first.
              chunksize = Math.Min(chunksize, this.BufferedCount());

              this.Transport._toE(chunksize);
              await this.ReadResponseAsync(true);

              await this.PollAsync();

              if (this.Buffer._Wpi() > 0) {
                int y = Math.Min(chunksize, this.Buffer._Wpi());
                FReadSoFar = FReadSoFar + y;

                var s = StringUtil._9wE(this.Buffer._jBc(0, y));
                // The consumed bytes are removed from the front of Buffer, so the next chunk
                // starts at offset 0.
                this.Buffer._Crh(0, y);

                if (this.IdleState != (_NXg)) {
                  this.ReportLiteralChunk(1, FReadSoFar, s);
                }

                literalText._jvF(s);
              }
            }

            await this.ReadResponseAsync(false);
            if (this.IdleState != (_NXg)) {
              this.ReportLiteralEnd(1);
            }
            this.Transport._toE(0);
            this.Send(Defaults._Bai);
            continue;
          }
        }
        this.Response = literalText._DHf();
      } finally {
        // Runs even when reading fails, so the transport flag set at the start is always cleared.
        this.Transport._dbI(false);
      }
    }
    #endregion
  }
}
#pragma warning restore 1591
