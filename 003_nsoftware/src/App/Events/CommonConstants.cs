/*
 * Plain integer and string constants grouped into holder classes; values are compared by number,
 * and nothing in these classes checks that a value passed around belongs to its group.
 */
namespace App.Events
{
    public class StatusKinds
    {
        public const int Unspecified = 0;
        public const int Pending = 1;
        public const int Active = 2;
        public const int Closed = 3;
        public const int Failed = 4;
    }

    public class ModeKinds
    {
        public const int Default = 0;
        public const int Fast = 1;
        public const int Balanced = 2;
        public const int Thorough = 3;
        /// <summary>
        /// Maximum shares the value 3 with Thorough, so code that receives 3 cannot tell which name
        /// was meant, and one switch cannot list both as case labels.
        /// </summary>
        public const int Maximum = 3;
    }

    public class CryptoNames
    {
        public const string Utf8Name = "utf-8";
        public const string Aes128Name = "AES128";
        public const string Sha256Name = "SHA256";
    }

    public class OptionKinds
    {
        public const int None = 0;
        public const int Plain = 1;
        public const int Signed = 2;
        public const int Encrypted = 3;
        public const int Compressed = 4;
        public const int Archived = 5;
        public const int Stored = 6;
    }

    public class ProcessingLevels
    {
        public const int Undefined = 0;
        public const int Fast = 1;
        public const int Normal = 2;
        public const int Best = 3;
    }
}
