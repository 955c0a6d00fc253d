/*
 * Wraps a TElSimpleFTPSClient kept in dek as a component whose actions each check that dek is
 * Active, call s with 0, a hook name and dek, run one client call, and route any exception through
 * BuildErrorMessage into LogHelper.d. The constructor builds dek, wires its SSL error, progress,
 * control-text, listing-line and file-operation events to the handlers here, and sets defaults.
 * Connect chooses plain, implicit or explicit TLS and a default port, then opens and logs in.
 * Transfers and existence or size queries run between PrepareTransfer and FinishTransfer. Bulk
 * transfers read mode fields set through the Set methods and path parts from SplitLocalPath or
 * SplitRemotePath, and events reach the owner through dej only when the owner implements
 * IFtpEventSink.
 */
using System;
using System.Collections;
using System.IO;

namespace FtpClientComponent
{

	[ComponentAttribute("FTPClient", 1025, "")]
    public partial class SimpleFtpClient : FtpComponentBase
    {
        #region Utilities

        /// <summary>
        /// Sends MLST for path into a fresh TElFTPFileInfo and answers true only when MLST returns
        /// true and the reported FileType equals 2. Any exception, whether from creating the info
        /// object, from MLST or from the release step, is caught and turns into false, so an
        /// unsupported MLST or a missing path reads the same as a non-match. The info object goes
        /// through ComHelper.J in the inner finally on every path out of the MLST call.
        /// </summary>
        protected bool IsDirectory(string path)
        {
            bool result;
            SBSimpleFTPS.TElFTPFileInfo FI;
            try
            {
                FI = new SBSimpleFTPS.TElFTPFileInfo();
                try
                {
                    // The && short-circuits, so FileType is read only after MLST has returned
                    // true.
                    result = dek.MLST(path, FI) && (FI.FileType == 2);
                }
                finally
                {
                    object released = FI;
                    ComHelper.J(ref released);
                    FI = (SBSimpleFTPS.TElFTPFileInfo)released;
                }
            }
            catch (Exception _)
            {
                result = false;
            }
            return result;
        }

        protected void SplitRemotePath(string path)
        {
			SimpleFtpClient __contextRef = this;
            // The checks run left to right and stop at the first hit, so the MLST round trip in
            // IsDirectory is only made for paths without wildcards.
            if ((SBStrUtils.__Global.StringIndexOf(path, '*') >= 0) || (SBStrUtils.__Global.StringIndexOf(path, '?') >= 0) || __contextRef.IsDirectory(path))
            {
                int iSlash = SBStrUtils.__Global.StringLastIndexOf(path, '/');
                if (iSlash >= 0)
                {
                    // iSlash + 1 keeps the trailing / in deu and leaves m without it; a path
                    // ending in / gives m "".
                    deu = SBStrUtils.__Global.StringSubstring(path, 0, iSlash + 1);
                    m = SBStrUtils.__Global.StringSubstring(path, iSlash + 1);
                }
                else
                {
                    deu = "";
                    m = path;
                }
            }
            else
            {
                deu = path;
                m = "*";
            }
        }

        /// <summary>
        /// Local counterpart of SplitRemotePath that fills deu and m for UploadFiles, using
        /// File.Exists on the local disk in place of the server query and backslash as the only
        /// separator. "C:\\data\\*.csv" gives deu "C:\\data\\" and m "*.csv". A path that takes the
        /// split branch but holds only forward slashes lands whole in m with deu "". A path with no
        /// wildcard that is not an existing file, such as a folder, stays whole in deu with m "*".
        /// </summary>
        protected void SplitLocalPath(string path)
        {
            if ((SBStrUtils.__Global.StringIndexOf(path, '*') >= 0) || (SBStrUtils.__Global.StringIndexOf(path, '?') >= 0) || File.Exists(path))
            {
                int iSlash = SBStrUtils.__Global.StringLastIndexOf(path, '\\');
                if (iSlash >= 0)
                {
                    deu = SBStrUtils.__Global.StringSubstring(path, 0, iSlash + 1);
                    m = SBStrUtils.__Global.StringSubstring(path, iSlash + 1);
                }
                else
                {
                    deu = "";
                    m = path;
                }
            }
            else
            {
                deu = path;
                m = "*";
            }
        }

		/// <summary>
		/// Turns the client's file-operation enum into the int handed to the sink; numeric values 0
		/// to 3 pass through unchanged. Any other value sets result to -1 and then calls
		/// ComHelper.YQ with code 18874369 and a message, so -1 is what returns if that call comes
		/// back.
		/// </summary>
		protected int ConvertFileOperation(SBSimpleFTPS.TSBFtpFileOperation operation)
		{
			int result;
			switch ((int)operation)
			{
				case 0:
					result = 0;
					break;
				case 1:
					result = 1;
					break;
				case 2:
					result = 2;
					break;
				case 3:
					result = 3;
					break;
				default:
					result = -1;
					ComHelper.YQ(18874369, "Unsupported file operation");
					break;
			}
			return result;
		}

        /// <summary>
        /// Resets per-transfer state before each transfer and each existence or size query: dkd
        /// goes to 0, djz is emptied, then q runs. Every caller invokes it after its argument and
        /// connection checks and pairs it with FinishTransfer in a finally block, so a rejected
        /// call never touches this state.
        /// </summary>
        protected void PrepareTransfer()
        {
			SimpleFtpClient __contextRef = this;
            dkd = 0;
            djz.Clear();
            __contextRef.q();
        }

        /// <summary>
        /// Counterpart of PrepareTransfer, calling l; it runs from the finally of each bracketed
        /// action whether the client call succeeded or threw.
        /// </summary>
        protected void FinishTransfer()
        {
			SimpleFtpClient __contextRef = this;
           	__contextRef.l();
        }

        /// <summary>
        /// Shared body of UploadFile and AppendFile. The append flag picks ftmAppendToEnd over
        /// ftmOverwrite, and des goes to dek as the offset. des is set back to -1 only after
        /// UploadFile returns, so when the upload throws, the offset set through SetResumeOffset
        /// stays in place for the next call.
        /// </summary>
        protected void UploadFileCore(string localFile, string remoteFile, bool append)
        {
            SimpleFtpClient __contextRef = this;
            if (SBStrUtils.__Global.StringIsEmpty(localFile))
                ComHelper.YQ(1048577, "Local filename is empty");
            if (SBStrUtils.__Global.StringIsEmpty(remoteFile))
                ComHelper.YQ(1048577, "The remote filename is empty");
            if (!dek.Active)
                ComHelper.YQ(1048579, "The client is not connected");
            __contextRef.PrepareTransfer();
            try
            {
                try
                {
                    // Same pattern as every action below: s receives 0, a hook name and dek right
                    // before the client call, inside the try, so an exception from s is routed
                    // like a transfer failure.
                    __contextRef.s(0, "FTPClient.BeforeUploadFile.FTPClient", dek);
                    if (append)
                        dek.UploadFile(localFile, remoteFile, SBTypes.TSBFileTransferMode.ftmAppendToEnd, des);
                    else
                        dek.UploadFile(localFile, remoteFile, SBTypes.TSBFileTransferMode.ftmOverwrite, des);
                    des = -1;
                }
                catch (Exception __exception)
                {
                    // The message gains a reply-code explanation when one applies, e.g. a 550
                    // reply turns it into "Failed to upload the file: Action not taken due to file
                    // access error".
                    LogHelper.d(__exception, __contextRef.BuildErrorMessage(__exception, "Failed to upload the file"));
                }
            }
            finally
            {

                __contextRef.FinishTransfer();
            }
        }

        /// <summary>
        /// Stream variant shared by UploadStream, AppendStream, UploadBytes and AppendBytes, with
        /// the same bracketing, mode choice and des handling as UploadFileCore. The stream gets a
        /// null-reference check instead of an empty-name check and is not released here;
        /// UploadBytes and AppendBytes pass their own temporary stream through ComHelper.J after
        /// this returns.
        /// </summary>
        protected void UploadStreamCore(System.IO.Stream localStream, string remoteFile, bool append)
        {
            SimpleFtpClient __contextRef = this;
            if (object.ReferenceEquals(localStream, null))
                ComHelper.YQ(1048577, "No local stream has been provided");
            if (SBStrUtils.__Global.StringIsEmpty(remoteFile))
                ComHelper.YQ(1048577, "The remote filename is empty");
            if (!dek.Active)
                ComHelper.YQ(1048579, "The client is not connected");
            __contextRef.PrepareTransfer();
            try
            {
                try
                {
                    __contextRef.s(0, "FTPClient.BeforeUploadStream.FTPClient", dek);
                    if (append)
                        dek.UploadStream(localStream, remoteFile, SBTypes.TSBFileTransferMode.ftmAppendToEnd, des);
                    else
                        dek.UploadStream(localStream, remoteFile, SBTypes.TSBFileTransferMode.ftmOverwrite, des);
                    des = -1;
                }
                catch (Exception __exception)
                {
                    LogHelper.d(__exception, __contextRef.BuildErrorMessage(__exception, "Failed to upload the file"));
                }
            }
            finally
            {
            
                __contextRef.FinishTransfer();
            }
        }

		/// <summary>
		/// Forwards certificate validation to the sink when one was supplied; with no sink, accept
		/// is left exactly as the caller filled it.
		/// </summary>
		protected override void OnCertificateValidate(string certificate, bool[] accept)
		{
			if (dej != null)
				dej.FireCertificateValidate(certificate, accept);
		}

        /// <summary>
        /// Forwards an external signing request to the sink; without a sink, signedData is left
        /// untouched.
        /// </summary>
        protected override void OnExternalSign(string operationId, string hashAlgorithm, string pars, string data, string[] signedData)
        {
            if (dej != null)
                dej.FireExternalSign(operationId, hashAlgorithm, pars, data, signedData);
        }

		/// <summary>
		/// This and the three getters below read running totals from dek and ignore sender, which
		/// lets them fit the CounterGetter delegate handed to dkb and det in the constructor.
		/// </summary>
		protected long GetTotalBytesSent(object sender)
        {
            return dek.TotalBytesSent;
        }

        protected long GetTotalBytesReceived(object sender)
        {
            return dek.TotalBytesReceived;
        }

        protected long GetTotalDataBytesSent(object sender)
        {
            return dek.TotalDataBytesSent;
        }

        protected long GetTotalDataBytesReceived(object sender)
        {
            return dek.TotalDataBytesReceived;
        }

        /// <summary>
        /// Appends each outgoing control line to the transcript in dew with a "&lt; " prefix and
        /// CRLF. A line starting with "PASS " is recorded as "&lt; PASS ************" instead; the
        /// match is case-sensitive, and the sink still receives the text as sent.
        /// </summary>
        protected void OnControlSend(object sender, string text)
        {
            if (SBStrUtils.__Global.StringStartsWith(text, "PASS "))
                dew = string.Concat(dew, "< PASS ************", "\r\n");
            else
                dew = string.Concat(dew, "< ", text, "\r\n");
            if (dej != null)
                dej.FireControlSend(text);
        }

        /// <summary>
        /// Prefixes every line of an incoming reply with "&gt; " in dew: the text "220-a\r\n220 b"
        /// is recorded as "&gt; 220-a\r\n&gt; 220 b\r\n". The sink gets the reply without the
        /// prefixes.
        /// </summary>
        protected void OnControlReceive(object sender, string text)
        {
            string newData = SBStrUtils.__Global.StringReplace(text, "\r\n", "\r\n> ");
            dew = string.Concat(dew, "> ", newData, "\r\n");
            if (dej != null)
                dej.FireControlReceive(text);
        }

        /// <summary>
        /// Records the failure before notifying: dem becomes 2 for fatal and 1 otherwise, and del
        /// becomes 1 for remote and 0 for local. These are the values GetErrorSeverity and
        /// GetErrorOrigin report afterwards, and the sink gets errorCode with an empty message.
        /// </summary>
        protected void OnSslError(object sender, int errorCode, bool fatal, bool remote)
        {
            if (fatal)
                dem = 2;
            else
                dem = 1;
            if (remote)
                del = 1;
            else
                del = 0;
            if (dej != null)
                dej.FireError(errorCode, "");
        }

        /// <summary>
        /// The ref flag cannot go to the sink directly, so cancel is turned into a bool array for
        /// FireProgress and rebuilt from that array afterwards; this is how a cancel set by the
        /// sink gets back to dek. With no sink, cancel keeps the value dek passed in.
        /// </summary>
        protected void OnProgress(object sender, long total, long current, ref bool cancel)
        {
            if (dej != null)
            {
                bool[] cancelRef = ComHelper.q(cancel);
                dej.FireProgress(total, current, cancelRef);
                cancel = ComHelper.PN(cancelRef);
            }
        }

        /// <summary>
        /// Passes each text line from the data channel to the sink, if any.
        /// </summary>
        protected void OnTextDataLine(object sender, string text)
        {
            if (dej != null)
                dej.FireTextDataLine(text);
        }

        /// <summary>
        /// Converts the operation with ConvertFileOperation and round-trips both skip and cancel
        /// through bool arrays, so the sink can skip one file or cancel the whole bulk transfer. An
        /// unknown operation value reaches ConvertFileOperation's default branch before the sink is
        /// called.
        /// </summary>
        protected void OnFileOperation(object sender, SBSimpleFTPS.TSBFtpFileOperation operation, string sourcePath, string destPath, ref bool skip, ref bool cancel)
        {
            SimpleFtpClient __contextRef = this;
            if (dej != null)
            {
                bool[] skipRef = ComHelper.q(skip);
                bool[] cancelRef = ComHelper.q(cancel);
                dej.FireFileOperation(__contextRef.ConvertFileOperation(operation), sourcePath, destPath, skipRef, cancelRef);
                skip = ComHelper.PN(skipRef);
                cancel = ComHelper.PN(cancelRef);
            }
        }

        /// <summary>
        /// Reports the outcome of one file of a bulk transfer to the sink with dek's errorCode and
        /// comment; only cancel comes back, since the file has already been handled.
        /// </summary>
        protected void OnFileOperationResult(object sender, SBSimpleFTPS.TSBFtpFileOperation operation, string sourcePath, string destPath, int errorCode, string comment, ref bool cancel)
        {
            SimpleFtpClient __contextRef = this;
            if (dej != null)
            {
                bool[] cancelRef = ComHelper.q(cancel);
                dej.FireFileOperationResult(__contextRef.ConvertFileOperation(operation), sourcePath, destPath, errorCode, comment, cancelRef);
                cancel = ComHelper.PN(cancelRef);
            }
        }

        /// <summary>
        /// Appends a short text to message only for an EElFTPSUnacceptedReplyError whose
        /// SupplErrorCode is one of the listed FTP reply codes; any other exception or code returns
        /// message unchanged. Example: code 425 with "Connection failed" gives "Connection failed:
        /// Server could not open data connection".
        /// </summary>
        protected string BuildErrorMessage(Exception error, string message)
        {
            string result = message;
            string additErrorMsg = "";
            if (error is SBSimpleFTPS.EElFTPSUnacceptedReplyError)
            {
                switch ((int)((SBSimpleFTPS.EElFTPSUnacceptedReplyError)(error)).SupplErrorCode)
                {
                    case 500:
                    case 501:
                        additErrorMsg = "Bad command syntax";
                        break;
                    case 502:
                    case 504:
                    case 202:
                        additErrorMsg = "Command not supported by the server";
                        break;
                    case 421:
                        additErrorMsg = "Service not available";
                        break;
                    case 425:
                        additErrorMsg = "Server could not open data connection";
                        break;
                    case 426:
                        additErrorMsg = "Transfer aborted";
                        break;
                    case 530:
                        additErrorMsg = "User not logged in";
                        break;
                    case 532:
                        additErrorMsg = "Need account for storing files";
                        break;
                    case 450:
                    case 550:
                        additErrorMsg = "Action not taken due to file access error";
                        break;
                }
            }
			string extraInfo = additErrorMsg;
			int extraLength;
			if (extraInfo != null)
				extraLength = extraInfo.Length;
			else
			{
				extraLength = 0;
			}
			// The ": " separator is added only when a text was found, so an unmatched code leaves
			// no trailing colon.
			if (extraLength > 0)
				result = string.Concat(result, ": ", additErrorMsg);
			return result;
		}

        #endregion

		/// <summary>
		/// Credential and mode accessors from here on pass values straight to and from dek without
		/// any check.
		/// </summary>
		public string GetUsername()
		{
			return dek.Username;
		}

		public void SetUsername(string value)
		{
			dek.Username = value;
		}

		public string GetPassword()
		{
			return dek.Password;
		}

		public void SetPassword(string value)
		{
			dek.Password = value;
		}

		public bool GetPassiveMode()
		{
			return dek.PassiveMode;
		}

		public void SetPassiveMode(bool value)
		{
			dek.PassiveMode = value;
		}

		/// <summary>
		/// dkb gets its byte getters in the constructor; GetCounters returns the same object.
		/// </summary>
		public CounterSet GetControlCounters()
		{
			return dkb;
		}

		/// <summary>
		/// det is built in the constructor and reports data-channel totals from dek.
		/// </summary>
		public CounterSet GetDataCounters()
		{
			return det;
		}

		/// <summary>
		/// Reports dek.TransferType as 0 or 1; any other value is reported as 1.
		/// </summary>
		public int GetTransferType()
		{
			switch (dek.TransferType)
			{
				case 0:
					return 0;
				case 1:
					return 1;
			}
			return 1;
		}

		/// <summary>
		/// Only 0 and 1 are stored; any other value goes to ComHelper.YQ with code 1048580 and
		/// dek.TransferType is not assigned.
		/// </summary>
		public void SetTransferType([ParameterHint("FtpTransferType")] int value)
		{
			switch (value)
			{
				case 0:
					dek.TransferType = 0;
					break;
				case 1:
					dek.TransferType = 1;
					break;
				default:
				{
					ComHelper.YQ(1048580, "Unsupported transfer type");
					break;
				}
			}
		}

		public bool GetEncryptDataChannel()
		{
			return dek.EncryptDataChannel;
		}

		public void SetEncryptDataChannel(bool value)
		{
			dek.EncryptDataChannel = value;
		}

		public bool GetAdjustPasvAddress()
		{
			return dek.AdjustPasvAddress;
		}

		public void SetAdjustPasvAddress(bool value)
		{
			dek.AdjustPasvAddress = value;
		}

		/// <summary>
		/// des is the offset given to the next single-file transfer; -1 is its resting value, set
		/// in the constructor and after each single-file transfer that returns without an
		/// exception.
		/// </summary>
		public long GetResumeOffset()
		{
			return des;
		}

		/// <summary>
		/// No range check; the value is used as is by the next UploadFile, UploadStream,
		/// AppendFile, AppendStream, DownloadFile, DownloadStream or DownloadBytes, and by the
		/// byte-array variants.
		/// </summary>
		public void SetResumeOffset(long value)
		{
			des = value;
		}

		public FtpListEntry GetLastEntry()
		{
			return j;
		}

		public bool IsActive()
		{
			return dek.Active;
		}

		/// <summary>
		/// del is written by OnSslError as 0 or 1.
		/// </summary>
		public int GetErrorOrigin()
		{
			return del;
		}

		/// <summary>
		/// Overwrites what OnSslError recorded; no range check.
		/// </summary>
		public void SetErrorOrigin([ParameterHint("ErrorOriginType")] int value)
		{
			del = value;
		}

		/// <summary>
		/// dem is written by OnSslError as 1 or 2.
		/// </summary>
		public int GetErrorSeverity()
		{
			return dem;
		}

		public void SetErrorSeverity([ParameterHint("ErrorSeverityType")] int value)
		{
			dem = value;
		}

		/// <summary>
		/// Reports the numeric value of den when it is 0 to 6 and 0 for anything else.
		/// </summary>
		public int GetFileTransferMode()
		{
			switch ((int)den)
			{
				case 0:
					return 0;
				case 1:
					return 1;
				case 2:
					return 2;
				case 3:
					return 3;
				case 4:
					return 4;
				case 5:
					return 5;
				case 6:
					return 6;
				default:
					return 0;
			}
		}

		/// <summary>
		/// Maps 0 to 6 onto the seven TSBFileTransferMode values in the order listed; other values
		/// go to ComHelper.YQ and leave den unchanged. den feeds only UploadFiles and
		/// DownloadFiles; the single-file methods use fixed overwrite or append modes.
		/// </summary>
		public void SetFileTransferMode([ParameterHint("FileTransferMode")] int value)
		{
			switch (value)
			{
				case 0:
					den = SBTypes.TSBFileTransferMode.ftmOverwrite;
					break;
				case 1:
					den = SBTypes.TSBFileTransferMode.ftmSkip;
					break;
				case 2:
					den = SBTypes.TSBFileTransferMode.ftmAppendToEnd;
					break;
				case 3:
					den = SBTypes.TSBFileTransferMode.ftmResume;
					break;
				case 4:
					den = SBTypes.TSBFileTransferMode.ftmOverwriteIfDiffSize;
					break;
				case 5:
					den = SBTypes.TSBFileTransferMode.ftmSaveWithNewName;
					break;
				case 6:
					den = SBTypes.TSBFileTransferMode.ftmRenameExistingTarget;
					break;
				default:
				{
					ComHelper.YQ(1048580, "Unsupported transfer mode");
					break;
				}
			}
		}

		/// <summary>
		/// Reports the numeric value of deo when it is 0 to 2 and 0 for anything else.
		/// </summary>
		public int GetFileCopyMode()
		{
			switch ((int)deo)
			{
				case 0:
					return 0;
				case 1:
					return 1;
				case 2:
					return 2;
				default:
					return 0;
			}
		}

		/// <summary>
		/// 0, 1 and 2 pick plain copy, copy with immediate delete and copy with delete on
		/// completion; deo feeds only UploadFiles and DownloadFiles.
		/// </summary>
		public void SetFileCopyMode([ParameterHint("FileCopyMode")] int value)
		{
			switch (value)
			{
				case 0:
					deo = SBTypes.TSBFileCopyMode.fcmCopy;
					break;
				case 1:
					deo = SBTypes.TSBFileCopyMode.fcmCopyAndDeleteImmediate;
					break;
				case 2:
					deo = SBTypes.TSBFileCopyMode.fcmCopyAndDeleteOnCompletion;
					break;
				default:
				{
					ComHelper.YQ(1048580, "Unsupported copy mode");
					break;
				}
			}
		}

		/// <summary>
		/// dep is handed to the bulk transfers as their timestamp flag.
		/// </summary>
		public bool GetPreserveTimestamps()
		{
			return dep;
		}

		public void SetPreserveTimestamps(bool value)
		{
			dep = value;
		}

		/// <summary>
		/// Reports the numeric value of deq when it is 0 to 2 and 0 for anything else.
		/// </summary>
		public int GetCaseConversion()
		{
			switch ((int)deq)
			{
				case 0:
					return 0;
				case 1:
					return 1;
				case 2:
					return 2;
				default:
					return 0;
			}
		}

		/// <summary>
		/// 0, 1 and 2 pick no conversion, lower case and upper case; deq is handed to the bulk
		/// transfers.
		/// </summary>
		public void SetCaseConversion([ParameterHint("CaseConversionType")] int value)
		{
			switch (value)
			{
				case 0:
					deq = SBTypes.TSBCaseConversion.sccNone;
					break;
				case 1:
					deq = SBTypes.TSBCaseConversion.sccLower;
					break;
				case 2:
					deq = SBTypes.TSBCaseConversion.sccUpper;
					break;
				default:
					ComHelper.YQ(1048580, "Unsupported case conversion");
					break;
			}
		}

		/// <summary>
		/// der is the last argument handed to UploadFiles and DownloadFiles on dek.
		/// </summary>
		public bool GetKeepLocalNames()
		{
			return der;
		}

		public void SetKeepLocalNames(bool value)
		{
			der = value;
		}

		/// <summary>
		/// The extension checks below are read-only views of dek's Ext...Supported flags; none has
		/// a setter.
		/// </summary>
		public bool IsMlstSupported()
		{
			return dek.ExtMLSTSupported;
		}

		public bool IsMdtmSupported()
		{
			return dek.ExtMDTMSupported;
		}

		public bool IsMfmtSupported()
		{
			return dek.ExtMFMTSupported;
		}

		public bool IsSizeSupported()
		{
			return dek.ExtSIZESupported;
		}

		public bool IsRestSupported()
		{
			return dek.ExtRESTSupported;
		}

		public bool IsXcrcSupported()
		{
			return dek.ExtXCRCSupported;
		}

		public bool IsXmd5Supported()
		{
			return dek.ExtXMD5Supported;
		}

		public bool IsXsha1Supported()
		{
			return dek.ExtXSHA1Supported;
		}

		public bool IsOptsUtf8Supported()
		{
			return dek.ExtOPTSUTF8Supported;
		}

		public bool IsHostSupported()
		{
			return dek.ExtHOSTSupported;
		}

		/// <summary>
		/// Returns dek's array directly, without the CloneArray step the setter uses.
		/// </summary>
		public byte[] GetLocalNewLine()
		{
			return dek.LocalNewLineConvention;
		}

		/// <summary>
		/// The value goes through SBUtils CloneArray before dek stores it.
		/// </summary>
		public void SetLocalNewLine(byte[] value)
		{
			dek.LocalNewLineConvention = SBUtils.__Global.CloneArray(value);
		}

		/// <summary>
		/// Reports dek.AuthCmd as 0 to 4, with anything else reported as 0.
		/// </summary>
		public int GetAuthCommand()
		{
			switch ((int)dek.AuthCmd)
			{
				case 0:
					return 0;
				case 1:
					return 1;
				case 2:
					return 2;
				case 3:
					return 3;
				case 4:
					return 4;
				default:
					return 0;
			}
		}

		/// <summary>
		/// Only 0 to 4 are stored; any other value goes to ComHelper.YQ with code 1048580 and
		/// dek.AuthCmd stays as it was.
		/// </summary>
		public void SetAuthCommand([ParameterHint("FtpAUTHCmd")] int value)
		{
			switch (value)
			{
				case 0:
					dek.AuthCmd = 0;
					break;
				case 1:
					dek.AuthCmd = 1;
					break;
				case 2:
					dek.AuthCmd = 2;
					break;
				case 3:
					dek.AuthCmd = 3;
					break;
				case 4:
					dek.AuthCmd = 4;
					break;
				default:
					ComHelper.YQ(1048580, "Unsupported auth command");
					break;
			}
		}

		public string GetAccountInfo()
		{
			return dek.AccountInfo;
		}

		public void SetAccountInfo(string value)
		{
			dek.AccountInfo = value;
		}

		public bool GetModeZ()
		{
			return dek.ModeZ;
		}

		public void SetModeZ(bool value)
		{
			dek.ModeZ = value;
		}

		/// <summary>
		/// Buffer sizes, timeouts, connection counts and the concurrent-download threshold below
		/// pass through to dek with no range check.
		/// </summary>
		public int GetFtpBufferSize()
		{
			return dek.FTPBufferSize;
		}

		public void SetFtpBufferSize(int value)
		{
			dek.FTPBufferSize = value;
		}

		public int GetFtpTextBufferSize()
		{
			return dek.FTPTextBufferSize;
		}

		public void SetFtpTextBufferSize(int value)
		{
			dek.FTPTextBufferSize = value;
		}

		public int GetListenTimeout()
		{
			return dek.ListenTimeout;
		}

		public void SetListenTimeout(int value)
		{
			dek.ListenTimeout = value;
		}

		public int GetTransferTimeout()
		{
			return dek.TransferTimeout;
		}

		public void SetTransferTimeout(int value)
		{
			dek.TransferTimeout = value;
		}

		public int GetConcurrentConnections()
		{
			return dek.ConcurrentConnections;
		}

		public void SetConcurrentConnections(int value)
		{
			dek.ConcurrentConnections = value;
		}

		public long GetMinSizeForConcurrentDownload()
		{
			return dek.MinSizeForConcurrentDownload;
		}

		public void SetMinSizeForConcurrentDownload(long value)
		{
			dek.MinSizeForConcurrentDownload = value;
		}

		public int GetOptions()
		{
			return dek.Options;
		}

		/// <summary>
		/// Keeps only the five low bits of value and drops the rest: 37 (32 + 4 + 1) stores 5. The
		/// result is built in a short before it is assigned to dek.Options.
		/// </summary>
		public void SetOptions(int value)
		{
			short tOptions = 0;
			if ((value & 1) != 0)
				tOptions |= 1;
			if ((value & 2) != 0)
				tOptions |= 2;
			if ((value & 4) != 0)
				tOptions |= 4;
			if ((value & 8) != 0)
				tOptions |= 8;
			if ((value & 16) != 0)
				tOptions |= 16;
			dek.Options = tOptions;
		}

		public bool GetUseProxyForDataChannel()
		{
			return dek.UseProxySettingsForDataChannel;
		}

		public void SetUseProxyForDataChannel(bool value)
		{
			dek.UseProxySettingsForDataChannel = value;
		}

		/// <summary>
		/// dev is stored and returned here and is set to "" by the constructor.
		/// </summary>
		public string GetCustomHost()
		{
			return dev;
		}

		public void SetCustomHost(string value)
		{
			dev = value;
		}

		public bool GetKeepAlive()
		{
			return e;
		}

		public void SetKeepAlive(bool value)
		{
			e = value;
		}

		/// <summary>
		/// dej is set only when owner implements IFtpEventSink; otherwise every handler in this
		/// class skips its sink call. dek is created and passed to E, then its events are wired to
		/// the handlers above before any default is set.
		/// </summary>
		public SimpleFtpClient(object owner, object context) : base(owner, context)
		{
            SimpleFtpClient __contextRef = this;
            if (owner is IFtpEventSink)
                dej = ((IFtpEventSink)(owner));
            dek = new SBSimpleFTPS.TElSimpleFTPSClient();
            __contextRef.E(dek);
			dek.OnSSLError += new SBUtils.TSBErrorEvent(OnSslError);
			dek.OnProgress += new SBTypes.TSBProgressEvent(OnProgress);
			dek.OnControlSendAsString += new SBSimpleFTPS.TSBFTPSTextDataAsStringEvent(OnControlSend);
			dek.OnControlReceiveAsString += new SBSimpleFTPS.TSBFTPSTextDataAsStringEvent(OnControlReceive);
			dek.OnTextDataLineAsString += new SBSimpleFTPS.TSBFTPSTextDataAsStringEvent(OnTextDataLine);
			dek.OnFileOperation += new SBSimpleFTPS.TSBFTPFileOperationEvent(OnFileOperation);
			dek.OnFileOperationResult += new SBSimpleFTPS.TSBFTPFileOperationResultEvent(OnFileOperationResult);
			// New clients start in passive mode with an encrypted data channel.
			dek.PassiveMode = true;
			dek.EncryptDataChannel = true;
			// dkb receives the control totals through FF and Fq; det is created here and gets the
			// data totals the same way.
			dkb.FF(new CounterGetter(GetTotalBytesSent));
			dkb.Fq(new CounterGetter(GetTotalBytesReceived));
			det = new CounterSet();
			det.FF(new CounterGetter(GetTotalDataBytesSent));
			det.Fq(new CounterGetter(GetTotalDataBytesReceived));
			// Bulk-transfer defaults: overwrite, plain copy, no timestamp flag, no case
			// conversion, der false.
			den = SBTypes.TSBFileTransferMode.ftmOverwrite;
			deo = SBTypes.TSBFileCopyMode.fcmCopy;
			dep = false;
			deq = SBTypes.TSBCaseConversion.sccNone;
			der = false;
			// des starts at -1, its resting value, and the strings start empty.
			des = -1;
			deu = "";
			m = "";
			dev = "";
			e = false;
			dew = "";
		}

		/// <summary>
		/// dek and det are each passed through ComHelper.J and the returned value stored back
		/// before base.ReleaseHandles runs.
		/// </summary>
		public override void ReleaseHandles()
		{
			object released = dek;
			ComHelper.J(ref released);
			dek = (SBSimpleFTPS.TElSimpleFTPSClient)released;
            released = det;
			ComHelper.J(ref released);
			det = (CounterSet)released;
			base.ReleaseHandles();
		}

		/// <summary>
		/// Requires a non-empty address and an inactive client. l(dek) and q run before any
		/// setting, then djv.v picks the TLS setup: 3 gives implicit SSLMode, 2 explicit, and 0, 1
		/// or any other value turn SSL off.
		/// </summary>
		[ActionAttribute("Connect")]
		public void Connect(string address, int port)
		{
			SimpleFtpClient __contextRef = this;
			if (SBStrUtils.__Global.StringIsEmpty(address))
				ComHelper.YQ(1048577, "No address specified");
			if (dek.Active)
				ComHelper.YQ(1048579, "The component is already connected");
			__contextRef.l(dek);
			__contextRef.q();
			switch (djv.v)
			{
				case 0:
					dek.UseSSL = false;
					break;
				case 1:
					dek.UseSSL = false;
					break;
				case 3:
					dek.UseSSL = true;
					dek.SSLMode = SBSSLCommon.TSBSSLMode.smImplicit;
					break;
				case 2:
					dek.UseSSL = true;
					dek.SSLMode = SBSSLCommon.TSBSSLMode.smExplicit;
					break;
				default:
					dek.UseSSL = false;
					break;
			}
			dek.Address = address;
			// Port 0 means a default: 990 when SSL is on and SSLMode's numeric value is 0,
			// otherwise 21, the well-known implicit-FTPS and FTP ports. Any other port, such as
			// 2121, is used as given.
			if (port == 0)
				if (dek.UseSSL)
					if ((int)dek.SSLMode == 0)
						dek.Port = 990;
					else
						dek.Port = 21;
				else
					dek.Port = 21;
			else
				dek.Port = port;
			// Clearing dew here makes the transcript cover only this connection attempt onwards.
			dew = "";
			try
			{
				try
				{
					// Order matters: Open, then counters take ControlConnectionInfo, then Login,
					// then djz is emptied; a Login failure leaves the connection open until the
					// catch closes it.
					__contextRef.s(0, "FTPClient.BeforeOpenConnection.FTPClient", dek);
					dek.Open();
					__contextRef.GetCounters().Mq(dek.ControlConnectionInfo);
					dek.Login();
					djz.Clear();
				}
				catch (Exception __exception)
				{
					// The message is built before dek.Close(true) is tried, and any error from
					// Close is swallowed, so the original exception is what reaches LogHelper.d.
					string newMessage = __contextRef.BuildErrorMessage(__exception, "Connection failed");
					try
					{
						dek.Close(true);
					}
					catch (Exception _)
					{
					}
					LogHelper.d(__exception, newMessage);
				}
			}
			finally
			{
				// Runs on success and failure alike: when djt.cl_ is 3, dek's web tunnel response
				// headers and body go to djt, and counters again take ControlConnectionInfo.
				if (djt.cl_ == 3)
				{
					djt.I(dek.WebTunnelResponseHeaders.Text);
					djt.f(dek.WebTunnelResponseBody);
				}
				__contextRef.GetCounters().Mq(dek.ControlConnectionInfo);
			}
		}

		/// <summary>
		/// Does nothing when the client is not Active, with no not-connected check unlike the other
		/// actions. Close gets e as its argument, and any error from it goes to LogHelper.d.
		/// </summary>
		[ActionAttribute("Disconnect")]
		public void Disconnect()
		{
            if (dek.Active)
			{
				try
				{
					dek.Close(e);
				}
				catch (Exception __exception)
				{
					LogHelper.d(__exception, "Disconnect failed");
				}
			}
		}

		/// <summary>
		/// Overwrites remoteFile with localFile, using des as offset.
		/// </summary>
		[ActionAttribute("UploadFile")]
		public void UploadFile(string localFile, string remoteFile)
		{
			SimpleFtpClient __contextRef = this;
			__contextRef.UploadFileCore(localFile, remoteFile, false);
		}

		/// <summary>
		/// Overwrites remoteFile with the stream's contents, using des as offset.
		/// </summary>
		[ActionAttribute("UploadStream")]
		public void UploadStream(System.IO.Stream localStream, string remoteFile)
		{
			SimpleFtpClient __contextRef = this;
			__contextRef.UploadStreamCore(localStream, remoteFile, false);
		}

		/// <summary>
		/// The stream from LogHelper.W(bytes) is uploaded in overwrite mode and then passed through
		/// ComHelper.J in finally, whether or not the upload threw.
		/// </summary>
		[ActionAttribute("UploadBytes")]
		public void UploadBytes(byte[] bytes, string remoteFile)
		{
			SimpleFtpClient __contextRef = this;
			System.IO.Stream datastream = LogHelper.W(bytes);
			try
			{
				__contextRef.UploadStreamCore(datastream, remoteFile, false);
			}
			finally
			{
				object released = datastream;
				ComHelper.J(ref released);
				datastream = (System.IO.Stream)released;
			}
		}

		/// <summary>
		/// Checks run before PrepareTransfer, while SplitLocalPath runs inside the bracket, so
		/// FinishTransfer still runs when File.Exists throws. The split parts and den, deo, dep,
		/// deq and der all go to dek.UploadFiles; des is neither passed nor reset.
		/// </summary>
		[ActionAttribute("UploadFiles")]
		public void UploadFiles(string localPath, string remoteDir)
		{
			SimpleFtpClient __contextRef = this;
			if (SBStrUtils.__Global.StringIsEmpty(localPath))
				ComHelper.YQ(1048577, "Local path is empty");
			if (SBStrUtils.__Global.StringIsEmpty(remoteDir))
				ComHelper.YQ(1048577, "The remote directory is empty");
			if (!dek.Active)
				ComHelper.YQ(1048579, "The client is not connected");
			__contextRef.PrepareTransfer();
			try
			{
				__contextRef.SplitLocalPath(localPath);
				try
				{
					__contextRef.s(0, "FTPClient.BeforeUploadFiles.FTPClient", dek);
					dek.UploadFiles(deu, m, remoteDir, den, deo, dep, deq, der);
				}
				catch (Exception __exception)
				{
					LogHelper.d(__exception, __contextRef.BuildErrorMessage(__exception, "Failed to upload the files"));
				}
			}
			finally
			{

				__contextRef.FinishTransfer();
			}
		}

		/// <summary>
		/// Same as UploadFile but appends to the end of remoteFile.
		/// </summary>
		[ActionAttribute("AppendFile")]
		public void AppendFile(string localFile, string remoteFile)
		{
			SimpleFtpClient __contextRef = this;
			__contextRef.UploadFileCore(localFile, remoteFile, true);
		}

		/// <summary>
		/// Same as UploadStream but appends to the end of remoteFile.
		/// </summary>
		[ActionAttribute("AppendStream")]
		public void AppendStream(System.IO.Stream localStream, string remoteFile)
		{
			SimpleFtpClient __contextRef = this;
			__contextRef.UploadStreamCore(localStream, remoteFile, true);
		}

		/// <summary>
		/// Byte-array append with the same stream handling as UploadBytes.
		/// </summary>
		[ActionAttribute("AppendBytes")]
		public void AppendBytes(byte[] bytes, string remoteFile)
		{
			SimpleFtpClient __contextRef = this;
			System.IO.Stream data = LogHelper.W(bytes);
			try
			{
				__contextRef.UploadStreamCore(data, remoteFile, true);
			}
			finally
			{
				object released = data;
				ComHelper.J(ref released);
				data = (System.IO.Stream)released;
			}
		}

		/// <summary>
		/// Always uses ftmOverwrite, not den, so the mode set through SetFileTransferMode has no
		/// effect here; des is the offset and is reset to -1 only when DownloadFile returns.
		/// </summary>
		[ActionAttribute("DownloadFile")]
		public void DownloadFile(string remoteFile, string localFile)
		{
			SimpleFtpClient __contextRef = this;
			if (SBStrUtils.__Global.StringIsEmpty(localFile))
				ComHelper.YQ(1048577, "Local filename is empty");
			if (SBStrUtils.__Global.StringIsEmpty(remoteFile))
				ComHelper.YQ(1048577, "The remote filename is empty");
			if (!dek.Active)
				ComHelper.YQ(1048579, "The client is not connected");
			__contextRef.PrepareTransfer();
			try
			{
				try
				{
					__contextRef.s(0, "FTPClient.BeforeDownloadFile.FTPClient", dek);
					dek.DownloadFile(remoteFile, localFile, SBTypes.TSBFileTransferMode.ftmOverwrite, des);
					des = -1;
				}
				catch (Exception __exception)
				{
					LogHelper.d(__exception, __contextRef.BuildErrorMessage(__exception, "Failed to download the file"));
				}
			}
			finally
			{
			
				__contextRef.FinishTransfer();
			}
		}

		/// <summary>
		/// Writes into the caller's stream without releasing it; it uses the same hook name as
		/// DownloadFile.
		/// </summary>
		[ActionAttribute("DownloadStream")]
		public void DownloadStream(string remoteFile, System.IO.Stream localStream)
		{
			SimpleFtpClient __contextRef = this;
			if (object.ReferenceEquals(localStream, null))
				ComHelper.YQ(1048577, "No local stream has been provided");
			if (SBStrUtils.__Global.StringIsEmpty(remoteFile))
				ComHelper.YQ(1048577, "The remote filename is empty");
			if (!dek.Active)
				ComHelper.YQ(1048579, "The client is not connected");
            __contextRef.PrepareTransfer();
            try
            {
                try
                {
                    __contextRef.s(0, "FTPClient.BeforeDownloadFile.FTPClient", dek);
                    dek.DownloadStream(remoteFile, localStream, SBTypes.TSBFileTransferMode.ftmOverwrite, des);
                    des = -1;
                }
                catch (Exception __exception)
                {
                    LogHelper.d(__exception, __contextRef.BuildErrorMessage(__exception, "Failed to download the file"));
                }
            }
            finally
            {
			
                __contextRef.FinishTransfer();
            }
		}

		/// <summary>
		/// Downloads into a MemoryStream, reads result from it with LogHelper.f, and only then
		/// resets des. If the download throws and LogHelper.d returns, result stays null. The
		/// memory stream goes through ComHelper.J before FinishTransfer, since the inner finally is
		/// nested inside the outer one.
		/// </summary>
		[ActionAttribute("DownloadBytes")]
		public byte[] DownloadBytes(string remoteFile)
		{
			SimpleFtpClient __contextRef = this;
			if (SBStrUtils.__Global.StringIsEmpty(remoteFile))
				ComHelper.YQ(1048577, "The remote filename is empty");
			if (!dek.Active)
				ComHelper.YQ(1048579, "The client is not connected");
			__contextRef.PrepareTransfer();
			System.IO.Stream data;
            byte[] result = default(byte[]);
            try
            {
                data = new System.IO.MemoryStream();
                try
                {
                    try
                    {
                        __contextRef.s(0, "FTPClient.BeforeDownloadFile.FTPClient", dek);
                        dek.DownloadStream(remoteFile, data, SBTypes.TSBFileTransferMode.ftmOverwrite, des);
                        result = LogHelper.f(data);
                        des = -1;
                    }
                    catch (Exception __exception)
                    {
                        LogHelper.d(__exception, __contextRef.BuildErrorMessage(__exception, "Failed to download the file"));
                    }
                }
                finally
                {
                    object released = data;
                    ComHelper.J(ref released);
                    data = (System.IO.Stream)released;
                }
            }
            finally
            {
        
                __contextRef.FinishTransfer();
            }
			return result;
		}

		/// <summary>
		/// SplitRemotePath runs inside the bracket and may send MLST, so that query happens after
		/// PrepareTransfer and an error from it falls through to FinishTransfer. des is neither
		/// passed nor reset.
		/// </summary>
		[ActionAttribute("DownloadFiles")]
		public void DownloadFiles(string remotePath, string localDir)
		{
			SimpleFtpClient __contextRef = this;
			if (SBStrUtils.__Global.StringIsEmpty(localDir))
				ComHelper.YQ(1048577, "Local directory name is empty");
			if (SBStrUtils.__Global.StringIsEmpty(remotePath))
				ComHelper.YQ(1048577, "The remote path is empty");
			if (!dek.Active)
				ComHelper.YQ(1048579, "The client is not connected");
			__contextRef.PrepareTransfer();
			try
			{
				__contextRef.SplitRemotePath(remotePath);
				try
				{
					__contextRef.s(0, "FTPClient.BeforeDownloadFiles.FTPClient", dek);
					dek.DownloadFiles(deu, m, localDir, den, deo, dep, deq, der);
				}
				catch (Exception __exception)
				{
					LogHelper.d(__exception, __contextRef.BuildErrorMessage(__exception, "Failed to download the files"));
				}
			}
			finally
			{
			
				__contextRef.FinishTransfer();
			}
		}

		/// <summary>
		/// Control-only commands like this one skip PrepareTransfer and FinishTransfer; remoteDir
		/// is not checked for empty.
		/// </summary>
		[ActionAttribute("ChangeDir")]
		public void ChangeDir(string remoteDir)
		{
			SimpleFtpClient __contextRef = this;
			if (!dek.Active)
				ComHelper.YQ(1048579, "The client is not connected");
			try
			{
				__contextRef.s(0, "FTPClient.BeforeChangeDir.FTPClient", dek);
				dek.Cwd(remoteDir);
			}
			catch (Exception __exception)
			{
				LogHelper.d(__exception, __contextRef.BuildErrorMessage(__exception, "Change directory operation failed"));
			}
		}

		/// <summary>
		/// Requires a non-empty name and an active client; no transfer bracket.
		/// </summary>
		[ActionAttribute("DeleteFile")]
		public void DeleteFile(string remoteFile)
		{
			SimpleFtpClient __contextRef = this;
			if (SBStrUtils.__Global.StringIsEmpty(remoteFile))
				ComHelper.YQ(1048577, "The remote filename is empty");
			if (!dek.Active)
				ComHelper.YQ(1048579, "The client is not connected");
			try
			{
				__contextRef.s(0, "FTPClient.BeforeDeleteFile.FTPClient", dek);
				dek.Delete(remoteFile);
			}
			catch (Exception __exception)
			{
				LogHelper.d(__exception, __contextRef.BuildErrorMessage(__exception, "Delete file operation failed"));
			}
		}

		/// <summary>
		/// Removes remoteDir through dek.RemoveDir with the usual checks.
		/// </summary>
		[ActionAttribute("DeleteDir")]
		public void DeleteDir(string remoteDir)
		{
			SimpleFtpClient __contextRef = this;
			if (SBStrUtils.__Global.StringIsEmpty(remoteDir))
				ComHelper.YQ(1048577, "The remote directory is empty");
			if (!dek.Active)
				ComHelper.YQ(1048579, "The client is not connected");
			try
			{
				__contextRef.s(0, "FTPClient.BeforeDeleteDir.FTPClient", dek);
				dek.RemoveDir(remoteDir);
			}
			catch (Exception __exception)
			{
				LogHelper.d(__exception, __contextRef.BuildErrorMessage(__exception, "Delete directory operation failed"));
			}
		}

		/// <summary>
		/// result keeps its default null when the query throws and LogHelper.d returns.
		/// </summary>
		[ActionAttribute("GetCurrentDir")]
		public string GetCurrentDir()
		{
			SimpleFtpClient __contextRef = this;
			if (!dek.Active)
				ComHelper.YQ(1048579, "The client is not connected");
			string result = default(string);
			try
			{
				__contextRef.s(0, "FTPClient.BeforeGetCurrentDir.FTPClient", dek);
				result = dek.GetCurrentDir();
			}
			catch (Exception __exception)
			{
				LogHelper.d(__exception, __contextRef.BuildErrorMessage(__exception, "Get current directory operation failed"));
			}
			return result;
		}

		/// <summary>
		/// Runs inside the transfer bracket; a failed query sets result to false before
		/// LogHelper.d, so when that call returns, an error reads the same as an absent directory.
		/// </summary>
		[ActionAttribute("DirExists")]
		public bool DirExists(string remoteDir)
		{
			SimpleFtpClient __contextRef = this;
			if (SBStrUtils.__Global.StringIsEmpty(remoteDir))
				ComHelper.YQ(1048577, "The remote directory is empty");
			if (!dek.Active)
				ComHelper.YQ(1048579, "The client is not connected");
			__contextRef.PrepareTransfer();
			bool result;
            try
            {
                try
                {
                    __contextRef.s(0, "FTPClient.BeforeDirExists.FTPClient", dek);
                    result = dek.DirectoryExists(remoteDir);
                }
                catch (Exception __exception)
                {
                    result = false;
                    LogHelper.d(__exception, __contextRef.BuildErrorMessage(__exception, "Directory exists operation failed"));
                }
            }
            finally
            {
			
                __contextRef.FinishTransfer();
            }
			return result;
		}

		/// <summary>
		/// Same shape as DirExists: false both for a missing file and for a query that failed and
		/// returned from LogHelper.d.
		/// </summary>
		[ActionAttribute("FileExists")]
		public bool FileExists(string remoteFile)
		{
			SimpleFtpClient __contextRef = this;
			if (SBStrUtils.__Global.StringIsEmpty(remoteFile))
				ComHelper.YQ(1048577, "The remote filename is empty");
			if (!dek.Active)
				ComHelper.YQ(1048579, "The client is not connected");
			__contextRef.PrepareTransfer();
			bool result;
            try
            {
                try
                {
                    __contextRef.s(0, "FTPClient.BeforeFileExists.FTPClient", dek);
                    result = dek.FileExists(remoteFile);
                }
                catch (Exception __exception)
                {
                    result = false;
                    LogHelper.d(__exception, __contextRef.BuildErrorMessage(__exception, "File exists operation failed"));
                }
            }
            finally
            {
			
                __contextRef.FinishTransfer();
            }
			return result;
		}

		/// <summary>
		/// Returns -1 when the SIZE query fails and LogHelper.d returns, which callers can tell
		/// apart from any real size of 0 or more.
		/// </summary>
		[ActionAttribute("GetFileSize")]
		public long GetFileSize(string remoteFile)
		{
			SimpleFtpClient __contextRef = this;
			if (SBStrUtils.__Global.StringIsEmpty(remoteFile))
				ComHelper.YQ(1048577, "The remote filename is empty");
			if (!dek.Active)
				ComHelper.YQ(1048579, "The client is not connected");
			__contextRef.PrepareTransfer();
			long result;
            try
            {
                try
                {
                    __contextRef.s(0, "FTPClient.BeforeGetFileSize.FTPClient", dek);
                    result = dek.GetFileSize(remoteFile);
                }
                catch (Exception __exception)
                {
                    result = -1;
                    LogHelper.d(__exception, __contextRef.BuildErrorMessage(__exception, "Get file size operation failed"));
                }
            }
            finally
            {
			
                __contextRef.FinishTransfer();
            }
			return result;
		}

		/// <summary>
		/// Lists the current directory (empty path, mask "*") and joins entry names with CRLF and
		/// no trailing separator: entries a, b and c give "a\r\nb\r\nc". An empty listing returns
		/// "".
		/// </summary>
		[ActionAttribute("ListDir")]
		public string ListDir(bool listFiles, bool listDirectories)
		{
			SimpleFtpClient __contextRef = this;
			string result = "";
			if (!dek.Active)
				ComHelper.YQ(1048579, "The client is not connected");
			__contextRef.PrepareTransfer();
			ArrayList FileInfo = new ArrayList();
			try
			{
                try
                {
                    __contextRef.s(0, "FTPClient.BeforeListDirectory.FTPClient", dek);
                    dek.ListDirectory("", FileInfo, "*", false, listFiles, listDirectories);
                    int lastIndex = FileInfo.Count - 1;
                    int index = 0;
                    // The guard skips the do-while for an empty list; nCount is the entry count
                    // and the loop stops once index reaches it.
                    if (index <= lastIndex)
                    {
                        int nCount;
                        nCount = lastIndex + 1;
                        do
                        {
                            SBSimpleFTPS.TElFTPFileInfo entry;
                            entry = FileInfo[index] as SBSimpleFTPS.TElFTPFileInfo;
                            result = string.Concat(result, entry.Name);
                            if (index < FileInfo.Count - 1)
                                result = string.Concat(result, "\r\n");
                            // With a sink present, each entry is copied into a new FtpListEntry
                            // stored in j, passed to FireListEntry as j.l(), and j goes through
                            // ComHelper.J in finally, so one throwing sink call does not skip that
                            // step.
                            if (dej != null)
                            {
                                j = new FtpListEntry(entry.Name, entry.Path, entry.Size, entry.FileType, entry.FileDate, entry.EntryFormat, entry.RawData);
                                try
                                {
                                    dej.FireListEntry(j.l());
                                }
                                finally
                                {
                                    object released = j;
                                    ComHelper.J(ref released);
                                    j = (FtpListEntry)released;
                                }
                            }
                            index++;
                        }
                        while (index != nCount);
                    }
                }
                catch (Exception __exception)
                {
                    LogHelper.d(__exception, __contextRef.BuildErrorMessage(__exception, "List directory operation failed"));
                }
            }
			finally
			{
                // The list is passed through ComHelper.J before FinishTransfer, on success and
                // failure alike.
                object releasedList = FileInfo;
				ComHelper.J(ref releasedList);
				FileInfo = (ArrayList)releasedList;
                __contextRef.FinishTransfer();
			}
			return result;
		}

		/// <summary>
		/// Creates remoteDir with the usual checks and no transfer bracket.
		/// </summary>
		[ActionAttribute("MakeDir")]
		public void MakeDir(string remoteDir)
		{
			SimpleFtpClient __contextRef = this;
			if (SBStrUtils.__Global.StringIsEmpty(remoteDir))
				ComHelper.YQ(1048577, "The remote directory is empty");
			if (!dek.Active)
				ComHelper.YQ(1048579, "The client is not connected");
			try
			{
				__contextRef.s(0, "FTPClient.BeforeMakeDir.FTPClient", dek);
				dek.MakeDir(remoteDir);
			}
			catch (Exception __exception)
			{
				LogHelper.d(__exception, __contextRef.BuildErrorMessage(__exception, "Make directory operation failed"));
			}
		}

		/// <summary>
		/// Calls dek.Abort outside the transfer bracket, so it does not reset dkd or djz.
		/// </summary>
		[ActionAttribute("Abort")]
		public void Abort()
		{
			SimpleFtpClient __contextRef = this;
			if (!dek.Active)
				ComHelper.YQ(1048579, "The client is not connected");
			try
			{
				__contextRef.s(0, "FTPClient.BeforeAbort.FTPClient", dek);
				dek.Abort();
			}
			catch (Exception __exception)
			{
				LogHelper.d(__exception, __contextRef.BuildErrorMessage(__exception, "Abort operation failed"));
			}
		}

		/// <summary>
		/// accountInfo is passed as is, with no empty check, unlike the stored AccountInfo property
		/// which dek keeps separately.
		/// </summary>
		[ActionAttribute("Acct")]
		public void Acct(string accountInfo)
		{
			SimpleFtpClient __contextRef = this;
			if (!dek.Active)
				ComHelper.YQ(1048579, "The client is not connected");
			try
			{
				__contextRef.s(0, "FTPClient.BeforeAcct.FTPClient", dek);
				dek.Acct(accountInfo);
			}
			catch (Exception __exception)
			{
				LogHelper.d(__exception, __contextRef.BuildErrorMessage(__exception, "Acct operation failed"));
			}
		}

		/// <summary>
		/// graceful is handed straight to dek.ClearCommandChannel.
		/// </summary>
		[ActionAttribute("ClearCommandChannel")]
		public void ClearCommandChannel(bool graceful)
		{
			SimpleFtpClient __contextRef = this;
			if (!dek.Active)
				ComHelper.YQ(1048579, "The client is not connected");
			try
			{
				__contextRef.s(0, "FTPClient.BeforeClearCommandChannel.FTPClient", dek);
				dek.ClearCommandChannel(graceful);
			}
			catch (Exception __exception)
			{
				LogHelper.d(__exception, __contextRef.BuildErrorMessage(__exception, "CCC operation failed"));
			}
		}

		/// <summary>
		/// Sends NOOP over the control connection with the usual checks.
		/// </summary>
		[ActionAttribute("Noop")]
		public void Noop()
		{
			SimpleFtpClient __contextRef = this;
			if (!dek.Active)
				ComHelper.YQ(1048579, "The client is not connected");
			try
			{
				__contextRef.s(0, "FTPClient.BeforeNoop.FTPClient", dek);
				dek.NOOP();
			}
			catch (Exception __exception)
			{
				LogHelper.d(__exception, __contextRef.BuildErrorMessage(__exception, "NOOP operation failed"));
			}
		}

		/// <summary>
		/// Both names must be non-empty before the connection check.
		/// </summary>
		[ActionAttribute("Rename")]
		public void RenameFile(string sourceFile, string destFile)
		{
			SimpleFtpClient __contextRef = this;
			if (SBStrUtils.__Global.StringIsEmpty(sourceFile))
				ComHelper.YQ(1048577, "The source filename is empty");
			if (SBStrUtils.__Global.StringIsEmpty(destFile))
				ComHelper.YQ(1048577, "The destination filename is not set");
			if (!dek.Active)
				ComHelper.YQ(1048579, "The client is not connected");
			try
			{
				__contextRef.s(0, "FTPClient.BeforeRenameFile.FTPClient", dek);
				dek.Rename(sourceFile, destFile);
			}
			catch (Exception __exception)
			{
				LogHelper.d(__exception, __contextRef.BuildErrorMessage(__exception, "Rename operation failed"));
			}
		}

		/// <summary>
		/// Returns the value of SendCmd, called with an empty short array; -1 is returned when it
		/// throws and LogHelper.d returns.
		/// </summary>
		[ActionAttribute("SendCommand")]
		public int SendCommand(string command)
		{
			SimpleFtpClient __contextRef = this;
			if (SBStrUtils.__Global.StringIsEmpty(command))
				ComHelper.YQ(1048577, "No command was supplied");
			if (!dek.Active)
				ComHelper.YQ(1048579, "The client is not connected");
			int result;
			try
			{
				__contextRef.s(0, "FTPClient.BeforeSendCommand.FTPClient", dek);
				result = dek.SendCmd(command, new short[0]);
			}
			catch (Exception __exception)
			{
				result = -1;
				LogHelper.d(__exception, __contextRef.BuildErrorMessage(__exception, "Operation failed"));
			}
			return result;
		}

		/// <summary>
		/// The Exposed properties below are thin wrappers over the Get/Set pairs above, so any
		/// validation lives in those methods.
		/// </summary>
		[Exposed]
		[ParameterHint("ErrorOriginType")]
		protected int ErrorOrigin
		{
			get
			{
				SimpleFtpClient __contextRef = this;
				return __contextRef.GetErrorOrigin();
			}
			set
			{
				SimpleFtpClient __contextRef = this;
				__contextRef.SetErrorOrigin(value);
			}
		}

		[Exposed]
		[ParameterHint("ErrorSeverityType")]
		protected int ErrorSeverity
		{
			get
			{
				SimpleFtpClient __contextRef = this;
				return __contextRef.GetErrorSeverity();
			}
			set
			{
				SimpleFtpClient __contextRef = this;
				__contextRef.SetErrorSeverity(value);
			}
		}

		[ParameterHint("FileTransferMode")]
		[Exposed]
		protected int FileTransferMode
		{
			get
			{
				SimpleFtpClient __contextRef = this;
				return __contextRef.GetFileTransferMode();
			}
			set
			{
				SimpleFtpClient __contextRef = this;
				__contextRef.SetFileTransferMode(value);
			}
		}

		[ParameterHint("FileCopyMode")]
		[Exposed]
		protected int FileCopyMode
		{
			get
			{
				SimpleFtpClient __contextRef = this;
				return __contextRef.GetFileCopyMode();
			}
			set
			{
				SimpleFtpClient __contextRef = this;
				__contextRef.SetFileCopyMode(value);
			}
		}

		[Exposed]
		protected bool PreserveTimestamps
		{
			get
			{
				SimpleFtpClient __contextRef = this;
				return __contextRef.GetPreserveTimestamps();
			}
			set
			{
				SimpleFtpClient __contextRef = this;
				__contextRef.SetPreserveTimestamps(value);
			}
		}

		[Exposed]
		[ParameterHint("CaseConversionType")]
		protected int CaseConversion
		{
			get
			{
				SimpleFtpClient __contextRef = this;
				return __contextRef.GetCaseConversion();
			}
			set
			{
				SimpleFtpClient __contextRef = this;
				__contextRef.SetCaseConversion(value);
			}
		}

		[Exposed]
		protected bool KeepLocalNames
		{
			get
			{
				SimpleFtpClient __contextRef = this;
				return __contextRef.GetKeepLocalNames();
			}
			set
			{
				SimpleFtpClient __contextRef = this;
				__contextRef.SetKeepLocalNames(value);
			}
		}

		/// <summary>
		/// The Supports... properties have getters only, matching the read-only Is...Supported
		/// methods.
		/// </summary>
		[Exposed]
		protected bool SupportsMlst
		{
			get
			{
				SimpleFtpClient __contextRef = this;
				return __contextRef.IsMlstSupported();
			}
		}

		[Exposed]
		protected bool SupportsMdtm
		{
			get
			{
				SimpleFtpClient __contextRef = this;
				return __contextRef.IsMdtmSupported();
			}
		}

		[Exposed]
		protected bool SupportsMfmt
		{
			get
			{
				SimpleFtpClient __contextRef = this;
				return __contextRef.IsMfmtSupported();
			}
		}

		[Exposed]
		protected bool SupportsSize
		{
			get
			{
				SimpleFtpClient __contextRef = this;
				return __contextRef.IsSizeSupported();
			}
		}

		[Exposed]
		protected bool SupportsRest
		{
			get
			{
				SimpleFtpClient __contextRef = this;
				return __contextRef.IsRestSupported();
			}
		}

		[Exposed]
		protected bool SupportsXcrc
		{
			get
			{
				SimpleFtpClient __contextRef = this;
				return __contextRef.IsXcrcSupported();
			}
		}

		[Exposed]
		protected bool SupportsXmd5
		{
			get
			{
				SimpleFtpClient __contextRef = this;
				return __contextRef.IsXmd5Supported();
			}
		}

		[Exposed]
		protected bool SupportsXsha1
		{
			get
			{
				SimpleFtpClient __contextRef = this;
				return __contextRef.IsXsha1Supported();
			}
		}

		[Exposed]
		protected bool SupportsOptsUtf8
		{
			get
			{
				SimpleFtpClient __contextRef = this;
				return __contextRef.IsOptsUtf8Supported();
			}
		}

		[Exposed]
		protected bool SupportsHost
		{
			get
			{
				SimpleFtpClient __contextRef = this;
				return __contextRef.IsHostSupported();
			}
		}

		[Exposed]
		protected byte[] LocalNewLine
		{
			get
			{
				SimpleFtpClient __contextRef = this;
				return __contextRef.GetLocalNewLine();
			}
			set
			{
				SimpleFtpClient __contextRef = this;
				__contextRef.SetLocalNewLine(value);
			}
		}

		[ParameterHint("FtpAUTHCmd")]
		[Exposed]
		protected int AuthCommand
		{
			get
			{
				SimpleFtpClient __contextRef = this;
				return __contextRef.GetAuthCommand();
			}
			set
			{
				SimpleFtpClient __contextRef = this;
				__contextRef.SetAuthCommand(value);
			}
		}

		[Exposed]
		protected string AccountInfo
		{
			get
			{
				SimpleFtpClient __contextRef = this;
				return __contextRef.GetAccountInfo();
			}
			set
			{
				SimpleFtpClient __contextRef = this;
				__contextRef.SetAccountInfo(value);
			}
		}

		[Exposed]
		protected bool ModeZ
		{
			get
			{
				SimpleFtpClient __contextRef = this;
				return __contextRef.GetModeZ();
			}
			set
			{
				SimpleFtpClient __contextRef = this;
				__contextRef.SetModeZ(value);
			}
		}

		[Exposed]
		protected int FtpBufferSize
		{
			get
			{
				SimpleFtpClient __contextRef = this;
				return __contextRef.GetFtpBufferSize();
			}
			set
			{
				SimpleFtpClient __contextRef = this;
				__contextRef.SetFtpBufferSize(value);
			}
		}

		[Exposed]
		protected int FtpTextBufferSize
		{
			get
			{
				SimpleFtpClient __contextRef = this;
				return __contextRef.GetFtpTextBufferSize();
			}
			set
			{
				SimpleFtpClient __contextRef = this;
				__contextRef.SetFtpTextBufferSize(value);
			}
		}

		[Exposed]
		protected int ListenTimeout
		{
			get
			{
				SimpleFtpClient __contextRef = this;
				return __contextRef.GetListenTimeout();
			}
			set
			{
				SimpleFtpClient __contextRef = this;
				__contextRef.SetListenTimeout(value);
			}
		}

		[Exposed]
		protected int TransferTimeout
		{
			get
			{
				SimpleFtpClient __contextRef = this;
				return __contextRef.GetTransferTimeout();
			}
			set
			{
				SimpleFtpClient __contextRef = this;
				__contextRef.SetTransferTimeout(value);
			}
		}

		[Exposed]
		protected int ConcurrentConnections
		{
			get
			{
				SimpleFtpClient __contextRef = this;
				return __contextRef.GetConcurrentConnections();
			}
			set
			{
				SimpleFtpClient __contextRef = this;
				__contextRef.SetConcurrentConnections(value);
			}
		}

		[Exposed]
		protected long MinSizeForConcurrentDownload
		{
			get
			{
				SimpleFtpClient __contextRef = this;
				return __contextRef.GetMinSizeForConcurrentDownload();
			}
			set
			{
				SimpleFtpClient __contextRef = this;
				__contextRef.SetMinSizeForConcurrentDownload(value);
			}
		}

		[Exposed]
		protected int Options
		{
			get
			{
				SimpleFtpClient __contextRef = this;
				return __contextRef.GetOptions();
			}
			set
			{
				SimpleFtpClient __contextRef = this;
				__contextRef.SetOptions(value);
			}
		}

		[Exposed]
		protected bool UseProxyForDataChannel
		{
			get
			{
				SimpleFtpClient __contextRef = this;
				return __contextRef.GetUseProxyForDataChannel();
			}
			set
			{
				SimpleFtpClient __contextRef = this;
				__contextRef.SetUseProxyForDataChannel(value);
			}
		}

		[Exposed]
		protected string CustomHost
		{
			get
			{
				SimpleFtpClient __contextRef = this;
				return __contextRef.GetCustomHost();
			}
			set
			{
				SimpleFtpClient __contextRef = this;
				__contextRef.SetCustomHost(value);
			}
		}

		[Exposed]
		protected bool KeepAlive
		{
			get
			{
				SimpleFtpClient __contextRef = this;
				return __contextRef.GetKeepAlive();
			}
			set
			{
				SimpleFtpClient __contextRef = this;
				__contextRef.SetKeepAlive(value);
			}
		}

		/// <summary>
		/// Returns the control counters from dkb; Connect uses this object for its Mq calls.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public CounterSet GetCounters()
		{
			SimpleFtpClient __contextRef = this;
			return __contextRef.GetControlCounters();
		}

		/// <summary>
		/// Public wrapper over GetTransferType and SetTransferType; only 0 and 1 are accepted when
		/// set.
		/// </summary>
		[ParameterHint("FtpTransferType")]
		public int DataTransferType
		{
			get
			{
				SimpleFtpClient __contextRef = this;
				return __contextRef.GetTransferType();
			}
			set
			{
				SimpleFtpClient __contextRef = this;
				__contextRef.SetTransferType(value);
			}
		}

        /// <summary>
        /// Returns the static P of SimpleFtpClientFactory, which its static constructor assigns.
        /// </summary>
        public override ComponentInfo GetComponentInfo() => SimpleFtpClient.SimpleFtpClientFactory.P;

        public partial class SimpleFtpClientFactory : FtpComponentBase.HT
        {
            /// <summary>
            /// Parameterless so the type can be created without arguments; the static constructor
            /// below uses it.
            /// </summary>
            public SimpleFtpClientFactory()
            {
            }


            /// <summary>
            /// Reports SimpleFtpClient as the type this factory builds.
            /// </summary>
            public override Type GetObjectType()
            {
                return typeof(SimpleFtpClient);
            }

            /// <summary>
            /// Runs once, before first use of the factory type, and stores a new factory in P.
            /// </summary>
            static SimpleFtpClientFactory()
            {
                P = new SimpleFtpClient.SimpleFtpClientFactory();
            }


            /// <summary>
            /// Each call builds a separate SimpleFtpClient with its own dek, wired to owner as sink
            /// when owner implements IFtpEventSink.
            /// </summary>
            public override object CreateInstance(object owner, object context)
            {
                return new SimpleFtpClient(owner, context);
            }


            /// <summary>
            /// Adds nothing beyond the base reset.
            /// </summary>
            public override void ResetState()
            {
                base.ResetState();
            }


            /// <summary>
            /// Adds nothing beyond the base shutdown.
            /// </summary>
            public override void ShutdownState()
            {
                base.ShutdownState();
            }
        }
	}
}
