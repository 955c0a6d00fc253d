/*
 * Skips leading CR, LF, space and tab bytes, then looks for the first CRLF CRLF. X gets the text
 * before it and crn the bytes after it. Without such a marker, everything after the leading
 * whitespace is treated as headers and crn is empty.
 */
namespace ibe160C {
using System;

/// <summary> Splits a raw message into its header block and its body.
/// </summary>
internal sealed class Ifm {
    private bool IsWhitespace(byte value) {
        if (value == '\r' || value == '\n' || value == ' ' || value == '\t')
            return true;
        return false;
    }
    
    public String X = "";
    public byte[] crn = null;
    public Ifm(byte[] data) {
        int i = 0;
        while (i < data.Length && IsWhitespace(data[i]))
            i++;
        bool found = false;
        int tmp = i;
        // The loop condition keeps tmp+3 inside the array. For "A: b\r\n\r\nXY" the marker is
        // found at 4, and crn gets 10 - 4 - 4 = 2 bytes, "XY".
        while (!found && tmp + 3 < data.Length) {
            if (data[tmp] == '\r' && data[tmp + 2] == '\r' &&
                data[tmp + 1] == '\n' && data[tmp + 3] == '\n')
                found = true;
            else
                tmp++;
        }
        if (!found) {
            X = Pb.F(data, i, data.Length);
            crn = new byte[0];
            return;
        }
        X = Pb.F(data, i, tmp);
        
        crn = new byte[data.Length - tmp - 4];
        EngineClock.t(data, tmp + 4, crn, 0, crn.Length);
    }
}

}
