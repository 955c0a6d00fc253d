/*
 * Stream wrapper that hands every read from input to the caller and writes the same bytes to
 * output as they are read.
 */
using System;

namespace ibe160C {

/// <summary>
/// Duplicates the input stream.
/// </summary>
internal sealed class IJw : EngineStream {
    // Output stream to duplicate input to.
    EngineStream output = null;

    // Input stream to duplicate.
    EngineStream input = null;
    bool closeInput = true;

    public IJw(EngineStream input,EngineStream output,bool closeInput) {
        this.input = input;
        this.output = output;
        this.closeInput = closeInput;
    }

    public override int EQ() {return input.EQ();}

    public override int Ep() {
        int value = input.Ep();
        // The end marker -1 is not copied.
        if (value != -1) {
            output.cz(value);
        }
        return value;
    }

    public override int k(byte[] buffer, int offset, int count) {
        count = input.k(buffer,offset,count);
        // Only the bytes actually read are copied; a count of zero or -1 copies nothing.
        if (count > 0) {
            output.Q(buffer, offset, count);
        }
        return count;
    }

    public override void EV() {
        System.IO.IOException error = null;
        // The input gets EV only when closeInput is set or it is an IJY. Output always gets EX and
        // then EV, and an ObjectDisposedException from EX is ignored.
        if (this.closeInput || input is IJY) {
            try {
                input.EV();
            } catch (System.IO.IOException ex) {
                error = ex;
            }
        }
        try {
            output.EX();
        }
        catch (System.IO.IOException ex) {
            error = ex;
        }
        catch (System.ObjectDisposedException) {
        }
        try {
            output.EV();
        } catch (System.IO.IOException ex) {
            error = ex;
        }
    }
}
}
