/*
 * Output contract mixing coded text writes (strings, lines, ints, errors, name and value records)
 * with positional byte writes through Seek, SetLength, WriteRange and Flush, plus the TLS
 * callbacks inherited from ISslEvents2.
 */
namespace App.Cryptography{
public interface IRangeWriter:ISslEvents2{void WriteString(int code ,string value);void WriteLine(string text ,int code ,string extra);void WriteInt(int code ,string value);void WriteError(int code
 ,string message);void WriteRecord(int code ,string name ,string value);void Seek(long position);void SetLength(long length);void WriteRange(long position ,byte[] buffer ,int offset ,int count);void Flush
(long position);}}
