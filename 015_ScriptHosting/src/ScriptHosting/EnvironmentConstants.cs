/*
 * Holds shared line-break and separator values as strings and byte arrays, built once when the
 * class is first used. The single-character strings come from field initializers, and the static
 * constructor combines them and fills the byte arrays. NewLineBytes is the platform line break
 * encoded through CharsetCodec.
 */
namespace ScriptHosting
{
    using System;
    using System.Configuration;

    internal class EnvironmentConstants
    {
        // Methods

        public static string GetNewLine()
        {
            return Environment.NewLine;
        }

        public static string GetFrameworkTag()
        {
            // Only the runtime's major version is kept, so a runtime version of 4.0.30319 gives
            // "DN4".
            return "DN" + Environment.Version.ToString(1);
        }

        // Fields
        public static byte[] EmptyBytes = new byte[0];

        public static char[] EmptyChars = new char[0];

        public static string CarriageReturn = ('\r').ToString();

        public static string LineFeed = ('\n').ToString();

        public static string Colon = (':').ToString();

        public static string CrLf;

        public static byte[] CarriageReturnByte;

        public static byte[] LineFeedByte;

        public static byte[] SpaceByte;

        public static byte[] TabByte;

        public static byte[] CrLfBytes;

        public static byte[] DoubleCrLfBytes;

        public static string NewLine;

        public static byte[] NewLineBytes;

        public static string FrameworkTag;


        static EnvironmentConstants()
        {
            // CarriageReturn and LineFeed are already set here because static field initializers
            // run before the static constructor body.
            CrLf = CarriageReturn + LineFeed;
            CarriageReturnByte = new byte[] { 13 };
            LineFeedByte = new byte[] { 10 };
            SpaceByte = new byte[] { 0x20 };
            TabByte = new byte[] { 9 };
            CrLfBytes = new byte[] { 13, 10 };
            DoubleCrLfBytes = new byte[] { 13, 10, 13, 10 };
            NewLine = GetNewLine();
            NewLineBytes = CharsetCodec.GetBytes(NewLine);
            FrameworkTag = GetFrameworkTag();
            // Any exception from the configuration lookup is swallowed, so the type initializer
            // still completes and the values above stay usable.
            try
            {
                object obj = ConfigurationSettings.GetConfig("");
            }
            catch (Exception)
            {
            }
        }


    }
}
