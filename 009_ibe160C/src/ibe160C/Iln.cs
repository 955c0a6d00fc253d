namespace ibe160C {
  /// <summary>
  /// The GISB payload of a post: the data, its input format (X12, ...), and the file or streams it
  /// is read from or written to.
  /// </summary>
  internal sealed class Iln {
    private byte[] data = um.X;
    private string inputFormat = "";
    private string filePath = "";
    private string fileName = "";
    private EngineStream inputStream = null;
    private EngineStream outputStream = null;

    public byte[] K() {
      return data;
    }

    public void v(byte[] value) {
      data = (value == null ? um.X : value);
    }

    public string T() {
      return inputFormat;
    }

    public void C(string value) {
      inputFormat = value;
    }

    public string P() {
      return filePath;
    }

    public EngineStream j() {
      return inputStream;
    }

    public void T(EngineStream value) {
      inputStream = value;
    }

    public EngineStream S() {
      return outputStream;
    }

    public string y() {
      return fileName;
    }

    public void y(string value) {
      fileName = (value == null ? "" : value);
    }
  }
}
