using System;

namespace MibParsing
{
    /// <summary>Error of the engines: a code and a message.</summary>
    internal class SnmpException : Exception
    {
        internal int code;

        internal SnmpException(string message) : this(-1, message) { }
        internal SnmpException(int code, string message) : base(message) { this.code = code; }
        internal SnmpException(int code, string message, Exception inner) : base(message, inner) { this.code = code; }
        internal SnmpException(Exception inner) : this(inner, CodeOf(inner), a(inner)) { }
        internal SnmpException(Exception inner, int code, string message) : base(message, inner) { this.code = code; }

        private static int CodeOf(Exception e)
        {
            if (e is SnmpException) return ((SnmpException)e).code;
            if (e is System.Net.Sockets.SocketException) return ((System.Net.Sockets.SocketException)e).ErrorCode;
            return -1;
        }

        internal static string a(Exception e) { return e == null ? "" : e.Message; }

        internal int GetErrorCode() { return code; }
        internal string GetDescription() { return Message; }
        internal int GetCode() { return code; }
        internal string GetMessage() { return Message; }
    }
}
