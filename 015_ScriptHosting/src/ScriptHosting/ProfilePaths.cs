/*
 * Builds a $PROFILE value laid out like PowerShell's own: a string holding the current user's
 * host-specific profile path, with note properties carrying all four profile paths. The host id
 * here is always Microsoft.PowerShell, whatever the engine's ProfileId setting is.
 */
namespace ScriptHosting
{
    using System;
    using System.IO;
    using System.Management.Automation;

    internal sealed class ProfilePaths
    {
        // Methods
        public static PSObject GetProfileObject()
        {
            try
            {
                string str = "Microsoft.PowerShell";
                string str2 = GetProfilePath(null, false);
                string str3 = GetProfilePath(str, false);
                string str4 = GetProfilePath(null, true);
                string str5 = GetProfilePath(str, true);
                // The wrapped string is the CurrentUserCurrentHost path. $PROFILE alone therefore
                // yields that path, while $PROFILE.AllUsersAllHosts and the other properties give
                // the rest.
                PSObject obj2 = new PSObject(str5);
                obj2.Properties.Add(new PSNoteProperty("AllUsersAllHosts", str2));
                obj2.Properties.Add(new PSNoteProperty("AllUsersCurrentHost", str3));
                obj2.Properties.Add(new PSNoteProperty("CurrentUserAllHosts", str4));
                obj2.Properties.Add(new PSNoteProperty("CurrentUserCurrentHost", str5));
                return obj2;
            }
            catch (Exception)
            {
                // Any failure yields null, and PowerShellEngine then falls back to a plain string
                // path.
                return null;
            }
        }

        /// <summary>
        /// Flag true uses the WindowsPowershell folder under the user's documents, and false uses
        /// WindowsPowerShell\v1.0 under the system folder. A non-empty id becomes the prefix
        /// id_profile.ps1.
        /// </summary>
        private static string GetProfilePath(string str, bool flag)
        {
            string str2;
            if (flag)
            {
                str2 = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                str2 = Path.Combine(str2, "WindowsPowershell");
            }
            else
            {
                str2 = Environment.GetFolderPath(Environment.SpecialFolder.System);
                str2 = Path.Combine(str2, @"WindowsPowerShell\v1.0\");
            }
            string path = "profile.ps1";
            if (!string.IsNullOrEmpty(str))
            {
                path = str + "_" + path;
            }
            return Path.Combine(str2, path);
        }
    }
}
