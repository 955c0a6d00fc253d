namespace NamedPipes {
  // The exit message of PipeExecutor: %s/%d placeholders filled in order (the formatter of the sync engine).
  internal class ExitMessageFormatter : AeadCipher.MessageLog {
    public void FormatArgs(string pattern, params object[] args) { Format(pattern, args); }
    public string GetText() { return GetMessage(); }
  }
}
