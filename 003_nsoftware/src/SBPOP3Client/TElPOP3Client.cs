/*
 * Runs a POP3 session over a connection whose SSL layer comes from the base client. Reply bytes
 * collect in FBuffer between FBufferFirst and FBufferLast. ReceiveBinary finds the next CRLF,
 * ReceiveLine or CopyBinary consumes that line, and SendCommand reduces a status line to true or
 * false through ParseReply. Open reads the greeting, keeps any bracketed timestamp for APOP and
 * may issue CAPA. Login may first upgrade with STLS, then picks USER, APOP or SASL and moves
 * FState to popTransaction, which the mailbox commands require. Multi-line replies end at a
 * single-dot line, and Close resets the session fields.
 */
using System;
using System.IO;

namespace SBPOP3Client
{
    [SBTypes.PopulateAsyncMethods(true)]
    /// <summary>Implements POP3 client</summary>
    public partial class TElPOP3Client : SBSimpleSSL.TElCustomSimpleSSLClient {
        /// <summary>
        /// Decides whether Open, Login, both or neither send CAPA on their own. The constructor
        /// sets capaBoth.
        /// </summary>
        protected internal TSBPOP3AutoCAPAMode FAutoCAPA;
        /// <summary>
        /// Receive buffer. Its length is MaxLineLength plus one, so it bounds the longest reply
        /// line, CRLF included.
        /// </summary>
        protected internal byte[] FBuffer;
        /// <summary>
        /// Unread bytes lie in FBuffer from FBufferFirst up to, but not including, FBufferLast.
        /// Every consumer resets both to 0 once they meet, so new data is read in at the front
        /// again.
        /// </summary>
        protected internal int FBufferFirst, FBufferLast;
        /// <summary>
        /// The constructor and Close set this flag and FExtUSERSupported to true. The other Ext
        /// flags stay false until a CAPA reply sets them.
        /// </summary>
        protected internal bool FExtUIDLSupported;
        protected internal bool FExtUSERSupported;
        /// <summary>
        /// Set by Open when the greeting carries a timestamp; CAPA does not touch it.
        /// </summary>
        protected internal bool FExtAPOPSupported;
        protected internal bool FExtTOPSupported;
        protected internal bool FExtRESP_CODESSupported;
        protected internal bool FExtLOGIN_DELAYSupported;
        protected internal bool FExtEXPIRESupported;
        protected internal bool FExtIMPLEMENTATIONSupported;
        protected internal bool FExtSASLSupported;
        /// <summary>
        /// Client-side mechanism names, each with an enabled flag and a priority. LoginSASL matches
        /// them against the server list through GetSuitable, and Close clears them.
        /// </summary>
        protected internal SBSASL.TElSASLMechanisms FSASLMechanisms;
        /// <summary>
        /// Mechanism names from the server's SASL capability line, without the leading keyword.
        /// </summary>
        protected internal string[] FExtSASLMechanisms;
        /// <summary>
        /// Copied from the SASL client object when LoginSASL creates it.
        /// </summary>
        protected internal SBSASL.TSBSASLSecurityLevel FSASLSecurityLevel;
        /// <summary>
        /// Bit set of allowed login methods, as Login reads it: 1 is USER/PASS, 2 is APOP, 4 is
        /// SASL. The constructor allows only 1.
        /// </summary>
        protected internal short FAuthorizations;
        /// <summary>
        /// Per-method priorities that Login compares; a higher value wins. The constructor sets
        /// USER 1, APOP 2 and SASL 3.
        /// </summary>
        protected internal int FAuthUserPriority;
        protected internal int FAuthApopPriority;
        protected internal int FAuthSaslPriority;
        protected internal string FPassword, FUsername;
        /// <summary>
        /// The EXPIRE policy in days as the server gives it. -1 stands for NEVER or for no usable
        /// value, and each successful CAPA resets it to -1 before the lines are read.
        /// </summary>
        protected internal int FExpire;
        protected internal bool FExpireUserChangeable;
        /// <summary>
        /// Seconds from the LOGIN-DELAY capability. A value that does not parse becomes 0.
        /// </summary>
        protected internal int FLoginDelay;
        /// <summary>
        /// The raw status line of the last command. SendCommand sets it, and LoginSASL also sets it
        /// when a reply is rejected.
        /// </summary>
        protected internal string FLastReply;
        protected internal string FImplementation;
        protected internal SBSSLCommon.TSBSSLMode FSSLMode;
        /// <summary>
        /// popAuthorization until one of the Login methods succeeds, then popTransaction. Close
        /// sets it back. Login helpers and mailbox commands check it through
        /// RaiseInvalidStateError.
        /// </summary>
        protected internal TSBPOP3State FState;
        /// <summary>
        /// The greeting's angle-bracketed token, brackets included, as bytes. It is null when the
        /// greeting has none or after Close. LoginAPOP hashes it, and GetExtAPOPSupported tests it.
        /// </summary>
        protected internal byte[] FTimestamp;
        /// <summary>
        /// Login reads this only together with explicit SSL mode, to decide whether to issue STLS
        /// first. Implicit mode does not consult it.
        /// </summary>
        protected internal bool FUseSSL;
        protected internal TSBPOP3TextLineEvent FOnCapability;
        protected internal TSBPOP3LogEvent FOnLog;
        protected internal TSBPOP3TextLineEvent FOnMessageLine;
        protected internal TSBPOP3MessageIdEvent FOnMessageID;
        protected internal TSBPOP3MessageSizeEvent FOnMessageSize;
        protected internal SBTypes.TSBProgressEvent FOnProgress;
        /// <summary>
        /// Runs for every CAPA line before that line is matched against the known keywords, so
        /// handlers also see capabilities the client does not track.
        /// </summary>
        protected internal virtual void DoCapability(string Info)
        {
            if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone))
                SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Mail", "SBPOP3Client", "TElPOP3Client", "DoCapability"
                    , ("Info: " + Info)
                );

            if (FOnCapability != null)
                FOnCapability(this, Info);
        }

        /// <summary>
        /// The dumper trace runs whether or not a handler is attached. The handler is reached only
        /// when the virtual LogNeeded returns true, so a subclass that overrides it must still make
        /// sure FOnLog is set.
        /// </summary>
        protected internal virtual void DoLog(TSBPOP3LogDirection Direction, string Info)
        {
            if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone))
            {
                SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Mail", "SBPOP3Client", "TElPOP3Client", "DoLog"
                    , ("Direction: " + SBStrUtils.__Global.IntToStr((int)(Direction)))
                );

                SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Mail", "SBPOP3Client", "TElPOP3Client", "DoLog"
                    , ("Info: " + Info)
                );
            }

            if (this.LogNeeded())
                FOnLog(this, Direction, Info);
        }

        protected internal virtual void DoMessageLine(string Line)
        {
            if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone))
                SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Mail", "SBPOP3Client", "TElPOP3Client", "DoMessageLine"
                    , ("Line: " + Line)
                );

            if (FOnMessageLine != null)
                FOnMessageLine(this, Line);
        }

        /// <summary>
        /// Returns true when the handler sets its cancel flag, and false when no handler is
        /// attached. The handler gets Total before Current. Total is -1 when the message size could
        /// not be fetched first.
        /// </summary>
        protected internal bool DoProgressCancel(long Current, long Total)
        {
            bool Result = false;
            if (FOnProgress != null)
            {
                bool __InternalCancel = default(bool);
                __InternalCancel = Result;
                FOnProgress(this, Total, Current, ref __InternalCancel);
                Result = __InternalCancel;
            };
            return Result;
        }

        /// <summary>
        /// Copies one line, CRLF included, from the front of the buffer into Target at StartIndex,
        /// then consumes Count bytes. A leading '.' is not copied, so Count-1 bytes are written
        /// while Count are consumed. Example: "..a\r\n" with Count 5 writes ".a\r\n", four bytes,
        /// and moves FBufferFirst on by 5.
        /// </summary>
        protected internal void CopyBinary(byte[] Target, int StartIndex, int Count)
        {
            if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone))
            {
                SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, this.InternalObjectID, "Mail", "SBPOP3Client", "TElPOP3Client", "CopyBinary"
                    , "Target:"
                );

                SBDumper.__Global.Dumper().WriteBinary(SBDumper.TSBDumperDetailLevel.ddlTrace, this.InternalObjectID, "Mail", "SBPOP3Client", "TElPOP3Client", "CopyBinary"
                    , Target, 0, ((Target != null) ? Target.Length : 0)
                );

                SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Mail", "SBPOP3Client", "TElPOP3Client", "CopyBinary"
                    , ("StartIndex: " + SBStrUtils.__Global.IntToStr(StartIndex))
                );

                SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Mail", "SBPOP3Client", "TElPOP3Client", "CopyBinary"
                    , ("Count: " + SBStrUtils.__Global.IntToStr(Count))
                );
            }

			// With a zero count nothing is copied or logged, and the window is left as it is.
			if (Count == 0)
				return;

            // Count is clamped to the bytes held, so asking for more than one buffered line copies
            // only what is there.
            if (Count > FBufferLast - FBufferFirst)
                Count = FBufferLast - FBufferFirst;

            // The space check uses the full Count, even on a dot line where one byte fewer is
            // written. A null Target counts as zero length and fails any non-zero count.
            if (StartIndex + Count > ((Target != null) ? Target.Length : 0))
				throw new EElPOP3Error(108553, "Insufficient buffer space");

            if (FBuffer[FBufferFirst] == 46)
                SBBufferUtils.__Global.SBMove(FBuffer, FBufferFirst + 1, Target, StartIndex, Count - 1);
            else
                SBBufferUtils.__Global.SBMove(FBuffer, FBufferFirst, Target, StartIndex, Count);

            // The log text leaves out the last two bytes, which are the CRLF when Count is a full
            // line length from ReceiveBinary.
            if (this.LogNeeded())
                this.DoLog(TSBPOP3LogDirection.popReceived, SBUtils.__Global.StringOfBytes(FBuffer, FBufferFirst, Count - 2));

            // Resetting an emptied window to 0 gives ReceiveBinary the whole buffer tail for its
            // next read.
            FBufferFirst += Count;
            if (FBufferFirst == FBufferLast)
            {
                FBufferFirst = 0;
                FBufferLast = 0;
            }
        }

        /// <summary>
        /// Stream form of CopyBinary. It drops a leading '.' from every line it is given. For
        /// ReceiveMessage(Index, Stream) and ReceiveMessageLines(Index, LineCount, Stream), which
        /// pass raw lines, this is the only dot-unstuffing. Target is written to without a null
        /// check, and there is no space check.
        /// </summary>
        protected internal void CopyBinary(Stream Target, int Count)
        {
            if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone))
            {
                if (Target != null)
                {
                    SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, this.InternalObjectID, "Mail", "SBPOP3Client", "TElPOP3Client", "CopyBinary"
                        , "Target:"
                    );

                    SBDumper.__Global.Dumper().WriteBinary(SBDumper.TSBDumperDetailLevel.ddlTrace, this.InternalObjectID, "Mail", "SBPOP3Client", "TElPOP3Client", "CopyBinary"
                        , Target
                    );
                }

                SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Mail", "SBPOP3Client", "TElPOP3Client", "CopyBinary"
                    , ("Count: " + SBStrUtils.__Global.IntToStr(Count))
                );
            }

			if (Count == 0)
				return;

            if (Count > FBufferLast - FBufferFirst)
                Count = FBufferLast - FBufferFirst;

            if (FBuffer[FBufferFirst] == 46)
                Target.Write(FBuffer, FBufferFirst + 1, Count - 1);
            else
                Target.Write(FBuffer, FBufferFirst, Count);

            if (this.LogNeeded())
                this.DoLog(TSBPOP3LogDirection.popReceived, SBUtils.__Global.StringOfBytes(FBuffer, FBufferFirst, Count - 2));

            FBufferFirst += Count;
            if (FBufferFirst == FBufferLast)
            {
                FBufferFirst = 0;
                FBufferLast = 0;
            }
        }

        /// <summary>
        /// Sends CAPA and, on +OK, rebuilds the Ext flags from the lines that follow, up to the
        /// single-dot terminator. It returns false, or throws when RaiseOnFailure is set, if the
        /// server answers -ERR. Flags are cleared only after +OK, so a failed CAPA keeps earlier
        /// values.
        /// </summary>
        protected internal bool InternalGetCapabilities(bool RaiseOnFailure)
        {
            bool Result = true;
            if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone))
                SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Mail", "SBPOP3Client", "TElPOP3Client", "InternalGetCapabilities"
                    , ("RaiseOnFailure: " + SBUtils.__Global.SBBoolToStr(RaiseOnFailure))
                );

            {
                string Line;
                Result = this.SendCommand("CAPA", out Line);
                if (!Result)
                {
                    // Open, Login and EstablishSSLSession pass false, so a server without CAPA
                    // does not stop them. GetCapabilities passes true.
                    if (!RaiseOnFailure)
                        return Result;

                    EElPOP3Error __InternalEx = default(EElPOP3Error);
                    __InternalEx = new EElPOP3Error(108559, "Failed to get capabilities. Server says: {0}", Line);
                    throw __InternalEx;
                }

                FExtUIDLSupported = false;
                FExtUSERSupported = false;
                FExtTOPSupported = false;
                FExtRESP_CODESSupported = false;
                FExtLOGIN_DELAYSupported = false;
                FExtEXPIRESupported = false;
                FExpire = -1;
                FExpireUserChangeable = false;
                FExtIMPLEMENTATIONSupported = false;
                FExtSASLSupported = false;

                while (true)
                {
                    Line = this.ReceiveLine();
                    // Capability lines are compared with "." as received; no dot-unstuffing is
                    // applied to them.
                    if (Line == new String('.', 1))
                        break;

                    this.DoCapability(Line);

                    // Bare keywords must match the whole line, so "TOP" matches but "TOP extra"
                    // does not. Keywords that carry values are matched by prefix, trailing space
                    // included.
                    if (SBStrUtils.__Global.StringEquals(Line,"USER", true))
                        FExtUSERSupported = true;
                    else if (SBStrUtils.__Global.StringEquals(Line, "UIDL", true))
                        FExtUIDLSupported = true;
                    else if (SBStrUtils.__Global.StringEquals(Line, "TOP", true))
                        FExtTOPSupported = true;
                    else if (SBStrUtils.__Global.StringEquals(Line, "RESP-CODES", true))
                        FExtRESP_CODESSupported = true;
                    else if (SBStrUtils.__Global.StringStartsWith(Line, "LOGIN-DELAY ", true))
                    {
                        FExtLOGIN_DELAYSupported = true;
                        // Index 11 is just past "LOGIN-DELAY", so "LOGIN-DELAY 900" leaves " 900",
                        // which trims to 900. "LOGIN-DELAY x" gives 0.
                        FLoginDelay = SBStrUtils.__Global.StrToIntDef(SBStrUtils.__Global.StringTrim(SBStrUtils.__Global.StringSubstring(Line, 11)), 0);
                    }
                    else if (SBStrUtils.__Global.StringStartsWith(Line, "EXPIRE ", true))
                        {
                        int ExpireValue = 0;
                        string[] Strs = default(string[]);
                        // Splits on spaces. "EXPIRE 30" gives two parts and "EXPIRE 30 USER" gives
                        // three, which picks the branch below.
                        Strs = SBStrUtils.__Global.StringSplit(Line,' ', true);
                        if ((Strs ?? new string[0]).Length == 2)
                        {
                            // Two-part form: NEVER sets -1, a non-negative integer is taken as is,
                            // and anything else leaves the -1 set by the reset above. FExpire is
                            // then -1 or non-negative, so the flag ends true in this branch.
                            if (SBStrUtils.__Global.StringEquals(Strs[1],"NEVER", true))
                                FExpire = -1;
                            else if (SBStrUtils.__Global.TryStrToInt(Strs[1], out ExpireValue) && (ExpireValue >= 0))
                                FExpire = ExpireValue;

                            FExtEXPIRESupported = FExpire < 0 ? FExpire == -1 : true;
                        }
                        else if ((Strs ?? new string[0]).Length >= 3)
                        {
                            // Three-part form, as in "EXPIRE 30 USER": 30 goes to FExpire and USER
                            // marks the policy as user-changeable. Result is true here because
                            // CAPA succeeded. So with FExpire still -1, the flag follows
                            // FExpireUserChangeable: "EXPIRE NEVER USER" gives true, and "EXPIRE
                            // NEVER X" gives false.
                            if ((SBStrUtils.__Global.TryStrToInt(Strs[1], out ExpireValue) && (ExpireValue >= 0)))
                                FExpire = ExpireValue;

                            if (SBStrUtils.__Global.StringEquals(Strs[2],"USER", true))
                                FExpireUserChangeable = true;

                            FExtEXPIRESupported = FExpire < 0 ? FExpireUserChangeable == Result : true;
                        }

                        SBUtils.__Global.ReleaseArray<string>(ref Strs);
                    }
                    else if (SBStrUtils.__Global.StringStartsWith(Line, "IMPLEMENTATION ", true))
                    {
                        FExtIMPLEMENTATIONSupported = true;
                        // Index 14 is just past "IMPLEMENTATION"; trimming removes the separating
                        // space.
                        FImplementation = SBStrUtils.__Global.StringTrim(SBStrUtils.__Global.StringSubstring(Line, 14));
                    }
                    else if (SBStrUtils.__Global.StringStartsWith(Line, "SASL ", true))
                        {
                        int i = 0;
                        string[] Strs = default(string[]);
                        // Strs[0] is the keyword itself, so the array gets one slot fewer than the
                        // split. "SASL PLAIN LOGIN" gives {"PLAIN", "LOGIN"}.
                        Strs = SBStrUtils.__Global.StringSplit(Line,' ', true);
                        SBUtils.__Global.SetLength(ref FExtSASLMechanisms, (Strs ?? new string[0]).Length - 1);
                        int __for_0_max = (FExtSASLMechanisms ?? new string[0]).Length - 1;
                        for (i = 0; i <= __for_0_max; i++)
                            FExtSASLMechanisms[i] = Strs[i + 1];
                        FExtSASLSupported = true;
                        SBUtils.__Global.ReleaseArray<string>(ref Strs);
                    }

                    SBUtils.__Global.ReleaseString(ref Line);
                }
            }

            if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone))
                SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Mail", "SBPOP3Client", "TElPOP3Client", "InternalGetCapabilities"
                    , ("Result: " + SBUtils.__Global.SBBoolToStr(Result))
                );

            return Result;
        }

        /// <summary>
        /// Builds the APOP digest as the MD5 of the timestamp bytes followed by the password bytes,
        /// and sends "APOP &lt;user&gt; &lt;hex digest&gt;". The timestamp keeps its angle
        /// brackets, as Open stored them. With no timestamp, only the password is hashed. Requires
        /// popAuthorization.
        /// </summary>
        protected internal void LoginAPOP()
        {
            if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone))
                SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Mail", "SBPOP3Client", "TElPOP3Client", "LoginAPOP"
                    , ("FState: " + SBStrUtils.__Global.IntToStr((int)(FState)))
                );

            if (FState != TSBPOP3State.popAuthorization)
                SBPOP3Client.__Global.RaiseInvalidStateError(FState);

            SBMD.TMD5Context MD5Context = default(SBMD.TMD5Context);
            SBMD.__Global.InitializeMD5(ref MD5Context);
            if ((FTimestamp ?? new byte[0]).Length > 0)
                SBMD.__Global.HashMD5(ref MD5Context, FTimestamp, (uint)((FTimestamp != null) ? FTimestamp.Length : 0));

            {
                byte[] __InternalPassword = null;
                __InternalPassword = SBUtils.__Global.BytesOfString(Password);
                if ((__InternalPassword ?? new byte[0]).Length > 0)
                {
                    SBMD.__Global.HashMD5(ref MD5Context, __InternalPassword, (uint)((__InternalPassword != null) ? __InternalPassword.Length : 0));
                    // The byte copy of the password is released right after it is hashed, not left
                    // until the method ends.
                    SBUtils.__Global.ReleaseArray<byte>(ref __InternalPassword, true);
                }
            };

            SBTypes.TMessageDigest128 Digest = SBMD.__Global.FinalizeMD5(ref MD5Context);

            string Line = SBBufferUtils.__Global.DigestToStr128(Digest, true);

            string Command = ("APOP " + Username + " " + Line);

            SBUtils.__Global.ReleaseString(ref Line);

            string Reason = null;

            // The finally block releases Command and Reason whether the server accepts or the
            // error below is thrown.
            try
            {
                if (!this.SendCommand(Command, out Reason))
                {
                    EElPOP3Error __InternalEx = default(EElPOP3Error);
                    __InternalEx = new EElPOP3Error(108555, "Authorization failed. Server says: {0}", Reason);
                    throw __InternalEx;
                }
            }
            finally
            {
                SBUtils.__Global.ReleaseString(ref Command);
                SBUtils.__Global.ReleaseString(ref Reason);
            };

            // State moves only after +OK. An error leaves the client in popAuthorization, so
            // another Login attempt is possible.
            FState = TSBPOP3State.popTransaction;
        }

        /// <summary>
        /// Sends USER and then PASS, each as its own command. If USER is rejected, the exception is
        /// thrown before PASS is sent. The password appears as-is on the wire, but SendCommand
        /// masks it in the logs.
        /// </summary>
        protected internal void LoginUSER()
        {
            if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone))
                SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Mail", "SBPOP3Client", "TElPOP3Client", "LoginUSER"
                    , ("FState: " + SBStrUtils.__Global.IntToStr((int)(FState)))
                );

            if (FState != TSBPOP3State.popAuthorization)
                SBPOP3Client.__Global.RaiseInvalidStateError(FState);

            {
                string Command = null;
                string Reason = null;
                try
                {
                    Command = ("USER " + Username);
                    if (!this.SendCommand(Command, out Reason))
                    {
                        EElPOP3Error __InternalEx = default(EElPOP3Error);
                        __InternalEx = new EElPOP3Error(108555, "Authorization failed. Server says: {0}", Reason);
                        throw __InternalEx;
                    }

                    // Both strings are released before reuse, so the PASS step starts with empty
                    // Command and Reason slots.
                    SBUtils.__Global.ReleaseString(ref Command);
                    SBUtils.__Global.ReleaseString(ref Reason);
                    Command = ("PASS " + Password);
                    if (!this.SendCommand(Command, out Reason))
                    {
                        EElPOP3Error __InternalEx = default(EElPOP3Error);
                        __InternalEx = new EElPOP3Error(108555, "Authorization failed. Server says: {0}", Reason);
                        throw __InternalEx;
                    }
                }
                finally
                {
                    SBUtils.__Global.ReleaseString(ref Command);
                    SBUtils.__Global.ReleaseString(ref Reason);
                }
            };

            FState = TSBPOP3State.popTransaction;
        }

        /// <summary>
        /// Picks a mechanism both sides support, creates a SASL client for it and feeds it the
        /// credentials. The AUTH exchange then runs: each "+ " line carries a base64 challenge, and
        /// the client answers with a base64 response on its own line. The final status line decides
        /// success. The client object is freed in the finally block on every path.
        /// </summary>
        protected internal void LoginSASL()
        {
            if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone))
            {
                SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, this.InternalObjectID, "Mail", "SBPOP3Client", "TElPOP3Client", "LoginSASL"
                    , ("Client supported SASL mechanisms: " + FSASLMechanisms.Text)
                );

                SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlTrace, this.InternalObjectID, "Mail", "SBPOP3Client", "TElPOP3Client", "LoginSASL"
                    , ("Server supported SASL mechanisms: " + SBStrUtils.__Global.StringJoin(' ', FExtSASLMechanisms))
                );
            }

            // GetSuitable compares the client set with the server list taken from CAPA. Login
            // routes here only when CAPA advertised SASL, so that list has been filled.
            string SASLMechanism = FSASLMechanisms.GetSuitable(FExtSASLMechanisms);
            if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone))
                SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Mail", "SBPOP3Client", "TElPOP3Client", "LoginSASL"
                    , ("Selected SASL mechanism: " + SASLMechanism)
                );

            // An empty result, from no overlap or an empty client set, stops the login before
            // anything is sent.
            if (SBStrUtils.__Global.StringIsEmpty(SASLMechanism))
            {
                EElPOP3Error __InternalEx = default(EElPOP3Error);
                __InternalEx = new EElPOP3Error(108555, "No SASL mechanisms supported by both the client and the server");
                throw __InternalEx;
            }

            SBSASL.TElSASLClient SASLClient = SBSASL.__Global.CreateSASLClient(SASLMechanism);
            try
            {
                // The property names are read by the SASL client. The password serves both as
                // Password and, trimmed, as AccessToken. URI is "pop/" followed by the server
                // address.
                SASLClient["UserName"] = Username;
                SASLClient["Password"] = Password;
                SASLClient["AuthID"] = Username;
                SASLClient["AccessToken"] = SBStrUtils.__Global.StringTrim(Password);
                SASLClient["URI"] = ("pop/" + Address);
                SASLClient["HTTPMode"] = "no";
                FSASLSecurityLevel = SASLClient.SecurityLevel;

                byte[] InBuffer = null;
                byte[] OutBuffer = null;
                SBUtils.__Global.SetLength(ref InBuffer, 0);
                SBUtils.__Global.SetLength(ref OutBuffer, 0);
                // An empty challenge asks the mechanism for its initial response. Mechanisms with
                // nothing to send first return an empty OutBuffer.
                SASLClient.ProcessChallenge(InBuffer, out OutBuffer);

                string Line;
                // There are three ways to open the exchange. With no initial response, a bare AUTH
                // is sent and the server's challenge is awaited. With an initial response from a
                // mechanism other than NTLM or XOAUTH2, a bare AUTH is sent, a "+ " line is
                // awaited, and then the response goes on its own line. For NTLM and XOAUTH2, the
                // response is appended to the AUTH line.
                if ((OutBuffer ?? new byte[0]).Length == 0)
                {
                    Line = ("AUTH " + SASLClient.MechanismName);
                    this.SendText((Line + "\r\n"));
                    this.DoLog(TSBPOP3LogDirection.popSent, Line);
                    SBUtils.__Global.ReleaseString(ref Line);
                }
                else if (
                    (!SBStrUtils.__Global.StringEqualsIgnoreCase(SASLClient.MechanismName, "NTLM")) && (!SBStrUtils.__Global.StringEqualsIgnoreCase(SASLClient.MechanismName, "XOAUTH2"))
                )
                {
                    Line = ("AUTH " + SASLClient.MechanismName);
                    this.SendText((Line + "\r\n"));
                    this.DoLog(TSBPOP3LogDirection.popSent, Line);
                    SBUtils.__Global.ReleaseString(ref Line);
                    Line = this.ReceiveLine();
                    // Only a line starting with "+ ", space included, counts as the go-ahead.
                    // Anything else, such as an early -ERR, is stored as the last reply and
                    // reported as a malformed reply.
                    if (!SBStrUtils.__Global.StringStartsWith(Line,"+ "))
                    {
                        FLastReply = Line;
                        EElPOP3Error __InternalEx = default(EElPOP3Error);
                        __InternalEx = new EElPOP3Error(108552, "Invalid format of server reply: {0}", Line);
                        throw __InternalEx;
                    }

                    Line = SBEncoding.__Global.Base64EncodeArray(OutBuffer);
                    this.SendText((Line + "\r\n"));
                    this.DoLog(TSBPOP3LogDirection.popSent, Line);
                    SBUtils.__Global.ReleaseString(ref Line);
                }
                else
                {
                    Line = ("AUTH " + SASLClient.MechanismName + " " + SBEncoding.__Global.Base64EncodeArray(OutBuffer));
                    SBUtils.__Global.ReleaseArray<byte>(ref OutBuffer);
                    this.SendText((Line + "\r\n"));
                    this.DoLog(TSBPOP3LogDirection.popSent, Line);
                    SBUtils.__Global.ReleaseString(ref Line);
                }

                // This first reply after the opening step may be another challenge or the final
                // status; the loop below handles any number of challenges.
                Line = this.ReceiveLine();
                {
                    string line = default(string);
                    int ErrorCode = 0;
                    string ErrorMessage = SBStrUtils.__Global.EmptyString;
                    while (SBStrUtils.__Global.StringStartsWith(Line, "+ "))
                    {
                        // The two-character "+ " prefix is cut off, and the rest is base64. A line
                        // "+ AAEC" becomes the bytes 0x00 0x01 0x02.
                        InBuffer = SBEncoding.__Global.Base64DecodeArray(SBStrUtils.__Global.StringSubstring(Line, 2));
                        SBUtils.__Global.ReleaseString(ref Line);
                        try
                        {
                            SASLClient.ProcessChallenge(InBuffer, out OutBuffer);
                        }
                        catch (SBSASL.EElSASLError E)
                        {
                            ErrorCode = E.ErrorCode;
                            ErrorMessage = E.Message;
                            this.SendText("\r\n");
                            this.DoLog(TSBPOP3LogDirection.popSent, SBStrUtils.__Global.EmptyString);
                            Line = this.ReceiveLine();
                            break;
                        }

                        SBUtils.__Global.ReleaseArray<byte>(ref InBuffer);
                        line = SBEncoding.__Global.Base64EncodeArray(OutBuffer);
                        SBUtils.__Global.ReleaseArray<byte>(ref OutBuffer);
                        this.SendText((line + "\r\n"));
                        this.DoLog(TSBPOP3LogDirection.popSent, line);
                        SBUtils.__Global.ReleaseString(ref line);
                        Line = this.ReceiveLine();
                    }

                    // The lowercase line is reused here as the reason text. A positive reply
                    // counts as success even when the mechanism had failed above.
                    if (!this.ParseReply(Line, out line))
                    {
                        FLastReply = Line;
                        if (ErrorCode == 0)
                        {
                            EElPOP3Error __InternalEx = default(EElPOP3Error);
                            __InternalEx = new EElPOP3Error(108555, "Authorization failed. Server says: {0}", line);
                            throw __InternalEx;
                        }
                        else
                        {
                            EElPOP3Error __InternalEx = default(EElPOP3Error);
                            __InternalEx = new EElPOP3Error(108555, ErrorCode, "Authorization failed. Server says: {0}", line);
                            throw __InternalEx;
                        }
                    }

                    // Only the success path moves the state. Each exception above leaves
                    // popAuthorization.
                    FState = TSBPOP3State.popTransaction;
                    SBUtils.__Global.ReleaseString(ref Line);
                    SBUtils.__Global.ReleaseString(ref line);
                }
            }
            finally
            {
                // FreeAndNil takes an object by reference, so a typed local is copied out, freed
                // and copied back. The same pattern appears below for lists, streams and MIME
                // objects.
                object copy_12 = SASLClient;
                SBUtils.__Global.FreeAndNil(ref copy_12);
                SASLClient = (SBSASL.TElSASLClient)(copy_12);
            }
        }

        /// <summary>
        /// True whenever an OnLog handler is attached. DoLog and both CopyBinary methods check it
        /// so log strings are built only when someone will read them.
        /// </summary>
        protected internal virtual bool LogNeeded()
        {
            bool Result = this.FOnLog != null;
            return Result;
        }

        /// <summary>
        /// Returns true for "+OK..." and false for "-ERR...", with Reason set to the trimmed text
        /// after the status word. It throws for an empty reply and for any other prefix. "+OK 2
        /// 320" gives true and "2 320", a bare "-ERR" gives false and "", and "* x" throws.
        /// </summary>
        protected internal bool ParseReply(string Reply, out string Reason)
        {
            if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone))
                SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Mail", "SBPOP3Client", "TElPOP3Client", "ParseReply"
                    , ("Reply: " + Reply)
                );

            if (SBStrUtils.__Global.StringIsEmpty(Reply))
            {
                EElPOP3Error __InternalEx = default(EElPOP3Error);
                __InternalEx = new EElPOP3Error(108551, "Server reply cannot be empty");
                throw __InternalEx;
            }

            Reason = SBStrUtils.__Global.EmptyString;
            bool Result = default(bool);
            if (SBStrUtils.__Global.StringStartsWith(Reply, "+OK"))
            {
                Result = true;
                // A bare status word returns at once with an empty Reason, so the closing trace is
                // skipped.
                if (((Reply != null) ? Reply.Length : 0) == 3)
                    return Result;

                Reason = SBStrUtils.__Global.StringTrim(SBStrUtils.__Global.StringSubstring(Reply, 3));
            }
            else if (SBStrUtils.__Global.StringStartsWith(Reply, "-ERR"))
            {
                Result = false;
                if (((Reply != null) ? Reply.Length : 0) == 4)
                    return Result;

                Reason = SBStrUtils.__Global.StringTrim(SBStrUtils.__Global.StringSubstring(Reply, 4));
            }
            else
            {
                EElPOP3Error __InternalEx = default(EElPOP3Error);
                __InternalEx = new EElPOP3Error(108552, "Invalid format of server reply: {0}", Reply);
                throw __InternalEx;
            }

            if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone))
            {
                SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Mail", "SBPOP3Client", "TElPOP3Client", "ParseReply"
                    , ("Reason: " + Reason)
                );

                SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Mail", "SBPOP3Client", "TElPOP3Client", "ParseReply"
                    , ("Result: " + SBUtils.__Global.SBBoolToStr(Result))
                );
            }

            return Result;
        }

        /// <summary>
        /// Returns the length of the next line, CRLF included, reading from the connection until
        /// one is complete; nothing is consumed. The line starts at FBufferFirst. With FBufferFirst
        /// 5 and the CR at index 9, the result is 9-5+2 = 6.
        /// </summary>
        protected internal int ReceiveBinary()
        {
            while (true)
            {
                if (FBufferLast - FBufferFirst >= 2)
                {
                    int CRLF = 0;
                    CRLF = SBPOP3Client.__Global.CRLFPos(FBuffer, FBufferFirst, FBufferLast - FBufferFirst);
                    if (CRLF >= 0)
                    {
                        // CRLFPos's result is used as an absolute buffer index of the CR, hence
                        // the subtraction of FBufferFirst.
                        int Result = CRLF - FBufferFirst + 2;
                        return Result;
                    }
                }

                // A full buffer that already starts at 0 cannot make room, so a line that does not
                // fit in MaxLineLength+1 bytes ends with this error.
                if ((FBufferLast >= ((FBuffer != null) ? FBuffer.Length : 0)) && (FBufferFirst == 0))
                {
                    EElPOP3Error __InternalEx = default(EElPOP3Error);
                    __InternalEx = new EElPOP3Error(108554, "Server response contains too long line");
                    throw __InternalEx;
                }

                // The unread bytes are moved to the front only when fewer than 10 bytes are free
                // at the tail. With a 10001-byte buffer, FBufferFirst 9000 and FBufferLast 9995,
                // the 995 bytes move to offset 0 and FBufferLast becomes 995.
                if ((((FBuffer != null) ? FBuffer.Length : 0) - FBufferLast < 10) && (FBufferFirst > 0))
                {
                    SBBufferUtils.__Global.SBMove(FBuffer, FBufferFirst, FBuffer, 0, FBufferLast - FBufferFirst);
                    FBufferLast -= FBufferFirst;
                    FBufferFirst = 0;
                }

                int ReceivedData;
                ReceivedData = ((FBuffer != null) ? FBuffer.Length : 0) - FBufferLast;
                // Reads as many bytes as the tail can hold. FBufferLast grows by the count
                // actually read, and the loop tests again for a CRLF.
                ReceivedData = this.ReceiveData(FBuffer, FBufferLast, ReceivedData, false);
                FBufferLast += ReceivedData;
            }

        }

        /// <summary>
        /// Decodes the next line without its CRLF, logs it and consumes the line together with its
        /// CRLF. No dot-unstuffing is done here; callers handle a leading '.' themselves.
        /// </summary>
        protected internal string ReceiveLine()
        {
            int CRLF = this.ReceiveBinary();
            string Result = SBUtils.__Global.StringOfBytes(FBuffer, FBufferFirst, CRLF - 2);
            this.DoLog(TSBPOP3LogDirection.popReceived, Result);
            FBufferFirst += CRLF;
            if (FBufferFirst == FBufferLast)
            {
                FBufferFirst = 0;
                FBufferLast = 0;
            }

            if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone))
                SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Mail", "SBPOP3Client", "TElPOP3Client", "ReceiveLine"
                    , ("Result: " + Result)
                );

            return Result;
        }

        /// <summary>
        /// Writes the command with CRLF, reads exactly one status line into FLastReply and parses
        /// it. Any multi-line body that follows is left in the buffer for the caller. A command
        /// starting with "PASS " is logged as "PASS ********", in both the dumper and OnLog, while
        /// the wire gets the real text.
        /// </summary>
        protected internal bool SendCommand(string Command, out string Reason)
        {
            string LogCommand = ((Command != null) && Command.StartsWith("PASS ", StringComparison.OrdinalIgnoreCase)) ? "PASS ********" : Command;
            if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone))
                SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Mail", "SBPOP3Client", "TElPOP3Client", "SendCommand"
                    , ("Command: " + LogCommand)
                );

            // Checked before sending, so commands on a closed client fail with this error rather
            // than in the transport.
            if (!this.Active)
            {
                EElPOP3Error __InternalEx = default(EElPOP3Error);
                __InternalEx = new EElPOP3Error(108545, "Cannot perform this operation on closed connection");
                throw __InternalEx;
            }

            this.SendText((Command + "\r\n"));
            this.DoLog(TSBPOP3LogDirection.popSent, LogCommand);
            FLastReply = this.ReceiveLine();
            bool Result = this.ParseReply(FLastReply, out Reason);
            if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone))
            {
                SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Mail", "SBPOP3Client", "TElPOP3Client", "SendCommand"
                    , ("Reason: " + Reason)
                );

                SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Mail", "SBPOP3Client", "TElPOP3Client", "SendCommand"
                    , ("Result: " + SBUtils.__Global.SBBoolToStr(Result))
                );
            }

            return Result;
        }

        /// <summary>
        /// Sends STLS, and only after +OK starts the TLS handshake on the same connection. It then
        /// re-reads the capabilities over the secured channel, where the server may list them
        /// differently. A CAPA failure at that point is ignored.
        /// </summary>
        protected internal void EstablishSSLSession()
        {
            if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != SBDumper.TSBDumperDetailLevel.ddlNone))
                SBDumper.__Global.Dumper().WriteString(SBDumper.TSBDumperDetailLevel.ddlDebug, this.InternalObjectID, "Mail", "SBPOP3Client", "TElPOP3Client", "EstablishSSLSession"
                    , ("FState: " + SBStrUtils.__Global.IntToStr((int)(FState)))
                );

            if (FState != TSBPOP3State.popAuthorization)
                SBPOP3Client.__Global.RaiseInvalidStateError(FState);

            string Reason;
            if (!this.SendCommand("STLS", out Reason))
            {
                EElPOP3Error __InternalEx = default(EElPOP3Error);
                __InternalEx = new EElPOP3Error(108560, "Failed to establish SSL session. Server says: {0}", Reason);
                throw __InternalEx;
            }

            SBUtils.__Global.ReleaseString(ref Reason);
            this.StartTLS();
            this.InternalGetCapabilities(false);
        }

        /// <summary>
        /// The buffer holds NewValue+1 bytes. Because the check is made after the increment, 999 is
        /// the smallest accepted MaxLineLength. The same size is a no-op. With no unread data, the
        /// buffer is simply resized. Otherwise the unread bytes move to the front of a new buffer,
        /// provided they fit.
        /// </summary>
        protected internal void SetMaxLineLength(int NewValue)
        {
            int OldValue;
            byte[] _NewBuffer = null;

            OldValue = (FBuffer != null) ? FBuffer.Length : 0;
            NewValue++;
            if (OldValue != NewValue)
            {
                if (NewValue < 1000)
                {
                    EElPOP3Error __InternalEx = default(EElPOP3Error);
                    __InternalEx = new EElPOP3Error(108548, "Line length cannot be least than 1000 octets");
                    throw __InternalEx;
                }
                else if (FBufferFirst == FBufferLast)
                {
                    // The window is empty, so its indices can restart at 0 with no data to move.
                    SBUtils.__Global.SetLength(ref FBuffer, NewValue);
                    FBufferFirst = 0;
                    FBufferLast = 0;
                }
                else
                {
                    if (FBufferLast - FBufferFirst > NewValue)
                    {
                        EElPOP3Error __InternalEx = default(EElPOP3Error);
                        __InternalEx = new EElPOP3Error(108549, "Buffer of the specified size cannot hold the already received data");
                        throw __InternalEx;
                    }
                    else
                    {
                        SBUtils.__Global.SetLength(ref _NewBuffer, NewValue);
                        SBBufferUtils.__Global.SBMove(FBuffer, FBufferFirst, _NewBuffer, 0, FBufferLast - FBufferFirst);
                        FBuffer = _NewBuffer;
                        _NewBuffer = null;
                        FBufferLast -= FBufferFirst;
                        FBufferFirst = 0;
                    }
                }
            }
        }

        /// <summary>
        /// Allowed only while the connection is closed. The switch reads the new mode. It swaps
        /// only the default ports 110 and 995 and keeps any other port.
        /// </summary>
        protected internal void SetSSLMode(SBSSLCommon.TSBSSLMode Value)
        {
            // The port and the SSL layer are fixed at connect time, which is why a change is
            // refused while connected.
            if (this.Active)
            {
                EElPOP3Error __InternalEx = default(EElPOP3Error);
                __InternalEx = new EElPOP3Error(108546, "Cannot perform this operation on open connection");
                throw __InternalEx;
            }
            else if (FSSLMode != Value)
            {
                switch (Value)
                {
                    case SBSSLCommon.TSBSSLMode.smNone:
                    case SBSSLCommon.TSBSSLMode.smExplicit:
                        if (Port == 995)
                            Port = 110;
                        break;
                    case SBSSLCommon.TSBSSLMode.smImplicit:
                        if (Port == 110)
                            Port = 995;
                        break;
                }

                FSSLMode = Value;
                // Implicit mode turns the SSL layer on from the first byte. Explicit mode and none
                // start in plain text, and explicit mode upgrades later through STLS in Login.
                FClient.Enabled = FSSLMode == SBSSLCommon.TSBSSLMode.smImplicit;
            }
        }

        /// <summary>
        /// Answers from the greeting timestamp rather than from the flag, and throws while
        /// disconnected because no greeting has been read then.
        /// </summary>
        protected internal bool GetExtAPOPSupported()
        {
            if (!this.Active)
            {
                EElPOP3Error __InternalEx = default(EElPOP3Error);
                __InternalEx = new EElPOP3Error(108545, "Cannot perform this operation on closed connection");
                throw __InternalEx;
            }

            bool Result = FTimestamp != null;
            return Result;
        }

        /// <summary>
        /// The reverse of SetMaxLineLength: the 10001-byte buffer made by the constructor reports
        /// 10000.
        /// </summary>
        protected internal int GetMaxLineLength()
        {
            int Result = (FBuffer != null) ? FBuffer.Length : 0;
            Result--;
            return Result;
        }

        protected internal bool GetSSLActive()
        {
            bool Result = FClient.Active;
            return Result;
        }

        protected internal bool GetSASLMechanism(string Name)
        {
            bool Result = FSASLMechanisms[Name];
            return Result;
        }

        protected internal void SetSASLMechanism(string Name, bool Value)
        {
            FSASLMechanisms[Name] = Value;
        }

        protected internal int GetSASLMechanismPriority(string Name)
        {
            int Result = FSASLMechanisms.get_Priority(Name);
            return Result;
        }

        protected internal void SetSASLMechanismPriority(string Name, int Value)
        {
            FSASLMechanisms.set_Priority(Name, Value);
        }

        /// <summary>
        /// Maps a single method code, 1, 2 or 4, to its priority. Any other value, including a
        /// combination such as 3, gives 0.
        /// </summary>
        protected internal int GetAuthPriority(short Auth)
        {
            int Result = 0;
            switch (Auth)
            {
                case 1:
                    Result = FAuthUserPriority;
                    break;
                case 2:
                    Result = FAuthApopPriority;
                    break;
                case 4:
                    Result = FAuthSaslPriority;
                    break;
                default:
                    Result = 0;
                    break;
            }

            return Result;
        }

        /// <summary>
        /// Codes other than 1, 2 and 4 are ignored, so no combined value sets several priorities at
        /// once.
        /// </summary>
        protected internal void SetAuthPriority(short Auth, int Value)
        {
            switch (Auth)
            {
                case 1:
                    FAuthUserPriority = Value;
                    break;
                case 2:
                    FAuthApopPriority = Value;
                    break;
                case 4:
                    FAuthSaslPriority = Value;
                    break;
            }
        }

        /// <summary>
        /// True only when every bit in Auth is allowed. With FAuthorizations 5, Auth 4 gives true
        /// and Auth 6 gives false; Auth 0 gives true.
        /// </summary>
        protected internal bool GetAuthorization(short Auth)
        {
            bool Result = (Auth & FAuthorizations) == Auth;
            return Result;
        }

        /// <summary>
        /// The complement of a short is an int, so it is cast back before the AND clears the bits.
        /// </summary>
        protected internal void SetAuthorization(short Auth, bool Value)
        {
            if (Value)
                FAuthorizations |= Auth;
            else
                FAuthorizations &= (short)(~Auth);
        }

        /// <summary>
        /// Setting MaxLineLength here allocates the 10001-byte receive buffer. SSLMode is set
        /// through its setter, so the port and the SSL layer follow the mode whenever it differs
        /// from the field's starting value. By default only USER/PASS is allowed, although SASL and
        /// APOP have higher priorities.
        /// </summary>
        public TElPOP3Client(): base()
        {
            FAutoCAPA = TSBPOP3AutoCAPAMode.capaBoth;
            FBufferFirst = 0;
            FBufferLast = 0;
            FExtUIDLSupported = true;
            FExtUSERSupported = true;
            FTimestamp = null;
            MaxLineLength = 10000;
            FPort = 110;
            FLastReply = SBStrUtils.__Global.EmptyString;
            FPassword = SBStrUtils.__Global.EmptyString;
            FUsername = SBStrUtils.__Global.EmptyString;
            FImplementation = SBStrUtils.__Global.EmptyString;
            SSLMode = SBSSLCommon.TSBSSLMode.smExplicit;
            FSASLMechanisms = new SBSASL.TElSASLMechanisms();
            FAuthorizations = 1;
            SetAuthPriority(1, 1);
            SetAuthPriority(2, 2);
            SetAuthPriority(4, 3);
        }

        /// <summary>Destroys the object instance</summary>
        public override void Destroy()
        {
            {
                // Frees the mechanism set and releases the buffer, timestamp and credential
                // strings before the base class tears down the connection. The password is
                // released with the extra flag that the username is not given.
                object copy_0 = FSASLMechanisms;
                SBUtils.__Global.FreeAndNil(ref copy_0);
                FSASLMechanisms = (SBSASL.TElSASLMechanisms)(copy_0);
            };

            SBUtils.__Global.ReleaseArray<byte>(ref FBuffer);
            SBUtils.__Global.ReleaseArray<byte>(ref FTimestamp);
            SBUtils.__Global.ReleaseString(ref FPassword, true);
            SBUtils.__Global.ReleaseString(ref FUsername);
            SBUtils.__Global.ReleaseString(ref FImplementation);
            base.Destroy();
        }

        /// <summary>Closes the connection.</summary>
        /// <param name="Silent">False if the connection should be closed gracefully, True otherwise</param>
        public override void Close(bool Silent = false)
        {
            // Sends QUIT before closing when not silent and the SSL client reports itself active.
            // Any exception goes to DefaultExceptionHandler, which decides whether it is rethrown.
            // The finally block resets the session fields even when the base close throws.
            string Reason = null;
            try
            {
                if ((!Silent) && (FClient.Active))
                {
                    try
                    {
                        this.SendCommand("QUIT", out Reason);
                    }
                    catch(Exception __ExceptionObject)
                    {
                        if (SBBaseClasses.__Global.DefaultExceptionHandler(__ExceptionObject, this.InternalObjectID))
                            throw;

                        // A QUIT that fails without being rethrown makes the base close silent
                        // too, so no further graceful exchange is attempted on that connection.
                        Silent = true;
                    };

                    SBUtils.__Global.ReleaseString(ref Reason);
                }

                base.Close(Silent);
            }
            finally
            {
                // The SSL layer setting is derived again from SSLMode alone, so the next Open
                // starts as the mode says, whatever STLS did during this session.
                FClient.Enabled = FSSLMode == SBSSLCommon.TSBSSLMode.smImplicit;
                FExtUIDLSupported = true;
                FExtUSERSupported = true;
                FTimestamp = null;
                FBufferFirst = 0;
                FBufferLast = 0;
                FState = TSBPOP3State.popAuthorization;
                // The buffer contents are zeroed as well as the window indices, so reply bytes
                // from the closed session are not kept in it.
                System.Array.Clear(FBuffer, 0, (FBuffer != null) ? FBuffer.Length : 0);
                FSASLMechanisms.Clear();
            };
        }

        /// <summary>Deletes the message</summary>
        /// <param name="Index">Message number</param>
        public void DeleteMessage(int Index)
        {
            // Sends DELE for one message number. Under POP3 the mark takes effect when the session
            // ends with QUIT, and Reset sends RSET, which removes the marks before that.
            if (FState != TSBPOP3State.popTransaction)
                SBPOP3Client.__Global.RaiseInvalidStateError(FState);

            string Reason;
            if (!this.SendCommand("DELE " + Index.ToString(), out Reason))
            {
                EElPOP3Error __InternalEx = default(EElPOP3Error);
                __InternalEx = new EElPOP3Error(108557, "Failed to delete the message #{0}. Server says: {1}", Index, Reason);
                throw __InternalEx;
            }
        }

        /// <summary>Returns a list of capabilities of the POP3 server</summary>
        public void GetCapabilities()
        {
            this.InternalGetCapabilities(true);
        }

        /// <summary>Retrieves mailbox info</summary>
        /// <param name="Messages">Number of messages in the mailbox</param>
        /// <param name="TotalSize">Total size in octets of all messages in the mailbox</param>
        public void GetMailboxInfo(ref int Messages, ref long TotalSize)
        {
            // STAT's reason text, already trimmed by ParseReply, looks like "2 320". That gives
            // Messages 2 and TotalSize 320. The text is split at the first space.
            MailboxStatus Status = default(MailboxStatus);
            if (FState != TSBPOP3State.popTransaction)
                SBPOP3Client.__Global.RaiseInvalidStateError(FState);

            try
            {
                if (!this.SendCommand("STAT", out Status.Info))
                    ThrowMailboxError(ref Status);

                // A reply with no space, such as "2", cannot hold both numbers and is rejected.
                int SPos = SBStrUtils.__Global.StringIndexOf(Status.Info,' ');
                if (SPos < 0)
                    ThrowMailboxError(ref Status);

                if (!SBStrUtils.__Global.TryStrToInt(Status.Info.Substring(0, SPos - 0).TrimStart(), out Messages))
                    ThrowMailboxError(ref Status);

                // The size is parsed as 64-bit, so mailboxes larger than the int range are
                // accepted here.
                if (!SBStrUtils.__Global.TryStrToInt64(Status.Info.Substring(SPos + 1).Trim(), out TotalSize))
                    ThrowMailboxError(ref Status);
            }
            finally
            {
                // Runs after ThrowMailboxError too, so the reply text is released on every path.
                SBUtils.__Global.ReleaseString(ref Status.Info);
            };
        }

        /// <summary>Retrieves size of the mailbox</summary>
        public long GetMailboxSize()
        {
            // Sends its own STAT and keeps only the size. Calling it together with GetMessageCount
            // costs two round trips.
            int Messages = 0;
            long TotalSize = default(long);
            this.GetMailboxInfo(ref Messages, ref TotalSize);
            return TotalSize;
        }

        /// <summary>Retrieves number of messages in the mailbox</summary>
        public int GetMessageCount()
        {
            // Sends its own STAT and keeps only the count.
            long TotalSize = 0;
            int Result = default(int);
            this.GetMailboxInfo(ref Result, ref TotalSize);
            return Result;
        }

        /// <summary>Retrieves an unique ID of the specified message</summary>
        /// <param name="Index">Message number</param>
        public string GetMessageID(int Index)
        {
            // Sends UIDL with one message number and expects the reason text "n id". It returns
            // the ID only when n equals the requested number; "3 XYZ" for Index 3 gives "XYZ",
            // while for Index 4 it is rejected.
            if (FState != TSBPOP3State.popTransaction)
                SBPOP3Client.__Global.RaiseInvalidStateError(FState);

            string Result = null;
            string Line;
            if (!this.SendCommand("UIDL " + Index.ToString(), out Line))
            {
                EElPOP3Error __InternalEx = default(EElPOP3Error);
                __InternalEx = new EElPOP3Error(108561, "Failed to get ID of message #{0}. Server says: {1}", Index, Line);
                throw __InternalEx;
            }

            Line = SBStrUtils.__Global.StringTrim(Line);
            {
                int SPos = 0;
                int IDIndex = 0;
                SPos = SBStrUtils.__Global.StringIndexOf(Line,' ');
                // After the trim the first character is not a space, so SPos > 0 simply means a
                // space was found.
                if ((SPos > 0) && (SBStrUtils.__Global.TryStrToInt(SBStrUtils.__Global.StringSubstring(Line, 0, SPos - 0), out IDIndex)) && (IDIndex == Index))
                    Result = SBStrUtils.__Global.StringTrimStart(SBStrUtils.__Global.StringSubstring(Line, SPos + 1));
                else
                {
                    EElPOP3Error __InternalEx = default(EElPOP3Error);
                    __InternalEx = new EElPOP3Error(108552, "Invalid format of server reply: {0}", Line);
                    throw __InternalEx;
                }
            };
            SBUtils.__Global.ReleaseString(ref Line);
            return Result;
        }

        /// <summary>Adds message IDs of all messages to the specified list</summary>
        /// <param name="List">List of message IDs of all messages</param>
        public void GetMessageIDList(ref TSBPOP3MessageID[] List)
        {
            // Replaces the caller's array rather than appending to it.
            List = this.GetMessageIDList();
        }

        /// <summary>Retrieves a list of message IDs of all messages</summary>
        public TSBPOP3MessageID[] GetMessageIDList()
        {
            // Sends UIDL with no number and collects every "n id" line until the terminator. The
            // array keeps the server's order.
            if (FState != TSBPOP3State.popTransaction)
                SBPOP3Client.__Global.RaiseInvalidStateError(FState);

            TSBPOP3MessageID[] Result = null;
            {
                string Line;
                if (!this.SendCommand("UIDL", out Line))
                {
                    EElPOP3Error __InternalEx = default(EElPOP3Error);
                    __InternalEx = new EElPOP3Error(108562, "Failed to get all IDs. Server says: {0}", Line);
                    throw __InternalEx;
                }

                SBUtils.__Global.ReleaseString(ref Line);
                int i = 0;
                int SPos = 0;
                int Index = 0;
                TSBPOP3MessageID MessageID = default(TSBPOP3MessageID);

                SBLists.ArrayList ListResult = new SBLists.ArrayList();
                try
                {
                    // i counts listing lines from 1 and is used only in the error text. It is the
                    // line's position, which need not equal the message number.
                    i = 1;
                    while (true)
                    {
                        Line = this.ReceiveLine();
                        if (Line == new String('.', 1))
                            break;

                        Line = SBStrUtils.__Global.StringTrim(Line);
                        SPos = SBStrUtils.__Global.StringIndexOf(Line,' ');
                        // A line with no separating space, such as a bare "7", has no ID and is
                        // rejected.
                        if (SPos <= 0)
                        {
                            EElPOP3Error __InternalEx = default(EElPOP3Error);
                            __InternalEx = new EElPOP3Error(108561, "Failed to get ID of message #{0}. Server says: {1}", i, Line);
                            throw __InternalEx;
                        }

                        if (!SBStrUtils.__Global.TryStrToInt(SBStrUtils.__Global.StringSubstring(Line, 0, SPos - 0), out Index))
                        {
                            EElPOP3Error __InternalEx = default(EElPOP3Error);
                            __InternalEx = new EElPOP3Error(108552, "Invalid format of server reply: {0}", Line);
                            throw __InternalEx;
                        }

                        MessageID = default(TSBPOP3MessageID);
                        MessageID.Index = Index;
                        // The ID is everything after the first space, with leading blanks removed.
                        // "2 QhdPYR:00WBw1Ph7x7" gives "QhdPYR:00WBw1Ph7x7".
                        MessageID.ID = Line.Substring(SPos + 1).TrimStart();
                        ListResult.Add(MessageID);
                        SBUtils.__Global.ReleaseString(ref Line);
                        i++;
                    }

                    Result = new TSBPOP3MessageID[ListResult.Count];
                    int __for_1_max = ListResult.Count - 1;
                    for (SPos = 0; SPos <= __for_1_max; SPos++)
                        Result[SPos] = (TSBPOP3MessageID)ListResult[SPos];
                }
                finally
                {
                    int __for_2_max = ListResult.Count - 1;
                    for (SPos = 0; SPos <= __for_2_max; SPos++)
                    {
                        MessageID = (TSBPOP3MessageID)ListResult[SPos];
                        MessageID.Dispose();
                    }

                    object copy_3 = ListResult;
                    SBUtils.__Global.FreeAndNil(ref copy_3);
                    ListResult = (SBLists.ArrayList)(copy_3);
                }
            };
            return Result;
        }

        /// <summary>Adds size of each message in the mailbox to the specified list</summary>
        /// <param name="List">Size of each message</param>
        public void GetMessageList(ref TSBPOP3MessageSize[] List)
        {
            List = this.GetMessageList();
        }

        /// <summary>Retrieves a list containing size of each message in the mailbox</summary>
        public TSBPOP3MessageSize[] GetMessageList()
        {
            // Sends LIST with no number and collects "n size" lines until the terminator. Sizes
            // are parsed as 64-bit. "2 1200" becomes Index 2 with Size 1200.
            if (FState != TSBPOP3State.popTransaction)
                SBPOP3Client.__Global.RaiseInvalidStateError(FState);

            TSBPOP3MessageSize[] Result = null;
            {
                string Line;
                if (!this.SendCommand("LIST", out Line))
                {
                    EElPOP3Error __InternalEx = default(EElPOP3Error);
                    __InternalEx = new EElPOP3Error(108562, "Failed to get all IDs. Server says: {0}", Line);
                    throw __InternalEx;
                }

                SBUtils.__Global.ReleaseString(ref Line);
                int i = 0;
                int SPos = 0;
                long Size = 0;
                int Index = 0;
                TSBPOP3MessageSize MessageSize = default(TSBPOP3MessageSize);

                SBLists.ArrayList ListResult = new SBLists.ArrayList();
                try
                {
                    i = 1;
                    while (true)
                    {
                        Line = this.ReceiveLine();
                        if (Line == new String('.', 1))
                            break;

                        Line = SBStrUtils.__Global.StringTrim(Line);
                        SPos = SBStrUtils.__Global.StringIndexOf(Line,' ');
                        if (SPos <= 0)
                        {
                            EElPOP3Error __InternalEx = default(EElPOP3Error);
                            __InternalEx = new EElPOP3Error(108561, "Failed to get ID of message #{0}. Server says: {1}", i, Line);
                            throw __InternalEx;
                        }

                        if (!SBStrUtils.__Global.TryStrToInt(SBStrUtils.__Global.StringSubstring(Line, 0, SPos - 0), out Index))
                        {
                            EElPOP3Error __InternalEx = default(EElPOP3Error);
                            __InternalEx = new EElPOP3Error(108552, "Invalid format of server reply: {0}", Line);
                            throw __InternalEx;
                        }

                        if (!SBStrUtils.__Global.TryStrToInt64(SBStrUtils.__Global.StringTrimStart(SBStrUtils.__Global.StringSubstring(Line, SPos + 1)), out Size))
                        {
                            EElPOP3Error __InternalEx = default(EElPOP3Error);
                            __InternalEx = new EElPOP3Error(108552, "Invalid format of server reply: {0}", Line);
                            throw __InternalEx;
                        }

                        MessageSize = default(TSBPOP3MessageSize);
                        MessageSize.Index = Index;
                        MessageSize.Size = Size;
                        ListResult.Add(MessageSize);
                        i++;
                    }

                    Result = new TSBPOP3MessageSize[ListResult.Count];
                    int __for_4_max = ListResult.Count - 1;
                    for (SPos = 0; SPos <= __for_4_max; SPos++)
                        Result[SPos] = (TSBPOP3MessageSize)ListResult[SPos];
                }
                finally
                {
                    object copy_5 = ListResult;
                    SBUtils.__Global.FreeAndNil(ref copy_5);
                    ListResult = (SBLists.ArrayList)(copy_5);
                }
            };
            return Result;
        }

        /// <summary>Retrieves size of the specified message</summary>
        /// <param name="Index">Message number</param>
        public long GetMessageSize(int Index)
        {
            // Sends LIST for one message and expects the reason text "n size", with n equal to the
            // requested number. "+OK 2 200" for Index 2 returns 200. A wrong number or an
            // unparsable size is rejected as malformed.
            if (FState != TSBPOP3State.popTransaction)
                SBPOP3Client.__Global.RaiseInvalidStateError(FState);

            string Line;
            if (!this.SendCommand("LIST " + SBStrUtils.__Global.IntToStr(Index), out Line))
            {
                EElPOP3Error __InternalEx = default(EElPOP3Error);
                __InternalEx = new EElPOP3Error(108561, "Failed to get ID of message #{0}. Server says: {1}", Index, Line);
                throw __InternalEx;
            }

            int SPos = SBStrUtils.__Global.StringIndexOf(Line,' ');
            int IDIndex = 0;
            long NewSize = default(long);
            if ((SPos >= 0) && (SBStrUtils.__Global.TryStrToInt(SBStrUtils.__Global.StringSubstring(Line, 0, SPos - 0), out IDIndex)) && (IDIndex == Index) && (SBStrUtils.__Global.TryStrToInt64(SBStrUtils.__Global.StringSubstring(Line, SPos + 1), out NewSize)))
            {
                SBUtils.__Global.ReleaseString(ref Line);
                return NewSize;
            }
            else
            {
                EElPOP3Error __InternalEx = default(EElPOP3Error);
                __InternalEx = new EElPOP3Error(108552, "Invalid format of server reply: {0}", Line);
                throw __InternalEx;
            }
        }

        /// <summary>Performs login</summary>
        public void Login()
        {
            // STLS comes first when UseSSL is set, the mode is explicit and the connection is not
            // yet secure, so the credentials below travel over TLS.
            if ((FUseSSL) && (FSSLMode == SBSSLCommon.TSBSSLMode.smExplicit) && (!FClient.ConnectionInfo.SecureConnection))
                this.EstablishSSLSession();

            // With no allowed method at all, this error is raised before any choice is made or
            // anything is sent.
            if (FAuthorizations == 0)
            {
                EElPOP3Error __InternalEx = default(EElPOP3Error);
                __InternalEx = new EElPOP3Error(108555, "No authorization method allowed. At least one authorization method required");
                throw __InternalEx;
            }

            short Authorization;
            // The first pick goes by availability: SASL if CAPA advertised it, then APOP if the
            // greeting had a timestamp, then USER. SASL is reached only here; the priority checks
            // below can switch only to APOP or USER.
            if ((FExtSASLSupported) && (GetAuthorization(4)))
                Authorization = 4;
            else if ((FExtAPOPSupported) && (GetAuthorization(2)))
                Authorization = 2;
            else if (GetAuthorization(1))
                Authorization = 1;
            else
            {
                EElPOP3Error __InternalEx = default(EElPOP3Error);
                __InternalEx = new EElPOP3Error(108555, "No authorization method allowed. At least one authorization method required");
                throw __InternalEx;
            }

            int Value = GetAuthPriority(Authorization);
            // The first pick can lose to APOP, then to USER, when theirs is the higher priority.
            // With defaults (USER 1, APOP 2), USER and APOP allowed and a timestamp present, APOP
            // is chosen. Setting USER's priority to 5 makes USER win instead.
            if ((Authorization != 2) && (FExtAPOPSupported) && (GetAuthorization(2)))
            {
                int CurrentValue = GetAuthPriority(2);
                if (CurrentValue > Value)
                {
                    Authorization = 2;
                    Value = CurrentValue;
                }
            }

            if ((Authorization != 1) && (GetAuthorization(1)))
            {
                int CurrentValue = GetAuthPriority(1);
                if (CurrentValue > Value)
                    Authorization = 1;
            }

            switch (Authorization)
            {
                case 1:
                    this.LoginUSER();
                    break;
                case 2:
                    this.LoginAPOP();
                    break;
                case 4:
                    this.LoginSASL();
                    break;
            }

            // Capabilities are read again after login when AutoCAPA asks for it. A CAPA failure is
            // ignored.
            if ((FAutoCAPA == TSBPOP3AutoCAPAMode.capaOnLogin) || (FAutoCAPA == TSBPOP3AutoCAPAMode.capaBoth))
                this.InternalGetCapabilities(false);
        }

        /// <summary>Opens connection to a POP3 server.</summary>
        public override void Open()
        {
            // Checks the library license before any connection is made, and throws a license error
            // when the installed key does not cover this component.
            SBUtils.__Global.CheckLicenseKey();
            if ((SBUtils.__Global.SwSLicenseKeySet()) && (!SBUtils.__Global.SwSPackageIncluded(19)))
                throw new SBBaseClasses.EElLicenseError("Your SecureBlackbox license key doesn't enable the requested functionality. Please check if you have a license for the components that you are trying to use.");

            if (1 - SBUtils.__Global.GetTimeLen() != 0)
                SBPOP3Client.__Global.TickCounter();

            // The last reply from an earlier session is dropped before the new one starts.
            SBUtils.__Global.ReleaseString(ref FLastReply);
            if (SBStrUtils.__Global.StringIsEmpty(this.Address))
            {
                EElPOP3Error __InternalEx = default(EElPOP3Error);
                __InternalEx = new EElPOP3Error(108550, "No POP3 server address specified");
                throw __InternalEx;
            }

            // The base class makes the transport connection. In implicit mode the SSL layer was
            // already enabled by SetSSLMode.
            base.Open();

            // The greeting is read without ParseReply, so its status is not checked here. For "+OK
            // ready <12.34@x>", the first '<' and the first '>' give the timestamp "<12.34@x>".
            string Greeting = this.ReceiveLine();
            int LPos = 0;
            int RPos = 0;
            LPos = SBStrUtils.__Global.StringIndexOf(Greeting,'<');
            RPos = SBStrUtils.__Global.StringIndexOf(Greeting,'>');
            if ((LPos >= 0) && (RPos >= 0) && (RPos > LPos))
            {
                // The length RPos-LPos+1 keeps both brackets, which LoginAPOP hashes as part of
                // the timestamp.
                FTimestamp = SBUtils.__Global.BytesOfString(SBStrUtils.__Global.StringSubstring(Greeting, LPos, RPos - LPos + 1));
                FExtAPOPSupported = true;
            }

            SBUtils.__Global.ReleaseString(ref Greeting);
            // When AutoCAPA allows it, capabilities are read right after the greeting. A failure
            // is ignored so servers without CAPA can still be used.
            if ((FAutoCAPA == TSBPOP3AutoCAPAMode.capaOnConnect) || (FAutoCAPA == TSBPOP3AutoCAPAMode.capaBoth))
                this.InternalGetCapabilities(false);
        }

        /// <summary>Sends NOOP command</summary>
        public void Noop()
        {
            // A -ERR answer is ignored. A closed connection or a malformed reply still throws from
            // SendCommand or ParseReply.
            if (FState != TSBPOP3State.popTransaction)
                SBPOP3Client.__Global.RaiseInvalidStateError(FState);

            string Reason;
            this.SendCommand("NOOP", out Reason);
            SBUtils.__Global.ReleaseString(ref Reason);
        }

        /// <summary>Sends NOOP command</summary>
        public void Ping()
        {
            this.Noop();
        }

        /// <summary>Retrieves the specified message</summary>
        /// <param name="Index">Message number</param>
        public void ReceiveMessage(int Index)
        {
            // Sends RETR and raises OnMessageLine once per line, without the CRLF, until the
            // terminator. A leading '.' is removed, so "..x" arrives as ".x".
            if (FState != TSBPOP3State.popTransaction)
                SBPOP3Client.__Global.RaiseInvalidStateError(FState);

            string Line;
            if (!this.SendCommand("RETR " + SBStrUtils.__Global.IntToStr(Index), out Line))
            {
                EElPOP3Error __InternalEx = default(EElPOP3Error);
                __InternalEx = new EElPOP3Error(108556, "Failed to retrieve the message #{0}. Server says: {1}", Index, Line);
                throw __InternalEx;
            }

            SBUtils.__Global.ReleaseString(ref Line);
            while (true)
            {
                Line = this.ReceiveLine();
                if (Line == new String('.', 1))
                    break;

                if ((((Line != null) ? Line.Length : 0) > 0) && (Line[0] == '.'))
                    Line = SBStrUtils.__Global.StringSubstring(Line, 1);

                this.DoMessageLine(Line);

                SBUtils.__Global.ReleaseString(ref Line);
            }
        }

        /// <summary>Retrieves the specified message into the specified buffer</summary>
        /// <returns>Number of bytes received</returns>
        /// <param name="Index">Message number</param>
        /// <param name="Buffer">Buffer to receive data</param>
        /// <param name="Offset">Data offset in the destination buffer (in octets)</param>
        /// <param name="Count">Number of bytes to retrieve</param>
        public int ReceiveMessage(int Index, byte[] Buffer, int Offset, int Count)
        {
            // Copies the message, dot-unstuffed and with CRLFs kept, into Buffer from Offset and
            // returns the byte count. With an OnProgress handler, a LIST for the same message runs
            // first to learn the total. If that fails and DefaultExceptionHandler does not
            // rethrow, the total stays -1.
            if (FState != TSBPOP3State.popTransaction)
                SBPOP3Client.__Global.RaiseInvalidStateError(FState);

            string Line;
            int Size = 0;
            long TotalSize = -1;
            if (FOnProgress != null)
                try
                {
                    TotalSize = this.GetMessageSize(Index);
                }
                catch(Exception __ExceptionObject)
                {
                    if (SBBaseClasses.__Global.DefaultExceptionHandler(__ExceptionObject, this.InternalObjectID))
                        throw;
                };

            // A known total larger than Count fails before RETR, so nothing of the message is
            // read. Without a progress handler the total stays -1, and only the per-line checks
            // below apply.
            if ((TotalSize >= 0) && (TotalSize > Count))
            {
                EElPOP3Error __InternalEx = default(EElPOP3Error);
                __InternalEx = new EElPOP3Error(108553, "Insufficient buffer space");
                throw __InternalEx;
            }

            if (!this.SendCommand("RETR " + SBStrUtils.__Global.IntToStr(Index), out Line))
            {
                EElPOP3Error __InternalEx = default(EElPOP3Error);
                __InternalEx = new EElPOP3Error(108556, "Failed to retrieve the message #{0}. Server says: {1}", Index, Line);
                throw __InternalEx;
            }

            SBUtils.__Global.ReleaseString(ref Line);
            Size = 0;
            while (true)
            {
                // Progress is reported before each line. On cancel the rest of the reply is left
                // unread, the connection is closed silently, and the bytes written so far are
                // returned.
                if (this.DoProgressCancel(Size, TotalSize))
                {
                    this.Close(true);
                    return Size;
                }

                // A length of 3 starting with '.' is the ".\r\n" terminator, which is consumed so
                // the buffer stays aligned for the next command.
                int CRLF = this.ReceiveBinary();
                if ((CRLF == 3) && (FBuffer[FBufferFirst] == 46))
                {
                    this.DoLog(TSBPOP3LogDirection.popReceived, new string('.', 1));
                    FBufferFirst += 3;
                    break;
                }
                else if ((FBuffer[FBufferFirst] == 46) && (FBuffer[FBufferFirst + 1] != 46))
                {
                    FBufferFirst++;
                    CRLF--;
                }

                // CopyBinary drops a remaining leading dot, so one byte less is written then.
                int Written = (FBuffer[FBufferFirst] == 46) ? CRLF - 1 : CRLF;
                // Each line has to fit both the remaining Count and the array past Offset. With
                // Count 100, a 50-byte line fits and a following 52-byte line fails, since only 50
                // remain.
                if ((Count == 0) || (Written > Count) || (Offset + Written > ((Buffer != null) ? Buffer.Length : 0)))
                {
                    EElPOP3Error __InternalEx = default(EElPOP3Error);
                    __InternalEx = new EElPOP3Error(108553, "Insufficient buffer space");
                    throw __InternalEx;
                }

                // The full line length is passed so the whole line, including a dropped dot, is
                // consumed, while the counters advance only by what was written.
                this.CopyBinary(Buffer, Offset, CRLF);
                Offset += Written;
                Count -= Written;
                Size += Written;
            }

            return Size;
        }

        /// <summary>Retrieves the specified message into the specified stream</summary>
        /// <param name="Index">Message number</param>
        /// <param name="Stream">Stream to receive data</param>
        public void ReceiveMessage(int Index, Stream Stream)
        {
            // Writes the message into Stream line by line; CopyBinary removes one leading '.' from
            // each line. BytesTransferred adds the raw line length, dropped dots included, so
            // progress counts bytes as received. The terminator line is consumed and not written.
            if (FState != TSBPOP3State.popTransaction)
                SBPOP3Client.__Global.RaiseInvalidStateError(FState);

            string Line;
            int TransferSize;
            long TotalSize = -1;
            long BytesTransferred;
            if (FOnProgress != null)
                try
                {
                    TotalSize = this.GetMessageSize(Index);
                }
                catch(Exception __ExceptionObject)
                {
                    if (SBBaseClasses.__Global.DefaultExceptionHandler(__ExceptionObject, this.InternalObjectID))
                        throw;
                };

            if (!this.SendCommand("RETR " + SBStrUtils.__Global.IntToStr(Index), out Line))
            {
                EElPOP3Error __InternalEx = default(EElPOP3Error);
                __InternalEx = new EElPOP3Error(108556, "Failed to retrieve the message #{0}. Server says: {1}", Index, Line);
                throw __InternalEx;
            }

            SBUtils.__Global.ReleaseString(ref Line);
            BytesTransferred = 0;
            while (true)
            {
                if (this.DoProgressCancel(BytesTransferred, TotalSize))
                {
                    this.Close(true);
                    return;
                }

                TransferSize = this.ReceiveBinary();
                if ((((TransferSize == 3) && (FBuffer[FBufferFirst] == 46))))
                {
                    this.DoLog(TSBPOP3LogDirection.popReceived, new string('.', 1));
                    FBufferFirst += 3;
                    break;
                }

                this.CopyBinary(Stream, TransferSize);
                BytesTransferred += TransferSize;
            }

        }

        /// <summary>Retrieves the specified message into the specified stream</summary>
        /// <param name="Index">Message number</param>
        /// <param name="HeaderCharset">Charset to be used for header decoding if Options does not contain optkeepHeaderStrings option</param>
        /// <param name="BodyCharset">Charset to be used for body decoding</param>
        /// <param name="Options">Message parsing options</param>
        /// <param name="IgnoreHeaderNativeCharset">Whether to always default to HeaderCharset even if message specifies native encoding</param>
        /// <param name="IgnoreBodyNativeCharset">Whether to always default to BodyCharset even if message specifies native encoding</param>
        /// <param name="ActivatePartHandlers">Whether to activate part handlers</param>
        /// <param name="Message">Message object to retrieve the message to</param>
        public int ReceiveMessage(int Index, string HeaderCharset, string BodyCharset, short Options, bool IgnoreHeaderNativeCharset, bool IgnoreBodyNativeCharset, bool ActivatePartHandlers, out SBMIME.TElMessage Message)
        {
            // Downloads the whole message into memory, rewinds the stream and parses it into a new
            // message object. If progress cancels the download, ReceiveMessage returns normally
            // and the partial data is parsed. If parsing throws, the object is freed and the
            // exception rethrown.
            if (FState != TSBPOP3State.popTransaction)
                SBPOP3Client.__Global.RaiseInvalidStateError(FState);

            Stream MessageStream = new MemoryStream();
            int Result = default(int);
            try
            {
                ReceiveMessage(Index, MessageStream);
                Message = new SBMIME.TElMessage(SBStrUtils.__Global.EmptyString);
                try
                {
                    MessageStream.Position = 0;
                    Options |= 2;
                    Result = Message.ParseMessage(MessageStream, HeaderCharset, BodyCharset, Options, IgnoreHeaderNativeCharset, IgnoreBodyNativeCharset, ActivatePartHandlers);
                }
                catch(Exception)
                {
                    object copy_6 = Message;
                    SBUtils.__Global.FreeAndNil(ref copy_6);
                    Message = (SBMIME.TElMessage)(copy_6);
                    throw;
                }
            }
            finally
            {
                object copy_7 = MessageStream;
                SBUtils.__Global.FreeAndNil(ref copy_7);
                MessageStream = (Stream)(copy_7);
            };
            return Result;
        }

        /// <summary>Returns header of the specified message</summary>
        /// <returns>Messages.optmsgMessageHeaderOnly will be included implicitly in the ParseOptions.</returns>
        /// <param name="Index">Message number</param>
        /// <param name="Charset">Charset to be used when header is 8-bit and its encoding does not specified in the header; in exit it will contain charset actually used for decoding</param>
        /// <param name="IgnoreNativeCharset">Whether to always use the specified charset even if message contains charsets specifications</param>
        /// <param name="Header">Header object to store downloaded header</param>
        public int ReceiveMessageHeader(int Index, ref string Charset, bool IgnoreNativeCharset, out SBMIME.TElMessageHeader Header)
        {
            // Sends "TOP n 0", which returns the header and no body lines. The lines are rejoined
            // with CRLF and parsed into a new header object. Charset goes in as the fallback and
            // is updated by Parse. On a parse failure the header is freed and the exception
            // rethrown.
            if (FState != TSBPOP3State.popTransaction)
                SBPOP3Client.__Global.RaiseInvalidStateError(FState);

            string Line;
            if (!this.SendCommand("TOP " + SBStrUtils.__Global.IntToStr(Index) + " 0", out Line))
            {
                EElPOP3Error __InternalEx = default(EElPOP3Error);
                __InternalEx = new EElPOP3Error(108563, "Failed to get header of message #{0}. Server says: {1}", Index, Line);
                throw __InternalEx;
            }

            string Header2;
            System.Text.StringBuilder HeaderStrm = new System.Text.StringBuilder();
            try
            {
                while (true)
                {
                    Line = this.ReceiveLine();
                    if (Line == new String('.', 1))
                        break;

                    // Each line gets its CRLF back. The blank line that ends the header comes
                    // before the terminator, so it is kept too.
                    HeaderStrm.Append(Line);
                    HeaderStrm.Append("\r\n");
                    SBUtils.__Global.ReleaseString(ref Line);
                }

                Header2 = HeaderStrm.ToString();
            }
            finally
            {
                object copy_8 = HeaderStrm;
                SBUtils.__Global.FreeAndNil(ref copy_8);
                HeaderStrm = (System.Text.StringBuilder)(copy_8);
            };
            Header = new SBMIME.TElMessageHeader();
            int Result = default(int);
            try
            {
                Result = Header.Parse(SBUtils.__Global.AnsiStringOfString(Header2), ref Charset, IgnoreNativeCharset);
                SBUtils.__Global.ReleaseString(ref Header2);
            }
            catch(Exception)
            {
                SBUtils.__Global.ReleaseString(ref Header2);
                object copy_9 = Header;
                SBUtils.__Global.FreeAndNil(ref copy_9);
                Header = (SBMIME.TElMessageHeader)(copy_9);
                throw;
            }
            return Result;
        }

        /// <summary>Retrieves message IDs of all messages</summary>
        public void ReceiveMessageIDList()
        {
            // Sends UIDL with no number and raises OnMessageID once per "n id" line. Nothing is
            // collected or returned, so without a handler the listing is read and discarded.
            if (FState != TSBPOP3State.popTransaction)
                SBPOP3Client.__Global.RaiseInvalidStateError(FState);

            int Index = 0;
            string Line;
            if (!this.SendCommand("UIDL", out Line))
            {
                EElPOP3Error __InternalEx = default(EElPOP3Error);
                __InternalEx = new EElPOP3Error(108562, "Failed to get all IDs. Server says: {0}", Line);
                throw __InternalEx;
            }

            int SPos = 0;
            while (true)
            {
                Line = this.ReceiveLine();
                if (Line == new String('.', 1))
                    break;

                Line = SBStrUtils.__Global.StringTrim(Line);
                SPos = SBStrUtils.__Global.StringIndexOf(Line,' ');
                if ((SPos >= 0) && (SBStrUtils.__Global.TryStrToInt(SBStrUtils.__Global.StringSubstring(Line, 0, SPos - 0), out Index)))
                {
                    string ID = SBStrUtils.__Global.StringTrimStart(SBStrUtils.__Global.StringSubstring(Line, SPos + 1));
                    SBUtils.__Global.ReleaseString(ref Line);
                    this.RaiseMessageIdEvent(Index, ID);
                    SBUtils.__Global.ReleaseString(ref ID);
                }
                else
                {
                    EElPOP3Error __InternalEx = default(EElPOP3Error);
                    __InternalEx = new EElPOP3Error(108561, "Failed to get ID of message #{0}. Server says: {1}", Index, Line);
                    throw __InternalEx;
                }
            }
        }

        /// <summary>Retrieves the specified number of lines from the specified message</summary>
        /// <param name="Index">Message number</param>
        /// <param name="LineCount">Number of lines to receive</param>
        public void ReceiveMessageLines(int Index, int LineCount)
        {
            // Sends "TOP n count", which returns the header plus the first LineCount body lines.
            // It raises OnMessageLine per line, with a leading '.' removed.
            if (FState != TSBPOP3State.popTransaction)
                SBPOP3Client.__Global.RaiseInvalidStateError(FState);

            string Line;
            if (!this.SendCommand("TOP " + SBStrUtils.__Global.IntToStr(Index) + " " + SBStrUtils.__Global.IntToStr(LineCount), out Line))
            {
                EElPOP3Error __InternalEx = default(EElPOP3Error);
                __InternalEx = new EElPOP3Error(108556, "Failed to retrieve the message #{0}. Server says: {1}", Index, Line);
                throw __InternalEx;
            }

            while (true)
            {
                Line = this.ReceiveLine();
                if (Line == new String('.', 1))
                    break;

                if ((((Line != null) ? Line.Length : 0) > 0) && (Line[0] == '.'))
                    Line = SBStrUtils.__Global.StringSubstring(Line, 1);

                this.DoMessageLine(Line);
            }
        }

        /// <summary>Retrieves the specified number of lines from the specified message into the specified buffer</summary>
        /// <returns>Number of bytes received</returns>
        /// <param name="Index">Message number</param>
        /// <param name="LineCount">Number of lines to receive</param>
        /// <param name="Buffer">Buffer to receive data</param>
        /// <param name="Offset">Data offset in the destination buffer (in octets)</param>
        /// <param name="Count">Number of bytes to retrieve</param>
        public int ReceiveMessageLines(int Index, int LineCount, byte[] Buffer, int Offset, int Count)
        {
            // Works like the buffer form of ReceiveMessage for a TOP reply. There is no progress
            // reporting and no size check in advance, so only the per-line checks limit what is
            // written.
            if (FState != TSBPOP3State.popTransaction)
                SBPOP3Client.__Global.RaiseInvalidStateError(FState);

            string Line;
            if (!this.SendCommand("TOP " + SBStrUtils.__Global.IntToStr(Index) + " " + SBStrUtils.__Global.IntToStr(LineCount), out Line))
            {
                EElPOP3Error __InternalEx = default(EElPOP3Error);
                __InternalEx = new EElPOP3Error(108556, "Failed to retrieve the message #{0}. Server says: {1}", Index, Line);
                throw __InternalEx;
            }

            SBUtils.__Global.ReleaseString(ref Line);
            int Size = 0;
            while (true)
            {
                int CRLF = this.ReceiveBinary();
                if ((CRLF == 3) && (FBuffer[FBufferFirst] == 46))
                {
                    this.DoLog(TSBPOP3LogDirection.popReceived, new string('.', 1));
                    FBufferFirst += 3;
                    break;
                }
                else if ((FBuffer[FBufferFirst] == 46) && (FBuffer[FBufferFirst + 1] != 46))
                {
                    FBufferFirst++;
                    CRLF--;
                }

                // CopyBinary drops a remaining leading dot, so one byte less is written then.
                int Written = (FBuffer[FBufferFirst] == 46) ? CRLF - 1 : CRLF;
                if ((Count == 0) || (Written > Count) || (Offset + Written > ((Buffer != null) ? Buffer.Length : 0)))
                {
                    EElPOP3Error __InternalEx = default(EElPOP3Error);
                    __InternalEx = new EElPOP3Error(108553, "Insufficient buffer space");
                    throw __InternalEx;
                }

                this.CopyBinary(Buffer, Offset, CRLF);
                Offset += Written;
                Count -= Written;
                Size += Written;
            }

            return Size;
        }

        /// <summary>Retrieves the specified number of lines from the specified message into the specified stream</summary>
        /// <param name="Index">Message number</param>
        /// <param name="LineCount">Number of lines to receive</param>
        /// <param name="Stream">Stream to receive data</param>
        public void ReceiveMessageLines(int Index, int LineCount, Stream Stream)
        {
            // Works like the stream form of ReceiveMessage for a TOP reply, without progress
            // reporting. Each raw line goes to CopyBinary, which removes one leading '.'.
            if (FState != TSBPOP3State.popTransaction)
                SBPOP3Client.__Global.RaiseInvalidStateError(FState);

            string Line;
            int TransferSize;
            if (!this.SendCommand("TOP " + SBStrUtils.__Global.IntToStr(Index) + " " + SBStrUtils.__Global.IntToStr(LineCount), out Line))
            {
                EElPOP3Error __InternalEx = default(EElPOP3Error);
                __InternalEx = new EElPOP3Error(108556, "Failed to retrieve the message #{0}. Server says: {1}", Index, Line);
                throw __InternalEx;
            }

            SBUtils.__Global.ReleaseString(ref Line);
            while (true)
            {
                TransferSize = this.ReceiveBinary();
                if ((((TransferSize == 3) && (FBuffer[FBufferFirst] == 46))))
                {
                    this.DoLog(TSBPOP3LogDirection.popReceived, new string('.', 1));
                    FBufferFirst += 3;
                    break;
                }

                this.CopyBinary(Stream, TransferSize);
            }

        }

        /// <summary>Retrieves size of all messages in the mailbox</summary>
        public void ReceiveMessageList()
        {
            // Sends LIST with no number and raises OnMessageSize once per "n size" line. Sizes are
            // parsed as int here, so a size beyond the int range is rejected as malformed.
            if (FState != TSBPOP3State.popTransaction)
                SBPOP3Client.__Global.RaiseInvalidStateError(FState);

            int SPos = 0;
            int Size = 0;
            int Index = 0;
            string Line;
            if (!this.SendCommand("LIST", out Line))
            {
                EElPOP3Error __InternalEx = default(EElPOP3Error);
                __InternalEx = new EElPOP3Error(108565, "Failed to get size list. Server says: {0}", Line);
                throw __InternalEx;
            }

            SBUtils.__Global.ReleaseString(ref Line);
            while (true)
            {
                Line = this.ReceiveLine();
                if (Line == new String('.', 1))
                    break;

                Line = SBStrUtils.__Global.StringTrim(Line);
                SPos = SBStrUtils.__Global.StringIndexOf(Line,' ');
                if ((SPos > 0) && (SBStrUtils.__Global.TryStrToInt(SBStrUtils.__Global.StringSubstring(Line, 0, SPos - 0), out Index)))
                {
                    if (!SBStrUtils.__Global.TryStrToInt(SBStrUtils.__Global.StringTrimStart(SBStrUtils.__Global.StringSubstring(Line, SPos + 1)), out Size))
                    {
                        EElPOP3Error __InternalEx = default(EElPOP3Error);
                        __InternalEx = new EElPOP3Error(108552, "Invalid format of server reply: {0}", Line);
                        throw __InternalEx;
                    }

                    SBUtils.__Global.ReleaseString(ref Line);
                    this.RaiseMessageSizeEvent(Index, Size);
                }
                else
                {
                    EElPOP3Error __InternalEx = default(EElPOP3Error);
                    __InternalEx = new EElPOP3Error(108552, "Invalid format of server reply: {0}", Line);
                    throw __InternalEx;
                }
            }
        }

        /// <summary>Resets the session</summary>
        public void Reset()
        {
            // Sends RSET and ignores whether the server accepted it. There is no state check, but
            // a closed connection still throws in SendCommand.
            string Line;
            this.SendCommand("RSET", out Line);
        }

        /// <summary>Sends the RSET command</summary>
        public void Undelete()
        {
            this.Reset();
        }

        /// <summary>Clears the client-supported SASL mechanisms</summary>
        public void ClearSASLMechanisms()
        {
            // Afterwards LoginSASL finds no client mechanism until some are enabled again.
            FSASLMechanisms.Clear();
        }

        /// <summary>Determines whether or not the client supports the specified SASL mechanism</summary>
        [System.Runtime.CompilerServices.IndexerName("SASLMechanism")]
        public bool this[string Name]
        {
            // Reports whether the named mechanism is enabled in the client set used by LoginSASL.
            get
            {
                bool Result = GetSASLMechanism(Name);
                return Result;
            }
            set
            {
                SetSASLMechanism(Name, value);
            }
        }

        /// <summary>
        /// Forwards to the mechanism set's priority for Name.
        /// </summary>
        public int get_SASLMechanismPriorities(string Name)
        {
            int Result = GetSASLMechanismPriority(Name);
            return Result;
        }

        public void set_SASLMechanismPriorities(string Name, int value)
        {
            SetSASLMechanismPriority(Name, value);
        }

        /// <summary>
        /// Auth is one of the codes 1, 2 or 4 that Login uses; other codes read as 0 and are
        /// ignored when set.
        /// </summary>
        public int get_AuthorizationPriorities(short Auth)
        {
            int Result = GetAuthPriority(Auth);
            return Result;
        }

        public void set_AuthorizationPriorities(short Auth, int value)
        {
            SetAuthPriority(Auth, value);
        }

        /// <summary>
        /// Auth may combine several codes; the getter is true only when all of them are allowed.
        /// </summary>
        public bool get_Authorization(short Auth)
        {
            bool Result = GetAuthorization(Auth);
            return Result;
        }

        public void set_Authorization(short Auth, bool value)
        {
            SetAuthorization(Auth, value);
        }

        /// <summary>Determines whether or not the server supports the APOP command</summary>
        public bool ExtAPOPSupported
        {
            // Throws while disconnected, since support depends on a greeting timestamp.
            get
            {
                bool Result = GetExtAPOPSupported();
                return Result;
            }
        }

        /// <summary>Determines whether or not the server supports the UIDL command</summary>
        public bool ExtUIDLSupported
        {
            get
            {
				return FExtUIDLSupported;
			}
        }

        /// <summary>Determines whether or not the server supports the USER/PASS commands</summary>
        public bool ExtUSERSupported
        {
            get
            {
				return FExtUSERSupported;
			}
        }

        /// <summary>Determines whether or not the server supports the TOP command</summary>
        public bool ExtTOPSupported
        {
            get
            {
				return FExtTOPSupported;
			}
        }

        /// <summary>Determines whether or not the server supports the RESP-CODES extension</summary>
        public bool ExtRESP_CODESSupported
        {
            get
            {
				return FExtRESP_CODESSupported;
			}
        }

        /// <summary>Determines whether or not the server supports the LOGIN-DELAY extension</summary>
        public bool ExtLOGIN_DELAYSupported
        {
            get
            {
				return FExtLOGIN_DELAYSupported;
			}
        }

        /// <summary>Determines whether or not the server supports the EXPIRE extension</summary>
        public bool ExtEXPIRESupported
        {
            get
            {
				return FExtEXPIRESupported;
			}
        }

        /// <summary>Determines whether or not the server supports the IMPLEMENTATION extension</summary>
        public bool ExtIMPLEMENTATIONSupported
        {
            get
            {
				return FExtIMPLEMENTATIONSupported;
			}
        }

        /// <summary>Determines whether or not the server supports the SASL extension</summary>
        public bool ExtSASLSupported
        {
            get
            {
				return FExtSASLSupported;
			}
        }

        /// <summary>Lists SASL mechanisms supported by the server</summary>
        public string[] ExtSASLMechanisms
        {
            get
            {
				return FExtSASLMechanisms;
			}
        }

        /// <summary>Contains EXPIRE extension policy</summary>
        public int ExtExpire
        {
            // -1 when the server said NEVER or gave no usable EXPIRE value.
            get
            {
				return FExpire;
			}
        }

        /// <summary>Determines whether or not the client can change EXPIRE extension policy</summary>
        public bool ExtExpireUserChangeable
        {
            get
            {
				return FExpireUserChangeable;
			}
        }

        /// <summary>Contains LOGIN-DELAY extension policy</summary>
        public int ExtLoginDelay
        {
            get
            {
				return FLoginDelay;
			}
        }

        /// <summary>Contains IMPLEMENTATION extension policy</summary>
        public string ExtImplementation
        {
            get
            {
				return FImplementation;
			}
        }

        /// <summary>Determines whether or not the client is in active mode</summary>
        public bool SSLActive
        {
            get
            {
                // Mirrors the SSL client's activity, set after an STLS upgrade or from connect in
                // implicit mode.
                bool Result = GetSSLActive();
                return Result;
            }
        }

        /// <summary>Contains the remote host's last reply</summary>
        public string LastReply
        {
            // The whole status line, with its "+OK" or "-ERR" prefix, not the trimmed reason.
            get
            {
				return FLastReply;
			}
        }

        /// <summary>Contains IP address or hostname of the remote host</summary>
        public override string Address
        {
            get
            {
				return FAddress;
			}
            set
            {
                this.SetAddress(value);
            }
        }

        /// <summary>Determines when the client should be requesting capabilities of the POP3 server</summary>
        public TSBPOP3AutoCAPAMode AutoCAPA
        {
            get
            {
				return FAutoCAPA;
			}
            set
            {
				FAutoCAPA = value;
            }
        }

        /// <summary>Specifies maximal size of response line</summary>
        public int MaxLineLength
        {
            get
            {
                int Result = GetMaxLineLength();
                return Result;
            }
            // Values below 999 are rejected, and so is a size too small to hold reply bytes
            // already buffered.
            set
            {
                SetMaxLineLength(value);
            }
        }

        /// <summary>Specifies port of the remote host</summary>
        public override int Port
        {
            get
            {
				return FPort;
			}
            // SetSSLMode also writes through this setter when it swaps the default ports.
            set
            {
                this.SetPortValue(value);
            }
        }

        /// <summary>Specifies whether or not to use SSL and if so then how to use it</summary>
        public SBSSLCommon.TSBSSLMode SSLMode
        {
            get
            {
				return FSSLMode;
			}
            // Refused while connected, because the SSL layer and port are chosen at connect time.
            set
            {
                SetSSLMode(value);
            }
        }

        /// <summary>Specifies whether or not to use SSL and if so then how to use it</summary>
        public bool UseSSL
        {
            get
            {
				return FUseSSL;
			}
            // Read only by Login, and only in explicit mode, to decide on STLS.
            set
            {
				FUseSSL = value;
            }
        }

        /// <summary>Username to be used in authentication</summary>
        public string Username
        {
            get
            {
				return FUsername;
			}
            set
            {
				FUsername = value;
            }
        }

        /// <summary>Password to be used in authentication</summary>
        public string Password
        {
            get
            {
				return FPassword;
			}
            // Used as-is by USER/PASS and APOP, and also handed to SASL, once as Password and once
            // trimmed as AccessToken.
            set
            {
				FPassword = value;
            }
        }

        /// <summary>Occurs when the client receives a line of the capability list</summary>
        /// <param name="Sender">Object reporting the event</param>
        /// <param name="Info">Text of the assistive message from the remote side</param>
        public event TSBPOP3TextLineEvent OnCapability
        {
            // Handlers are combined into a single delegate; DoCapability invokes it once per CAPA
            // line.
            add
            {
				this.FOnCapability = System.Delegate.Combine(this.FOnCapability, value) as TSBPOP3TextLineEvent;
			}
            remove
            {
				this.FOnCapability = System.Delegate.Remove(this.FOnCapability, value) as TSBPOP3TextLineEvent;
			}
        }

        /// <summary>Occurs for log information</summary>
        /// <param name="Sender">Object reporting the event</param>
        /// <param name="Direction">Direction</param>
        /// <param name="Info">Log message</param>
        public event TSBPOP3LogEvent OnLog
        {
            // Attaching any handler makes LogNeeded return true, which turns on building the log
            // strings.
            add
            {
				this.FOnLog = System.Delegate.Combine(this.FOnLog, value) as TSBPOP3LogEvent;
			}
            remove
            {
				this.FOnLog = System.Delegate.Remove(this.FOnLog, value) as TSBPOP3LogEvent;
			}
        }

        /// <summary>Occurs when the client receives a line of the message</summary>
        /// <param name="Sender">Object reporting the event</param>
        /// <param name="Line">Message line</param>
        public event TSBPOP3TextLineEvent OnMessageLine
        {
            // Raised only by the overloads of ReceiveMessage and ReceiveMessageLines that take no
            // buffer or stream.
            add
            {
				this.FOnMessageLine = System.Delegate.Combine(this.FOnMessageLine, value) as TSBPOP3TextLineEvent;
			}
            remove
            {
				this.FOnMessageLine = System.Delegate.Remove(this.FOnMessageLine, value) as TSBPOP3TextLineEvent;
			}
        }

        /// <summary>Occurs when the client receives info about the list of messages</summary>
        /// <param name="Sender">Object reporting the event</param>
        /// <param name="Index">Message index</param>
        /// <param name="ID">Message ID</param>
        public event TSBPOP3MessageIdEvent OnMessageID
        {
            // Raised only by ReceiveMessageIDList; GetMessageIDList returns its pairs without
            // raising it.
            add
            {
				this.FOnMessageID = System.Delegate.Combine(this.FOnMessageID, value) as TSBPOP3MessageIdEvent;
			}
            remove
            {
				this.FOnMessageID = System.Delegate.Remove(this.FOnMessageID, value) as TSBPOP3MessageIdEvent;
			}
        }

        /// <summary>Occurs when the client receives info about the list of messages</summary>
        /// <param name="Sender">Object reporting the event</param>
        /// <param name="Index">Message index</param>
        /// <param name="Size">Message size</param>
        public event TSBPOP3MessageSizeEvent OnMessageSize
        {
            // Raised only by ReceiveMessageList; GetMessageList returns an array instead.
            add
            {
				this.FOnMessageSize = System.Delegate.Combine(this.FOnMessageSize, value) as TSBPOP3MessageSizeEvent;
			}
            remove
            {
				this.FOnMessageSize = System.Delegate.Remove(this.FOnMessageSize, value) as TSBPOP3MessageSizeEvent;
			}
        }

        /// <summary>Occurs while data is being received or sent</summary>
        /// <param name="Sender">Object reporting the event</param>
        /// <param name="Total">Total number of octets</param>
        /// <param name="Current">Processed octets</param>
        /// <param name="Cancel">Cancel operation</param>
        public event SBTypes.TSBProgressEvent OnProgress
        {
            // Attaching a handler makes the ReceiveMessage overloads send an extra LIST for the
            // total size. The handler is then called before each received line.
            add
            {
				this.FOnProgress = System.Delegate.Combine(this.FOnProgress, value) as SBTypes.TSBProgressEvent;
            }
            remove
            {
                this.FOnProgress = System.Delegate.Remove(this.FOnProgress, value) as SBTypes.TSBProgressEvent;
            }
        }
    }
}
