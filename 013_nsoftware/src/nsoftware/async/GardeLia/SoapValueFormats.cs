/*
 * Three formats for SOAP values, ranging from plain text to full XML.
 */
namespace nsoftware.@async.GardeLia {
  public enum SoapValueFormats
  {
    vfText = 0,
    vfXML = 1,
    vfFullXML = 2,
  }

}
