/*
 * Holds XML codec constants: a 65536 buffer size, block sizes of 4096 and 8192, and error texts.
 * The position message takes its number through String.Format placeholder {0}.
 */
using System;
namespace SBXMLCharsets
{
    public static class __Global
    {
        public const int BUFFER_SIZE = 65536;
        public const String SFXMLInvalidCharacterAtPosition = "Invalid character at position: {0}";
        public const String SXMLUnexpectedEOF = "TElXMLCodec: unexpected end of file or invalid stream position";
        public const int BLOCK_SIZE = 4096;
        public const int BLOCK_SIZE2 = 8192;
    }
}
