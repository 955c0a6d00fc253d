/*
 * Holds constants for building a self-extracting executable from a stub image. They cover PE
 * header values the stub is expected to match, error codes, and matching format strings. The codes
 * and messages pair up in order, from SB_ZIPSFX_NO_STUB with SErrNoStubStreamSpecified through
 * SB_ZIPSFX_COPYRIGHT_TOO_LONG with SErrCopyrightTooLong.
 */
using System;
using System.IO;

namespace SBZIPSFXMaker {
    public static class __Global {
        public const Int32 IMAGE_DOS_SIGNATURE = 0x5A4D;    // MZ
        /// <summary>
        /// Read as a little-endian 32-bit value, the bytes P, E, 0, 0 give 0x00004550, which is why
        /// SErrInvalidPESignature prints the value with X8.
        /// </summary>
        public const Int32 IMAGE_NT_SIGNATURE = 0x4550;    // PE00
        public const Int32 IMAGE_FILE_MACHINE_I386 = 0x014c;  // Intel 386.
        /// <summary>
        /// The IMAGE_FILE_ values are bit flags of the header characteristics word and are tested
        /// with AND. For example, (c &amp; IMAGE_FILE_DLL) != 0 marks a DLL image.
        /// </summary>
        public const Int32 IMAGE_FILE_EXECUTABLE_IMAGE = 0x0002;  // File is executable  (i.e. no unresolved externel references).
        public const Int32 IMAGE_FILE_SYSTEM = 0x1000;  // System File.
        public const Int32 IMAGE_FILE_DLL = 0x2000;  // File is a DLL.
        public const Int32 IMAGE_NT_OPTIONAL_HDR32_MAGIC = 0x10b;
        public const Int32 IMAGE_SUBSYSTEM_WINDOWS_GUI = 2;   // Windows GUI subsystem
        public const Int32 IMAGE_SUBSYSTEM_WINDOWS_CUI = 3;   // Windows character subsystem
        /// <summary>
        /// Section flags combine with OR: NOT_CACHED | NOT_PAGED | READ gives 0x4C000000.
        /// </summary>
        public const Int32 IMAGE_SCN_MEM_NOT_CACHED = 0x04000000; //Section is not cacheable.
        public const Int32 IMAGE_SCN_MEM_NOT_PAGED = 0x08000000; //Section is not pageable.
        public const Int32 IMAGE_SCN_MEM_READ = 0x40000000; //Section is readable.

        public const Int32 SB_ZIPSFX_ERROR_BASE = 0x3400;
        public const Int32 SB_ZIPSFX_MAKER_ERROR_BASE = SB_ZIPSFX_ERROR_BASE + 0xF0;
        public const Int32 SB_ZIPSFX_NO_STUB = SB_ZIPSFX_MAKER_ERROR_BASE + 0x01;
        public const Int32 SB_ZIPSFX_INVALID_DOS_SIGNATURE = SB_ZIPSFX_MAKER_ERROR_BASE + 0x02;
        public const Int32 SB_ZIPSFX_INVALID_PE_SIGNATURE = SB_ZIPSFX_MAKER_ERROR_BASE + 0x03;
        public const Int32 SB_ZIPSFX_INVALID_MACHINE_SPECIFIER = SB_ZIPSFX_MAKER_ERROR_BASE + 0x04;
        public const Int32 SB_ZIPSFX_INVALID_CHARACTERISTICS = SB_ZIPSFX_MAKER_ERROR_BASE + 0x05;
        public const Int32 SB_ZIPSFX_INVALID_OPTIONAL_SIGNATURE = SB_ZIPSFX_MAKER_ERROR_BASE + 0x06;
        public const Int32 SB_ZIPSFX_INVALID_SUBSYSTEM = SB_ZIPSFX_MAKER_ERROR_BASE + 0x07;
        public const Int32 SB_ZIPSFX_NO_SECTIONS = SB_ZIPSFX_MAKER_ERROR_BASE + 0x08;
        public const Int32 SB_ZIPSFX_TITLE_TOO_LONG = SB_ZIPSFX_MAKER_ERROR_BASE + 0x09;
        public const Int32 SB_ZIPSFX_COPYRIGHT_TOO_LONG = SB_ZIPSFX_MAKER_ERROR_BASE + 0x0A;

        public const String SErrNoStubStreamSpecified = "No stub stream specified";
        /// <summary>
        /// These are String.Format patterns. {0:X4} pads to four hex digits, so a value of 0x4D
        /// appears as 0x004D in the message.
        /// </summary>
        public const String SErrInvalidDOSSignature = "Invalid DOS signature value: 0x{0:X4} (expected 'MZ' - $5A4D)";
        public const String SErrInvalidPESignature = "Invalid PE signature value: 0x{0:X8} (expected 'PE\\0\\0' - $00004550)";
        public const String SErrInvalidMachineSpecifier = "Invalid machine specifier: 0x{0:X4} (expected x86 - $014C)";
        public const String SErrInvalidCharacteristics = "Invalid characteristics: 0x{0:X4} (either EXE bit is not set or DLL or driver bits are set)";
        public const String SErrInvalidOptionalSignature = "Invalid optional signature value: 0x{0:X4} (expected PE32 - $010B)";
        public const String SErrInvalidSubsystem = "Invalid subsystem specifier: 0x{0:X4} (expected Win32 GUI = 2 or Win32 Console = 3)";
        public const String SErrNoSections = "There must be at least one section defined";
        public const String SErrTitleTooLong = "Title could not be more than 255 characters length";
        public const String SErrCopyrightTooLong = "Copyright could not be more than 255 characters length";
    }
}
