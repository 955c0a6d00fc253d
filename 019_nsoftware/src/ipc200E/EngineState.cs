/*
 * Holds process-wide static state: a map from strings to integers and one shared byte array.
 */
using System;
using System.Collections.Generic;

namespace ipc200E
{
    internal sealed class EngineState
    {
        internal static Dictionary<String, int> SettingIndex;
        internal static byte[] Data;
    }
}
