/*
 * Builds an error message that starts with the tokenizer's file path and character position, then
 * ends any capture in progress.
 */
using nsoftware.core.j2cs;

namespace nsoftware.core {
  internal class MibParseException : ipn61at {
    internal MibParseException(int code, ipn61i message, MibTokenizer tokenizer)
      :
    base(ipn61i.a(ipn61i.a(ipn61i.a(ipn61i.a(tokenizer.GetFilePath(), ipn61i.a(" "))) + tokenizer.position + ": "), message)) {
      tokenizer.EndCapture();
    }
  }
}
