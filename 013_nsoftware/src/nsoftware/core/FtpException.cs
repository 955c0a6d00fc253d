/*
 * Exception for FTP errors whose cc method, when ej is still null, picks fixed English text for
 * codes 141 to 148 from ei and passes other codes to the base class.
 */
using nsoftware.core.j2cs;

namespace nsoftware.core{
internal class FtpException : ips62ep{
  internal FtpException(int c,ips62t m) : base (c,m) {}

  internal FtpException(int c) : base (c,null){}

  public override ips62t cc(){
    // Text is chosen only while ej is null, so later calls return the stored value.
    if(ej == null){
    switch(ei){
    case 141:
    {
      ej = ips62t.a("FTP protocol error.");
      break;
    }
    case 142:
    {
      ej = ips62t.a("Communication error.");
      break;
    }
    case 143:
    {
      ej = ips62t.a("Busy performing current action.");
      break;
    }
    case 144:
    {
      ej = ips62t.a("Local file exists and overwrite is set to false.");
      break;
    }
    case 145:
    {
      ej = ips62t.a("Can't open LocalFile for reading.");
      break;
    }
    case 146:
    {
      ej = ips62t.a("No remote file.");
      break;
    }
    case 147:
    {
      ej = ips62t.a("Data interface error.");
      break;
    }
    case 148:
    {
      ej = ips62t.a("Transfer aborted.");
      break;
    }
    default:
    {
      // The base return value is ignored; the method returns whatever ej holds after this call.
      base.cc();
    } break;
    }
    }
    return ej;
  }
}
}
