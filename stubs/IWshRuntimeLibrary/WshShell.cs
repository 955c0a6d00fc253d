// Stands in for the Windows Script Host object model (COM library IWshRuntimeLibrary, wshom.ocx),
// which has no COM host here: the members 029_XWData calls, writing the shortcut (.lnk) file itself
// in the Shell Link binary format (a header, the description as NAME_STRING, the target as
// RELATIVE_PATH, Unicode strings).
using System;
using System.IO;
using System.Text;

namespace IWshRuntimeLibrary
{
    public class WshShell
    {
        public IWshCollection SpecialFolders { get; } = new IWshCollection();

        public object CreateShortcut(string pathLink)
        {
            return new IWshShortcut(pathLink);
        }
    }

    public class IWshCollection
    {
        /// <summary>The path of a special folder named as WSH names them ("Desktop", ...).</summary>
        public object Item(ref object index)
        {
            Environment.SpecialFolder folder = (Environment.SpecialFolder)Enum.Parse(typeof(Environment.SpecialFolder), index.ToString() == "Desktop" ? "DesktopDirectory" : index.ToString(), true);
            return Environment.GetFolderPath(folder);
        }
    }

    public class IWshShortcut
    {
        private readonly string fullName;

        internal IWshShortcut(string fullName)
        {
            this.fullName = fullName;
        }

        public string Description { get; set; } = "";

        public string TargetPath { get; set; } = "";

        public void Save()
        {
            using (BinaryWriter w = new BinaryWriter(File.Create(fullName)))
            {
                w.Write(0x4C);                                                  // HeaderSize
                w.Write(new Guid("00021401-0000-0000-C000-000000000046").ToByteArray());
                w.Write(0x04 | 0x08 | 0x80);                                    // HasName, HasRelativePath, IsUnicode
                w.Write(0);                                                     // FileAttributes
                w.Write(new byte[24]);                                          // creation, access, write times
                w.Write(0);                                                     // FileSize
                w.Write(0);                                                     // IconIndex
                w.Write(1);                                                     // ShowCommand: normal
                w.Write((short)0);                                              // HotKey
                w.Write(new byte[10]);                                          // reserved
                WriteString(w, Description);
                WriteString(w, TargetPath);
                w.Write(0);                                                     // terminal block
            }
        }

        private static void WriteString(BinaryWriter w, string text)
        {
            w.Write((ushort)text.Length);
            w.Write(Encoding.Unicode.GetBytes(text));
        }
    }
}
