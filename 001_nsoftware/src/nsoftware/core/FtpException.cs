/*
 * Defines an FTP error whose text, when none was given, is chosen from its numeric code the first
 * time it is read.
 */
namespace nsoftware.core {
  internal class FtpException : IPWorksException {
    internal FtpException(int code, nsoftware.core.j2cs.JString message) : base(code, message) {
    }
    /// <summary>
    /// Passing null leaves the text to be looked up by GetMessage.
    /// </summary>
    internal FtpException(int code) : this(code, null) {
    }

    public override nsoftware.core.j2cs.JString GetMessage() {
      // The looked-up text is stored in the message field, so later calls return it without
      // switching again; a message given to the constructor is never replaced.
      if (message == null) {
        switch (code) {
          // For example, code 141 yields "FTP protocol error."
          case 141: message = nsoftware.core.j2cs.JString.FromString("FTP protocol error."); break;
          case 142: message = nsoftware.core.j2cs.JString.FromString("Communication error."); break;
          case 143: message = nsoftware.core.j2cs.JString.FromString("Busy performing current action."); break;
          case 144: message = nsoftware.core.j2cs.JString.FromString("Local file exists and overwrite is set to false."); break;
          case 145: message = nsoftware.core.j2cs.JString.FromString("Can't open LocalFile for reading."); break;
          case 146: message = nsoftware.core.j2cs.JString.FromString("No remote file."); break;
          case 147: message = nsoftware.core.j2cs.JString.FromString("Data interface error."); break;
          case 148: message = nsoftware.core.j2cs.JString.FromString("Transfer aborted."); break;
          default: base.GetMessage(); break;
        }
      }      return message;
    }
  }
}
