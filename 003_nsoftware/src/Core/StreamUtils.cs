/*
 * Static helpers that move bytes between files, streams and arrays, and that translate numeric
 * codes from one scheme to another. The file and memory openers feed ReadAllBytes. LoadInputData
 * and SaveStreamData build on it to read input from at most one of a file name, a stream or an
 * array, and to send output to a file, a caller's stream or a returned array. The mapping methods
 * are plain switch tables, and several come in pairs that translate one way and back. The Throw
 * methods wrap an exception in SecureBlackboxErrorBase with a resolved code.
 */
using System;
using System.IO;

namespace Core
{
    public class StreamUtils
    {
        /// <summary>
        /// Opens an existing file for reading. FileMode.Open throws if the file is missing, and
        /// FileShare.Read lets other readers open the file at the same time while writers are
        /// refused.
        /// </summary>
        public static Stream OpenReadStream(string fileName)
        {
            Stream stream = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read);
            return stream;
        }

        /// <summary>
        /// FileMode.Create makes the file, or truncates an existing one to zero length, so any
        /// earlier content is lost once this returns.
        /// </summary>
        public static Stream CreateWriteStream(string fileName)
        {
            Stream stream = new FileStream(fileName, FileMode.Create, FileAccess.Write, FileShare.Read);
            return stream;
        }

        /// <summary>
        /// Works like CreateWriteStream, truncating or creating the file, but the stream can also
        /// be read back, for example after rewinding it.
        /// </summary>
        public static Stream CreateReadWriteStream(string fileName)
        {
            Stream stream = new FileStream(fileName, FileMode.Create, FileAccess.ReadWrite, FileShare.Read);
            return stream;
        }

        /// <summary>
        /// Unlike CreateReadWriteStream, the file must already exist and its content is kept. The
        /// stream starts at position 0, so writes overwrite from the start.
        /// </summary>
        public static Stream OpenExistingReadWriteStream(string fileName)
        {
            Stream stream = new FileStream(fileName, FileMode.Open, FileAccess.ReadWrite, FileShare.Read);
            return stream;
        }

        /// <summary>
        /// Copies the slice buffer[offset..offset+count) into a new, growable MemoryStream.
        /// Position is rewound to 0 so a reader sees the slice from its first byte. For example,
        /// offset 2 and count 3 on a 10-byte array give a 3-byte stream.
        /// </summary>
        public static Stream CreateMemoryStreamRange(byte[] buffer, int offset, int count)
        {
            Stream stream;
            stream = new MemoryStream();
            stream.Write(buffer, offset, count);
            stream.Position = 0;
            return stream;
        }

        /// <summary>
        /// A null buffer gives an empty stream instead of an exception. The bytes are copied into
        /// the stream, so later changes to the array do not reach it.
        /// </summary>
        public static Stream CreateMemoryStream(byte[] buffer)
        {
            Stream stream;
            stream = new MemoryStream();
            if (buffer != null)
            {
                stream.Write(buffer, 0, buffer.Length);
            }
            stream.Position = 0;
            return stream;
        }

        public static Stream WrapBytesAsStream(byte[] buffer)
        {
            Stream stream = CreateMemoryStream(buffer);
            return stream;
        }

        /// <summary>
        /// Reads the whole of a stream into a new array sized from stream.Length. It rewinds to
        /// position 0 first, so the stream must support seeking and Length. Any earlier read
        /// position is ignored and is lost afterwards. A null stream yields
        /// ValueUtilities.EmptyBytes().
        /// </summary>
        public static byte[] ReadAllBytes(Stream stream)
        {
            byte[] result;
            result = null;
            if (stream == null)
            {
                return ValueUtilities.EmptyBytes();
            }

            stream.Position = 0;
            // Length is cast to int, so this sizing step relies on the stream being smaller than
            // int.MaxValue bytes.
            result = ValueUtilities.ResizeBytes(result, (int)stream.Length);
            if ((result != null ? result.Length : 0) > 0)
            {
                // Read is called repeatedly until the buffer is full or the stream returns no more
                // data, since a single call may return fewer bytes than asked.
                int total = 0;
                int read;
                while (total < result.Length && (read = stream.Read(result, total, result.Length - total)) > 0)
                {
                    total += read;
                }
            }

            return result;
        }

        public static byte[] ReadStreamToBytes(Stream stream)
        {
            byte[] result = ReadAllBytes(stream);
            return result;
        }

        /// <summary>
        /// The stream is opened here and released in the finally block, so the file handle is freed
        /// even if reading throws.
        /// </summary>
        public static byte[] ReadFileBytes(string fileName)
        {
            Stream stream;
            stream = OpenReadStream(fileName);
            try
            {
                return ReadAllBytes(stream);
            }
            finally
            {
                object holder = stream;
                ValueUtilities.DisposeAndNull(ref holder);
                stream = (Stream)holder;
            }
        }

        /// <summary>
        /// Chooses one input source and returns its bytes. When required is true and no file name,
        /// stream or non-empty data is given, it is rejected first. Two sources at once are
        /// rejected next, then a named file that does not exist. Only then is one source read, with
        /// the file name taking priority over the stream and the stream over data. When nothing is
        /// given and required is false, the result comes from CloneBytes(data).
        /// </summary>
        public static byte[] LoadInputData(byte[] data, string fileName, Stream stream, string dataName, bool required)
        {
            Stream fileStream;
            byte[] result;
            if (required && ValueUtilities.IsNullOrEmptyString(fileName) && stream == null && (data != null ? data.Length : 0) == 0)
            {
                ValueUtilities.ThrowWithCode(1048578, "Neither data filename nor a data stream have been provided");
            }

            // Covers every pair of sources: a file name with a stream or with data, and a stream
            // with data. An empty data array does not count as a source, so a file name together
            // with a zero-length array passes.
            if ((!ValueUtilities.IsNullOrEmptyString(fileName) && (stream != null || (data != null ? data.Length : 0) > 0)) || (stream != null && (data != null ? data.Length : 0) > 0))
            {
                ValueUtilities.ThrowWithCode(1048578, "Either data filename or data stream should be specified, but not both");
            }

            // Checked ahead of OpenReadStream so that a missing file is reported with its own code
            // and not as a FileStream exception.
            if (!ValueUtilities.IsNullOrEmptyString(fileName) && !File.Exists(fileName))
            {
                ValueUtilities.ThrowWithCode(28311554, "Data file does not exist");
            }

            if (!ValueUtilities.IsNullOrEmptyString(fileName))
            {
                fileStream = OpenReadStream(fileName);
                try
                {
                    result = ReadAllBytes(fileStream);
                }
                finally
                {
                    object holder = fileStream;
                    ValueUtilities.DisposeAndNull(ref holder);
                    fileStream = (Stream)holder;
                }
            }
            else if (IsNotNull(stream))
            {
                // The caller keeps ownership of this stream and it is not disposed here.
                // ReadAllBytes does move its position, first to 0 and then to the end.
                result = ReadAllBytes(stream);
            }
            else
            {
                // Data is cloned so that the caller and the result never share one array.
                result = ValueUtilities.CloneBytes(data);
            }

            return result;
        }

        /// <summary>
        /// Sends the content of source to a file, to a caller's stream, or back as the return
        /// value. The return value holds data only when neither fileName nor output is set. In the
        /// other two cases it stays empty. A null source counts as size 0.
        /// </summary>
        public static byte[] SaveStreamData(Stream source, string fileName, Stream output, string outputName)
        {
            Stream fileStream;
            long size;
            byte[] result;
            result = ValueUtilities.EmptyBytes();
            if (!ValueUtilities.IsNullOrEmptyString(fileName) && !(output == null))
            {
                ValueUtilities.ThrowWithCode(1048578, "Either output filename or output stream should be specified, but not both");
            }

            if (IsNotNull(source))
            {
                size = SBStreams.__Global.StreamSize(source);
            }
            else
            {
                size = 0;
            }

            if (!ValueUtilities.IsNullOrEmptyString(fileName))
            {
                // The file is created or truncated even when size is 0, so an empty source still
                // leaves an empty file on disk.
                fileStream = CreateWriteStream(fileName);
                try
                {
                    if (size > 0)
                    {
                        // Copies size bytes from offset 0 of source. The file stream is disposed
                        // in the finally block, while the caller's output stream in the branch
                        // below is left open.
                        SBStreams.__Global.CopyStream(source, fileStream, 0, size, false);
                    }
                }
                finally
                {
                    object holder = fileStream;
                    ValueUtilities.DisposeAndNull(ref holder);
                    fileStream = (Stream)holder;
                }
            }
            else if (IsNotNull(output))
            {
                if (size > 0)
                {
                    SBStreams.__Global.CopyStream(source, output, 0, size, true);
                }
            }
            else if (size > 0)
            {
                // Only reached when no destination is given and there is data. ReadAllBytes
                // rewinds source and reads it in full.
                result = ReadAllBytes(source);
            }

            return result;
        }

        /// <summary>
        /// The byte-array form of SaveStreamData. Null and empty data are treated alike. A file is
        /// still created or truncated, output receives nothing, and the returned clone is whatever
        /// CloneBytes gives for that input.
        /// </summary>
        public static byte[] SaveBytesData(byte[] data, string fileName, Stream output, string outputName)
        {
            Stream fileStream;
            byte[] result;
            result = ValueUtilities.EmptyBytes();
            if (!ValueUtilities.IsNullOrEmptyString(fileName) && !(output == null))
            {
                ValueUtilities.ThrowWithCode(1048578, "Either output filename or output stream should be specified, but not both");
            }

            if (!ValueUtilities.IsNullOrEmptyString(fileName))
            {
                fileStream = CreateWriteStream(fileName);
                try
                {
                    if ((data != null ? data.Length : 0) > 0)
                    {
                        fileStream.Write(data, 0, data != null ? data.Length : 0);
                    }
                }
                finally
                {
                    object holder = fileStream;
                    ValueUtilities.DisposeAndNull(ref holder);
                    fileStream = (Stream)holder;
                }
            }
            else if (IsNotNull(output))
            {
                if ((data != null ? data.Length : 0) > 0)
                {
                    // Writes at the output stream's current position. The stream is neither
                    // rewound nor flushed, nor is it closed.
                    output.Write(data, 0, data != null ? data.Length : 0);
                }
            }
            else
            {
                result = ValueUtilities.CloneBytes(data);
            }

            return result;
        }

        /// <summary>
        /// Keeps 2 and 3 unchanged and folds every other value to 1. For example, 0 maps to 1 and 7
        /// maps to 1.
        /// </summary>
        public static int NormalizeMode(int mode)
        {
            int result;
            switch (mode)
            {
                case 2:
                    result = 2;
                    break;
                case 3:
                    result = 3;
                    break;
                default:
                    result = 1;
                    break;
            }

            return result;
        }

        /// <summary>
        /// Uses the same table as NormalizeMode: 2 and 3 are kept, and anything else becomes 1.
        /// </summary>
        public static int NormalizeFlag(int flag)
        {
            int result;
            switch (flag)
            {
                case 2:
                    result = 2;
                    break;
                case 3:
                    result = 3;
                    break;
                default:
                    result = 1;
                    break;
            }

            return result;
        }

        /// <summary>
        /// Maps to a category from 1 to 7. 0 gives 1, 2 and 10 give 2, 3 gives 3, 12 gives 4, 20
        /// and 23 give 6, 1 gives 7, and anything else gives 5. Because two inputs share some
        /// categories, the round trip through MapFromErrorCategory is lossy: 10 returns as 2 and 20
        /// returns as 23.
        /// </summary>
        public static int MapErrorCategory(int value)
        {
            int result;
            switch (value)
            {
                case 0:
                    result = 1;
                    break;
                case 2:
                case 10:
                    result = 2;
                    break;
                case 12:
                    result = 4;
                    break;
                case 3:
                    result = 3;
                    break;
                case 20:
                case 23:
                    result = 6;
                    break;
                case 1:
                    result = 7;
                    break;
                default:
                    result = 5;
                    break;
            }

            return result;
        }

        /// <summary>
        /// Reverses MapErrorCategory for categories 1 to 7. Category 5 yields 8, and an unknown
        /// category yields 4. For example, MapErrorCategory(12) is 4 and MapFromErrorCategory(4) is
        /// 12.
        /// </summary>
        public static int MapFromErrorCategory(int category)
        {
            int result;
            switch (category)
            {
                case 1:
                    result = 0;
                    break;
                case 2:
                    result = 2;
                    break;
                case 3:
                    result = 3;
                    break;
                case 4:
                    result = 12;
                    break;
                case 5:
                    result = 8;
                    break;
                case 6:
                    result = 23;
                    break;
                case 7:
                    result = 1;
                    break;
                default:
                    result = 4;
                    break;
            }

            return result;
        }

        /// <summary>
        /// Covers the same 1 to 7 range that MapErrorCategory produces. Code 1 and any unknown code
        /// both give an empty string, so callers cannot tell them apart by text.
        /// </summary>
        public static string GetErrorDescription(int code)
        {
            string result;
            switch (code)
            {
                case 1:
                    result = "";
                    break;
                case 2:
                    result = "No such file";
                    break;
                case 3:
                    result = "Access denied";
                    break;
                case 4:
                    result = "Write protect";
                    break;
                case 5:
                    result = "Unsupported";
                    break;
                case 6:
                    result = "Invalid parameter";
                    break;
                case 7:
                    result = "Eof";
                    break;
                default:
                    result = "";
                    break;
            }

            return result;
        }

        /// <summary>
        /// Forms a pair with ToWin32ErrorCode. 103426 and 103427 both map to 2, which maps back
        /// only to 103426. Any unlisted code, including 103474, maps to 5, and 5 maps back to
        /// 103474.
        /// </summary>
        public static int ToStatusCode(int errorCode)
        {
            int result;
            switch (errorCode)
            {
                case 103426:
                case 103427:
                    result = 2;
                    break;
                case 103429:
                    result = 3;
                    break;
                case 0:
                    result = 1;
                    break;
                case 103443:
                    result = 4;
                    break;
                case 103511:
                    result = 6;
                    break;
                default:
                    result = 5;
                    break;
            }

            return result;
        }

        /// <summary>
        /// Statuses outside 1 to 6 map to 104448, which ToStatusCode in turn sends to 5.
        /// </summary>
        public static int ToWin32ErrorCode(int status)
        {
            int result;
            switch (status)
            {
                case 1:
                    result = 0;
                    break;
                case 2:
                    result = 103426;
                    break;
                case 3:
                    result = 103429;
                    break;
                case 4:
                    result = 103443;
                    break;
                case 5:
                    result = 103474;
                    break;
                case 6:
                    result = 103511;
                    break;
                default:
                    result = 104448;
                    break;
            }

            return result;
        }

        /// <summary>
        /// Uses the same table as ToStatusCode, entry for entry.
        /// </summary>
        public static int ToStatusCodeLegacy(int errorCode)
        {
            int result;
            switch (errorCode)
            {
                case 103426:
                case 103427:
                    result = 2;
                    break;
                case 103429:
                    result = 3;
                    break;
                case 0:
                    result = 1;
                    break;
                case 103443:
                    result = 4;
                    break;
                case 103511:
                    result = 6;
                    break;
                default:
                    result = 5;
                    break;
            }

            return result;
        }

        /// <summary>
        /// Uses the same table as ToWin32ErrorCode, including the 104448 fallback.
        /// </summary>
        public static int ToNativeErrorCode(int status)
        {
            int result;
            switch (status)
            {
                case 1:
                    result = 0;
                    break;
                case 2:
                    result = 103426;
                    break;
                case 3:
                    result = 103429;
                    break;
                case 4:
                    result = 103443;
                    break;
                case 5:
                    result = 103474;
                    break;
                case 6:
                    result = 103511;
                    break;
                default:
                    result = 104448;
                    break;
            }

            return result;
        }

        /// <summary>
        /// Returns an int rather than a bool: 1 for statuses 200 to 299, and 6 otherwise. For
        /// example, 204 gives 1 and 404 gives 6.
        /// </summary>
        public static int IsSuccessStatus(int status)
        {
            int result;
            result = (status >= 200 && status < 300) ? 1 : 6;
            return result;
        }

        /// <summary>
        /// In mode 1 a success status is kept and any other status is replaced with 200. In every
        /// other mode a failure status is kept and a success status is replaced with 400. Traced:
        /// (1, 201) gives 201, (1, 404) gives 200, (2, 500) gives 500, and (2, 200) gives 400.
        /// </summary>
        public static int ResolveStatus(int mode, int status)
        {
            int result;
            result = mode == 1 ? IsSuccessStatus(status) == 1 ? status : 200 : IsSuccessStatus(status) != 1 ? status : 400;
            return result;
        }

        public static int GetModeCode(bool enabled, bool full)
        {
            // full only matters when enabled is true. Disabled always gives 3, enabled and full
            // gives 2, and enabled alone gives 1.
            int result = enabled ? (full ? 2 : 1) : 3;
            return result;
        }

        /// <summary>
        /// Mode 1 requires virtualMode to be false and mode 2 requires it to be true. A mismatch is
        /// reported through ThrowWithCode with 1048584. Any other mode returns false without
        /// reporting anything.
        /// </summary>
        public static bool CheckAutomationMode(int mode, bool virtualMode)
        {
            bool result = false;
            switch (mode)
            {
                case 1:
                    {
                        if (!virtualMode)
                        {
                            result = true;
                        }
                        else
                        {
                            ValueUtilities.ThrowWithCode(1048584, "Cannot automate an operation when working in virtual mode");
                        }

                        break;
                    }

                case 2:
                    {
                        if (virtualMode)
                        {
                            result = true;
                        }
                        else
                        {
                            ValueUtilities.ThrowWithCode(1048584, "Cannot virtual an operation when working in automated mode");
                        }

                        break;
                    }

                default:
                    {
                        result = false;
                        break;
                    }
            }

            return result;
        }

        /// <summary>
        /// 4 and 7 give 6, 5 and 8 give 5, 11 gives 4, 12 gives 3, 0 gives 1, 1 gives 2, and
        /// anything else gives 7. MapResultCode sends 7 back to 10.
        /// </summary>
        public static int MapOperationState(int state)
        {
            int result;
            switch (state)
            {
                case 4:
                case 7:
                    {
                        result = 6;
                        break;
                    }

                case 5:
                case 8:
                    {
                        result = 5;
                        break;
                    }

                case 11:
                    {
                        result = 4;
                        break;
                    }

                case 12:
                    {
                        result = 3;
                        break;
                    }

                case 0:
                    {
                        result = 1;
                        break;
                    }

                case 1:
                    {
                        result = 2;
                        break;
                    }

                default:
                    {
                        result = 7;
                        break;
                    }
            }

            return result;
        }

        /// <summary>
        /// Partly reverses MapOperationState. For example, MapOperationState(12) is 3 and
        /// MapResultCode(3) is 12, and 11 round-trips through 4. Inputs 7 and 8 come back as 4 and
        /// 5, and unknown codes give 2.
        /// </summary>
        public static int MapResultCode(int code)
        {
            int result;
            switch (code)
            {
                case 1:
                    {
                        result = 0;
                        break;
                    }

                case 2:
                    {
                        result = 1;
                        break;
                    }

                case 3:
                    {
                        result = 12;
                        break;
                    }

                case 4:
                    {
                        result = 11;
                        break;
                    }

                case 5:
                    {
                        result = 5;
                        break;
                    }

                case 6:
                    {
                        result = 4;
                        break;
                    }

                case 7:
                    {
                        result = 10;
                        break;
                    }

                default:
                    {
                        result = 2;
                        break;
                    }
            }

            return result;
        }

        /// <summary>
        /// Returns quietly for null. For any other exception it always throws a wrapper whose code
        /// comes from the exception and whose message is formatted with code 0 and an empty text.
        /// </summary>
        public static void RethrowIfError(Exception exception)
        {
            if (exception == null)
            {
                return;
            }

            throw new SecureBlackboxErrorBase(exception, CommonHelpers.GetErrorCode(exception), CommonHelpers.FormatErrorMessage(0, ValueUtilities.Empty(), exception));
        }

        public static void ThrowWithMessage(Exception exception, string message)
        {
            throw new SecureBlackboxErrorBase(exception, CommonHelpers.GetErrorCode(exception), CommonHelpers.FormatErrorMessage(0, message, exception));
        }

        public static void ThrowFormatted(Exception exception, string format, params object[] args)
        {
            throw new SecureBlackboxErrorBase(exception, CommonHelpers.GetErrorCode(exception), CommonHelpers.FormatErrorMessage(0, string.Format(format, args), exception));
        }

        /// <summary>
        /// A code of 0 means the code is taken from the exception. Unlike the overloads above, the
        /// resolved code is also passed to FormatErrorMessage.
        /// </summary>
        public static void ThrowWithCode(Exception exception, int code, string message)
        {
            if (code == 0)
            {
                code = CommonHelpers.GetErrorCode(exception);
            }

            throw new SecureBlackboxErrorBase(exception, code, CommonHelpers.FormatErrorMessage(code, message, exception));
        }

        /// <summary>
        /// Resolves the code in the same way as ThrowWithCode. string.Format throws FormatException
        /// if the placeholders in format do not match args.
        /// </summary>
        public static void ThrowFormattedWithCode(Exception exception, int code, string format, params object[] args)
        {
            if (code == 0)
            {
                code = CommonHelpers.GetErrorCode(exception);
            }

            throw new SecureBlackboxErrorBase(exception, code, CommonHelpers.FormatErrorMessage(code, string.Format(format, args), exception));
        }

        /// <summary>
        /// Appends a 20-character random name with a fixed prefix. A separator is inserted only
        /// when directory does not already end with one. Traced on a '/' system: "/tmp/" and "/tmp"
        /// both become "/tmp/SBB" followed by the random part. Nothing here checks the disk for an
        /// existing file.
        /// </summary>
        public static string MakeUniqueFileName(string directory)
        {
            string separator;
            separator = "" + new string(GetDirectorySeparator(), 1);
            if (SBStrUtils.__Global.StringEndsWith(directory, separator))
            {
                return directory + "SBB" + SBRandom.__Global.SBRndString(20);
            }
            else
            {
                return directory + separator + "SBB" + SBRandom.__Global.SBRndString(20);
            }
        }

        public static char GetDirectorySeparator()
        {
            // The platform separator: '\\' on Windows and '/' on Unix-like systems.
            char separator = Path.DirectorySeparatorChar;
            return separator;
        }

        public static string BuildRangePath(long start, long end)
        {
            // The end value comes first. For example, start 10 and end 20 give "20/10".
            string result = ValueUtilities.LongToString(end) + "/" + ValueUtilities.LongToString(start);
            return result;
        }

        /// <summary>
        /// 0 maps to stop on failure and 2 maps to try all items. Every other value, including 1
        /// and negative numbers, maps to ignore errors.
        /// </summary>
        public static SBTypes.TSBOperationErrorHandling ConvertOperationErrorHandling(int NeoValue)
        {
            if (NeoValue == 0)
            {
                return SBTypes.TSBOperationErrorHandling.oehStopOnFailure;
            }
            else if (NeoValue == 2)
            {
                return SBTypes.TSBOperationErrorHandling.oehTryAllItems;
            }
            else
            {
                return SBTypes.TSBOperationErrorHandling.oehIgnoreErrors;
            }
        }

        public static bool IsNotNull(object value)
        {
            bool result = false;
            if (value != null)
            {
                result = true;
            }

            return result;
        }
    }
}
