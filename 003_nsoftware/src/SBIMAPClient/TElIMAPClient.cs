/*
 * An IMAP client built on a TLS-capable socket client. Public operations such as Login, SelectBox,
 * Fetch, Store, Append, Copy, Search and Idle build command strings, send them as tagged lines
 * through SendCommand, and block in ReceiveResponse until a stopping reply arrives. Received bytes
 * go into one buffer, FBuffer, whose unread part runs from FBufferFirst to FBufferLast;
 * ReceiveLine, ReceiveBuffer and ReceiveStream take CRLF lines, fixed-size literals or streamed
 * literals from it. ParseResponse and ParseSection classify each reply line and write their
 * results into target fields: FCommandBoxState, FFetchResponse, FCurrBoxesList and FIdleUpdate are
 * pointed at per-call objects before a command and restored in finally blocks. Open must run
 * first, then Login raises FState to authenticated, and SelectBox or ExamineBox raise it to
 * selected, while ExecuteQueryLog and InternalAppend pause IDLE around their commands.
 */
using System;
using System.IO;
using SBIMAPUtils;
using SBMIME;
using SBSimpleMIME;
using SBStringList;
using SBSASL;
using SBSimpleSSL;
using SBConstants;
using SBTypes;
using SBEncoding;
using SBUtils;
using SBSSLCommon;
using SBChSConv;
using SBStrUtils;
using SBThreading;
using SBBaseClasses;
using SBCustomCertStorage;
using SBStreams;
using SBPEM;
using SBX509;
using SBASN1Tree;
using SBASN1;
using SBBufferUtils;
using SBDumper;

namespace SBIMAPClient
{
    /// <summary>
    /// FReceiveLock serializes only the reading of reply lines, and FIdleLock only the switching of
    /// IDLE on and off; sending a command takes neither lock.
    /// </summary>
    [PopulateAsyncMethods(true)]
    public class TElIMAPClient : TElCustomSimpleSSLClient
    {
        
        
        /// <summary>
        /// Set to true by DoCapability as soon as any AUTH= capability is seen; ParseCapabilities
        /// does not reset it, so only Close clears it. Login tries SASL only while it is true.
        /// </summary>
        protected internal bool FSASLSupported;

        /// <summary>
        /// True when the server lists SASL-IR; LoginSASL then puts the first client response on the
        /// AUTHENTICATE line instead of waiting for a continuation.
        /// </summary>
        protected internal bool FSASL_IR;

        /// <summary>
        /// Client-side list of SASL mechanisms with enabled flags and priorities; LoginSASL asks it
        /// for the best match against FServerSASLMechanisms.
        /// </summary>
        protected internal TElSASLMechanisms FSASLMechanisms;

        /// <summary>
        /// Mechanism names taken from AUTH= capabilities, in the order they arrived; DoCapability
        /// grows it by one entry at a time and ClearCapabilities empties it.
        /// </summary>
        protected internal String[] FServerSASLMechanisms;

        /// <summary>
        /// Login marks the session authenticated without sending anything only when this is set,
        /// LOGINDISABLED was advertised and no AUTH= capability was seen.
        /// </summary>
        protected internal bool FAllowAnonymous;

        /// <summary>
        /// Priority of the plain LOGIN command; 0 excludes it. Login compares it with FSASLLogin,
        /// runs the higher one first, and on a tie prefers SASL.
        /// </summary>
        protected internal int FPlainLogin;

        /// <summary>
        /// Priority of SASL authentication; the constructor sets it to 2 against 1 for LOGIN, so
        /// SASL is tried first by default.
        /// </summary>
        protected internal int FSASLLogin;

        /// <summary>
        /// Set only while LoginPlain or LoginSASL runs, so that ReceiveResponse hands continuation,
        /// tagged NO, tagged BAD and BYE back to the caller instead of raising errors.
        /// </summary>
        protected internal bool FAuthInProgress;

        /// <summary>
        /// Set while LOGOUT runs in Close, so that the server's BYE does not raise an error in
        /// ReceiveResponse.
        /// </summary>
        protected internal bool FLoggingOut;

        /// <summary>
        /// Set from the LOGINDISABLED capability; Login then gives plain LOGIN priority 0.
        /// </summary>
        protected internal bool FLoginDisabled;

        /// <summary>
        /// Sent in LOGIN and given to the SASL client as both UserName and AuthID.
        /// </summary>
        protected internal String FUsername = SBStrUtils.__Global.EmptyString;

        /// <summary>
        /// Sent in LOGIN, masked in the logged copy of that command, and given to the SASL client
        /// as Password and, trimmed, as AccessToken.
        /// </summary>
        protected internal String FPassword = SBStrUtils.__Global.EmptyString;

        /// <summary>
        /// Login runs STARTTLS only when this is set, the mode is smExplicit and the connection is
        /// not yet secure.
        /// </summary>
        protected internal bool FUseSSL;

        /// <summary>
        /// Changed only through SetSSLMode, which also swaps the default port and the Enabled flag.
        /// </summary>
        protected internal TSBSSLMode FSSLMode;

        /// <summary>
        /// CheckState raises an error only when FState is ordered below the state an operation
        /// needs, so the declared order of TSBIMAPState decides which operations are allowed.
        /// </summary>
        protected internal TSBIMAPState FState;

        /// <summary>
        /// Receive buffer of MaxLineLength + 1 bytes; unread data is the range from FBufferFirst up
        /// to, but not including, FBufferLast.
        /// </summary>
        protected internal Byte[] FBuffer;

        /// <summary>
        /// Start of the unread bytes in FBuffer; readers advance it after consuming a line or
        /// literal.
        /// </summary>
        protected internal int FBufferFirst;

        /// <summary>
        /// End of the bytes received so far; ReceiveData appends at this index.
        /// </summary>
        protected internal int FBufferLast;

        /// <summary>
        /// Chunk size used by SendStream; at least 1000 bytes, 65536 by default.
        /// </summary>
        protected internal int FSendingBufferSize;

        /// <summary>
        /// Started by IdleStart; IdleStop stops it only when asked to stop the timer.
        /// </summary>
        protected internal TElIMAPTimeoutThread FTimeoutThread;

        /// <summary>
        /// Held for the whole of ReceiveResponse so that only one thread consumes reply lines at a
        /// time.
        /// </summary>
        protected internal TElCriticalSection FReceiveLock;

        /// <summary>
        /// When not null, ProcessLiteral writes each incoming literal to this stream instead of
        /// putting it into the reply line; FetchMessage sets it for the length of one command.
        /// </summary>
        protected internal Stream FLiteralStream;

        /// <summary>
        /// Number used for the next tag; Open and Close reset it to 1.
        /// </summary>
        protected internal int FTagCounter;

        /// <summary>
        /// Tag of the last tagged command. ParseResponse marks a status line as final when its tag
        /// equals this value, or, for an untagged status line, when this is still empty.
        /// </summary>
        protected internal String FLastTag;

        /// <summary>
        /// Shared parser that is given each reply line in turn; after ReceiveResponse returns a
        /// continuation, LoginSASL reads the challenge from its next token.
        /// </summary>
        protected internal TElIMAPParser FParser;

        /// <summary>
        /// Token of the last line parsed, kept after ReceiveResponse returns.
        /// </summary>
        protected internal TSBIMAPToken FLastToken;

        /// <summary>
        /// Text that follows OK, NO, BAD or BYE on the latest status line; error messages and
        /// LastReply show it.
        /// </summary>
        protected internal String FServerResponse;

        /// <summary>
        /// Decides whether Open sends CAPABILITY when the greeting carries no capability list,
        /// whether Login sends it after success, or both.
        /// </summary>
        protected internal TSBIMAPAutoCAPAMode FAutoCAPA;

        /// <summary>
        /// Sorted, case-insensitive capability list that ParseCapabilities rebuilds from scratch on
        /// each CAPABILITY reply.
        /// </summary>
        protected internal TElStringList FCapabilities;

        /// <summary>
        /// Converts mailbox names from the server's modified UTF-7 to UTF-16 strings.
        /// </summary>
        protected internal TPlConverter FFromUTF7;

        /// <summary>
        /// Converts mailbox names from UTF-16 to modified UTF-7 before they are put into commands.
        /// </summary>
        protected internal TPlConverter FToUTF7;

        /// <summary>
        /// Receives every LIST or LSUB entry; when FCurrBoxesList is a different list or null, the
        /// entry is still added here as a separate object.
        /// </summary>
        protected internal TElIMAPMailBoxesList FMailBoxesList;

        /// <summary>
        /// Caller's list during InternalList and null after it; the constructor starts it as
        /// FMailBoxesList, so entries are not added twice before the first listing.
        /// </summary>
        protected internal TElIMAPMailBoxesList FCurrBoxesList;

        /// <summary>
        /// Name of the selected mailbox as the caller passed it, before UTF-7 encoding; CloseBox
        /// empties it.
        /// </summary>
        protected internal String FMailBox;

        /// <summary>
        /// State of the selected mailbox; SELECT, EXAMINE and unsolicited EXISTS, RECENT and FLAGS
        /// updates change this same object in place.
        /// </summary>
        protected internal TElIMAPMailBoxState FMailBoxState;

        /// <summary>
        /// Object that untagged mailbox data is written into. It equals FMailBoxState except during
        /// a STATUS command, when InternalBoxState points it at a fresh object.
        /// </summary>
        protected internal TElIMAPMailBoxState FCommandBoxState;

        /// <summary>
        /// Collects FETCH, EXPUNGE and SEARCH data for the running command; when it is null, such
        /// lines go to FIdleUpdate or are dropped.
        /// </summary>
        protected internal TElIMAPFetchResponse FFetchResponse;

        /// <summary>
        /// Filled from an APPENDUID response code; InternalAppend copies it into the caller's
        /// result object.
        /// </summary>
        protected internal TElIMAPAppendResult FAppendResult;

        /// <summary>
        /// Filled from a COPYUID response code; InternalCopy copies it into the caller's result
        /// object.
        /// </summary>
        protected internal TElIMAPCopyResult FCopyResult;

        /// <summary>
        /// True when the server lists IDLE; TryIdle does nothing while it is false.
        /// </summary>
        protected internal bool FIdleSupported;

        /// <summary>
        /// True from the moment IDLE is sent until IdleStop sends DONE.
        /// </summary>
        protected internal bool FIdleActive;

        /// <summary>
        /// Allows automatic IDLE: IdleStart with Auto set starts only when this is true, while the
        /// manual Idle call ignores it.
        /// </summary>
        protected internal bool FIdleAuto;

        /// <summary>
        /// Defaults to 1740; changing it restarts IDLE through TryIdle.
        /// </summary>
        protected internal int FIdleTimeout;

        /// <summary>
        /// Started after IDLE is sent; IdleStop waits for it to stop before clearing FIdleActive.
        /// </summary>
        protected internal TElIMAPIdleThread FIdleThread;

        /// <summary>
        /// Guards IdleStart and IdleStop so that the IDLE command and DONE cannot be sent at the
        /// same time.
        /// </summary>
        protected internal TElCriticalSection FIdleLock;

        /// <summary>
        /// Set only while ReceiveResponse runs with an Update argument; ParseFetch adds unsolicited
        /// FETCH and EXPUNGE lines to it when FFetchResponse is null.
        /// </summary>
        protected internal TElIMAPIdleUpdate FIdleUpdate;

        /// <summary>
        /// OnLog handler; DoLog calls it only when LogNeeded returns true.
        /// </summary>
        protected internal TSBIMAPLogEvent FOnLog;

        /// <summary>
        /// Called once for every capability token, before the token is added to FCapabilities.
        /// </summary>
        protected internal TSBIMAPTextLineEvent FOnCapability;

        /// <summary>
        /// Gets byte counts while literals are sent or received; setting its Cancel argument to
        /// true closes the connection.
        /// </summary>
        protected internal TSBProgressEvent FOnProgress;

        /// <summary>
        /// IdleStart sends IDLE only when this handler is assigned.
        /// </summary>
        protected internal TSBIMAPIdleEvent FOnIdle;

        /// <summary>
        /// Lets a typed field or local be passed to FreeAndNil, which takes an object reference:
        /// the value goes through an object variable and the result is cast back to T.
        /// </summary>
        private static void FreeAndNilObject<T>(ref T Obj) where T : class
        {
            object Temp = Obj;
            SBUtils.__Global.FreeAndNil(ref Temp);
            Obj = (T)Temp;
        }

        /// <summary>
        /// Decides whether DoLog calls OnLog; overriding it changes only the event, not the dumper
        /// output.
        /// </summary>
        protected internal virtual bool LogNeeded()
        {
            
            
            return FOnLog != null;
        }
        
        /// <summary>
        /// Writes the direction and text to the global dumper at debug level, then raises OnLog.
        /// Callers pass the masked copy of a command, so the LOGIN password does not reach either
        /// output.
        /// </summary>
        protected internal virtual void DoLog(TSBIMAPLogDirection Direction, String Info)
        {
            
            
            if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone)
            {
                SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Mail", "SBIMAPClient", "TElIMAPClient", "DoLog", "Direction: " + SBStrUtils.__Global.IntToStr((int)Direction));
                SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Mail", "SBIMAPClient", "TElIMAPClient", "DoLog", "Info: " + Info);
            }
            
            
            
            if (LogNeeded())
            {
                FOnLog(this, Direction, Info);
            }
        }
        
        /// <summary>
        /// The handler can set Cancel to true; SendStream and ReceiveStream then stop their loops
        /// and close the connection without LOGOUT.
        /// </summary>
        protected internal void DoProgress(Int64 Total, Int64 Current, ref bool Cancel)
        {
            
            
            if (FOnProgress != null)
            {
                FOnProgress(this, Total, Current, ref Cancel);
            }
        }
        
        /// <summary>
        /// The buffer holds one extra byte, so a 10001-byte buffer reports 10000; with no buffer
        /// yet the result is -1.
        /// </summary>
        protected internal int GetMaxLineLength()
        {
            
            
            return ((FBuffer != null) ? FBuffer.Length : 0) - 1;
        }
        
        /// <summary>
        /// Resizes FBuffer to the new length plus one. The check runs after that increment, so 999
        /// is the smallest accepted value: 999 becomes 1000 and passes, while 998 becomes 999 and
        /// fails.
        /// </summary>
        protected internal void SetMaxLineLength(int NewValue)
        {
            byte[] NewBuffer = null;
            int BufSize = 0;
            
            
            BufSize = (FBuffer != null ? FBuffer.Length : 0);
            NewValue++;
            if (BufSize != NewValue)
            {
                if (NewValue < 1000)
                {
                    throw new EElIMAPError(92168, "Line length cannot be least than 1000 octets");
                }
                // With no unread bytes the buffer can be resized in place and both indices start
                // again at 0.
                if (FBufferFirst == FBufferLast)
                {
                    SBUtils.__Global.SetLength(ref FBuffer, NewValue);
                    FBufferFirst = 0;
                    FBufferLast = 0;
                }
                else
                {
                    // Unread bytes must fit in the new buffer: they are copied to its start and
                    // the indices are shifted by FBufferFirst. A count exactly equal to the new
                    // size is still accepted.
                    if (FBufferLast - FBufferFirst > NewValue)
                    {
                        throw new EElIMAPError(92169, "Buffer of the specified size cannot hold the already received data");
                    }
                    SBUtils.__Global.SetLength(ref NewBuffer, NewValue);
                    SBBufferUtils.__Global.SBMove(FBuffer, FBufferFirst, NewBuffer, 0, FBufferLast - FBufferFirst);
                    FBuffer = NewBuffer;
                    NewBuffer = null;
                    FBufferLast = FBufferLast - FBufferFirst;
                    FBufferFirst = 0;
                }
            }
        }
        
        /// <summary>
        /// Rejects sizes below 1000; it has no effect on a transfer already in progress because
        /// SendStream reads the size once at the start.
        /// </summary>
        protected internal void SetSendingBufferSize(int Value)
        {
            
            
            if (Value < 1000)
            {
                throw new EElIMAPError(92169, "Sending buffer cannot be less than 1000 bytes in size");
            }
            FSendingBufferSize = Value;
        }
        
        /// <summary>
        /// Only allowed while closed. 143 and 993 are the standard IMAP and IMAP-over-TLS ports,
        /// and each is swapped for the other only when the port is still the other mode's default,
        /// so a custom port is kept. Enabled is true only for smImplicit.
        /// </summary>
        protected internal void SetSSLMode(TSBSSLMode Value)
        {
            
            
            if (Active)
            {
                throw new EElIMAPError(92162, "Cannot perform this operation on open connection");
            }
            if (FSSLMode != Value)
            {
                switch (Value)
                {
                    case TSBSSLMode.smNone:
                    case TSBSSLMode.smExplicit:
                        if (Port == 993)
                        {
                            Port = 143;
                        }
                        break;
                    case TSBSSLMode.smImplicitOnly:
                    case TSBSSLMode.smImplicit:
                        if (Port == 143)
                        {
                            Port = 993;
                        }
                        break;
                }
                FSSLMode = Value;
                Enabled = FSSLMode == TSBSSLMode.smImplicit;
            }
        }
        
        /// <summary>
        /// Raises the invalid-state error when FState is below the required state; a higher state
        /// passes, so a check for authenticated succeeds while a mailbox is selected.
        /// </summary>
        protected internal void CheckState(TSBIMAPState State)
        {
            
            
            if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone)
            {
                SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Mail", "SBIMAPClient", "TElIMAPClient", "CheckState", "State: " + SBStrUtils.__Global.IntToStr((int)State));
            }
            if (FState < State)
            {
                __Global.RaiseInvalidStateError(FState);
            }
        }
        
        /// <summary>
        /// Turns the string into one byte per character and decodes the bytes as modified UTF-7.
        /// </summary>
        protected internal String FromUTF7(String Value)
        {
            String Result = null;
            
            
            FFromUTF7.ConvertToUnicode(SBUtils.__Global.AnsiStringOfString(Value), out Result, 0);
            return Result;
        }
        
        /// <summary>
        /// Encodes the text as modified UTF-7 and returns the bytes as a string with one character
        /// per byte.
        /// </summary>
        protected internal String ToUTF7(String Value)
        {
            Byte[] OutBuffer = null;
            
            
            FToUTF7.ConvertFromUnicode(Value, out OutBuffer, 32);
            return SBUtils.__Global.StringOfAnsiString(OutBuffer);
        }
        
        /// <summary>
        /// Tagged commands get FTagCounter padded to four digits with zeros, so counter 1 sends
        /// "0001 NOOP" followed by CRLF and then becomes 2. Untagged lines, used for SASL
        /// responses, the end of an APPEND literal and DONE, are sent as they are. The log receives
        /// LogCommand, which lets callers mask secrets. It raises error 92161 when the connection
        /// is not active.
        /// </summary>
        protected internal void SendCommand(String Command, String LogCommand, bool Tagged)
        {
            
            
            if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone)
            {
                SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Mail", "SBIMAPClient", "TElIMAPClient", "SendCommand", "Command: " + LogCommand);
                SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Mail", "SBIMAPClient", "TElIMAPClient", "SendCommand", "LogCommand: " + LogCommand);
                SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Mail", "SBIMAPClient", "TElIMAPClient", "SendCommand", "Tagged: " + SBUtils.__Global.SBBoolToStr(Tagged));
            }
            
            if (Active == false)
            {
                throw new EElIMAPError(92161, "Cannot perform this operation on closed connection");
            }
            if (Tagged)
            {
                FLastTag = SBStrUtils.__Global.IntToStrPadLeft(FTagCounter, 4, '0');
                FTagCounter++;
                SendText(FLastTag + " " + Command + "\r\n");
                DoLog(TSBIMAPLogDirection.imapDataSent, FLastTag + " " + LogCommand);
            }
            else
            {
                SendText(Command + "\r\n");
                DoLog(TSBIMAPLogDirection.imapDataSent, LogCommand);
            }
        }
        
        /// <summary>
        /// Sends Size bytes of Stream in chunks no larger than FSendingBufferSize and reports
        /// progress before, after each chunk and at the end. Every read asks for a full buffer, so
        /// the stream must hold no more than Size bytes past its position, as InternalAppend
        /// arranges. For example, Size 150000 with the default buffer sends 65536, 65536 and then
        /// 18928 bytes.
        /// </summary>
        protected internal void SendStream(Stream Stream, int Size)
        {
            
            
            
            if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone)
            {
                if (Stream != null)
                {
                    SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlTrace, InternalObjectID, "Mail", "SBIMAPClient", "TElIMAPClient", "SendStream", "Stream:");
                    SBDumper.__Global.Dumper().WriteBinary(TSBDumperDetailLevel.ddlTrace, InternalObjectID, "Mail", "SBIMAPClient", "TElIMAPClient", "SendStream", Stream);
                }
                SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Mail", "SBIMAPClient", "TElIMAPClient", "SendStream", "Size: " + SBStrUtils.__Global.IntToStr(Size));
            }
            int OldSize = 0;
            Byte[] Buffer = null;
            if (Size > 0)
            {
                bool Cancel = false;
                OldSize = 0;
                DoProgress(Size, 0, ref Cancel);
                
                int BufSize = FSendingBufferSize;
                if (BufSize > Size)
                {
                    BufSize = Size;
                }
                SBUtils.__Global.SetLength(ref Buffer, BufSize);
                try
                {
                    while ((OldSize < Size) && !Cancel)
                    {
                        BufSize = Stream.Read(Buffer, 0, Buffer != null ? Buffer.Length : 0);
                        SendData(Buffer, 0, BufSize);
                        OldSize = OldSize + BufSize;
                        DoProgress(Size, OldSize, ref Cancel);
                    }
                }
                finally
                {
                    SBUtils.__Global.ReleaseArray(ref Buffer);
                }
                DoProgress(Size, Size, ref Cancel);
                // A cancelled transfer leaves the command half sent, so the connection is closed
                // silently without LOGOUT.
                if (Cancel)
                {
                    Close(true);
                }
            }
        }
        
        /// <summary>
        /// Waits until FBuffer holds what is asked for and returns its length without consuming it.
        /// With 0 it is one line including CRLF; with a positive value it is exactly that many
        /// bytes. For example, "A1 OK" plus CRLF starting at index 0 has CR at 5, so the result is
        /// 5 - 0 + 2 = 7.
        /// </summary>
        protected internal int ReceiveBinary(int BufferSize)
        {
            int Result = 0;
            int TmpPos = 0;
            int TmpRes = 0;
            
            
            while (true)
            {
                if (BufferSize == 0)
                {
                    if (FBufferLast - FBufferFirst >= 2)
                    {
                        TmpPos = __Global.CRLFPos(FBuffer, FBufferFirst, FBufferLast - FBufferFirst);
                        if (TmpPos >= 0)
                        {
                            Result = TmpPos - FBufferFirst + 2;
                            break;
                        }
                    }
                }
                else
                {
                    if (FBufferLast - FBufferFirst >= BufferSize)
                    {
                        Result = BufferSize;
                        break;
                    }
                }
                // A buffer that is full from index 0 cannot grow, so the pending item can never
                // complete. A literal read through ReceiveBuffer hits the same limit when it is
                // larger than the buffer.
                if (FBufferLast == (FBuffer != null ? FBuffer.Length : 0) && FBufferFirst == 0)
                {
                    throw new EElIMAPError(92170, "Server response contains too long line");
                }
                // Unread bytes are moved to the front only when fewer than 10 free bytes remain at
                // the end and some space at the front has been consumed, which keeps copies rare.
                if ((FBuffer != null ? FBuffer.Length : 0) - FBufferLast < 10 && FBufferFirst > 0)
                {
                    SBBufferUtils.__Global.SBMove(FBuffer, FBufferFirst, FBuffer, 0, FBufferLast - FBufferFirst);
                    FBufferLast = FBufferLast - FBufferFirst;
                    FBufferFirst = 0;
                }
                // Reads as much as fits into the free space after FBufferLast.
                TmpRes = (FBuffer != null ? FBuffer.Length : 0) - FBufferLast;
                TmpRes = ReceiveData(FBuffer, FBufferLast, TmpRes, false);
                FBufferLast = FBufferLast + TmpRes;
            }
            return Result;
        }
        
        /// <summary>
        /// Returns exactly BufferSize bytes, or one line with its CRLF when BufferSize is 0, as a
        /// string with one character per byte, then consumes them. ProcessLiteral uses it to read a
        /// literal into the reply text.
        /// </summary>
        protected internal String ReceiveBuffer(int BufferSize)
        {
            int Count = 0;
            String Result = null;
            
            
            if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone)
            {
                SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Mail", "SBIMAPClient", "TElIMAPClient", "ReceiveBuffer", "BufferSize: " + SBStrUtils.__Global.IntToStr(BufferSize));
            }
            
            
            Count = ReceiveBinary(BufferSize);
            
            Result = SBUtils.__Global.StringOfBytes(FBuffer, FBufferFirst, Count);
            DoLog(TSBIMAPLogDirection.imapDataReceived, Result);
            
            
            FBufferFirst = FBufferFirst + Count;
            if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone)
            {
                SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Mail", "SBIMAPClient", "TElIMAPClient", "ReceiveBuffer", "Result: " + Result);
            }
            return Result;
        }
        
        /// <summary>
        /// Copies Size bytes of a literal into Stream, first from bytes already in FBuffer and then
        /// from the socket. Each read asks for at most the bytes still missing, so data after the
        /// literal stays in FBuffer for the next ReceiveLine.
        /// </summary>
        protected internal void ReceiveStream(Stream Stream, int Size)
        {
            int BufSize = 0;
            int InitSize = 0;
            bool Cancel = false;
            byte[] Delim = null;
            
            
            if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone)
            {
                if (Stream != null)
                {
                    SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlTrace, InternalObjectID, "Mail", "SBIMAPClient", "TElIMAPClient", "ReceiveStream", "Stream:");
                    SBDumper.__Global.Dumper().WriteBinary(TSBDumperDetailLevel.ddlTrace, InternalObjectID, "Mail", "SBIMAPClient", "TElIMAPClient", "ReceiveStream", Stream);
                }
                SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Mail", "SBIMAPClient", "TElIMAPClient", "ReceiveStream", "Size: " + SBStrUtils.__Global.IntToStr(Size));
            }
            if (Size > 0)
            {
                Cancel = false;
                InitSize = Size;
                DoProgress(InitSize, 0, ref Cancel);
                while ((Size > 0) && !Cancel)
                {
                    // Uses bytes already in the buffer first, capped at the remaining literal size
                    // so that buffered data after the literal is not taken.
                    BufSize = FBufferLast - FBufferFirst;
                    if (BufSize > 0)
                    {
                        if (BufSize > Size)
                        {
                            BufSize = Size;
                        }
                        if (Size == InitSize && BufSize >= 3)
                        {
                            SBUtils.__Global.SetLength(ref Delim, 3);
                            Delim[0] = (byte)41/* ')' */;
                            Delim[1] = (byte)13/* '\r' */;
                            Delim[2] = (byte)10/* '\n' */;
                            if (SBStrUtils.__Global.SBPos(Delim, FBuffer, FBufferFirst) == 0)
                            {
                                SBUtils.__Global.ReleaseArray(ref Delim);
                                break;
                            }
                            SBUtils.__Global.ReleaseArray(ref Delim);
                        }
                        SBStreams.__Global.StreamWrite(Stream, FBuffer, FBufferFirst, BufSize);
                        FBufferFirst = FBufferFirst + BufSize;
                        // An emptied buffer starts again at index 0, so the next read can use all
                        // of its space.
                        if (FBufferFirst >= FBufferLast)
                        {
                            FBufferLast = 0;
                            FBufferFirst = 0;
                        }
                        Size = Size - BufSize;
                    }
                    if (Size <= 0)
                        break;

                    
                    
                    // The read is capped at both the free space and the bytes still missing from
                    // the literal.
                    BufSize = (FBuffer != null ? FBuffer.Length : 0) - FBufferLast;
                    if (BufSize > Size)
                    {
                        BufSize = Size;
                    }
                    BufSize = ReceiveData(FBuffer, FBufferLast, BufSize, false);
                    FBufferLast = FBufferLast + BufSize;
                    DoProgress(InitSize, InitSize - Size, ref Cancel);
                }
                DoProgress(InitSize, InitSize, ref Cancel);
                // Cancelling leaves the rest of the literal unread, so the connection is closed
                // silently instead of trying to continue the protocol.
                if (Cancel)
                {
                    Close(true);
                }
            }
        }
        
        /// <summary>
        /// Returns the next line without its CRLF and consumes it; both indices go back to 0 once
        /// everything is consumed. For "0001 OK" plus CRLF, Count is 9 and the result has 7
        /// characters.
        /// </summary>
        protected internal String ReceiveLine()
        {
            int Count = 0;
            String Result = null;
            
            
            Count = ReceiveBinary(0);
            
            Result = SBUtils.__Global.StringOfBytes(FBuffer, FBufferFirst, Count - 2);
            DoLog(TSBIMAPLogDirection.imapDataReceived, Result);
            
            FBufferFirst = FBufferFirst + Count;
            if (FBufferFirst == FBufferLast)
            {
                FBufferFirst = 0;
                FBufferLast = 0;
            }
            if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone)
            {
                SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Mail", "SBIMAPClient", "TElIMAPClient", "ReceiveLine", "Result: " + Result);
            }
            return Result;
        }
        
        /// <summary>
        /// Waits for the normal completion of a command; no IDLE target and no early return on
        /// continuation.
        /// </summary>
        protected internal TSBIMAPToken ReceiveResponse()
        {
            
            
            return ReceiveResponse((TElIMAPIdleUpdate)null, false);
        }
        
        /// <summary>
        /// Passing true returns on a "+" continuation, as APPEND needs before it sends its literal.
        /// </summary>
        protected internal TSBIMAPToken ReceiveResponse(bool ReturnContinue)
        {
            
            
            return ReceiveResponse((TElIMAPIdleUpdate)null, ReturnContinue);
        }
        
        /// <summary>
        /// Passes an IDLE update object so that FETCH, EXISTS, EXPUNGE and continuation lines
        /// return at once.
        /// </summary>
        protected internal TSBIMAPToken ReceiveResponse(TElIMAPIdleUpdate Update)
        {
            
            
            return ReceiveResponse(Update, false);
        }

        /// <summary>
        /// Reads and parses lines until one stops the wait, and returns that line's token. A tagged
        /// OK stops it. During authentication, continuation, tagged NO, tagged BAD and BYE are
        /// returned. With Update, continuation, FETCH, EXISTS and EXPUNGE are returned. Otherwise
        /// tagged NO raises 92166, and tagged BAD, or BYE outside logout, raises 92167. Every other
        /// line only updates state through the parser and the loop goes on.
        /// </summary>
        protected internal TSBIMAPToken ReceiveResponse(TElIMAPIdleUpdate Update, bool ReturnContinue)
        {
            String Line = null;
            TSBIMAPToken Result = new TSBIMAPToken();
            
            if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone)
            {
                if (Update != null)
                {
                    SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Mail", "SBIMAPClient", "TElIMAPClient", "ReceiveResponse", "Update: NOT NULL");
                }
                else
                {
                    SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Mail", "SBIMAPClient", "TElIMAPClient", "ReceiveResponse", "Update: NULL");
                }
                SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Mail", "SBIMAPClient", "TElIMAPClient", "ReceiveResponse", "ReturnContinue: " + SBUtils.__Global.SBBoolToStr(ReturnContinue));
            }
            
            
            // The lock and FIdleUpdate are set together and cleared together in the finally block,
            // so the IDLE target is seen only by the thread that is reading.
            FReceiveLock.Acquire();
            FIdleUpdate = Update;
            try
            {
                while (true)
                {
                    Line = ReceiveLine();
                    // A line must have a space after its first character. For example, a bare "+"
                    // has no space and raises 92167.
                    if (SBStrUtils.__Global.StringIsEmpty(Line) || SBStrUtils.__Global.StringIndexOf(Line, ' ') <= 0)
                    {
                        throw new EElIMAPError(92167, "Invalid format of server reply: {0}", Line);
                    }
                    TElIMAPLiteralContext Literal = null;
                    // A line ending in '}' announces a literal. ProcessLiteral reads it and, if
                    // the accumulated text still ends in a literal marker, the next line is
                    // appended and the loop repeats. The condition tests the unchanged original
                    // line, so the loop ends through the break, once the last token of the
                    // accumulated text is no longer a literal size.
                    while (Line[Line != null ? Line.Length - 1 : 0 - 1] == '}')
                    {
                        if (Literal == null)
                        {
                            Literal = new TElIMAPLiteralContext(Line);
                        }
                        ProcessLiteral(Literal);
                        if (Literal.IsLiteral)
                        {
                            Literal.Line = Literal.Line + ReceiveLine();
                        }
                        else
                        {
                            Line = Literal.Line;
                            FreeAndNilObject(ref Literal);
                            break;
                        }
                    }
                    // Only after all literals are resolved is the complete text handed to the
                    // shared parser, so ParseFetch sees inlined literal values as quoted strings.
                    FParser.Source = Line;
                    FLastToken = ParseResponse();
                    if (FLastToken == TSBIMAPToken.imapOkFinalToken)
                    {
                        Result = FLastToken;
                        break;
                    }
                    // Authentication code needs the continuation to send its next step, and needs
                    // NO, BAD and BYE back so that it can decide whether to report the failure
                    // itself.
                    if (FAuthInProgress && ((
                            (FLastToken == TSBIMAPToken.imapContinueToken || 
                             FLastToken == TSBIMAPToken.imapNoFinalToken) || 
                             FLastToken == TSBIMAPToken.imapBadFinalToken) 
                             || FLastToken == TSBIMAPToken.imapByeToken))
                    {
                        Result = FLastToken;
                        break;
                    }
                    // With an IDLE update, each change notice returns at once so that the IDLE
                    // thread can report it without waiting for a tagged completion.
                    if (Update != null && ((
                            (FLastToken == TSBIMAPToken.imapContinueToken || 
                             FLastToken == TSBIMAPToken.imapFetchToken) || 
                             FLastToken == TSBIMAPToken.imapExistsToken) 
                             || FLastToken == TSBIMAPToken.imapExpungeToken))
                    {
                        Result = FLastToken;
                        break;
                    }
                    // In this mode untagged BAD is an error as well, because a rejected APPEND
                    // announcement must not be followed by the literal bytes.
                    if (ReturnContinue)
                    {
                        if (FLastToken == TSBIMAPToken.imapBadToken || FLastToken == TSBIMAPToken.imapBadFinalToken)
                        {
                            throw new EElIMAPError(92167, "Server has reported the error: {0}", FServerResponse);
                        }
                        else if (FLastToken == TSBIMAPToken.imapNoFinalToken)
                        {
                            throw new EElIMAPError(92166, "Server has reported operational error: {0}", FServerResponse);
                        }
                        else if (FLastToken == TSBIMAPToken.imapContinueToken)
                        {
                            Result = FLastToken;
                            break;
                        }
                    }
                    else
                    {
                        // Untagged NO, and untagged BAD, are not errors here; only the tagged
                        // completion or BYE ends the command with an error.
                        if (FLastToken == TSBIMAPToken.imapNoFinalToken)
                        {
                            throw new EElIMAPError(92166, "Server has reported operational error: {0}", FServerResponse);
                        }
                        else if (FLastToken == TSBIMAPToken.imapBadFinalToken || FLastToken == TSBIMAPToken.imapByeToken && !FLoggingOut)
                        {
                            throw new EElIMAPError(92167, "Server has reported the error: {0}", FServerResponse);
                        }
                    }
                }
            }
            finally
            {
                FIdleUpdate = null;
                FReceiveLock.Release();
            }
            if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone)
            {
                SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Mail", "SBIMAPClient", "TElIMAPClient", "ReceiveLine", "ReceiveResponse: " + SBStrUtils.__Global.IntToStr((int)FLastToken));
            }
            return Result;
        }
        
        /// <summary>
        /// Finds the last token of the accumulated text and where it starts. If the token is a
        /// literal size, for example {342}, the literal is read. Without FLiteralStream, exactly
        /// that many bytes are read, the marker is removed and the bytes are appended as a quoted
        /// string. With FLiteralStream set, they are streamed there and the marker stays. A size of
        /// zero or less, or any other last token, leaves IsLiteral false and ends the caller's
        /// loop.
        /// </summary>
        protected internal void ProcessLiteral(TElIMAPLiteralContext Literal)
        {
            TElIMAPParser Parser = null;
            bool CanGo = false;
            int Position = 0;
            String Token = null;
            int Size = 0;
            
            
            if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone)
            {
                if (Literal != null)
                {
                    SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Mail", "SBIMAPClient", "TElIMAPClient", "ProcessLiteral", "Literal Line: " + Literal.Line);
                    SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Mail", "SBIMAPClient", "TElIMAPClient", "ProcessLiteral", "Literal IsLiteral: " + SBUtils.__Global.SBBoolToStr(Literal.IsLiteral));
                }
                else
                {
                    SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Mail", "SBIMAPClient", "TElIMAPClient", "ProcessLiteral", "Literal: NULL");
                }
            }
            
            
            String Line = Literal.Line;
            Literal.IsLiteral = false;
            Parser = new TElIMAPParser(Line);
            try
            {
                Token = SBStrUtils.__Global.EmptyString;
                Position = 0;
                // Walks all tokens only to remember the last one and its start position.
                while (Parser.HasMoreTokens())
                {
                    Position = Parser.CurrentPosition;
                    Token = Parser.NextToken();
                }
                if (!SBStrUtils.__Global.StringIsEmpty(Token))
                {
                    Size = SBIMAPUtils.__Global.IsLiteralToken(Token);
                    if (Size > 0)
                    {
                        Literal.IsLiteral = true;
                        CanGo = FLiteralStream == null;
                        if (CanGo)
                        {
                            String TmpStr = ReceiveBuffer(Size);
                            Line = SBStrUtils.__Global.StringRemove(Line, Position, Token != null ? Token.Length : 0);
                            Line = Line + SBIMAPUtils.__Global.QuoteString(TmpStr, '"');
                        }
                        else
                        {
                            ReceiveStream(FLiteralStream, Size);
                        }
                    }
                }
                Literal.Line = Line;
            }
            finally
            {
                FreeAndNilObject(ref Parser);
            }
        }
        
        /// <summary>
        /// Classifies one reply line. "*" with a number is RECENT, EXISTS, FETCH or EXPUNGE data;
        /// other "*" lines go to ParseSection; "+" is a continuation; a numeric first token is a
        /// tag. For example, with FLastTag "0003", "0003 NO no such mailbox" reads 3, ParseSection
        /// gives NO, the tag matches and the result is imapNoFinalToken.
        /// </summary>
        protected internal TSBIMAPToken ParseResponse()
        {
            String Token = null;
            int Value = 0;
            TSBIMAPToken Result = new TSBIMAPToken();
            bool Finished = false;
            
            
            if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone)
            {
                SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Mail", "SBIMAPClient", "TElIMAPClient", "ParseResponse", "FParser Source: " + FParser.Source);
                SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Mail", "SBIMAPClient", "TElIMAPClient", "ParseResponse", "FParser CurrentPosition: " + SBStrUtils.__Global.IntToStr(FParser.CurrentPosition));
            }
            
            
            
            Result = TSBIMAPToken.imapUnknownToken;
            Token = FParser.NextToken();
            // Tags are digit strings, so a successful number parse is how a tagged line is told
            // apart; -1 means the token was not numeric.
            Value = (int)SBStrUtils.__Global.StrToIntDef(Token, (long)-1);
            if (SBStrUtils.__Global.StringEquals(Token, new String('*', 1)))
            {
                Token = FParser.NextToken();
                Value = (int)SBStrUtils.__Global.StrToIntDef(Token, (long)-1);
                if (Value != (long)-1)
                {
                    Token = FParser.NextToken();
                    if (SBStrUtils.__Global.StringEquals(Token, "RECENT", true))
                    {
                        Result = TSBIMAPToken.imapRecentToken;
                        FCommandBoxState.RecentMessages = Value;
                    }
                    else if (SBStrUtils.__Global.StringEquals(Token, "EXISTS", true))
                    {
                        Result = TSBIMAPToken.imapExistsToken;
                        FCommandBoxState.TotalMessages = Value;
                    }
                    else if (SBStrUtils.__Global.StringEquals(Token, "FETCH", true))
                    {
                        Result = TSBIMAPToken.imapFetchToken;
                        ParseFetch(Value, FParser, Result);
                    }
                    else if (SBStrUtils.__Global.StringEquals(Token, "EXPUNGE", true))
                    {
                        Result = TSBIMAPToken.imapExpungeToken;
                        ParseFetch(Value, FParser, Result);
                    }
                }
                else
                {
                    // An untagged status line counts as final only while no tagged command has
                    // been sent yet.
                    Result = ParseSection(FParser);
                    Finished = SBStrUtils.__Global.StringIsEmpty(FLastTag);
                }
            }
            else if (SBStrUtils.__Global.StringEquals(Token, new String('+', 1)))
            {
                Result = TSBIMAPToken.imapContinueToken;
            }
            else if (Value != (long)-1)
            {
                // Skips the tag to reach the status word, which ParseSection reads as the parser's
                // current token.
                FParser.NextToken();
                Result = ParseSection(FParser);
                // A tag that differs from FLastTag leaves the status non-final, so ReceiveResponse
                // keeps waiting.
                Finished = SBStrUtils.__Global.StringEquals(Token, FLastTag);
            }
            // Only OK, NO and BAD have final forms; other tokens are returned unchanged.
            if (Finished)
            {
                if (Result == TSBIMAPToken.imapOkToken)
                {
                    Result = TSBIMAPToken.imapOkFinalToken;
                }
                else if (Result == TSBIMAPToken.imapNoToken)
                {
                    Result = TSBIMAPToken.imapNoFinalToken;
                }
                else if (Result == TSBIMAPToken.imapBadToken)
                {
                    Result = TSBIMAPToken.imapBadFinalToken;
                }
            }
            if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone)
            {
                SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Mail", "SBIMAPClient", "TElIMAPClient", "ParseResponse", "Result: " + SBStrUtils.__Global.IntToStr((int)Result));
            }
            return Result;
        }
        
        /// <summary>
        /// Maps the parser's current token to a response kind and stores any data it carries in
        /// FCommandBoxState, the capability list, the mailbox lists or the append and copy results.
        /// PREAUTH also moves FState straight to authenticated. For OK, NO, BAD and BYE it also
        /// fills FServerResponse with the rest of the line.
        /// </summary>
        protected internal TSBIMAPToken ParseSection(TElIMAPParser Parser)
        {
            TElIMAPParser SubParser = null;
            String Token = null;
            TSBIMAPToken Result = new TSBIMAPToken();
            
            
            if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone)
            {
                SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Mail", "SBIMAPClient", "TElIMAPClient", "ParseSection", "Parser Source: " + Parser.Source);
                SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Mail", "SBIMAPClient", "TElIMAPClient", "ParseSection", "Parser CurrentPosition: " + SBStrUtils.__Global.IntToStr(Parser.CurrentPosition));
            }
            
            
            
            Result = TSBIMAPToken.imapUnknownToken;
            Token = Parser.CurrentToken;
            if (SBStrUtils.__Global.StringEquals(Token, "OK", true))
            {
                Result = TSBIMAPToken.imapOkToken;
            }
            else if (SBStrUtils.__Global.StringEquals(Token, "NO", true))
            {
                Result = TSBIMAPToken.imapNoToken;
            }
            else if (SBStrUtils.__Global.StringEquals(Token, "BAD", true))
            {
                Result = TSBIMAPToken.imapBadToken;
            }
            else if (SBStrUtils.__Global.StringEquals(Token, "BYE", true))
            {
                Result = TSBIMAPToken.imapByeToken;
            }
            else if (SBStrUtils.__Global.StringEquals(Token, "PREAUTH", true))
            {
                Result = TSBIMAPToken.imapPreAuthToken;
                FState = TSBIMAPState.imapAuthenticated;
            }
            else if (SBStrUtils.__Global.StringEquals(Token, "CAPABILITY", true))
            {
                Result = TSBIMAPToken.imapCapabilityToken;
                ParseCapabilities(Parser);
            }
            else if (SBStrUtils.__Global.StringEquals(Token, "LIST", true))
            {
                Result = TSBIMAPToken.imapListToken;
                ParseListItem(Parser);
            }
            else if (SBStrUtils.__Global.StringEquals(Token, "LSUB", true))
            {
                Result = TSBIMAPToken.imapLSubToken;
                ParseListItem(Parser);
            }
            else if (SBStrUtils.__Global.StringEquals(Token, "FLAGS", true))
            {
                Result = TSBIMAPToken.imapFlagsToken;
                FCommandBoxState.Flags = ParseFlags(Parser, true);
            }
            else if (SBStrUtils.__Global.StringEquals(Token, "PERMANENTFLAGS", true))
            {
                Result = TSBIMAPToken.imapPermanentFlagsToken;
                FCommandBoxState.PermanentFlags = ParseFlags(Parser, true);
            }
            else if (SBStrUtils.__Global.StringEquals(Token, "UIDNEXT", true))
            {
                Result = TSBIMAPToken.imapUidNextToken;
                FCommandBoxState.NextUID = ParseNumber(Parser, 0);
            }
            else if (SBStrUtils.__Global.StringEquals(Token, "UIDNOTSTICKY", true))
            {
                Result = TSBIMAPToken.imapUidNotSticky;
                FCommandBoxState.UIDNotSticky = true;
            }
            else if (SBStrUtils.__Global.StringEquals(Token, "UIDVALIDITY", true))
            {
                Result = TSBIMAPToken.imapUidValidToken;
                FCommandBoxState.UIDValidity = ParseNumber(Parser, 0);
            }
            else if (SBStrUtils.__Global.StringEquals(Token, "UNSEEN", true))
            {
                Result = TSBIMAPToken.imapUnseenToken;
                FCommandBoxState.UnseenMessages = ParseNumber(Parser, 0);
            }
            else if (SBStrUtils.__Global.StringEquals(Token, "READ-WRITE", true))
            {
                Result = TSBIMAPToken.imapReadWriteToken;
                FCommandBoxState.ReadWrite = true;
            }
            else if (SBStrUtils.__Global.StringEquals(Token, "READ-ONLY", true))
            {
                Result = TSBIMAPToken.imapReadOnlyToken;
                FCommandBoxState.ReadWrite = false;
            }
            else if (SBStrUtils.__Global.StringEquals(Token, "STATUS", true))
            {
                Result = TSBIMAPToken.imapStatusToken;
                ParseStatus(Parser);
            }
            else if (SBStrUtils.__Global.StringEquals(Token, "SEARCH", true))
            {
                Result = TSBIMAPToken.imapSearchToken;
                ParseSearch(Parser);
            }
            else if (SBStrUtils.__Global.StringEquals(Token, "TRYCREATE", true))
            {
                Result = TSBIMAPToken.imapTrycreateToken;
            }
            else if (SBStrUtils.__Global.StringEquals(Token, "APPENDUID", true))
            {
                Result = TSBIMAPToken.imapAppendUidToken;
                ParseAppendUID(Parser);
            }
            else if (SBStrUtils.__Global.StringEquals(Token, "COPYUID", true))
            {
                Result = TSBIMAPToken.imapCopyUidToken;
                ParseCopyUID(Parser);
            }
            else if (SBStrUtils.__Global.StringEquals(Token, "ALERT", true))
            {
                Result = TSBIMAPToken.imapAlertToken;
            }
            // A bracketed response code, as in "OK [UIDVALIDITY 3857529045]", is parsed again on
            // its own parser by a recursive call, so codes such as UIDNEXT, READ-ONLY, APPENDUID
            // and COPYUID update state even though they arrive inside a status line.
            if (Result == TSBIMAPToken.imapOkToken || Result == TSBIMAPToken.imapNoToken
                || Result == TSBIMAPToken.imapBadToken || Result == TSBIMAPToken.imapByeToken)
            {
                Token = Parser.NextToken();
                if (Parser.IsSection)
                {
                    SubParser = new TElIMAPParser(Token);
                    try
                    {
                        SubParser.NextToken();
                        if (ParseSection(SubParser) == TSBIMAPToken.imapAlertToken)
                        {
                            Token = Parser.GetRemainderString();
                        }
                    }
                    finally
                    {
                        FreeAndNilObject(ref SubParser);
                        SBUtils.__Global.ReleaseString(ref Token);
                    }
                }
                // Without a bracketed code the first word of the text is kept, so "0004 OK SELECT
                // completed" stores "SELECT completed".
                SBUtils.__Global.ReleaseString(ref FServerResponse);
                if (SBStrUtils.__Global.StringIsEmpty(Token))
                {
                    FServerResponse = Parser.GetRemainderString();
                }
                else
                {
                    FServerResponse = Token + " " + Parser.GetRemainderString();
                }
            }
            if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone)
            {
                SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Mail", "SBIMAPClient", "TElIMAPClient", "ParseSection", "Result: " + SBStrUtils.__Global.IntToStr((int)Result));
            }
            return Result;
        }
        
        /// <summary>
        /// The untagged CAPABILITY reply is handled by ParseSection, which rebuilds the list before
        /// the tagged OK arrives.
        /// </summary>
        protected internal void InternalGetCapabilities()
        {
            
            
            ExecuteQuery("CAPABILITY");
        }
        
        /// <summary>
        /// Empties the capability list and the server mechanisms but leaves FSASLSupported and
        /// FIdleSupported unchanged; ParseCapabilities recomputes the idle flag and Close clears
        /// the SASL one.
        /// </summary>
        protected internal void ClearCapabilities()
        {
            
            
            FCapabilities.Clear();
            SBUtils.__Global.SetLength(ref FServerSASLMechanisms, 0);
        }
        
        /// <summary>
        /// OnCapability fires before the token is stored. An "AUTH=" prefix is matched without
        /// regard to case, and the name after it is added to the server mechanisms, so "AUTH=PLAIN"
        /// adds "PLAIN".
        /// </summary>
        protected internal void DoCapability(String Info)
        {
            
            
            if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone)
            {
                SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Mail", "SBIMAPClient", "TElIMAPClient", "DoCapability", "Info: " + Info);
            }
            if (FOnCapability != null)
            {
                FOnCapability(this, Info);
            }
            FCapabilities.Add(Info);
            if (SBStrUtils.__Global.StringStartsWith(Info, "AUTH=", true))
            {
                int Index = 0;
                Index = FServerSASLMechanisms != null ? FServerSASLMechanisms.Length : 0;
                SBUtils.__Global.SetLength(ref FServerSASLMechanisms, Index + 1);
                FServerSASLMechanisms[Index] = SBStrUtils.__Global.StringSubstring(Info, 5);
                FSASLSupported = true;
            }
        }
        
        /// <summary>
        /// Reads the enabled flag of one client mechanism from FSASLMechanisms.
        /// </summary>
        protected internal bool GetSASLMechanism(String Name)
        {
            
            
            return FSASLMechanisms[Name];
        }
        
        /// <summary>
        /// Reads the priority of one client mechanism from FSASLMechanisms.
        /// </summary>
        protected internal int GetSASLMechanismPriority(String Name)
        {
            
            
            return FSASLMechanisms.get_Priority(Name);
        }
        
        /// <summary>
        /// Enables or disables one client mechanism in FSASLMechanisms.
        /// </summary>
        protected internal void SetSASLMechanism(String Name, bool Value)
        {
            
            
            FSASLMechanisms[Name] = Value;
        }
        
        /// <summary>
        /// Sets the priority of one client mechanism in FSASLMechanisms.
        /// </summary>
        protected internal void SetSASLMechanismPriority(String Name, int Value)
        {
            
            
            FSASLMechanisms.set_Priority(Name, Value);
        }
        
        /// <summary>
        /// Consumes one token and returns it as a number, or DefValue when it is missing or not
        /// numeric; "UIDNEXT 4392" gives 4392.
        /// </summary>
        protected internal int ParseNumber(TElIMAPParser Parser, int DefValue)
        {
            
            
            if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone)
            {
                SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Mail", "SBIMAPClient", "TElIMAPClient", "ParseNumber", "Parser Source: " + Parser.Source);
                SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Mail", "SBIMAPClient", "TElIMAPClient", "ParseNumber", "Parser CurrentPosition: " + SBStrUtils.__Global.IntToStr(Parser.CurrentPosition));
                SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Mail", "SBIMAPClient", "TElIMAPClient", "ParseNumber", "DefValue: " + SBStrUtils.__Global.IntToStr(DefValue));
            }
            
            
            String Token = Parser.NextToken();
            int Result = (int)SBStrUtils.__Global.StrToIntDef(Token, DefValue);
            if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone)
            {
                SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Mail", "SBIMAPClient", "TElIMAPClient", "ParseNumber", "Result: " + SBStrUtils.__Global.IntToStr(Result));
            }
            return Result;
        }
        
        /// <summary>
        /// Finds "[CAPABILITY" in the greeting and parses the text up to the next ']'. The 11
        /// skipped characters are the length of "[CAPABILITY". In "* OK [CAPABILITY IMAP4rev1 IDLE]
        /// ready", Position is 5, End is 31 and the length is 31 - 5 - 11 = 15, giving " IMAP4rev1
        /// IDLE". Returns true whenever the bracket is closed, even when the list is empty, and
        /// Open then skips the CAPABILITY command.
        /// </summary>
        protected internal bool ParseCapabilitiesFromGreeting(String Greeting)
        {
            
            
            if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone)
            {
                SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Mail", "SBIMAPClient", "TElIMAPClient", "ParseCapabilitiesFromGreeting", "Greeting: " + Greeting);
            }
            
            
            bool Result = false;
            int Position = SBStrUtils.__Global.StringIndexOf(Greeting, "[CAPABILITY");
            if (Position < 0)
            {
                if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone)
                {
                    SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Mail", "SBIMAPClient", "TElIMAPClient", "ParseCapabilitiesFromGreeting", "No capabilities. Result: " + SBUtils.__Global.SBBoolToStr(Result));
                }
                return Result;
            }
            int End = SBStrUtils.__Global.StringIndexOf(Greeting, ']', Position);
            if (End < 0)
            {
                if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone)
                {
                    SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Mail", "SBIMAPClient", "TElIMAPClient", "ParseCapabilitiesFromGreeting", "Invalid capabilities. Result: " + SBUtils.__Global.SBBoolToStr(Result));
                }
                return Result;
            }
            
            Result = true;
            String Caps = SBStrUtils.__Global.StringSubstring(Greeting, Position + 11, End - Position - 11);
            TElIMAPParser Parser = new TElIMAPParser(Caps);
            try
            {
                ParseCapabilities(Parser);
            }
            finally
            {
                FreeAndNilObject(ref Parser);
            }
            
            if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone)
            {
                SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Mail", "SBIMAPClient", "TElIMAPClient", "ParseCapabilitiesFromGreeting", "Result: " + SBUtils.__Global.SBBoolToStr(Result));
            }
            return Result;
        }
        
        /// <summary>
        /// Replaces the whole capability list with the remaining tokens and then derives the IDLE,
        /// LOGINDISABLED and SASL-IR flags from it; the list ignores case, so "idle" also counts.
        /// </summary>
        protected internal void ParseCapabilities(TElIMAPParser Parser)
        {
            
            
            if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone)
            {
                SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Mail", "SBIMAPClient", "TElIMAPClient", "ParseCapabilities", "Parser Source: " + Parser.Source);
                SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Mail", "SBIMAPClient", "TElIMAPClient", "ParseCapabilities", "Parser CurrentPosition: " + SBStrUtils.__Global.IntToStr(Parser.CurrentPosition));
            }
            
            ClearCapabilities();
            while (Parser.HasMoreTokens())
            {
                DoCapability(Parser.NextToken());
            }
            FIdleSupported = FCapabilities.IndexOf("IDLE") >= 0;
            FLoginDisabled = FCapabilities.IndexOf("LOGINDISABLED") >= 0;
            FSASL_IR = FCapabilities.IndexOf("SASL-IR") >= 0;
        }

        /// <summary>
        /// Reads one LIST or LSUB entry. A parenthesized attribute list is turned into bits, and
        /// the next two tokens are decoded from modified UTF-7; the second of them is unquoted
        /// first. They become the second and third constructor arguments of a new mailbox info.
        /// Unknown attributes are ignored, and a missing list leaves Flags at 0.
        /// </summary>
        protected internal void ParseListItem(TElIMAPParser Parser)
        {
            TElIMAPParser SubParser = null;
            String FlagsStr = null;
            String Token = null;
            String MailBoxName = null;
            String MailBoxDesc = null;
            short Flags = 0;
            
            
            if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone)
            {
                SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Mail", "SBIMAPClient", "TElIMAPClient", "ParseListItem", "Parser Source: " + Parser.Source);
                SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Mail", "SBIMAPClient", "TElIMAPClient", "ParseListItem", "Parser CurrentPosition: " + SBStrUtils.__Global.IntToStr(Parser.CurrentPosition));
            }
            
            Flags = (short)0;
            FlagsStr = Parser.NextToken();
            if (!SBStrUtils.__Global.StringIsEmpty(FlagsStr) && Parser.IsParenthesized)
            {
                SubParser = new TElIMAPParser(FlagsStr);
                try
                {
                    while (SubParser.HasMoreTokens())
                    {
                        FlagsStr = SubParser.NextToken();
                        if (SBStrUtils.__Global.StringEqualsIgnoreCase(FlagsStr, "\\NoSelect"))
                        {
                            Flags = (short)(Flags | 1);
                        }
                        else if (SBStrUtils.__Global.StringEqualsIgnoreCase(FlagsStr, "\\NoInferiors"))
                        {
                            Flags = (short)(Flags | 2);
                        }
                        else if (SBStrUtils.__Global.StringEqualsIgnoreCase(FlagsStr, "\\Marked"))
                        {
                            Flags = (short)(Flags | 4);
                        }
                        else if (SBStrUtils.__Global.StringEqualsIgnoreCase(FlagsStr, "\\Unmarked"))
                        {
                            Flags = (short)(Flags | 8);
                        }
                        else if (SBStrUtils.__Global.StringEqualsIgnoreCase(FlagsStr, "\\HasChildren"))
                        {
                            Flags = (short)(Flags | 16);
                        }
                        else if (SBStrUtils.__Global.StringEqualsIgnoreCase(FlagsStr, "\\HasNoChildren"))
                        {
                            Flags = (short)(Flags | 32);
                        }
                        else if (SBStrUtils.__Global.StringEqualsIgnoreCase(FlagsStr, "\\NonExistent"))
                        {
                            Flags = (short)(Flags | 64);
                        }
                        else if (SBStrUtils.__Global.StringEqualsIgnoreCase(FlagsStr, "\\Subscribed"))
                        {
                            Flags = (short)(Flags | 128);
                        }
                        else if (SBStrUtils.__Global.StringEqualsIgnoreCase(FlagsStr, "\\Remote"))
                        {
                            Flags = (short)(Flags | 256);
                        }
                        else if (SBStrUtils.__Global.StringEqualsIgnoreCase(FlagsStr, "\\All"))
                        {
                            Flags = (short)(Flags | 512);
                        }
                        else if (SBStrUtils.__Global.StringEqualsIgnoreCase(FlagsStr, "\\Archive"))
                        {
                            Flags = (short)(Flags | 1024);
                        }
                        else if (SBStrUtils.__Global.StringEqualsIgnoreCase(FlagsStr, "\\Drafts"))
                        {
                            Flags = (short)(Flags | 2048);
                        }
                        else if (SBStrUtils.__Global.StringEqualsIgnoreCase(FlagsStr, "\\Flagged"))
                        {
                            Flags = (short)(Flags | 4096);
                        }
                        else if (SBStrUtils.__Global.StringEqualsIgnoreCase(FlagsStr, "\\Junk"))
                        {
                            Flags = (short)(Flags | 8192);
                        }
                        else if (SBStrUtils.__Global.StringEqualsIgnoreCase(FlagsStr, "\\Sent"))
                        {
                            Flags = (short)(Flags | 16384);
                        }
                        else if (SBStrUtils.__Global.StringEqualsIgnoreCase(FlagsStr, "\\Trash"))
                        {
                            // The sixteenth bit of a short is its sign bit, so the value written
                            // as -32768 is 0x8000.
                            Flags = (short)(Flags | -32768);
                        }
                    }
                }
                finally
                {
                    FreeAndNilObject(ref SubParser);
                }
            }
            
            Token = Parser.NextToken();
            FFromUTF7.ConvertToUnicode(SBUtils.__Global.AnsiStringOfString(Token), out MailBoxName, 0);
            Token = SBIMAPUtils.__Global.UnQuoteString(Parser.NextToken(), true);
            FFromUTF7.ConvertToUnicode(SBUtils.__Global.AnsiStringOfString(Token), out MailBoxDesc, 0);
            // During InternalList the entry goes to the caller's list. It is also added to
            // FMailBoxesList whenever that is a different list or FCurrBoxesList is null, so
            // unsolicited entries are still recorded.
            if (FCurrBoxesList != null)
            {
                FCurrBoxesList.Add(new TElIMAPMailBoxInfo(Flags, MailBoxName, MailBoxDesc));
            }
            if (FCurrBoxesList != FMailBoxesList)
            {
                FMailBoxesList.Add(new TElIMAPMailBoxInfo(Flags, MailBoxName, MailBoxDesc));
            }
        }
        
        /// <summary>
        /// Consumes one token and converts it to flag bits only when the caller or the parser marks
        /// it as parenthesized; otherwise the result is 0. Both callers in this class pass true.
        /// </summary>
        protected internal short ParseFlags(TElIMAPParser Parser, bool Parenthesized)
        {
            String Token = null;
            short Result = 0;
            
            
            if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone)
            {
                SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Mail", "SBIMAPClient", "TElIMAPClient", "ParseFlags", "Parser Source: " + Parser.Source);
                SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Mail", "SBIMAPClient", "TElIMAPClient", "ParseFlags", "Parser CurrentPosition: " + SBStrUtils.__Global.IntToStr(Parser.CurrentPosition));
                SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Mail", "SBIMAPClient", "TElIMAPClient", "ParseFlags", "Parser IsParenthesized: " + SBUtils.__Global.SBBoolToStr(Parser.IsParenthesized));
                SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Mail", "SBIMAPClient", "TElIMAPClient", "ParseFlags", "Parenthesized: " + SBUtils.__Global.SBBoolToStr(Parenthesized));
            }
            
            Result = (short)0;
            Token = Parser.NextToken();
            if (!SBStrUtils.__Global.StringIsEmpty(Token) && (Parenthesized || Parser.IsParenthesized))
            {
                Result = StringToMessageFlags(Token);
            }
            if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone)
            {
                SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Mail", "SBIMAPClient", "TElIMAPClient", "ParseFlags", "Result: " + MessageFlagsToString(Result));
            }
            return Result;
        }
        
        /// <summary>
        /// Reads "* STATUS name (MESSAGES 12 UNSEEN 3)": the mailbox token is skipped and each
        /// known name takes the number after it, giving TotalMessages 12 and UnseenMessages 3. An
        /// unknown name is skipped, and its value is then read as a name that matches nothing, so
        /// the pairing stays in step.
        /// </summary>
        protected internal void ParseStatus(TElIMAPParser Parser)
        {
            String Token = null;
            TElIMAPParser SubParser = null;
            
            
            if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone)
            {
                SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Mail", "SBIMAPClient", "TElIMAPClient", "ParseStatus", "Parser Source: " + Parser.Source);
                SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Mail", "SBIMAPClient", "TElIMAPClient", "ParseStatus", "Parser CurrentPosition: " + SBStrUtils.__Global.IntToStr(Parser.CurrentPosition));
                SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Mail", "SBIMAPClient", "TElIMAPClient", "ParseStatus", "Parser IsParenthesized: " + SBUtils.__Global.SBBoolToStr(Parser.IsParenthesized));
            }
            
            Token = Parser.NextToken();
            if (SBStrUtils.__Global.StringIsEmpty(Token))
                return;

            Token = Parser.NextToken();
            if (SBStrUtils.__Global.StringIsEmpty(Token) || !Parser.IsParenthesized)
                return;

            SubParser = new TElIMAPParser(Token);
            try
            {
                while (SubParser.HasMoreTokens())
                {
                    Token = SubParser.NextToken();
                    if (SBStrUtils.__Global.StringEquals(Token, "MESSAGES", true))
                    {
                        FCommandBoxState.TotalMessages = ParseNumber(SubParser, 0);
                    }
                    else if (SBStrUtils.__Global.StringEquals(Token, "UNSEEN", true))
                    {
                        FCommandBoxState.UnseenMessages = ParseNumber(SubParser, 0);
                    }
                    else if (SBStrUtils.__Global.StringEquals(Token, "RECENT", true))
                    {
                        FCommandBoxState.RecentMessages = ParseNumber(SubParser, 0);
                    }
                    else if (SBStrUtils.__Global.StringEquals(Token, "UIDNEXT", true))
                    {
                        FCommandBoxState.NextUID = ParseNumber(SubParser, 0);
                    }
                    else if (SBStrUtils.__Global.StringEquals(Token, "UIDVALIDITY", true))
                    {
                        FCommandBoxState.UIDValidity = ParseNumber(SubParser, 0);
                    }
                }
            }
            finally
            {
                FreeAndNilObject(ref SubParser);
            }
        }
        /// <summary>
        /// Picks FFetchResponse as the target; if that is null, an IDLE update takes FETCH lines as
        /// changed messages and EXPUNGE lines as expunged ones. With no target the line is dropped.
        /// Each name in the parenthesized list pairs with the next token. FLAGS keeps its value as
        /// parsed, while other values are unquoted, which undoes the quoting ProcessLiteral put on
        /// inlined literals. Only the first item of a given name is kept, and an EXPUNGE line
        /// becomes an entry with only its number.
        /// </summary>
        protected internal void ParseFetch(int Number, TElIMAPParser Parser, TSBIMAPToken Token)
        {
            TElIMAPFetchResponse Target = null;
            String TokenStr = null;
            
            
            if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone)
            {
                SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Mail", "SBIMAPClient", "TElIMAPClient", "ParseFetch", "Number: " + SBStrUtils.__Global.IntToStr(Number));
                SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Mail", "SBIMAPClient", "TElIMAPClient", "ParseFetch", "Parser Source: " + Parser.Source);
                SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Mail", "SBIMAPClient", "TElIMAPClient", "ParseFetch", "Parser CurrentPosition: " + SBStrUtils.__Global.IntToStr(Parser.CurrentPosition));
                SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Mail", "SBIMAPClient", "TElIMAPClient", "ParseFetch", "Parser IsParenthesized: " + SBUtils.__Global.SBBoolToStr(Parser.IsParenthesized));
                SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Mail", "SBIMAPClient", "TElIMAPClient", "ParseFetch", "Token: " + SBStrUtils.__Global.IntToStr((int)Token));
            }
            
            
            Target = FFetchResponse;
            if (Target == null && FIdleUpdate != null)
            {
                if (Token == TSBIMAPToken.imapFetchToken)
                {
                    Target = FIdleUpdate.ChangedMessages;
                }
                else if (Token == TSBIMAPToken.imapExpungeToken)
                {
                    Target = FIdleUpdate.ExpungedMessages;
                }
            }
            if (Target != null)
            {
                TElIMAPFetchResponseLine Line = new TElIMAPFetchResponseLine(Number);
                TokenStr = Parser.NextToken();
                if (!SBStrUtils.__Global.StringIsEmpty(TokenStr) && Parser.IsParenthesized)
                {
                    String FetchName = null;
                    String FetchValue = null;
                    TElIMAPParser SubParser = new TElIMAPParser(TokenStr);
                    try
                    {
                        while (SubParser.HasMoreTokens())
                        {
                            FetchName = SubParser.NextToken();
                            if (SBStrUtils.__Global.StringEquals(FetchName, "FLAGS", true))
                            {
                                FetchValue = SubParser.NextToken();
                            }
                            else
                            {
                                FetchValue = SBIMAPUtils.__Global.UnQuoteString(SubParser.NextToken(), true);
                            }
                            if (Line.GetByName(FetchName) == null)
                            {
                                Line.Add(new TElIMAPFetchResponseItem(FetchName, FetchValue));
                            }
                        }
                    }
                    finally
                    {
                        FreeAndNilObject(ref SubParser);
                    }
                }
                Target.Add(Line);
            }
        }
        
        /// <summary>
        /// Adds one entry for each numeric token, so "* SEARCH 2 5 9" gives entries 2, 5 and 9.
        /// Results are kept only while a command has set FFetchResponse.
        /// </summary>
        protected internal void ParseSearch(TElIMAPParser Parser)
        {
            String Token = null;
            int Number = 0;
            
            
            if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone)
            {
                SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Mail", "SBIMAPClient", "TElIMAPClient", "ParseSearch", "Parser Source: " + Parser.Source);
                SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Mail", "SBIMAPClient", "TElIMAPClient", "ParseSearch", "Parser CurrentPosition: " + SBStrUtils.__Global.IntToStr(Parser.CurrentPosition));
                SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Mail", "SBIMAPClient", "TElIMAPClient", "ParseSearch", "Parser IsParenthesized: " + SBUtils.__Global.SBBoolToStr(Parser.IsParenthesized));
            }
            
            
            while (Parser.HasMoreTokens())
            {
                Token = Parser.NextToken();
                Number = (int)SBStrUtils.__Global.StrToIntDef(Token, (long)-1);
                if (Number != (long)-1 && FFetchResponse != null)
                {
                    FFetchResponse.Add(new TElIMAPFetchResponseLine(Number));
                }
            }
        }
        
        /// <summary>
        /// Expands a UID set into single IDs and marks the list as UIDs. ':' opens a range, while
        /// ',', a space or the end of the text closes an item. For "3:5,9", ':' stores 3, ',' adds
        /// 3, 4 and 5, and the end adds 9. A descending range such as "5:3" adds nothing, and zero
        /// or non-numeric items are skipped.
        /// </summary>
        protected internal void ParseMessageSet(String Value, TElIMAPFetchResponse FetchResponse)
        {
            int i = 0;
            int Prev = 0;
            int Last = 0;
            int State = 0;
            int Places = 0;
            
            
            if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone)
            {
                SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Mail", "SBIMAPClient", "TElIMAPClient", "ParseMessageSet", "Value: " + Value);
            }
            
            
            FetchResponse.Clear();
            FetchResponse.FUID = true;
            i = 0;
            Last = 0;
            Prev = Last;
            while (State != 3)
            {
                if (i >= (Value != null ? Value.Length : 0) || Value[i] == ' ')
                {
                    State = 3;
                }
                else if (Value[i] == ':')
                {
                    State = 2;
                }
                else if (Value[i] == ',')
                {
                    State = 1;
                }
                else
                {
                    State = 0;
                }
                if (State != 0)
                {
                    Places = (int)SBStrUtils.__Global.StrToIntDef(SBStrUtils.__Global.StringSubstring(Value, Prev, i - Prev), (long)-1);
                    if (Places > 0)
                    {
                        if (State == 2)
                        {
                            Last = Places;
                        }
                        else if (Last > 0)
                        {
                            for (; Last <= Places; Last++)
                            {
                                FetchResponse.AddID(Last);
                            }
                            Last = 0;
                        }
                        else
                        {
                            FetchResponse.AddID(Places);
                        }
                    }
                    Prev = i + 1;
                }
                i++;
            }
            if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone)
            {
                SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Mail", "SBIMAPClient", "TElIMAPClient", "ParseMessageSet", "FetchResponse Count: " + SBStrUtils.__Global.IntToStr(FetchResponse.Count));
            }
        }
        
        /// <summary>
        /// Reads "APPENDUID 38505 3955" into UIDValidity 38505 and UID 3955. The result is cleared
        /// first, so a missing or non-positive validity stays at its cleared value.
        /// </summary>
        protected internal void ParseAppendUID(TElIMAPParser Parser)
        {
            String Token = null;
            
            
            if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone)
            {
                SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Mail", "SBIMAPClient", "TElIMAPClient", "ParseAppendUID", "Parser Source: " + Parser.Source);
                SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Mail", "SBIMAPClient", "TElIMAPClient", "ParseAppendUID", "Parser CurrentPosition: " + SBStrUtils.__Global.IntToStr(Parser.CurrentPosition));
                SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Mail", "SBIMAPClient", "TElIMAPClient", "ParseAppendUID", "Parser IsParenthesized: " + SBUtils.__Global.SBBoolToStr(Parser.IsParenthesized));
            }
            
            FAppendResult.Clear();
            Token = Parser.NextToken();
            int Value = (int)SBStrUtils.__Global.StrToIntDef(Token, (long)-1);
            if (Value > 0)
            {
                FAppendResult.UIDValidity = Value;
            }
            Token = Parser.NextToken();
            ParseMessageSet(Token, FAppendResult.UIDs);
        }
        
        /// <summary>
        /// Reads "COPYUID 38505 304,319:320 3956:3958" into UIDValidity 38505, source UIDs 304, 319
        /// and 320, and destination UIDs 3956, 3957 and 3958.
        /// </summary>
        protected internal void ParseCopyUID(TElIMAPParser Parser)
        {
            String Token = null;
            
            
            if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone)
            {
                SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Mail", "SBIMAPClient", "TElIMAPClient", "ParseCopyUID", "Parser Source: " + Parser.Source);
                SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Mail", "SBIMAPClient", "TElIMAPClient", "ParseCopyUID", "Parser CurrentPosition: " + SBStrUtils.__Global.IntToStr(Parser.CurrentPosition));
                SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Mail", "SBIMAPClient", "TElIMAPClient", "ParseCopyUID", "Parser IsParenthesized: " + SBUtils.__Global.SBBoolToStr(Parser.IsParenthesized));
            }
            
            FCopyResult.Clear();
            Token = Parser.NextToken();
            int Value = (int)SBStrUtils.__Global.StrToIntDef(Token, (long)-1);
            if (Value > 0)
            {
                FCopyResult.UIDValidity = Value;
            }
            Token = Parser.NextToken();
            ParseMessageSet(Token, FCopyResult.SourceUIDs);
            Token = Parser.NextToken();
            ParseMessageSet(Token, FCopyResult.DestinationUIDs);
        }
        
        /// <summary>
        /// Assembles the message into a new memory stream and rewinds it, so the caller gets
        /// ready-to-send bytes and owns the stream. A non-zero assembly status is raised as a MIME
        /// error, and on any exception the stream is freed before the rethrow.
        /// </summary>
        protected internal MemoryStream GetStreamFromMessage(TElMessage Message)
        {
            int Status = 0;
            MemoryStream Result=new MemoryStream();
            
            
            if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone && Message != null)
            {
                SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Mail", "SBIMAPClient", "TElIMAPClient", "GetStreamFromMessage", "Message MessageID: " + Message.MessageID);
                SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Mail", "SBIMAPClient", "TElIMAPClient", "GetStreamFromMessage", "Message Subject: " + Message.Subject);
                SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Mail", "SBIMAPClient", "TElIMAPClient", "GetStreamFromMessage", "Message AttachmentsCount: " + SBStrUtils.__Global.IntToStr(Message.AttachmentsCount));
            }
            
            try
            {
                Status = Message.AssembleMessage(Result, false);
                if (Status != 0)
                {
                    throw new EElMIMEError(161794, Status, "Mail message assembly failed", Status);
                }
                Result.Position = 0;
            }
            catch (Exception)
            {
                FreeAndNilObject(ref Result);
                throw;
            }
            if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone && Result != null)
            {
                SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlTrace, InternalObjectID, "Mail", "SBIMAPClient", "TElIMAPClient", "GetStreamFromMessage", "Result:");
                SBDumper.__Global.Dumper().WriteBinary(TSBDumperDetailLevel.ddlTrace, InternalObjectID, "Mail", "SBIMAPClient", "TElIMAPClient", "GetStreamFromMessage", Result);
            }
            return Result;
        }
        
        /// <summary>
        /// Saves the simple message into a new memory stream and rewinds it; on failure the stream
        /// is freed before the rethrow, and otherwise the caller owns it.
        /// </summary>
        protected internal MemoryStream GetStreamFromSimpleMessage(TElSimpleMIMEMessage Message)
        {
            MemoryStream Result=new MemoryStream();
            
            
            if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone && Message != null)
            {
                SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Mail", "SBIMAPClient", "TElIMAPClient", "GetStreamFromSimpleMessage", "Message Sender: " + Message.Sender);
                SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Mail", "SBIMAPClient", "TElIMAPClient", "GetStreamFromSimpleMessage", "Message Subject: " + Message.Subject);
                SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Mail", "SBIMAPClient", "TElIMAPClient", "GetStreamFromSimpleMessage", "Message AttachmentCount: " + SBStrUtils.__Global.IntToStr(Message.AttachmentCount));
            }
            
            try
            {
                Message.SaveToStream(Result);
                Result.Position = 0;
            }
            catch (Exception)
            {
                FreeAndNilObject(ref Result);
                throw;
            }
            if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone && Result != null)
            {
                SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlTrace, InternalObjectID, "Mail", "SBIMAPClient", "TElIMAPClient", "GetStreamFromSimpleMessage", "Result:");
                SBDumper.__Global.Dumper().WriteBinary(TSBDumperDetailLevel.ddlTrace, InternalObjectID, "Mail", "SBIMAPClient", "TElIMAPClient", "GetStreamFromSimpleMessage", Result);
            }
            return Result;
        }
        
        /// <summary>
        /// IDLE is ended before the command because IMAP allows no other command while IDLE runs,
        /// and it is started again after a normal reply. The masked LogCommand is what gets logged.
        /// </summary>
        protected internal TSBIMAPToken ExecuteQueryLog(String Command, String LogCommand)
        {
            TSBIMAPToken Result = new TSBIMAPToken();
            
            
            if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone)
            {
                SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Mail", "SBIMAPClient", "TElIMAPClient", "ExecuteQueryLog", "Command: " + LogCommand);
                SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Mail", "SBIMAPClient", "TElIMAPClient", "ExecuteQueryLog", "LogCommand: " + LogCommand);
            }
            
            TryIdle(false, true, true);
            SendCommand(Command, LogCommand, true);
            Result = ReceiveResponse();
            TryIdle(true, true, true);
            if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone)
            {
                SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Mail", "SBIMAPClient", "TElIMAPClient", "ExecuteQueryLog", "Result: " + SBStrUtils.__Global.IntToStr((int)Result));
            }
            return Result;
        }
        
        /// <summary>
        /// Sends the same text for the wire and for the log; not for commands that carry secrets.
        /// </summary>
        protected internal TSBIMAPToken ExecuteQuery(String Command)
        {
            
            
            return ExecuteQueryLog(Command, Command);
        }
        
        /// <summary>
        /// Sends one raw line without a tag and without any IDLE handling, then waits as usual. It
        /// is used for continuation data inside an already running command.
        /// </summary>
        protected internal TSBIMAPToken ExecuteQueryUntagged(String Command)
        {
            TSBIMAPToken Result = new TSBIMAPToken();
            
            if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone)
            {
                SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Mail", "SBIMAPClient", "TElIMAPClient", "ExecuteQueryUntagged", "Command: " + Command);
            }
            
            SendCommand(Command, Command, false);
            Result = ReceiveResponse();
            
            if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone)
            {
                SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Mail", "SBIMAPClient", "TElIMAPClient", "ExecuteQueryUntagged", "Result: " + SBStrUtils.__Global.IntToStr((int)Result));
            }
            return Result;
        }
        
        /// <summary>
        /// Sends LOGIN with both credentials quoted as needed and logs a copy with the password
        /// replaced by asterisks. The flag set during the call makes a rejection come back as a
        /// token rather than an exception, so with ReportError false a failure simply leaves FState
        /// unchanged.
        /// </summary>
        protected internal void LoginPlain(bool ReportError)
        {
            TSBIMAPToken Result = new TSBIMAPToken();
            String LogCmd = null;
            String Command = null;
            
            
            if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone)
            {
                SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Mail", "SBIMAPClient", "TElIMAPClient", "LoginPlain", "ReportError: " + SBUtils.__Global.SBBoolToStr(ReportError));
            }
            
            FAuthInProgress = true;
            try
            {
                Command = "LOGIN " + SBIMAPUtils.__Global.QuoteStringIfNeed(Username) + " " + SBIMAPUtils.__Global.QuoteStringIfNeed(Password);
                LogCmd = "LOGIN " + SBIMAPUtils.__Global.QuoteStringIfNeed(Username) + " ********";
                Result = ExecuteQueryLog(Command, LogCmd);
            }
            finally
            {
                FAuthInProgress = false;
            }
            if (Result != TSBIMAPToken.imapOkFinalToken)
            {
                if (ReportError)
                {
                    throw new EElIMAPError(92174, "Authorization failed. {0}Server says: {1}", "", FServerResponse);
                }
            }
            else
            {
                FState = TSBIMAPState.imapAuthenticated;
            }
        }
        /// <summary>
        /// Picks the best mechanism that both sides support, feeds the SASL client an empty first
        /// challenge, and sends AUTHENTICATE. The first response goes on the same line when SASL-IR
        /// allows it, or else after the server's first "+". Each further "+" carries a Base64
        /// challenge that is answered with an untagged line. Success needs both a complete client
        /// and a tagged OK.
        /// </summary>
        protected internal void LoginSASL(bool ReportError)
        {
            TSBIMAPToken Result = new TSBIMAPToken();
            String Temp = null;
            String ErrorMessage = null;
            bool HasData = false;
            bool NoMechanism = false;
            TElSASLClient Client = null;
            byte[] Challenge=new byte[0];
            byte[] Response = null;
            
            if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone)
            {
                SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Mail", "SBIMAPClient", "TElIMAPClient", "LoginSASL", "ReportError: " + SBUtils.__Global.SBBoolToStr(ReportError));
                SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlTrace, InternalObjectID, "Mail", "SBIMAPClient", "TElIMAPClient", "LoginSASL", "Client supported SASL mechanisms: " + FSASLMechanisms.Text);
                SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlTrace, InternalObjectID, "Mail", "SBIMAPClient", "TElIMAPClient", "LoginSASL", "Server supported SASL mechanisms: " + SBStrUtils.__Global.StringJoin(' ', FServerSASLMechanisms));
            }
            
            
            NoMechanism = false;
            ErrorMessage = SBStrUtils.__Global.EmptyString;
            FAuthInProgress = true;
            try
            {
                Temp = FSASLMechanisms.GetSuitable(FServerSASLMechanisms);
                if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone)
                {
                    SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Mail", "SBIMAPClient", "TElIMAPClient", "LoginSASL", "Selected SASL mechanism: " + Temp);
                }
                if (SBStrUtils.__Global.StringIsEmpty(Temp))
                {
                    NoMechanism = true;
                }
                else
                {
                    Client = SBSASL.__Global.CreateSASLClient(Temp);
                    if (Client == null)
                    {
                        if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone)
                        {
                            SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlWarning, InternalObjectID, "Mail", "SBIMAPClient", "TElIMAPClient", "LoginSASL", "SASL client not created");
                        }
                        NoMechanism = true;
                    }
                    else
                    {
                        try
                        {
                            // Every mechanism gets the same property set: the access token is the
                            // password with surrounding whitespace trimmed, and the URI is "imap/"
                            // followed by the server address.
                            Client["UserName"] = Username;
                            Client["Password"] = Password;
                            Client["AuthID"] = Username;
                            Client["AccessToken"] = SBStrUtils.__Global.StringTrim(Password);
                            Client["URI"] = "imap/" + Address;
                            Client["HTTPMode"] = "no";
                            SBUtils.__Global.SetLength(ref Challenge, 0);
                            SBUtils.__Global.SetLength(ref Response, 0);
                            Client.ProcessChallenge(Challenge, out Response);
                            HasData = (Response != null ? Response.Length : 0) > 0;
                            Temp = "AUTHENTICATE " + Client.MechanismName;
                            // With SASL-IR, "AUTHENTICATE PLAIN" plus the encoded response is sent
                            // in one line and the server can reply with a tagged OK straight away,
                            // so the challenge loop below is skipped.
                            if (HasData && FSASL_IR)
                            {
                                Temp = Temp + " " + SBEncoding.__Global.Base64EncodeArray(Response, false);
                                HasData = false;
                            }
                            
                            if (HasData)
                            {
                                Result = ExecuteQuery(Temp);
                                if (Result == TSBIMAPToken.imapContinueToken)
                                {
                                    Result = ExecuteQueryUntagged(SBEncoding.__Global.Base64EncodeArray(Response, false));
                                }
                            }
                            else
                            {
                                Result = ExecuteQuery(Temp);
                            }
                            SBUtils.__Global.ReleaseArray(ref Response);
                            while (Result == TSBIMAPToken.imapContinueToken)
                            {
                                // ParseResponse has already consumed the "+", so the next token of
                                // the shared parser is the encoded challenge.
                                Challenge = SBEncoding.__Global.Base64DecodeArray(FParser.NextToken());
                                try
                                {
                                    Client.ProcessChallenge(Challenge, out Response);
                                    Result = ExecuteQueryUntagged(SBEncoding.__Global.Base64EncodeArray(Response, false));
                                }
                                catch (Exception E2)
                                {
                                    if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone)
                                    {
                                        SBDumper.__Global.Dumper().WriteException(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Mail", "SBIMAPClient", "TElIMAPClient", "LoginSASL", E2);
                                    }
                                    // When the client cannot answer a challenge, its error text is
                                    // kept for the failure message and an empty line is sent to
                                    // end the exchange.
                                    ErrorMessage = E2.Message;
                                    ExecuteQueryUntagged(SBStrUtils.__Global.EmptyString);
                                    break;
                                }
                            }
                            
                            
                            if (Client.Complete && Result == TSBIMAPToken.imapOkFinalToken)
                            {
                                FState = TSBIMAPState.imapAuthenticated;
                            }
                            else if (ReportError)
                            {
                                if (!SBStrUtils.__Global.StringIsEmpty(ErrorMessage))
                                {
                                    ErrorMessage = String.Format(SBUtils.__Global.UnifyFormatString("Protocol {0} error: {1}. "), new Object[] { Client.MechanismName, ErrorMessage });
                                }
                                throw new EElIMAPError(92174, "Authorization failed. {0}Server says: {1}", ErrorMessage, FServerResponse);
                            }
                        }
                        finally
                        {
                            FreeAndNilObject(ref Client);
                        }
                    }
                }
                // Both "no suitable mechanism" and "SASL client could not be created" end here,
                // and the error is raised only when the caller asked for errors.
                if (NoMechanism && ReportError)
                {
                    throw new EElIMAPError(92173, "No SASL mechanisms supported by both the client and the server");
                }
            }
            finally
            {
                FAuthInProgress = false;
            }
        }
        
        /// <summary>
        /// Points FCurrBoxesList at the caller's list, clears it, and sends the command with both
        /// names converted to modified UTF-7 and quoted as needed. The finally block sets
        /// FCurrBoxesList to null, so later unsolicited entries go only to FMailBoxesList.
        /// </summary>
        protected internal void InternalList(String Command, String RefName, String MailBox, TElIMAPMailBoxesList List)
        {
            String RefN = null;
            String Mbox = null;
            
            
            if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone)
            {
                SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Mail", "SBIMAPClient", "TElIMAPClient", "InternalList", "Command: " + Command);
            }
            
            FCurrBoxesList = List;
            try
            {
                FCurrBoxesList.Clear();
                RefN = ToUTF7(RefName);
                try
                {
                    Mbox = ToUTF7(MailBox);
                    if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone)
                    {
                        SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Mail", "SBIMAPClient", "TElIMAPClient", "InternalList", "RefName: " + RefN);
                        SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Mail", "SBIMAPClient", "TElIMAPClient", "InternalList", "MailBox: " + Mbox);
                    }
                    try
                    {
                        ExecuteQuery(Command + " " + SBIMAPUtils.__Global.QuoteStringIfNeed(RefN) + " " + SBIMAPUtils.__Global.QuoteStringIfNeed(Mbox));
                    }
                    finally
                    {
                        SBUtils.__Global.ReleaseString(ref Mbox);
                    }
                }
                finally
                {
                    SBUtils.__Global.ReleaseString(ref RefN);
                }
            }
            finally
            {
                FCurrBoxesList = null;
            }
        }
        
        /// <summary>
        /// SELECT and EXAMINE update FMailBoxState in place and return that live object. STATUS
        /// writes into a fresh object that is returned to the caller, while the selected mailbox's
        /// state stays untouched. FState and FMailBox change only after the command succeeds; on an
        /// error the selection is kept, although data already received may have updated the state
        /// object.
        /// </summary>
        protected internal TElIMAPMailBoxState InternalBoxState(String Command, bool ChangeSelected, 
            String MailBox, String Arguments)
        {
            String MBox = null;
            String FullCommand = null;
            TElIMAPMailBoxState State = null;
            
            
            if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone)
            {
                SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Mail", "SBIMAPClient", "TElIMAPClient", "InternalBoxState", "Command: " + Command);
                SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Mail", "SBIMAPClient", "TElIMAPClient", "InternalBoxState", "ChangeSelected: " + SBUtils.__Global.SBBoolToStr(ChangeSelected));
                SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Mail", "SBIMAPClient", "TElIMAPClient", "InternalBoxState", "MailBox: " + ToUTF7(MailBox));
                SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Mail", "SBIMAPClient", "TElIMAPClient", "InternalBoxState", "Arguments: " + Arguments);
            }
            
            
            
            if (ChangeSelected)
            {
                State = FMailBoxState;
            }
            else
            {
                State = new TElIMAPMailBoxState();
            }
            try
            {
                FCommandBoxState = State;
                MBox = ToUTF7(MailBox);
                FullCommand = Command + " " + SBIMAPUtils.__Global.QuoteStringIfNeed(MBox);
                SBUtils.__Global.ReleaseString(ref MBox);
                if (!SBStrUtils.__Global.StringIsEmpty(Arguments))
                {
                    FullCommand = FullCommand + " " + Arguments;
                }
                ExecuteQuery(FullCommand);
                SBUtils.__Global.ReleaseString(ref FullCommand);
            }
            finally
            {
                // Restored even on failure, so later unsolicited data goes back to the selected
                // mailbox.
                FCommandBoxState = FMailBoxState;
            }
            if (ChangeSelected)
            {
                FState = TSBIMAPState.imapSelected;
                FMailBox = MailBox;
            }
            return State;
        }
        
        /// <summary>
        /// Arguments are appended without a separator, so callers must include a leading space, as
        /// RenameBox does: "RENAME Old New".
        /// </summary>
        protected internal void InternalBoxOperation(String Command, String MailBox, String Arguments)
        {
            
            
            ExecuteQuery(Command + " " + SBIMAPUtils.__Global.QuoteStringIfNeed(ToUTF7(MailBox)) + Arguments);
        }
        
        /// <summary>
        /// Requires a selected mailbox. Command already ends in a space, so "FETCH 1:5 " with "UID
        /// FLAGS" becomes "FETCH 1:5 (UID FLAGS)", and a single item stays bare. Untagged FETCH
        /// lines fill the returned object, which the caller owns.
        /// </summary>
        protected internal TElIMAPFetchResponse InternalFetch(String Command, bool UID, String DataItemNames)
        {
            String FullCommand = null;
            TElIMAPFetchResponse Result = new TElIMAPFetchResponse(UID);
            
            if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone)
            {
                SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Mail", "SBIMAPClient", "TElIMAPClient", "InternalFetch", "Command: " + Command);
                SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Mail", "SBIMAPClient", "TElIMAPClient", "InternalFetch", "UID: " + SBUtils.__Global.SBBoolToStr(UID));
                SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Mail", "SBIMAPClient", "TElIMAPClient", "InternalFetch", "DataItemNames: " + DataItemNames);
            }
            
            
            CheckState(TSBIMAPState.imapSelected);
            FFetchResponse = Result;
            try
            {
                if (SBStrUtils.__Global.StringIndexOf(DataItemNames, ' ') >= 0)
                {
                    FullCommand = Command + "(" + DataItemNames + ")";
                }
                else
                {
                    FullCommand = Command + DataItemNames;
                }
                ExecuteQuery(FullCommand);
                SBUtils.__Global.ReleaseString(ref FullCommand);
            }
            finally
            {
                FFetchResponse = null;
            }
            if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone && Result != null)
            {
                SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Mail", "SBIMAPClient", "TElIMAPClient", "InternalFetch", "Result Count: " + SBStrUtils.__Global.IntToStr(Result.Count));
            }
            return Result;
        }
        
        /// <summary>
        /// The command text ends in a space, so only the quoted UTF-7 mailbox name is added.
        /// COPYUID data from the reply is copied into CopyResult when one is given.
        /// </summary>
        protected internal void InternalCopy(String Command, bool UID, String MailBox, TElIMAPCopyResult CopyResult)
        {
            if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone)
            {
                SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Mail", "SBIMAPClient", "TElIMAPClient", "InternalCopy", "Command: " + Command);
                SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Mail", "SBIMAPClient", "TElIMAPClient", "InternalCopy", "UID: " + SBUtils.__Global.SBBoolToStr(UID));
                SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Mail", "SBIMAPClient", "TElIMAPClient", "InternalCopy", "MailBox: " + ToUTF7(MailBox));
            }
            
            
            ExecuteQuery(Command + SBIMAPUtils.__Global.QuoteStringIfNeed(ToUTF7(MailBox)));
            if (CopyResult != null)
            {
                CopyResult.CopyFrom(FCopyResult);
            }
        }
        
        /// <summary>
        /// Builds the command from its parts: "STORE 1:3 " plus "+" for add or "-" for remove,
        /// "FLAGS", ".SILENT" when silent, and the flag list, for example "STORE 1:3 +FLAGS.SILENT
        /// (\Seen)". Unless the request is silent, the FETCH lines the server echoes fill Response,
        /// which is cleared first.
        /// </summary>
        protected internal void InternalStore(String Command, bool UID, TSBIMAPStoreFlagsOperation Operation, 
            short Flags, bool Silent, TElIMAPFetchResponse Response)
        {
            
            
            if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone)
            {
                SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Mail", "SBIMAPClient", "TElIMAPClient", "InternalStore", "Command: " + Command);
                SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Mail", "SBIMAPClient", "TElIMAPClient", "InternalStore", "UID: " + SBUtils.__Global.SBBoolToStr(UID));
                SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Mail", "SBIMAPClient", "TElIMAPClient", "InternalStore", "Operation: " + SBStrUtils.__Global.IntToStr((int)Operation));
                SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Mail", "SBIMAPClient", "TElIMAPClient", "InternalStore", "Flags: " + MessageFlagsToString(Flags));
                SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Mail", "SBIMAPClient", "TElIMAPClient", "InternalStore", "Silent: " + SBUtils.__Global.SBBoolToStr(Silent));
            }
            
            
            CheckState(TSBIMAPState.imapSelected);
            if (Response != null)
            {
                Response.Clear();
            }
            FFetchResponse = Response;
            try
            {
                String Temp = null;
                if (Operation == TSBIMAPStoreFlagsOperation.imapAddFlags)
                {
                    Temp = Command + "+";
                }
                else if (Operation == TSBIMAPStoreFlagsOperation.imapRemoveFlags)
                {
                    Temp = Command + "-";
                }
                else
                {
                    Temp = Command;
                }
                Temp = Temp + "FLAGS";
                if (Silent)
                {
                    Temp = Temp + ".SILENT";
                }
                Temp = Temp + " " + MessageFlagsToString(Flags);
                ExecuteQuery(Temp);
                SBUtils.__Global.ReleaseString(ref Temp);
            }
            finally
            {
                FFetchResponse = null;
            }
            if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone && Response != null)
            {
                SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Mail", "SBIMAPClient", "TElIMAPClient", "InternalStore", "Response Count: " + SBStrUtils.__Global.IntToStr(Response.Count));
            }
        }
        
        /// <summary>
        /// APPEND runs in two steps. The tagged command announces the literal size, for example
        /// "{4000}" for a stream of length 5000 at position 1000. The server's "+" is awaited in a
        /// mode that raises on NO or BAD, the bytes are sent, and then an empty line ends the
        /// command before the final reply. IDLE is stopped first and restarted in the finally
        /// block.
        /// </summary>
        protected internal void InternalAppend(String MailBox, short Flags, String DateTimeStr, 
            Stream Stream, TElIMAPAppendResult AppendResult)
        {
            int Size = 0;
            String Temp = null;
            String LogTemp = null;
            
            
            if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone)
            {
                SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Mail", "SBIMAPClient", "TElIMAPClient", "InternalAppend", "MailBox: " + ToUTF7(MailBox));
                SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Mail", "SBIMAPClient", "TElIMAPClient", "InternalAppend", "Flags: " + MessageFlagsToString(Flags));
                SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Mail", "SBIMAPClient", "TElIMAPClient", "InternalAppend", "DateTimeStr: " + DateTimeStr);
                if (Stream != null)
                {
                    SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlTrace, InternalObjectID, "Mail", "SBIMAPClient", "TElIMAPClient", "InternalAppend", "Stream:");
                    SBDumper.__Global.Dumper().WriteBinary(TSBDumperDetailLevel.ddlTrace, InternalObjectID, "Mail", "SBIMAPClient", "TElIMAPClient", "InternalAppend", Stream);
                }
            }
            
            
            TryIdle(false, true, true);
            try
            {
                Temp = "APPEND " + SBIMAPUtils.__Global.QuoteStringIfNeed(ToUTF7(MailBox)) + " ";
                LogTemp = MessageFlagsToString(Flags);
                if (!SBStrUtils.__Global.StringIsEmpty(LogTemp))
                {
                    Temp = Temp + LogTemp + " ";
                }
                SBUtils.__Global.ReleaseString(ref LogTemp);
                if (!SBStrUtils.__Global.StringIsEmpty(DateTimeStr))
                {
                    Temp = Temp + "\"" + DateTimeStr + "\" ";
                }
                // Only the bytes from the current position to the end are announced and sent.
                Size = (int)(SBStreams.__Global.StreamSize(Stream) - SBStreams.__Global.StreamPosition(Stream));
                Temp = Temp + "{" + SBStrUtils.__Global.IntToStr(Size) + "}";
                SendCommand(Temp, Temp, true);
                ReceiveResponse(true);
                SendStream(Stream, Size);
                Temp = SBStrUtils.__Global.EmptyString;
                SendCommand(Temp, Temp, false);
                ReceiveResponse();
                if (AppendResult != null)
                {
                    AppendResult.CopyFrom(FAppendResult);
                }
            }
            finally
            {
                TryIdle(true, true, true);
            }
            if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone && AppendResult != null)
            {
                SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Mail", "SBIMAPClient", "TElIMAPClient", "InternalAppend", "AppendResult UIDValidity: " + SBStrUtils.__Global.IntToStr(AppendResult.UIDValidity));
                SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Mail", "SBIMAPClient", "TElIMAPClient", "InternalAppend", "AppendResult UIDs Count: " + SBStrUtils.__Global.IntToStr(AppendResult.UIDs.Count));
            }
        }
        
        /// <summary>
        /// Builds the command prefix, for example UID true, "FETCH", "1:5" and AppendSpace give
        /// "UID FETCH 1:5 ". An empty sequence is left out, which Search relies on.
        /// </summary>
        protected internal static String MessagesToString(String Sequence, bool UID, String Command, 
            bool AppendSpace)
        {
            String Result = null;
            
            
            if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone)
            {
                SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, "", "Mail", "SBIMAPClient", "TElIMAPClient", "MessagesToString", "Sequence: " + Sequence);
                SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, "", "Mail", "SBIMAPClient", "TElIMAPClient", "MessagesToString", "UID: " + SBUtils.__Global.SBBoolToStr(UID));
                SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, "", "Mail", "SBIMAPClient", "TElIMAPClient", "MessagesToString", "Command: " + Command);
                SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, "", "Mail", "SBIMAPClient", "TElIMAPClient", "MessagesToString", "AppendSpace: " + SBUtils.__Global.SBBoolToStr(AppendSpace));
            }
            
            
            if (UID)
            {
                Result = "UID ";
            }
            else
            {
                Result = SBStrUtils.__Global.EmptyString;
            }
            Result = Result + Command;
            if (!SBStrUtils.__Global.StringIsEmpty(Sequence))
            {
                Result = Result + " " + Sequence;
            }
            if (AppendSpace)
            {
                Result = Result + " ";
            }
            if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone)
            {
                SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, "", "Mail", "SBIMAPClient", "TElIMAPClient", "MessagesToString", "Result: " + Result);
            }
            return Result;
        }

        /// <summary>
        /// Message numbers start at 1, so a First of 0 becomes 1, and Int32.MaxValue as Last stands
        /// for "*". (0, Int32.MaxValue) gives "1:*", (4, 4) gives "4" and (2, 7) gives "2:7".
        /// </summary>
        protected internal static String RangeToString(int First, int Last)
        {
            String Result = null;
            
            
            if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone)
            {
                SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, "", "Mail", "SBIMAPClient", "TElIMAPClient", "RangeToString", "First: " + SBStrUtils.__Global.IntToStr(First));
                SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, "", "Mail", "SBIMAPClient", "TElIMAPClient", "RangeToString", "Last: " + SBStrUtils.__Global.IntToStr(Last));
            }
            
            
            if (First == 0)
            {
                First = 1;
            }
            Result = SBStrUtils.__Global.IntToStr(First);
            if (Last == Int32.MaxValue)
            {
                Result = Result + ":*";
            }
            else if (First != Last)
            {
                Result = Result + ":" + SBStrUtils.__Global.IntToStr(Last);
            }
            if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone)
            {
                SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, "", "Mail", "SBIMAPClient", "TElIMAPClient", "RangeToString", "Result: " + Result);
            }
            return Result;
        }

        /// <summary>
        /// Joins RangeToString and MessagesToString, so (1, 5, false, "FETCH", true) gives "FETCH
        /// 1:5 ".
        /// </summary>
        protected internal static String MessageRangeToString(int First, int Last, bool UID, String Command, 
            bool AppendSpace)
        {
            
            
            String Result = MessagesToString(RangeToString(First, Last), UID, Command, AppendSpace);
            return Result;
        }

        protected internal static String MessageSetToString(TElIMAPFetchResponse Sequence, bool UID, String Command, 
            bool AppendSpace)
        {
            String Result = null;
            int First = 0;
            int Last = 0;
            int Ptr = 0;
            int I = 0;
            String SeqStr = SBStrUtils.__Global.EmptyString;
            String Comma = "";
            
            
            if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone)
            {
                SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, "", "Mail", "SBIMAPClient", "TElIMAPClient", "MessageSetToString", "Sequence Count: " + SBStrUtils.__Global.IntToStr(Sequence.Count));
                SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, "", "Mail", "SBIMAPClient", "TElIMAPClient", "MessageSetToString", "UID: " + SBUtils.__Global.SBBoolToStr(UID));
                SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, "", "Mail", "SBIMAPClient", "TElIMAPClient", "MessageSetToString", "Command: " + Command);
                SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, "", "Mail", "SBIMAPClient", "TElIMAPClient", "MessageSetToString", "AppendSpace: " + SBUtils.__Global.SBBoolToStr(AppendSpace));
            }
            
            
            SeqStr = SBStrUtils.__Global.EmptyString;
            Comma = SBStrUtils.__Global.EmptyString;
            if (Sequence != null && Sequence.Count != 0)
            {
                Last = Sequence.Get(0).ID;
                if (Sequence.Count == 1)
                {
                    SeqStr = SBStrUtils.__Global.IntToStr(Last);
                }
                else
                {
                    First = Last;
                    Ptr = Last;
                    for (I = 1; I <= Sequence.Count - 1; I++)
                    {
                        Last = Sequence.Get(I).ID;
                        if (Last == Ptr + 1)
                        {
                            Ptr = Last;
                        }
                        else
                        {
                            SeqStr = SeqStr + Comma + RangeToString(First, Ptr);
                            if (SBStrUtils.__Global.StringIsEmpty(Comma))
                            {
                                Comma = new String(',', 1);
                            }
                            First = Last;
                            Ptr = Last;
                        }
                        if (I == Sequence.Count - 1)
                        {
                            SeqStr = SeqStr + Comma + RangeToString(First, Ptr);
                        }
                    }
                }
            }
            Result = MessagesToString(SeqStr, UID, Command, AppendSpace);
            SBUtils.__Global.ReleaseString(ref SeqStr);
            SBUtils.__Global.ReleaseString(ref Comma);
            if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone)
            {
                SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, "", "Mail", "SBIMAPClient", "TElIMAPClient", "MessageSetToString", "Result: " + Result);
            }
            return Result;
        }
        
        /// <summary>
        /// Turns flag bits into an IMAP flag list, so 9 (bits 1 and 8) gives "(\Answered \Seen)".
        /// Zero gives an empty string, which lets InternalAppend leave out the flag list.
        /// </summary>
        protected internal static String MessageFlagsToString(short Flags)
        {
            String Result = SBStrUtils.__Global.EmptyString;
            
            
            if ((Flags & 1) != 0)
            {
                Result = Result + " \\Answered";
            }
            if ((Flags & 2) != 0)
            {
                Result = Result + " \\Flagged";
            }
            if ((Flags & 4) != 0)
            {
                Result = Result + " \\Deleted";
            }
            if ((Flags & 8) != 0)
            {
                Result = Result + " \\Seen";
            }
            if ((Flags & 16) != 0)
            {
                Result = Result + " \\Draft";
            }
            if ((Flags & 32) != 0)
            {
                Result = Result + " \\*";
            }
            if ((Flags & 64) != 0)
            {
                Result = Result + " \\Recent";
            }
            if ((Flags & 128) != 0)
            {
                Result = Result + " $Forwarded";
            }
            if ((Flags & 256) != 0)
            {
                Result = Result + " $MDNSent";
            }
            if ((Flags & 512) != 0)
            {
                Result = Result + " $Junk";
            }
            if ((Flags & 1024) != 0)
            {
                Result = Result + " $NotJunk";
            }
            if ((Flags & 2048) != 0)
            {
                Result = Result + " $Phishing";
            }
            if (!SBStrUtils.__Global.StringIsEmpty(Result))
            {
                Result = "(" + SBStrUtils.__Global.StringTrimStart(Result) + ")";
            }
            return Result;
        }
        
        /// <summary>
        /// Reverses MessageFlagsToString: each known flag, matched without regard to case, sets its
        /// bit and unknown flags are ignored, so "\Seen \Deleted" gives 12.
        /// </summary>
        protected internal static short StringToMessageFlags(String Value)
        {
            String Flag = null;
            TElIMAPParser Parser = new TElIMAPParser(Value);
            short Result = (short)0;

            try
            {
                while (Parser.HasMoreTokens())
                {
                    Flag = Parser.NextToken();
                    if (SBStrUtils.__Global.StringEqualsIgnoreCase(Flag, "\\Deleted"))
                    {
                        Result = (short)(Result | 4);
                    }
                    else if (SBStrUtils.__Global.StringEqualsIgnoreCase(Flag, "\\Flagged"))
                    {
                        Result = (short)(Result | 2);
                    }
                    else if (SBStrUtils.__Global.StringEqualsIgnoreCase(Flag, "\\Answered"))
                    {
                        Result = (short)(Result | 1);
                    }
                    else if (SBStrUtils.__Global.StringEqualsIgnoreCase(Flag, "\\Seen"))
                    {
                        Result = (short)(Result | 8);
                    }
                    else if (SBStrUtils.__Global.StringEqualsIgnoreCase(Flag, "\\Draft"))
                    {
                        Result = (short)(Result | 16);
                    }
                    else if (SBStrUtils.__Global.StringEqualsIgnoreCase(Flag, "\\*"))
                    {
                        Result = (short)(Result | 32);
                    }
                    else if (SBStrUtils.__Global.StringEqualsIgnoreCase(Flag, "\\Recent"))
                    {
                        Result = (short)(Result | 64);
                    }
                    else if (SBStrUtils.__Global.StringEqualsIgnoreCase(Flag, "$Forwarded"))
                    {
                        Result = (short)(Result | 128);
                    }
                    else if (SBStrUtils.__Global.StringEqualsIgnoreCase(Flag, "$MDNSent"))
                    {
                        Result = (short)(Result | 256);
                    }
                    else if (SBStrUtils.__Global.StringEqualsIgnoreCase(Flag, "$Junk"))
                    {
                        Result = (short)(Result | 512);
                    }
                    else if (SBStrUtils.__Global.StringEqualsIgnoreCase(Flag, "$NotJunk"))
                    {
                        Result = (short)(Result | 1024);
                    }
                    else if (SBStrUtils.__Global.StringEqualsIgnoreCase(Flag, "$Phishing"))
                    {
                        Result = (short)(Result | 2048);
                    }
                }
            }
            finally
            {
                FreeAndNilObject(ref Parser);
            }
            return Result;
        }
        
        /// <summary>
        /// Ends any running IDLE first, outside the lock, because IdleStop takes the same lock.
        /// IDLE then starts only after authentication, only when an OnIdle handler exists, and for
        /// automatic starts only when FIdleAuto is set. IDLE is sent with a tag but without waiting
        /// for a reply, and the idle and timeout threads take over from there.
        /// </summary>
        protected internal void IdleStart(bool Auto, bool RestartTimer)
        {
            
            
            if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone)
            {
                SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Mail", "SBIMAPClient", "TElIMAPClient", "IdleStart", "Auto: " + SBUtils.__Global.SBBoolToStr(Auto));
                SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Mail", "SBIMAPClient", "TElIMAPClient", "IdleStart", "RestartTimer: " + SBUtils.__Global.SBBoolToStr(RestartTimer));
            }
            
            if (FIdleActive)
            {
                IdleStop(RestartTimer);
            }
            FIdleLock.Acquire();
            try
            {
                if (FState != TSBIMAPState.imapNotAuthenticated 
                    && (Auto ? FIdleAuto : true) && FOnIdle != null)
                {
                    SendCommand("IDLE", "IDLE", true);
                    FIdleThread.Start();
                    FTimeoutThread.Start();
                    FIdleActive = true;
                }
                else
                {
                    FIdleActive = false;
                }
            }
            finally
            {
                FIdleLock.Release();
            }
        }
        
        /// <summary>
        /// Sends DONE only when IDLE is active, then waits for the idle thread to finish; the
        /// timeout thread is stopped only when StopTimer is true.
        /// </summary>
        protected internal void IdleStop(bool StopTimer)
        {
            
            
            if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone)
            {
                SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Mail", "SBIMAPClient", "TElIMAPClient", "IdleStop", "StopTimer: " + SBUtils.__Global.SBBoolToStr(StopTimer));
            }
            
            FIdleLock.Acquire();
            try
            {
                if (FIdleActive)
                {
                    SendCommand("DONE", "DONE", false);
                    if (StopTimer)
                    {
                        FTimeoutThread.Stop();
                    }
                    FIdleThread.WaitStop();
                    FIdleActive = false;
                }
            }
            finally
            {
                FIdleLock.Release();
            }
        }
        
        /// <summary>
        /// Does nothing unless the server listed IDLE; otherwise it starts or stops IDLE, passing
        /// RestartTimer through as the timer flag.
        /// </summary>
        protected internal void TryIdle(bool Start, bool Auto, bool RestartTimer)
        {
            
            
            if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone)
            {
                SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Mail", "SBIMAPClient", "TElIMAPClient", "TryIdle", "Start: " + SBUtils.__Global.SBBoolToStr(Start));
                SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Mail", "SBIMAPClient", "TElIMAPClient", "TryIdle", "Auto: " + SBUtils.__Global.SBBoolToStr(Auto));
                SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Mail", "SBIMAPClient", "TElIMAPClient", "TryIdle", "RestartTimer: " + SBUtils.__Global.SBBoolToStr(RestartTimer));
            }
            
            if (FIdleSupported)
            {
                if (Start)
                {
                    IdleStart(Auto, RestartTimer);
                }
                else
                {
                    IdleStop(RestartTimer);
                }
            }
        }

        /// <summary>
        /// Raises OnIdle with the changes collected in Update, if a handler is assigned.
        /// </summary>
        protected internal void DoOnIdle(TElIMAPIdleUpdate Update)
        {
            if (FOnIdle != null)
            {
                FOnIdle(this, Update);
            }
        }
        /// <summary>
        /// After the change, TryIdle(true, ...) ends any running IDLE and starts a new one if the
        /// conditions now hold.
        /// </summary>
        protected internal void SetIdleAuto(bool Value)
        {
            
            
            FIdleAuto = Value;
            TryIdle(true, true, true);
        }
        
        /// <summary>
        /// Restarts IDLE through TryIdle so that a running session picks up the new timeout.
        /// </summary>
        protected internal void SetIdleTimeout(int Value)
        {
            
            
            FIdleTimeout = Value;
            TryIdle(true, true, true);
        }
        
        /// <summary>
        /// Assigning a handler can start automatic IDLE at once, and clearing it makes the restart
        /// skip sending IDLE.
        /// </summary>
        protected internal void SetOnIdle(TSBIMAPIdleEvent Value)
        {
            
            
            FOnIdle = Value;
            TryIdle(true, true, true);
        }
        
        /// <summary>
        /// Sets defaults. MaxLineLength 10000 allocates a 10001-byte buffer, and setting SSLMode to
        /// smExplicit runs SetSSLMode's port logic. SASL is preferred over LOGIN with 2 against 1.
        /// The capability list is sorted and case-insensitive for flag lookups. FCurrBoxesList and
        /// FCommandBoxState start as the main list and state.
        /// </summary>
        public TElIMAPClient()
        {
            
            
            FPort = 143;
            MaxLineLength = 10000;
            FSendingBufferSize = 65536;
            FReceiveLock = new TElCriticalSection();
            FTimeoutThread = new TElIMAPTimeoutThread(this);
            FParser = new TElIMAPParser();
            SSLMode = TSBSSLMode.smExplicit;
            FSASLMechanisms = new TElSASLMechanisms();
            SBUtils.__Global.SetLength(ref FServerSASLMechanisms, 0);
            FAllowAnonymous = false;
            FPlainLogin = 1;
            FSASLLogin = 2;
            FSASLSupported = false;
            FSASL_IR = false;
            FAuthInProgress = false;
            FLoginDisabled = false;
            FLoggingOut = false;
            FAutoCAPA = TSBIMAPAutoCAPAMode.capaBoth;
            FCapabilities = new TElStringList();
            FCapabilities.CaseSensitive = false;
            FCapabilities.Sorted = true;
            FFromUTF7 = new TPlConverter("imap4-utf-7", "utf-16");
            FToUTF7 = new TPlConverter("utf-16", "imap4-utf-7");
            FMailBoxesList = new TElIMAPMailBoxesList();
            FCurrBoxesList = FMailBoxesList;
            FMailBox = SBStrUtils.__Global.EmptyString;
            FMailBoxState = new TElIMAPMailBoxState();
            FCommandBoxState = FMailBoxState;
            FFetchResponse = null;
            FAppendResult = new TElIMAPAppendResult();
            FCopyResult = new TElIMAPCopyResult();
            FIdleSupported = false;
            FIdleActive = false;
            FIdleAuto = true;
            FIdleTimeout = 1740;
            FIdleUpdate = null;
            FIdleLock = new TElCriticalSection();
            FIdleThread = new TElIMAPIdleThread(this);
        }

        /// <summary>
        /// Tears down the two threads first and then frees the owned helpers. FCommandBoxState and
        /// FMailBoxesList are only set to null, not freed here.
        /// </summary>
        public override void Destroy()
        {
            
            
            FTimeoutThread.Destroy();
            FTimeoutThread = null;
            FIdleThread.Destroy();
            FIdleThread = null;
            FreeAndNilObject(ref FIdleUpdate);
            FCommandBoxState = null;
            FreeAndNilObject(ref FMailBoxState);
            SBUtils.__Global.ReleaseString(ref FMailBox);
            FMailBoxesList = null;
            FreeAndNilObject(ref FAppendResult);
            FreeAndNilObject(ref FCopyResult);
            FreeAndNilObject(ref FIdleLock);
            FreeAndNilObject(ref FReceiveLock);
            FreeAndNilObject(ref FFromUTF7);
            FreeAndNilObject(ref FToUTF7);
            FreeAndNilObject(ref FParser);
            FreeAndNilObject(ref FSASLMechanisms);
            FreeAndNilObject(ref FCapabilities);
            SBUtils.__Global.ReleaseString(ref FServerResponse);
            SBUtils.__Global.ReleaseString(ref FPassword, true);
            SBUtils.__Global.ReleaseString(ref FUsername);
            base.Destroy();
        }
        
        /// <summary>
        /// Needs an address, connects through the base class and reads the greeting with
        /// ReceiveLine, so the greeting bypasses ReceiveResponse. Tags restart at 1. Capabilities
        /// come from the greeting or, if it has none and AutoCAPA allows it, from a CAPABILITY
        /// command.
        /// </summary>
        public override void Open()
        {
            
            
            SBUtils.__Global.CheckLicenseKey();
            if (SBUtils.__Global.SwSLicenseKeySet() && !SBUtils.__Global.SwSPackageIncluded(19))
                throw new EElLicenseError("Your SecureBlackbox license key doesn't enable the requested functionality. Please check if you have a license for the components that you are trying to use.");
            if (1u - SBUtils.__Global.GetTimeLen() != 0u)
            {
                __Global.TickCounter();
            }
            
            if (SBStrUtils.__Global.StringIsEmpty(Address))
            {
                throw new EElIMAPError(92163, "No IMAP server address specified");
            }
            base.Open();
            FState = TSBIMAPState.imapNotAuthenticated;
            String Greeting = ReceiveLine();
            FTagCounter = 1;
            FLastTag = SBStrUtils.__Global.EmptyString;
            ClearCapabilities();
            if (!ParseCapabilitiesFromGreeting(Greeting))
            {
                if (FAutoCAPA == TSBIMAPAutoCAPAMode.capaOnConnect || FAutoCAPA == TSBIMAPAutoCAPAMode.capaBoth)
                {
                    InternalGetCapabilities();
                }
            }
            SBUtils.__Global.ReleaseString(ref Greeting);
        }
        
        /// <summary>
        /// Only valid before authentication. STARTTLS must get a tagged OK before the TLS handshake
        /// runs over the same connection, and capabilities are fetched again afterwards because a
        /// server may advertise different ones over TLS.
        /// </summary>
        public void EstablishSSLSession()
        {
            
            
            if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone)
            {
                SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Mail", "SBIMAPClient", "TElIMAPClient", "EstablishSSLSession", "Establishing SSL Session");
            }
            
            CheckState(TSBIMAPState.imapNotAuthenticated);
            ExecuteQuery("STARTTLS");
            StartTLS();
            InternalGetCapabilities();
        }
        
        /// <summary>
        /// Sends CAPABILITY on request and replaces the capability list and the flags derived from
        /// it.
        /// </summary>
        public void ObtainCapabilities()
        {
            
            
            InternalGetCapabilities();
        }
        
        /// <summary>
        /// Tries each method at most once, higher priority first, with ties going to SASL; the
        /// finally blocks zero its priority even when it throws. Only the last candidate reports
        /// its own error. With defaults, SASL runs with ReportError false, and if it fails, LOGIN
        /// runs with ReportError true. With LOGIN disabled, SASL reports its own failure.
        /// </summary>
        public void Login()
        {
            int Pri = 0;
            int Pri2 = 0;
            
            
            CheckState(TSBIMAPState.imapNotAuthenticated);
            // STARTTLS runs only for explicit TLS on a connection that is not yet secure.
            if (FUseSSL && FSSLMode == TSBSSLMode.smExplicit && !FClient.ConnectionInfo.SecureConnection)
            {
                EstablishSSLSession();
            }
            if (FAllowAnonymous && FLoginDisabled && !FSASLSupported)
            {
                FState = TSBIMAPState.imapAuthenticated;
                return;
            }
            
            Pri = (FLoginDisabled ? 0 : FPlainLogin);
            Pri2 = (FSASLSupported ? FSASLLogin : 0);
            while (Pri > 0 || Pri2 > 0)
            {
                
                
                if (Pri2 >= Pri)
                {
                    try
                    {
                        LoginSASL(Pri == 0);
                    }
                    finally
                    {
                        Pri2 = 0;
                    }
                }
                else if (Pri > Pri2)
                {
                    try
                    {
                        LoginPlain(Pri2 == 0);
                    }
                    finally
                    {
                        Pri = 0;
                    }
                }
                if (FState == TSBIMAPState.imapAuthenticated)
                    break;
            }
            // Covers the case where no method was tried at all, or every attempt failed silently.
            if (FState != TSBIMAPState.imapAuthenticated)
            {
                throw new EElIMAPError(92174, "Authorization failed. {0}Server says: {1}", "", FServerResponse);
            }
            if (FAutoCAPA == TSBIMAPAutoCAPAMode.capaOnLogin || FAutoCAPA == TSBIMAPAutoCAPAMode.capaBoth)
            {
                InternalGetCapabilities();
            }
        }
        
        /// <summary>
        /// Stops IDLE and sends LOGOUT unless Silent is set or the connection is gone. A failed
        /// LOGOUT turns into a silent close, so a broken connection can still be closed. The
        /// finally block resets tags, buffer indices, buffer contents, capabilities and the SASL
        /// flag whether or not the base close succeeded.
        /// </summary>
        public override void Close(bool Silent = false)
        {
            
            
            TryIdle(false, false, true);
            FState = TSBIMAPState.imapNotAuthenticated;
            try
            {
                if (!Silent && Active)
                {
                    FLoggingOut = true;
                    try
                    {
                        ExecuteQuery("LOGOUT");
                    }
                    catch (Exception E1)
                    {
                        if (SBDumper.__Global.Dumper() != null && SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone)
                        {
                            SBDumper.__Global.Dumper().WriteException(TSBDumperDetailLevel.ddlDebug, InternalObjectID, "Mail", "SBIMAPClient", "TElIMAPClient", "Close", E1);
                        }
                        Silent = true;
                    }
                }
                base.Close(Silent);
            }
            finally
            {
                FTagCounter = 1;
                FLastTag = SBStrUtils.__Global.EmptyString;
                Enabled = FSSLMode == TSBSSLMode.smImplicit;
                FBufferFirst = 0;
                FBufferLast = 0;
                FState = TSBIMAPState.imapNotAuthenticated;
                FLoggingOut = false;
                Array.Clear(FBuffer, 0, FBuffer.Length);
                ClearCapabilities();
                FSASLSupported = false;
            }
        }
        
        /// <summary>
        /// Any EXISTS, RECENT or FLAGS data sent along with the reply updates the selected mailbox
        /// state.
        /// </summary>
        public void Noop()
        {
            
            
            ExecuteQuery("NOOP");
        }
        
        /// <summary>
        /// Fills List with LIST entries; the entries also go to FMailBoxesList when it is a
        /// different object.
        /// </summary>
        public void List(String RefName, String MailBox, TElIMAPMailBoxesList List)
        {
            
            
            CheckState(TSBIMAPState.imapAuthenticated);
            InternalList("LIST", RefName, MailBox, List);
        }
        
        /// <summary>
        /// Same as List but sends LSUB, which asks for subscribed mailboxes.
        /// </summary>
        public void LSub(String RefName, String MailBox, TElIMAPMailBoxesList List)
        {
            
            
            CheckState(TSBIMAPState.imapAuthenticated);
            InternalList("LSUB", RefName, MailBox, List);
        }
        
        /// <summary>
        /// Returns FMailBoxState itself, not a copy, so later unsolicited updates change the object
        /// the caller holds.
        /// </summary>
        public TElIMAPMailBoxState SelectBox(String MailBox)
        {
            
            
            CheckState(TSBIMAPState.imapAuthenticated);
            return InternalBoxState("SELECT", true, MailBox, "");
        }
        
        /// <summary>
        /// Like SelectBox, but sends EXAMINE; a READ-ONLY response code sets ReadWrite to false.
        /// </summary>
        public TElIMAPMailBoxState ExamineBox(String MailBox)
        {
            
            
            CheckState(TSBIMAPState.imapAuthenticated);
            return InternalBoxState("EXAMINE", true, MailBox, "");
        }
        
        /// <summary>
        /// Puts the formatted item names in parentheses after trimming leading spaces, and returns
        /// a new state object that the caller owns and that is separate from the selected mailbox.
        /// </summary>
        public TElIMAPMailBoxState StatusBox(String MailBox, short Items)
        {
            
            TElIMAPMailBoxState Result = null;
            String Args = null;
            
            
            CheckState(TSBIMAPState.imapAuthenticated);
            Args = "(" + SBStrUtils.__Global.StringTrimStart(__Global.FormatStatusItems(Items)) + ")";
            Result = InternalBoxState("STATUS", false, MailBox, Args);
            SBUtils.__Global.ReleaseString(ref Args);
            return Result;
        }
        
        /// <summary>
        /// On success the selection is dropped and the state falls back to authenticated.
        /// </summary>
        public void CloseBox()
        {
            
            
            CheckState(TSBIMAPState.imapSelected);
            ExecuteQuery("CLOSE");
            FMailBox = SBStrUtils.__Global.EmptyString;
            FState = TSBIMAPState.imapAuthenticated;
        }
        
        /// <summary>
        /// Fetch(1, Int32.MaxValue, false, "FLAGS") sends "FETCH 1:* FLAGS"; the returned object is
        /// new and owned by the caller.
        /// </summary>
        public TElIMAPFetchResponse Fetch(int First, int Last, bool UID, String DataItemNames)
        {
            String Command = null;
            
            
            CheckState(TSBIMAPState.imapSelected);
            Command = MessageRangeToString(First, Last, UID, "FETCH", true);
            TElIMAPFetchResponse Result = InternalFetch(Command, UID, DataItemNames);
            SBUtils.__Global.ReleaseString(ref Command);
            return Result;
        }
        
        /// <summary>
        /// Compresses the IDs into a set string and uses the sequence's own UID flag for both the
        /// command and the result.
        /// </summary>
        public TElIMAPFetchResponse Fetch(TElIMAPFetchResponse Sequence, String DataItemNames)
        {
            String Command = null;
            
            
            CheckState(TSBIMAPState.imapSelected);
            Command = MessageSetToString(Sequence, Sequence.UID, "FETCH", true);
            TElIMAPFetchResponse Result = InternalFetch(Command, Sequence.UID, DataItemNames);
            SBUtils.__Global.ReleaseString(ref Command);
            return Result;
        }
        
        /// <summary>
        /// The selected-state check happens inside InternalStore.
        /// </summary>
        public void Store(int First, int Last, bool UID, TSBIMAPStoreFlagsOperation Operation, short Flags, 
            bool Silent, TElIMAPFetchResponse Response)
        {
            String Command = null;
            
            
            Command = MessageRangeToString(First, Last, UID, "STORE", true);
            InternalStore(Command, UID, Operation, Flags, Silent, Response);
            SBUtils.__Global.ReleaseString(ref Command);
        }

        /// <summary>
        /// Compresses the IDs and uses the sequence's own UID flag, as the sequence Fetch does.
        /// </summary>
        public void Store(TElIMAPFetchResponse Sequence, TSBIMAPStoreFlagsOperation Operation, short Flags, 
            bool Silent, TElIMAPFetchResponse Response)
        {
            String Command = null;
            
            
            CheckState(TSBIMAPState.imapSelected);
            Command = MessageSetToString(Sequence, Sequence.UID, "STORE", true);
            InternalStore(Command, Sequence.UID, Operation, Flags, Silent, Response);
            SBUtils.__Global.ReleaseString(ref Command);
        }
        
        /// <summary>
        /// Each "* n EXPUNGE" line becomes an entry in Response that holds only the number n.
        /// </summary>
        public void Expunge(TElIMAPFetchResponse Response)
        {
            
            
            CheckState(TSBIMAPState.imapSelected);
            if (Response != null)
            {
                Response.Clear();
            }
            FFetchResponse = Response;
            try
            {
                ExecuteQuery("EXPUNGE");
            }
            finally
            {
                FFetchResponse = null;
            }
        }
        
        /// <summary>
        /// Converts the message to a rewound memory stream, appends it, and frees the stream even
        /// on failure.
        /// </summary>
        public void Append(String MailBox, short Flags, TElMessage Message, 
            TElIMAPAppendResult AppendResult = null)
        {
            MemoryStream Temp = GetStreamFromMessage(Message);
            try
            {
                Append(MailBox, Flags, (Stream)Temp, AppendResult);
            }
            finally
            {
                FreeAndNilObject(ref Temp);
            }
        }
        
        /// <summary>
        /// Same as the plain overload, but the date is sent as the internal date of the new
        /// message.
        /// </summary>
        public void Append(String MailBox, short Flags, System.DateTime DateTime, TElMessage Message, 
            TElIMAPAppendResult AppendResult = null)
        {
            MemoryStream Temp = GetStreamFromMessage(Message);
            try
            {
                Append(MailBox, Flags, DateTime, (Stream)Temp, AppendResult);
            }
            finally
            {
                FreeAndNilObject(ref Temp);
            }
        }
        
        /// <summary>
        /// Converts the simple message to a rewound memory stream, appends it, and frees the stream
        /// even on failure.
        /// </summary>
        public void Append(String MailBox, short Flags, TElSimpleMIMEMessage Message, 
            TElIMAPAppendResult AppendResult = null)
        {
            MemoryStream Temp = GetStreamFromSimpleMessage(Message);
            try
            {
                Append(MailBox, Flags, (Stream)Temp, AppendResult);
            }
            finally
            {
                FreeAndNilObject(ref Temp);
            }
        }
        
        /// <summary>
        /// Same as the plain overload for simple messages, with the date sent as the internal date.
        /// </summary>
        public void Append(String MailBox, short Flags, System.DateTime DateTime, TElSimpleMIMEMessage Message, 
            TElIMAPAppendResult AppendResult = null)
        {
            MemoryStream Temp = GetStreamFromSimpleMessage(Message);
            try
            {
                Append(MailBox, Flags, DateTime, (Stream)Temp, AppendResult);
            }
            finally
            {
                FreeAndNilObject(ref Temp);
            }
        }
        
        /// <summary>
        /// Sends no internal date, so InternalAppend leaves that part out of the command.
        /// </summary>
        public void Append(String MailBox, short Flags, Stream Stream, 
            TElIMAPAppendResult AppendResult = null)
        {
            
            
            InternalAppend(MailBox, Flags, SBStrUtils.__Global.EmptyString, Stream, AppendResult);
        }
        
        /// <summary>
        /// The date is encoded into IMAP internal-date text and quoted by InternalAppend.
        /// </summary>
        public void Append(String MailBox, short Flags, System.DateTime DateTime, Stream Stream, 
            TElIMAPAppendResult AppendResult = null)
        {
            String DateTimeStr = null;
            
            
            DateTimeStr = SBIMAPUtils.__Global.EncodeInternalDate(DateTime);
            InternalAppend(MailBox, Flags, DateTimeStr, Stream, AppendResult);
            SBUtils.__Global.ReleaseString(ref DateTimeStr);
        }
        
        /// <summary>
        /// COPY with a range, for example "COPY 2:4 " followed by the quoted UTF-7 mailbox name.
        /// </summary>
        public void Copy(int First, int Last, bool UID, String MailBox, 
            TElIMAPCopyResult CopyResult = null)
        {
            String Command = null;
            
            
            CheckState(TSBIMAPState.imapSelected);
            Command = MessageRangeToString(First, Last, UID, "COPY", true);
            InternalCopy(Command, UID, MailBox, CopyResult);
            SBUtils.__Global.ReleaseString(ref Command);
        }
        
        /// <summary>
        /// COPY with a compressed ID set, using the sequence's own UID flag.
        /// </summary>
        public void Copy(TElIMAPFetchResponse Sequence, String MailBox, 
            TElIMAPCopyResult CopyResult = null)
        {
            String Command = null;
            
            
            CheckState(TSBIMAPState.imapSelected);
            Command = MessageSetToString(Sequence, Sequence.UID, "COPY", true);
            InternalCopy(Command, Sequence.UID, MailBox, CopyResult);
            SBUtils.__Global.ReleaseString(ref Command);
        }
        
        /// <summary>
        /// FLiteralStream is set for this command only, so the message literal goes straight into
        /// Stream instead of the line buffer; a request for message 17 sends "FETCH 17 RFC822".
        /// </summary>
        public void FetchMessage(int ID, bool UID, Stream Stream)
        {
            String Command = null;
            
            
            CheckState(TSBIMAPState.imapSelected);
            FLiteralStream = Stream;
            try
            {
                Command = MessageRangeToString(ID, ID, UID, "FETCH", false);
                Command = Command + " RFC822";
                ExecuteQuery(Command);
                SBUtils.__Global.ReleaseString(ref Command);
            }
            finally
            {
                FLiteralStream = null;
            }
        }

        /// <summary>
        /// Fetches into a temporary stream, rewinds it and parses it into a new message. A parse
        /// exception frees the message before the rethrow. The returned value is the status code
        /// from ParseMessage.
        /// </summary>
        public int FetchMessage(int ID, bool UID, String HeaderCharset, String BodyCharset, short Options, 
            bool IgnoreHeaderNativeCharset, bool IgnoreBodyNativeCharset, bool ActivatePartHandlers, out TElMessage Message)
        {
            Stream TempStream = null;
            int Result = 0;
            
            
            TempStream = new MemoryStream();
            try
            {
                FetchMessage(ID, UID, TempStream);
                Message = new TElMessage(SBStrUtils.__Global.EmptyString);
                try
                {
                    TempStream.Position = 0;
                    Result = Message.ParseMessage(TempStream, HeaderCharset, BodyCharset, Options, 
                        IgnoreHeaderNativeCharset, IgnoreBodyNativeCharset, ActivatePartHandlers);
                }
                catch (Exception)
                {
                    FreeAndNilObject(ref Message);
                    throw;
                }
            }
            finally
            {
                FreeAndNilObject(ref TempStream);
            }
            return Result;
        }
        
        /// <summary>
        /// Sends CREATE with the name in quoted modified UTF-7.
        /// </summary>
        public void CreateBox(String MailBox)
        {
            
            
            CheckState(TSBIMAPState.imapAuthenticated);
            InternalBoxOperation("CREATE", MailBox, "");
        }
        
        /// <summary>
        /// Both the old and the new name are encoded and quoted; the new one comes in through
        /// Arguments with its own leading space.
        /// </summary>
        public void RenameBox(String MailBox, String NewName)
        {
            
            
            CheckState(TSBIMAPState.imapAuthenticated);
            InternalBoxOperation("RENAME", MailBox, " " + SBIMAPUtils.__Global.QuoteStringIfNeed(ToUTF7(NewName)));
        }
        
        /// <summary>
        /// Sends DELETE with the name in quoted modified UTF-7.
        /// </summary>
        public void DeleteBox(String MailBox)
        {
            
            
            CheckState(TSBIMAPState.imapAuthenticated);
            InternalBoxOperation("DELETE", MailBox, "");
        }
        
        /// <summary>
        /// Sends CHECK, which needs a selected mailbox.
        /// </summary>
        public void Check()
        {
            
            
            CheckState(TSBIMAPState.imapSelected);
            ExecuteQuery("CHECK");
        }
        
        /// <summary>
        /// Sends SUBSCRIBE with the name in quoted modified UTF-7.
        /// </summary>
        public void SubscribeBox(String MailBox)
        {
            
            
            CheckState(TSBIMAPState.imapAuthenticated);
            InternalBoxOperation("SUBSCRIBE", MailBox, "");
        }
        
        /// <summary>
        /// Sends UNSUBSCRIBE with the name in quoted modified UTF-7.
        /// </summary>
        public void UnsubscribeBox(String MailBox)
        {
            
            
            CheckState(TSBIMAPState.imapAuthenticated);
            InternalBoxOperation("UNSUBSCRIBE", MailBox, "");
        }
        
        /// <summary>
        /// ASCII criteria are sent without a charset. Other text is sent as UTF-8 bytes, one
        /// character per byte, with CHARSET utf-8.
        /// </summary>
        public TElIMAPFetchResponse Search(bool UID, String Criteria)
        {
            
            
            CheckState(TSBIMAPState.imapSelected);
            TElIMAPFetchResponse Result = null;
            if (__Global.StringIsASCII(Criteria))
            {
                Result = Search(UID, Criteria, "");
            }
            else
            {
                Result = Search(UID, SBUtils.__Global.StringOfBytes(SBStrUtils.__Global.StrToUTF8(Criteria)), "utf-8");
            }
            return Result;
        }
        
        /// <summary>
        /// Builds "SEARCH CHARSET utf-8 criteria", or "UID SEARCH ..." for UIDs; the untagged
        /// SEARCH numbers fill the returned object through ParseSearch.
        /// </summary>
        public TElIMAPFetchResponse Search(bool UID, String Criteria, String Charset)
        {
            String Command = null;

            
            CheckState(TSBIMAPState.imapSelected);
            TElIMAPFetchResponse Result = new TElIMAPFetchResponse(UID);
            FFetchResponse = Result;
            try
            {
                Command = MessagesToString("", UID, "SEARCH", true);
                if (!SBStrUtils.__Global.StringIsEmpty(Charset))
                {
                    Command = Command + "CHARSET " + Charset + " ";
                }
                Command = Command + Criteria;
                ExecuteQuery(Command);
                SBUtils.__Global.ReleaseString(ref Command);
            }
            finally
            {
                FFetchResponse = null;
            }
            return Result;
        }
        
        /// <summary>
        /// A manual start: Auto false ignores the IdleAuto setting, but an OnIdle handler and
        /// server support are still required.
        /// </summary>
        public void Idle()
        {
            
            
            CheckState(TSBIMAPState.imapAuthenticated);
            TryIdle(true, false, false);
        }
        
        /// <summary>
        /// Ends IDLE, then lets automatic IDLE start again if IdleAuto and the other conditions
        /// allow it.
        /// </summary>
        public void IdleDone()
        {
            
            
            TryIdle(false, false, false);
            TryIdle(true, true, true);
        }
        
        /// <summary>
        /// Empties the client mechanism list, after which LoginSASL finds no mechanism to use.
        /// </summary>
        public void ClearSASLMechanisms()
        {
            
            
            FSASLMechanisms.Clear();
        }
        
        /// <summary>
        /// The live list, rebuilt by each CAPABILITY reply and emptied by Close.
        /// </summary>
        public TElStringList Capabilities
        {
            get
            {
                
                
                return FCapabilities;
            }
        }
        
        /// <summary>
        /// Read-only view of the LOGINDISABLED capability.
        /// </summary>
        public bool LoginDisabled
        {
            get
            {
                
                
                return FLoginDisabled;
            }
        }
        
        /// <summary>
        /// Zero keeps Login from using LOGIN; see Login for how the two priorities are compared.
        /// </summary>
        public int PlainLoginPriority
        {
            get
            {
                
                
                return FPlainLogin;
            }
            set
            {
                
                
                FPlainLogin = value;
            }
        }
        
        /// <summary>
        /// Zero keeps Login from using SASL; on equal priorities SASL goes first.
        /// </summary>
        public int SASLLoginPriority
        {
            get
            {
                
                
                return FSASLLogin;
            }
            set
            {
                
                
                FSASLLogin = value;
            }
        }
        
        
        /// <summary>
        /// Gets or sets whether the named client mechanism is enabled.
        /// </summary>
        [System.Runtime.CompilerServices.IndexerName("SASLMechanism")]
        public bool this[String Name]
        {
            get
            {
                
                
                return GetSASLMechanism(Name);
            }
            set
            {
                
                
                SetSASLMechanism(Name, value);
            }
        }
        
        /// <summary>
        /// Gets the priority of the named client mechanism.
        /// </summary>
        public int get_SASLMechanismPriorities(String Name)
        {
            
            
            return GetSASLMechanismPriority(Name);
        }
        
        /// <summary>
        /// Sets the priority of the named client mechanism.
        /// </summary>
        public void set_SASLMechanismPriorities(String Name, int value)
        {
            
            
            SetSASLMechanismPriority(Name, value);
        }
        
        /// <summary>
        /// Name of the selected mailbox as the caller passed it; empty when none is selected.
        /// </summary>
        public String MailBox
        {
            get
            {
                return FMailBox;
            }
        }
        
        /// <summary>
        /// The live selected-mailbox state object.
        /// </summary>
        public TElIMAPMailBoxState MailBoxState
        {
            get
            {
                return FMailBoxState;
            }
        }
        
        public bool IdleSupported
        {
            get
            {
                
                
                return FIdleSupported;
            }
        }
        
        /// <summary>
        /// True between sending IDLE and sending DONE.
        /// </summary>
        public bool IdleActive
        {
            get
            {
                return FIdleActive;
            }
        }
        
        /// <summary>
        /// Tag of the most recent tagged command.
        /// </summary>
        public String LastTag
        {
            get
            {
                return FLastTag;
            }
        }
        
        /// <summary>
        /// Text of the latest OK, NO, BAD or BYE line.
        /// </summary>
        public String LastReply
        {
            get
            {
                return FServerResponse;
            }
        }
        
        public override String Address
        {
            get
            {
                return FAddress;
            }
            set
            {
                
                
                SetAddress(value);
            }
        }
        
        /// <summary>
        /// The member name is spelled as it is here; it controls the anonymous shortcut in Login.
        /// </summary>
        public bool AllowAnonynmous
        {
            get
            {
                return FAllowAnonymous;
            }
            set
            {
                FAllowAnonymous = value;
            }
        }
        
        /// <summary>
        /// Buffer length minus one; setting it applies SetMaxLineLength's minimum and fit checks.
        /// </summary>
        public int MaxLineLength
        {
            get
            {
                
                
                return GetMaxLineLength();
            }
            set
            {
                
                
                SetMaxLineLength(value);
            }
        }
        
        /// <summary>
        /// Chunk size for sending literals; values below 1000 are rejected.
        /// </summary>
        public int SendingBufferSize
        {
            get
            {
                return FSendingBufferSize;
            }
            set
            {
                
                
                SetSendingBufferSize(value);
            }
        }
        
        /// <summary>
        /// SetSSLMode may change this when it is still one of the two standard ports.
        /// </summary>
        public override int Port
        {
            get
            {
                return FPort;
            }
            set
            {
                
                
                SetPortValue(value);
            }
        }
        
        /// <summary>
        /// Can change only while the connection is closed, and may also change Port and Enabled.
        /// </summary>
        public TSBSSLMode SSLMode
        {
            get
            {
                return FSSLMode;
            }
            set
            {
                
                
                SetSSLMode(value);
            }
        }
        
        /// <summary>
        /// Chooses when CAPABILITY is requested automatically: after connecting, after login, or
        /// both.
        /// </summary>
        public TSBIMAPAutoCAPAMode AutoCAPA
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
        
        public override bool UseIPv6
        {
            get
            {
                
                
                return GetUseIPv6();
            }
            set
            {
                
                
                SetUseIPv6(value);
            }
        }
        
        /// <summary>
        /// Only together with smExplicit does this make Login run STARTTLS.
        /// </summary>
        public bool UseSSL
        {
            get
            {
                return FUseSSL;
            }
            set
            {
                FUseSSL = value;
            }
        }
        
        public String Username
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
        
        public String Password
        {
            get
            {
                return FPassword;
            }
            set
            {
                FPassword = value;
            }
        }
        
        /// <summary>
        /// Setting it restarts IDLE when the other conditions hold.
        /// </summary>
        public bool IdleAuto
        {
            get
            {
                return FIdleAuto;
            }
            set
            {
                
                
                SetIdleAuto(value);
            }
        }
        
        /// <summary>
        /// Setting it restarts IDLE when the other conditions hold.
        /// </summary>
        public int IdleTimeout
        {
            get
            {
                return FIdleTimeout;
            }
            set
            {
                
                
                SetIdleTimeout(value);
            }
        }
        /// <summary>
        /// Raised once for each capability token.
        /// </summary>
        public event TSBIMAPTextLineEvent OnCapability
        {
            add
            {
                FOnCapability += value;
            }
            remove
            {
                FOnCapability -= value;
            }
        }
        /// <summary>
        /// Raised for each line sent or received, with commands in their masked form.
        /// </summary>
        public event TSBIMAPLogEvent OnLog
        {
            add
            {
                FOnLog += value;
            }
            remove
            {
                FOnLog -= value;
            }
        }
        /// <summary>
        /// Raised while literals are sent or received; its handler can cancel the transfer.
        /// </summary>
        public event TSBProgressEvent OnProgress
        {
            add
            {
                FOnProgress += value;
            }
            remove
            {
                FOnProgress -= value;
            }
        }
        /// <summary>
        /// IDLE starts only while at least one handler is attached.
        /// </summary>
        public event TSBIMAPIdleEvent OnIdle
        {
            add
            {
                FOnIdle += value;
            }
            remove
            {
                FOnIdle -= value;
            }
        }
    }
}
