/*
 * Splits a list of names separated by spaces or semicolons, then pairs a value list with those
 * names by position to capture a file name, time and size. The constructor runs addArgs first, so
 * setValue always has names to pair values with.
 */
using System;
using System.Resources;


namespace pellelor {
internal sealed class rdF {

  //---- Fields ----------------
  private String[] argNames = null;
  private String rawArgs = null;
  private bool xMessage = false;
  private long xSize = 0;
  private String xTime = "";
  private String xFilename = "";

  //---- Constructors -----------
  internal rdF(String newArgs)
  {
  	addArgs(newArgs);
  }

  //---- Methods -----------
  public String getValue()
  {
  	return rawArgs;
  }

  public void addArgs(String newArgs)
  {
  	Hct ar = new Hct();
  	HcV st = new HcV(newArgs, " ;");
  	while (st.M()) {
      String tok = st.E();
      tok = tok.Trim();
      ar.Add(tok);
    }
    // The order of argNames decides which value position each key reads in setValue.
    argNames = (String[]) ar.ToArray(typeof(String));
    rawArgs = newArgs;
  }

  public bool isXMessage() {
  	return xMessage;
  }
  public long getXSize() {
  	return xSize;
  }
  public String getXTime() {
  	return xTime;
  }
  public String getXFilename() {
  	return xFilename;
  }

  public void setValue(String val)
  {
  	HcV st = new HcV(val, " ;");
  	xTime = "";
  	// Pairing stops when either list runs out, so extra values or names are ignored; for example,
  	// names "filename;filesize" with "a.txt 42" set xFilename to "a.txt" and xSize to 42.
  	for (int j = 0; (j < argNames.Length) && (st.M()); j++) {
      String tok = st.E();
      String key = argNames[j];
      if (Hoc.Mc(key, "filename")) {
        xFilename = tok;
      } else if (Hoc.Mc(key, "filetime")) {
        // Each filetime value is appended with a single space between parts; the time is cleared
        // at the start of each call.
        if (xTime.Length > 0) xTime = xTime + " ";
        xTime = xTime + tok;
      } else if (Hoc.Mc(key, "filesize")) {
      	// Convert.ToInt64 throws FormatException on non-numeric text.
      	xSize = Convert.ToInt64(tok);
      }
    }
  }
}
}
