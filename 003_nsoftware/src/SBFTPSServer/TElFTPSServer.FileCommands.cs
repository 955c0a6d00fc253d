/*
 * Handles the FTP file and directory commands: allocation, upload, append, size and date queries,
 * directory create, remove and up, delete, rename, feature list, options and help. Each method
 * logs its argument, checks the login and the argument's shape, and then hands the real
 * file-system work to an assigned event handler. It then turns that handler's ErrorCode into a
 * numeric reply, where zero means success and any other value goes through VFSCodeToFTPCode.
 * Several pieces of state link the commands: ALLO stores FAllocateSize for STOR and APPE, RNFR
 * sets FWasRNFR and FRenameFrom for RNTO, OPTS MLST sets FMLSDFileAttributes for FEAT, and
 * FTemporaryFileInfo is shared scratch for the file lookups.
 */
using System;
using System.IO;
using System.Globalization;

using SBUtils;
using SBStrUtils;
using SBDumper;

using SBFTPSCommon;

namespace SBFTPSServer
{
    public partial class TElFTPSServer : SBBaseClasses.TSBControlBase
    {
        /// <summary>
        /// Parses the argument as a 64-bit size and lets FOnFileAllocate veto it. An accepted size
        /// is stored in FAllocateSize so the next STOR or APPE can use it as FTransferSize. The
        /// replies are 501 for text that does not parse, 452 when the handler refuses and 200 when
        /// the size is stored.
        /// </summary>
        protected internal virtual void ProcessCommandAllo(string Param)
        {
            TElFTPSServer t = this;
            // Every log write first checks that a dumper exists and that its level is not ddlNone,
            // so no log text is built when logging is off. The same guard repeats around every log
            // call in this file.
            if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone))
            {
                SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, t.InternalObjectID,
                    "FTPSServer", "SBFTPSServer", "TElFTPSServer",
                    "ProcessCommandAllo", "Param: " + Param);
            }
            // Each command here except FEAT, OPTS and HELP answers 530 before looking at its
            // argument. An ubribemexated client therefore gets no hint about argument validity,
            // and its text is not echoed.
            if (!FAuthenticated)
            {
                t.SendCommandReply("ALLO", "", 530);
                return;
            }
            // A new allocation is refused with 550 while a transfer runs, so FAllocateSize cannot
            // change under an upload that already took its value.
            if ((t.TransferInProgress))
            {
                t.SendCommandReply("ALLO", Param, 550);
                return;
            }
            // StrToInt64Def returns -1 when parsing fails, so "abc" gives -1 and a 501 reply. A
            // literal "-1" argument is rejected the same way. "0" passes and stores 0, which STOR
            // and APPE ignore because they only use sizes above zero.
            long AllocSize = SBStrUtils.__Global.StrToInt64Def(Param, -1);
            if (AllocSize == (-1))
            {
                t.SendCommandReply("ALLO", Param, 501);
                return;
            }
            // Proceed starts true, so with no FOnFileAllocate handler any parsable size is
            // accepted. The handler can set it to false to get a 452 reply.
            bool Proceed = true;
            if ((FOnFileAllocate != null))
                FOnFileAllocate(this, AllocSize, ref Proceed);
            if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone))
            {
                SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, t.InternalObjectID,
                    "FTPSServer", "SBFTPSServer", "TElFTPSServer",
                    "ProcessCommandAllo", "Success: " + SBUtils.__Global.SBBoolToStr(Proceed));
            }
            if ((!Proceed))
            {
                t.SendCommandReply("ALLO", Param, 452);
                return;
            }
            FAllocateSize = AllocSize;
            t.SendCommandReply("ALLO", Param, 200);
        }

        /// <summary>
        /// Lets FOnFileStoreRequest accept or reject the file name, then asks for a data connection
        /// and, only if one is available, marks an upload as in progress. The data itself moves
        /// elsewhere once FUploadInProgress is set.
        /// </summary>
        protected internal virtual void ProcessCommandStor(string Param)
        {
            TElFTPSServer t = this;
            if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone))
            {
                SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, t.InternalObjectID,
                    "FTPSServer", "SBFTPSServer", "TElFTPSServer",
                    "ProcessCommandStor", "Param: " + Param);
            }
            if (!FAuthenticated)
            {
                t.SendCommandReply("STOR", "", 530);
                return;
            }
            if ((t.TransferInProgress))
            {
                t.SendCommandReply("STOR", Param, 550);
                return;
            }
            // ErrorCode starts non-zero, and only an assigned FOnFileStoreRequest can set it to 0.
            // With no handler, every STOR fails with whatever reply VFSCodeToFTPCode maps from
            // that start value. Proceed starts false, so DoDataConnectionNeeded must set it to
            // true before anything is sent.
            bool Proceed = false;
            Int32 ErrorCode = 104448;
            if ((FOnFileStoreRequest != null))
                FOnFileStoreRequest(this, Param, ref ErrorCode);
            if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone))
            {
                SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, t.InternalObjectID,
                    "FTPSServer", "SBFTPSServer", "TElFTPSServer",
                    "ProcessCommandStor", "ErrorCode: " + SBStrUtils.__Global.IntToStr(ErrorCode));
            }
            if ((ErrorCode != 0))
            {
                // The handler's error code is translated into an FTP reply code, and the original
                // argument is echoed in the reply.
                t.SendCommandReply("STOR", Param, t.VFSCodeToFTPCode(ErrorCode));
                return;
            }
            // A data connection is requested only after the handler has accepted the name, so a
            // rejected file never causes a connection attempt.
            t.DoDataConnectionNeeded(ref Proceed);
            if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone))
            {
                SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, t.InternalObjectID,
                    "FTPSServer", "SBFTPSServer", "TElFTPSServer",
                    "ProcessCommandStor", "Success: " + SBUtils.__Global.SBBoolToStr(Proceed));
            }
            // When no data connection is available, AbortTransfer runs instead, and neither
            // FReplySent nor the upload flag is touched.
            if ((Proceed))
            {
                // FReplySent is reset for this new transfer before PrepareTransfer runs.
                FReplySent = false;
                PrepareTransfer();
                // The ALLO size is written after PrepareTransfer, so it is the value FTransferSize
                // holds when the upload starts. For example, ALLO 2048 followed by STOR leaves
                // FTransferSize at 2048. When FAllocateSize is 0 or less, whatever PrepareTransfer
                // set stays.
                if ((FAllocateSize > 0))
                    FTransferSize = FAllocateSize;
                FUploadInProgress = true;
            }
            else
                t.AbortTransfer();
        }

        /// <summary>
        /// Follows the same steps as STOR, except that the name goes to FOnFileAppendRequest. What
        /// appending does to an existing file is up to that handler.
        /// </summary>
        protected internal virtual void ProcessCommandAppe(string Param)
        {
            TElFTPSServer t = this;
            if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone))
            {
                SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, t.InternalObjectID,
                    "FTPSServer", "SBFTPSServer", "TElFTPSServer",
                    "ProcessCommandAppe", "Param: " + Param);
            }
            if (!FAuthenticated)
            {
                t.SendCommandReply("APPE", "", 530);
                return;
            }
            if ((t.TransferInProgress))
            {
                t.SendCommandReply("APPE", Param, 550);
                return;
            }
            bool Proceed = false;
            // The start value is non-zero here as in STOR, so without FOnFileAppendRequest every
            // APPE is refused through VFSCodeToFTPCode.
            Int32 ErrorCode = 104448;
            if ((FOnFileAppendRequest != null))
                FOnFileAppendRequest(this, Param, ref ErrorCode);
            if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone))
            {
                SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, t.InternalObjectID,
                    "FTPSServer", "SBFTPSServer", "TElFTPSServer",
                    "ProcessCommandAppe", "ErrorCode: " + SBStrUtils.__Global.IntToStr(ErrorCode));
            }
            if ((ErrorCode != 0))
            {
                t.SendCommandReply("APPE", Param, t.VFSCodeToFTPCode(ErrorCode));
                return;
            }
            t.DoDataConnectionNeeded(ref Proceed);
            if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone))
            {
                SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, t.InternalObjectID,
                    "FTPSServer", "SBFTPSServer", "TElFTPSServer",
                    "ProcessCommandAppe", "Success: " + SBUtils.__Global.SBBoolToStr(Proceed));
            }
            if ((Proceed))
            {
                FReplySent = false;
                PrepareTransfer();
                // A size stored by an earlier ALLO applies to an append in the same way as to a
                // store.
                if ((FAllocateSize > 0))
                    FTransferSize = FAllocateSize;
                FUploadInProgress = true;
            }
            else
                t.AbortTransfer();
        }

        /// <summary>
        /// Takes no argument and passes the path ".." to FOnChangeDirectoryRequest. It replies 250
        /// when ErrorCode comes back as 0, and otherwise sends the mapped code.
        /// </summary>
        protected internal virtual void ProcessCommandCdup(string Param)
        {
            TElFTPSServer t = this;
            if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone))
            {
                SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, t.InternalObjectID,
                    "FTPSServer", "SBFTPSServer", "TElFTPSServer",
                    "ProcessCommandCdup", "Param: " + Param);
            }
            if (!FAuthenticated)
            {
                t.SendCommandReply("CDUP", "", 530);
                return;
            }
            // Any argument at all, even a single space, gives 501 before the handler is called.
            if (((Param != null) ? Param.Length : 0) > 0)
            {
                t.SendCommandReply("CDUP", "", 501);
                return;
            }
            string Path;
            Int32 ErrorCode = 104448;
            // Path is passed by ref, so the handler may rewrite it. This method only looks at
            // ErrorCode afterwards.
            Path = "..";
            if ((FOnChangeDirectoryRequest != null))
                FOnChangeDirectoryRequest(this, ref Path, ref ErrorCode);
            if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone))
            {
                SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, t.InternalObjectID,
                    "FTPSServer", "SBFTPSServer", "TElFTPSServer",
                    "ProcessCommandCdup", "ErrorCode: " + SBStrUtils.__Global.IntToStr(ErrorCode));
            }
            if ((ErrorCode != 0))
            {
                t.SendCommandReply("CDUP", Param, t.VFSCodeToFTPCode(ErrorCode));
                return;
            }
            t.SendCommandReply("CDUP", Param, 250);
        }

        /// <summary>
        /// Asks DoFileInfoNeeded to fill the shared FTemporaryFileInfo with the size attribute and
        /// replies 213 with the size in decimal. A non-zero error code gives the mapped reply, and
        /// a missing size attribute gives 550.
        /// </summary>
        protected internal virtual void ProcessCommandSize(string Param)
        {
            TElFTPSServer t = this;
            if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone))
            {
                SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, t.InternalObjectID,
                    "FTPSServer", "SBFTPSServer", "TElFTPSServer",
                    "ProcessCommandSize", "Param: " + Param);
            }
            if (!FAuthenticated)
            {
                t.SendCommandReply("SIZE", "", 530);
                return;
            }
            if (((Param != null) ? Param.Length : 0) == 0)
            {
                t.SendCommandReply("SIZE", "", 501);
                return;
            }
            Int32 ErrorCode = 104448;
            // In ASCII mode the lookup is skipped and ErrorCode keeps its non-zero start value, so
            // SIZE then always fails with the mapped code. In binary mode, attribute bit 1 is
            // requested.
            if (!FASCIIMode)
            {
                // FTemporaryFileInfo is one object reused by SIZE, MDTM and RNFR.
                // IncludedAttributes is therefore set fresh before each lookup, which drops
                // whatever an earlier command requested.
                FTemporaryFileInfo.IncludedAttributes = 1;
                t.DoFileInfoNeeded(Param, FTemporaryFileInfo, ref ErrorCode);
            }
            else
                FTemporaryFileInfo.IncludedAttributes = 0;
            if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone))
            {
                SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, t.InternalObjectID,
                    "FTPSServer", "SBFTPSServer", "TElFTPSServer",
                    "ProcessCommandSize", "ErrorCode: " + SBStrUtils.__Global.IntToStr(ErrorCode));
                SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, t.InternalObjectID,
                    "FTPSServer", "SBFTPSServer", "TElFTPSServer",
                    "ProcessCommandSize", "TemporaryFileInfo included Size attribute: "
                    + SBUtils.__Global.SBBoolToStr(FTemporaryFileInfo.AttributeIncluded(1)));
            }
            // A zero error code alone is not enough. The handler must also have marked attribute 1
            // as included in FTemporaryFileInfo, otherwise the reply is 550.
            if (ErrorCode != 0)
            {
                t.SendCommandReply("SIZE", Param, t.VFSCodeToFTPCode(ErrorCode));
            }
            else if
                (!FTemporaryFileInfo.AttributeIncluded(1))
            {
                t.SendCommandReply("SIZE", Param, 550);
            }
            else
            {
                string Reply;
                // The size is sent as a decimal string under code 213; for example, a size of
                // 1048576 becomes the text "1048576".
                Reply = SBStrUtils.__Global.IntToStr(FTemporaryFileInfo.Size);
                t.SendReply(213, Reply, "SIZE", false);
            }
        }

        /// <summary>
        /// Works like SIZE but requests attribute bit 8, the modification date, and replies 213
        /// with that date formatted as FTP time text.
        /// </summary>
        protected internal virtual void ProcessCommandMdtm(string Param)
        {
            TElFTPSServer t = this;
            if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone))
            {
                SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, t.InternalObjectID,
                    "FTPSServer", "SBFTPSServer", "TElFTPSServer",
                    "ProcessCommandMdtm", "Param: " + Param);
            }
            if (!FAuthenticated)
            {
                t.SendCommandReply("MDTM", "", 530);
                return;
            }
            if (((Param != null) ? Param.Length : 0) == 0)
            {
                t.SendCommandReply("MDTM", "", 501);
                return;
            }
            Int32 ErrorCode = 104448;
            // Unlike SIZE, there is no ASCII-mode branch here, so MDTM asks for the date in either
            // transfer mode.
            FTemporaryFileInfo.IncludedAttributes = 8;
            t.DoFileInfoNeeded(Param, FTemporaryFileInfo, ref ErrorCode);
            if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone))
            {
                SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, t.InternalObjectID,
                    "FTPSServer", "SBFTPSServer", "TElFTPSServer",
                    "ProcessCommandMdtm", "ErrorCode: " + SBStrUtils.__Global.IntToStr(ErrorCode));
                SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, t.InternalObjectID,
                    "FTPSServer", "SBFTPSServer", "TElFTPSServer",
                    "ProcessCommandMdtm", "TemporaryFileInfo included Modification Date attribute: "
                    + SBUtils.__Global.SBBoolToStr(FTemporaryFileInfo.AttributeIncluded(8)));
            }
            // The error code is checked first, then whether bit 8 came back included; only when
            // both pass is a date sent.
            if (ErrorCode != 0)
            {
                t.SendCommandReply("MDTM", Param, t.VFSCodeToFTPCode(ErrorCode));
            }
            else if
                (!FTemporaryFileInfo.AttributeIncluded(8))
            {
                t.SendCommandReply("MDTM", Param, 550);
            }
            else
            {
                string Reply;
                // DateTimeToFTPTimeVal turns the ModificationDate value into the text of the 213
                // reply.
                Reply = SBFTPSCommon.__Global.DateTimeToFTPTimeVal(FTemporaryFileInfo.ModificationDate);
                t.SendReply(213, Reply, "MDTM", false);
            }
        }

        /// <summary>
        /// Passes the path by ref to FOnMakeDirectoryRequest. On success it replies 257 with a
        /// message template from FMessageTable, where %dir% is replaced by the path as the handler
        /// left it.
        /// </summary>
        protected internal virtual void ProcessCommandMkd(string Param)
        {
            TElFTPSServer t = this;
            if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone))
            {
                SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, t.InternalObjectID,
                    "FTPSServer", "SBFTPSServer", "TElFTPSServer",
                    "ProcessCommandMkd", "Param: " + Param);
            }
            if (!FAuthenticated)
            {
                t.SendCommandReply("MKD", "", 530);
                return;
            }
            if (((Param != null) ? Param.Length : 0) == 0)
            {
                t.SendCommandReply("MKD", "", 501);
                return;
            }
            Int32 ErrorCode;
            string Msg;
            // The path is copied so the handler can rewrite it without changing Param, which the
            // error reply still echoes.
            string Path = Param;
            // The start value is non-zero, so with no FOnMakeDirectoryRequest handler MKD fails
            // through VFSCodeToFTPCode.
            ErrorCode = 104448;
            if ((FOnMakeDirectoryRequest != null))
                FOnMakeDirectoryRequest(this, ref Path, ref ErrorCode);
            if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone))
            {
                SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, t.InternalObjectID,
                    "FTPSServer", "SBFTPSServer", "TElFTPSServer",
                    "ProcessCommandMkd", "ErrorCode: " + SBStrUtils.__Global.IntToStr(ErrorCode));
            }
            if ((ErrorCode != 0))
            {
                t.SendCommandReply("MKD", Param, t.VFSCodeToFTPCode(ErrorCode));
                return;
            }

            if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone))
            {
                SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, t.InternalObjectID,
                    "FTPSServer", "SBFTPSServer", "TElFTPSServer",
                    "ProcessCommandMkd", "LastCommand: " + FLastCommand);
            }
            // Both the message lookup and the reply use FLastCommand rather than a literal "MKD",
            // so the text and the command tag follow whatever FLastCommand holds when this runs.
            Msg = FMessageTable.GetMessage(257, FLastCommand);
            if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone))
            {
                SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, t.InternalObjectID,
                    "FTPSServer", "SBFTPSServer", "TElFTPSServer",
                    "ProcessCommandMkd", "Msg: " + Msg);
            }
            // The placeholder is replaced only when it is present. For example, a template "%dir%
            // created" with the handler leaving Path as "/pub/new" gives "/pub/new created".
            if ((SBStrUtils.__Global.StringIndexOf(Msg, "%dir%") >= 0))
                Msg = Msg.Replace("%dir%", Path);
            t.SendReply(257, Msg, FLastCommand, false);
        }

        /// <summary>
        /// Passes the path to FOnRemoveDirectoryRequest and replies 250 on a zero ErrorCode,
        /// otherwise the mapped code. The rewritable Path is not used after the call.
        /// </summary>
        protected internal virtual void ProcessCommandRmd(string Param)
        {
            TElFTPSServer t = this;
            if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone))
            {
                SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, t.InternalObjectID,
                    "FTPSServer", "SBFTPSServer", "TElFTPSServer",
                    "ProcessCommandRmd", "Param: " + Param);
            }
            if (!FAuthenticated)
            {
                t.SendCommandReply("RMD", "", 530);
                return;
            }
            if (((Param != null) ? Param.Length : 0) == 0)
            {
                t.SendCommandReply("RMD", "", 501);
                return;
            }
            Int32 ErrorCode = 104448;
            string Path = Param;
            if ((FOnRemoveDirectoryRequest != null))
                FOnRemoveDirectoryRequest(this, ref Path, ref ErrorCode);
            if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone))
            {
                SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, t.InternalObjectID,
                    "FTPSServer", "SBFTPSServer", "TElFTPSServer",
                    "ProcessCommandRmd", "ErrorCode: " + SBStrUtils.__Global.IntToStr(ErrorCode));
            }
            if ((ErrorCode != 0))
            {
                t.SendCommandReply("RMD", Param, t.VFSCodeToFTPCode(ErrorCode));
                return;
            }
            t.SendCommandReply("RMD", Param, 250);
        }

        /// <summary>
        /// Passes the file name by value to FOnFileRemoveRequest and replies 250 on a zero
        /// ErrorCode, otherwise the mapped code. Without a handler the start value makes every DELE
        /// fail.
        /// </summary>
        protected internal virtual void ProcessCommandDele(string Param)
        {
            TElFTPSServer t = this;
            if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone))
            {
                SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, t.InternalObjectID,
                    "FTPSServer", "SBFTPSServer", "TElFTPSServer",
                    "ProcessCommandDele", "Param: " + Param);
            }
            if (!FAuthenticated)
            {
                t.SendCommandReply("DELE", "", 530);
                return;
            }
            if (((Param != null) ? Param.Length : 0) == 0)
            {
                t.SendCommandReply("DELE", "", 501);
                return;
            }
            Int32 ErrorCode = 104448;
            if ((FOnFileRemoveRequest != null))
                FOnFileRemoveRequest(this, Param, ref ErrorCode);
            if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone))
            {
                SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, t.InternalObjectID,
                    "FTPSServer", "SBFTPSServer", "TElFTPSServer",
                    "ProcessCommandDele", "ErrorCode: " + SBStrUtils.__Global.IntToStr(ErrorCode));
            }
            if ((ErrorCode != 0))
            {
                t.SendCommandReply("DELE", Param, t.VFSCodeToFTPCode(ErrorCode));
                return;
            }
            t.SendCommandReply("DELE", Param, 250);
        }

        /// <summary>
        /// Starts a rename. It checks the source name through FOnFileInfoNeeded and, if the check
        /// succeeds, records the name as pending for RNTO and replies 350.
        /// </summary>
        protected internal virtual void ProcessCommandRnfr(string Param)
        {
            TElFTPSServer t = this;
            if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone))
            {
                SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, t.InternalObjectID,
                    "FTPSServer", "SBFTPSServer", "TElFTPSServer",
                    "ProcessCommandRnfr", "Param: " + Param);
            }
            if (!FAuthenticated)
            {
                t.SendCommandReply("RNFR", "", 530);
                return;
            }
            if (((Param != null) ? Param.Length : 0) == 0)
            {
                t.SendCommandReply("RNFR", "", 501);
                return;
            }
            Int32 ErrorCode = 104448;
            // FOnFileInfoNeeded is called directly here rather than through DoFileInfoNeeded. With
            // no handler, ErrorCode stays non-zero and RNFR fails, so a rename needs
            // FOnFileInfoNeeded as well as FOnFileRenameRequest. Attribute bit 4 is requested, but
            // only ErrorCode decides the outcome.
            if ((FOnFileInfoNeeded != null))
            {
                FTemporaryFileInfo.IncludedAttributes = 4;
                FOnFileInfoNeeded(this, Param, FTemporaryFileInfo, ref ErrorCode);
            }
            if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone))
            {
                SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, t.InternalObjectID,
                    "FTPSServer", "SBFTPSServer", "TElFTPSServer",
                    "ProcessCommandRnfr", "ErrorCode: " + SBStrUtils.__Global.IntToStr(ErrorCode));
            }
            if ((ErrorCode != 0))
            {
                t.SendCommandReply("RNFR", Param, t.VFSCodeToFTPCode(ErrorCode));
                return;
            }

            // These two fields are the state RNTO reads. A failing RNFR returns before this point,
            // so any source recorded by an earlier RNFR stays pending.
            FWasRNFR = true;
            FRenameFrom = Param;
            t.SendCommandReply("RNFR", Param, 350);
        }

        /// <summary>
        /// Finishes a rename by passing the pending source and the new name to
        /// FOnFileRenameRequest. It answers 503 when no RNFR is pending.
        /// </summary>
        protected internal virtual void ProcessCommandRnto(string Param)
        {
            TElFTPSServer t = this;
            if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone))
            {
                SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, t.InternalObjectID,
                    "FTPSServer", "SBFTPSServer", "TElFTPSServer",
                    "ProcessCommandRnto", "Param: " + Param);
            }
            if (!FAuthenticated)
            {
                t.SendCommandReply("RNTO", "", 530);
                return;
            }
            if (((Param != null) ? Param.Length : 0) == 0)
            {
                t.SendCommandReply("RNTO", "", 501);
                return;
            }
            // The 530 and 501 checks come before this one, so those replies leave a pending RNFR
            // in place for another RNTO.
            if (!FWasRNFR)
            {
                t.SendCommandReply("RNTO", "", 503);
                return;
            }
            // Without FOnFileRenameRequest, the non-zero start value makes the rename fail through
            // VFSCodeToFTPCode.
            Int32 ErrorCode = 104448;
            if ((FOnFileRenameRequest != null))
                FOnFileRenameRequest(this, FRenameFrom, Param, ref ErrorCode);
            if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone))
            {
                SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, t.InternalObjectID,
                    "FTPSServer", "SBFTPSServer", "TElFTPSServer",
                    "ProcessCommandRnto", "ErrorCode: " + SBStrUtils.__Global.IntToStr(ErrorCode));
            }
            if ((ErrorCode != 0))
                t.SendCommandReply("RNTO", Param, t.VFSCodeToFTPCode(ErrorCode));
            else
                t.SendCommandReply("RNTO", Param, 250);
            // The pending source is cleared after every attempt that got this far, whether it
            // succeeded or failed. A second RNTO without a new RNFR therefore gets 503.
            FWasRNFR = false;
            FRenameFrom = "";
        }

        protected internal virtual void ProcessCommandFeat(string Param)
        {
            TElFTPSServer t = this;
            if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone))
            {
                SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, t.InternalObjectID,
                    "FTPSServer", "SBFTPSServer", "TElFTPSServer",
                    "ProcessCommandFeat", "Param: " + Param);
            }
            // FEAT takes no argument, and any text after it gives 501.
            if (((Param != null) ? Param.Length : 0) > 0)
            {
                t.SendCommandReply("FEAT", "", 501);
                return;
            }
            string Reply;
            Reply = FMessageTable.GetMessage(211, "FEAT");
            // The reply layout is a first line "211-" plus the table message, then one feature per
            // line, each starting with a space, with the closing "211 END" line appended at the
            // end. The whole text is passed to SendReply with true.
            Reply = SBStrUtils.__Global.IntToStr(211) + "-" + Reply + "\r\n";
            Reply += " UTF8\r\n";
            // HOST, SIZE with MDTM, and REST STREAM are each listed only when the event those
            // commands rely on is assigned. UTF8, MLST and MLSD are always listed.
            if ((FOnHostRequest != null))
                Reply += " HOST\r\n";
            if ((FOnFileInfoNeeded != null))
                Reply += " SIZE\r\n MDTM\r\n";
            if ((FOnRestartTransferRequest != null))
                Reply += " REST STREAM\r\n";
            // Each MLST fact gets an asterisk when its bit is set in FMLSDFileAttributes. For
            // example, a value of 5 (bits 4 and 1) gives " MLST Type*,Size*,Modify,Create".
            Reply += " MLST ";
            if ((4 & FMLSDFileAttributes) != 0)
                Reply += "Type*,";
            else
                Reply += "Type,";
            if ((1 & FMLSDFileAttributes) != 0)
                Reply += "Size*,";
            else
                Reply += "Size,";
            if ((8 & FMLSDFileAttributes) != 0)
                Reply += "Modify*,";
            else
                Reply += "Modify,";
            if ((16 & FMLSDFileAttributes) != 0)
                Reply += "Create*";
            else
                Reply += "Create";
            Reply += "\r\n MLSD\r\n";
            // PBSZ and AUTH are listed only when bits 4 and 2 of FSecurityOptions are both set.
            // Bit 16 extends the AUTH line with ";SSL;TLS-C", bit 32 adds ";TLS-P" and bit 8 adds
            // a CCC line. With bits 2, 4, 16 and 32 set, the line reads " AUTH
            // TLS;SSL;TLS-C;TLS-P".
            if (((4 & FSecurityOptions) != 0)
                && ((2 & FSecurityOptions) != 0))
            {
                Reply += " PBSZ\r\n";
                Reply += " AUTH TLS";
                if ((16 & FSecurityOptions) != 0)
                    Reply += ";SSL;TLS-C";
                if ((32 & FSecurityOptions) != 0)
                    Reply += ";TLS-P";
                Reply += "\r\n";
                if ((8 & FSecurityOptions) != 0)
                    Reply += " CCC\r\n";
            }
            // PROT needs only bit 2. Bits 16 and 32 together give "PROT C;P;", either one alone
            // gives "PROT C" or "PROT P", and neither gives no PROT line.
            if ((2 & FSecurityOptions) != 0)
            {
                if ((16 & FSecurityOptions) != 0
                    && ((32 & FSecurityOptions) != 0))
                {
                    Reply += " PROT C;P;\r\n";
                }
                else
                {
                    if (((16 & FSecurityOptions) != 0))
                        Reply += " PROT C\r\n";
                    else
                    {
                        if (((32 & FSecurityOptions) != 0))
                            Reply += " PROT P\r\n";
                    }
                }
            }
            Reply = Reply + SBStrUtils.__Global.IntToStr(211) + " END\r\n";
            t.SendReply(211, Reply, "FEAT", true);
        }

        /// <summary>
        /// Splits the argument at its first space into an option and a value, uppercases both, and
        /// handles MLST and UTF8. Any other option, or a UTF8 value other than ON or OFF, gets 501.
        /// </summary>
        protected internal virtual void ProcessCommandOpts(string Param)
        {
            TElFTPSServer t = this;
            bool Proceed;
            string Option = null;
            string Value = null;
            string Msg = null;
            if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone))
            {
                SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, t.InternalObjectID,
                    "FTPSServer", "SBFTPSServer", "TElFTPSServer",
                    "ProcessCommandOpts", "Param: " + Param);
            }
            if (((Param != null) ? Param.Length : 0) == 0)
            {
                t.SendCommandReply("OPTS", "", 501);
                return;
            }
            int i;
            // The split happens at the first space only. "UTF8 ON" gives Option "UTF8" and Value
            // "ON", and "MLST type;size;" gives "MLST" and "type;size;".
            for (i = 0; i <= (((Param != null) ? Param.Length : 0) - 1); i++)
            {
                if (Param[i] == ' ')
                {
                    Option = SBStrUtils.__Global.StringSubstring(Param, 0, i - 0);
                    Value = SBStrUtils.__Global.StringSubstring(Param, i + 1, (((Param != null) ? Param.Length : 0) - i) - 1);
                    break;
                }
            }
            // With no space, Option stays null; with a leading space it is empty. Either way the
            // whole argument becomes the option with an empty value, so " UTF8 ON" is taken as one
            // option and rejected.
            if (((Option != null) ? Option.Length : 0) == 0)
            {
                Option = Param;
                Value = "";
            }
            // Uppercasing with the invariant culture makes both the option names and the values
            // case-insensitive.
            Option = Option.ToUpper(CultureInfo.InvariantCulture);
            Value = Value.ToUpper(CultureInfo.InvariantCulture);

            Proceed = false;

            if (SBStrUtils.__Global.CompareStr(Option, "MLST") == 0)
            {
                // MLST replaces the whole selection: the bits are cleared first and then set from
                // the value, so "OPTS MLST" with nothing after it clears every fact.
                FMLSDFileAttributes = 0;
                int k = 0;
                for (i = 0; i <= (((Value != null) ? Value.Length : 0) - 1); i++)
                {
                    // A fact name is matched when the ';' that ends it is reached, with k marking
                    // where the name starts. "TYPE;SIZE;" sets 4 and then 1, giving 5. Unknown
                    // names are skipped without an error.
                    if (Value[i] == ';')
                    {
                        Option = SBStrUtils.__Global.StringSubstring(Value, k, i - k);
                        if ((SBStrUtils.__Global.CompareStr(Option, "TYPE") == 0))
                            FMLSDFileAttributes = FMLSDFileAttributes | 4;
                        else if ((SBStrUtils.__Global.CompareStr(Option, "SIZE") == 0))
                        {
                            FMLSDFileAttributes = FMLSDFileAttributes | 1;
                        }
                        else if ((SBStrUtils.__Global.CompareStr(Option, "MODIFY") == 0))
                        {
                            FMLSDFileAttributes = FMLSDFileAttributes | 8;
                        }
                        else if ((SBStrUtils.__Global.CompareStr(Option, "CREATE") == 0))
                        {
                            FMLSDFileAttributes = FMLSDFileAttributes | 16;
                        }
                        else if ((SBStrUtils.__Global.CompareStr(Option, "UNIX.MODE") == 0))
                        {
                            FMLSDFileAttributes = FMLSDFileAttributes | 32;
                        }
                        k = i + 1;
                    }
                }
                // The reply lists the facts now selected in the fixed order Type, Size, Modify,
                // Create, UNIX.mode, whatever order the client sent them in.
                Msg = "MLST OPTS ";
                if ((FMLSDFileAttributes & 4) != 0)
                    Msg = Msg + "Type;";
                if ((FMLSDFileAttributes & 1) != 0)
                    Msg = Msg + "Size;";
                if ((FMLSDFileAttributes & 8) != 0)
                    Msg = Msg + "Modify;";
                if ((FMLSDFileAttributes & 16) != 0)
                    Msg = Msg + "Create;";
                if ((FMLSDFileAttributes & 32) != 0)
                    Msg = Msg + "UNIX.mode;";
                Proceed = true;
            }
            else if ((SBStrUtils.__Global.CompareStr(Option, "UTF8") == 0))
            {
                // Only ON and OFF are accepted. Any other value leaves Proceed false, giving 501
                // with FUseUTF8 unchanged.
                if ((SBStrUtils.__Global.CompareStr(Value, "ON") == 0))
                {
                    FUseUTF8 = true;
                    Proceed = true;
                    Msg = "OPTS UTF8 " + FMessageTable.GetMessage(200, "");
                }
                else if ((SBStrUtils.__Global.CompareStr(Value, "OFF") == 0))
                {
                    FUseUTF8 = false;
                    Proceed = true;
                    Msg = "OPTS UTF8 " + FMessageTable.GetMessage(200, "");
                }
            }

            if ((Proceed))
                t.SendReply(200, Msg, "OPTS", false);
            else
                t.SendCommandReply("OPTS", Param, 501);
        }

        /// <summary>
        /// Looks up help text for the named command, falls back to the general help text, prefixes
        /// "214-", fills in %code% and sends the result with true. HELP needs no login.
        /// </summary>
        protected internal virtual void ProcessCommandHelp(string Param)
        {
            TElFTPSServer t = this;
            if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone))
            {
                SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, t.InternalObjectID,
                    "FTPSServer", "SBFTPSServer", "TElFTPSServer",
                    "ProcessCommandHelp", "Param: " + Param);
            }
            // The lookup key is built from the uppercased argument, so "help stor" looks up "HELP
            // STOR". An empty result from the table falls back to the plain "HELP" entry.
            string HelpMessage = (((Param != null) ? Param.Length : 0) > 0) ?
                FMessageTable.GetMessage(214, "HELP " + Param.ToUpper(CultureInfo.InvariantCulture)) :
                "";
            if ((((HelpMessage != null) ? HelpMessage.Length : 0) == 0))
                HelpMessage = FMessageTable.GetMessage(214, "HELP");
            if ((SBDumper.__Global.Dumper() != null) && (SBDumper.__Global.Dumper().Level != TSBDumperDetailLevel.ddlNone))
            {
                SBDumper.__Global.Dumper().WriteString(TSBDumperDetailLevel.ddlDebug, t.InternalObjectID,
                    "FTPSServer", "SBFTPSServer", "TElFTPSServer",
                    "ProcessCommandHelp", "HelpMessage: " + HelpMessage);
            }
            // %code% is replaced after the prefix is added, so a template can embed 214 anywhere
            // in its text.
            HelpMessage = SBStrUtils.__Global.IntToStr(214) + "-" + HelpMessage;
            if ((SBStrUtils.__Global.StringIndexOf(HelpMessage, "%code%") >= 0))
                HelpMessage = HelpMessage.Replace("%code%", SBStrUtils.__Global.IntToStr(214));
            t.SendReply(214, HelpMessage, "HELP", true);
        }
    }
}
