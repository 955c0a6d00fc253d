/*
 * Helpers for the POP3 client. One part holds the text of a STAT reply and turns a bad one into an
 * error. The other part raises the per-message ID and size events. Each raiser first writes a
 * debug trace through the global dumper when its level is above none, then calls the attached
 * handler, if there is one.
 */
using System;

namespace SBPOP3Client
{
    /// <summary>Implements POP3 client</summary>
    public partial class TElPOP3Client : SBSimpleSSL.TElCustomSimpleSSLClient {
        /// <summary>
        /// Holds the STAT reply text so GetMailboxInfo can pass it by reference to
        /// ThrowMailboxError and release it in its finally block.
        /// </summary>
        internal struct MailboxStatus
        {
            public string Info;
        }

        /// <summary>
        /// Throws on every call. Callers use it as a one-line exit when a STAT reply is negative or
        /// its count and size do not parse. The server text fills the {0} slot of the message.
        /// </summary>
        internal static void ThrowMailboxError(ref MailboxStatus Status)
        {
            throw new EElPOP3Error(108558, "Failed to get mailbox information. Server says: {0}", Status.Info);
        }

        /// <summary>
        /// ReceiveMessageIDList calls this once per listing line, passing the message number and
        /// the ID it parsed from that line.
        /// </summary>
        internal void RaiseMessageIdEvent(int Index, string ID)
        {
            if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone))
            {
                SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Mail", "SBPOP3Client", "TElPOP3Client", "DoMessageID"
                    , ("Index: " + SBStrUtils.__Global.IntToStr(Index))
                );

                SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Mail", "SBPOP3Client", "TElPOP3Client", "DoMessageID"
                    , ("ID: " + ID)
                );
            }

            // With no handler attached, the parsed pair is dropped; nothing else keeps it.
            if (FOnMessageID != null)
                FOnMessageID(this, Index, ID);
        }

        /// <summary>
        /// ReceiveMessageList calls this once per line with a size it parsed as an int, widened
        /// here to long.
        /// </summary>
        internal void RaiseMessageSizeEvent(int Index, long Size)
        {
            if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone))
            {
                SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Mail", "SBPOP3Client", "TElPOP3Client", "DoMessageSize"
                    , ("Index: " + SBStrUtils.__Global.IntToStr(Index))
                );

                SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Mail", "SBPOP3Client", "TElPOP3Client", "DoMessageSize"
                    , ("Size: " + SBStrUtils.__Global.IntToStr(Size))
                );
            }

            if (FOnMessageSize != null)
                FOnMessageSize(this, Index, Size);
        }
    }
}
