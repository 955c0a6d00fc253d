/*
 * One attachment part: an sk subclass that adds a name, a content ID and an optional output
 * directory to what the base class holds. Every constructor except OUU(bool, AO) chains into the
 * five-argument one, passing LC.uj and empty strings for omitted values. When ahz is false, NO
 * fills ahv from the stored path and can point it under outputDirectory.
 */
using System;
using System.IO;

namespace braranex {
  internal sealed class OUU : sk {
    
    private String attachmentName = "";
    
    private String contentId = "";
    
    
    private String outputDirectory = "";
    
    
    public OUU(bool flag, AO owner)
      : base(flag, owner) {
    }
    
    public OUU() : this(LC.uj, "", "", "", "") {
    }
    
    public OUU(String fileName) : this(LC.uj, fileName, "", "", "") {
    }
    
    public OUU(String fileName, String id) : this(LC.uj, fileName, id, "", "") {
    }
    
    public OUU(String fileName, String id, String name) : this(LC.uj, fileName, id, name, "") {
    }
    
    public OUU(String fileName, String id, String name, String contentType) : this(LC.uj, fileName, id, name, contentType) {
    }
    
    /// <summary>
    /// Nq runs both first and last, so the file name is applied again after the content type, k(2)
    /// and a("attachment") calls.
    /// </summary>
    public OUU(byte[] data, String fileName, String id, String name, String contentType) {
      b(data);
      this.Nq(fileName);
      this.t(contentType);
      c(name);
      n(id);
      this.k(2);
      a("attachment");
      this.Nq(fileName);
    }
    
    public void b(byte[] data) {
      nw(data);
    }
    
    public void BK(byte[] data, int offset, int length) {
      this.t(data, offset, length);
    }
    
    public byte[] P() {
      return this.v();
    }
    
    public void c(String name) {
      attachmentName = name;
    }
    
    public String M() {
      return attachmentName;
    }
    
    /// <summary>
    /// Also passes the name to Nm, so both base members get it.
    /// </summary>
    public override void Nq(String fileName) {
      base.Nq(fileName);
      Nm(fileName);
    }
    
    /// <summary>
    /// ahv is filled from Y() only while it is empty. When outputDirectory is set, ahv is replaced
    /// by the R() of a target built under that directory.
    /// </summary>
    public override String NO() {
      if (!ahz) {
        String storedPath = this.Y();
        if (ahv.Length == 0){
          ahv = storedPath;
        }
        if (outputDirectory.Length > 0) {
          gJ current = new gJ(storedPath);
          gJ target = new gJ(Path.Combine(outputDirectory, new gJ(ahv).I()));
          current.d(target);
          ahv = target.R();
        }
      }
      return base.NO();
    }
    
    public void n(String id) {
      contentId = id;
    }
    
    public String b() {
      return contentId;
    }
    
    public void L(fs stream) {
      na(stream);
    }
    
    public fs d() {
      return na();
    }
    
    /// <summary>
    /// The cast makes sk's string overload of b the target.
    /// </summary>
    public void t(String contentType) {
      ((sk)this).b(contentType);
    }
    
    public String j() {
      return base.I();
    }
    
    public void I(String directory) {
      outputDirectory = directory;
    }
    
    public void Q(fs stream) {
      np(stream);
    }
    
    public fs I() {
      return nw();
    }
  }
}
