/*
 * Creates a desktop .lnk shortcut through the Windows Script Host COM object and, when asked,
 * patches the saved file so it launches elevated.
 */
using IWshRuntimeLibrary;
using System.IO;

namespace XWData
{
    class ShortCut
    {
        public static void CreateShortCut(string targetExe, string description, string lnkName, bool asAdmin)
        {
            // Boxed as object because SpecialFolders.Item takes its key by ref.
            object desktop = "Desktop";
            WshShell wshShell = new WshShell();
            string lnkPath = (string)wshShell.SpecialFolders.Item(ref desktop) + "\\" + lnkName + ".lnk";
            IWshShortcut shortcut = (IWshShortcut)wshShell.CreateShortcut(lnkPath);
            shortcut.Description = description;
            shortcut.TargetPath = targetExe;
            shortcut.Save();

            if (!asAdmin) return;

            // Patching must follow Save, since it rewrites the file Save produced.
            byte[] bytes = File.ReadAllBytes(lnkPath);
            bytes[0x15] = 0x20; //set byte 21 (0x15) to the run-as-administrator flag (0x20)
            File.WriteAllBytes(lnkPath, bytes);
        }
    }
}
