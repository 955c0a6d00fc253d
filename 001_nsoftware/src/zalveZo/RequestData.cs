/*
 * Holds the values for one request. Private fields are set only by the full constructor and read
 * back through getters; the primary and secondary streams, the text and the data can also be
 * changed by setters. Public fields can be written by any caller. Clone builds a new instance
 * through the full constructor, so it carries over only the values that constructor takes.
 */
using System;
using System.Security;

using nsoftware.IPWorks;

namespace zalveZo {
internal sealed class RequestData : JJ
{
  // private data values.

  private string name = "";
  private int number = 0;
  private string text = "";
  private string value = "";
  private string extra = "";
  private COS secondary = null;
  private COS primary = null;
  private bool flag = false;
  /// <summary>
  /// Stays at 512 only with the parameterless constructor; the full constructor overwrites it with
  /// the caller's value.
  /// </summary>
  private int size = 512;
  /// <summary>
  /// Starts as JJ.biy until SetData replaces it; neither the full constructor nor Clone sets it.
  /// </summary>
  private byte[] data = JJ.biy;

  // public data values.

  public int Code = 0;
  public string Address = "";
  public int Port = 0;
  /// <summary>
  /// No constructor sets StartOffset, EndOffset, Port, Mode, Status, Version, Body, the two streams
  /// or ResponseText, so a clone starts with their initial values.
  /// </summary>
  public long StartOffset = 0L;
  public long EndOffset = 0L;
  public int ListenerId = -1;
  public int Mode = 0;
  public int Status = 0;
  public int Version = 0;
  public byte[] Body = null;
  public COS InStream = null;
  public COS OutStream = null;
  public string ResponseText = "";

  // initializer.

  public RequestData() : base(new Object()) { }

  // constructor.

  public RequestData(string address, string name, int number, string text, COS primary, COS secondary, string value, string extra, bool flag, int size, int code, int listenerId) : base (new Object())
  {
    // Every argument is stored as passed, including null strings or streams, without any checks.
    this.name = name;
    this.number = number;
    this.text = text;
    this.value = value;
    this.extra = extra;
    this.primary = primary;
    this.secondary = secondary;
    this.flag = flag;
    this.size = size;
    this.Address = address;
    this.Code = code;
    this.ListenerId = listenerId;
  }

  // public getter methods.

  public string GetAddress() { return Address; }
  public string GetText() { return text; }
  public string GetExtra() { return this.extra; }
  public string GetValue() { return value; }
  public string GetName() { return name; }
  public int GetNumber() { return this.number; }
  public COS GetPrimary() { return primary; }
  public COS GetSecondary() { return secondary; }
  public bool GetFlag() { return flag; }
  public int GetSize() { return size; }
  public byte[] GetData() { return data; }

  // public setter methods.

  public void SetPrimary(COS stream) { this.primary = stream; }
  public void SetSecondary(COS stream) { this.secondary = stream; }
  public void SetText(string newText) { this.text = newText; }
  public void SetData(byte[] bytes) { this.data = bytes; }
  /// <summary>
  /// Stores the result of CpX.H for the given offset and length, whereas the other overload keeps
  /// the passed array.
  /// </summary>
  public void SetData(byte[] bytes, int offset, int length) { this.data = CpX.H(bytes, offset, length); }

  // custom methods.

  public object Clone() { return new RequestData(this.Address, this.name, this.number, this.text, this.primary, this.secondary, this.value, this.extra, this.flag, this.size, this.Code, this.ListenerId); }

}

}
