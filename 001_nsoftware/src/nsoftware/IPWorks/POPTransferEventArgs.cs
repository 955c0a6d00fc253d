/*
 * Event data for one chunk of a transfer: its direction, running byte count, percent done, raw
 * bytes and an end-of-line flag.
 */
using System;
using System.Security;
using nsoftware.IPWorks;
using Asn1Support;

namespace nsoftware.IPWorks {
public class POPTransferEventArgs : EventArgs {
internal string Charset;
internal int _Direction;
public int Direction {
 get {
  return _Direction;
 }
}

internal long _BytesTransferred;
public long BytesTransferred {
 get {
  return _BytesTransferred;
 }
}

internal int _PercentDone;
public int PercentDone {
 get {
  return _PercentDone;
 }
}

internal byte[] _TextB;
public byte[] TextB {
 get {
  return _TextB;
 }
}

/// <summary>
/// TextB is converted through EncodingHelper with the Charset field each time this is read, so Text
/// and TextB always agree.
/// </summary>
public string Text {
  get { return EncodingHelper.ToText(TextB, Charset); }
}

internal bool _EOL;
public bool EOL {
 get {
  return _EOL;
 }
}

}
}
