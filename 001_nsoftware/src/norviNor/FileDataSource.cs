using System.IO;

namespace norviNor {
  internal sealed class FileDataSource: VPc {
    // Path of the disk file that contains the data.
    private string path;

    // Name of the resulting attachment.
    private string resultName;

    // Default constructor
    public FileDataSource()
      : this("", "", "") { }

    // Constructor initializing path
    public FileDataSource(string fPath, string fName)
      : this(fPath, fName, "") { }

    // The underlying file store for sending files
    private VOT fileStore = new VOT();

    // Constructor initializing path with different name
    public FileDataSource(string fPath, string fName, string rName) {
      path = fPath;
      // fileStore already exists here because field initializers run before the constructor body.
      // The encoding is set before the file name is given.
      fileStore.l("UTF-8");
      fileStore.F(fName);
      resultName = rName;
    }

    // Accessor method for the path.
    public string GetPath() {
      return path;
    }

    // Accessor method for underlying file name
    public string GetFileName() {
      return fileStore.yV();
    }

    // Accessor method for underlying file data
    public byte[] GetBytes(int startIndex, int numberOfBytes) {
      // The second argument is an end position, not a count: startIndex 10 with numberOfBytes 5
      // passes 10 and 15.
      return fileStore.l(startIndex, startIndex + numberOfBytes); 
    }

    // Accessor method for underlying file length
    public int GetLength() {
      return fileStore.Sz();
    }

    // Name of the resulting attachment (which may be different from fileName) as placed in the outgoing email or HTTP content field.
    public string GetResultName() {
      return resultName;
    }

    // Setter method for the path.
    public void SetPath(string newPath) {
      path = newPath;
    }

    // Setter method for underlying file name
    public void SetFileName(string fName) {
      fileStore.F(fName);
    }

    // Setter method for the resulting attachment name
    public void SetResultName(string rName) {
      resultName = rName;
    }

    // shallow copy of this object
    public override object Clone() {
      // MemberwiseClone copies only the fileStore reference, so a clone and its original share one
      // store. SetFileName on either changes both, while path and resultName stay separate per
      // copy.
      return this.MemberwiseClone();
    }
  }
}
