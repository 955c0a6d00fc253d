namespace AeadCipher {
  // Formats a message with %s/%d placeholders filled in order.
  internal class MessageLog {
    private string message = "";
    public void Format(string pattern, object[] args) {
      System.Text.StringBuilder sb = new System.Text.StringBuilder();
      int n = 0;
      for (int i = 0; i < pattern.Length; i++) {
        if (pattern[i] == '%' && i + 1 < pattern.Length && (pattern[i + 1] == 's' || pattern[i + 1] == 'd') && n < args.Length) {
          sb.Append(args[n++]);
          i++;
        } else {
          sb.Append(pattern[i]);
        }
      }
      message = sb.ToString();
    }
    public string GetMessage() { return message; }
  }
}
