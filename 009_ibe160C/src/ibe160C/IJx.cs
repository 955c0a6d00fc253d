using System;

namespace ibe160C {

/// <summary>
/// Validation event callback handler which just counts the errors.
/// </summary>
internal sealed class IJx : Ivw {
public IJx() {
    count = 0;
}

int count;

// Increment the error count.
public void s(int code, String message, int index, String tag, String context, String type, String errorCode, int position) {
    count++;
}

// Returns the number of errors.
public int T() {
    return count;
}
}
}
