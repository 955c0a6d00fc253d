/*
 * Holds two independent helpers. DesCbcCipher runs DES in CBC mode without padding: it takes the
 * DES key from the first eight key bytes, builds the IV by XORing key bytes 8 to 15 with the salt,
 * and zero-fills a short final block. MibTokenizer reads characters one at a time from a reader
 * and turns them into MIB tokens: quoted strings, one-character punctuation, the ::= symbol,
 * keywords from a shared table, and numbers or other words, skipping whitespace and -- comments.
 * The tokenizer keeps one character of lookahead and one pushed-back token between calls, so
 * PeekToken and NextToken must be called on the same instance.
 */
using System;
using nsoftware.core.j2cs;

namespace nsoftware.core {
  // Encrypt/Decrypt using DES in CBC mode
  internal class DesCbcCipher : ipn61ay {
    /// <summary>
    /// The constructor configures this single DES instance once and it serves both directions; each
    /// Transform call supplies its own key and IV.
    /// </summary>
    private System.Security.Cryptography.DES desAlg = new System.Security.Cryptography.DESCryptoServiceProvider();
    internal DesCbcCipher() {
      desAlg.Mode = System.Security.Cryptography.CipherMode.CBC;
      desAlg.Padding = System.Security.Cryptography.PaddingMode.None;
    }
    internal override byte[] e(byte[] input) {
      return ipn61o.a(fn[fl], b(), input);
    }
    internal override byte[] f(byte[] data, byte[] salt, byte[] key) {
      return Transform(data, salt, key, true);
    }
    internal override byte[] g(byte[] data, byte[] salt, byte[] key) {
      return Transform(data, salt, key, false);
    }
    /// <summary>
    /// key needs at least 16 bytes and salt at least 8; shorter arrays throw, and that exception,
    /// like any failure here, is rethrown wrapped in ipn61at.
    /// </summary>
    private byte[] Transform(byte[] data, byte[] salt, byte[] key, bool encrypt) {
      try {
        byte[] desKey = new byte[8];
        Array.Copy(key, 0, desKey, 0, desKey.Length);
        byte[] iv = new byte[8];
        for (int index=0; index < 8; index++) {
          iv[index] = (byte)(key[8+index] ^ salt[index]);
        }
        System.Security.Cryptography.ICryptoTransform transform = encrypt ? desAlg.CreateEncryptor(desKey, iv) : desAlg.CreateDecryptor(desKey, iv);
        int blockSize = transform.InputBlockSize;
        // Example with an 8-byte block: 20 bytes gives lastBlockLength 4, fullBlocks 2 and a
        // 24-byte result; 16 bytes gives 8, 1 and 16; empty data gives 0 and 0, so one all-zero
        // block is transformed and 8 bytes come back.
        int lastBlockLength = (data.Length-1)%blockSize+1;
        int fullBlocks = (data.Length-1)/blockSize;
        int inputOffset = 0;
        int outputOffset = 0;
        byte[] result = new byte[(fullBlocks+1)*transform.OutputBlockSize];
        // Every block except the last goes through TransformBlock, and both offsets advance by one
        // block each time.
        while (fullBlocks > 0) {
          outputOffset += transform.TransformBlock(data, inputOffset, blockSize, result, outputOffset);
          inputOffset += blockSize;
          fullBlocks--;
        }
        // With PaddingMode.None the final block must be whole, so a short tail is copied into a
        // new zeroed block; the output keeps those zero bytes and is always a whole number of
        // blocks.
        if (lastBlockLength < blockSize) {
          byte[] original = data;
          data = new byte[blockSize];
          Array.Copy(original, inputOffset, data, 0, lastBlockLength);
          inputOffset = 0;
        }
        byte[] lastBlock = transform.TransformFinalBlock(data, inputOffset, blockSize);
        Array.Copy(lastBlock, 0, result, outputOffset, lastBlock.Length);
        return result;
      } catch (System.Exception e) {
        throw new ipn61at(e);
      }
    }
  }
  // tokenizes input ASN.1 file
  internal class MibTokenizer {
    internal ipn61i moduleName;
    internal j2cs.ipn61b reader;
    /// <summary>
    /// lineNumber counts newlines and position counts every character read; MibParseException puts
    /// position into its message.
    /// </summary>
    internal int lineNumber;
    /// <summary>
    /// Set by PeekToken; while non-null, the next NextToken returns this text and pushedBackToken
    /// without reading input.
    /// </summary>
    internal ipn61i pushedBackText;
    internal int pushedBackToken;
    internal ipn61d captureBuffer;
    private ipn61i directory = ipn61ae.d;
    private ipn61i fileName = ipn61ae.d;
    internal ipn61f firstList = new ipn61f();
    internal ipn61f secondList = new ipn61f();
    /// <summary>
    /// Holds the character already read past the previous token; ' ' means nothing is pending,
    /// because leading whitespace is skipped anyway.
    /// </summary>
    internal char lookahead=' ';
    internal int position = 0;

    /// <summary>
    /// Has no reader; the module name starts as "RFC1155-SMI".
    /// </summary>
    internal MibTokenizer() {
      directory = fileName = ipn61ae.d;
      moduleName = ipn61i.a("RFC1155-SMI");
    }

    /// <summary>
    /// Used by MibNode.GetDescription to read one token from a reader it has positioned; moduleName
    /// stays null.
    /// </summary>
    internal MibTokenizer(j2cs.ipn61b source) {
      reader = source;
    }

    internal ipn61i GetDirectory() {
      return directory;
    }

    internal ipn61i GetFilePath() {
      return ipn61i.a(directory, fileName);
    }

    /// <summary>
    /// GetFilePath joins directory and fileName, so directory keeps the separator appended here;
    /// before SetFile both parts are ipn61ae.d.
    /// </summary>
    internal void SetFile(ipn61i path) {
      ipn61c file = new ipn61c(ipn61i.a(path));
      directory = ipn61i.a(file.d(), ipn61i.a(ipn61c.a()));
      fileName = file.e();
    }

    static internal bool IsWhitespace(int value) {
      char e = (char)value;
      return (e == ' ' || e == '\t' || e == '\r' || e == '\n');
    }

    /// <summary>
    /// Returns the index of the first character outside '0' to '9', or -1 when there is none, which
    /// includes empty text.
    /// </summary>
    static internal int IndexOfNonDigit(ipn61i text) {
      for (int index = 0; index < text.b(); index++) {
        char e = text.b(index);
        if (e < '0' || e > '9') {
          return index;
        }
      }
      return -1;
    }

    internal void StartCapture() {
      captureBuffer = new ipn61d();
    }

    /// <summary>
    /// Returns ipn61ae.d when no capture was started and clears the buffer so later reads are no
    /// longer recorded.
    /// </summary>
    internal ipn61i EndCapture() {
      ipn61i captured = captureBuffer != null ? captureBuffer.b() : ipn61ae.d;
      captureBuffer = null;
      return captured;
    }

    /// <summary>
    /// Peeking twice in a row gives the same token, because the second NextToken returns the stored
    /// one and PeekToken stores it again.
    /// </summary>
    internal int PeekToken(ipn61d token) {
      pushedBackToken = NextToken(token);
      pushedBackText = token.b();
      return pushedBackToken;
    }

    /// <summary>
    /// Returns a token type code with the token text placed in token, or -1 at end of input, inside
    /// an unfinished string or comment, or on an IOException.
    /// </summary>
    internal int NextToken(ipn61d token) {
      try {
        token.b(0);
        if (pushedBackText != null) {
          token.a(ipn61i.a(pushedBackText));
          pushedBackText = null;
          return pushedBackToken;
        }
        char current = lookahead;
        while (true) {
          if (current == '\uffff') {
            return -1;
          }
          if (current == '\n') {
            lineNumber++;
          }
          if (!IsWhitespace(current)) {
            break;
          }
          current = (char)reader.d();
          if (captureBuffer != null) {
            captureBuffer.a(current);
          }
          position++;
        }
        // Characters up to the closing quote form the token without the quotes, newlines included,
        // and type 136 is returned.
        if (current == '"') {
          while (true) {
            current = (char)reader.d();
            if (captureBuffer != null) {
              captureBuffer.a(current);
            }
            position++;
            if (current == '\uffff') {
              return -1;
            }
            if (current == '\n') {
              lineNumber++;
            }
            if (current == '"') {
              lookahead = ' ';
              return 136;
            }
            token.a(current);
          }
        }
        // A single '-' stays in the token and scanning continues from the character after it.
        if (current == '-') {
          token.a(current);
          current = (char)reader.d();
          if (captureBuffer != null) {
            captureBuffer.a(current);
          }
          position++;
          // A "--" comment runs to the end of the line, and scanning then restarts with a
          // recursive call.
          if (current == '-') {
            while (true) {
              current = (char)reader.d();
              if (captureBuffer != null) {
                captureBuffer.a(current);
              }
              position++;
              if (current == '\uffff') {
                return -1;
              }
              if (current == '\n') {
                lineNumber++;
                lookahead = ' ';
                return NextToken(token);
              }
            }
          }
        }
        // A token that starts with ':' ends only at whitespace, a bracket, a comma, a semicolon,
        // or when the character before the current one was '=', so "::=" is read as one token even
        // with no space after it, while in other words ':' ends the token.
        bool startsWithColon = current == ':';
        while (true) {
          if (current == '\n') {
            lineNumber++;
          }
          if (IsWhitespace(current) || current == '(' || current == ')' || current == '{' || current == '}' || current == ',' || current == ';' || (startsWithColon ? lookahead == '=' : current == ':')) {
            // A delimiter met with an empty token becomes a one-character token and is consumed;
            // otherwise it is kept in lookahead for the next call.
            if (!IsWhitespace(current) && token.a() == 0) {
              token.a(current);
              lookahead = ' ';
            }
            else if (current == '\n') {
              lookahead = ' ';
            }
            else {
              lookahead = current;
            }
            ipn61i text = token.b();
            // Hashtable returns null for a missing key, which selects the number-or-word branch
            // below.
            object keyword = keywords[text];
            if (keyword != null) {
              int tokenType = (int)keyword;
              // A keyword mapped to 60 does not end the token: the loop reads on past the
              // delimiter into the same token.
              if (tokenType != 60) {
                return tokenType;
              }
            }
            else {
              // Text not in the keyword table gets 129 when IndexOfNonDigit finds no non-digit
              // after the '-' check, and 59 otherwise.
              ipn61i value = token.b();
              if (value.g("-")) {
                value = ipn61i.a(value.a(1));
              }
              return IndexOfNonDigit(value) == -1 ? 129 : 59;
            }
          }
          else {
            token.a(current);
          }
          lookahead = current;
          current = (char)reader.d();
          if (captureBuffer != null) {
            captureBuffer.a(current);
          }
          position++;
          if (current == '\uffff') {
            return -1;
          }
        }
      }
      catch (System.IO.IOException) {
        return -1;
      }
    }

    /// <summary>
    /// One table shared by every tokenizer and looked up by the exact token text.
    /// </summary>
    static internal System.Collections.Hashtable keywords = ipn61t.gl;
  }
}
