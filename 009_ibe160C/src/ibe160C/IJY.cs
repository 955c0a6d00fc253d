/*
 * Stream wrapper that reports every chunk read from the inner stream to an Ivd listener under a
 * fixed key. When constructed, it can first hand the listener an initial string.
 */
using System;

namespace ibe160C {

/// <summary>
/// Input stream that updates schemas as records are read.
/// </summary>
internal sealed class IJY : EngineStream
{
public IJY(EngineStream input, Ivd listener, String key) : this(input, listener, key, null, true) {
}

String key = "";
Ivd listener = null;
EngineStream inner = null;
bool closeInner = true;
byte[] singleByte = new byte[1];

public IJY(EngineStream input, Ivd listener, String key, String initial, bool closeInner) {
    inner = input;
    this.listener = listener;
    // A null key becomes empty; initial reaches listener.e only when the listener exists and
    // initial is non-empty.
    if (key == null) key = "";
    this.key = key;
    this.closeInner = closeInner;
    if (this.listener != null && initial != null && initial.Length > 0) this.listener.e(this.key, initial);
    return;
}

public override int EQ() {
    return inner.EQ();
}

public override int Ep() {
    int value = inner.Ep();
    if (value != -1) {
        // The single-byte array is reused, so the listener gets the same buffer, overwritten, on
        // each Ep call.
        singleByte[0] = (byte) (value & 255);
        if (this.listener != null) this.listener.T(this.key, singleByte, 0, 1);
    }
    return value;
}

public override int k(byte[] buffer, int offset, int count) {
    count = inner.k(buffer, offset, count);
    if (count > 0 && this.listener != null) {
        this.listener.T(this.key, buffer, offset, count);
    }
    return count;
}

public override void EV() {
    // Inner gets EV only when closeInner is set or it is an IJY; an IOException is swallowed.
    if (closeInner || inner is IJY) {
        try {
            inner.EV();
        }
        catch (System.IO.IOException) {
        }
    }
}
}
}
