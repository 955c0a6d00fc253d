/*
 * Holds locally installed component timestamps and version, plus a helper mapping an enum value to
 * its Description text.
 */
using System;
using System.ComponentModel;

namespace XWFIM
{
    public class LocalVersionInfo
    {
        public static string GetEnumDescription(Enum value)
        {
            // Finds the field named by value.ToString(); an undefined value or flag combination
            // has no such field, so this throws.
            DescriptionAttribute[] attributes = (DescriptionAttribute[])value.GetType().GetField(value.ToString()).GetCustomAttributes(typeof(DescriptionAttribute), false);
            // Otherwise the member name is returned.
            return attributes != null && attributes.Length > 0 ? attributes[0].Description : value.ToString();
        }

        public LocalVersionInfo()
        {
            this.InstallType = InstallType.NotSet;
        }

        public long XWaysLocalLastModified { get; set; }
        public long ViewerLocalLastModified { get; set; }
        public long MPlayerLocalLastModified { get; set; }
        public long TesseractLocalLastModified { get; set; }
        public long ManualLocalLastModified { get; set; }
        public float LastVersionInstalled { get; set; }
        public InstallType InstallType { get; set; }
    }
}
