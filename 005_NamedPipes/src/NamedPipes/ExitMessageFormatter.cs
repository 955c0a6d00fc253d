namespace NamedPipes {
  // The exit message of PipeExecutor: %s/%d placeholders filled in order (the formatter of the sync engine).
  internal class ExitMessageFormatter : AeadCipher.MessageLog {
    public void _Xj(string pattern, params object[] args) { Format(pattern, args); }
    public string _YmB() { return GetMessage(); }
  }
}
