/*
 * Logging sink with info, error and typed entry calls.
 */
namespace TlsHandshake{
public interface ILogSink{void LogInfo(int level ,string message);void LogError(int code ,string message);void LogEntry(int level ,string message ,string type);}}
