/*
 * Writes a single file or stream into an archive with L and restores it with C, while DVZ.r and
 * DVZ.m do the actual transfer. L reads sourceStream when it was set through H(DGm) or o;
 * otherwise it reads the file named by fileName, and it writes to eck or to a new file at ecv. C
 * reads ecl or the ecv file and writes a file named from fileName or from the archive name. ecd
 * marks the running operation, and the begin-file event reached through B can skip either one.
 */
namespace ipz220c {
  internal sealed class DDf : DVi, DOQ {
    /// <summary>
    /// Input for L when set through H(DGm) or o; while it is null, L opens the file named by
    /// fileName instead, and H() clears it.
    /// </summary>
    private DGm sourceStream = null;

    private string fileComment = "";
    public DDf(object listener, object owner) : base(owner) {
      if (listener is DkD) {
        this.ecn = (DkD)listener;
      }
    }

    public void IM(byte[] data, int offset, int count) {
      N(data, count, ecv, ect);
    }

    private string fileName = "";




    public string e() {
      return fileName;
    }
    public void A(string name) {
      // Error 125 is reported through s while ecd is 2, the value L sets during its work;
      // otherwise the name is stored as returned by J.
      if (ecd == 2) {
        s(125, "Component is busy.");
      }
      fileName = this.J(name);
    }

    private byte[] inputData = ZN.dve;







    /// <summary>
    /// Takes the archive from bytes: after base.e, A receives the data and ecv is cleared so no
    /// archive file name remains.
    /// </summary>
    public void e(byte[] data) {
      if (this.V()) s(125, "Component is busy.");
      base.e();
      this.A(data);
      ecv = "";
    }

    /// <summary>
    /// Makes data the input for L by wrapping it in DGH and storing it through H(DGm); the array is
    /// also kept so J can return it.
    /// </summary>
    public void o(byte[] data) {
      if (this.V()) s(125, "Component is busy.");
      base.e();
      DGm input = new DGH(data);
      inputData = data;
      this.H(input);
    }


    public byte[] J() {
      if (inputData == null) return ZN.dve;
      else return inputData;
    }
    /// <summary>
    /// Handles the writetoprogressevent and FileComment keys: when config.y() is true the current
    /// value is returned, otherwise the value from config is applied and "" is returned; any other
    /// key goes to the base.
    /// </summary>
    protected internal override string Yp(Zb config) {
      if (config.t("writetoprogressevent")) {
        if (config.y()) {
          return m().ToString();
        }
        else {
          this.G(config.A());
          return "";
        }
      }
      else if (config.t("FileComment")) {
        if (config.y()) {
          return fileComment;
        }
        else {
          fileComment = config.Q();
          return "";
        }
      } else
        return base.Yp(config);
    }

    public void H(DGm stream) {
      sourceStream = stream;
    }
    public void L() {
      if (this.V()) {
        s(125, "Component is busy.");
      }
      // A one-element array lets the begin-file handler reached through B set the skip flag;
      // returning here happens before any stream is opened.
      bool[] skip = new bool[1];
      this.B(0, skip);
      if (skip[0]) {
        //Event indicated to skip file.
        return;
      }
      DGm output = eck;
      DGm input;
      // Without a caller-supplied stream in eck, a new file at ecv is opened, and an IOException
      // becomes Zy 112.
      if (output == null) {
        try {
          output = new DGi(ecv);
        }
        catch (System.IO.IOException) {
          throw new Zy(112, "Unable to write to specified archive file.");
        }
      }
      // When no input stream was set, the file named by fileName is opened, and an IOException
      // there becomes Zy 111.
      input = sourceStream;
      if (input == null) {
        try {
          input = new DGX(fileName);
        }
        catch (System.IO.IOException) {
          throw new Zy(111, "File " + fileName + " not found.");
        }
      }

      try {
        // ecd stays 2 while the data is transferred and returns to 1 in finally; A refuses a new
        // name during this state.
        ecd = 2;
        ecu = input.Yp();
        DVZ.r(input, output, this.ecn, ecu);
        this.L(0);
        this.V(0);
      }
      catch (System.IO.IOException ex) {
        throw new Zy(150, ex.Message);
      }
      finally {
        ecd = 1;
        try {
          // The output is closed only when this method opened it or ecg is set, while the input is
          // closed whether or not it came from sourceStream.
          if ((ecg || eck == null) && output != null) {
            output.Yb();
          }
          if (input != null)
          {
            input.Yb();
          }
        }
        catch(System.IO.IOException) { }
      }
    }

    public void C() {
      Y = false;
      if (this.V()) {
        s(125, "Component is busy.");
      }
      // Error 119 is reported unless either a stream ecl or an archive name ecv is present.
      if (ecl == null && ecv.Equals("")) {
        s(119, "A valid archive stream or filename must be specified.");
      }
      // When eci is set and no fileName is given, the output name comes from the archive name
      // without its path: a trailing ".Z" is cut off, and any other name gets ".uncompressed"
      // appended, e.g. "notes.txt" becomes "notes.txt.uncompressed".
      if (eci && fileName.Length == 0) {
        string name = this.HQ(ecv); //Name minus path.
        if (name.EndsWith(".Z", System.StringComparison.Ordinal)) {
          name = ZG.H(name, 0,
            name.LastIndexOf(".Z", System.StringComparison.Ordinal));
        }
        else {
          name += ".uncompressed";
        }
        fileName = fileName.Length == 0 ? name : fileName;
      }

      DGm input = ecl;
      DGm output = null;
      try {
        if (input == null) {
          input = new DGX(ecv);
        }
        // An output file is only created when eci is set; otherwise DVZ.m receives a null output.
        if (eci) {
          this.m(fileName);
          output = new DGi(fileName);
        }
      }
      catch (System.IO.IOException ex)
      {
        throw new Zy(ex);
      }
      try {
        // ecd is 3 while restoring, unlike the 2 used by L, and it is set to 0 afterwards in
        // finally.
        ecd = 3;
        bool[] skip = new bool[1];
        // The skip check comes after both streams are opened, so a skip still closes them in the
        // finally block.
        this.B(0, skip);
        if (skip[0]) {
          //Event indicated to skip file.
          return;
        }
        ecu = input.Yp();
        DVZ.m(input, output, ecn, ecu);
        this.L(0);
        this.V(0);
      }
      catch (System.IO.IOException ex)
      {
        throw new Zy(ex);
      }
      finally {
        ecd = 0;
        try {
          if (input != null) {
            input.Yb();
          }
          if (output != null)
          {
            output.Yb();
          }
        }
        catch(System.IO.IOException) { }
      }
    }
    /// <summary>
    /// Clears the archive name through Yh, calls P and G with false and t with "", clears the
    /// cancel flag Y, and resets every field of this class to its empty default.
    /// </summary>
    public void H() {
      this.Yh("");
      this.P(false);
      this.G(false);
      this.t("");
      Y = false;
      sourceStream = null;
      inputData = ZN.dve;
      fileName = "";
      fileComment = "";
    }

    protected internal override void MI() {
    }
  }
}
