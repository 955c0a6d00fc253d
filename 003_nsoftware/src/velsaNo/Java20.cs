/*
 * Declares callback interfaces whose Fire methods report errors, notifications, signing,
 * formatting, timestamp, authentication and TLS events to an implementer, along with internal
 * delegate types and two static dispatchers. Each dispatcher normalizes an expression string with
 * ss.a and ss.q and returns null when the text is empty. Otherwise it picks a handler, either by
 * the text's leading character or by trying several factory calls in turn until one returns a
 * non-null ss for the given TElXPath.
 */
using System;
using System.Windows.Forms;
using System.Security.Cryptography.X509Certificates;
using System.Security;
using System.Security.Cryptography;
using velsaNo;
namespace velsaNo
{
    public interface JkJ : JMX
    {
        /// <summary>
        /// Arrays are reference types, so an implementer that writes into the elements of p4
        /// changes values the caller can read back.
        /// </summary>
        void FireExternalSign(string p0, string p1, string p2, string p3, string[] p4);
        void FireFormatText(string[] p0, int p1, int p2, string p3);
        void FireFormatElement(string[] p0, string[] p1, int p2, string p3, bool p4);
        void FireTimestampRequest(string p0, string p1, string[] p2, bool[] p3);
    }
    /// <summary>
    /// JkV, Jks and Jkz declare identical members, so one class can implement all three with a
    /// single FireError and FireNotification pair.
    /// </summary>
    public interface JkV
    {
        void FireError(int p0, string p1);
        void FireNotification(string p0, string p1);
    }
    public interface JkX : GP
    {
        void FireDocumentLoaded(bool[] p0);
    }
    public interface JkY
    {
        void FireError(int p0, string p1);
        void FireNotification(string p0, string p1);
        void FireExternalSign(string p0, string p1, string p2, string p3, string[] p4);
    }
    public interface Jks
    {
        void FireError(int p0, string p1);
        void FireNotification(string p0, string p1);
    }
    public interface Jkz
    {
        void FireError(int p0, string p1);
        void FireNotification(string p0, string p1);
    }
    /// <summary>
    /// Every member except FireAccept and FireNotification takes a long as its first parameter.
    /// </summary>
    public interface JsH
    {
        void FireAuthAttempt(long p0, string p1, string p2, string p3, string p4, string p5, bool[] p6);
        void FireAccept(string p0, int p1, bool[] p2);
        void FireError(long p0, int p1, bool p2, bool p3, string p4);
        void FireConnect(long p0, string p1, int p2);
        void FireDisconnect(long p0);
        void FireTLSEstablished(long p0);
        void FireTLSPSK(long p0, string p1, string[] p2, string[] p3);
        void FireTLSShutdown(long p0);
        void FireTLSCertValidate(long p0, bool[] p1);
        void FireTimestampRequest(long p0, string p1, byte[] p2, string[] p3, bool[] p4);
        void FireExternalSign(long p0, string p1, string p2, string p3, string p4, string[] p5);
        void FireTLSHandshake(long p0, string p1, bool[] p2);
        void FireNotification(string p0, string p1);
    }
    /// <summary>
    /// The same members as Jse, except that this one has FireCommandReplyData where Jse has
    /// FireCommandData.
    /// </summary>
    public interface JsP
    {
        void FireAuthFailed(string p0, int p1, string p2, string p3, bool[] p4);
        void FireAuthStart(string p0);
        void FireAuthSucceeded(string p0);
        void FireCommand(string p0);
        void FireCommandReply(string p0, string p1);
        void FireCommandReplyData(string p0, string p1);
        void FireError(int p0, string p1);
        void FireProgress(long p0, long p1, bool[] p2);
        void FireExternalSign(string p0, string p1, string p2, string p3, string[] p4);
        void FireTLSCertValidate(string p0, string p1, bool[] p2);
        void FireTLSCertNeeded(string p0, string p1);
        void FireTLSPSK(string p0, string p1);
        void FireTLSHandshake(string p0, bool[] p1);
        void FireTLSEstablished(string p0, string p1, string p2, byte[] p3, bool[] p4);
        void FireTLSShutdown(string p0);
        void FireNotification(string p0, string p1);
    }
    public interface JsT : JiY
    {
        void FireExternalSign(string p0, string p1, string p2, string p3, string[] p4);
        void FireFormatText(string[] p0, int p1, int p2, string p3);
        void FireFormatElement(string[] p0, string[] p1, int p2, string p3, bool p4);
        void FireTimestampRequest(string p0, string p1, string[] p2, bool[] p3);
    }
    public interface Jse
    {
        void FireAuthFailed(string p0, int p1, string p2, string p3, bool[] p4);
        void FireAuthStart(string p0);
        void FireAuthSucceeded(string p0);
        void FireCommand(string p0);
        void FireCommandData(string p0, string p1);
        void FireCommandReply(string p0, string p1);
        void FireError(int p0, string p1);
        void FireProgress(long p0, long p1, bool[] p2);
        void FireExternalSign(string p0, string p1, string p2, string p3, string[] p4);
        void FireTLSCertValidate(string p0, string p1, bool[] p2);
        void FireTLSCertNeeded(string p0, string p1);
        void FireTLSPSK(string p0, string p1);
        void FireTLSHandshake(string p0, bool[] p1);
        void FireTLSEstablished(string p0, string p1, string p2, byte[] p3, bool[] p4);
        void FireTLSShutdown(string p0);
        void FireNotification(string p0, string p1);
    }
}
namespace velsaNo
{
    #pragma warning disable 1591
    /// <summary>
    /// The ref parameters let the handler hand values back to the code that invokes it.
    /// </summary>
    internal delegate void JwM(object p0, JNo p1, JwU p2, ref bool p3);
    /// <summary>
    /// The only delegate here that returns a value, a bool.
    /// </summary>
    internal delegate bool JwP(object p0, Jwk p1, byte[] p2, Jwk p3, object p4, SBCryptoProv.TElCPParameters p5);
    internal delegate void Jwi(object p0, JNo p1, JwU p2, ref string p3, ref string p4, ref bool p5);
    internal delegate void Jwr(object p0, JNo p1, JwU p2, string p3, ref string p4, ref bool p5);
    /// <summary>
    /// The only delegate here without a leading object parameter. Its arguments are IntPtr
    /// addresses and int values, not managed objects.
    /// </summary>
    internal delegate void Jwz(IntPtr p0, int p1, int p2, IntPtr p3, int p4, IntPtr p5, IntPtr p6, int p7);
    #pragma warning restore 1591
}
namespace velsaNo
{
    internal sealed class si : ss
    {
        /// <summary>
        /// Returns null for empty input. Otherwise the first character chooses between two
        /// builders.
        /// </summary>
        public static ss a(string expression, SBXMLPath.TElXPath xpath)
        {
            // Normalization runs before the emptiness test, so a string that becomes empty after
            // ss.a and ss.q also returns null.
            expression = ss.q(ss.a(expression));
            ss result = default(ss);
            // This test must come before expression[0], which would throw on an empty string.
            if (SBXMLPath.__Global.U(expression) == 0) return(result);
            // A leading '/' sends the text to sr.L; any other first character goes to sM.I.
            if (expression[0] == '/') result = sr.L(expression, xpath);
            else
            result = sM.I(expression, xpath);
            return(result);
        }
    }
    internal sealed class sG : ss
    {
        /// <summary>
        /// Tries so.f first, then a parenthesized-group path, then sX.q, sa.U and sz.a in that
        /// order. The first non-null result is returned.
        /// </summary>
        public static ss f(string expression, SBXMLPath.TElXPath xpath)
        {
            ss result = default(ss);
            // Unlike si.a, this tests the raw text before normalizing, and it calls ss.q first and
            // ss.a second.
            if (SBXMLPath.__Global.U(expression) == 0) return(result);
            expression = ss.a(ss.q(expression));
            result = so.f(expression, xpath);
            // The length is tested again because normalization may have emptied the string, and
            // the indexing below needs at least one character.
            if (result == null && SBXMLPath.__Global.U(expression) > 0)
            {
                // For "(a)" the length is 3, index 0 holds '(' and index 2 holds ')', so this
                // branch is taken.
                if (expression[0] == '(' && expression[SBXMLPath.__Global.U(expression) - 1] == ')')
                {
                    // U is called with 1 and the length minus 2, giving 1 and 1 for "(a)". The
                    // result is normalized again and passed to sN.W.
                    result = sN.W(ss.a(ss.q(SBXMLPath.__Global.U(expression, 1, SBXMLPath.__Global.U(expression) - 2))), xpath);
                    // A null from sN.W is returned at once. In this branch the three fallback
                    // builders below are never tried.
                    if (result == null) return(result);
                }
                else
                {
                    // This is reached only when the text is not wrapped in parentheses. sa.U runs
                    // only if sX.q returns null, and sz.a runs only if both do.
                    result = sX.q(expression, xpath);
                    if (result == null)
                    {
                        result = sa.U(expression, xpath);
                        if (result == null) result = sz.a(expression, xpath);
                    }
                }
            }
            return(result);
        }
    }
}
