/*
 * Holds one SOAP parameter: a name, a raw attribute string, and a value kept as UTF-8 bytes that
 * can be read back as text or in byte slices. SoapClient writes values in chunks when it builds
 * requests, and it creates these objects from response elements.
 */
namespace FtpClient {
internal sealed class SoapParameter : SettingsBase
{
  private string name;
  private string attributes;

  public SoapParameter() : this("", "", "") {}

  public SoapParameter(string name, string value) : this(name, value, "") {}

  private BodyEncoder content = new BodyEncoder();

  public SoapParameter(string name, string value, string attributes)
  {
    this.name = name;
    content.SetCharset("UTF-8");
    content.SetText(value);
    this.attributes = attributes;
  }

  public string GetName()
  {
  return name;
  }

  public string GetValue()
  {
  return content.GetText();
  }

  /// <summary>
  /// The second argument to Slice is an end position, offset plus length; for example, offset 65536
  /// and length 100 give Slice(65536, 65636).
  /// </summary>
  public byte[] GetChunk(int offset, int length)
  {
  return content.Slice(offset, offset+length);
  }

  public int GetValueLength()
  {
      return content.GetLength();
  }

  public string GetAttributes()
  {
      return attributes;
  }

  public void SetName(string value)
  {
  name = value;
  }

  public void SetValue(string value)
  {
  content.SetText(value);
  }

  public void SetAttributes(string value)
  {
      attributes= value;
  }

  /// <summary>
  /// The clone is shallow, so both copies share one BodyEncoder, and SetValue on either one changes
  /// the value of both.
  /// </summary>
  public override object Clone() { return this.MemberwiseClone();}

}

}
